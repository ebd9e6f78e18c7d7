/*
 * A two-page wizard dialog that fills in a DataFlexWriteProperties object describing where rows
 * from a source DataTable are written. Page 1 takes the path of a DataFlex file list. Page 2 lists
 * the tables read from that file list, shows the source schema read-only, and reports how the
 * source's columns and key columns line up with the chosen destination table. Control handlers
 * copy each edit into Properties and call PageChanged unless _holdUpdates is set. _page1Changed
 * records whether page 1 may have changed, so the table list is re-read only when it could be
 * stale.
 */
namespace Vallerio.DataSlave.TableFunctions.VisualDataFlex {
	using System;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;
	using Vallerio.DataSlave.UI.Dialogs;
	using Vallerio.DataSlave.UI.Controls;
	using Vallerio.DataSlave.UI.Wizard;


	public class DataFlexWritePropertiesWizard : Vallerio.DataSlave.UI.Wizard.WizardDialog {

		/// <summary>
		/// Source rows whose schema is shown on page 2 and passed to Helper.CreateTable; when null
		/// the schema editor is cleared instead.
		/// </summary>
		private DataTable _source;
		/// <summary>
		/// While true, the change handlers neither write into Properties nor call PageChanged;
		/// DisplayPage sets it around programmatic loads.
		/// </summary>
		private bool _holdUpdates = false;
		private System.Windows.Forms.Panel pnlPage1;
		private System.Windows.Forms.Panel pnlPage2;
		private System.Windows.Forms.CheckBox chkRemoveExistingRows;
		private System.Windows.Forms.Label lblSourceSchema;
		private Vallerio.DataSlave.UI.Controls.SchemaEditor2 sedSchema;
		private System.Windows.Forms.Label lblWarning;
		private System.Windows.Forms.ComboBox cboTable;
		private System.Windows.Forms.Label lblTable;
		private System.Windows.Forms.Label lblMatches;
		private System.Windows.Forms.CheckBox chkRollbackOnError;
		private System.Windows.Forms.TextBox txtFileList;
		private System.Windows.Forms.Label lblFileList;
		private System.Windows.Forms.Button butBrowseFileList;
		private System.Windows.Forms.OpenFileDialog ofdBrowse;
		private System.Windows.Forms.Button butCreateTable;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Starts true so the first visit to page 2 loads the table list; PageChanged sets it on
		/// page 1 and DisplayPage clears it after page 2 is shown.
		/// </summary>
		private bool _page1Changed = true;

		public DataFlexWritePropertiesWizard(DataTable source) {
			_source = source;
			// Required designer support
			InitializeComponent();

			// Properties starts as a new DataFlexWriteProperties; TotalPages of 2 matches the two
			// cases handled in DisplayPage, ValidatePage and ShowHelp.
			this.Properties = new DataFlexWriteProperties();
			TotalPages = 2;
           		
			// help setup
			if(Vallerio.DataSlave.UI.Preferences.HelpEnabled) {
				this.helpWizard.HelpNamespace = Runtime.ApplicationFolder + "\\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this, "Reference.htm");
				helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
			}
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent() { 
			Vallerio.DataSlave.Schema.SchemaTable schemaTable1 = new Vallerio.DataSlave.Schema.SchemaTable();
			this.pnlPage1 = new System.Windows.Forms.Panel();
			this.txtFileList = new System.Windows.Forms.TextBox();
			this.lblFileList = new System.Windows.Forms.Label();
			this.butBrowseFileList = new System.Windows.Forms.Button();
			this.pnlPage2 = new System.Windows.Forms.Panel();
			this.butCreateTable = new System.Windows.Forms.Button();
			this.chkRollbackOnError = new System.Windows.Forms.CheckBox();
			this.chkRemoveExistingRows = new System.Windows.Forms.CheckBox();
			this.lblSourceSchema = new System.Windows.Forms.Label();
			this.sedSchema = new Vallerio.DataSlave.UI.Controls.SchemaEditor2();
			this.lblWarning = new System.Windows.Forms.Label();
			this.cboTable = new System.Windows.Forms.ComboBox();
			this.lblTable = new System.Windows.Forms.Label();
			this.lblMatches = new System.Windows.Forms.Label();
			this.ofdBrowse = new System.Windows.Forms.OpenFileDialog();
			this.pnlPage1.SuspendLayout();
			this.pnlPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlHeader
			// 
			this.pnlHeader.Size = new System.Drawing.Size(532, 68);
			// 
			// pnlFooter
			// 
			this.pnlFooter.Location = new System.Drawing.Point(0, 338);
			this.pnlFooter.Size = new System.Drawing.Size(518, 48);
			// 
			// pnlPage1
			// 
			this.pnlPage1.Controls.Add(this.txtFileList);
			this.pnlPage1.Controls.Add(this.lblFileList);
			this.pnlPage1.Controls.Add(this.butBrowseFileList);
			this.pnlPage1.Location = new System.Drawing.Point(0, 72);
			this.pnlPage1.Name = "pnlPage1";
			this.pnlPage1.Size = new System.Drawing.Size(520, 264);
			this.pnlPage1.TabIndex = 19;
			// 
			// txtFileList
			// 
			this.txtFileList.Location = new System.Drawing.Point(8, 24);
			this.txtFileList.Name = "txtFileList";
			this.txtFileList.Size = new System.Drawing.Size(480, 21);
			this.txtFileList.TabIndex = 17;
			this.txtFileList.Enter += new System.EventHandler(this.Textbox_Enter);
			this.txtFileList.TextChanged += new System.EventHandler(this.txtFileList_TextChanged);
			// 
			// lblFileList
			// 
			this.lblFileList.Location = new System.Drawing.Point(8, 8);
			this.lblFileList.Name = "lblFileList";
			this.lblFileList.Size = new System.Drawing.Size(178, 19);
			this.lblFileList.TabIndex = 16;
			this.lblFileList.Text = "DataFlex Database File List";
			// 
			// butBrowseFileList
			// 
			this.butBrowseFileList.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butBrowseFileList.Location = new System.Drawing.Point(488, 24);
			this.butBrowseFileList.Name = "butBrowseFileList";
			this.butBrowseFileList.Size = new System.Drawing.Size(24, 20);
			this.butBrowseFileList.TabIndex = 18;
			this.butBrowseFileList.Text = "...";
			this.butBrowseFileList.Click += new System.EventHandler(this.butBrowseFileList_Click);
			// 
			// pnlPage2
			// 
			this.pnlPage2.Controls.Add(this.butCreateTable);
			this.pnlPage2.Controls.Add(this.chkRollbackOnError);
			this.pnlPage2.Controls.Add(this.chkRemoveExistingRows);
			this.pnlPage2.Controls.Add(this.lblSourceSchema);
			this.pnlPage2.Controls.Add(this.sedSchema);
			this.pnlPage2.Controls.Add(this.lblWarning);
			this.pnlPage2.Controls.Add(this.cboTable);
			this.pnlPage2.Controls.Add(this.lblTable);
			this.pnlPage2.Controls.Add(this.lblMatches);
			this.pnlPage2.Location = new System.Drawing.Point(0, 72);
			this.pnlPage2.Name = "pnlPage2";
			this.pnlPage2.Size = new System.Drawing.Size(520, 264);
			this.pnlPage2.TabIndex = 20;
			// 
			// butCreateTable
			// 
			this.butCreateTable.Enabled = false;
			this.butCreateTable.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butCreateTable.Location = new System.Drawing.Point(360, 232);
			this.butCreateTable.Name = "butCreateTable";
			this.butCreateTable.Size = new System.Drawing.Size(152, 24);
			this.butCreateTable.TabIndex = 10;
			this.butCreateTable.Text = "C&reate Matching Table";
			this.butCreateTable.Visible = false;
			this.butCreateTable.Click += new System.EventHandler(this.butCreateTable_Click);
			// 
			// chkRollbackOnError
			// 
			this.chkRollbackOnError.Location = new System.Drawing.Point(160, 48);
			this.chkRollbackOnError.Name = "chkRollbackOnError";
			this.chkRollbackOnError.Size = new System.Drawing.Size(145, 24);
			this.chkRollbackOnError.TabIndex = 9;
			this.chkRollbackOnError.Text = "Rollback On Error";
			this.chkRollbackOnError.CheckedChanged += new System.EventHandler(this.chkRollbackOnError_CheckedChanged);
			// 
			// chkRemoveExistingRows
			// 
			this.chkRemoveExistingRows.Location = new System.Drawing.Point(8, 48);
			this.chkRemoveExistingRows.Name = "chkRemoveExistingRows";
			this.chkRemoveExistingRows.Size = new System.Drawing.Size(152, 22);
			this.chkRemoveExistingRows.TabIndex = 6;
			this.chkRemoveExistingRows.Text = "Delete Existing Rows";
			this.chkRemoveExistingRows.CheckedChanged += new System.EventHandler(this.chkRemoveExistingRows_CheckedChanged);
			// 
			// lblSourceSchema
			// 
			this.lblSourceSchema.Location = new System.Drawing.Point(8, 72);
			this.lblSourceSchema.Name = "lblSourceSchema";
			this.lblSourceSchema.Size = new System.Drawing.Size(152, 16);
			this.lblSourceSchema.TabIndex = 5;
			this.lblSourceSchema.Text = "Source Schema";
			// 
			// sedSchema
			// 
			this.sedSchema.AllowAdd = false;
			this.sedSchema.AllowKeyEdit = false;
			this.sedSchema.AllowMove = false;
			this.sedSchema.AllowNameEdit = false;
			this.sedSchema.AllowRemove = false;
			this.sedSchema.AllowSizeEdit = false;
			this.sedSchema.AllowTypeEdit = false;
			this.sedSchema.Location = new System.Drawing.Point(8, 88);
			this.sedSchema.Name = "sedSchema";
			schemaTable1.TableName = "";
			this.sedSchema.Schema = schemaTable1;
			this.sedSchema.Size = new System.Drawing.Size(504, 136);
			this.sedSchema.TabIndex = 4;
			// 
			// lblWarning
			// 
			this.lblWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblWarning.ForeColor = System.Drawing.Color.Red;
			this.lblWarning.Location = new System.Drawing.Point(8, 232);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new System.Drawing.Size(504, 32);
			this.lblWarning.TabIndex = 2;
			this.lblWarning.Text = "Warning! Primary Keys absent or do not match. Rows will be appended, possibly lea" +
				"ding to duplicate data.";
			this.lblWarning.Visible = false;
			// 
			// cboTable
			// 
			this.cboTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboTable.Location = new System.Drawing.Point(8, 24);
			this.cboTable.Name = "cboTable";
			this.cboTable.Size = new System.Drawing.Size(504, 23);
			this.cboTable.TabIndex = 1;
			this.cboTable.SelectedIndexChanged += new System.EventHandler(this.cboTable_SelectedIndexChanged);
			// 
			// lblTable
			// 
			this.lblTable.Location = new System.Drawing.Point(8, 8);
			this.lblTable.Name = "lblTable";
			this.lblTable.Size = new System.Drawing.Size(152, 16);
			this.lblTable.TabIndex = 0;
			this.lblTable.Text = "Destination Table";
			// 
			// lblMatches
			// 
			this.lblMatches.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMatches.ForeColor = System.Drawing.Color.Red;
			this.lblMatches.Location = new System.Drawing.Point(168, 72);
			this.lblMatches.Name = "lblMatches";
			this.lblMatches.Size = new System.Drawing.Size(344, 16);
			this.lblMatches.TabIndex = 0;
			this.lblMatches.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// DataFlexWritePropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.pnlPage2);
			this.Controls.Add(this.pnlPage1);
			this.Name = "DataFlexWritePropertiesWizard";
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.Controls.SetChildIndex(this.pnlPage2, 0);
			this.pnlPage1.ResumeLayout(false);
			this.pnlPage1.PerformLayout();
			this.pnlPage2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#region Page Rendering Methods
		/// <summary>
		/// Shows the panel for PageNumber, hides the other, sets title, description and help topic,
		/// then loads control values from Properties.
		/// </summary>
		protected override void DisplayPage() {
			DataFlexWriteProperties properties = this.Properties as DataFlexWriteProperties;

			switch(this.PageNumber) {
				case 1:
					// setup 
					pnlPage1.Visible = true;
					pnlPage2.Visible = false;
					
					// set page properties
					this.PageTitle = "Connection";
					this.PageDescription = "Details neccessary in order to connect with a DataFlex Database.";
					this.Refresh();
					
					// setup
					_holdUpdates = true; // prevent updates from controls during initial load
					// Setting Text raises TextChanged; the flag keeps that load from writing the
					// same path back and calling PageChanged.
					txtFileList.Text = properties.FileList;
					_holdUpdates = false; // undo prev statement
					helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Write_DataFlex_File.htm");
					break;
				case 2:
					// setup 
					pnlPage2.Visible = true;
					pnlPage1.Visible = false;
					
					// set page properties
					this.PageTitle = "Table";
					this.PageDescription = "Destination Table to write records to.";
					this.Refresh();
					
					// only retrieve new schema if changed
					if(_page1Changed) {
						this.Cursor = Cursors.WaitCursor;
						RefreshTables();
						this.Cursor = Cursors.Default;
					}

					// update schema
					if(_source == null) {
						sedSchema.Schema = null;
					}
					else {
						// The schema is rebuilt before a table is selected, so the RefreshMatch
						// run by the selection handler compares against the current source.
						sedSchema.Schema = DataSlave.Common.DataHelper.CreateSchema(_source);
					}
					
					// select currently selected table
					if(cboTable.Items.Contains(properties.Table)) {
						cboTable.SelectedIndex = cboTable.Items.IndexOf(properties.Table);
					}
					else if(cboTable.Items.Count > 0) {
						// select first item
						cboTable.SelectedIndex = 0;
					}

					// update checkboxes
					chkRemoveExistingRows.Checked = properties.RemoveExistingRows;
					// These assignments are not guarded by _holdUpdates, so a changed value runs
					// the CheckedChanged handlers, which write the same value back.
					chkRollbackOnError.Checked = properties.RollbackOnError;
						
					_page1Changed = false;

					// setup help
					helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Write_DataFlex_Table.htm");
					break;
			}		
		}
		#endregion
		#region Validation Methods
		/// <summary>
		/// Returning false after the warning keeps the user on the current page; page 1 needs a
		/// path to an existing file, page 2 only non-empty table text, and any other page number
		/// passes.
		/// </summary>
		protected override bool ValidatePage() {
			switch(this.PageNumber){
				case 1:
					if(!System.IO.File.Exists(txtFileList.Text)) {
						MessageBox.Show(this, "Invalid File List. You must select an existing DataFlex Database File List.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					break;
				case 2:
					if(cboTable.Text == "") {
						MessageBox.Show(this, "Invalid Destination Table. You must specify a Table where data is to be written.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					break;
			}
			
			return true;
		}
		#endregion
		#region Help Methods
		/// <summary>
		/// Opens the topic for the current page; any page number other than 1 or 2 gets the general
		/// topic.
		/// </summary>
		protected override void ShowHelp() {
			switch(this.PageNumber){
				case 1:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Write_DataFlex_File.htm");
					break;
				case 2:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Write_DataFlex_Table.htm");
					break;
				default:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Write_DataFlex.htm");
					break;
			}
		}
		#endregion
		#region Event Handlers
		protected override void PageChanged() {
			base.PageChanged();
			// Only edits reported while on page 1 mark the table list stale; edits on page 2 leave
			// _page1Changed alone.
			if(this.PageNumber == 1) _page1Changed = true;
            }
		private void Textbox_Enter(object sender, System.EventArgs e) {
			(sender as TextBox).SelectAll();
		}
		private void butBrowseFileList_Click(object sender, System.EventArgs e) {
			// ready load dialog
			ofdBrowse.Filter = "DataFlex Database File List (*.cfg;)|*.cfg";
			// The remembered folder is applied only when one has been stored; a cancelled dialog
			// leaves the path and folder unchanged.
			if(Helper.LastLoadFolder != string.Empty)
				ofdBrowse.InitialDirectory = Helper.LastLoadFolder;
			
			// get new file name
			if(ofdBrowse.ShowDialog(this) == DialogResult.OK) {
				// display
				txtFileList.Text = ofdBrowse.FileName;

				// save load folder
				Helper.LastLoadFolder = System.IO.Path.GetDirectoryName(ofdBrowse.FileName);
			}
			// Focus returns to the text box whether or not a file was picked.
			txtFileList.Focus();
		}
		private void txtFileList_TextChanged(object sender, System.EventArgs e) {
			if(!_holdUpdates) {
				((DataFlexWriteProperties) this.Properties).FileList = txtFileList.Text;
				this.PageChanged();
			}
		}
		/// <summary>
		/// Stores the chosen table and re-evaluates column and key matching against it.
		/// </summary>
		private void cboTable_SelectedIndexChanged(object sender, System.EventArgs e) {
			if(!_holdUpdates) {
				((DataFlexWriteProperties) this.Properties).Table = cboTable.Text;
				this.PageChanged();
				RefreshMatch();
			}
		}
		private void chkRemoveExistingRows_CheckedChanged(object sender, System.EventArgs e) {
			if(!_holdUpdates) {
				((DataFlexWriteProperties) this.Properties).RemoveExistingRows = chkRemoveExistingRows.Checked;
				this.PageChanged();
			}
		}
		private void chkRollbackOnError_CheckedChanged(object sender, System.EventArgs e) {
			if(!_holdUpdates) {
				((DataFlexWriteProperties) this.Properties).RollbackOnError = chkRollbackOnError.Checked;
				this.PageChanged();
			}
		}
		#endregion
		#region Data Access Methods
		/// <summary>
		/// Replaces the combo items with the table names Helper returns for the file list currently
		/// in Properties.
		/// </summary>
		private void RefreshTables() {
			DataFlexWriteProperties properties;

			cboTable.Items.Clear();

			// get source
			properties = this.Properties as DataFlexWriteProperties;

			cboTable.Items.Clear();
			cboTable.Items.AddRange(Helper.GetAvailableTables(properties.FileList));

		}
		/// <summary>
		/// Resets both labels, then compares the source schema with the chosen table. The key check
		/// runs only when the source has key columns; GetMatchingIndex reports no match as -1.
		/// Example: with 5 source columns, a mismatch count of 2 shows "2 source columns don't
		/// map", while 5 shows "No source columns map".
		/// </summary>
		private void RefreshMatch() {
			int mismatchCount;
			int matchIndex;

			this.Cursor = Cursors.WaitCursor;

			lblWarning.Visible = false;
			lblMatches.Text = "";
			lblMatches.ForeColor = Color.Red;

			DataFlexWriteProperties properties = this.Properties as DataFlexWriteProperties;
			
			// check source schema
			Vallerio.DataSlave.Schema.SchemaTable sourceSchema = sedSchema.Schema;

			// get destination schema
			Vallerio.DataSlave.Schema.SchemaTable destinationSchema = null;

			// With no table chosen the destination schema stays null, so the column comparison and
			// warning are skipped.
			if(cboTable.Text != "") destinationSchema = Helper.GetTableSchema(properties.FileList, properties.Table);
			
			// get indexes from destination for comparing primary keys
			bool matchExists = false;

			if(sourceSchema != null && sourceSchema.KeyColumns != null && sourceSchema.KeyColumns.Count > 0) {
				matchIndex = Helper.GetMatchingIndex(properties.FileList, properties.Table, sourceSchema.KeyColumns, destinationSchema);
				matchExists = matchIndex > -1;
			}


			// check columns to match
			if(sourceSchema != null && destinationSchema != null && sourceSchema.Columns.Count > 0 && destinationSchema.Columns.Count > 0) {
				// count how many source columns don't match: opposite of that is no of source columns that will match
				mismatchCount = sedSchema.CompareToSchema(destinationSchema);
				// Zero is tested before the all-columns case, so an empty mismatch count is always
				// reported as success; a one-column source with one mismatch reads "No source
				// columns" rather than the singular message.
				if(mismatchCount == 0) {
					// good - all columns map to column names
					lblMatches.ForeColor = Color.DarkGreen;
					lblMatches.Text = "All source columns map to destination columns";
				}
				else if(mismatchCount == sourceSchema.Columns.Count) {
					// bad - no columns are mapped
					lblMatches.Text = "No source columns map to destination columns";
				}
				else if(mismatchCount == 1) {
					lblMatches.Text = string.Format("1 source column doesn't map to a destination column");
				}
				else {
					lblMatches.Text = string.Format("{0} source columns don't map to destination columns", mismatchCount);
				}
				
				// show warning if no match exists
				if(!matchExists) lblWarning.Visible = true;
			}
						
			this.Cursor = Cursors.Default;

		}
		#endregion

		/// <summary>
		/// Asks for a table name starting from "NewTable", offering the existing names and allowing
		/// overwrite. Cancelling returns before anything changes. An overwrite deletes the table
		/// first and stops if that fails; then the table is created from _source. Any exception is
		/// reported with the name.
		/// </summary>
		private void butCreateTable_Click(object sender, System.EventArgs e) {
			string tableName = "NewTable";
			bool overwrite = false;
			DataFlexWriteProperties properties;

			try {
				using(NameDialog nameDialog = new NameDialog()) {
					// process table name
					properties = this.Properties as DataFlexWriteProperties;
					nameDialog.AllowOverwrite = true;
					nameDialog.ExistingNames = Helper.GetAvailableTables(properties.FileList);
					nameDialog.ObjectName = tableName;
					if(nameDialog.ShowDialog() == DialogResult.OK){
						// get table
						tableName = nameDialog.ObjectName;
						overwrite = nameDialog.Overwrite;
					}
					else {
						// user cancelled prematurely, terminate so nothing is changed
						return;
					}
				}

				// table is unique. process
				if(overwrite){
					if(!Helper.DeleteTable(properties.FileList, tableName)){
						// failed to delete
						MessageBox.Show(this, @"Failed to overwrite existing table '" + tableName + "'", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
				}

				if(Helper.CreateTable(properties.FileList, tableName, _source)){
					MessageBox.Show(this, @"Table " + tableName + " created successfully.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else {
					MessageBox.Show(this, @"Failed to create Table " + tableName, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				// refresh lists
				if(cboTable.Items.Contains(tableName)){ 
					cboTable.SelectedIndex = cboTable.Items.IndexOf(tableName);
					RefreshMatch();
				}
				else {
					cboTable.Items.Add(tableName);
					cboTable.SelectedIndex = cboTable.Items.IndexOf(tableName);
				}

			}
			catch(Exception ex) {
				MessageBox.Show(this, @"Failed to create table " + tableName + ": " + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
