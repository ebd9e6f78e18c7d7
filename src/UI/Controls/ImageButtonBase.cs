using System;
using System.Drawing;
using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// A button of an image and a text. It tracks the pointer and the press, lays the image out
	/// left of the text inside BorderWidth, and leaves each part's look to the Draw methods.
	/// </summary>
	public class ImageButtonBase : Control
	{
		private Image _image;
		private int _borderWidth;
		private bool _selected;

		public ImageButtonBase()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		public Image Image
		{
			get { return _image; }
			set { _image = value; Invalidate(); }
		}

		public int BorderWidth
		{
			get { return _borderWidth; }
			set { _borderWidth = value; Invalidate(); }
		}

		/// <summary>
		/// True while a toggled button is down.
		/// </summary>
		public bool Selected
		{
			get { return _selected; }
			set { _selected = value; Invalidate(); }
		}

		protected bool MouseOver { get; private set; }
		protected bool Pressed { get; private set; }

		protected bool HasFocus
		{
			get { return Focused; }
		}

		/// <summary>
		/// The room the image takes.
		/// </summary>
		protected virtual Size ImageSize
		{
			get { return _image == null ? Size.Empty : _image.Size; }
		}

		/// <summary>
		/// Draws background and border over the whole rectangle, then the image and the text
		/// inside the border.
		/// </summary>
		protected virtual void Draw(Graphics g, Rectangle rectDraw)
		{
			DrawBackground(g, rectDraw);
			DrawBorder(g, rectDraw);
			Rectangle inner = Rectangle.Inflate(rectDraw, -_borderWidth, -_borderWidth);
			Size imageSize = ImageSize;
			Rectangle rectImage = Rectangle.Empty;
			if (imageSize != Size.Empty)
				rectImage = new Rectangle(inner.X, inner.Y + (inner.Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height);
			DrawImage(g, rectImage);
			if (Text.Length > 0)
			{
				Rectangle rectText = Rectangle.FromLTRB(rectImage.Right + (rectImage.IsEmpty ? 0 : 2), inner.Top, inner.Right, inner.Bottom);
				using (StringFormat format = new StringFormat())
				{
					format.LineAlignment = StringAlignment.Center;
					format.Alignment = rectImage.IsEmpty ? StringAlignment.Center : StringAlignment.Near;
					DrawText(g, rectText, format);
				}
			}
		}

		protected virtual void DrawBackground(Graphics g, Rectangle rectDraw)
		{
			using (SolidBrush brush = new SolidBrush(BackColor))
				g.FillRectangle(brush, rectDraw);
		}

		protected virtual void DrawBorder(Graphics g, Rectangle rectDraw)
		{
		}

		protected virtual void DrawImage(Graphics g, Rectangle rectDraw)
		{
			if (_image != null && rectDraw != Rectangle.Empty)
				g.DrawImage(_image, rectDraw.Location);
		}

		protected virtual void DrawText(Graphics g, Rectangle rectText, StringFormat format)
		{
			using (SolidBrush brush = new SolidBrush(ForeColor))
				g.DrawString(Text, Font, brush, rectText, format);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Draw(e.Graphics, ClientRectangle);
			base.OnPaint(e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			MouseOver = true;
			Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			MouseOver = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Pressed = true;
				Invalidate();
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			Pressed = false;
			Invalidate();
			base.OnMouseUp(e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			Invalidate();
			base.OnTextChanged(e);
		}
	}
}
