/*
 * Shows a function's inputs and outputs in a three-column list of name, type name and value text,
 * and lets the user edit input rows in place. Each row's Tag is "Input" or "Output", and every
 * lookup matches on both name and tag. Clicking an input's type cell opens a type drop-down;
 * clicking its value cell opens a text box, boolean drop-down or date picker chosen by the row's
 * type. Committing an edit recasts the text through CastValue and raises EditMade. Values live
 * only as list text, so GetInputValue and GetOutputValue parse them back on every call, falling
 * back to a per-type default when parsing throws.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Shows the inputs and outputs of a function and lets the inputs be edited.
	/// </summary>
	public class InputOutputPreview : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;
		private EditableListView lvwPreview;
		private System.Windows.Forms.TextBox txtValue;
		private System.Windows.Forms.ComboBox cboBoolean;
        private System.Windows.Forms.DateTimePicker dtpDate;
		private System.Windows.Forms.ComboBox cboType;

		/// <summary>
		/// Name of the input row whose cell is open, so txtValue_KeyPress can look up its type.
		/// When it is "", the type lookup returns "Null" unless some row is named "", and no keys
		/// are filtered.
		/// </summary>
		private string _inputBeingEdited = "";

		public InputOutputPreview()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw 
				| ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
				
			InitializeComponent();

			lvwPreview.Columns.Add("Name", 80, HorizontalAlignment.Left);
			lvwPreview.Columns.Add("Type", 80, HorizontalAlignment.Left);
			lvwPreview.Columns.Add("Value", 250, HorizontalAlignment.Left);
			cboBoolean.Items.AddRange(new object[] {"True", "False"});
			// These strings must match the case labels in CastValue and the Type.Name values
			// written by PopulateFromFunction, e.g. Int32, Boolean, DateTime and Byte[].
			cboType.Items.AddRange(new object[] {"Null", "String", "Int16", "Int32", "Int64", 
													"Decimal", "Single", "Double", "Boolean", "DateTime", "Byte[]"});

			lvwPreview.SubItemClicked += new SubItemEventHandler(lvwPreview_SubItemClicked);
			lvwPreview.SubItemEndEditing += new SubItemEndEditingEventHandler(lvwPreview_SubItemEndEditing);

			dtpDate.ValueChanged += new EventHandler(dtpDate_ValueChanged);
			cboBoolean.SelectedIndexChanged += new EventHandler(cboBoolean_SelectedIndexChanged);
			cboType.SelectedIndexChanged += new EventHandler(cboType_SelectedIndexChanged);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		private void InitializeComponent()
		{
			this.lvwPreview = new Vallerio.DataSlave.UI.Controls.EditableListView();
			this.txtValue = new System.Windows.Forms.TextBox();
			this.cboType = new System.Windows.Forms.ComboBox();
			this.cboBoolean = new System.Windows.Forms.ComboBox();
			this.dtpDate = new System.Windows.Forms.DateTimePicker();
			this.SuspendLayout();
			// 
			// lvwPreview
			// 
			this.lvwPreview.AllowColumnReorder = true;
			this.lvwPreview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwPreview.DoubleClickActivation = false;
			this.lvwPreview.FullRowSelect = true;
			this.lvwPreview.Location = new System.Drawing.Point(0, 0);
			this.lvwPreview.Name = "lvwPreview";
			this.lvwPreview.Size = new System.Drawing.Size(424, 232);
			this.lvwPreview.TabIndex = 0;
			this.lvwPreview.View = System.Windows.Forms.View.Details;
			// 
			// txtValue
			// 
			this.txtValue.AcceptsReturn = true;
			this.txtValue.Location = new System.Drawing.Point(56, 32);
			this.txtValue.Name = "txtValue";
			this.txtValue.Size = new System.Drawing.Size(120, 20);
			this.txtValue.TabIndex = 1;
			this.txtValue.Text = "";
			this.txtValue.Visible = false;
			this.txtValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtValue_KeyPress);
			this.txtValue.Enter += new System.EventHandler(this.txtValue_Enter);
			// 
			// cboType
			// 
			this.cboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboType.Location = new System.Drawing.Point(56, 56);
			this.cboType.Name = "cboType";
			this.cboType.Size = new System.Drawing.Size(121, 21);
			this.cboType.TabIndex = 2;
			this.cboType.Visible = false;
			// 
			// cboBoolean
			// 
			this.cboBoolean.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboBoolean.Location = new System.Drawing.Point(56, 80);
			this.cboBoolean.Name = "cboBoolean";
			this.cboBoolean.Size = new System.Drawing.Size(121, 21);
			this.cboBoolean.TabIndex = 3;
			this.cboBoolean.Visible = false;
			// 
			// dtpDate
			// 
			this.dtpDate.CustomFormat = "dd/MM/yyyy HH:mm:ss";
			this.dtpDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpDate.Location = new System.Drawing.Point(56, 112);
			this.dtpDate.Name = "dtpDate";
			this.dtpDate.Size = new System.Drawing.Size(120, 20);
			this.dtpDate.TabIndex = 4;
			this.dtpDate.Visible = false;
			// 
			// InputOutputPreview
			// 
			this.Controls.Add(this.dtpDate);
			this.Controls.Add(this.cboBoolean);
			this.Controls.Add(this.cboType);
			this.Controls.Add(this.txtValue);
			this.Controls.Add(this.lvwPreview);
			this.Name = "InputOutputPreview";
			this.Size = new System.Drawing.Size(424, 232);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Clears the list first, so a second call replaces the rows, and a null function leaves
		/// the list empty. Inputs are added before outputs. A null or DBNull value gets type "Null"
		/// and empty value text.
		/// </summary>
		public void PopulateFromFunction(ColumnFunction function)
		{
			lvwPreview.Items.Clear();
			if (function != null)
			{
				// Add inputs
				foreach (FunctionInput input in function.Inputs)
				{
					ListViewItem newItem = lvwPreview.Items.Add(input.Name);
					if (input.Value == null || input.Value == DBNull.Value)
					{
						newItem.SubItems.Add("Null");
						newItem.SubItems.Add("");
					}
					else
					{
						newItem.SubItems.Add(input.Value.GetType().Name);
						newItem.SubItems.Add(input.Value.ToString());
					}
					// The tag lets an input and an output share a name without either lookup
					// finding the other.
					newItem.Tag = "Input";
				}

				// Add outputs
				foreach (FunctionOutput output in function.Outputs)
				{
					ListViewItem newItem = lvwPreview.Items.Add(output.Name);
					if (output.Value == null || output.Value == DBNull.Value)
					{
						newItem.SubItems.Add("Null");
						newItem.SubItems.Add("");
					}
					else
					{
						newItem.SubItems.Add(output.Value.GetType().Name);
						newItem.SubItems.Add(output.Value.ToString());
					}
					newItem.Tag = "Output";
				}
			}
		}

		/// <summary>
		/// Returns the first matching input row's value. For example, a row with type "Int32" and
		/// text "42" gives a boxed int 42. With no matching row, type stays "Null" and the result
		/// is DBNull.Value.
		/// </summary>
		public object GetInputValue(string name)
		{
			string valueText = "";
			string type = "Null";
			foreach (ListViewItem item in lvwPreview.Items)
			{
				if (item.Text == name && item.Tag.ToString() == "Input")
				{
					type = item.SubItems[1].Text;
					valueText = item.SubItems[2].Text;
					break;
				}
			}

			return CastValue(valueText, type);
		}

		public object GetOutputValue(string name)
		{
			string valueText = "";
			string type = "Null";
			foreach (ListViewItem item in lvwPreview.Items)
			{
				if (item.Text == name && item.Tag.ToString() == "Output")
				{
					type = item.SubItems[1].Text;
					valueText = item.SubItems[2].Text;
					break;
				}
			}

			return CastValue(valueText, type);
		}

		/// <summary>
		/// Caste the string value of the function into its actual type
		/// </summary>
		/// <param name="value"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		private object CastValue(string value, string type)
		{
			object result = null;

			try
			{
				// A type name with no case here, such as one taken from GetType().Name of another
				// value type, leaves the result null.
				switch (type)
				{
					case "Null":
						result = DBNull.Value;
						break;
					case "String":
						// These markers let a String input hold null or DBNull. Empty text stays
						// an empty string.
						if (value == "<empty>")
							result = null;
						else if (value == "<null>")
							result = DBNull.Value;
						else
							result = value;
						break;
					case "Int16":
						result = short.Parse(value);
						break;
					case "Int32":					
						result = int.Parse(value);
						break;
					case "Int64":						
						result = long.Parse(value);
						break;
					case "Decimal":						
						result = decimal.Parse(value);
						break;
					case "Single":						
						result = Single.Parse(value);
						break;
					case "Double":						
						result = Double.Parse(value);
						break;
					case "Boolean":						
						result = Boolean.Parse(value);
						break;
					case "DateTime":						
						result = DateTime.Parse(value);
						break;
					case "Byte[]":						
						result = byte.Parse(value);
						break;
				}
			}
			catch
			{
				// At least we need something to return
				switch (type)
				{
					// Reached when any parse throws, e.g. "abc" for Int32 or "40000" for Int16
					// (overflow). Each type then gets a default: "" for String, zero for the
					// numbers, false, the current time, or an empty byte array.
					case "String":
						result = "";
						break;
					case "Int16":
						result = short.Parse("0");
						break;
					case "Int32":					
						result = int.Parse("0");
						break;
					case "Int64":						
						result = long.Parse("0");
						break;
					case "Decimal":						
						result = decimal.Parse("0");
						break;
					case "Single":						
						result = Single.Parse("0");
						break;
					case "Double":						
						result = Double.Parse("0");
						break;
					case "Boolean":						
						result = false;
						break;
					case "DateTime":						
						result = DateTime.Now;
						break;
					case "Byte[]":						
						result = new byte[0];
						break;
				}
			}
			return result;
		}


		/// <summary>
		/// Returns "Null" when no input row has this name.
		/// </summary>
		public string GetInputType(string name)
		{
			string type = "Null";
			foreach (ListViewItem item in lvwPreview.Items)
			{
				if (item.Text == name && item.Tag.ToString() == "Input")
				{
					type = item.SubItems[1].Text;
					break;
				}
			}

			return type;
		}

		/// <summary>
		/// Rewrites only the value text, not the type column. The value must be non-null because
		/// ToString is called on it.
		/// </summary>
		public void UpdateInputValue(string name, object value)
		{
			foreach (ListViewItem item in lvwPreview.Items)
			{
				if (item.Text == name && item.Tag.ToString() == "Input")
				{
					item.SubItems[2].Text = value.ToString();
					break;
				}
			}
		}

		/// <summary>
		/// Unlike UpdateInputValue, this also rewrites the type column from the value's runtime
		/// type, so an output's type follows what the function produced.
		/// </summary>
		public void UpdateOutputValue(string name, object value)
		{
			foreach (ListViewItem item in lvwPreview.Items)
			{
				if (item.Text == name && item.Tag.ToString() == "Output")
				{
					if (value == null || value == DBNull.Value)
					{
						item.SubItems[1].Text = "Null";
						item.SubItems[2].Text = "";
					}
					else
					{
						item.SubItems[1].Text = value.GetType().Name;
						item.SubItems[2].Text = value.ToString();
					}
					break;
				}
			}
		}

		/// <summary>
		/// Handles clicking an item in the list
		/// </summary>
		private void lvwPreview_SubItemClicked(object sender, SubItemEventArgs e)
		{
			// Only input rows are editable. Clicks on output rows or on the name column do
			// nothing.
			if (e.Item.Tag.ToString() == "Input")
			{
				_inputBeingEdited = e.Item.Text;

				if (e.SubItem == 1)
				{
					lvwPreview.StartEditing(cboType, e.Item, e.SubItem);

				}
				else if (e.SubItem ==2 && e.Item.SubItems[1].Text != "Null" 
					&& e.Item.SubItems[1].Text != "Byte[]")
				{
						Control control = null;
						switch (e.Item.SubItems[1].Text)
						{
							case "Boolean":
								control = cboBoolean;
								break;
							case "DateTime":
								control = dtpDate;
								break;
							default:
								control = txtValue;
								break;
						}

						lvwPreview.StartEditing(control, e.Item, e.SubItem);
				}
			}
		}

		/// <summary>
		/// The edit is cleared even when cancelled. e.Cancel is set when the edit ends with false,
		/// as with Esc in txtValue.
		/// </summary>
		private void lvwPreview_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
		{
			_inputBeingEdited = "";
			if (!e.Cancel)
			{
				if (e.SubItem == 1)
				{
					// Changing input type
					UpdateInputValue(e.Item.Text,
						CastValue(e.Item.SubItems[2].Text, e.DisplayText));
				}
				else
				{
					// Changing input value
					object newCastedValue = CastValue(e.DisplayText, e.Item.SubItems[1].Text);
					// A null cast, from the String "<empty>" marker, keeps the typed text.
					string newStringValue = newCastedValue == null ? e.DisplayText : newCastedValue.ToString();

					// If the CastValue returns a different string then update the control text (e.g. empty string typed)
					if (newStringValue != e.DisplayText)
						e.DisplayText = this.GetInputValue(e.Item.Text).ToString();
				}

				OnEditMade();
			}
		}

		private void dtpDate_ValueChanged(object sender, EventArgs e)
		{
			// Any change in a picker commits the edit at once, without waiting for Enter or a
			// focus change.
			lvwPreview.EndEditing(true);
		}

		private void cboBoolean_SelectedIndexChanged(object sender, EventArgs e)
		{
			lvwPreview.EndEditing(true);
		}

		private void cboType_SelectedIndexChanged(object sender, EventArgs e)
		{
			lvwPreview.EndEditing(true);
		}

		private void txtValue_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter commits and Esc cancels. Both are marked handled, and the type filter below
			// still runs afterwards.
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				lvwPreview.EndEditing(true);
			}
			else if (e.KeyChar == (char)27) //Esc
			{
				e.Handled = true;
				lvwPreview.EndEditing(false);
			}

			// Check if only valid number is typed for numeric types
			switch (GetInputType(_inputBeingEdited))
			{
				case "Int16":
				case "Int32":
				case "Int64":
					// Integer types accept only the digits 0–9 (codes 48–57) and backspace (8), so
					// a '-' is always rejected.
					if ((e.KeyChar < (char)48 || e.KeyChar > (char)57)
						&& e.KeyChar != (char)8)
						e.Handled = true;
					break;
				case "Single":
				case "Double":
				case "Decimal":
					// Allows at most one '-', and only at the start. Allows at most one decimal
					// separator of the current culture, never before the '-'.
					if (e.KeyChar == '-')
					{
						if (txtValue.Text.IndexOf('-') > -1)
							e.Handled = true;
						else if (txtValue.SelectionStart != 0)
							e.Handled = true;
					}
					else if (e.KeyChar.ToString() == NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
					{
						// For example, with text "-5" and the caret at 0, the separator is
						// rejected because it would land before the '-'.
						if (txtValue.Text.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator) > -1)
							e.Handled = true;
						else if (txtValue.Text.IndexOf('-') > -1 && txtValue.SelectionStart <= txtValue.Text.IndexOf('-'))
							e.Handled = true;
					}
					else if ((e.KeyChar < (char)48 || e.KeyChar > (char)57)
						&& e.KeyChar != (char)8)
						e.Handled = true;
					break;
			}
		}

		private void txtValue_Enter(object sender, EventArgs e)
		{
			// Selecting the old text means the first key typed replaces it.
			txtValue.SelectAll();
		}

		/// <summary>
		/// Raised only after an edit that was committed, never after a cancelled one.
		/// </summary>
		public event EventHandler EditMade;

		protected virtual void OnEditMade()
		{
			if (EditMade != null)
				EditMade(this, new EventArgs());
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);

			// Guards against resizes that arrive before the constructor adds the columns.
			if (lvwPreview.Columns.Count >= 3)
			{
				// Makes the value column fill the remaining width. For example, a width of 424
				// minus 80, 80 and 20 gives 244.
				int lastColumnWidth = lvwPreview.Width - lvwPreview.Columns[0].Width 
					- lvwPreview.Columns[1].Width - 20;

				// A result of 16 or less keeps the previous width, so a very narrow control never
				// shrinks the value column to nothing or a negative width.
				if (lastColumnWidth > 16)
					lvwPreview.Columns[2].Width = lastColumnWidth;

			}
		}
	}
}
