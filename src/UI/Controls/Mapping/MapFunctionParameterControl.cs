/*
 * Paints a LinkButton variant for a function parameter: a dark fill, a highlight inset away from
 * the border lines, one vertical border on the left (input) or right (output) edge plus an
 * optional bottom line, and then either a centered icon or a line of text but never both, since
 * DrawImage gives up when Text is non-empty and DrawText gives up when it is empty. DrawText
 * places the text using the base class's _rectConnector and _rectImage rectangles.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Common;
using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.UI;

namespace Vallerio.DataSlave.UI.Controls.Mapping {
	public class MapFunctionParameterControl : LinkButton {
		/// <summary>
		/// When true, a bottom border line is drawn and the highlight is made one more pixel
		/// shorter so it does not cover that line.
		/// </summary>
		private bool _bottomEdge;

		protected override void DrawBackground(Graphics g) {
			using(SolidBrush backBrush = new SolidBrush(Theme.BackgroundDark)) {
				g.FillRectangle(backBrush, ClientRectangle);
			}
			if(_highlight) {
				Rectangle rectHighLight = ClientRectangle;
				rectHighLight.Height -=1;
				if(_bottomEdge) {
					rectHighLight.Height -=1;
				}
				// The highlight is two pixels narrower. For input it also shifts right by one,
				// clearing the left border line that DrawBorder draws at x = 0. For example, at
				// Width 100 it covers x = 1..98.
				rectHighLight.Width -=2;
				if(_linkDirection == LinkDirection.Input) rectHighLight.X +=1;
				DrawHelper.DrawHighlight(g, rectHighLight);
			}
		}

		protected override void DrawBorder(Graphics g) {
			using(Pen borderPen = new Pen(Theme.BackgroundDarkDark)) {
				// Input parameters get their border on the left edge and outputs on the right
				// edge; Width - 1 keeps the right line inside the client area.
				if(_linkDirection == LinkDirection.Input) {
					g.DrawLine(borderPen, 0, 0, 0, Height - 1);
				} else {
					g.DrawLine(borderPen, Width - 1, 0, Width - 1, Height - 1);
				}
				if(_bottomEdge) {
					g.DrawLine(borderPen, 0, Height - 1, Width - 1, Height - 1);
				}
			}
		}

		protected override Rectangle DrawImage(Graphics g) {
			// The icon is drawn only when there is an icon index and no text, so a parameter shows
			// one or the other.
			if(_iconIndex < 0 || Text != "") {
				return Rectangle.Empty;
			}
			// The IconSizes value is cast and used as the pixel size. The icon is centered: for
			// Width 40 and a size of 16, X = (40 - 16) / 2 = 12.
			Rectangle rectImage = new Rectangle((Width - (int)_iconSize) / 2, (Height - (int)_iconSize) / 2,(int)_iconSize,(int)_iconSize);
			// A size outside the three listed cases draws nothing, but the rectangle is still
			// returned.
			switch(_iconSize) {
				case IconSizes.Small:
					Runtime.IconCache.DrawIcon(_iconIndex, IconSizes.Small, g, rectImage.X, rectImage.Y);
					break;
				case IconSizes.Medium:
					Runtime.IconCache.DrawIcon(_iconIndex, IconSizes.Medium, g, rectImage.X, rectImage.Y);
					break;
				case IconSizes.Large:
					Runtime.IconCache.DrawIcon(_iconIndex, IconSizes.Large, g, rectImage.X, rectImage.Y);
					break;
			}
			return rectImage;
		}

		protected override RectangleF DrawText(Graphics g) {
			RectangleF rectText;
			if(Text == "") {
				return Rectangle.Empty;
			}else if(_linkDirection == LinkDirection.Input) {
				// For input, the text starts 4 px right of the connector and ends 4 px before the
				// right edge, with another 4 px gap if an image is present. For example, Width
				// 120, connector Right 10 and no image give x = 14 and width = 120 - 4 - 0 - 0 -
				// 14 = 102.
				rectText = new RectangleF(_rectConnector.Right + 4, 4,Width - 4 - _rectImage.Width - (_rectImage.Width > 0? 4 : 0) - (_rectConnector.Right+4), Height - 8);
			} else {
				// For output, the text runs from 4 px past the image to 4 px before the
				// connector's left edge.
				rectText = new RectangleF(_rectImage.Right + 4,4,_rectConnector.Left - 4 - (_rectImage.Right + 4), Height - 8);
			}
			// Single line, trimmed with an ellipsis, left-aligned and vertically centered.
			StringFormat strf = new StringFormat();
			strf.FormatFlags = StringFormatFlags.NoWrap;
			strf.Trimming = StringTrimming.EllipsisCharacter;
			strf.Alignment = StringAlignment.Near;
			strf.LineAlignment = StringAlignment.Center;
			using(SolidBrush textBrush = new SolidBrush(Theme.Foreground)) {
				g.DrawString(Text, Font, textBrush, rectText, strf);
			}
			return rectText;
		}

		[Category("Appearance")]
		public bool BottomEdge {
			get { return _bottomEdge; }
			set { _bottomEdge = value;}
		}
	}
}
