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
		private ImageList _imageList;
		private DelegateGetIconIndexForRow _getIconDelegate;

		public ImageList ImageList
		{
			get { return _imageList; }
			set { _imageList = value; }
		}

		public DelegateGetIconIndexForRow GetIconDelegate
		{
			get { return _getIconDelegate; }
			set { _getIconDelegate = value; }
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			if (_imageList != null && _getIconDelegate != null)
			{
				int width = _imageList.ImageSize.Width + 2;
				g.FillRectangle(backBrush, bounds.X, bounds.Y, width, bounds.Height);
				int index = _getIconDelegate(rowNum);
				if (index >= 0 && index < _imageList.Images.Count)
					_imageList.Draw(g, bounds.X + 1, bounds.Y + (bounds.Height - _imageList.ImageSize.Height) / 2, index);
				bounds.X += width;
				bounds.Width -= width;
			}
			base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
		}
	}
}
