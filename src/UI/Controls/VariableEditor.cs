/*
 * Shows a Variables collection as rows of an editable list (name, description, data type, value)
 * and lets the user add, remove and edit variables in place. Row i of the list stands for
 * _variables[i], so adding appends to both and removing deletes the same index from both. A cell
 * edit opens one of four hidden editor controls over the cell, and the end-editing handler checks
 * the text and writes it back to the Variable. The Allow flags gate editing and the toolbar
 * buttons, and each add, remove or accepted edit raises VariablesChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Vallerio.DataSlave;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.UI.Controls
{
	public class VariableEditor : System.Windows.Forms.UserControl
	{
		private bool _allowNameEdit = true;
		private bool _allowDescriptionEdit = true;
		private bool _allowTypeEdit = true;
		private bool _allowValueEdit = true;
		private bool _allowAdd = true;
		private bool _allowRemove = true;
		/// <summary>
		/// May be null; then no rows are shown and Add stays disabled.
		/// </summary>
		private Variables _variables;
		#region Controls
		private Vallerio.DataSlave.UI.Controls.EditableListView elvVariables;
		private System.Windows.Forms.ToolStripButton btnAdd;
		private System.Windows.Forms.ToolStripButton btnRemove;
		private System.Windows.Forms.ToolStrip tbrCommands;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.ComboBox cboType;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.TextBox txtValue;
		private System.ComponentModel.IContainer components;
		#endregion Controls

		public VariableEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Runs after InitializeComponent because these helpers use tbrCommands and
			// elvVariables created there, and RefreshButtonStates needs the buttons built by
			// CreateToolbar.
			CreateToolbar();
			CreateGrid();
			RefreshButtonStates();
			
			// A chosen name that does not parse as a ValueTypes member makes the end-editing
			// handler cancel the edit.
			this.cboType.Items.AddRange(
				new object[]{
						"String",
						"Int16",
						"Int32",
						"Int64",
						"Decimal",
						"Single",
						"Double",
						"Boolean",
						"DateTime"});

		}

		#region Public Events
		/// <summary>
		/// Raised after an add, a remove, or an edit that was not cancelled.
		/// </summary>
		public event EventHandler VariablesChanged;
		#endregion

		#region Event Methods
		protected virtual void OnVariablesChanged()
		{
			if (VariablesChanged != null)
				VariablesChanged(this, new EventArgs());
		}
	
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets if editing variable name is allowed.
		/// </summary>
		public bool AllowNameEdit
		{
			set
			{
				// The edit flags are read only when a cell is clicked, so changing one does not
				// close an editor that is already open.
				_allowNameEdit = value;
				RefreshButtonStates();
			}
			get
			{
				return _allowNameEdit;
			}
		}
	
		/// <summary>
		/// Gets or sets if editing variable description is allowed.
		/// </summary>
		public bool AllowDescriptionEdit
		{
			set
			{
				_allowDescriptionEdit = value;
				RefreshButtonStates();
			}
			get
			{
				return _allowDescriptionEdit;
			}
		}

		/// <summary>
		/// Gets or sets if editing variable type is allowed.
		/// </summary>
		public bool AllowTypeEdit
		{
			set
			{
				_allowTypeEdit = value;
				RefreshButtonStates();
			}
			get
			{
				return _allowTypeEdit;
			}
		}

		/// <summary>
		/// Gets or sets if editing variable value is allowed.
		/// </summary>
		public bool AllowValueEdit
		{
			set
			{
				_allowValueEdit = value;
				RefreshButtonStates();
			}
			get
			{
				return _allowValueEdit;
			}
		}

		/// <summary>
		/// Gets or sets if variable add function is allowed.
		/// </summary>
		public bool AllowAdd
		{
			set
			{
				_allowAdd = value;
				RefreshButtonStates();
			}
			get
			{
				return _allowAdd;
			}
		}
	
		/// <summary>
		/// Gets or sets if variable remove function is allowed.
		/// </summary>
		public bool AllowRemove
		{
			set
			{
				_allowRemove = value;
				RefreshButtonStates();
			}
			get
			{
				return _allowRemove;
			}
		}
	
		/// <summary>
		/// Gets or sets the collection of variables to be edited.
		/// </summary>
		public Variables Variables
		{
			set
			{
				// Rebuilds every row from the new collection, then refreshes buttons so Add is
				// enabled only for a non-null collection.
				_variables = value;
				DisplayVariables();
				RefreshButtonStates();
			}
			get
			{
				return _variables;
			}
		}
	
		#endregion

		#region Construction Helper Methods

		#region CreateToolbar
		/// <summary>
		/// Creates UI structure for a toolbar for this user control
		/// </summary>
		private void CreateToolbar()
		{
			// get icons
			tbrCommands.ImageList = Runtime.IconCache.ImageList16x16;

			this.btnAdd = new System.Windows.Forms.ToolStripButton();
			// The index refers to the shared 16x16 image list assigned to the toolbar above.
			this.btnAdd.ImageIndex = (int)Runtime.IconCache.Icons16x16.ListAdd; 
			this.btnAdd.ToolTipText = "Add a new variable";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);

			this.btnRemove = new System.Windows.Forms.ToolStripButton();
			this.btnRemove.ImageIndex = (int)Runtime.IconCache.Icons16x16.ListRemove;
			this.btnRemove.ToolTipText = "Remove selected variables";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);

			this.tbrCommands.Items.AddRange(new ToolStripItem[] { btnAdd,btnRemove});

		}
		#endregion

		#region CreateGrid
		/// <summary>
		/// Creates UI structure for a grid for this user control
		/// </summary>
		private void CreateGrid()
		{
			// set columns
			this.elvVariables.SmallImageList = Runtime.IconCache.ImageList16x16;
			ColumnHeader chName = new ColumnHeader();
			chName.Text = "Name";
			chName.Width = 200;
			ColumnHeader chDescription = new ColumnHeader();
			chDescription.Text = "Description";
			chDescription.Width = 300;
			ColumnHeader chType = new ColumnHeader();
			chType.Text = "Data Type";
			chType.Width = 100;
			ColumnHeader chValue = new ColumnHeader();
			chValue.Text = "Value";
			chValue.Width = 200;
			// The column order fixes the SubItem numbers used by the click and end-editing
			// handlers: 0 name, 1 description, 2 type, 3 value.
			this.elvVariables.Columns.AddRange(new ColumnHeader[]{chName,chDescription,chType,chValue});
		}
		#endregion
		#endregion

		#region Utility Methods
		private void DisplayVariables()
		{
			this.elvVariables.Items.Clear();

			// The type column shows the runtime type name of the value's object, not the
			// ValueTypes name.
			if (_variables != null)
				foreach(Variable variable in _variables)
					this.elvVariables.Items.Add(AddVariable(variable.Name,variable.Description,variable.Value.ToObject().GetType(),variable.Value.ToString()));

		}

		/// <summary>
		/// The row hit by the previous click; a click starts editing only when it lands on this
		/// same row, so the first click selects and the second edits.
		/// </summary>
		private ListViewItem _lastItemClicked;
		
		private void RefreshButtonStates()
		{
			// Cleared when nothing is selected so the next click on a row counts as a first click.
			if (elvVariables.SelectedItems.Count == 0)
				this._lastItemClicked = null;

			// With both Add and Remove disallowed the toolbar is hidden and button states are left
			// as they were.
			this.tbrCommands.Visible = (this._allowAdd || this.AllowRemove);

			if (this.tbrCommands.Visible == false)
				return;

			this.btnAdd.Enabled = this._allowAdd && this._variables != null;

			if (elvVariables.SelectedItems.Count == 0)
				this.btnRemove.Enabled = false;
			else
				this.btnRemove.Enabled = this._allowRemove;
		}

		/// <summary>
		/// Builds a row but does not add it to the list; callers do that. UseItemStyleForSubItems
		/// is false so each cell can carry its own style.
		/// </summary>
		private ListViewItem AddVariable(string name, string description, Type type, string value)
		{
			ListViewItem lviOutput = new ListViewItem();
			lviOutput.UseItemStyleForSubItems = false;
			lviOutput.ImageIndex = (int)Runtime.IconCache.Icons16x16.PageWhiteText;
			lviOutput.Text = name;
			lviOutput.SubItems.Add(description);
			lviOutput.SubItems.Add(type.Name);
			lviOutput.SubItems.Add(value);
			return lviOutput;
		}
		#endregion

		#region Control Events
		private void elvVariables_SelectedIndexChanged(object sender, EventArgs e)
		{
			// enable/disable remove button
			RefreshButtonStates();
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			//Make sure we aren't editing anything right now
			this.elvVariables.EndEditing(true);

			// Finds the first free numbered name; with NewVariable1 and NewVariable2 taken, count
			// ends at 3 and the name is NewVariable3.
			int count = 1;
			while (this._variables.Exists("NewVariable" + count))
				count++;
			Variable variable = new Variable();
			variable.Name = "NewVariable" + count;
			// Appended to the collection and the list together so their indices stay matched.
			_variables.Add(variable);
			this.elvVariables.Items.Add(AddVariable(variable.Name,variable.Description,variable.Value.ToObject().GetType(),variable.Value.ToString()));
			this.RefreshButtonStates();
			this.OnVariablesChanged();
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			//Make sure we aren't editing anything right now
			this.elvVariables.EndEditing(true);

			// Walks selected indices from the highest down so removing a row does not shift the
			// rows still to be removed; the collection entry and the row are removed at the same
			// index, and any exception in one step is ignored and the loop goes on.
			for (int i=this.elvVariables.SelectedIndices.Count-1;i>=0;i--)
			{
				try
				{
					this._variables.RemoveAt(this.elvVariables.SelectedIndices[i]);
					this.elvVariables.Items.RemoveAt(this.elvVariables.SelectedIndices[i]);
				}
				catch(Exception)
				{
				}

			}
			
			this.RefreshButtonStates();
			this.OnVariablesChanged();
		}

		/// <summary>
		/// Selecting all text lets typing replace the old cell text.
		/// </summary>
		private void TextBox_Enter(object sender, EventArgs e)
		{
			(sender as TextBox).SelectAll();
		}

		private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter commits the edit and Escape (27) cancels it; Handled stops the key from
			// reaching the text box.
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				this.elvVariables.EndEditing(true);
			}
			else if (e.KeyChar == (char)27)
			{
				e.Handled = true;
				this.elvVariables.EndEditing(false);
			}
		}

		private void elvVariables_SubItemBeginEditing(object sender, SubItemEventArgs e)
		{
		}

		/// <summary>
		/// Setting e.Cancel rejects the edit; the Variable is written only when the checks for that
		/// column pass.
		/// </summary>
		private void elvVariables_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
		{
			if (e.Cancel == false)
			{
				//Check for invalid things
				if (e.SubItem == 0)
				{
					//Name should not be empty
					if (e.DisplayText == "")
					{
						e.Cancel = true;
					}
					else
					{
						//Name should not already exist
						foreach(ListViewItem lviOutput in elvVariables.Items)
							if (lviOutput != e.Item && lviOutput.Text == e.DisplayText)
							{
								e.Cancel = true;
								break;
							}

						//Still allow the modification
						if (e.Cancel == false)
							this._variables[e.Item.Index].Name = e.DisplayText;
					}
					
				}
				else if (e.SubItem == 1)
				{
					this._variables[e.Item.Index].Description = e.DisplayText;
				}
				else if (e.SubItem == 2)
				{
					try
					{
						// A text that does not parse as a ValueTypes member cancels the edit and
						// returns before the event.
						this._variables[e.Item.Index].Value.Type = (ValueTypes)Enum.Parse(typeof(ValueTypes),e.DisplayText);
					}
					catch
					{
						e.Cancel = true;
						return;
					}
				}
				else if (e.SubItem == 3)
				{
					try
					{
						// Update parses the text, then the cell is given the value's own string
						// form; if Update throws, the edit is cancelled.
						this._variables[e.Item.Index].Value.Update(e.DisplayText);
						e.DisplayText = this._variables[e.Item.Index].Value.ToString();
					}
					catch
					{
						e.Cancel = true;
						return;
					}
				}
	
			}//end cancel==false check

			// Only accepted edits, including those of name and description, raise the change
			// event.
			if (!e.Cancel)
				this.OnVariablesChanged();

		}

		private void elvVariables_SubItemClicked(object sender, SubItemEventArgs e)
		{
			// Chooses the editor by column, and only when that column's Allow flag is set.
			if (e.Item == this._lastItemClicked)
			{
				if ((e.SubItem == 0) && (this._allowNameEdit))
					this.elvVariables.StartEditing(this.txtName,e.Item,e.SubItem);
				else if ((e.SubItem == 1) && (this._allowDescriptionEdit))
					this.elvVariables.StartEditing(this.txtDescription,e.Item,e.SubItem);
				else if ((e.SubItem == 2) && (this._allowTypeEdit))
					this.elvVariables.StartEditing(this.cboType,e.Item,e.SubItem);
				else if ((e.SubItem == 3) && (this._allowValueEdit))
					this.elvVariables.StartEditing(this.txtValue,e.Item,e.SubItem);
			}
			_lastItemClicked = e.Item;	//Every item gets clicked twice
		}

		private void elvVariables_KeyDown(object sender, KeyEventArgs e)
		{
			// Insert and Delete reuse the button handlers, and only while the matching button is
			// enabled.
			if (e.KeyCode == Keys.Insert && this.AllowAdd && this.btnAdd.Enabled)
			{
				this.btnAdd_Click(this.btnAdd,new EventArgs());
			}
			else if (e.KeyCode == Keys.Delete && this.AllowRemove && this.btnRemove.Enabled)
			{
				this.btnRemove_Click(this.btnRemove,new EventArgs());
			}
		}

		private void elvVariables_Leave(object sender, System.EventArgs e)
		{
			//Deselect all items when losing focus
			foreach(ListViewItem lviOutput in this.elvVariables.Items)
				lviOutput.Selected = false;

			// With no row selected, this also clears _lastItemClicked and disables Remove.
			this.RefreshButtonStates();
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tbrCommands = new System.Windows.Forms.ToolStrip();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.cboType = new System.Windows.Forms.ComboBox();
			this.txtName = new System.Windows.Forms.TextBox();
			this.txtValue = new System.Windows.Forms.TextBox();
			this.elvVariables = new Vallerio.DataSlave.UI.Controls.EditableListView();
			this.SuspendLayout();
			this.tbrCommands.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tbrCommands.Location = new System.Drawing.Point(0, 0);
			this.tbrCommands.Name = "tbrCommands";
			this.tbrCommands.Size = new System.Drawing.Size(458, 25);
			this.tbrCommands.TabIndex = 8;
			// 
			// txtDescription
			// 
			this.txtDescription.AcceptsReturn = true;
			this.txtDescription.Location = new System.Drawing.Point(36, 100);
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.Size = new System.Drawing.Size(120, 20);
			this.txtDescription.TabIndex = 11;
			this.txtDescription.Visible = false;
			this.txtDescription.Enter += new System.EventHandler(this.TextBox_Enter);
			// 
			// cboType
			// 
			this.cboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboType.Location = new System.Drawing.Point(36, 76);
			this.cboType.Name = "cboType";
			this.cboType.Size = new System.Drawing.Size(121, 21);
			this.cboType.TabIndex = 10;
			this.cboType.Visible = false;
			// 
			// txtName
			// 
			this.txtName.AcceptsReturn = true;
			this.txtName.Location = new System.Drawing.Point(36, 52);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(120, 20);
			this.txtName.TabIndex = 9;
			this.txtName.Visible = false;
			this.txtName.Enter += new System.EventHandler(this.TextBox_Enter);
			// 
			// txtValue
			// 
			this.txtValue.AcceptsReturn = true;
			this.txtValue.Location = new System.Drawing.Point(37, 126);
			this.txtValue.Name = "txtValue";
			this.txtValue.Size = new System.Drawing.Size(120, 20);
			this.txtValue.TabIndex = 12;
			this.txtValue.Visible = false;
			this.txtValue.Enter += new System.EventHandler(this.TextBox_Enter);
			// 
			// elvVariables
			// 
			this.elvVariables.Dock = System.Windows.Forms.DockStyle.Fill;
			this.elvVariables.DoubleClickActivation = false;
			this.elvVariables.FullRowSelect = true;
			this.elvVariables.Location = new System.Drawing.Point(0, 25);
			this.elvVariables.Name = "elvVariables";
			this.elvVariables.Size = new System.Drawing.Size(458, 250);
			this.elvVariables.TabIndex = 0;
			this.elvVariables.UseCompatibleStateImageBehavior = false;
			this.elvVariables.View = System.Windows.Forms.View.Details;
			this.elvVariables.SubItemClicked += new Vallerio.DataSlave.UI.Controls.SubItemEventHandler(this.elvVariables_SubItemClicked);
			this.elvVariables.SelectedIndexChanged += new System.EventHandler(this.elvVariables_SelectedIndexChanged);
			this.elvVariables.Leave += new System.EventHandler(this.elvVariables_Leave);
			this.elvVariables.SubItemBeginEditing += new Vallerio.DataSlave.UI.Controls.SubItemEventHandler(this.elvVariables_SubItemBeginEditing);
			this.elvVariables.KeyDown += new System.Windows.Forms.KeyEventHandler(this.elvVariables_KeyDown);
			this.elvVariables.SubItemEndEditing += new Vallerio.DataSlave.UI.Controls.SubItemEndEditingEventHandler(this.elvVariables_SubItemEndEditing);
			// 
			// VariableEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.txtValue);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.cboType);
			this.Controls.Add(this.elvVariables);
			this.Controls.Add(this.tbrCommands);
			this.Name = "VariableEditor";
			this.Size = new System.Drawing.Size(458, 275);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The components container is disposed only on explicit disposal, not from a
			// finalizer.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
