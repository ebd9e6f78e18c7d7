/*
 * Lets the user edit an ordered ItemPairs collection as a two-column list, where each cell value
 * is chosen from a hidden drop-down that the EditableListView places over the cell being edited.
 * The rows of elvItems and the entries in _items are kept in the same order, so a row's Index is
 * used directly as the collection index. RefreshDisplay rebuilds the rows from the collection,
 * while the toolbar handler, AddItem and SwapItems change both together. Choices must be supplied
 * through SetSelections before rows can be added. ItemsChanged is raised after toolbar actions and
 * accepted cell edits.
 */
namespace Vallerio.DataSlave.UI.Controls
{
  using System;
  using System.Drawing;
  using System.ComponentModel;
  using System.Windows.Forms;
  using Vallerio.DataSlave.Common;
  using static Vallerio.DataSlave.Runtime;

  /// <summary>
  /// Provides a mechanism for editing ItemPairs.
  /// </summary>
  public class ItemPairEditor : System.Windows.Forms.UserControl
	{
		#region Field Definitions

    /// <summary>
    /// Row that got the previous sub-item click; a second click on the same row opens the editor.
    /// RefreshButtonStates sets it back to null whenever nothing is selected.
    /// </summary>
    private ListViewItem _lastItemClicked;
		private ItemPairs _items;
    private ToolStripButton tsbAdd;
    private ToolStripButton tsbRemove;
    private ToolStripButton tsbUp;
    private ToolStripButton tsbDown;
    /// <summary>
    /// Backing delegate for the ItemsChanged event; its add and remove accessors write to it and
    /// OnItemsChanged invokes it.
    /// </summary>
    private EventHandler ItemsChangedEvent;

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    private ToolStrip tsToolbar;
    private ComboBox cboItem2;
    private ComboBox cboItem1;
    private EditableListView elvItems;

    // Internal modification flags
    bool _canReorder = true;
    /// <summary>
    /// These flags are only read when buttons are refreshed or a cell is clicked, so a change
    /// through the properties shows no effect until the next selection change, toolbar click or
    /// RefreshDisplay.
    /// </summary>
    bool _canModify = true;
    bool _canEditItem1 = true;
    bool _canEditItem2 = true;
		#endregion

		#region Constructor
    /// <summary>
    /// Constructor
    /// </summary>
		public ItemPairEditor()
		{

      // Required designer initialisation
      InitializeComponent();

      // Initialize the toolstrip controls
      CreateToolbar();


      // Create the internal collection
      _items = new ItemPairs();

      // Set up the listview
      elvItems.View = View.Details;
      elvItems.MultiSelect = false;
      elvItems.HideSelection = true;
      elvItems.FullRowSelect = true;

      // Columns
      ColumnHeader item1 = new ColumnHeader();
      item1.Text = "Item1";
      // Splits the list width, less 32 pixels, evenly between the two columns; at the designer
      // width of 368 each column gets 168. elvItems_Resize repeats the same sum.
      item1.Width = (elvItems.Width-32)/2;
      ColumnHeader item2 = new ColumnHeader();
      item2.Text = "Item2";
      item2.Width = item1.Width;
      elvItems.Columns.AddRange(new ColumnHeader[]{item1,item2});


      // Put the display in its initial state
      RefreshDisplay();
		}

    #endregion

    #region Methods
    #region Public Methods

    /// <summary>
    /// Appends the strings to the editing drop-downs; entries are never cleared, so a second call
    /// adds them again. When item2Selection is empty the second drop-down gets the Item1 choices
    /// instead. Both arrays must be non-null, since their Length is read.
    /// </summary>
    public void SetSelections(string[] item1Selection, string[] item2Selection)
    {
      if (item1Selection.Length > 0)
      {
        foreach(string s in item1Selection)
        {
          cboItem1.Items.Add(s);
        }
      }


      if (item2Selection.Length == 0)
      {
        if (item1Selection.Length > 0)
        {
          foreach(string s in item1Selection)
          {
            cboItem2.Items.Add(s);
          }
        }
      }
      else
      {
        foreach(string s in item2Selection)
        {
          cboItem2.Items.Add(s);
        }
      }

      // The Add button depends on cboItem1 having entries, so it is re-evaluated once the choices
      // are loaded.
      RefreshButtonStates();
    }

    /// <summary>
    /// Uses the same choices for both columns.
    /// </summary>
    public void SetSelections(string[] itemSelection)
    {
      SetSelections(itemSelection, itemSelection);
    }

    #endregion

    #region Private Methods

    private void CreateToolbar()
    {
      // Each ImageIndex set below is an index into this shared 16x16 image list.
      tsToolbar.ImageList = IconCache.ImageList16x16;

      // The add button
      tsbAdd = new ToolStripButton();
      tsbAdd.ImageIndex = (int)Icons.New; // add
      tsbAdd.ToolTipText = "Add a new row";
      tsbRemove = new ToolStripButton();
      tsbRemove.ImageIndex = (int)Icons.Delete; // remove
      tsbRemove.ToolTipText = "Remove selected row";
      ToolStripSeparator separator = new ToolStripSeparator();
      tsbUp = new ToolStripButton();
      tsbUp.ImageIndex = (int)Icons.ArrowUp; // up
      tsbUp.ToolTipText = "Move selected row up one position";
      tsbDown = new ToolStripButton();
      tsbDown.ImageIndex = (int)Icons.ArrowDown; // down
      tsbDown.ToolTipText = "Move selected row down one position";

      tsToolbar.Items.AddRange(new ToolStripItem[] {
                                                     tsbAdd,tsbRemove,separator,tsbUp,tsbDown
                                                   });
    }

    private void RefreshButtonStates()
    {
      // Add needs at least one Item1 choice, since a new row copies the first entry of each
      // drop-down.
      tsbAdd.Enabled = _canModify && cboItem1.Items.Count > 0;

      // With no selection, remove and move are disabled and the click tracking resets, so the next
      // click on a row cannot open the editor.
      if (elvItems.SelectedItems.Count == 0)
      {
        _lastItemClicked = null;

        tsbRemove.Enabled = false;
        tsbUp.Enabled = false;
        tsbDown.Enabled = false;
        return;
      }
      
      tsbRemove.Enabled =   _canModify && 
                            (elvItems.SelectedItems.Count > 0);
      // With MultiSelect off there is one selected index: Up is disabled on the first row and Down
      // on the last, so row 2 of 3 enables both while row 3 of 3 enables only Up.
      tsbUp.Enabled = _canReorder && (elvItems.SelectedIndices[0] != 0);
      tsbDown.Enabled = _canReorder && 
        (elvItems.SelectedIndices[elvItems.SelectedIndices.Count-1] != 
        elvItems.Items.Count-1);
    }

    /// <summary>
    /// Rebuilds every row from _items, discarding rows not in the collection, then selects the
    /// first row if any so the buttons reflect a selection.
    /// </summary>
    public void RefreshDisplay()
    {
      // Clear the display
      elvItems.Items.Clear();

      // Put the contents into view
      foreach (ItemPair p in _items)
      {
        elvItems.Items.Add(new ListViewItem(new string[]{p.Item1, p.Item2}));
      }

      if (elvItems.Items.Count > 0)
      {
        elvItems.Items[0].Selected = true;
      }

      RefreshButtonStates();
    }
    #endregion
    #endregion

    #region Properties
    /// <summary>
    /// Replacing the collection shows its contents at once; null is rejected with
    /// ArgumentException. The getter returns the collection itself, so changes made through it
    /// appear only after RefreshDisplay.
    /// </summary>
    public ItemPairs Items
    {
      get{return _items;}
      set
      {
        if (value == null)
          throw(new ArgumentException());

        _items = value;
        RefreshDisplay();
      }
    }

    /// <summary>
    /// Reads and writes the header text of the first column created in the constructor.
    /// </summary>
    public string Item1Header 
    { 
      get { return elvItems.Columns[0].Text; } 
      set { elvItems.Columns[0].Text = value; } 
    }

    public string Item2Header 
    { 
      get { return elvItems.Columns[1].Text; } 
      set { elvItems.Columns[1].Text = value; }     
    }

    public bool ShowToolbar
    {
      get { return tsToolbar.Visible; }
      set { tsToolbar.Visible = value; }
    }
    #endregion

    #region Public Properties
    public bool CanEditItem1
    {
      get{return _canEditItem1;}
      set{_canEditItem1 = value;}
    }

    public bool CanEditItem2
    {
      get{return _canEditItem2;}
      set{_canEditItem2 = value;}
    }

    public bool CanReorder
    {
      get{return _canReorder;}
      set{_canReorder = value;}
    }

    public bool CanModify
    {
      get{return _canModify;}
      set{_canModify = value;}
    }
    #endregion

    #region Public Methods
    public void AddRow()
    {
      // Goes through the toolbar handler, so a pending edit is committed and ItemsChanged is
      // raised just as for a real click.
      // (Mono's PerformClick raises no ItemClicked, so the handler is called as a click would.)
      if (tsbAdd.Enabled)
        tsToolbar_ItemClicked(tsToolbar, new ToolStripItemClickedEventArgs(tsbAdd));
    }
    #endregion

    #region Events
    /// <summary>
    /// Raised by toolbar clicks and accepted cell edits; setting Items or calling RefreshDisplay
    /// does not raise it.
    /// </summary>
    public event EventHandler ItemsChanged
    {
      add
      {
        ItemsChangedEvent+=value;
      }
      remove
      {
        ItemsChangedEvent-=value;
      }
    }
    #endregion

    #region Event Handlers
    private void elvItems_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      RefreshButtonStates();
    }

    /// <summary>
    /// SubItemClicked stands in for a double click: the editor opens only when the clicked row is
    /// the one clicked last time, and only for a column whose edit flag is set.
    /// </summary>
    private void elvItems_SubItemClicked(object sender, SubItemEventArgs e)
    {
      // Check for double click. For some reason the other events aren't working
      if (e.Item==_lastItemClicked)
      {
        if (e.SubItem==0 && _canEditItem1)
        {
          elvItems.StartEditing(cboItem1, e.Item, e.SubItem);
        }
        else if (e.SubItem==1 && _canEditItem2)
        {
          elvItems.StartEditing(cboItem2, e.Item, e.SubItem);
        }
      }
      _lastItemClicked = e.Item;
    }

    private void elvItems_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
    {
      // An edit ending with empty text becomes a cancelled edit, so a pair never receives an empty
      // value here; otherwise the text goes to the pair at the row's index.
      if (!e.Cancel)
      {
        // Set the value of the associated item
        if (e.SubItem == 0)
        {
          if (e.DisplayText == "")
          {
            e.Cancel = true;
          }
          else
          {
            // Row index and collection index match because adds, removes and moves update both.
            _items[e.Item.Index].Item1 = e.DisplayText;
          }
        }
        else if (e.SubItem == 1)
        {
          if (e.DisplayText == "")
          {
            e.Cancel = true;
          }
          else
          {
            _items[e.Item.Index].Item2 = e.DisplayText;
          }

        }
      }

      // Only an edit that was not cancelled notifies listeners.
      if (!e.Cancel)
        OnItemsChanged();
    }


    /// <summary>
    /// Leaving the control clears every selection; RefreshButtonStates then disables the row
    /// buttons and resets the click tracking.
    /// </summary>
    private void ItemPairEditor_Leave(object sender, System.EventArgs e)
    {
      // Unselect all items
      foreach (ListViewItem item in elvItems.Items)
      {
        item.Selected = false;
      }

      RefreshButtonStates();
    }

    private void cboItem1_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // Picking an entry ends the edit straight away instead of waiting for focus to move.
      elvItems.EndEditing(true);
    }

    private void cboItem2_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      elvItems.EndEditing(true);
    }


    /// <summary>
    /// Ending the edit first finishes the open cell before rows are added, removed or moved under
    /// it.
    /// </summary>
    private void tsToolbar_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
    {
      // Always end the edit of the current cell
      elvItems.EndEditing(true);

      if (e.ClickedItem == tsbAdd)
      { // Add a new row
        // A new row copies the first entry of each drop-down.
        string item1 = cboItem1.Items[0].ToString();
        string item2 = cboItem2.Items[0].ToString();
        // AddItem appends to _items and returns the matching row, keeping both aligned; the new
        // row is not selected.
        elvItems.Items.Add(AddItem(item1, item2, true));
      }
      else if (e.ClickedItem == tsbRemove)
      { // Remove the selected row(s)
        // Walks selected indices from last to first so each removal does not shift indices still
        // to be removed; an exception from either removal is caught and the loop goes on.
        for (int i=elvItems.SelectedIndices.Count-1;i>=0;i--)
        {
          try
          {
            _items.RemoveAt(elvItems.SelectedIndices[i]);
            elvItems.Items.RemoveAt(elvItems.SelectedIndices[i]);
          }
          catch (Exception) {}
        }
      }
      else if (e.ClickedItem == tsbUp)
      { // Move the selected row up one position
        // Scanning upward from index 1 swaps each selected row with the one above, so row 0 is
        // never moved up.
        for (int i=1; i<elvItems.Items.Count; i++)
        {
          if (elvItems.Items[i].Selected)
            SwapItems(i-1, i);
        }
      }
      else if (e.ClickedItem == tsbDown)
      { // Move the selected row down one position
        // Scanning from the bottom swaps each selected row, at i-1, with the one below, so the
        // last row is never moved down.
        for (int i=elvItems.Items.Count-1; i>0; i--)
        {
          if (elvItems.Items[i-1].Selected)
            SwapItems(i-1, i);
        }
      }

      // ItemsChanged fires for every toolbar click, even when nothing changed.
      RefreshButtonStates();
      OnItemsChanged();
    }

    /// <summary>
    /// Moves the entry at second to position first by removing and reinserting it, in _items and in
    /// the list alike; with first = second - 1 this swaps neighbours, so rows A, B, C with (0, 1)
    /// become B, A, C.
    /// </summary>
    private void SwapItems(int first, int second)
    {
      ItemPair itemPairSecond = _items[second];

      _items.RemoveAt(second);
      _items.Insert(first, itemPairSecond);

      ListViewItem itemSecond = elvItems.Items[second];

      elvItems.Items.RemoveAt(second);
      elvItems.Items.Insert(first, itemSecond);
    }

    /// <summary>
    /// With addToItems false only the display row is built and _items is left unchanged.
    /// </summary>
    private ListViewItem AddItem(string item1, string item2, bool addToItems)
    {
      // New item to add to the collection
      if (addToItems)
      {
        _items.Add(new ItemPair(item1, item2));
      }

      // The corresponding list view item
      ListViewItem listViewItem = new ListViewItem();
      // Lets the sub-items keep their own style instead of taking the row's.
      listViewItem.UseItemStyleForSubItems = false;
      listViewItem.Text = item1;
      listViewItem.SubItems.Add(item2);

      return listViewItem;
    }

    private void elvItems_Resize(object sender, System.EventArgs e)
    {
      // Skips resizing until both columns exist and the control is wider than 40 pixels; otherwise
      // each column gets half of the list width less 32.
      if (Width > 40 && elvItems.Columns.Count == 2)
      {
        elvItems.Columns[0].Width = (elvItems.Width - 32) / 2;
        elvItems.Columns[1].Width = (elvItems.Width - 32) / 2;
      }
    }
    #endregion

    #region Event handling
    /// <summary>
    /// Calls every handler added through ItemsChanged, with this control as sender.
    /// </summary>
    protected virtual void OnItemsChanged()
    {
      if (ItemsChangedEvent != null)
        ItemsChangedEvent(this, new EventArgs());
    }
    #endregion

    #region Component Designer generated code
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // The designer container is disposed only on an explicit Dispose, not during finalisation.
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.tsToolbar = new System.Windows.Forms.ToolStrip();
      this.cboItem2 = new System.Windows.Forms.ComboBox();
      this.cboItem1 = new System.Windows.Forms.ComboBox();
      this.elvItems = new Vallerio.DataSlave.UI.Controls.EditableListView();
      this.SuspendLayout();
      // 
      // tsToolbar
      // 
      this.tsToolbar.AutoSize = false;
      this.tsToolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.tsToolbar.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
      this.tsToolbar.Location = new System.Drawing.Point(0, 0);
      this.tsToolbar.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
      this.tsToolbar.Name = "tsToolbar";
      this.tsToolbar.Padding = new System.Windows.Forms.Padding(0);
      this.tsToolbar.Size = new System.Drawing.Size(368, 23);
      this.tsToolbar.TabIndex = 19;
      this.tsToolbar.Text = "toolStrip1";
      this.tsToolbar.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.tsToolbar_ItemClicked);
      // 
      // cboItem2
      // 
      this.cboItem2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboItem2.FlatStyle = FlatStyle.System;
      this.cboItem2.FormattingEnabled = true;
      this.cboItem2.Location = new System.Drawing.Point(4, 80);
      this.cboItem2.Name = "cboItem2";
      this.cboItem2.Size = new System.Drawing.Size(121, 21);
      this.cboItem2.TabIndex = 22;
      this.cboItem2.Visible = false;
      this.cboItem2.SelectedIndexChanged += new System.EventHandler(this.cboItem2_SelectedIndexChanged);
      // 
      // cboItem1
      // 
      this.cboItem1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboItem1.FlatStyle = FlatStyle.System;
      this.cboItem1.FormattingEnabled = true;
      this.cboItem1.Location = new System.Drawing.Point(3, 53);
      this.cboItem1.Name = "cboItem1";
      this.cboItem1.Size = new System.Drawing.Size(121, 21);
      this.cboItem1.TabIndex = 21;
      this.cboItem1.Visible = false;
      this.cboItem1.SelectedIndexChanged += new System.EventHandler(this.cboItem1_SelectedIndexChanged);
      // 
      // elvItems
      // 
      this.elvItems.AllowColumnReorder = true;
      this.elvItems.Dock = System.Windows.Forms.DockStyle.Fill;
      this.elvItems.DoubleClickActivation = false;
      this.elvItems.FullRowSelect = true;
      this.elvItems.Location = new System.Drawing.Point(0, 23);
      this.elvItems.Margin = new System.Windows.Forms.Padding(0);
      this.elvItems.Name = "elvItems";
      this.elvItems.Size = new System.Drawing.Size(368, 173);
      this.elvItems.TabIndex = 20;
      this.elvItems.UseCompatibleStateImageBehavior = false;
      this.elvItems.View = System.Windows.Forms.View.Details;
      this.elvItems.SubItemClicked += new Vallerio.DataSlave.UI.Controls.SubItemEventHandler(this.elvItems_SubItemClicked);
      this.elvItems.SelectedIndexChanged += new System.EventHandler(this.elvItems_SelectedIndexChanged);
      this.elvItems.Resize += new System.EventHandler(this.elvItems_Resize);
      this.elvItems.SubItemEndEditing += new Vallerio.DataSlave.UI.Controls.SubItemEndEditingEventHandler(this.elvItems_SubItemEndEditing);
      // 
      // ItemPairEditor
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.cboItem2);
      this.Controls.Add(this.cboItem1);
      this.Controls.Add(this.elvItems);
      this.Controls.Add(this.tsToolbar);
      this.Name = "ItemPairEditor";
      this.Size = new System.Drawing.Size(368, 196);
      this.Leave += new System.EventHandler(this.ItemPairEditor_Leave);
      this.ResumeLayout(false);

    }
		#endregion
    #endregion
	}
}
