using System.Drawing;
using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// A text column that, while it has an ImageList and a GetIconDelegate, draws each row's
	/// icon left of the text.
	/// </summary>
	public class DataGridIconTextColumn : DataGridTextBoxColumn
	{
		public ImageList ImageList { get; set; }
		public DelegateGetIconIndexForRow GetIconDelegate { get; set; }

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			if (ImageList != null && GetIconDelegate != null)
			{
				int width = ImageList.ImageSize.Width + 2;
				g.FillRectangle(backBrush, bounds.X, bounds.Y, width, bounds.Height);
				int index = GetIconDelegate(rowNum);
				if (index >= 0 && index < ImageList.Images.Count)
					ImageList.Draw(g, bounds.X + 1, bounds.Y + (bounds.Height - ImageList.ImageSize.Height) / 2, index);
				bounds.X += width;
				bounds.Width -= width;
			}
			base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
		}
	}
}
