using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Editor control for visually customizing schema document structures.
	/// </summary>
	public class SchemaEditor2 : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;
		
		private System.Windows.Forms.ComboBox cboType;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.TextBox txtSize;
		private EditableListView lvwSchema;
		private System.Windows.Forms.ToolStripButton btnAdd;
		private System.Windows.Forms.ToolStripButton btnRemove;
		private System.Windows.Forms.ToolStripButton btnUp;
		private System.Windows.Forms.ToolStripButton btnDown;
		private System.Windows.Forms.ToolStripButton btnIsKey;
		private SchemaTable _schema;
		private bool _holdRefresh;
		private ListViewItem _lastItemClicked;
		private bool _allowKeyEdit;
		private bool _allowNameEdit;
		private bool _allowTypeEdit;
		private bool _allowSizeEdit;
		private bool _allowAdd;
		private bool _allowRemove;
		private System.Windows.Forms.ToolStrip tbrSchema;
		private bool _allowMove;
		private System.Windows.Forms.ToolStripButton btnSave;
		private System.Windows.Forms.OpenFileDialog ofdBrowser;
		private System.Windows.Forms.SaveFileDialog sfdBrowser;
		private System.Windows.Forms.ToolStripButton btnLoad;
		
		/// <summary>
		/// Constructor for schema editor.
		/// </summary>
		public SchemaEditor2()
		{
			InitializeComponent();
			
			// Initialize member variables
			_allowKeyEdit = true;
			_allowNameEdit = true;
			_allowTypeEdit = true;
			_allowSizeEdit = true;
			_allowAdd = true;
			_allowRemove = true;
			_allowMove = true;
			
			_lastItemClicked = null;
			_holdRefresh = false;
			_schema = new SchemaTable();
			
			// Fill the type dropdown
			cboType.Items.AddRange(new string[] {"String",
													"Int16",
													"Int32",
													"Int64",
													"Decimal",
													"Single",
													"Double",
													"Boolean",
													"DateTime",
													"Byte[]" });
			
			// Initialize the toolbar
			CreateToolbar();
				
			// Initialize the editor grid
			CreateGrid();
			
			// Refresh the button states
			RefreshButtonStates();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region (UI) Windows Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cboType = new System.Windows.Forms.ComboBox();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lvwSchema = new EditableListView();
			this.txtSize = new System.Windows.Forms.TextBox();
			this.tbrSchema = new System.Windows.Forms.ToolStrip();
			this.ofdBrowser = new System.Windows.Forms.OpenFileDialog();
			this.sfdBrowser = new System.Windows.Forms.SaveFileDialog();
			this.SuspendLayout();
			// 
			// cboType
			// 
			this.cboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboType.Location = new System.Drawing.Point(24, 88);
			this.cboType.Name = "cboType";
			this.cboType.Size = new System.Drawing.Size(121, 21);
			this.cboType.TabIndex = 5;
			this.cboType.Visible = false;
			this.cboType.SelectedIndexChanged += new System.EventHandler(this.cboType_SelectedIndexChanged);
			// 
			// txtName
			// 
			this.txtName.AcceptsReturn = true;
			this.txtName.Location = new System.Drawing.Point(24, 64);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(120, 20);
			this.txtName.TabIndex = 4;
			this.txtName.Visible = false;
			this.txtName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtName_KeyPress);
			this.txtName.Enter += new System.EventHandler(this.txtName_Enter);
			// 
			// lvwSchema
			// 
			this.lvwSchema.AllowColumnReorder = true;
			this.lvwSchema.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwSchema.DoubleClickActivation = false;
			this.lvwSchema.FullRowSelect = true;
			this.lvwSchema.Location = new System.Drawing.Point(0, 25);
			this.lvwSchema.Name = "lvwSchema";
			this.lvwSchema.Size = new System.Drawing.Size(392, 223);
			this.lvwSchema.TabIndex = 3;
			this.lvwSchema.UseCompatibleStateImageBehavior = false;
			this.lvwSchema.View = System.Windows.Forms.View.Details;
			this.lvwSchema.SubItemClicked += new Vallerio.DataSlave.UI.Controls.SubItemEventHandler(this.lvwSchema_SubItemClicked);
			this.lvwSchema.SelectedIndexChanged += new System.EventHandler(this.lvwSchema_SelectedIndexChanged);
			this.lvwSchema.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvwSchema_KeyDown);
			this.lvwSchema.SubItemEndEditing += new Vallerio.DataSlave.UI.Controls.SubItemEndEditingEventHandler(this.lvwSchema_SubItemEndEditing);
			// 
			// txtSize
			// 
			this.txtSize.AcceptsReturn = true;
			this.txtSize.Location = new System.Drawing.Point(24, 112);
			this.txtSize.Name = "txtSize";
			this.txtSize.Size = new System.Drawing.Size(120, 20);
			this.txtSize.TabIndex = 6;
			this.txtSize.Visible = false;
			this.txtSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtSize_KeyPress);
			this.txtSize.Enter += new System.EventHandler(this.txtSize_Enter);
			// 
			// tbrSchema
			// 
			this.tbrSchema.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tbrSchema.Location = new System.Drawing.Point(0, 0);
			this.tbrSchema.Name = "tbrSchema";
			this.tbrSchema.Size = new System.Drawing.Size(392, 25);
			this.tbrSchema.TabIndex = 7;
			// 
			// SchemaEditor2
			// 
			this.Controls.Add(this.txtSize);
			this.Controls.Add(this.cboType);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lvwSchema);
			this.Controls.Add(this.tbrSchema);
			this.Name = "SchemaEditor2";
			this.Size = new System.Drawing.Size(392, 248);
			this.Leave += new System.EventHandler(this.SchemaEditor2_Leave);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#region (UI) Properties

		/// <summary>
		/// Gets or sets whether the user can interactively designate key columns.
		/// </summary>
		/// <value>
		/// True to allow key editing, or False to keep key settings fixed.  Default is True.
		/// </value>
		public bool AllowKeyEdit
		{
			get { return _allowKeyEdit; }			
			set	
			{
				_allowKeyEdit = value;
				
				// Refresh button availability
				RefreshButtonStates();
			}
		}
		
		/// <summary>
		/// Gets or sets whether the user can interactively edit schema column names.
		/// </summary>
		/// <value>
		/// True to allow column name editing, or False to keep column names fixed.  Default is True.
		/// </value>
		public bool AllowNameEdit
		{
			get { return _allowNameEdit; }			
			set	{ _allowNameEdit = value; }
		}
	
		/// <summary>
		/// Gets or sets whether the user can interactively modify schema column types.
		/// </summary>
		/// <value>
		/// True to allow column type editing, or False to keep column types fixed.  Default is True.
		/// </value>
		public bool AllowTypeEdit
		{
			get { return _allowTypeEdit; }			
			set	{ _allowTypeEdit = value; }
		}

		/// <summary>
		/// Gets or sets whether the user can interactively modify schema column lengths.
		/// </summary>
		/// <value>
		/// True to allow column length editing, or False to keep column lengths fixed.  Default is True.
		/// </value>
		public bool AllowSizeEdit
		{
			get { return _allowSizeEdit; }			
			set	{ _allowSizeEdit = value; }
		}
		
		/// <summary>
		/// Gets or sets whether the user can interactively add columns to the schema.
		/// </summary>
		/// <value>
		/// True to allow interactively adding columns to schema, or False to hide controls.  Default is True.
		/// </value>
		public bool AllowAdd
		{
			get { return _allowAdd; }			
			set	
			{
				_allowAdd = value;
				
				// Refresh button availability
				RefreshButtonStates();
			}
		}
		
		/// <summary>
		/// Gets or sets whether the user can interactively remove columns from the schema.
		/// </summary>
		/// <value>
		/// True to allow interactively removing columns from schema, or False to hide controls.  Default is True.
		/// </value>
		public bool AllowRemove
		{
			get { return _allowRemove; }			
			set	
			{
				_allowRemove = value;
				
				// Refresh button availability
				RefreshButtonStates();
			}
		}

		/// <summary>
		/// Gets or sets whether the user can interactively move schema columns up and down.
		/// </summary>
		/// <value>
		/// True to allow changing the position of schema columns, or False to hide controls. Default is True.
		/// </value>
		public bool AllowMove
		{
			get { return _allowMove; }			
			set	
			{
				_allowMove = value;
				
				// Refresh button availability
				RefreshButtonStates();
			}
		}
		
		/// <summary>
		/// Gets or sets a structural schema definition document.
		/// </summary>
		/// <value>
		/// Any schema defined in a <see cref="Schema.SchemaTable"/> document structure.
		/// </value>
		public SchemaTable Schema
		{
			get { return _schema; }
			set
			{
				// Save schema internally
				_schema = value;

				// Refresh the listview
				DisplaySchema();
			}
		}
		
		#endregion
		#region (UI) Private Methods
		
		/// <summary>
		/// Configures the editor toolbar.
		/// </summary>
		private void CreateToolbar()
		{
			// Define the toolstrip's specifications
			this.tbrSchema.ImageList = Runtime.IconCache.ImageList16x16;
			
			// Create the toolbar buttons
			btnAdd = new System.Windows.Forms.ToolStripButton();
			btnAdd.ImageIndex = (int)Icons.New;
			btnAdd.ToolTipText = "Add a new column";
			btnAdd.Click += new EventHandler(btnAdd_Click);
			
			btnRemove = new System.Windows.Forms.ToolStripButton();
			btnRemove.ImageIndex = (int)Icons.Delete;
			btnRemove.ToolTipText = "Remove selected columns";
			btnRemove.Click += new EventHandler(btnRemove_Click);
			
			btnUp = new System.Windows.Forms.ToolStripButton();
			btnUp.ImageIndex = (int)Icons.ArrowUp;
			btnUp.ToolTipText = "Move selected columns up one position";
			btnUp.Click += new EventHandler(btnUp_Click);
			
			btnDown = new System.Windows.Forms.ToolStripButton();
			btnDown.ImageIndex = (int)Icons.ArrowDown;
			btnDown.ToolTipText = "Move selected columns down one position";
			btnDown.Click += new EventHandler(btnDown_Click);
			
			btnIsKey = new System.Windows.Forms.ToolStripButton();
			btnIsKey.ImageIndex = (int)Icons.Key;
			btnIsKey.ToolTipText = "Toggle whether selected columns form the primary key";
			btnIsKey.Click += new EventHandler(btnIsKey_Click);
			
			// Create additional buttons for load and save schema from disk
			btnLoad = new System.Windows.Forms.ToolStripButton();
			btnLoad.ImageIndex = (int)Icons.Open;
			btnLoad.ToolTipText = "Load schema from disk";
			btnLoad.Click += new EventHandler(btnLoad_Click);
			
			btnSave = new System.Windows.Forms.ToolStripButton();
			btnSave.ImageIndex = (int)Icons.Save;
			btnSave.ToolTipText = "Save schema to disk";
			btnSave.Click += new EventHandler(btnSave_Click);
			
			// Add each of the buttons to the toolbar
			this.tbrSchema.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { 
				btnAdd, 
				btnRemove, 
				new System.Windows.Forms.ToolStripSeparator(), 
				btnUp, 
				btnDown, 
				new System.Windows.Forms.ToolStripSeparator(), 
				btnIsKey,
				new System.Windows.Forms.ToolStripSeparator(),
				btnLoad,
				btnSave });
		}

		/// <summary>
		/// Configures editor grid view.
		/// </summary>
		private void CreateGrid()
		{
			// Set the image list for the schema listview
			lvwSchema.SmallImageList = Runtime.IconCache.ImageList16x16;

			// Create the column headers
			ColumnHeader colName = new ColumnHeader();
			colName.Text = "Name";
			colName.Width = 200;
			
			ColumnHeader colType = new ColumnHeader();
			colType.Text = "Data Type";
			colType.Width = 100;
			
			ColumnHeader colSize = new ColumnHeader();
			colSize.Text = "Size";
			colSize.Width =  100;
			
			// Add the columns
			this.lvwSchema.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { colName, colType, colSize });
		}

		/// <summary>
		/// Populates column information inside column grid.
		/// </summary>
		private void DisplaySchema()
		{	
			// Clear out the listview
			lvwSchema.Items.Clear();
			
			if (_schema != null)
			{
				//--- Bind each column definition to a listview item
				foreach(SchemaColumn column in _schema.Columns)
					lvwSchema.Items.Add(AddColumn(column.IsKey, column.Name, column.DataType, column.Length, false));
			}
		}

		/// <summary>
		/// Matches the command button toggle states based on the selection made in the listview.
		/// </summary>
		private void RefreshButtonStates()
		{
			//--- If no items are selected then clear the last item clicked reference
			if (lvwSchema.SelectedItems.Count == 0)
				_lastItemClicked = null;
		
			//--- If none of the toggles apply then just hide the toolbar
			if ((!_allowAdd) && (!AllowKeyEdit) && (!AllowMove) && (!AllowRemove))
			{
				tbrSchema.Visible = false;
				return;
			}
			else
			{
				tbrSchema.Visible = true;
			}
			
			//--- If we aren't showing the toolbar you don't need to go any further
			if (tbrSchema.Visible == false) return;
			
			//--- Global toggles
			btnAdd.Enabled = _allowAdd;
			
			//--- Set button enable states
			if (lvwSchema.SelectedItems.Count == 0)
			{
				btnRemove.Enabled = false;
				btnUp.Enabled = false;
				btnDown.Enabled = false;
				btnIsKey.Enabled = false;
			}
			else
			{
				btnRemove.Enabled = _allowRemove;
				// SelectedIndices is in ascending order, so the first entry is the topmost
				// selected row and the last entry is the bottommost.
				btnUp.Enabled = _allowMove && lvwSchema.SelectedIndices[0] != 0;
				btnDown.Enabled = _allowMove && lvwSchema.SelectedIndices[lvwSchema.SelectedIndices.Count-1] != lvwSchema.Items.Count - 1;
				btnIsKey.Enabled = _allowKeyEdit;
				
				int iSet = 0;		//-- Net set columns
				
				//--- Now check the SchemaGrid Columns collection and check the key column states
				foreach(ListViewItem item in lvwSchema.Items)
				{
					if ((item.Index > -1)&&(item.Selected))
					{
						// Item.Index is assumed to match the position of the same column in
						// _schema.Columns.
						if (_schema.Columns[item.Index].IsKey) iSet += 1;
					}
				}
				
				//--- Set the state of the toggle
				if (iSet == 0)
				{
					btnIsKey.Checked = false;
					btnIsKey.CheckState = CheckState.Unchecked;
				}
				else if (iSet == _schema.KeyColumns.Count)
				{
					btnIsKey.Checked = true;
					btnIsKey.CheckState = CheckState.Checked;
				}
				else
				{
					btnIsKey.Checked = true;
					btnIsKey.CheckState = CheckState.Indeterminate;
				}
			}
		}
		
		#endregion
		
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			//--- Always end edit mode first
			lvwSchema.EndEditing(true);
			
			//--- Create a unique column name
			int iSeq = 1;
			// Tries NewColumn1, NewColumn2 and so on, taking the first name not already present in
			// the schema.
			while(_schema.Columns.Contains("NewColumn" + iSeq.ToString()))
				iSeq += 1;
				
			//--- Add the new column to the schema
			ListViewItem item = AddColumn(false, "NewColumn" + iSeq.ToString(), typeof(string), 255, true);
			
			//--- Show new column in viewer
			lvwSchema.Items.Add(item);
			
			//--- Refresh the button states
			RefreshButtonStates();
			
			//--- Fire the change event
			OnSchemaChanged();
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			//--- Always end edit mode first
			lvwSchema.EndEditing(true);
			
			//--- Remove items
			for (int i = lvwSchema.SelectedIndices.Count - 1; i >=0; i--)
			{
				try
				{
					// Removes from the highest selected index down so earlier removals do not
					// shift the indices still to be processed. The schema column goes first, while
					// the listview item still holds its selection, because removing the item
					// changes SelectedIndices and would make the second read point at a different
					// row.
					_schema.Columns.RemoveAt(lvwSchema.SelectedIndices[i]);				
					lvwSchema.Items.RemoveAt(lvwSchema.SelectedIndices[i]);
				}
				catch(Exception)
				{
					//--- Ignore exceptions
				}
			}
			
			//--- Refresh the button states
			RefreshButtonStates();	

			//--- Fire the change event
			OnSchemaChanged();
		}

		private void btnUp_Click(object sender, System.EventArgs e)
		{
			//--- Always end edit mode first
			lvwSchema.EndEditing(true);
			
			// Suppresses RefreshButtonStates while SwapItems removes and reinserts items. Those
			// removals fire SelectedIndexChanged part way through a move, when the schema and the
			// listview are briefly out of step.
			_holdRefresh = true;
			
			//--- Move selected items up one
			for (int i = 1; i < lvwSchema.Items.Count; i++) 
			{
				// Walks top to bottom so a block of adjacent selected rows moves up together. Each
				// selected row swaps with the one above it, which has already been handled. With
				// rows 2 and 3 selected, row 2 goes to 1 and then row 3 goes to 2.
				if (lvwSchema.Items[i].Selected) SwapItems(i-1, i);
			}
			
			_holdRefresh = false;
			
			//--- Refresh the button states
			RefreshButtonStates();
			
			//--- Fire the change event
			OnSchemaChanged();
		}

		private void btnDown_Click(object sender, System.EventArgs e)
		{
			//--- Always end edit mode first
			lvwSchema.EndEditing(true);
			
			_holdRefresh = true;
			
			//--- Move selected items down one
			for (int i = lvwSchema.Items.Count-1; i > 0; i--) 
				if (lvwSchema.Items[i-1].Selected) SwapItems(i-1, i);
			
			_holdRefresh = false;
			
			//--- Refresh the button states
			RefreshButtonStates();
			
			//--- Fire the change event
			OnSchemaChanged();
		}

		private void btnIsKey_Click(object sender, System.EventArgs e)
		{
			//--- Always end edit mode first
			lvwSchema.EndEditing(true);
			
			//--- Toggle the button state
			btnIsKey.Checked = !btnIsKey.Checked;
			
			//--- Update items
			foreach(ListViewItem item in lvwSchema.Items)
			{
				if (item.Selected)
				{
					if (btnIsKey.Checked)
					{	
						_schema.Columns[item.Index].IsKey = true;
						item.ImageIndex = (int)Icons.Key;
					}
					else
					{
						_schema.Columns[item.Index].IsKey = false;
						item.ImageIndex = (int)Icons.Empty;
					}
				}
			}
			
			//--- Refresh the button states
			RefreshButtonStates();	
			
			//--- Fire the change event
			OnSchemaChanged();
		}

		private void btnLoad_Click(object sender, System.EventArgs e)
		{
			//--- Set schema extensions
			ofdBrowser.Filter = "Schema Files (*" + Runtime.SchemaExtension + ")|*" + 
				Runtime.SchemaExtension + "|All Files (*.*)|*.*";
			
			//--- Prompt for file name
			if (ofdBrowser.ShowDialog(this) == DialogResult.OK)
			{
				//--- Load the schema and refresh the listview
				_schema.Load(ofdBrowser.FileName);
				// The schema object is reloaded in place rather than replaced, so references held
				// by callers stay valid.
				OnSchemaChanged();
				DisplaySchema();
			}
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			//--- Set schema extensions
			sfdBrowser.Filter = "Schema Files (*" + Runtime.SchemaExtension + ")|*" + 
				Runtime.SchemaExtension + "|All Files (*.*)|*.*";
			
			//--- Prompt for file name
			if (sfdBrowser.ShowDialog(this) == DialogResult.OK)
			{
				//--- Save the schema
				_schema.Save(sfdBrowser.FileName);
			}
		}
		
		/// <summary>
		/// Moves the entry at index second to index first in both the schema columns and the
		/// listview, keeping the two lists index-aligned. Other handlers rely on that alignment
		/// when they read _schema.Columns[item.Index]. Callers always pass adjacent indices, so
		/// this amounts to a swap.
		/// </summary>
		private void SwapItems(int first, int second)
		{
			//--- Swap items in the schema object
			SchemaColumn col;
			
			col = _schema.Columns[second];
			_schema.Columns.RemoveAt(second);
			_schema.Columns.Insert(first, col);
			
			//--- Swap items in the listview
			ListViewItem item;
			
			item = lvwSchema.Items[second];
			lvwSchema.Items.RemoveAt(second);
			lvwSchema.Items.Insert(first, item);
		}

		private void lvwSchema_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//--- If we're holding the refresh lock then do nothing
			if (!_holdRefresh) RefreshButtonStates();
		}

		/// <summary>
		/// Builds the grid row for a column. It appends the column to _schema only when addToSchema
		/// is true. The Size cell is blank for anything that is not a String.
		/// </summary>
		private ListViewItem AddColumn(bool isKey, string name, Type type, int length, bool addToSchema)
		{
			if (addToSchema)
			{
				//--- Create the base column
				SchemaColumn column = new SchemaColumn(
					name,		//--- Column Name
					type,		//--- Col Type
					length,		//--- Col Length
					isKey);		//--- Is Key Column?
			
				//--- Add the column to the schema document
				_schema.Columns.Add(column);
			}
			
			//--- Create a new listview item
			ListViewItem item = new ListViewItem();
			// This is required so that per-cell colours set by the Highlight methods are not
			// overridden by the row's own style.
			item.UseItemStyleForSubItems = false;
			item.ImageIndex = (isKey) ? (int)Icons.Key : (int)Icons.Empty;
			item.Text = name;
			
			//--- Add each of the subitems
			item.SubItems.Add(type.Name);
			
			//---Set the length value
			if (type.Name == "String") 
				item.SubItems.Add(length.ToString());
			else
				item.SubItems.Add("");

			return item;
		}

		private void lvwSchema_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
		{
			//--- Make sure we were allowed to edit and that we should commit the edit
			if (!e.Cancel)
			{
				//--- Try to commit the edited data back to the schema
				if (e.SubItem == 0) 				//--- Name Editing
				{
					// An empty name is rejected, as is any name that duplicates another row's
					// text, in which case the edit is cancelled.
					if (e.DisplayText == "")
					{
						e.Cancel = true;
					}
					else
					{
						//--- Make sure we aren't replicating a column name
						foreach(ListViewItem item in lvwSchema.Items)
						{
							if ((item != e.Item)&&(item.Text == e.DisplayText))
							{	
								e.Cancel = true;
								break;
							}
						}
						
						//--- Save the changes
						if (!e.Cancel) _schema.Columns[e.Item.Index].Name = e.DisplayText;
					}					
				}
				else if (e.SubItem == 1) 			//--- Data Type Editing
				{
					//--- Save the changes
					_schema.Columns[e.Item.Index].DataType = Type.GetType("System." + e.DisplayText);
					
					//--- Fix the size if neccessary
					if (e.DisplayText == "String") 
						e.Item.SubItems[2].Text = _schema.Columns[e.Item.Index].Length.ToString();
					else
						e.Item.SubItems[2].Text = "";
				}
				else if (e.SubItem == 2)			//--- Data Length Editing
				{
					try
					{
						// A parse failure, such as empty text, a lone "-" or an overflow, cancels
						// the edit. Values below -1 are clamped to -1.
						_schema.Columns[e.Item.Index].Length = int.Parse(e.DisplayText);
						if (_schema.Columns[e.Item.Index].Length < -1)
						{
							_schema.Columns[e.Item.Index].Length = -1;
							e.DisplayText = "-1";
						}
					}
					catch
					{
						e.Cancel = true;
					}			
				}
			}
			
			//--- Fire the change event
			if (!e.Cancel) OnSchemaChanged();
		}

		private void cboType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//--- Always end edit mode first
			lvwSchema.EndEditing(true);
		}

		private void txtName_Enter(object sender, System.EventArgs e)
		{
			//--- Select the name
			txtName.SelectAll();
		}

		private void txtSize_Enter(object sender, System.EventArgs e)
		{
			//--- Select the size
			txtSize.SelectAll();
		}

		private void txtName_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				lvwSchema.EndEditing(true);
			}
			else if (e.KeyChar == (char)27)
			{
				e.Handled = true;
				lvwSchema.EndEditing(false);
			}
			else if (e.KeyChar == 8)
				return;
			else if (!DataHelper.IsSafeName(e.KeyChar.ToString()))
				e.Handled = true;
		}

		private void txtSize_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				lvwSchema.EndEditing(true);
			}
			else if (e.KeyChar == (char)27)
			{
				e.Handled = true;
				lvwSchema.EndEditing(false);
			}
			else if (e.KeyChar == '-')
			{
				// Allows at most one minus sign, and only in the first position, so -1 can be
				// typed.
				if (txtSize.Text.StartsWith("-"))
					e.Handled = true;
				else if (txtSize.SelectionStart > 0)
					e.Handled = true;
			}
			else if ((e.KeyChar < '0')||(e.KeyChar>'9'))
			{
				// Allows Backspace (8); any other non-digit is dropped.
				if (e.KeyChar!=8) e.Handled = true;
			}
		}

		private void lvwSchema_SubItemClicked(object sender, SubItemEventArgs e)
		{
			//--- Edit the item if it arrives here again.  This mimics DotNet controls
			if ((e.Item==_lastItemClicked)&&(e.SubItem==0))
			{
				//--- Start the edit for the name if allowed
				if (_allowNameEdit) lvwSchema.StartEditing(txtName, e.Item, e.SubItem);
			}
			else if ((e.Item==_lastItemClicked)&&(e.SubItem==1))
			{
				//--- Start the edit for the type if allowed
				if (_allowTypeEdit) lvwSchema.StartEditing(cboType, e.Item, e.SubItem);
			}
			else if ((e.Item==_lastItemClicked)&&(e.SubItem==2)&&(e.Item.SubItems[1].Text=="String"))
			{
				//--- Start the edit for the size if allowed
				if (_allowSizeEdit) lvwSchema.StartEditing(txtSize, e.Item, e.SubItem);
			}
			
			//--- Save the last item clicked
			_lastItemClicked = e.Item;
		}
		
		#region EVENT HANDLERS
		
		/// <summary>
		/// Provides notification that a schema column has changed.
		/// </summary>
		/// <remarks>
		/// You must manually marshal across threads since <see cref="OnSchemaChanged"/> is <i>not</i>
		/// thread-safe.  If you interact with UI controls on the invoked thread then you will need to
		/// call <i>Invoke</i>, <i>BeginInvoke</i> or <i>SynchronizationContext.Send</i> first.
		/// </remarks>
		public event EventHandler SchemaChanged;
		
		/// <summary>
		/// Fires the <see cref="SchemaChanged"/> event.
		/// </summary>
		protected virtual void OnSchemaChanged()
		{
			// Raised on the calling thread, with no marshalling to the UI thread.
			if (SchemaChanged!=null) SchemaChanged(this, new EventArgs());
		}
		
		private void SchemaEditor2_Leave(object sender, System.EventArgs e)
		{
			//--- Deselect everything on exit, this mimics other controls
			foreach(ListViewItem item in lvwSchema.Items) item.Selected = false;
			RefreshButtonStates();
		}

		#endregion
		#region USER METHODS
		
		/// <summary>
		/// Highlights a row with a specified color.
		/// </summary>
		/// <param name="column">The name of the column to highlight.</param>
		/// <param name="color">The color with which to highlight the defined column.</param>
		public void HighlightRow(string column, Color color)
		{
			// Scan the columns for the named column
			foreach(ListViewItem item in lvwSchema.Items)
			{
				// Matching is on the displayed name and is case-sensitive. Only the first match is
				// affected.
				if (item.Text == column)
				{
					item.ForeColor = color;
					foreach(ListViewItem.ListViewSubItem subitem in item.SubItems) subitem.ForeColor = color;
					break;
				}
			}
		}

		/// <summary>
		/// Highlights a specific column name with a specified color.
		/// </summary>
		/// <param name="column">The name of the column to highlight.</param>
		/// <param name="color">The color with which to highlight the defined column.</param>
		public void HighlightName(string column, Color color)
		{
			// Scan the columns for the named column
			foreach(ListViewItem item in lvwSchema.Items)
			{
				if (item.Text == column)
				{
					item.ForeColor = color;
					break;
				}
			}
		}
			
		/// <summary>
		/// Highlights a specific column type with a specified color.
		/// </summary>
		/// <param name="column">The name of the column to highlight.</param>
		/// <param name="color">The color with which to highlight the defined column.</param>
		public void HighlightType(string column, Color color)
		{
			// Scan the columns for the named column
			foreach(ListViewItem item in lvwSchema.Items)
			{
				if (item.Text == column)
				{
					item.SubItems[1].ForeColor = color;
					break;
				}
			}
		}

		/// <summary>
		/// Highlights a specific column length with a specified color.
		/// </summary>
		/// <param name="column">The name of the column to highlight.</param>
		/// <param name="color">The color with which to highlight the defined column.</param>
		public void HighlightLength(string column, Color color)
		{
			// Scan the columns for the named column
			foreach(ListViewItem item in lvwSchema.Items)
			{
				if (item.Text == column)
				{
					item.SubItems[2].ForeColor = color;
					break;
				}
			}
		}

		/// <summary>
		/// Removes all current highlighting.
		/// </summary>
		public void ClearHighlights()
		{
			// Reset all colors
			foreach(ListViewItem item in lvwSchema.Items)
			{
				// Resets to the system WindowText colour, not to Color.Black, so the grid follows
				// the theme.
				item.ForeColor = Color.FromKnownColor(KnownColor.WindowText);
				foreach(ListViewItem.ListViewSubItem subitem in item.SubItems)
					subitem.ForeColor = Color.FromKnownColor(KnownColor.WindowText);
			}
		}
		
		/// <summary>
		/// Compares the control's schema to a separate schema and highlights mismatches.
		/// </summary>
		/// <param name="schema">The schema to compare against the control.</param>
		/// <returns>The number of columns missing from the compared schema.</returns>
		public int CompareToSchema(SchemaTable schema)
		{
			// Local stack variable for maintaining a count
			int count = 0;
			
			// Clear any current highlighting
			ClearHighlights();
			
			// Process the columns
			if ((_schema!=null)&&(schema!=null))
			{
				// Compare for column definition differences
				foreach(SchemaColumn column in _schema.Columns)
				{
					// Check for the column in the compared schema
					if (schema.Columns.Contains(column.Name))
					{
						// DataType is compared by full name rather than by reference.
						if (schema.Columns[column.Name].DataType.FullName == column.DataType.FullName)
						{
							if (column.DataType == typeof(string))
							{
								// Only highlights when the compared schema's String is shorter
								// than this one. An equal or longer length counts as a match.
								if (schema.Columns[column.Name].Length < column.Length)
									HighlightLength(column.Name, Color.Red);
							}
						}
						else
						{
							// A type mismatch also marks the length cell, since a length from a
							// different type cannot be compared.
							HighlightType(column.Name, Color.Red);
							HighlightLength(column.Name, Color.Red);
						}
					}
					else
					{
						// Highlight the missing column
						HighlightRow(column.Name, Color.Red);
						
						// Add to the counter
						count = count + 1;
					}
				}
			}
			
			// Return the mismatch counter
			return count;
		}
		
		#endregion

		/// <summary>
		/// Provide the ability to control insert and delete key behavior.
		/// </summary>
		private void lvwSchema_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			//--- Insert
			if ((e.KeyCode == Keys.Insert)&&(this.AllowAdd)&&(btnAdd.Enabled))
				btnAdd_Click(btnAdd, new EventArgs());
				
			//--- Delete
			if ((e.KeyCode == Keys.Delete)&&(this.AllowRemove)&&(btnRemove.Enabled))
				btnRemove_Click(btnRemove, new EventArgs());
		}
	}
}
