using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Diagnostics;
using static Vallerio.DataSlave.Runtime;
using System.Data.Common;

namespace Vallerio.DataSlave.UI.Controls
{
	#region Class : SkinnedListBar
	/// <summary>
	/// List bar painted in theme colors, with its own border and round scroll buttons.
	/// </summary>
	public class SkinnedListBar:ListBar
	{
		#region Method : CreateListBarScrollButton
		/// <summary>
		/// Create the special skinned list bar scroll button.
		/// </summary>
		/// <param name="buttonType">Type of the scroll button.</param>
		/// <returns>The skinned scroll button.</returns>
		protected override ListBarScrollButton CreateListBarScrollButton(ListBarScrollButton.ListBarScrollButtonType buttonType)
		{
			// The base list bar gets its scroll buttons through this factory, so this override
			// alone makes them round.
			return new SkinnedListBarScrollButton(buttonType);
		}
		#endregion Method : CreateListBarScrollButton

		#region Event Handler : RenderControlBorder
        /// <summary>
        /// RenderControlBorder, draw control border.
        /// </summary>
        /// <param name="gfx">Reference to the control canvas</param>
		protected override void RenderControlBorder(Graphics gfx)
		{
			gfx.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			System.Drawing.Pen pen=new System.Drawing.Pen(Theme.BackgroundDark,1.5F);
			Rectangle bounds=this.ClientRectangle;
			Rectangle r=new Rectangle(bounds.Location,this.ClientRectangle.Size);
			// DrawRectangle covers Width+1 by Height+1 pixels. Shrinking by one keeps the right
			// and bottom edges inside the client area, so a 100x50 client is outlined from 0 to 99
			// and 0 to 49.
			r.Width-=1;
			r.Height-=1;
			gfx.DrawRectangle(pen,r);
			pen.Dispose();
		}
		#endregion Event Handler : RenderControlBorder

		#region Constructor Declaration
		public SkinnedListBar()
		{
			// Theme colors are read once here, so later theme changes do not reach BackColor or
			// ForeColor.
			BackColor		=Theme.Background;
			ForeColor		=Theme.Foreground;
		}
		#endregion Constructor Declaration

		#region Methods

		/// <summary>
		/// The background is filled with the theme color without calling the base, so setting
		/// BackColor has no effect on it.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			using (SolidBrush shBg = new SolidBrush(Theme.Background))
			{
				e.Graphics.FillRectangle(shBg, this.ClientRectangle);
			}
		}
		#endregion
	}
	#endregion Class : SkinnedListBar

	#region Class : SkinnedListBarScrollButton
	/// <summary>
	/// A round list bar scroll button drawn with the theme colors.
	/// </summary>
	public class SkinnedListBarScrollButton : ListBarScrollButton
	{
		#region Method : SetButtonColor

		/// <summary>
		/// Set the color of the button part.
		/// </summary>
		/// <param name="part">part of the button.</param>
		/// <param name="color">refer to ButtonPartColor.</param>
		public void SetButtonColor(ButtonPartColor part, Color color)
		{
			// The part is used as an index into the six-entry array, so ButtonPartColor values
			// must stay within 0 to 5. A value set here lasts only until the next DrawItem
			// rebuilds the array.
			buttonColor[(int)part] = color;
		}
		#endregion Method : SetButtonColor

		#region Method : GetButtonColor

		/// <summary>
		/// Allows user to get the current color of the button part.
		/// </summary>
		/// <param name="part">part of the button.</param>
		/// <returns>The color of the button part.</returns>
		public Color GetButtonColor(ButtonPartColor part)
		{
			return buttonColor[(int)part];
		}
		#endregion Method : GetButtonColor

		#region Method : DrawItem
		/// <summary>
		/// Draw Item.
		/// </summary>
		/// <param name="gfx">Graph surface</param>
		/// <param name="defaultBackColor">A color to be use as background, if no background color defined for the object.</param>
		/// <param name="controlEnabled">Specific a flag to indicate if this button control is enabled or not.</param>
		public override void DrawItem(System.Drawing.Graphics gfx,Color defaultBackColor,bool controlEnabled)
		{
			// Rebuilt on every paint so theme changes show at once. Entries pair as gradient start
			// and end: 0 and 1 for normal, 2 and 3 for hover or pressed alone, 4 and 5 for pressed
			// while over.
			this.buttonColor = new Color[6] 
			{	
				Theme.BackgroundLight,
				Theme.BackgroundDark,
				Theme.BackgroundLight,
				Theme.BackgroundDark,
				Theme.BackgroundLight,
				Theme.BackgroundDark  
			};
			// A hidden button, or one on a disabled control, draws nothing at all.
			if (Visible)
			{
				if (controlEnabled)
				{
					gfx.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
					gfx.PixelOffsetMode=System.Drawing.Drawing2D.PixelOffsetMode.Half;

					// Create the rectangular bounds.
					Rectangle bounds=Rectangle;
					// Four pixels are taken off so the shadows, offset by 1 and 2, stay inside
					// Rectangle. A 16x16 button gives a 12x12 ellipse whose outer shadow reaches
					// 14.
					bounds.Width-=4;
					bounds.Height-=4;
		
					//Render the outside shadow (outpath shadow)
					Rectangle r = new Rectangle(bounds.Location,bounds.Size);
					System.Drawing.SolidBrush	sh;
					r.Offset(1,1);
					sh = new SolidBrush(Color.FromArgb(128,Color.Black));
					gfx.FillEllipse(sh,r);
					sh.Dispose();

					//Render the secondary shadow for soft effect
					if (!MouseDown || !MouseOver) {
						// The soft shadow is left out only while pressed over the button, which
						// makes it look pushed down.
						r = new Rectangle(bounds.Location,bounds.Size);
						r.Offset(2,2);
						sh = new SolidBrush(Color.FromArgb(64,Color.Black));
						gfx.FillEllipse(sh,r);
						sh.Dispose();
					}

					Color		colorStart=buttonColor[0];
					Color		colorEnd=buttonColor[1];

					// Pressed while over takes precedence over hover or pressed alone.
					if (MouseDown && MouseOver)
					{
						colorStart	=buttonColor[4];
						colorEnd	=buttonColor[5];
					}
					else if (MouseOver||MouseDown)
					{
						colorStart	=buttonColor[2];
						colorEnd	=buttonColor[3];
					}						

					//Render the button fill and outline	
					System.Drawing.Drawing2D.LinearGradientBrush	linBrush
						= new System.Drawing.Drawing2D.LinearGradientBrush(
							bounds,colorStart,colorEnd,90,false);
					// An angle of 90 runs the gradient from top to bottom.
					gfx.FillEllipse(linBrush,bounds);
					linBrush.Dispose();

					//Find out the center point
					System.Drawing.Drawing2D.GraphicsPath path=new System.Drawing.Drawing2D.GraphicsPath();
					// This reduces to Left + Width/2. A width of 12 at left 2 gives 8.0.
					float	centerX=((float)bounds.Width+1.0f)/2.0f + bounds.Left - 0.5f;
					float	centerY=((float)bounds.Height+1.0f)/2.0f + bounds.Top - 0.5f;
					// Half the arrow's width, so the triangle is 5 pixels wide and 5 tall.
					float	ArrowSize=2.5f;

					// Move the arrow a little when the button is pressed
					if (MouseOver && MouseDown)
					{
						// The arrow shifts half a pixel down-right to go with the pressed look.
						centerX+=0.5f;
						centerY+=0.5f;
					}

					//Draw the up or down arrow (depending on button placement)
					if( ButtonType == ListBarScrollButtonType.ScrollButtonUp )
					{
						// Move the arrow a little bit upper.
						centerY-=(ArrowSize/3);
						// For the up arrow, the base runs along the bottom and the apex is at the
						// top. It sits about 0.83 pixels higher than the button center.
						path.AddLine(centerX-ArrowSize,centerY+ArrowSize,
							centerX+ArrowSize,centerY+ArrowSize);
						path.AddLine(centerX+ArrowSize,centerY+ArrowSize,
							centerX,centerY-ArrowSize);
						path.CloseFigure();
					}
					else
					{
						// Move the arrow a little bit bottom.
						centerY+=(ArrowSize/3);
						// For the down arrow the triangle is mirrored: the base runs along the
						// top, the apex is at the bottom, and it sits 0.83 pixels lower.
						path.AddLine(centerX-ArrowSize,centerY-ArrowSize,
							centerX+ArrowSize,centerY-ArrowSize);
						path.AddLine(centerX+ArrowSize,centerY-ArrowSize,
							centerX,centerY+ArrowSize);
						path.CloseFigure();
					}

					//Render the arrow
					System.Drawing.Brush arrowBrush;
					arrowBrush=new SolidBrush(Color.FromArgb(128,Color.Black));
					gfx.FillPath(arrowBrush,path);
					arrowBrush.Dispose();

					path.Dispose();
				}
			}
		}
		#endregion Method : DrawItem
    
		#region Variable : buttonColor

		/// <summary>
		/// Only a starting value, since DrawItem replaces the array before each paint.
		/// </summary>
		private Color[]	buttonColor = new Color[6] 
							{	Theme.BackgroundLight,
								Theme.BackgroundDark,
								Theme.BackgroundLight,
								Theme.BackgroundDark,
								Theme.BackgroundLight,
								Theme.BackgroundDark                
							};

		#endregion Variable : buttonColor

		#region Constructor Declaration

		/// <summary>
		/// Constructor
		/// </summary>
		public SkinnedListBarScrollButton(ListBarScrollButtonType buttonType) 
			: base(buttonType)
		{
		}
		#endregion Constructor Declaration
	}
	#endregion Class : SkinnedListBarScrollButton
  
	#region Class : SkinnedListBarGroup
	/// <summary>
	/// A list bar group whose header is drawn with the theme colors.
	/// </summary>
	public class SkinnedListBarGroup : ListBarGroup
	{		
		#region SetButtonColor
		/// <summary>
		/// The value is overwritten by RefreshTheme on the next DrawBar or DrawButton call.
		/// </summary>
		public void SetButtonColor(ButtonPartColor part,Color color)
		{
			buttonColor[(int)part]=color;
		}
		#endregion SetButtonColor

		#region GetButtonColor

		public Color GetButtonColor(ButtonPartColor part)
		{
			return buttonColor[(int)part];
		}
		#endregion GetButtonColor

		#region RefreshTheme

		private void RefreshTheme()
		{
			// Called before every draw, so the header always follows the current theme.
			this.buttonColor = new Color[6] 
			{	
				Theme.BackgroundLight,
				Theme.BackgroundDark,
				Theme.BackgroundLight,
				Theme.BackgroundDark,
				Theme.BackgroundLight,
				Theme.BackgroundDark  
			};


		}
		#endregion RefreshTheme
		#region Method : DrawBar
		/// <summary>
		/// The method DrawBar(overridden from base class) draws the bar.
		/// </summary>
		/// <param name="gfx">Reference to the control canvas</param>
		/// <param name="bounds">The rectangle in which to draw the header bar</param>
		/// <param name="ils">The image list containing the header item icons</param>
		/// <param name="defaultFont">The default font for the header caption</param>
		/// <param name="style">Default draw style for the header bar</param>
		/// <param name="enabled">Flag to indicate whether the control is enabled or not.</param>
		public override void DrawBar(Graphics gfx, Rectangle bounds, ImageList ils, Font defaultFont, ListBarDrawStyle style, bool enabled)
		{
			this.RefreshTheme();
			// just call the default base method
			base.DrawBar (gfx, bounds, ils, defaultFont, style,enabled);
		}
		#endregion Method : DrawBar

		#region Method : DrawButton
		/// <summary>
		/// The method DrawButton (overridden from base class) draws the header button.
		/// </summary>
		/// <param name="gfx">Reference to control canvas.</param>
		/// <param name="font">Default font for the header caption.</param>
		/// <param name="enabled">Flag to indicate whether the control is enabled or not.</param>
		public override void DrawButton(Graphics gfx, Font font,bool enabled)
		{
			this.RefreshTheme();
			gfx.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			Color	 colorStart	=buttonColor[0];
			Color	 colorEnd	=buttonColor[1];

			// Same precedence as the scroll button: pressed while over first, then hover or
			// pressed alone.
			if (MouseDown && MouseOver)
			{
				colorStart	=buttonColor[4];
				colorEnd	=buttonColor[5];
			}
			else if (MouseOver||MouseDown)
			{
				colorStart	=buttonColor[2];
				colorEnd	=buttonColor[3];
			}

			// Fill the rectangle background
			Rectangle bounds=new Rectangle(ButtonLocation,new Size(ButtonWidth,ButtonHeight));
			System.Drawing.Drawing2D.LinearGradientBrush	brush
				=new System.Drawing.Drawing2D.LinearGradientBrush(bounds,colorStart,colorEnd,90.0f,false);
			gfx.FillRectangle(brush,bounds);
			brush.Dispose();

			// NoWrap with LineLimit keeps the caption on one line and crops it instead of
			// wrapping.
			StringFormat	format=new StringFormat(StringFormatFlags.NoWrap|StringFormatFlags.LineLimit);

			// Get required font information
			Font			f=Font;
			// When the group has no font of its own, the control's default font is used.
			if (f==null)
				f=font;

			// Get rectangle for header text
			RectangleF		textArea=new RectangleF(ButtonLocation.X,ButtonLocation.Y,ButtonWidth,ButtonHeight);
			// Leaves a 2-pixel margin on every side of the caption.
			textArea.Inflate(-2,-2);

			// Shift the text when the button is pressed
			if (MouseDown && MouseOver)
				textArea.Offset(1,1);

			// Draw the text
			format.Alignment	=StringAlignment.Near;
			format.LineAlignment=StringAlignment.Center;

			Brush textBrush=new SolidBrush(ForeColor);
			gfx.DrawString(Caption,f,textBrush,textArea,format);
			textBrush.Dispose();
			format.Dispose();
		}
		#endregion Method : DrawButton

		#region Variable : buttonColor

		private Color[]	buttonColor = new Color[6] 
		{	Theme.BackgroundLight,
			Theme.BackgroundDark,
			Theme.BackgroundLight,
			Theme.BackgroundDark,
			Theme.BackgroundLight,
			Theme.BackgroundDark                
		};

		#endregion


		#region New Default Setting
		private void newDefaults()
		{
			// Runs after the base constructor, so this height and these colors replace whatever
			// the base set.
			rectangle.Height= 28;
			this.BackColor	=Theme.Background;	
			this.ForeColor	=Theme.Foreground;
		}
		#endregion New Default Setting
    
		#region Constructor Declaration

		/// <summary>
		/// Constructor.
		/// </summary>
		public SkinnedListBarGroup():base()
		{
			// Every constructor must call newDefaults, or that overload would keep the base look.
			newDefaults();
		}

		public SkinnedListBarGroup(string caption):base(caption)
		{	
			newDefaults();
		}

		public SkinnedListBarGroup(string caption, ListBarItem[] subItems):base(caption,subItems)
		{
			newDefaults();
		}

		public SkinnedListBarGroup(string caption, string toolTipText):base(caption,toolTipText)
		{
			newDefaults();
		}

		public SkinnedListBarGroup(string caption, string toolTipText, Object tag):base(caption,toolTipText,tag)
		{
			newDefaults();
		}
		#endregion Constructor Declaration

		
	}
	#endregion Class : SkinnedListBarGroup
    
	#region Class : SkinnedListBarItem
	/// <summary>
	/// A list bar item drawn with the theme colors.
	/// </summary>
	public class SkinnedListBarItem : ListBarItem
	{
		#region DrawButton
		/// <summary>
		/// Draws the item icon and caption.
		/// </summary>
		/// <param name="gfx">Reference to the control canvas.</param>
		/// <param name="ils">The image list containing the item icons.</param>
		/// <param name="defaultFont">The default font for the caption.</param>
		/// <param name="style">Default draw style.</param>
		/// <param name="view">The icon view of the owning group.</param>
		/// <param name="scrollOffset">Vertical scroll offset of the group.</param>
		/// <param name="controlEnabled">Flag to indicate whether the control is enabled or not.</param>
		/// <param name="skipDrawText">Flag to skip drawing the text.</param>
        public override void DrawButton(Graphics gfx, ImageList ils, Font defaultFont, ListBarDrawStyle style, ListBarGroupView view, int scrollOffset, bool controlEnabled,bool skipDrawText)
        {
            gfx.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			bool isRightToLeft=false;
			// With no owner, the item is laid out left to right.
			if (Owner!=null && Owner.RightToLeft==RightToLeft.Yes)
			{
				// It is a right-to-left task bar and I need to reserve the right for the icon.
				isRightToLeft=true;
			}

			// retrieve the text rectangle, should it later need to be tested in the mouse handlers
			textRectangle = new Rectangle(Location,new Size(Width,Height));
			// Moves the item by the group's scroll position.
			textRectangle.Offset(0,scrollOffset);
			if (view==ListBarGroupView.SmallIcons)
			{
				// In the small-icon view the top pixel is trimmed off.
				textRectangle.Y+=1;
				textRectangle.Height-=1;
			}

			iconRectangle=new Rectangle(textRectangle.Location,textRectangle.Size);

			if (view==ListBarGroupView.SmallIcons)
			{
				// For SmallIcons, leave a 4-pixel border and icon sized region on the left for the icon
				if (ils!=null)
				{
					if (isRightToLeft)
					{
						// Right to left: the icon sits 4 pixels in from the right. The text keeps
						// its X and loses icon width + 8, so a 100-pixel row with 16-pixel icons
						// leaves 76 for text.
						iconRectangle.X		=iconRectangle.Right-ils.ImageSize.Width-4;
						iconRectangle.Width	=ils.ImageSize.Width;
					}
					else
					{
						// Left to right: the icon sits 4 pixels in, and the text starts icon width
						// + 8 later, at 24 for a 16-pixel icon.
						iconRectangle.X		+=4;
						iconRectangle.Width	=ils.ImageSize.Width;
						textRectangle.X		+=ils.ImageSize.Width+8;
					}
					textRectangle.Width		-=iconRectangle.Width+8;
					iconRectangle.Height    =ils.ImageSize.Height;

					// Centre vertically
					iconRectangle.Y			+=(Height-iconRectangle.Height)/2;    
				}
				else
					textRectangle.Inflate(-2,-2);	// Use 2-pixel border otherwise
			}
			else
			{
				// For LargeIcons, centre the icon in it's own centrally aligned area, 
				// the shrink the text area to fit the space below it
				if (ils!=null)
				{
					// The icon sits 7 pixels from the top. The text then starts icon height + 11
					// down, so a 32-pixel icon puts the text at 43, 4 pixels below the icon.
					iconRectangle.Y		+=7;
					iconRectangle.Height=ils.ImageSize.Height;
					iconRectangle.Width	=ils.ImageSize.Width;

					// Centre horizontally 
					iconRectangle.X=iconRectangle.Left+(Width-iconRectangle.Width)/2;
					textRectangle.Y		+=ils.ImageSize.Height+11;
					textRectangle.Height-=ils.ImageSize.Height+11;
				}
				else
					textRectangle.Inflate(-2,-2);

			}
   
			int	left=iconRectangle.X;
			int	top=iconRectangle.Y;
            
			// Only the icon shifts when pressed. The highlight bounds stay where they are.
			if (MouseDown && MouseOver)
			{
				left++;
				top++;
			}

			Rectangle bounds=new Rectangle(iconRectangle.Location,iconRectangle.Size);
			// The highlight extends 2 pixels beyond the icon on each side.
			bounds.Inflate(2,2);

			if (this.Enabled)
			{
				if (controlEnabled)
				{
					if (MouseOver||MouseDown)
					{
						DrawHelper.DrawHighlight(gfx,bounds);
					}
				}
			}

			// Now draw the icon
			if (ils!=null)
			{
				// An out-of-range index is traced and the icon skipped, with no exception.
				if (IconIndex>=0 && IconIndex<ils.Images.Count)
				{
					// draw the image
					if (Enabled && controlEnabled!=false)
						ils.Draw (gfx,left,top,IconIndex);
					else
						// draw disabled image
						ControlPaint.DrawImageDisabled(gfx,ils.Images[IconIndex],left,top,Color.Aqua);
				}
				else
				{
					// Show error prompt.
					Trace.WriteLine(string.Format("Icon {0} doesn't exist in ImageList {1}",IconIndex,ils));
				}
			}
			// The stored icon rectangle grows by 4 pixels per side only after the icon has been
			// drawn.
			iconRectangle.Inflate(4, 4);
            
            // Now draw the item text

            StringFormat	textFormat=new StringFormat(StringFormatFlags.LineLimit);
            
            // Get required font information
            Font			f=Font;
            if (f==null)
            	f=defaultFont;

			textFormat.Trimming=StringTrimming.EllipsisCharacter;
			if (view==ListBarGroupView.SmallIcons)
			{
				textFormat.Alignment=StringAlignment.Near;
				textFormat.LineAlignment=StringAlignment.Center;
				// In the small-icon view, captions stay on one line and are cut with an ellipsis.
				textFormat.FormatFlags|=StringFormatFlags.NoWrap;
			}
			else
			{
				// Align text 
				textFormat.Alignment=StringAlignment.Center;
			}

			// This overrides the Center set above, so small-icon text is centered vertically by
			// the measured offset below.
			textFormat.LineAlignment=StringAlignment.Near;
			// An ampersand underlines the next character, and a double ampersand shows a literal
			// one.
			textFormat.HotkeyPrefix=System.Drawing.Text.HotkeyPrefix.Show;

			RectangleF textRect=new RectangleF(textRectangle.X,textRectangle.Y,textRectangle.Width,textRectangle.Height);
			SizeF textSize;
            
			if (view==ListBarGroupView.SmallIcons)
			{
				textSize=gfx.MeasureString(Caption, f, textRectangle.Width,textFormat);
				// Centers the text by hand. A 20-pixel row with 14-pixel text moves it 3 pixels
				// down.
				textRect.Y+=(textRect.Height-textSize.Height)/2;
			}

			// Draw the text 
			SolidBrush solidBrush=new SolidBrush(ForeColor);
			if (Enabled && controlEnabled!=false)
			{
				gfx.DrawString(Caption, f, solidBrush,textRect, textFormat);
			}
			else
				ControlPaint.DrawStringDisabled(gfx, Caption, f, Color.FromKnownColor(KnownColor.Control), textRect, textFormat);

			solidBrush.Dispose();
			textFormat.Dispose();
        }
		#endregion DrawButton

        #region New Default Setting
        private void newDefaults()
		{
			this.ForeColor		=Theme.Foreground;
		}
		#endregion New Default Setting

		#region Constructor Declaration

		public SkinnedListBarItem():base()
		{
			newDefaults();
		}

		public SkinnedListBarItem(string caption):base(caption)
		{
			newDefaults();
		}

		public SkinnedListBarItem(string caption, int iconIndex):base(caption,iconIndex)
		{
			newDefaults();
		}

		public SkinnedListBarItem(string caption, int iconIndex, string toolTipText):base(caption,iconIndex,toolTipText)
		{
			newDefaults();
		}

		public SkinnedListBarItem(string caption, int iconIndex, string toolTipText, Object tag):base(caption,iconIndex,toolTipText,tag)
		{
			newDefaults();
		}

		public SkinnedListBarItem(string caption, int iconIndex, string toolTipText, Object tag, string key):base(caption,iconIndex,toolTipText,tag,key)
		{
			newDefaults();
		}
		#endregion Constructor Declaration
	}
	#endregion Class : SkinnedListBarItem
    
	#region Class : StatementCommand
	/// <summary>
	/// Label that mirrors the text and visibility of a statement item.
	/// </summary>
	public class StatementCommand : Label
	{
		#region Variable
		StatementItem _item;
		#endregion Variable

		public StatementCommand(StatementItem item)
		{
			_item = item;
			// The item must not be null, since subscribing to a null item throws here.
			_item.TextChanged += new EventHandler(_item_TextChanged);
			_item.VisibleChanged+=new EventHandler(_item_VisibleChanged);
			this.ForeColor = Color.Red;
			FlatStyle = FlatStyle.System;
			TextAlign = ContentAlignment.MiddleCenter;
			this.AutoSize = true;
			// This copies the starting state once; the two handlers keep the label in step
			// afterwards.
			this.Text = _item.Text;
            this.Visible = _item.Visible;
		}

		#region Public Methods
		public StatementItem Item
		{
			get { return _item; }
		}
		#endregion PUblic Methods

		#region Event Handling
		void _item_TextChanged(object sender, EventArgs e)
		{
			this.Text = _item.Text;
		}    

		void _item_VisibleChanged(object sender, EventArgs e)
		{
			this.Visible = _item.Visible;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Blue marks the pressed state until release.
			this.ForeColor = Color.Blue;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e); 
			// Returns to the red set in the constructor.
			this.ForeColor = Color.Red;
		}

		#endregion Event handling      
	}
	#endregion Class : StatementCommand
}
