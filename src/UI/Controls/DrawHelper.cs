using System.Drawing;
using System.Drawing.Imaging;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Paints the hover highlight shared by the map buttons and the list bar.
	/// </summary>
	public static class DrawHelper
	{
		/// <summary>
		/// Fills the rectangle with a light highlight and outlines it in the highlight colour.
		/// </summary>
		public static void DrawHighlight(Graphics g, Rectangle rect)
		{
			using (SolidBrush brush = new SolidBrush(Theme.HighlightLight))
			{
				g.FillRectangle(brush, rect);
			}
			using (Pen pen = new Pen(Theme.Highlight))
			{
				g.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
			}
		}
	}

	/// <summary>
	/// Colour arithmetic.
	/// </summary>
	public static class ColorHelper
	{
		/// <summary>
		/// Blends front over back: alpha 255 gives front, 0 gives back.
		/// </summary>
		public static Color CalculateColor(Color front, Color back, int alpha)
		{
			return Color.FromArgb(
				(front.R * alpha + back.R * (255 - alpha)) / 255,
				(front.G * alpha + back.G * (255 - alpha)) / 255,
				(front.B * alpha + back.B * (255 - alpha)) / 255);
		}
	}

	/// <summary>
	/// Draws an image washed with a colour, as used for shadows and faded icons.
	/// </summary>
	public static class HighlightedIconPaint
	{
		public static void DrawHighlightedIcon(Graphics g, Image image, int x, int y, Color color, int alpha)
		{
			DrawHighlightedIcon(g, image, x, y, color, alpha, 1f);
		}

		/// <summary>
		/// Draws the image with each colour channel moved towards color by alpha/255, at the given
		/// opacity.
		/// </summary>
		public static void DrawHighlightedIcon(Graphics g, Image image, int x, int y, Color color, int alpha, float opacity)
		{
			float a = alpha / 255f, k = 1 - a;
			ColorMatrix matrix = new ColorMatrix(new float[][] {
				new float[] { k, 0, 0, 0, 0 },
				new float[] { 0, k, 0, 0, 0 },
				new float[] { 0, 0, k, 0, 0 },
				new float[] { 0, 0, 0, opacity, 0 },
				new float[] { color.R / 255f * a, color.G / 255f * a, color.B / 255f * a, 0, 1 } });
			using (ImageAttributes attributes = new ImageAttributes())
			{
				attributes.SetColorMatrix(matrix);
				g.DrawImage(image, new Rectangle(x, y, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
			}
		}
	}
}
