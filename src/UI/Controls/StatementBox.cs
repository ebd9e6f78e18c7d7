using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Controls
{
	#region StatementBox Control
	/// <summary>
	/// The StatementBox control is a combination of the typical DotNetMagic
	/// status bar and task panel controls. Using the StatementBox, you may use it as a status
	/// bar as well as add tasks that the user may use. A task may be a link, text or
	/// a command with a flat button style.
	/// </summary>
	[DefaultProperty("Items"), DefaultEvent("ItemClick")]
	public class StatementBox : UserControl
	{
		/// <summary>
		/// Container required by designer.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private FlowLayoutPanel pnlView;
		private StatementItemCollection _items = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public StatementBox()
		{
			// Required by designer.
			InitializeComponent();

			// Create the Items collection
			_items = new StatementItemCollection();
			_items.ItemAdded += new StatementItemEventHandler(_items_ItemAdded);
			_items.ItemRemoved += new StatementItemEventHandler(_items_ItemRemoved);
			_items.Cleared += new EventHandler(_items_Cleared);

			// Provide some spacing between the items
			this.pnlView.Offset = new System.Drawing.Point(5, 5);

			// Reset the border style and backcolor
			this.ResetBorderStyle();
			this.ResetBackColor();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; the panel and item controls are
			// released through the base control's own disposal.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlView = new FlowLayoutPanel();
			this.SuspendLayout();
			// 
			// pnlView
			// 
			this.pnlView.AutoScroll = true;
			this.pnlView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlView.LayoutStyle = LayoutStyle.FlowLayout;
			this.pnlView.Location = new System.Drawing.Point(0, 0);
			this.pnlView.Name = "pnlView";
			this.pnlView.Size = new System.Drawing.Size(440, 232);
			this.pnlView.TabIndex = 0;
			// 
			// StatementBox
			// 
			this.Controls.Add(this.pnlView);
			this.Name = "StatementBox";
			this.Size = new System.Drawing.Size(440, 232);
			this.ResumeLayout(false);
		}
		#endregion

		#region StatementBox Implementation
		/// <summary>
		/// Readonly property for the StatementItemCollection
		/// </summary>
		[Browsable(false)]
		public StatementItemCollection Items
		{
			get
			{
				return this._items;
			}
		}

		/// <summary>
		/// The border style of the viewing panel
		/// </summary>
		[	DefaultValue(BorderStyle.Fixed3D), 
			Bindable(false), 
			Category("Appearance"),
			Description("Indicates whether or not the control should have a border.")
		]
		public BorderStyle BorderStyle
		{
			get { return pnlView.BorderStyle; }
			set { pnlView.BorderStyle = value; }
		}

		/// <summary>
		/// Resets the <see cref="BorderStyle"/> property to its default value.
		/// </summary>
		public void ResetBorderStyle()
		{
			// Must match the DefaultValue attribute on BorderStyle so the designer does not
			// serialize the default.
			this.BorderStyle = BorderStyle.Fixed3D;
		}

		/// <summary>
		/// The color that is displayed by a control to represent the background.
		/// </summary>
		[	Description("The background color used to display text and graphics in the control."), 
			Bindable(false), 
			DefaultValue(typeof(Color), "Window"), 
			Category("Appearance")] 
		public override Color BackColor
		{
			get { return base.BackColor;  }
			set {	base.BackColor = value; } 
		}

		/// <summary>
		/// Resets the <see cref="BackColor"/> property to its default value.
		/// </summary>
		public void ResetBackColor()
		{
			// Must match the DefaultValue attribute on BackColor so the designer treats Window as
			// the unchanged value.
			this.BackColor = Color.FromKnownColor(KnownColor.Window);
		}

		/// <summary>
		/// The background image displayed in the viewing panel.
		/// </summary>
		public override Image BackgroundImage
		{
			get {	return this.pnlView.BackgroundImage;} 
			set {	this.pnlView.BackgroundImage = value;} 
		}

		/// <summary>
		/// Linear search of the panel's children for the control built for this item, compared by
		/// reference; null when none matches.
		/// </summary>
		private Control FindControl(StatementItem item)
		{
			foreach(Control control in this.pnlView.Controls)
			{
				if(control is StatementLabel) 
				{
					if(((StatementLabel)control).Item == item)
						return control;
				}
				else if(control is StatementLinkLabel)
				{
					if(((StatementLinkLabel)control).Item == item)
						return control;
				}
				else if(control is StatementCommand)
				{
					if(((StatementCommand)control).Item == item)
						return control;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null for any control that is not one of the three item controls.
		/// </summary>
		private StatementItem GetItem(Control control)
		{
			if(control is StatementLabel) 
			{
				return ((StatementLabel)control).Item;
			}
			if(control is StatementLinkLabel) 
			{
				return ((StatementLinkLabel)control).Item;
			}
			if(control is StatementCommand) 
			{
				return ((StatementCommand)control).Item;
			}
			return null;
		}

		/// <summary>
		/// Send a task to the back.
		/// </summary>
		/// <param name="key"></param>
		public void SendToBack(string key)
		{
			// An unknown key does nothing; no exception is thrown.
			if(this._items.Contains(key))
			{
				StatementItem item = this._items[key];
				Control control = this.FindControl(item);
				if(control != null)
				{
					control.SendToBack();
				}
			}
		}

		/// <summary>
		/// Bring a task to the front
		/// </summary>
		/// <param name="key"></param>
		public void BringToFront(string key)
		{
			if(this._items.Contains(key))
			{
				StatementItem item = this._items[key];
				Control control = this.FindControl(item);
				if(control != null)
				{
					control.BringToFront();
				}
			}
		}

		private void _items_ItemAdded(object sender, StatementItemEventArgs e)
		{
			Control newControl = null;
			
			// Switch based on the type
			if(e.Item.Type == StatementItemType.Text)
			{
				// Text items get no click handler, so they never raise ItemClick.
				newControl = new StatementLabel(e.Item);
			}
			else if(e.Item.Type == StatementItemType.Link)
			{
				StatementLinkLabel label = new StatementLinkLabel(e.Item);
				label.Click += new EventHandler(control_Click);
				newControl = label;
			}
			else
			{
				StatementCommand command = new StatementCommand(e.Item);
				command.Click += new EventHandler(control_Click);
				newControl = command;
			}
			
			// Added to the panel first, then sent to the back so a new item lands after the
			// existing ones in flow order; SendToBack and BringToFront reorder items the same way.
			this.pnlView.Controls.Add(newControl);
			newControl.SendToBack();
			
		}

		private void _items_ItemRemoved(object sender, StatementItemEventArgs e)
		{
			Control control = this.FindControl(e.Item);
			if(control != null)
			{
				// The removed control stays subscribed to its item, so later changes to that
				// item's Text or Visible still update the detached control.
				this.pnlView.Controls.Remove(control);
			}
		}

		private void _items_Cleared(object sender, EventArgs e)
		{
			// The child controls are removed from the panel and then disposed.
			Control[] controls = new Control[this.pnlView.Controls.Count];
			this.pnlView.Controls.CopyTo(controls, 0);
			this.pnlView.Controls.Clear();
			foreach(Control control in controls)
			{
				control.Dispose();
			}
		}

		#endregion

		#region Events
		private void control_Click(object sender, EventArgs e)
		{
			// Only links and commands are wired to this handler, so GetItem should find an item
			// here.
			this.OnItemClick(this.GetItem(sender as Control));
		}

		private StatementItemEventHandler ItemClickEvent;

		/// <summary>
		/// Fires when a link or command item is clicked
		/// </summary>
		public event StatementItemEventHandler ItemClick
		{
			add {ItemClickEvent += value;}
			remove {ItemClickEvent -= value;}
		}

		protected virtual void OnItemClick(StatementItem item)
		{
			// The handler list is read twice, so a handler removed from another thread between the
			// check and the call could still fail.
			if(ItemClickEvent != null)
				ItemClickEvent(this, new StatementItemEventArgs(item));
		}

		#endregion
	}
	#endregion

	#region StatementItem Class (item)
	/// <summary>
	/// A single item
	/// </summary>
	public class StatementItem
	{
		private string _key;
		private string _text;
		private StatementItemType _type;
		private bool _visible;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="text"></param>
		public StatementItem(string text)
		{
			// An item built without a key gets an empty key, which Add treats as exempt from the
			// uniqueness check.
			this._key = "";
			this._text = text;
			this._type = StatementItemType.Text;
			this._visible = true;
		}

		/// <summary>
		/// Constructor with type
		/// </summary>
		/// <param name="type"></param>
		/// <param name="text"></param>
		public StatementItem(StatementItemType type, string text):this(text)
		{
			this._type = type;
		}

		/// <summary>
		/// Constructor with type and key
		/// </summary>
		/// <param name="type"></param>
		/// <param name="text"></param>
		/// <param name="key"></param>
		public StatementItem(StatementItemType type, string text, string key):this(type, text)
		{
			this._key = key;
		}

		/// <summary>
		/// Constructor with text and key
		/// </summary>
		/// <param name="text"></param>
		/// <param name="key"></param>
		public StatementItem(string text, string key):this(StatementItemType.Link, text, key)
		{
		}

		/// <summary>
		/// The type of the item
		/// </summary>
		public StatementItemType Type
		{
			get {return this._type;}
		}

		/// <summary>
		/// The key for the item.
		/// </summary>
		public string Key
		{
			get {return this._key;}
		}

		private EventHandler TextChangedEvent;

		/// <summary>
		/// Fires when <see cref="Text"/> value changes.
		/// </summary>
		public event EventHandler TextChanged
		{
			add {this.TextChangedEvent += value;}
			remove {this.TextChangedEvent -= value;}
		}

		/// <summary>
		/// Fires TextChanged event.
		/// <seealso cref="TextChanged"/>
		/// </summary>
		protected virtual void OnTextChanged()
		{
			// Fire the event if attached
			if(TextChangedEvent != null)
				TextChangedEvent(this, EventArgs.Empty);
		}

		/// <summary>
		/// The text for the item.
		/// <see cref="TextChanged"/>
		/// </summary>
		public string Text
		{
			get {return this._text;}
			set
			{
				// The event fires only on a real change, so setting the same text again does not
				// repaint the label.
				if (this._text != value)
				{
					this._text = value;
					this.OnTextChanged();
				}
			}
		}

		private EventHandler VisibleChangedEvent;

		/// <summary>
		/// Fires when <see cref="Visible"/> value changes.
		/// </summary>
		public event EventHandler VisibleChanged
		{
			add {this.VisibleChangedEvent += value;}
			remove {this.VisibleChangedEvent -= value;}
		}

		/// <summary>
		/// Fires VisibleChanged event.
		/// <seealso cref="VisibleChanged"/>
		/// </summary>
		protected virtual void OnVisibleChanged()
		{
			// Fire the event if attached
			if(VisibleChangedEvent != null)
				VisibleChangedEvent(this, EventArgs.Empty);
		}

		public bool Visible
		{
			get {return this._visible;}
			set
			{
				if (this._visible != value)
				{
					this._visible = value;
					this.OnVisibleChanged();
				}
			}
		}
	}
	#endregion 

	#region StatementItemCollection Class.
	/// <summary>
	/// A collection of StatementItem classes
	/// </summary>
	public class StatementItemCollection:CollectionBase
	{
		/// <summary>
		/// Internal so that only StatementBox creates the collection and wires its events to the
		/// panel.
		/// </summary>
		internal StatementItemCollection(){}

		/// <summary>
		/// Adds a StatementItem to the collection
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public StatementItem Add(StatementItem item)
		{
			// Ensure the item is valid and the key is unique, if it has a key
			if(item.Key != "" && this.Contains(item.Key) == true)
			{
				// Only keyed items must be unique; any number of items with an empty key may be
				// added, but they cannot be looked up, moved or found by key.
				throw new ArgumentException("Invalid Key", "item");
			}
			else
			{
				List.Add(item);
				return item;
			}
		}

		/// <summary>
		/// Adds a text item to the collection and returns it.
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public StatementItem AddText(string text)
		{
			StatementItem newItem = new StatementItem(StatementItemType.Text, text);
			return this.Add(newItem);
		}

		/// <summary>
		/// Adds a text item to the collection with a key and returns it.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public StatementItem AddText(string text, string key)
		{
			StatementItem newItem = new StatementItem(StatementItemType.Text, text, key);
			return this.Add(newItem);
		}

		/// <summary>
		/// Adds a link item to the collection with a key and returns it.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public StatementItem AddLink(string text, string key)
		{
			StatementItem newItem = new StatementItem(StatementItemType.Link, text, key);
			return this.Add(newItem);
		}

		/// <summary>
		/// Adds a command item to the collection with a key and returns it.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public StatementItem AddCommand(string text, string key)
		{
			StatementItem newItem = new StatementItem(StatementItemType.Command, text, key);
			return this.Add(newItem);
		}

		/// <summary>
		/// Removes a statement item from the collection
		/// </summary>
		/// <param name="item"></param>
		public void Remove(StatementItem item)
		{
			this.List.Remove(item);
		}

		/// <summary>
		/// Determines whether the specified StatementItem exists in the collection
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Contains(StatementItem item)
		{
			return this.List.Contains(item);
		}

		/// <summary>
		/// Determines whether the specified StatementItem exists in the collection
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public bool Contains(string key)
		{
			// Search for the key
			foreach(StatementItem item in this)
			{
				// Keys are compared with case-sensitive ordinal string equality; the first match
				// wins.
				if(item.Key == key)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Provides indexed access to the collection
		/// </summary>
		public StatementItem this[int index]
		{
			// Returns null instead of throwing if the stored object is not a StatementItem; an
			// out-of-range index still throws.
			get {	return this.List[index] as StatementItem;}
		}

		/// <summary>
		/// Finds an item based on the key and returns it.
		/// </summary>
		public StatementItem this[string key]
		{
			get
			{
				// Returns null rather than throwing when no item has the key, so callers must
				// check Contains or test for null.
				StatementItem foundItem = null;
				foreach(StatementItem item in this)
				{
					if(item.Key == key)
					{
						foundItem = item;
						break;
					}
				}
				return foundItem;
			}
		}

		#region Events

		private StatementItemEventHandler ItemAddedEvent;

		/// <summary>
		/// Fires prior to an item being added to the collection
		/// </summary>
		public event StatementItemEventHandler ItemAdded
		{
			add {ItemAddedEvent += value;}
			remove {ItemAddedEvent -= value;}
		}

		protected virtual void OnItemAdded(int index, StatementItem item)
		{
			if(ItemAddedEvent != null)
				ItemAddedEvent(this, new StatementItemEventArgs(item));
		}

		private StatementItemEventHandler ItemRemovedEvent;

		/// <summary>
		/// Fires after an item has been removed from the collection
		/// </summary>
		public event StatementItemEventHandler ItemRemoved
		{
			add {ItemRemovedEvent += value;}
			remove {ItemRemovedEvent -= value;}
		}

		protected virtual void OnItemRemoved(StatementItem item)
		{
			if(ItemRemovedEvent != null)
				ItemRemovedEvent(this, new StatementItemEventArgs(item));
		}

		private EventHandler ClearedEvent;
		public event EventHandler Cleared
		{
			add {ClearedEvent += value;}
			remove {ClearedEvent -= value;}
		}

		protected virtual void OnCleared()
		{
			if(ClearedEvent != null)
				ClearedEvent(this, new EventArgs());
		}

		protected override void OnClearComplete()
		{
			base.OnClearComplete ();
			// Clear does not raise ItemRemoved for each item; the box relies on this single
			// Cleared event to empty the whole panel.
			this.OnCleared();
		}

		protected override void OnInsert(int index, object value)
		{
			base.OnInsert (index, value);
			// OnInsert runs before the item is stored, so ItemAdded handlers see the item while
			// Count and the indexer do not include it yet.
			this.OnItemAdded(index, value as StatementItem);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete (index, value);
			// Raised only after the list has dropped the item, so the control is removed from the
			// panel once the item is already gone from Items.
			this.OnItemRemoved(value as StatementItem);
		}
		#endregion
	}
	#endregion
}
