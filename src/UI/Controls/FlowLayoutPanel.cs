using System.Drawing;
using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// A panel that, in FlowLayout style, lines its children up left to right and wraps them
	/// onto new rows, Offset apart. In GridLayout style the children keep their own places.
	/// </summary>
	public class FlowLayoutPanel : Panel
	{
		private Point _offset;
		private LayoutStyle _layoutStyle;

		/// <summary>
		/// Horizontal and vertical space around each child.
		/// </summary>
		public Point Offset
		{
			get { return _offset; }
			set { _offset = value; PerformLayout(); }
		}

		public LayoutStyle LayoutStyle
		{
			get { return _layoutStyle; }
			set { _layoutStyle = value; PerformLayout(); }
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (_layoutStyle != LayoutStyle.FlowLayout)
				return;
			int x = _offset.X, y = _offset.Y, rowHeight = 0;
			int right = ClientSize.Width - _offset.X;
			foreach (Control c in Controls)
			{
				if (!c.Visible)
					continue;
				// A child that does not fit starts a new row, unless it is the first of its row.
				if (x > _offset.X && x + c.Width > right)
				{
					x = _offset.X;
					y += rowHeight + _offset.Y;
					rowHeight = 0;
				}
				c.Location = new Point(x + AutoScrollPosition.X, y + AutoScrollPosition.Y);
				x += c.Width + _offset.X;
				rowHeight = System.Math.Max(rowHeight, c.Height);
			}
		}
	}
}
