/*
 * Shows one mapping function as a box on the map designer: a title bar over two columns of link
 * buttons, with inputs on the left half and outputs on the right. SetFunction builds the title bar
 * and one parameter control per input and output, and subscribes to the function's and parameters'
 * change events. Each of those events ends in RefreshControl, which copies names, icons, values
 * and pinned state into the children and lays them out from PreferedSize. Two 250 ms timers,
 * started and stopped by mouse and drag enter/leave on the box and its children, expand the box on
 * hover and collapse it again. Clicks on link buttons map back to parameters through the Guid in
 * each button's Tag and are re-raised as Input/Output events, while drops on input buttons add a
 * Link to the parent Map.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.UI.Common;

namespace Vallerio.DataSlave.UI.Controls.Mapping
{
    public class MapFunctionControl : MapControl
    {
		/// <summary>
		/// Delay in milliseconds between the pointer or a drag leaving the box and the box
		/// collapsing.
		/// </summary>
		private const int COLLAPSE_TIME = 250;
		/// <summary>
		/// Delay in milliseconds between the pointer or a drag entering the box and the box
		/// expanding.
		/// </summary>
		private const int EXPAND_TIME = 250;

        private System.ComponentModel.Container components = null;
        /// <summary>
        /// System.Timers timers raise Elapsed off the UI thread, so both Elapsed handlers marshal
        /// back through BeginInvoke before they touch the control.
        /// </summary>
        private System.Timers.Timer _collapseTimer;
        private System.Timers.Timer _expandTimer;
        private TitleBarControl _titleControl;
        private Function _function;
        private IconSizes _iconSize;
        /// <summary>
        /// Hover-driven expansion only; the Expanded property also counts the function's pinned
        /// flag, so read that property rather than this field.
        /// </summary>
        private bool _expanded;
        private bool _canEdit;
        /// <summary>
        /// Link buttons for the function's inputs, kept in the same order as Function.Inputs,
        /// because the collection's Removed and Inserted events address controls by index.
        /// </summary>
        private ArrayList _inputControls = new ArrayList();
        /// <summary>
        /// Link buttons for the function's outputs, kept in the same order as Function.Outputs for
        /// the same index-based updates.
        /// </summary>
        private ArrayList _outputControls = new ArrayList();

        #region Constructors

        /// <summary>
        /// Constructor for MapFunctionControl
        /// </summary>
        public MapFunctionControl() : base()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // With a null function, SetFunction returns at once because _function is already null,
            // so no children are built and nothing is laid out.
            Default(null);
        }

        /// <summary>
        /// Constructor for MapFunctionControl requiring a Function
        /// </summary>
        public MapFunctionControl(Function function) : base()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            Default(function);
        }

        #endregion

        /// <summary>
        /// Shared setup for both constructors; the timers are created idle and are started only by
        /// the enter/leave handlers wired here and on each child control.
        /// </summary>
        private void Default(Function function)
        {
            _iconSize = IconSizes.Medium;
            _expanded = false;
            _canEdit = true;
            _collapseTimer = new System.Timers.Timer(COLLAPSE_TIME);
            _collapseTimer.Elapsed += new System.Timers.ElapsedEventHandler(_collapseTimer_Elapsed);
            _collapseTimer.Stop();
            _expandTimer = new System.Timers.Timer(EXPAND_TIME);
            _expandTimer.Elapsed += new System.Timers.ElapsedEventHandler(_expandTimer_Elapsed);
            _expandTimer.Stop();
            this.MouseEnter += new EventHandler(generic_MouseEnter);
            this.MouseLeave += new EventHandler(generic_MouseLeave);
            this.DragEnter += new DragEventHandler(generic_DragEnter);
            this.DragLeave += new EventHandler(generic_DragLeave);
            // Runs through the property setter so the title bar, parameter controls and event
            // subscriptions are built in one place.
            Function = function;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				// Unhooking the timer handlers stops a pending Elapsed from calling into a
				// disposed control.
				_collapseTimer.Elapsed -= new System.Timers.ElapsedEventHandler(_collapseTimer_Elapsed);
				_expandTimer.Elapsed -= new System.Timers.ElapsedEventHandler(_expandTimer_Elapsed);
				// ==============
				// Event handlers
				// ==============
				// Events on the main control
				this.MouseEnter		-= new EventHandler(generic_MouseEnter);
				this.MouseLeave		-= new EventHandler(generic_MouseLeave);
				this.DragEnter		-= new DragEventHandler(generic_DragEnter);
				this.DragLeave		-= new EventHandler(generic_DragLeave);
				// Events on all our controls
				foreach (Object o in this.Controls)
				{
					// Child controls are recognised by type, so the title bar and every parameter
					// button lose the handlers SetFunction and the insert handlers attached.
					if (o is TitleBarControl)
					{
						// Title Bar Control Events
						(o as TitleBarControl).IconClick			-= new EventHandler(_titleControl_IconClick);
						(o as TitleBarControl).IconDoubleClick		-= new EventHandler(_titleControl_IconDoubleClick);
						(o as TitleBarControl).MouseUp				-= new MouseEventHandler(_titleControl_MouseUp);
						(o as TitleBarControl).MouseDown			-= new MouseEventHandler(_titleControl_MouseDown);
						(o as TitleBarControl).Click				-= new EventHandler(_titleControl_Click);
						(o as TitleBarControl).DoubleClick			-= new EventHandler(_titleControl_DoubleClick);
						(o as TitleBarControl).MouseEnter			-= new EventHandler(generic_MouseEnter);
						(o as TitleBarControl).MouseLeave			-= new EventHandler(generic_MouseLeave);
						(o as TitleBarControl).DragEnter			-= new DragEventHandler(generic_DragEnter);
						(o as TitleBarControl).DragLeave			-= new EventHandler(generic_DragLeave);
						(o as TitleBarControl).Pinned				-= new EventHandler(_titleControl_Pinned);
						(o as TitleBarControl).Unpinned				-= new EventHandler(_titleControl_Unpinned);
						(o as TitleBarControl).TextEdited			-= new TextEditEventHandler(_titleControl_TextEdited);
						(o as TitleBarControl).ExecutionModeChanged -= new EventHandler(_titleControl_ExecutionModeChanged);										
					}
					else if(o is MapFunctionParameterControl)
					{
						// Link Button Events
						(o as MapFunctionParameterControl).Click					-= new EventHandler(inputControl_Click);
						(o as MapFunctionParameterControl).DoubleClick			-= new EventHandler(inputControl_DoubleClick);
						(o as MapFunctionParameterControl).DragEnter				-= new DragEventHandler(inputControl_DragEnter);
						(o as MapFunctionParameterControl).DragDrop				-= new DragEventHandler(inputControl_DragDrop);
						(o as MapFunctionParameterControl).MouseEnter			-= new EventHandler(generic_MouseEnter);
						(o as MapFunctionParameterControl).MouseLeave			-= new EventHandler(generic_MouseLeave);
						(o as MapFunctionParameterControl).DragEnter				-= new DragEventHandler(generic_DragEnter);
						(o as MapFunctionParameterControl).DragLeave				-= new EventHandler(generic_DragLeave);
					}
				}
				// Events on the function control
				if(_function != null) 
				{
					// The function outlives this control, so its events are unhooked here;
					// otherwise it would keep this control reachable and keep calling
					// RefreshControl on it.
					_function.NameChanged	-= new EventHandler(this._function_NameChanged);
					_function.LocationChanged-= new EventHandler(_function_LocationChanged);
				
					_function.Inputs.Cleared	-= new CollectionClear(Inputs_Cleared);
					_function.Inputs.Removed	-= new CollectionChange(Inputs_Removed);
					_function.Inputs.Inserted	-= new CollectionChange(Inputs_Inserted);
					_function.Outputs.Cleared	-= new CollectionClear(Outputs_Cleared);
					_function.Outputs.Removed	-= new CollectionChange(Outputs_Removed);
					_function.Outputs.Inserted  -= new CollectionChange(Outputs_Inserted);
					_function.Changed			-= new EventHandler(_function_Changed);
					// Each parameter was subscribed individually when its button was created, so
					// each is unsubscribed individually.
					foreach(FunctionInput input in _function.Inputs)
					{
						input.NameChanged				-= new EventHandler(parameter_Changed);
						input.CanLinkChanged			-= new EventHandler(parameter_Changed);
						input.IconIndexChanged			-= new EventHandler(parameter_Changed);
					}
					foreach(FunctionOutput output in _function.Outputs)
					{
						output.NameChanged				-= new EventHandler(parameter_Changed);
						output.CanLinkChanged			-= new EventHandler(parameter_Changed);
						output.IconIndexChanged			-= new EventHandler(parameter_Changed);
					}
				}
			}
			// Called after the unhooking so child controls are still in Controls while the loop
			// above walks them.
			base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Raise the OnClick event
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            // Clicking the box selects it, so the designer can treat it as the active item.
            base.OnClick (e);
            if(CanSelect)
                Select();
        }

        /// <summary>
        /// Setting the same instance again does nothing; any other value, including a new function,
        /// rebuilds all parameter buttons from scratch.
        /// </summary>
        private void SetFunction(Function function)
        {
            if(function == _function)
                return;
            _function = function;
            
            // Remove controls if there is no function
            if(_function == null)
            {
                // With no function the title bar and Tag are dropped, leaving an empty box whose
                // PreferedSize is 0 by 0.
                if(_titleControl != null)
                {
                    this.Controls.Remove(_titleControl);
                    _titleControl = null;
                }
                this.Tag = null;
            }
            else if(this._titleControl == null)
            {
                // Add the title bar control
                this._titleControl = new TitleBarControl();
                // The title icon is shown as active only when the function has a property page to
                // open, which IconClick then displays.
                this._titleControl.ActiveIcon = _function.HasProperties;
                this._titleControl.IconSize = _iconSize;
                _titleControl.IconClick += new EventHandler(_titleControl_IconClick);
                _titleControl.IconDoubleClick += new EventHandler(_titleControl_IconDoubleClick);
                _titleControl.MouseUp += new MouseEventHandler(_titleControl_MouseUp);
                _titleControl.MouseDown += new MouseEventHandler(_titleControl_MouseDown);
                _titleControl.Click += new EventHandler(_titleControl_Click);
                _titleControl.DoubleClick += new EventHandler(_titleControl_DoubleClick);
                _titleControl.MouseEnter += new EventHandler(generic_MouseEnter);
                _titleControl.MouseLeave += new EventHandler(generic_MouseLeave);
                _titleControl.DragEnter += new DragEventHandler(generic_DragEnter);
                _titleControl.DragLeave += new EventHandler(generic_DragLeave);
                _titleControl.Pinned += new EventHandler(_titleControl_Pinned);
                _titleControl.Unpinned += new EventHandler(_titleControl_Unpinned);
                _titleControl.TextEdited += new TextEditEventHandler(_titleControl_TextEdited);
				_titleControl.ExecutionModeChanged += new EventHandler(_titleControl_ExecutionModeChanged);					
                this.Controls.Add(_titleControl);

            }

            // Clear all our controls
            for (int i = 0; i < this._inputControls.Count; i++)
                this.Controls.Remove(this._inputControls[i] as Control);
            this._inputControls.Clear();
            for (int i = 0; i < this._outputControls.Count; i++)
                this.Controls.Remove(this._outputControls[i] as Control);
            this._outputControls.Clear();

            if(_function != null)
            {
                // Add our controls
                MapFunctionParameterControl funcIn, funcOut;
                foreach(FunctionInput input in _function.Inputs)
                {
                    // Tag holds the input's Guid, which the click and drag handlers use to look
                    // the input up again in Function.Inputs.
                    funcIn = new MapFunctionParameterControl()
						{
							LinkDirection = LinkDirection.Input,
							IconSize = _iconSize,
							Tag = input.Guid,
							AllowDrop = true
						};
                    funcIn.LinkDirection = LinkDirection.Input;
                    funcIn.Click += new EventHandler(inputControl_Click);
                    funcIn.DoubleClick += new EventHandler(inputControl_DoubleClick);
                    // Input buttons accept drops, and their DragEnter/DragDrop handlers are what
                    // create links from a map input or function output.
                    funcIn.DragEnter += new DragEventHandler(inputControl_DragEnter);
                    funcIn.DragDrop += new DragEventHandler(inputControl_DragDrop);
                    funcIn.MouseEnter += new EventHandler(generic_MouseEnter);
                    funcIn.MouseLeave += new EventHandler(generic_MouseLeave);
					funcIn.DragEnter += new DragEventHandler(generic_DragEnter);
					funcIn.DragLeave += new EventHandler(generic_DragLeave);					
                    this.Controls.Add(funcIn);
                    this._inputControls.Add(funcIn);

                    // Any name, link-ability or icon change on a parameter repaints the whole box
                    // through parameter_Changed.
                    input.NameChanged += new EventHandler(this.parameter_Changed);
                    input.CanLinkChanged += new EventHandler(this.parameter_Changed);
                    input.IconIndexChanged += new EventHandler(this.parameter_Changed);                    
                }
                foreach(FunctionOutput output in _function.Outputs)
                {
                    // Output buttons carry the output itself as DragData, which is what an input
                    // button's DragDrop reads back as a FunctionOutput.
                    funcOut = new MapFunctionParameterControl()
						{
							LinkDirection = LinkDirection.Output,
							IconSize = _iconSize,
							Tag = output.Guid,
							DragData = output
						};
                    funcOut.Click += new EventHandler(outputControl_Click);
                    funcOut.DoubleClick += new EventHandler(outputControl_DoubleClick);
                    funcOut.MouseEnter += new EventHandler(generic_MouseEnter);
                    funcOut.MouseLeave += new EventHandler(generic_MouseLeave);
					funcOut.DragEnter += new DragEventHandler(generic_DragEnter);
					funcOut.DragLeave += new EventHandler(generic_DragLeave);					
                    this.Controls.Add(funcOut);
                    this._outputControls.Add(funcOut);

                    output.NameChanged += new EventHandler(this.parameter_Changed);
                    output.CanLinkChanged += new EventHandler(this.parameter_Changed);
                    output.IconIndexChanged += new EventHandler(this.parameter_Changed);

                }
                // Add Events
                _function.NameChanged += new EventHandler(this._function_NameChanged);
				_function.LocationChanged += new EventHandler(this._function_LocationChanged);
				_function.Inputs.Cleared  += new CollectionClear(this.Inputs_Cleared);
                _function.Inputs.Removed  += new CollectionChange(Inputs_Removed);
                _function.Inputs.Inserted += new CollectionChange(Inputs_Inserted);
                _function.Outputs.Cleared += new CollectionClear(Outputs_Cleared);
                _function.Outputs.Removed += new CollectionChange(Outputs_Removed);
                _function.Outputs.Inserted += new CollectionChange(Outputs_Inserted);
                _function.Changed += new EventHandler(_function_Changed);
                
                // Set the tag to the Guid of our Function
                this.Tag = _function.Guid;
            }
            // Applies text, icons and layout to the newly built children.
            RefreshControl();
        }

        /// <summary>
        /// Refresh our display and invalidate the control
        /// </summary>
        public override void RefreshControl()
        {
            // Without a function there is no title bar to update, so nothing is laid out.
            if(_function == null)
            {
                return;
            }
            this._titleControl.Text = _function.Name;
            // In the standard view the title shows the function's icon; in any other view it shows
            // the warning icon whenever ErrorDescription is non-empty, so errors stand out.
            if(View == FunctionView.Standard)
                this._titleControl.IconIndex = _function.IconIndex;
            else
                this._titleControl.IconIndex = _function.ErrorDescription == string.Empty ? _function.IconIndex : (int)IconIndex.AppWarn;
            this._titleControl.IsPinned = _function.Pinned;
            this._titleControl.IconSize = _iconSize;


            if(_function is TableFunction)
            {
                var tblf = _function as TableFunction;
                this._titleControl.ExecutionMode = tblf.ExecutionMode;
                // The execution-mode selector is shown only when the icon size is larger than
                // Small.
                if(IconSize > IconSizes.Small)
                    this._titleControl.ExecutionModeVisible = true;
            }

            // Refresh our control information
            for(int i = 0; i < _function.Inputs.Count && i < _inputControls.Count; i++)
            {
                LinkButton     con  = _inputControls[i] as LinkButton;
                FunctionInput input = _function.Inputs[i];
                if(View == FunctionView.Standard)
                {
                    // Standard view: the button shows only the parameter's icon, with its
                    // description as a tooltip.
                    con.Text = "";
                    con.ToolTip = input.Description;
                    con.IconIndex = input.IconIndex;
                }
                else
                {
                    // Other views: the icon is cleared with -1 and the button shows the
                    // parameter's current value as text, repeated in the tooltip for values too
                    // long to fit.
                    con.IconIndex = -1;
                    con.Text = Runtime.ValueToString(input.Value);
                    con.ToolTip = con.Text;
                }
                con.CanLink = input.CanLink;
                con.IconSize = _iconSize;
            }
            for(int i = 0; i < _function.Outputs.Count && i < _outputControls.Count; i++)
            {
                LinkButton     con  = _outputControls[i] as LinkButton;
                FunctionOutput output = _function.Outputs[i];
                if(View == FunctionView.Standard)
                {
                    con.IconIndex = output.IconIndex;
                    con.Text = "";
                    con.ToolTip = output.Description;
                }
                else
                {
                    con.IconIndex = -1;
                    con.Text = Runtime.ValueToString(output.Value);
                    con.ToolTip = con.Text;                    
                }
                con.CanLink = output.CanLink;
                con.IconSize = _iconSize;
            }

            // Each column is half the preferred width; PreferedSize rounds the width up to even so
            // the two halves meet exactly.
            Size parentSize  = this.PreferedSize;
            int  size        = parentSize.Width / 2;
            Size controlSize = this._titleControl.PreferedSize;
            // The title bar always spans the full width at the top, whether expanded or collapsed.
            this._titleControl.SetBounds(0, 0, this.PreferedSize.Width, controlSize.Height);

            // Lay out our control
            if(Expanded)
            {
                // Expanded: the box takes its full preferred height, with one row per parameter
                // under the title.
                this.SetLocationAndSize(_function.Location.X, _function.Location.Y, parentSize.Width, parentSize.Height);
                var clientRect = this.ClientRectangle;
                
                // Index of the last row in the taller column; e.g. 3 inputs and 2 outputs give 2,
                // so input 2 draws a bottom edge and no output does.
                int bottomIndex = _inputControls.Count > _outputControls.Count ? _inputControls.Count - 1 : _outputControls.Count - 1;
                
                Point pos = new Point(0, controlSize.Height);
                for(int i = 0; i < _inputControls.Count; i++)
                {
                    MapFunctionParameterControl con = _inputControls[i] as MapFunctionParameterControl;
                    // Each row is the icon size plus 8 pixels tall; e.g. an icon size that casts
                    // to 16 gives 24-pixel rows stacked downward from the title's height.
                    con.SetBounds(pos.X, pos.Y, size, (int)this._iconSize + 8);
                    pos.Y += (int)this._iconSize + 8;
                    con.BottomEdge = i == bottomIndex;
                }
                // Output buttons fill the right half, starting at Width minus the column width.
                pos = new Point(Width - size, controlSize.Height);
                for(int i = 0; i < _outputControls.Count; i++)
                {
                    MapFunctionParameterControl con = _outputControls[i] as MapFunctionParameterControl;
                    con.SetBounds(pos.X, pos.Y, size, (int)this._iconSize + 8);
                    pos.Y += (int)this._iconSize + 8;
                    con.BottomEdge = i == bottomIndex;
                }
            }
            else
            {
                // Collapsed: the box shrinks to the title bar's height, and every input button is
                // stacked at the top-left and every output button at the top-right of that row.
                parentSize.Height = _titleControl.Height;
                SetLocationAndSize(_function.Location.X, _function.Location.Y, parentSize.Width, parentSize.Height);
                for(int i = 0; i < _inputControls.Count; i++)
                {
                    LinkButton con = _inputControls[i] as LinkButton;
                    con.SetBounds(0, 0, size, (int)this._iconSize + 8);
                }
                for(int i = 0; i < _outputControls.Count; i++)
                {
                    LinkButton con = _outputControls[i] as LinkButton;
                    con.SetBounds(size, 0, size, (int)this._iconSize + 8);
                }
            }
            OnControlRefreshed();
        }

		private delegate void SetLocationAndSizeCallback(int x, int y, int width, int height);
        /// <summary>
        /// Resizing has to happen on the UI thread; when called from another thread this blocks in
        /// Invoke until the UI thread applies the bounds.
        /// </summary>
        private void SetLocationAndSize(int x, int y, int width, int height)
        {
			if (this.InvokeRequired)
				Invoke(new SetLocationAndSizeCallback(SetLocationAndSize), x, y, width, height);
			else
                SetBoundsCore(x, y, width, height, BoundsSpecified.All);
        }

        /// <summary>
        /// Finds the link button whose Tag equals the parameter Guid, inputs first, and returns its
        /// LinkPoint shifted by this control's Left and Top into the parent's coordinates;
        /// Point.Empty means no button matched.
        /// </summary>
        public override Point GetLinkPoint(Guid guid)
        {
            for (int i = 0; i < _inputControls.Count; i++)
            {
                if ((_inputControls[i] as Control).Tag != null && (_inputControls[i] as Control).Tag.Equals(guid))
                {
                    Point result = (_inputControls[i] as LinkButton).LinkPoint;
                    result.Offset(Left, Top);
                    return result;
                }
            }
            for (int i = 0; i < _outputControls.Count; i++)
            {
                if ((_outputControls[i] as Control).Tag != null && (_outputControls[i] as Control).Tag.Equals(guid))
                {
                    Point result = (_outputControls[i] as LinkButton).LinkPoint;
                    result.Offset(Left, Top);
                    return result;
                }
            }
            return Point.Empty;
        }

        /// <summary>
        /// Starts in-place renaming on the title bar; it does nothing when CanEdit is false or no
        /// function is set.
        /// </summary>
        public void BeginEdit()
        {
            if (_titleControl != null && _canEdit)
            {
                _titleControl.BeginEdit();
            }
        }

        /// <summary>
        /// Ends a rename; acceptChanges decides whether the title bar keeps the edited text.
        /// </summary>
        public void EndEdit(bool acceptChanges)
        {
            if (_titleControl != null)
            {
                _titleControl.EndEdit(acceptChanges);
            }
        }

        #region Properties

        /// <summary>
        /// Only BeginEdit consults this flag; it does not affect other interaction.
        /// </summary>
        public bool CanEdit
        {
            get => _canEdit;

			set { _canEdit = value; }
        }

        /// <summary>
        /// Changing the size relays out the whole box because row heights and PreferedSize both
        /// come from it.
        /// </summary>
        public IconSizes IconSize
        {
            get => _iconSize;

			set
            {
                if (_iconSize != value)
                {
                    _iconSize = value;
                    RefreshControl();
                }
            }
        }

        public Function Function
        {
            get => _function;

			set => SetFunction(value);
		}

		/// <summary>
		/// True when the function is pinned or the hover timer has expanded the box; always false
		/// without a function.
		/// </summary>
		public bool Expanded
		{
            get
            {
                if (_function == null)
                    return false;
                else
                    return (IsPinned || _expanded);
            }
            
            set
			{
                // Compared against the effective state, so e.g. setting false while pinned keeps
                // Expanded true and skips the relayout.
                bool wasExpanded = Expanded;
                _expanded = value;
                if (Expanded != wasExpanded)
                    RefreshControl();
            }
		}

        public bool IsPinned
        {
            get
            {
                if (_function == null)
                    return false;
                else
                    return _function.Pinned;
            }
            
            // Writes the pinned flag to the function and the title bar, relaying out only when the
            // effective expanded state changes; e.g. pinning a box already expanded by hover
            // changes nothing visible.
            set
			{
                if (_function.Pinned != value)
                {
                    bool wasExpanded = Expanded;
                    _function.Pinned = value;
                    _titleControl.IsPinned = value;
                    if (Expanded != wasExpanded)
                        RefreshControl();
                }
            }
           
        }

        /// <summary>
        /// Height is the title height plus one row per parameter in the taller column; width is the
        /// title width rounded up to even, e.g. 101 becomes 102.
        /// </summary>
        public override Size PreferedSize
        {
            get
            {
                if (_function == null)
                    return new Size();

                var size = new Size();
                Size titleSize = _titleControl.PreferedSize;
                size.Height = titleSize.Height + (_inputControls.Count >= _outputControls.Count ? _inputControls.Count : _outputControls.Count) * ((int)_iconSize + 8);
                size.Width = titleSize.Width + (titleSize.Width % 2 == 0 ? 0 : 1);
                return size;
            }
        }
        #endregion


        #region Events

        #region Custom Events

        public event EventHandler TitleBarIconClick;
        /// <summary>
        /// Raises TitleBarIconClick to its subscribers with empty arguments.
        /// </summary>
        protected void OnTitleBarIconClick()
        {
            TitleBarIconClick?.Invoke(this, new EventArgs());
        }

        public event MapObjectEventHandler InputClick;
		/// <summary>
		/// Re-raises an input button click as the FunctionInput it stands for, then selects the
		/// box.
		/// </summary>
		protected void OnInputClick(FunctionInput input)
		{
			InputClick?.Invoke(this, new MapObjectEventArgs(input));
			if (CanSelect)
				Select();
		}

		public event MapObjectEventHandler InputDoubleClick;
		protected void OnInputDoubleClick(FunctionInput input)
		{
			InputDoubleClick?.Invoke(this, new MapObjectEventArgs(input));
			if (CanSelect)
				Select();
		}

		public event MapObjectEventHandler OutputClick;
		protected void OnOutputClick(FunctionOutput output)
        {
            OutputClick?.Invoke(this, new MapObjectEventArgs(output));
			if (CanSelect)
				Select();
		}

		public event MapObjectEventHandler OutputDoubleClick;
		protected void OnOutputDoubleClick(FunctionOutput output)
        {
            OutputDoubleClick?.Invoke(this, new MapObjectEventArgs(output));
			if (CanSelect)
				Select();
		}

		public event TextEditEventHandler TextEdited;
        /// <summary>
        /// The function is renamed only when at least one subscriber exists and none set Cancel;
        /// with no subscribers the edit leaves the name unchanged.
        /// </summary>
        protected void OnTextEdited(TextEditEventArgs args)
        {
            if (TextEdited != null)        // if event has one or more listeners
            {
                // call event
                TextEdited(this, args);
                if (!args.Cancel && _function != null)
                {
                    _function.Name = args.NewValue;
                }
            }
        }

		public event LinkedEventHandler BeforeInputLinked;
		/// <summary>
		/// Raised just before a drop adds a link, with a "Function.Input" name such as "Trim.Text"
		/// for input Text on function Trim.
		/// </summary>
		protected void OnBeforeInputLinked(string name)
		{
            BeforeInputLinked?.Invoke(this, new LinkedEventArgs(name));
		}
        #endregion

        #region Base Event Overrides
        /// <summary>
        /// The border is drawn only while expanded; with the client rectangle at the origin,
        /// Right-1 and Bottom-1 keep the right and bottom lines inside the visible pixels.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if(Expanded)
            {
                using(Pen borderPen = new Pen(Theme.BackgroundDarkDark))
                {
                    e.Graphics.DrawRectangle(borderPen, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Right - 1, ClientRectangle.Bottom - 1);
                }
            }
            base.OnPaint (e);
        }

        /// <summary>
        /// Fills the whole client area with the theme colour in place of the default background
        /// painting.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            using(SolidBrush backBrush = new SolidBrush(Theme.BackgroundDark))
            {
                pevent.Graphics.FillRectangle(backBrush, ClientRectangle);
            }
        }
        #endregion
        private void _function_NameChanged(object sender, EventArgs e)
        {
            RefreshControl();
        }
        private void parameter_Changed(object sender, EventArgs e)
        {
            RefreshControl();
        }

		/// <summary>
		/// Moves the control to match the function's location without changing its size.
		/// </summary>
		private void _function_LocationChanged(object sender, EventArgs e)
		{
			SetBoundsCore(_function.Location.X, _function.Location.Y, Width, Height, BoundsSpecified.Location);
		}

        private void _function_Changed(object sender, EventArgs e)
        {
            RefreshControl();
        }
        /// <summary>
        /// The function's inputs were emptied, so every input button goes before the box is relaid
        /// out.
        /// </summary>
        private void Inputs_Cleared()
        {
        
            for(int i = 0; i < _inputControls.Count; i++)
                this.Controls.Remove(_inputControls[i] as Control);
            _inputControls.Clear();
            
            RefreshControl();
        }
        /// <summary>
        /// Relies on _inputControls mirroring the collection's order, so the same index names the
        /// matching button.
        /// </summary>
        private void Inputs_Removed(int index, object value)
        {
            this.Controls.Remove(_inputControls[index] as Control);
            _inputControls.RemoveAt(index);
            RefreshControl();
        }
        /// <summary>
        /// Reads Inputs[index] for the Guid, so the new input must already be at that index when
        /// the Inserted event fires.
        /// </summary>
        private void Inputs_Inserted(int index, object value)
        {
            FunctionInput input = value as FunctionInput;
            MapFunctionParameterControl funcIn = new MapFunctionParameterControl {
                                                                                      IconSize = _iconSize,
                                                                                      Tag = _function.Inputs[index].Guid,
                                                                                      AllowDrop = true,
                                                                                      LinkDirection = LinkDirection.Input
                                                                                  };
            funcIn.Click += new EventHandler(inputControl_Click);
            funcIn.DoubleClick += new EventHandler(inputControl_DoubleClick);
            funcIn.DragEnter += new DragEventHandler(inputControl_DragEnter);
            funcIn.DragDrop += new DragEventHandler(inputControl_DragDrop);
            funcIn.MouseEnter += new EventHandler(generic_MouseEnter);
			funcIn.MouseLeave += new EventHandler(generic_MouseLeave);
			funcIn.DragEnter += new DragEventHandler(generic_DragEnter);
			funcIn.DragLeave += new EventHandler(generic_DragLeave);			
            this.Controls.Add(funcIn);
            // Inserted at the same index as the input so the mirror list keeps the collection's
            // order.
            this._inputControls.Insert(index, funcIn);
            
            // Register our events
            input.CanLinkChanged += new EventHandler(this.parameter_Changed);
            input.NameChanged += new EventHandler(this.parameter_Changed);
            input.IconIndexChanged += new EventHandler(this.parameter_Changed);

            RefreshControl();
        }
        private void Outputs_Cleared()
        {
            for(int i = 0; i < _outputControls.Count; i++)
                this.Controls.Remove(_outputControls[i] as Control);
            _outputControls.Clear();

            RefreshControl();
        }
        /// <summary>
        /// Relies on _outputControls mirroring the collection's order, so the same index names the
        /// matching button.
        /// </summary>
        private void Outputs_Removed(int index, object value)
        {
            this.Controls.Remove(_outputControls[index] as Control);
            _outputControls.RemoveAt(index);
            RefreshControl();
        }
        /// <summary>
        /// Builds an output button exactly as SetFunction does and places it at the output's index
        /// in the mirror list.
        /// </summary>
        private void Outputs_Inserted(int index, object value)
        {
            var output = value as FunctionOutput;
            MapFunctionParameterControl funcOut = new MapFunctionParameterControl {
                                                                                       IconSize = _iconSize,
                                                                                       Tag = output.Guid,
                                                                                       DragData = output,
                                                                                       LinkDirection = LinkDirection.Output
                                                                                   };
            funcOut.Click += new EventHandler(outputControl_Click);
            funcOut.DoubleClick += new EventHandler(outputControl_DoubleClick);
            funcOut.MouseEnter += new EventHandler(generic_MouseEnter);
            funcOut.MouseLeave += new EventHandler(generic_MouseLeave);
			funcOut.DragEnter += new DragEventHandler(generic_DragEnter);
			funcOut.DragLeave += new EventHandler(generic_DragLeave);			
            this.Controls.Add(funcOut);
            this._outputControls.Insert(index, funcOut);

            // Register our events
            output.NameChanged += new EventHandler(this.parameter_Changed);
            output.CanLinkChanged += new EventHandler(this.parameter_Changed);
            output.IconIndexChanged += new EventHandler(this.parameter_Changed);

            RefreshControl();
        }

		/// <summary>
		/// Dragging the box commits any open rename and writes the new position back to the
		/// function, so the model follows the view.
		/// </summary>
		protected override void OnMove(EventArgs e)
		{
			base.OnMove (e);
			EndEdit(true);
            if (_function != null)
            {
                _function.Location = Location;
            }
		}

		/// <summary>
		/// With a function the icon opens its property page after committing any rename; without
		/// one the click is treated as a click on the box.
		/// </summary>
		void _titleControl_IconClick(object sender, EventArgs e)
        {
			if (_function != null)
			{
				EndEdit(true);
				_function.DisplayPropertyPage();
				if (CanSelect)
					Select();
			}
			else
				OnClick(e);
        }
        void _titleControl_IconDoubleClick(object sender, EventArgs e)
        {
			if (_function != null)
			{
				EndEdit(true);
				_function.DisplayPropertyPage();
				if (CanSelect)
					Select();
			}
			else
				OnDoubleClick(e);
        }
		/// <summary>
		/// Clicks on the title bar count as clicks on the box, which selects it.
		/// </summary>
		void _titleControl_Click(object sender, EventArgs e)
        {
			OnClick(e);
        }
        void _titleControl_DoubleClick(object sender, EventArgs e)
        {
			// Double-clicking the title starts a rename only when the function allows it;
			// otherwise it is passed on as the box's double-click.
			if (_function != null && _function.CanRename)
				BeginEdit();
			else
				OnDoubleClick(e);
        }
        /// <summary>
        /// The button's Tag is the input's Guid, looked up by Guid in Function.Inputs; a null
        /// lookup raises nothing.
        /// </summary>
        void inputControl_Click(object sender, EventArgs e)
        {
			Guid guid = (Guid)(sender as LinkButton).Tag;
			FunctionInput input = _function.Inputs[guid];
            if (input != null)
            {
                OnInputClick(input);
            }
        }
        void inputControl_DoubleClick(object sender, EventArgs e)
        {
			Guid guid = (Guid)(sender as LinkButton).Tag;
			FunctionInput input = _function.Inputs[guid];
            if (input != null)
            {
                OnInputDoubleClick(input);
            }
        }
		/// <summary>
		/// The button's Tag is the output's Guid, looked up by Guid in Function.Outputs; a null
		/// lookup raises nothing.
		/// </summary>
		void outputControl_Click(object sender, EventArgs e)
        {
			Guid guid = (Guid)(sender as LinkButton).Tag;
			FunctionOutput output = _function.Outputs[guid];
            if (output != null)
            {
                OnOutputClick(output);
            }
        }
        void outputControl_DoubleClick(object sender, EventArgs e)
        {
			Guid guid = (Guid)(sender as LinkButton).Tag;
			FunctionOutput output = _function.Outputs[guid];
            if (output != null)
            {
                OnOutputDoubleClick(output);
            }
        }
        /// <summary>
        /// Accepts a MapInput or a FunctionOutput as the link source, checked in that order, and
        /// highlights the input button when the parent Map says the pair can link; the highlight
        /// decides whether the drag shows the Link effect.
        /// </summary>
        void inputControl_DragEnter(object sender, DragEventArgs e)
        {
			Map map = _function.Parent as Map;
			LinkButton control = sender as LinkButton;
            SourceParameter source = null;
			TargetParameter target = _function.Inputs[(Guid)control.Tag];
            if(e.Data.GetDataPresent(typeof(MapInput)))
                source = (SourceParameter)e.Data.GetData(typeof(MapInput));
            else if(e.Data.GetDataPresent(typeof(FunctionOutput)))
                source = (SourceParameter)e.Data.GetData(typeof(FunctionOutput));
			if(source != null)
			{
				if(map.CanLink(source, target) )
					control.Highlight = true;
			}
            if(control.Highlight)
                e.Effect = DragDropEffects.Link;
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Takes the source the same way as DragEnter, announces the link, adds it to the map's
        /// Links, and clears the highlight whether or not a link was made.
        /// </summary>
        void inputControl_DragDrop(object sender, DragEventArgs e)
        {
			Map map = _function.Parent as Map;
			LinkButton control = sender as LinkButton;
            SourceParameter source = null;
			TargetParameter target = _function.Inputs[(Guid)control.Tag];
            if(e.Data.GetDataPresent(typeof(MapInput)))
                source = (SourceParameter)e.Data.GetData(typeof(MapInput));
            else if(e.Data.GetDataPresent(typeof(FunctionOutput)))
                source = (SourceParameter)e.Data.GetData(typeof(FunctionOutput));
			if(source != null)
			{
                OnBeforeInputLinked(Function.Name + "." + target.Name);
                map.Links.Add(new Link(source, target));
			}
            control.Highlight = false;
        }
        /// <summary>
        /// Shared by the box and every child: entering raises the box above its neighbours, cancels
        /// a pending collapse and schedules an expand after EXPAND_TIME.
        /// </summary>
        void generic_MouseEnter(object sender, EventArgs e)
        {
			BringToFront();
			// When the box is selected in a MapDesignerControl, its MoveResizeFrame is raised as
			// well so it is not hidden behind the box brought to the front.
			if ((Parent is MapDesignerControl) && Selected)
			{
				MapDesignerControl mdc = Parent as MapDesignerControl;
				foreach (Control c in mdc.Controls)
				{
					if ((c is MoveResizeFrame) && (c as MoveResizeFrame).Control == this)
						c.BringToFront();
				}
			}
			_collapseTimer.Stop();
			_expandTimer.Start();
        }
        /// <summary>
        /// Leaving the box or a child schedules a collapse; moving between children cancels it
        /// again, because entering the next child stops the collapse timer.
        /// </summary>
        void generic_MouseLeave(object sender, EventArgs e)
        {
			_expandTimer.Stop();
			_collapseTimer.Start();
        }
		/// <summary>
		/// A drag over the box expands it the same way hovering does, so the input buttons become
		/// reachable as drop targets.
		/// </summary>
		void generic_DragEnter(object sender, DragEventArgs e)
		{
			BringToFront();
			_collapseTimer.Stop();
			_expandTimer.Start();
		}
		void generic_DragLeave(object sender, EventArgs e)
		{
			_expandTimer.Stop();
			_collapseTimer.Start();
		}
		/// <summary>
		/// Stopped before changing state so the timer fires once per leave rather than repeatedly.
		/// </summary>
		void _collapseTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			if (this.InvokeRequired)
			{
				BeginInvoke(new System.Timers.ElapsedEventHandler(_collapseTimer_Elapsed), sender, e);
				return;
			}
			_collapseTimer.Stop();
			Expanded = false;
		}
		/// <summary>
		/// Stopped before changing state so the timer fires once per enter rather than repeatedly.
		/// </summary>
		void _expandTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			if (this.InvokeRequired)
			{
				BeginInvoke(new System.Timers.ElapsedEventHandler(_expandTimer_Elapsed), sender, e);
				return;
			}
			_expandTimer.Stop();
			Expanded = true;
		}
        /// <summary>
        /// The pin toggle on the title bar goes through IsPinned so the function and the layout are
        /// updated together.
        /// </summary>
        void _titleControl_Pinned(object sender, EventArgs e)
        {
            IsPinned = true;
        }
        void _titleControl_Unpinned(object sender, EventArgs e)
        {
            IsPinned = false;
        }

        /// <summary>
        /// Mouse presses on the title bar are forwarded as the box's own, so dragging by the title
        /// moves the box.
        /// </summary>
        void _titleControl_MouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(e);
        }

        void _titleControl_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
        }


        /// <summary>
        /// Only a TableFunction has an execution mode; for other functions the selector's change is
        /// ignored.
        /// </summary>
        void _titleControl_ExecutionModeChanged(object sender, EventArgs e)
        {
            if(_function is TableFunction)
            {
                var tblf = _function as TableFunction;
                tblf.ExecutionMode = _titleControl.ExecutionMode;
            }
        }
        /// <summary>
        /// Passes the rename to OnTextEdited, which may apply it to the function, then selects the
        /// box.
        /// </summary>
        void _titleControl_TextEdited(object sender, TextEditEventArgs e)
        {
            OnTextEdited(e);
            if(CanSelect)
                Select();
        }
        #endregion

    }
}
