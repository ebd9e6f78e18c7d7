using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// This control displays a XP highlighting borders and buttons.
	/// </summary>
	public class ImageButtonXP : ImageButtonBase
	{
		#region Members
		private Color _highlightColor;
		/// <summary>
		/// These tracking colours are set only in ResetTrackingColors, and only from
		/// _highlightColor.
		/// </summary>
		private Color _trackBorderColor;
		private Color _trackBaseColor;
		private Color _trackLightColor;
		private Color _trackLightLightColor;
	
		/// <summary>
		/// Occurs when the HighlightColor property changes.
		/// </summary>
		public event EventHandler HighlightColorChanged;

		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructors and Disposal

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageButtonXP"/> class.
		/// </summary>
		public ImageButtonXP()
		{
			InitializeComponent();
			// The XP button is never selectable and stays out of the tab order, so it never takes
			// keyboard focus. OnKeyDown and OnKeyUp below skip the base handlers, so keys have no
			// effect on it.
			SetStyle(ControlStyles.Selectable, false);
			TabStop = false;

			// _highlightColor starts as Color.Empty, which differs from SystemColors.Highlight, so
			// this goes through the setter and raises HighlightColorChanged during construction.
			ResetHighlightColor();
			BorderWidth = 1;

			ResetTrackingColors();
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

		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the base color used to highlighting the control.
		/// </summary>
		[DefaultValue(typeof(Color), "Highlight"),
		Description("Determines the base color for highlighting of the button."),
		Category("Appearance")]
		public Color HighlightColor
		{
			get { return _highlightColor; }
			set
			{
				// Only a real change recomputes the tracking colours, repaints and raises the
				// event.
				if (_highlightColor != value)
				{
					_highlightColor = value;
					ResetTrackingColors();
					Invalidate();
					OnHighlightColorChanged();
				}
			}
		}
		/// <summary>
		/// Resets the HighlightColor property to its default value.
		/// </summary>
		public void ResetHighlightColor()
		{
			HighlightColor = SystemColors.Highlight;
		}

		/// <summary>
		/// Raises the HighlightColorChanged event.
		/// </summary>
		protected virtual void OnHighlightColorChanged()
		{
			if (HighlightColorChanged != null)
				HighlightColorChanged(this, new EventArgs());
		}
		
		/// <summary>
		/// Gets the size of the image.
		/// </summary>
		protected override Size ImageSize
		{
			get
			{
				// Adds 2 pixels each way for the 1-pixel inset and the shadow drawn a pixel
				// further out, so a 16x16 image reports 18x18.
				if (Image == null) return new Size(0, 0);
				else
				{
					return new Size(Image.Size.Width + 2, Image.Size.Height + 2);
				}
			}
		}
		#endregion

		#region ImageButtonBase Overridables
		/// <summary>
		/// Draws the border of the control.
		/// </summary>
		/// <param name="g">A GDI+ <see cref="Graphics"/> abstraction.</param>
		/// <param name="drawRect">A <see cref="Rectangle"/> structure representing the boundaries.</param>
		protected override void DrawBorder(Graphics g, Rectangle drawRect)
		{
			// The flat button is outlined only while hovered or selected. The -1 keeps the right
			// and bottom edges inside drawRect.
			if (MouseOver || Selected)
				using (Pen pen = new Pen(_trackBorderColor))
					g.DrawRectangle(pen, drawRect.X, drawRect.Y, 
						drawRect.Width - 1, drawRect.Height - 1);
		}

		/// <summary>
		/// Draws the background of the control.
		/// </summary>
		/// <param name="g">A GDI+ <see cref="Graphics"/> abstraction.</param>
		/// <param name="drawRect">A <see cref="Rectangle"/> structure representing the boundaries.</param>
		protected override void DrawBackground(Graphics g, Rectangle drawRect)
		{
			// The else clauses bind as follows: hovered and pressed or selected uses the base
			// colour, hovered alone uses the light colour, selected without hover uses the
			// lightest colour, and otherwise BackColor.
			if (MouseOver)
				if (Pressed || Selected)
					using (SolidBrush b = new SolidBrush(_trackBaseColor))
						g.FillRectangle(b, drawRect);
				else
					using (SolidBrush b = new SolidBrush(_trackLightColor))
						g.FillRectangle(b, drawRect);
			else if (Selected)
				using (SolidBrush b = new SolidBrush(_trackLightLightColor))
					g.FillRectangle(b, drawRect);
			else
				using (SolidBrush b = new SolidBrush(BackColor))
					g.FillRectangle(b, drawRect);
		}

		/// <summary>
		/// Draws the image of the control.
		/// </summary>
		/// <param name="g">A GDI+ <see cref="Graphics"/> abstraction.</param>
		/// <param name="rectDraw">A <see cref="Rectangle"/> structure representing the boundaries.</param>
		protected override void DrawImage(Graphics g, Rectangle rectDraw)
		{
			if (Image == null || rectDraw == Rectangle.Empty) return;
			// The image rests one pixel in from the corner, matching the space added in ImageSize.
			rectDraw.Offset(1, 1);

			if (Enabled)
			{
				if (MouseOver)
				{
					if (!Pressed)
					{
						// When hovered but not pressed, the shadow goes one pixel further
						// down-right and the image one pixel up-left of rest. From (10,10), the
						// image rests at (11,11), the shadow is at (12,12) and the raised image is
						// at (10,10).
						rectDraw.Offset(1, 1);
						HighlightedIconPaint.DrawHighlightedIcon(g, Image, rectDraw.X, rectDraw.Y, 
							Color.FromKnownColor(KnownColor.ControlDark), 230, 0.8f);
						rectDraw.Offset(-2, -2);							
					}
					g.DrawImage(Image, rectDraw.Left, rectDraw.Top);
				}
				else
					HighlightedIconPaint.DrawHighlightedIcon(g, Image, rectDraw.X, rectDraw.Y, 
						Color.White, 100);
			}
			else		
				ControlPaint.DrawImageDisabled(g, Image, rectDraw.X, rectDraw.Y, BackColor);

		}

		/// <summary>
		/// Draws the text of the control.
		/// </summary>
		/// <param name="g">A GDI+ <see cref="Graphics"/> abstraction.</param>
		/// <param name="rectText">A <see cref="Rectangle"/> structure representing the boundaries.</param>
		protected override void DrawText(Graphics g, Rectangle rectText, StringFormat format)
		{
			if (rectText == Rectangle.Empty) return;

			Color foreColor = ForeColor;

			// Pressed text is drawn in a lighter shade of ForeColor.
			if (Pressed) foreColor = ControlPaint.Light(foreColor);
			
			RectangleF rText = new RectangleF(rectText.Left, rectText.Top, rectText.Width, rectText.Height);

			if (Enabled)
				using (SolidBrush foreBrush = new SolidBrush(foreColor))
					g.DrawString(Text, Font, foreBrush, rText, format);
			else
				ControlPaint.DrawStringDisabled(g, Text, Font, BackColor, rText, format);
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Handles the <see cref="UserControl.OnKeyDown"/> event.
		/// </summary>
		/// <param name="e">A <see cref="KeyEventArgs"/> containing event data.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			
		}

		/// <summary>
		/// Handles the <see cref="UserControl.OnKeyUp"/> event.
		/// </summary>
		/// <param name="e">A <see cref="KeyEventArgs"/> containing event data.</param>
		protected override void OnKeyUp(KeyEventArgs e)
		{
		}

		/// <summary>
		/// Handles the <see cref="Control.OnSystemColorsChanged"/> event.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> containing event data.</param>
		protected override void OnSystemColorsChanged(EventArgs e)
		{
			base.OnSystemColorsChanged (e);

			// The tracking colours are derived values, so they are recomputed here to pick up new
			// system colour values.
			ResetTrackingColors();
			Invalidate();
		}
		#endregion

		#region Internal Helpers
		/// <summary>
		/// The border uses the highlight colour itself. The fills blend it toward white. The
		/// lightest colour blends _trackLightColor again, so it must be computed after it.
		/// </summary>
		private void ResetTrackingColors()
		{
			_trackBorderColor = _highlightColor;
			_trackBaseColor = ColorHelper.CalculateColor(_trackBorderColor, Color.White, 130);
			_trackLightColor = ColorHelper.CalculateColor(_trackBorderColor, Color.White, 70);
			_trackLightLightColor = ColorHelper.CalculateColor(_trackLightColor, Color.White, 128);
		}
		#endregion
	}

	/// <summary>
	/// This control displays a clickable image.
	/// </summary>
	public class ImageButton : ImageButtonBase
	{
		#region Constructors and Destructors
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ImageButton"/> class.
		/// </summary>
		public ImageButton()
		{
			InitializeComponent();
			// The classic button uses a 5-pixel border, where the XP button uses 1.
			BorderWidth = 5;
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
		#endregion

		#region Protected Overridables
		/// <summary>
		/// Draws the control.
		/// </summary>
		/// <param name="g">A GDI+ <see cref="Graphics"/> abstraction.</param>
		/// <param name="rectDraw">A <see cref="Rectangle"/> structure representing the boundaries.</param>
		protected override void Draw(Graphics g, Rectangle rectDraw)
		{
			// Rectangle is a value type, so the one-pixel sunk offset reaches only the base
			// drawing, not the caller.
			if (Pressed || Selected)
				rectDraw.Offset(1, 1);

			base.Draw (g, rectDraw);
		}

		/// <summary>
		/// Draws the border of the control.
		/// </summary>
		/// <param name="g">A GDI+ <see cref="Graphics"/> abstraction.</param>
		/// <param name="rectDraw">A <see cref="Rectangle"/> structure representing the boundaries.</param>
		protected override void DrawBorder(Graphics g, Rectangle rectDraw)
		{
			// A 40x30 rectangle gets a black outline drawn as 39x29, the button face at
			// (1,1,38,28) and the focus rectangle at (4,4,32,22).
			if (HasFocus)
			{
				Rectangle rectFocus = new Rectangle(rectDraw.Left, rectDraw.Top, 
					rectDraw.Width - 1, rectDraw.Height - 1);
				using (Pen pen = new Pen(Color.Black))
					g.DrawRectangle(pen, rectFocus);

				rectDraw.Inflate(-1, -1);

				// Selected takes precedence over Pressed.
				if (Selected)
					ControlPaint.DrawButton(g, rectDraw, ButtonState.Checked);
				else if (Pressed)
					ControlPaint.DrawButton(g, rectDraw, ButtonState.Pushed);
				else
					ControlPaint.DrawButton(g, rectDraw, ButtonState.Normal);

				rectDraw.Inflate(-3, -3);
				ControlPaint.DrawFocusRectangle(g, rectDraw, ForeColor, BackColor);
			}
			else
			{
				if (Selected)
					ControlPaint.DrawButton(g, rectDraw, ButtonState.Checked);
				else if (Pressed)
					ControlPaint.DrawButton(g, rectDraw, ButtonState.Pushed);
				else
					ControlPaint.DrawButton(g, rectDraw, ButtonState.Normal);
			}
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Handles the <see cref="Control.OnMouseDown"/> event.
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> containing event data.</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Focus is taken before the base handling so the focus border appears on the click's
			// repaint.
			if (CanFocus) Focus();

			base.OnMouseDown (e);
		}
		#endregion
	}
}
