/*
 * Serves as the abstract base for mapping endpoints that draw a connector dot and can be dragged
 * onto one another to form a link. OnPaint runs DrawBackground, DrawBorder, DrawConnector,
 * DrawImage and DrawText in that order and keeps the returned rectangles for hit testing, with
 * inheriting classes overriding the steps they need. A mouse press records a drag box, and moving
 * outside it with the left button held starts a Link drag carrying DragData, during which the
 * highlight stays on. The LinkDirection, CanLink and Highlight setters redraw and raise their
 * changed events only when the value changes.
 */
namespace Vallerio.DataSlave.UI.Controls.Mapping
{
  using System;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Windows.Forms;
  using System.ComponentModel;
  using Vallerio.DataSlave.Common;
  using static Vallerio.DataSlave.Runtime;          
      
  public abstract class LinkButton : System.Windows.Forms.UserControl
  {
    #region Field Definitions
    /// <summary>
    /// Diameter in pixels of the connector dot; PreferedSize reserves four times this width.
    /// </summary>
    protected const int CONNECTOR_SIZE = 4;
    protected LinkDirection _linkDirection;
    protected bool _canLink;
    protected bool _highlight;
    protected object _dragData;
    // Rectangles used for hit testing UI elements. They are set to Empty rectangles
    // after initialisation. Should be set in the inheriting class' draw method if required
    protected RectangleF _rectConnector;
    protected Rectangle _rectImage;    
    protected RectangleF _rectText;    
    protected int _iconIndex;

    /// <summary>
    /// arguably more simple to use IconSize enumeration for icon size, but in this 
    /// case setting this to 32 and hard coding everything for 32px icons allows any 
    /// size control to be displayed correctly
    /// </summary>
    protected IconSizes _iconSize;

    private Rectangle _dragBoxFromMouseDown;
    private bool _dragging;
    private Container components = null;
    private System.Windows.Forms.ToolTip toolTip;
    private String _toolTipText;
    #endregion

    #region Event Definitions
    public event EventHandler LinkDirectionChanged;
    public event EventHandler CanLinkChanged;
    public event EventHandler HighlightChanged;
    #endregion

    #region Constructor

    /// <summary>
    /// Custom double-buffered painting with a full redraw on resize, since the connector position
    /// depends on Width and Height.
    /// </summary>
    public LinkButton()
    {
      SetStyle(ControlStyles.UserPaint |
        ControlStyles.ResizeRedraw | 
        ControlStyles.AllPaintingInWmPaint |
        ControlStyles.DoubleBuffer, true);

      InitializeComponent();

      // The Reset calls mostly go through the setters, so ResetCanLink raises CanLinkChanged once
      // here because the field starts false; ResetLinkDirection writes the field directly and
      // raises nothing.
      ResetDragData();
      ResetIconIndex();
      ResetHighlight();
      ResetLinkDirection();
      ResetCanLink();
      _iconSize = IconSizes.DEFAULT_ICON_SIZE;
      _rectImage = Rectangle.Empty;
      _rectConnector = Rectangle.Empty;
      _rectText = RectangleF.Empty;
      _dragging = false;
      _iconIndex = -1;
      _toolTipText = "";
    }
    #endregion

    #region Publics

    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      // 
      // LinkButton
      // 
      this.Name = "LinkButton";
    }

    /// <summary>
    /// Changing the size only redraws; the control is not resized, and PreferedSize gives the size
    /// that fits.
    /// </summary>
    public IconSizes IconSize
    {
      get { return _iconSize; }
      set
      {
        if (_iconSize != value)
        {
          _iconSize = value;
          Invalidate();
        }
      }
    }

    [DefaultValue(null)]
    [Description("Data that is linked to/from.")]
    [Category("Behavior")]
    public object DragData
    {
      get{return _dragData;}
      set{_dragData = value;}
    }

    public void ResetDragData()
    {
      DragData = null;
    }

    [Category("Appearance")]
    [DefaultValue(-1)]
    [Description("The Index of the Icon that is displayed in the control.")]
    public int IconIndex
    {
      get{return _iconIndex;}
      // Unlike the other setters this one redraws even when the value is unchanged; -1 means no
      // icon, and PreferedSize then leaves no room for one.
      set
      {
        _iconIndex = value;
        Invalidate();
      }
    }

    public void ResetIconIndex()
    {
      IconIndex = -1;
    }

    [Description("Determines the position of the direction indicator.")]
    [DefaultValue(typeof(LinkDirection), "Output")]
    [Category("Appearance")]
    public LinkDirection LinkDirection
    {
      get { return _linkDirection; }
      set
      {
        if (_linkDirection != value)
        {
          _linkDirection = value;
          Invalidate();
          OnLinkDirectionChanged();
        }
      }
    }

    public void ResetLinkDirection()
    {
      _linkDirection = LinkDirection.Output;
    }

    [DefaultValue(true)]
    [Category("Behavior")]
    [Description("Determines whether this control can be used in further links.")]
    public bool CanLink
    {
      get { return _canLink; }
      set
      {
        if (_canLink != value)
        {
          _canLink = value;
          Invalidate();
          OnCanLinkChanged();
        }
      }
    }

    public void ResetCanLink()
    {
      CanLink = true;
    }

    [Category("Appearance")]
    [DefaultValue(false)]
    [Description("Determines whether this control is currently highlighted.")]
    public bool Highlight
    {
      get { return _highlight; }
      set
      {
        if (_highlight != value)
        {
          _highlight = value;
          Invalidate();
          OnHighlightChanged();
        }
      }
    }

    public void ResetHighlight()
    {
      Highlight = false;
    }

    /// <summary>
    /// Point in the parent's coordinates where a link line attaches: the middle of the left edge
    /// for Input, of the right edge otherwise; Left 10, Top 20, 100 by 24 as Output gives (110,
    /// 32).
    /// </summary>
    public Point LinkPoint
    {
      get
      {
        Point p;

        if (_linkDirection == LinkDirection.Input)
        {
          p = new Point(Left, Top + (Height / 2));
        }
        else
        {
          p = new Point(Left + Width, Top + (Height / 2));
        }

        return p;
      }
    }


    protected virtual void OnLinkDirectionChanged()
    {
      LinkDirectionChanged?.Invoke(this, new EventArgs());
    }

    protected virtual void OnCanLinkChanged()
    {
      CanLinkChanged?.Invoke(this, new EventArgs());
    }

    protected virtual void OnHighlightChanged()
    {
      HighlightChanged?.Invoke(this, new EventArgs());
    }

    #endregion

    #region Event Handlers
    /// <summary>
    /// Clears the highlight when a drag passes off this control, so the control does not stay lit.
    /// </summary>
    protected override void OnDragLeave(EventArgs e)
    {
      Highlight = false;
      base.OnDragLeave(e);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      DrawBackground(e.Graphics);
      DrawBorder(e.Graphics);
      // Stores each drawn area so later hit tests use the rectangles from the latest paint.
      _rectConnector = DrawConnector(e.Graphics);
      _rectImage = DrawImage(e.Graphics);
      _rectText = DrawText(e.Graphics);
      base.OnPaint(e);
    }

    /// <summary>
    /// Hovering turns on both the highlight and the tooltip.
    /// </summary>
    protected override void OnMouseEnter(EventArgs e)
    {
      toolTip.Active = true;
      Highlight = true;
      base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      // While this control is the drag source the highlight stays on after the pointer leaves.
      if (!_dragging)
      {
        Highlight = false;
      }
      base.OnMouseLeave(e);
      toolTip.Active = false;
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      // Remember where we pushed the mouse down for dragging.
      Size dragSize = SystemInformation.DragSize;
      // Centres a box of the system drag size on the press point; movement inside it does not
      // count as a drag.
      _dragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width / 2),
        e.Y - (dragSize.Height / 2)), dragSize);
      base.OnMouseDown(e);
      // Reapplies the stored text so the tooltip shows the latest value set through ToolTip.
      toolTip.SetToolTip(this, _toolTipText);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      if(((e.Button & MouseButtons.Left) == MouseButtons.Left)		//can be dragged (link only currently)
        && (_dragBoxFromMouseDown != Rectangle.Empty)				//box to drag from present
        && (!_dragBoxFromMouseDown.Contains(e.X, e.Y))				//mouse position is not within the drag box	
        && (_dragData != null)	)									//non null user data in control
      {
        // This flag keeps OnMouseLeave from clearing the highlight while the pointer leaves during
        // the drag.
        _dragging = true;

        //force any link boxes that may be under the object
        //to be un-highlighted when the object 'moves away'					
        DoDragDrop(_dragData, DragDropEffects.Link);
        // DoDragDrop returns only when the drag ends, so both flags are cleared once the link drag
        // is over.
        _dragging = Highlight = false;					
      }
      base.OnMouseMove (e);
    }

    protected virtual void DrawBackground(Graphics g)
		{
		}

    protected virtual void DrawBorder(Graphics g)
		{
		}

    protected virtual RectangleF DrawConnector(Graphics g)
		{
      RectangleF rect;

      // Input places the dot 3 pixels from the left edge, Output twice the dot size from the
      // right; a 100 by 24 Output control draws it at (92, 10), using integer division for the
      // vertical offset.
      if (_linkDirection == LinkDirection.Input)
        rect = new RectangleF(3, (Height-CONNECTOR_SIZE)/2, CONNECTOR_SIZE, CONNECTOR_SIZE);
      else
        rect = new RectangleF(
          (Width-CONNECTOR_SIZE-CONNECTOR_SIZE), 
          (Height-CONNECTOR_SIZE)/2, CONNECTOR_SIZE, CONNECTOR_SIZE);

      // A white dot means CanLink is set and a black one that it is not; both get a black outline.
      if (_canLink)
      {
        using (SolidBrush brush = new SolidBrush(Color.White))
        {
          g.FillEllipse(brush, rect);
        }
      }
      else
      {
        using (SolidBrush brush = new SolidBrush(Color.Black))
        {
          g.FillEllipse(brush, rect);
        }
      }

      using (Pen pen = new Pen(Color.Black))
      {
        g.DrawEllipse(pen, rect);
      }

      return rect;
		}

    protected virtual Rectangle DrawImage(Graphics g)
		{
      // to be implemented in inheriting class where needed
      return Rectangle.Empty;
		}

    protected virtual RectangleF DrawText(Graphics g)
		{
      // to be implemented in inheriting class where needed
      return RectangleF.Empty;
		}
    /// <summary>
    /// Width adds the measured text plus 4, the icon size when IconIndex is set, a 4 pixel gap and
    /// four connector sizes; height is the icon size plus 8. With text 50 wide and an icon size
    /// whose value is 32 this gives 54 + 32 + 4 + 16 = 106 by 40.
    /// </summary>
    public virtual Size PreferedSize
    {
      get 
      {
        /// to be used in Resetting a controls sizes to its most 
        /// contained state where neccessary
        int Width = 0;
        // These locals shadow the control's Width and Height; the icon size enum's numeric value
        // is used as a pixel count.
        int Height = (int)_iconSize + 8;
                      
        SizeF textSize;
        // A Graphics is created on each call to measure Text in the current Font, then disposed.
        using (Graphics g = CreateGraphics())
        {
          textSize = g.MeasureString(this.Text, this.Font);
        }
  
        Width += ((int)textSize.Width + 4);
        if (_iconIndex > -1)
          Width += (int)_iconSize;
        Width += 4;
        Width += (CONNECTOR_SIZE * 4);

        return new Size(Width, Height);
      }
    }
    #endregion

    /// <summary>
    /// Gets the tooltip text for the control.
    /// </summary>
    new public String ToolTip
    {
      get
      {
        // Reads back from the ToolTip component, so text that SetToolTip did not apply leaves the
        // earlier value.
        return toolTip.GetToolTip(this);
      }
      set
      {
        SetToolTip(value);
      }
    }

    private delegate void SetToolTipCallback(String toolTip);

    /// <summary>
    /// Sets the tooltip text.
    /// </summary>
    /// <param name="tip">The tooltip text.</param>
    private void SetToolTip(String tip)
    {
      // When the machine settings turn tooltips off, the text is neither stored nor shown.
      if (Runtime.MachineSettings.ShowToolTips == false)
      {
        return;
      }

      // A call from another thread is passed to the UI thread with a blocking Invoke, where it
      // runs the else branch.
      if (InvokeRequired)
      {
        var d = new SetToolTipCallback(SetToolTip);
        Invoke(d, new object[] { tip });
      }
      else
      {
        // The text is kept so OnMouseDown can apply it again.
        _toolTipText = tip;
        toolTip.SetToolTip(this, tip);
      }
    }

  }
}
