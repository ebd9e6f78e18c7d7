/*
 * Shows one MapOutput on a map surface as a child parameter control and keeps that control's text,
 * tooltip, icon, link state and position in step with the model. SetMapOutput connects the model's
 * change events, and each of them leads to RefreshControl. Moving this control writes its location
 * back to the model. Click and mouse events from the child are raised again as this control's own.
 * The child accepts dragged MapInput or FunctionOutput sources: it asks the parent Map whether a
 * link is allowed, and on drop it raises BeforeLinked and then adds the link.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Vallerio.DataSlave;
using Vallerio.DataSlave.Mapping;

#endregion

namespace Vallerio.DataSlave.UI.Controls.Mapping
{
    /// <summary>
    /// Wraps a single MapInputOutputParameterControl child that fills the whole client area; Tag
    /// holds the shown output's Guid, or null when no output is set.
    /// </summary>
    public class MapOutputControl : MapControl
    {
        private MapInputOutputParameterControl _outputControl;
        private MapOutput _mapOutput;
		
		private Vallerio.DataSlave.Common.IconSizes _iconSize;

		private System.ComponentModel.Container components = null;

		#region Constructor / Dispose

		public MapOutputControl()
		{
			// Double-buffered user painting with redraw on resize, so the control repaints cleanly
			// while it is moved or resized on the map.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();
			_iconSize = Vallerio.DataSlave.Common.IconSizes.Size32x32;
		}

        public MapOutputControl(MapOutput mapOutput)
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();
			_iconSize = Vallerio.DataSlave.Common.IconSizes.Size32x32;

            // Runs after _iconSize is set, so the child created here takes the default 32x32 size.
            SetMapOutput(mapOutput);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
		
		#region Properties

		public Vallerio.DataSlave.Common.IconSizes IconSize
		{
			get { return _iconSize; }
			set 
            {
                // The child is refreshed only when the size really changes. With no output set,
                // RefreshControl returns early, and the stored size is handed to the child when
                // SetMapOutput creates it.
                if (_iconSize != value)
                {
                    _iconSize = value;
                    RefreshControl();
                }
			}
		}
		
		public MapOutput MapOutput
		{
			get { return _mapOutput; }
		}

        public void SetMapOutput(MapOutput mapOutput)
        {
            // Passing the same instance again returns early, so its handlers are never subscribed
            // twice.
            if (_mapOutput == mapOutput) return;

            // The old model is unhooked before it is replaced, so its events no longer refresh
            // this control.
            if (_mapOutput != null)
            {
                _mapOutput.NameChanged -= new EventHandler(_mapOutput_Changed);
                _mapOutput.IconIndexChanged -= new EventHandler(_mapOutput_Changed);
                _mapOutput.CanLinkChanged -= new EventHandler(_mapOutput_Changed);
                _mapOutput.LocationChanged -= new EventHandler(_mapOutput_LocationChanged);
                _mapOutput.ValueChanged -= new EventHandler(_mapOutput_ValueChanged);
            }

            _mapOutput = mapOutput;

            if (_mapOutput == null)
            {
                // With no output, the child is removed and dropped, and PreferedSize then reports
                // an empty size.
                if (_outputControl != null)
                {
                    this.Controls.Remove(_outputControl);
                    _outputControl = null;
                }

                Tag = null;
            }
            else
            {
                // The child is created only once and reused when another output is assigned.
                if (_outputControl == null)
                {
                    _outputControl = new MapInputOutputParameterControl();
                    // The child is set to the Input direction, so the output appears as the
                    // receiving end of a link; this matches the drag handlers, which accept only
                    // sources.
                    _outputControl.LinkDirection = LinkDirection.Input;
                    _outputControl.IconSize = _iconSize;
                    _outputControl.AllowDrop = true;
                    _outputControl.Click += new EventHandler(_outputControl_Click);
                    _outputControl.MouseDown += new MouseEventHandler(_outputControl_MouseDown);
                    _outputControl.MouseUp += new MouseEventHandler(_outputControl_MouseUp);
                    _outputControl.DragEnter += new DragEventHandler(_outputControl_DragEnter);
                    _outputControl.DragDrop += new DragEventHandler(_outputControl_DragDrop);

                    this.Controls.Add(_outputControl);
                }

                _mapOutput.NameChanged += new EventHandler(_mapOutput_Changed);
                _mapOutput.IconIndexChanged += new EventHandler(_mapOutput_Changed);
                _mapOutput.CanLinkChanged += new EventHandler(_mapOutput_Changed);
                _mapOutput.LocationChanged += new EventHandler(_mapOutput_LocationChanged);
                _mapOutput.ValueChanged += new EventHandler(_mapOutput_ValueChanged);

                // GetLinkPoint compares against this Guid to decide whether a requested link end
                // belongs to this control.
                Tag = _mapOutput.Guid;
            }

            RefreshControl();
        }

        public override Size PreferedSize
        {
            get
            {
                if (_mapOutput == null) return new Size();
                return _outputControl.PreferedSize;
            }
        }

        #endregion

        #region Methods

        public override void RefreshControl()
        {
            if (_mapOutput == null) return;

            // The View setting picks the label: the output's name, or its current value as a
            // string. The tooltip always shows the value.
            if (View == MapControlView.Name)
            {
                _outputControl.Text = _mapOutput.Name;
            }
            else
            {
                _outputControl.Text 
                    = Runtime.ValueToString(_mapOutput.Value);
            }

            _outputControl.ToolTip 
                = Runtime.ValueToString(_mapOutput.Value);
            _outputControl.IconIndex = _mapOutput.IconIndex;
            _outputControl.IconSize = _iconSize;
            _outputControl.CanLink = _mapOutput.CanLink;

            // With AutoSize, both position and size come from the model and the child's preferred
            // size. Otherwise only the position is taken from the model and the current size is
            // kept.
            if (AutoSize)
            {
                Size preferedSize = PreferedSize;
                SetBoundsCore(_mapOutput.Location.X, _mapOutput.Location.Y, preferedSize.Width, preferedSize.Height, BoundsSpecified.All);
            }
            else
            {
                SetBoundsCore(_mapOutput.Location.X, _mapOutput.Location.Y, Width, Height, BoundsSpecified.Location);
            }

            // The child is stretched to the full client area, so its coordinates match this
            // control's own.
            if (_outputControl != null)
                _outputControl.SetBounds(0, 0, Width, Height);
        }


        #endregion

        #region Events

        private void _mapOutput_ValueChanged(object sender, System.EventArgs e)
        {
            RefreshControl();
        }

        private void _mapOutput_Changed(object sender, System.EventArgs e)
        {
            RefreshControl();
        }

        /// <summary>
        /// Only the location is updated here; a move does not change the text or size, so no full
        /// refresh is needed.
        /// </summary>
        private void _mapOutput_LocationChanged(object sender, System.EventArgs e)
        {
            SetBoundsCore(
                _mapOutput.Location.X,
                _mapOutput.Location.Y,
                Width,
                Height,
                BoundsSpecified.Location
                );
        }

        public event LinkedEventHandler BeforeLinked;

        /// <summary>
        /// Raised just before a dropped link is added, and carries the target output's name.
        /// </summary>
        protected void OnBeforeLinked()
        { 
            if (BeforeLinked != null)
            {
                BeforeLinked(this, new LinkedEventArgs(_mapOutput.Name));
            }
        }

        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);

            // Keeps the model's location in step when the control is dragged around the map.
            if( _mapOutput != null )
                _mapOutput.Location = Location;
        }

        private void _outputControl_Click(object sender, System.EventArgs e)
        {
            OnClick(e);
        }

        private void _outputControl_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        private void _outputControl_MouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(e);
        }

        public override Point GetLinkPoint(Guid guid)
        {
            // Returns Point.Empty unless the Guid matches this control's output.
            if (_outputControl == null || Tag == null || (Guid)Tag != guid) return Point.Empty;

            Point pt = _outputControl.LinkPoint;

            // Turns the child's link point into parent coordinates. For example, a LinkPoint of
            // (4,10) on a control at Left 100 and Top 50 becomes (104,60).
            pt.Offset(Left, Top);

            return pt;
        }

        private void _outputControl_DragEnter(object sender, DragEventArgs e)
        {
            Map map = _mapOutput.Parent as Map;

            SourceParameter source = null;

            // MapInput is checked first, so if both formats are present, a MapInput source wins
            // over a FunctionOutput.
            if (e.Data.GetDataPresent(typeof(MapInput)))
            {   
                source = (SourceParameter)e.Data.GetData(typeof(MapInput));    
            }
            else if (e.Data.GetDataPresent(typeof(FunctionOutput)))
            {  
                source = (SourceParameter)e.Data.GetData(typeof(FunctionOutput));
            }

            if (source != null && map.CanLink(source, _mapOutput))
            {
                _outputControl.Highlight = true;
            }

            // The effect follows the current Highlight state; DragDrop clears that state once the
            // drop completes.
            if (_outputControl.Highlight)
            {
                e.Effect = DragDropEffects.Link;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void _outputControl_DragDrop(object sender, DragEventArgs e)
        {
            Map map = _mapOutput.Parent as Map;

            SourceParameter source = null;

            if (e.Data.GetDataPresent(typeof(MapInput)))
            {   
                source = (SourceParameter)e.Data.GetData(typeof(MapInput));    
            }
            else if (e.Data.GetDataPresent(typeof(FunctionOutput)))
            {  
                source = (SourceParameter)e.Data.GetData(typeof(FunctionOutput));
            }

            // BeforeLinked is raised and the link is created for any recognised source. The
            // highlight is cleared either way.
            if (source != null)
            {
                OnBeforeLinked();

                map.Links.Add(map.Links.Create(source, _mapOutput));
            }

            _outputControl.Highlight = false;
        }

        protected override void OnViewChanged()
        {
            base.OnViewChanged ();
            // A view change switches between the name and the value text, so the child's label has
            // to be rebuilt.
            RefreshControl();
        }

        #endregion
    }
}
