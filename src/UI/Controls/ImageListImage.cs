/*
 * Paints one image from an ImageList at the control's top-left corner, double-buffered and redrawn
 * on resize. Setting either property invalidates the control. OnPaint clears to BackColor and
 * draws only when a list is set and the index lies between 0 and Count-1, so the starting index of
 * -1 shows just the background.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Displays a single image taken from an image list.
	/// </summary>
	public class ImageListImage : Control
    {
		private System.ComponentModel.Container components = null;
		private ImageList _imageList;
		private int _imageIndex;

		public ImageListImage()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw 
				| ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
				
			InitializeComponent();

			_imageList = null;
			_imageIndex = -1;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
        }

		public int ImageIndex
		{
			get { return _imageIndex; }
			// Any int is accepted here; an index outside the list is not rejected but simply
			// paints nothing, e.g. 3 in a list of three images.
			set	{ _imageIndex = value; Invalidate(); }
		}

		public ImageList ImageList
		{
			get { return _imageList; }
			set { _imageList = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			e.Graphics.Clear(BackColor);

			if (_imageList != null && _imageIndex > -1 && _imageIndex < _imageList.Images.Count)
				_imageList.Draw(e.Graphics, new Point(0, 0), _imageIndex);
		}
	}
}
