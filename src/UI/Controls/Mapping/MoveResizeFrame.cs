/*
 * Draws a hollow ring, FrameWidth pixels thick, around a target control and keeps the two aligned.
 * The target's Move and Resize events push the frame to the target's bounds grown by the ring
 * width. The frame's own moves push the target back to the frame's bounds shrunk by the same
 * amount. OnResize cuts the control's Region down to the ring, so the interior shows what lies
 * beneath and clicks there miss the frame. Hovering picks a resize handle and cursor, a left press
 * away from a handle starts a drag that reports each step through Moved, and release ends it with
 * MoveComplete.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Vallerio.DataSlave.UI.Controls.Mapping
{
    /// <summary>
    /// Summary description for MoveResizeFrame.
    /// </summary>
    public class MoveResizeFrame : System.Windows.Forms.Control
    {
        public MoveResizeFrame()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // User painting with double buffering, and painting only in WM_PAINT, keeps handle
            // redraws from flickering; ResizeRedraw repaints the whole ring after each size change
            // because the handle positions depend on the size.
            SetStyle(ControlStyles.UserPaint|ControlStyles.ResizeRedraw|ControlStyles.AllPaintingInWmPaint|ControlStyles.DoubleBuffer,true);
            // Not selectable, so a click on the frame does not move focus to it.
            SetStyle(ControlStyles.Selectable,false);
            // By default every handle in All is enabled and none is hovered.
            _resizePoints = ResizePoints.All;
            _resizePoint = ResizePoints.None;
            _masterFrame = false;
            _control = null;
        }
        
        public MoveResizeFrame(Control control)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            SetStyle(ControlStyles.UserPaint|ControlStyles.ResizeRedraw|ControlStyles.AllPaintingInWmPaint|ControlStyles.DoubleBuffer,true);
            SetStyle(ControlStyles.Selectable,false);
            _resizePoints = ResizePoints.All;
            _resizePoint = ResizePoints.None;
            _masterFrame = false;
            // Assigning through the property hooks the target's events and sizes the frame around
            // it at once; ControlChanged fires too, but nothing can have subscribed yet.
            this.Control = control;
        }

        /// <summary>
        /// Designer required
        /// </summary>
        private void InitializeComponent()
        {
        }

        protected override void Dispose(bool disposing)
        {
            // The target's Move and Resize events hold references to this frame's handlers, so
            // they are removed here; otherwise the target would keep calling into a disposed
            // frame.
            if (disposing && _control != null)
            {
                _control.Move -= new EventHandler(_control_Move);
                _control.Resize -= new EventHandler(_control_Resize);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Ring thickness in pixels, shared by every frame; it also sets the handle size and the
        /// offset used by RepositionFrame and RepositionControl.
        /// </summary>
        public static int FrameWidth
        {
            get
            {
                return _frameWidth;
            }
        }

        /// <summary>
        /// Marks a frame as the master one, painted hatched and with inverted handle colours;
        /// setting the current value again does nothing and raises no event.
        /// </summary>
        internal bool MasterFrame
        {
            get
            {
                return _masterFrame;
            }

            set
            {
                if (_masterFrame != value)
                {
                    _masterFrame = value;
                    this.Invalidate();

                    this.OnMasterFrameChanged();
                }
            }
        }

        /// <summary>
        /// Flags for which handles are drawn and can be hovered; a change repaints because the set
        /// of drawn handles changes.
        /// </summary>
        public ResizePoints ResizePoints
        {
            get
            {
                return _resizePoints;
            }

            set
            {
                if (_resizePoints != value)
                {
                    _resizePoints = value;
                    this.Invalidate();

                    this.OnResizePointsChanged();
                }
            }
        }
        /// <summary>
        /// The handle under the mouse, kept up to date by hover tracking in OnMouseMove; None means
        /// a left press starts a move. It does not affect painting, so the setter does not
        /// invalidate.
        /// </summary>
        public ResizePoints ResizePoint
        {
            get
            {
                return _resizePoint;
            }

            set
            {
                if (_resizePoint != value)
                {
                    _resizePoint = value;

                    this.OnResizePointChanged();
                }
            }
        }
        /// <summary>
        /// Swapping targets moves the Move and Resize subscriptions from the old target to the new
        /// one before repositioning. A null value only unhooks and leaves the frame where it is,
        /// since RepositionFrame does nothing without a target.
        /// </summary>
        public Control Control
        {
            get
            {
               return _control;
            }

            set
            {
                if (_control != value)
                {
                    if (_control != null)
                    {
                        _control.Move -= new EventHandler(_control_Move);
                        _control.Resize -= new EventHandler(_control_Resize);
                    }

                    _control = value;

                    if (_control != null)
                    {
                        _control.Move += new EventHandler(_control_Move);
                        _control.Resize +=new EventHandler(_control_Resize);
                    }

                    this.RepositionFrame();

                    this.OnControlChanged();
                }
            }
        }

        /// <summary>
        /// Each On method raises its event with this frame as sender, and only when there are
        /// subscribers.
        /// </summary>
        public event EventHandler ResizePointsChanged;
        protected virtual void OnResizePointsChanged()
        {
            if (ResizePointsChanged != null)
            {
                ResizePointsChanged(this,EventArgs.Empty);
            }
        }

        public event EventHandler MasterFrameChanged;
        protected virtual void OnMasterFrameChanged()
        {
            if (MasterFrameChanged != null)
            {
                MasterFrameChanged(this,EventArgs.Empty);
            }
        }

        public event EventHandler ResizePointChanged;
        protected virtual void OnResizePointChanged()
        {
            if (ResizePointChanged != null)
            {
                ResizePointChanged(this,EventArgs.Empty);
            }
        }

        public event EventHandler ControlChanged;
        protected virtual void OnControlChanged()
        {
            if (ControlChanged != null)
            {
                ControlChanged(this,EventArgs.Empty);
            }
        }

        public event EventHandler MoveStart;
        protected virtual void OnMoveStart()
        {
            if (MoveStart != null)
            {
                MoveStart(this,EventArgs.Empty);
            }
        }

        /// <summary>
        /// Carries the step since the last report, not an absolute location.
        /// </summary>
        public event MoveEventHandler Moved;
        protected virtual void OnMoved(Point vector)
        {
            if (Moved != null)
            {
                Moved(this, new MoveEventArgs(vector));
            }
        }

        public event EventHandler MoveComplete;
        protected virtual void OnMoveComplete()
        {
            if (MoveComplete != null)
            {
                MoveComplete(this,EventArgs.Empty);
            }
        }

        /// <summary>
        /// Fills the whole client area, but the Region set in OnResize clips the fill to the ring;
        /// each enabled handle is then drawn on top.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
        {
            Region fullFrame = new Region(this.ClientRectangle);
            Region hollowFrame = new Region(new Rectangle(
                this.ClientRectangle.Left + _frameWidth,
                this.ClientRectangle.Top + _frameWidth,
                this.ClientRectangle.Right - 2*_frameWidth,
                this.ClientRectangle.Bottom - 2*_frameWidth
                ));
            Rectangle innerRectangle = this.ClientRectangle;
            innerRectangle.Inflate(-_frameWidth,-_frameWidth);

            if (_masterFrame)
            {
                // The hatch mixes white with the theme highlight so the master frame stands apart
                // from the others.
                HatchBrush masterFrameHatch = new HatchBrush(HatchStyle.BackwardDiagonal,Color.White,Theme.Highlight);
                try
                {
                    pe.Graphics.FillRegion(masterFrameHatch,fullFrame);
                }
                finally
                {
                    masterFrameHatch.Dispose();
                }
            }
            else
            {
                SolidBrush highlightBrush = new SolidBrush(Theme.Highlight);
                try
                {
                    pe.Graphics.FillRegion(highlightBrush,fullFrame);
                }
                finally
                {
                    highlightBrush.Dispose();
                }
            }

            // Each flag is tested separately, so any combination of handles can be shown.
            if ((_resizePoints & ResizePoints.North) > 0)
            {
                PaintResizePoint(pe.Graphics,GetResizePoint(ResizePoints.North));
            }
            if ((_resizePoints & ResizePoints.NorthEast) > 0)
            {
                PaintResizePoint(pe.Graphics,GetResizePoint(ResizePoints.NorthEast));
            }
            if ((_resizePoints & ResizePoints.East) > 0)
            {
                PaintResizePoint(pe.Graphics,GetResizePoint(ResizePoints.East));
            }
            if ((_resizePoints & ResizePoints.SouthEast) > 0)
            {
                PaintResizePoint(pe.Graphics,GetResizePoint(ResizePoints.SouthEast));
            }
            if ((_resizePoints & ResizePoints.South) > 0)
            {
                PaintResizePoint(pe.Graphics,GetResizePoint(ResizePoints.South));
            }
            if ((_resizePoints & ResizePoints.SouthWest) > 0)
            {
                PaintResizePoint(pe.Graphics,GetResizePoint(ResizePoints.SouthWest));
            }
            if ((_resizePoints & ResizePoints.West) > 0)
            {
                PaintResizePoint(pe.Graphics,GetResizePoint(ResizePoints.West));
            }
            if ((_resizePoints & ResizePoints.NorthWest) > 0)
            {
                PaintResizePoint(pe.Graphics,GetResizePoint(ResizePoints.NorthWest));
            }

            base.OnPaint (pe);
        }

        /// <summary>
        /// Rebuilds the ring from the new client size. At 108 by 58, the inner rectangle is at
        /// (4,4) and sized 100 by 50, which leaves a 4-pixel ring.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            Region ringRegion = new Region(this.ClientRectangle);
            Region innerRegion = new Region(new Rectangle(
                this.ClientRectangle.Left + _frameWidth,
                this.ClientRectangle.Top + _frameWidth,
                this.ClientRectangle.Right - 2*_frameWidth,
                this.ClientRectangle.Bottom - 2*_frameWidth
                ));

            ringRegion.Exclude(innerRegion);

            // Setting Region limits both painting and mouse hits to the ring.
            this.Region = ringRegion;

            base.OnResize (e);
        }

        /// <summary>
        /// The target was moved or resized from outside, so the frame follows it.
        /// </summary>
        private void _control_Move(object sender, EventArgs e)
        {
            this.RepositionFrame();
        }

        private void _control_Resize(object sender, EventArgs e)
        {
            this.RepositionFrame();
        }

        /// <summary>
        /// A left press chooses move or resize from the handle that OnMouseMove last hovered. For a
        /// move, the press point inside the frame becomes the grab offset and the current Location
        /// becomes the baseline for vectors.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (_resizePoint == ResizePoints.None)
                {
                    _moving = true;
                    _offset = new Point(e.X,e.Y);
                    _lastLocation = this.Location;

                    this.OnMoveStart();
                }
                else
                {
                    // While resizing, OnMouseMove stops updating the hovered handle, so
                    // ResizePoint holds steady until release.
                    _resizing = true;
                }
            }

            base.OnMouseDown (e);
        }

        /// <summary>
        /// Release ends a move with MoveComplete; ending a resize raises no event.
        /// </summary>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (_moving)
                {
                    _moving = false;

                    this.OnMoveComplete();
                }
                else if (_resizing )
                {
                    _resizing = false;
                }
            }

            base.OnMouseUp (e);
        }

        /// <summary>
        /// During a move, the mouse's distance from the grab point is added to Location to find
        /// where the frame should be. Grabbed at (10,5) with Location (100,50), a mouse at (13,5)
        /// gives (103,50) and a vector of (3,0) from _lastLocation. The frame's Location is not
        /// changed here; the step only goes out through Moved.
        /// </summary>
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            if (_moving)
            {
                Size offset = new Size(e.X - _offset.X, e.Y - _offset.Y);
                Point newLocation = new Point(this.Location.X + offset.Width,this.Location.Y + offset.Height);

                // Zero steps are skipped; once _lastLocation catches up, repeated events at the
                // same spot report nothing.
                if (newLocation != _lastLocation)
                {
                    Point vector = new Point(newLocation.X - _lastLocation.X,newLocation.Y - _lastLocation.Y);
                    _lastLocation = newLocation;
                    this.OnMoved(vector);
                }
            }
            else if (!_resizing)
            {
                // northern...
                Rectangle resizePoint = GetResizePoint(ResizePoints.North);
                // Handles are tested clockwise from North, and the first enabled handle that
                // contains the mouse wins; a hit on a disabled handle falls through to the next
                // test.
                if (resizePoint.Contains(e.X,e.Y) && (_resizePoints & ResizePoints.North) > 0)
                {
                    this.Cursor = Cursors.SizeNS;
                    this.ResizePoint = ResizePoints.North;
                }
                else
                {
                    resizePoint = GetResizePoint(ResizePoints.NorthEast);
                    if (resizePoint.Contains(e.X,e.Y) && (_resizePoints & ResizePoints.NorthEast) > 0)
                    {
                        this.Cursor = Cursors.SizeNESW;
                        this.ResizePoint = ResizePoints.NorthEast;
                    }
                    else
                    {
                        resizePoint = GetResizePoint(ResizePoints.East);
                        if (resizePoint.Contains(e.X,e.Y) && (_resizePoints & ResizePoints.East) > 0)
                        {
                            this.Cursor = Cursors.SizeWE;
                            this.ResizePoint = ResizePoints.East;
                        }
                        else
                        {
                            resizePoint = GetResizePoint(ResizePoints.SouthEast);
                            if (resizePoint.Contains(e.X,e.Y) && (_resizePoints & ResizePoints.SouthEast) > 0)
                            {
                                this.Cursor = Cursors.SizeNWSE;
                                this.ResizePoint = ResizePoints.SouthEast;
                            }
                            else
                            {
                                resizePoint = GetResizePoint(ResizePoints.South);
                                if (resizePoint.Contains(e.X,e.Y) && (_resizePoints & ResizePoints.South) > 0)
                                {
                                    this.Cursor = Cursors.SizeNS;
                                    this.ResizePoint = ResizePoints.South;
                                }
                                else
                                {
                                    resizePoint = GetResizePoint(ResizePoints.SouthWest);
                                    if (resizePoint.Contains(e.X,e.Y) && (_resizePoints & ResizePoints.SouthWest) > 0)
                                    {
                                        this.Cursor = Cursors.SizeNESW;
                                        this.ResizePoint = ResizePoints.SouthWest;
                                    }
                                    else
                                    {
                                        resizePoint = GetResizePoint(ResizePoints.West);
                                        if (resizePoint.Contains(e.X,e.Y) && (_resizePoints & ResizePoints.West) > 0)
                                        {
                                            this.Cursor = Cursors.SizeWE;
                                            this.ResizePoint = ResizePoints.West;
                                        }
                                        else
                                        {
                                            resizePoint = this.GetResizePoint(ResizePoints.NorthWest);
                                            if (resizePoint.Contains(e.X,e.Y) && (_resizePoints & ResizePoints.NorthWest) > 0)
                                            {
                                                this.Cursor = Cursors.SizeNWSE;
                                                this.ResizePoint = ResizePoints.NorthWest;
                                            }
                                            else
                                            {
                                                // Anywhere else on the ring means a move, so the
                                                // four-way cursor is shown and the handle is
                                                // cleared.
                                                this.Cursor = Cursors.SizeAll;
                                                this.ResizePoint = ResizePoints.None;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            base.OnMouseMove (e);
        }

        /// <summary>
        /// Each move of the frame puts the target back inside it; the target's Move event then
        /// calls RepositionFrame, which computes the frame's current bounds, because growing and
        /// shrinking by the same width cancel out.
        /// </summary>
        protected override void OnMove(EventArgs e)
        {
            this.RepositionControl();

            base.OnMove(e);
        }


        /// <summary>
        /// Handles are white with a black outline normally and inverted on the master frame; the
        /// brush and pen are created per call and disposed after drawing.
        /// </summary>
        private void PaintResizePoint(Graphics g, Rectangle resizePoint)
        {
            SolidBrush resizePointBrush;
            Pen resizePointPen;
            if (_masterFrame )
            {
                resizePointBrush = new SolidBrush(Color.Black);
                resizePointPen = new Pen(Color.White);
            }
            else
            {
                resizePointBrush = new SolidBrush(Color.White);
                resizePointPen = new Pen(Color.Black);
            }

            g.FillRectangle(resizePointBrush,resizePoint);
            g.DrawRectangle(resizePointPen,resizePoint);

            resizePointBrush.Dispose();
            resizePointPen.Dispose();
        }

        /// <summary>
        /// Returns a handle square in client coordinates, FrameWidth - 1 on a side, because
        /// DrawRectangle's outline reaches one pixel past that size and so fills the ring's width.
        /// Middle handles are centred: on a 108 by 58 frame, North sits at (52,0) and East at
        /// (104,27). Any value other than the eight single directions leaves the square at (0,0).
        /// </summary>
        private Rectangle GetResizePoint(ResizePoints resizePoint)
        {
            Rectangle resizePointRectangle = new Rectangle(0,0,_frameWidth - 1,_frameWidth - 1);

            switch (resizePoint)
            {
                case ResizePoints.North:
                    resizePointRectangle.Location= new Point(
                        (ClientRectangle.Width - _frameWidth)/2,
                        ClientRectangle.Top
                        );
                    break;
                case ResizePoints.NorthEast:
                    resizePointRectangle.Location = new Point(
                        ClientRectangle.Right - _frameWidth,
                        ClientRectangle.Top
                        );
                    break;
                case ResizePoints.East:
                    resizePointRectangle.Location = new Point(
                        ClientRectangle.Right - _frameWidth,
                        (ClientRectangle.Height - _frameWidth)/2
                        );
                    break;
                case ResizePoints.SouthEast:
                    resizePointRectangle.Location = new Point(
                        ClientRectangle.Right - _frameWidth,
                        ClientRectangle.Height - _frameWidth
                        );
                    break;
                case ResizePoints.South:
                    resizePointRectangle.Location= new Point(
                        (ClientRectangle.Width - _frameWidth)/2,
                        ClientRectangle.Height - _frameWidth
                        );
                    break;
                case ResizePoints.SouthWest:
                    resizePointRectangle.Location = new Point(
                        ClientRectangle.Left,
                        ClientRectangle.Height - _frameWidth
                        );
                    break;
                case ResizePoints.West:
                    resizePointRectangle.Location = new Point(
                        ClientRectangle.Left,
                        (ClientRectangle.Height - _frameWidth)/2
                        );
                    break;
                case ResizePoints.NorthWest:
                    resizePointRectangle.Location = new Point(
                        ClientRectangle.Left,
                        ClientRectangle.Top
                        );
                    break;
            }

            return resizePointRectangle;
        }

        /// <summary>
        /// Grows the target's bounds by FrameWidth on every side: a target at (20,30) sized 100 by
        /// 50 gives a frame at (16,26) sized 108 by 58. Both are parent coordinates, so the mapping
        /// assumes the frame and the target share a parent.
        /// </summary>
        private void RepositionFrame()
        {
            if (_control != null)
            {
                Rectangle bounds = _control.Bounds;
                bounds.Inflate(_frameWidth,_frameWidth);

                this.SetBounds(
                    bounds.X,
                    bounds.Y,
                    bounds.Width,
                    bounds.Height
                    );
            }
        }

        /// <summary>
        /// The inverse of RepositionFrame: shrinks the frame's bounds by FrameWidth on every side
        /// to get the target's bounds.
        /// </summary>
        private void RepositionControl()
        {
            if (_control != null)
            {
                Rectangle bounds = this.Bounds;
                bounds.Inflate(-_frameWidth,-_frameWidth);

                _control.SetBounds(
                    bounds.X,
                    bounds.Y,
                    bounds.Width,
                    bounds.Height
                    ); 
            }
        }

        private ResizePoints _resizePoints;
        private ResizePoints _resizePoint;
        private Control _control;
        /// <summary>
        /// Set by a left press on a handle and cleared on release; while set, hover tracking
        /// pauses.
        /// </summary>
        private bool _resizing;
        /// <summary>
        /// Set by a left press away from any handle; while set, mouse moves raise Moved.
        /// </summary>
        private bool _moving;
        private bool _masterFrame;
        /// <summary>
        /// Location last reported through Moved, and the base for the next vector.
        /// </summary>
        private Point _lastLocation;
        /// <summary>
        /// Mouse position within the frame at the press, in client coordinates.
        /// </summary>
        private Point _offset;
        static int _frameWidth = 4;
    }
}
