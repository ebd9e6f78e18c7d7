/*
 * Shows one MapInput on the mapping surface as a control filled by a single output-direction
 * parameter button. SetMapInput rebinds the control: it moves the event subscriptions from the old
 * input to the new one, creates or removes the child button, and stores the input's Guid in Tag.
 * RefreshControl then copies the name or value text, tooltip, icon and link state into the button
 * and positions the control at the input's Location. Position is synchronised both ways: the
 * input's LocationChanged moves the control, and OnMove writes the control's position back to the
 * input. Clicks and mouse presses on the child button are re-raised as this control's own events.
 */
using System;

using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.UI.Controls.Mapping	{
	public class MapInputControl : MapControl {
		private MapInput _mapInput;
		/// <summary>
		/// Defaults to Medium in both constructors and is pushed to the child button on every
		/// refresh.
		/// </summary>
		private IconSizes _iconSize;
		/// <summary>
		/// Created the first time an input is bound and reused for later inputs. It is removed when
		/// the input is set to null.
		/// </summary>
		private MapInputOutputParameterControl _inputControl;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// With no input bound, RefreshControl returns at once, so nothing is sized or shown until
		/// SetMapInput is called.
		/// </summary>
		public MapInputControl() {
			// User painting with double buffering and full repaint on resize; the child button
			// does the actual drawing.
			SetStyle(	ControlStyles.UserPaint | 
				ControlStyles.ResizeRedraw | 
				ControlStyles.AllPaintingInWmPaint | 
				ControlStyles.DoubleBuffer , true );			InitializeComponent();
			_iconSize = IconSizes.Medium;
		}
		
		public MapInputControl(MapInput mapInput) {
			SetStyle(	ControlStyles.UserPaint | 
				ControlStyles.ResizeRedraw | 
				ControlStyles.AllPaintingInWmPaint | 
				ControlStyles.DoubleBuffer , true );
			InitializeComponent();
			_iconSize = IconSizes.Medium;
			
			SetMapInput(mapInput);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// The setter refreshes only when the size actually changes. Before an input is bound, the
		/// new size reaches the child only through a later refresh.
		/// </summary>
		public IconSizes IconSize {
			get {return _iconSize;}
			set {
				if(_iconSize != value) {
					_iconSize = value;
					RefreshControl();
				}
			}
		}

		public MapInput MapInput {
			get {return _mapInput;}
		}

		public void SetMapInput(MapInput mapInput) {
			// Rebinding the same instance is a no-op, which prevents the handlers below from being
			// attached twice.
			if(_mapInput == mapInput) return;
			// The old input's handlers are detached first so that it no longer moves or refreshes
			// this control.
			if(_mapInput != null) {
				_mapInput.NameChanged -= new EventHandler(_mapInput_Changed);
				_mapInput.IconIndexChanged -= new EventHandler(_mapInput_Changed);
				_mapInput.CanLinkChanged -= new EventHandler(_mapInput_Changed);
				_mapInput.LocationChanged -= new EventHandler(_mapInput_LocationChanged);
				_mapInput.ValueChanged -= new EventHandler(_mapInput_ValueChanged);
			}
			_mapInput = mapInput;
			// With no input, both the child and Tag are cleared, so GetLinkPoint returns
			// Point.Empty for any Guid.
			if(_mapInput == null) {
				if(_inputControl != null) {
					this.Controls.Remove(_inputControl);
					_inputControl = null;
				}
				this.Tag = null;
			} else {
				if(_inputControl == null) {
					_inputControl = new MapInputOutputParameterControl();
					// An input is a data source, so its button carries an output connector for
					// links to leave from.
					_inputControl.LinkDirection = LinkDirection.Output;
					_inputControl.IconSize = _iconSize;
					_inputControl.Click += new System.EventHandler(_inputControl_Click);
					_inputControl.MouseDown +=new MouseEventHandler(_inputControl_MouseDown);
					_inputControl.MouseUp +=new MouseEventHandler(_inputControl_MouseUp);
					this.Controls.Add(_inputControl);
				}
				// The button's drag payload is the MapInput itself.
				_inputControl.DragData = _mapInput;

				// These handlers are attached to each new input and removed from the old one
				// above.
				_mapInput.NameChanged += new EventHandler(_mapInput_Changed);
				_mapInput.IconIndexChanged += new EventHandler(_mapInput_Changed);
				_mapInput.CanLinkChanged += new EventHandler(_mapInput_Changed);
				_mapInput.LocationChanged += new EventHandler(_mapInput_LocationChanged);
				
				_mapInput.ValueChanged += new EventHandler(_mapInput_ValueChanged);
				// Tag holds the input's Guid, which GetLinkPoint compares against to decide
				// whether a link ends here.
				this.Tag = _mapInput.Guid;
			}
			RefreshControl();
		}

		public override Size PreferedSize {
			get {
				// Empty size when unbound; otherwise the control takes its preferred size from the
				// child button.
				return (_mapInput == null? new Size(): _inputControl.PreferedSize);
			}
		}

		public override void RefreshControl() {
			if(_mapInput == null) {
				return;
			}
			// The View option chooses between showing the input's name and its current value. The
			// tooltip below always shows the value.
			if(View == MapInputViewOption.DataSlaveName) {
				_inputControl.Text = _mapInput.Name;
			} else {
				_inputControl.Text = Runtime.ValueToString(_mapInput.Value);
			}
			_inputControl.ToolTip = Runtime.ValueToString(_mapInput.Value);
			_inputControl.IconIndex = _mapInput.IconIndex;
			_inputControl.IconSize = _iconSize;
			_inputControl.CanLink = _mapInput.CanLink;
			// With AutoSize, both size and position come from the model. Otherwise only the
			// position is applied and the current size is kept.
			if(this.AutoSize) {
				Size size = PreferedSize;
				this.SetBoundsCore(_mapInput.Location.X, _mapInput.Location.Y, size.Width, size.Height, System.Windows.Forms.BoundsSpecified.All);
			}  else  {
				this.SetBoundsCore(_mapInput.Location.X, _mapInput.Location.Y, Width, Height, System.Windows.Forms.BoundsSpecified.Location);
			}
			// The child button always fills the whole control.
			if(_inputControl != null) {
				_inputControl.SetBounds(0,0,this.Width,this.Height);
			}
		}
		private void _mapInput_ValueChanged(object sender, EventArgs e) {
			RefreshControl();
		}
		private void _mapInput_Changed(object sender, EventArgs e) {
			RefreshControl();
		}
		private void _mapInput_LocationChanged(object sender, EventArgs e) {
			// A location change only moves the control and skips the full refresh, so the text,
			// icon and size are left as they are.
			this.SetBoundsCore(_mapInput.Location.X, _mapInput.Location.Y, Width, Height, System.Windows.Forms.BoundsSpecified.Location);
		}

		/// <summary>
		/// Dragging the control on the surface writes its new position back into the MapInput,
		/// keeping the model and the view in step.
		/// </summary>
		protected override void OnMove(EventArgs e)  {
			base.OnMove (e);
			if(_mapInput != null) {
				_mapInput.Location = this.Location;
			}
		}

		/// <summary>
		/// Re-raising the child's events lets anything listening on this control see clicks and
		/// presses made on the button that covers it.
		/// </summary>
		private void _inputControl_Click(object sender, EventArgs e) {
			OnClick(e);
		}
		private void _inputControl_MouseDown(object sender, MouseEventArgs e) {
			OnMouseDown(e);
		}
		private void _inputControl_MouseUp(object sender, MouseEventArgs e) {
			OnMouseUp(e);
		}

		/// <summary>
		/// Returns the child's connector point converted to the parent's coordinates. For example,
		/// a LinkPoint of (90,12) on a control at (200,50) gives (290,62). It returns Point.Empty
		/// when no input is bound or when the Guid is not this input's.
		/// </summary>
		public override Point GetLinkPoint(Guid guid) {
			if(_inputControl == null || this.Tag == null || (Guid)this.Tag != guid) {
				return Point.Empty;
			}
			Point pt = _inputControl.LinkPoint;
			pt.Offset(this.Left, this.Top);
			return pt;			
		}

		/// <summary>
		/// Switching between name and value view requires the button text to be rebuilt.
		/// </summary>
		protected override void OnViewChanged()	{
			base.OnViewChanged ();
			RefreshControl();
		}
	}
}
