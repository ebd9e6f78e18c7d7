/*
 * Paints a LinkButton variant for map inputs and outputs: a vertical gradient in the theme's title
 * colors, an optional highlight inset one pixel inside a full rectangular border, an icon and a
 * line of text. Unlike the function-parameter button, the icon and text are drawn together. The
 * icon sits at the far right for input direction and at the far left for output. The text fills
 * the space between the icon and the base class's connector rectangle.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Common;
using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.UI;

namespace Vallerio.DataSlave.UI.Controls.Mapping {
	public class MapInputOutputParameterControl : LinkButton {
		protected override void DrawBackground(Graphics g) {
			using(LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, Theme.TitleBackground1, Theme.TitleBackground2, LinearGradientMode.Vertical)) {
				g.FillRectangle(brush, ClientRectangle);
			}
			if(_highlight) {
				// The highlight is inset so that it stays inside the one-pixel border drawn by
				// DrawBorder.
				DrawHelper.DrawHighlight(g, new Rectangle(1, 1, Width - 3, Height - 3));
			}
		}


		protected override void DrawBorder(Graphics g) {
			using(Pen borderPen = new Pen(Theme.BackgroundDarkDark)) {
				// Width and height are reduced by one so that the right and bottom lines fall
				// inside the client area.
				g.DrawRectangle(borderPen,ClientRectangle.X, ClientRectangle.Y,ClientRectangle.Width - 1, ClientRectangle.Height - 1);
			}
		}

		protected override Rectangle DrawImage(Graphics g) {
			if(_iconIndex < 0) {
				return Rectangle.Empty;
			}
			Rectangle rectImage;
			if(_linkDirection == LinkDirection.Input) {
				// For input, the icon sits 4 px from the right edge and is centered vertically.
				// For example, Width 150, Height 24 and size 16 give (130, 4).
				rectImage = new Rectangle(Width - 4 - (int)_iconSize, (Height - (int)_iconSize) / 2,(int)_iconSize,(int)_iconSize);
			}else /* _linkDirection == Output */ {
				// For output, the icon sits 4 px from the left edge.
				rectImage = new Rectangle(4, (Height - (int)_iconSize) / 2, (int)_iconSize, (int)_iconSize);
			}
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
			// The text lies 4 px clear of the connector and the icon on both sides, and 4 px in
			// from the top and bottom. It is drawn even when Text is empty.
			if(_linkDirection == LinkDirection.Input) {
				rectText = new RectangleF(_rectConnector.Right + 4, 4,Width - 4 - _rectImage.Width - (_rectImage.Width > 0? 4 : 0) - (_rectConnector.Right+4), Height - 8);
			} else {
				rectText = new RectangleF(_rectImage.Right + 4,4,_rectConnector.Left - 4 - (_rectImage.Right + 4), Height - 8);
			}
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
	}
}
