/*
 * Collects the settings for writing a DataTable into a SQL Server Compact database file, using a
 * two-page wizard. Page 1 edits the database path and password, and can browse for an .sdf file or
 * create a new one. Page 2 lists the tables in that database and shows the source schema
 * read-only. It compares the source schema with the chosen table's schema and can create a
 * matching table. Control change handlers write straight into the shared MSSqlCeWriteProperties
 * object and call PageChanged. The _page1Changed flag makes page 2 reload its table list only
 * after page 1 may have changed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Data;
using System.Data.SqlServerCe;
using System.Data.OleDb;

using Vallerio.DataSlave.UI.Wizard;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Dialogs;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.MSSqlCe
{
	/// <summary>
	///	Write properties Wizard Dialog Class for the MS SQL Compact 3.5 Destination DataSlave Addin.
	/// </summary>
	public class MSSqlCeWritePropertiesWizard : WizardDialog
	{
		#region Properties
		private Panel _pnlPage1;
		private TextBox _txtDatabasePassword;
		private Label _lblDatabasePassword;
		private TextBox _txtDatabase;
		private Label _lblDatabase;
		private Button _butBrowseDatabase;
		private OpenFileDialog _ofdBrowse;
		private Panel _pnlPage2;
		private Label _lblTable;
		private ComboBox _cboTable;
		private Label _lblWarning;
		private Button _butCreateTable;
		private Button _butCreate;
		private SaveFileDialog _sfdSaveAs;
		/// <summary>
		/// The DataTable to be written. It may be null, in which case page 2 shows no schema and
		/// table creation stays disabled.
		/// </summary>
		private readonly DataTable _source;
		private Label _lblCreate;
		private Label _lblSourceSchema;
		private Label _lblMatches;
		private SchemaEditor2 _sedSchema;
		private CheckBox _chkRollbackOnError;
		private CheckBox _chkRemoveExistingRows;
		/// <summary>
		/// Starts true so the first visit to page 2 loads the table list.
		/// </summary>
		private bool _page1Changed = true;
		#endregion

		#region WizardDialog implementation
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="source">Source Data</param>
		public MSSqlCeWritePropertiesWizard(DataTable source)
		{
			_source = source;
			InitializeComponent();
			// Event handlers below cast Properties straight to MSSqlCeWriteProperties, so it must
			// stay this type.
			Properties = new MSSqlCeWriteProperties();
			TotalPages = 2;
			if (Preferences.HelpEnabled)
			{
				helpWizard.HelpNamespace = Runtime.ApplicationFolder + @"\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this, "Reference.htm");
				helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
			}
		}

		void InitializeComponent()
		{
			Vallerio.DataSlave.Schema.SchemaTable schemaTable1 = new Vallerio.DataSlave.Schema.SchemaTable();
			this._pnlPage2 = new System.Windows.Forms.Panel();
			this._lblTable = new System.Windows.Forms.Label();
			this._cboTable = new System.Windows.Forms.ComboBox();
			this._lblWarning = new System.Windows.Forms.Label();
			this._butCreateTable = new System.Windows.Forms.Button();
			this._sfdSaveAs = new System.Windows.Forms.SaveFileDialog();
			this._butCreate = new System.Windows.Forms.Button();
			this._lblCreate = new System.Windows.Forms.Label();
			this._lblSourceSchema = new System.Windows.Forms.Label();
			this._lblMatches = new System.Windows.Forms.Label();
			this._chkRollbackOnError = new System.Windows.Forms.CheckBox();
			this._chkRemoveExistingRows = new System.Windows.Forms.CheckBox();
			this._sedSchema = new Vallerio.DataSlave.UI.Controls.SchemaEditor2();
			this._pnlPage1 = new System.Windows.Forms.Panel();
			this._txtDatabasePassword = new System.Windows.Forms.TextBox();
			this._lblDatabasePassword = new System.Windows.Forms.Label();
			this._txtDatabase = new System.Windows.Forms.TextBox();
			this._lblDatabase = new System.Windows.Forms.Label();
			this._butBrowseDatabase = new System.Windows.Forms.Button();
			this._ofdBrowse = new System.Windows.Forms.OpenFileDialog();
			this._pnlPage1.SuspendLayout();
			this._pnlPage2.SuspendLayout();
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
			// _pnlPage2
			// 
			this._pnlPage2.Controls.Add(this._chkRollbackOnError);
			this._pnlPage2.Controls.Add(this._chkRemoveExistingRows);
			this._pnlPage2.Controls.Add(this._lblSourceSchema);
			this._pnlPage2.Controls.Add(this._sedSchema);
			this._pnlPage2.Controls.Add(this._butCreateTable);
			this._pnlPage2.Controls.Add(this._lblWarning);
			this._pnlPage2.Controls.Add(this._cboTable);
			this._pnlPage2.Controls.Add(this._lblTable);
			this._pnlPage2.Controls.Add(this._lblMatches);
			this._pnlPage2.Location = new System.Drawing.Point(0, 72);
			this._pnlPage2.Name = "_pnlPage2";
			this._pnlPage2.Size = new System.Drawing.Size(520, 264);
			this._pnlPage2.TabIndex = 19;
			// 
			// _lblTable
			// 
			this._lblTable.Location = new System.Drawing.Point(8, 8);
			this._lblTable.Name = "_lblTable";
			this._lblTable.Size = new System.Drawing.Size(152, 16);
			this._lblTable.TabIndex = 0;
			this._lblTable.Text = "Destination Table";
			// 
			// _cboTable
			// 
			this._cboTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._cboTable.Location = new System.Drawing.Point(8, 24);
			this._cboTable.Name = "_cboTable";
			this._cboTable.Size = new System.Drawing.Size(504, 23);
			this._cboTable.TabIndex = 1;
			this._cboTable.SelectedIndexChanged += new System.EventHandler(this.CboTableSelectedIndexChanged);
			// 
			// _lblWarning
			// 
			this._lblWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._lblWarning.ForeColor = System.Drawing.Color.Red;
			this._lblWarning.Location = new System.Drawing.Point(8, 232);
			this._lblWarning.Name = "_lblWarning";
			this._lblWarning.Size = new System.Drawing.Size(344, 32);
			this._lblWarning.TabIndex = 2;
			this._lblWarning.Text = "Warning! Primary Keys absent or do not match. Rows will be appended, possibly lea" +
    "ding to duplicate data.";
			this._lblWarning.Visible = false;
			// 
			// _butCreateTable
			// 
			this._butCreateTable.Enabled = false;
			this._butCreateTable.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._butCreateTable.Location = new System.Drawing.Point(360, 232);
			this._butCreateTable.Name = "_butCreateTable";
			this._butCreateTable.Size = new System.Drawing.Size(152, 24);
			this._butCreateTable.TabIndex = 2;
			this._butCreateTable.Text = "C&reate Matching Table";
			this._butCreateTable.Click += new System.EventHandler(this.ButCreateTableClick);
			// 
			// _butCreate
			// 
			this._butCreate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._butCreate.Location = new System.Drawing.Point(8, 232);
			this._butCreate.Name = "_butCreate";
			this._butCreate.Size = new System.Drawing.Size(128, 23);
			this._butCreate.TabIndex = 26;
			this._butCreate.Text = "&Create Database";
			this._butCreate.Click += new System.EventHandler(this.ButCreateClick);
			// 
			// _lblCreate
			// 
			this._lblCreate.Location = new System.Drawing.Point(144, 228);
			this._lblCreate.Name = "_lblCreate";
			this._lblCreate.Size = new System.Drawing.Size(368, 32);
			this._lblCreate.TabIndex = 27;
			this._lblCreate.Text = "Creates a new MS SQL Server Compact database, using above entered details.";
			// 
			// _lblSourceSchema
			// 
			this._lblSourceSchema.Location = new System.Drawing.Point(8, 72);
			this._lblSourceSchema.Name = "_lblSourceSchema";
			this._lblSourceSchema.Size = new System.Drawing.Size(152, 16);
			this._lblSourceSchema.TabIndex = 4;
			this._lblSourceSchema.Text = "Source Schema";
			// 
			// _lblMatches
			// 
			this._lblMatches.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._lblMatches.ForeColor = System.Drawing.Color.Red;
			this._lblMatches.Location = new System.Drawing.Point(168, 72);
			this._lblMatches.Name = "_lblMatches";
			this._lblMatches.Size = new System.Drawing.Size(344, 16);
			this._lblMatches.TabIndex = 0;
			this._lblMatches.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// _chkRollbackOnError
			// 
			this._chkRollbackOnError.Location = new System.Drawing.Point(150, 47);
			this._chkRollbackOnError.Name = "_chkRollbackOnError";
			this._chkRollbackOnError.Size = new System.Drawing.Size(124, 24);
			this._chkRollbackOnError.TabIndex = 3;
			this._chkRollbackOnError.Text = "Rollback On Error";
			this._chkRollbackOnError.CheckedChanged += new System.EventHandler(this.ChkRollbackOnErrorCheckedChanged);
			// 
			// _chkRemoveExistingRows
			// 
			this._chkRemoveExistingRows.Location = new System.Drawing.Point(8, 48);
			this._chkRemoveExistingRows.Name = "_chkRemoveExistingRows";
			this._chkRemoveExistingRows.Size = new System.Drawing.Size(152, 22);
			this._chkRemoveExistingRows.TabIndex = 2;
			this._chkRemoveExistingRows.Text = "Delete Existing Rows";
			this._chkRemoveExistingRows.CheckedChanged += new System.EventHandler(this.ChkRemoveExistingRowsCheckedChanged);
			// 
			// _sedSchema
			// 
			this._sedSchema.AllowAdd = false;
			this._sedSchema.AllowKeyEdit = false;
			this._sedSchema.AllowMove = false;
			this._sedSchema.AllowNameEdit = false;
			this._sedSchema.AllowRemove = false;
			this._sedSchema.AllowSizeEdit = false;
			this._sedSchema.AllowTypeEdit = false;
			this._sedSchema.Location = new System.Drawing.Point(8, 88);
			this._sedSchema.Name = "_sedSchema";
			schemaTable1.TableName = "";
			this._sedSchema.Schema = schemaTable1;
			this._sedSchema.Size = new System.Drawing.Size(504, 136);
			this._sedSchema.TabIndex = 5;
			// 
			// _pnlPage1
			// 
			this._pnlPage1.Controls.Add(this._txtDatabasePassword);
			this._pnlPage1.Controls.Add(this._lblDatabasePassword);
			this._pnlPage1.Controls.Add(this._butCreate);
			this._pnlPage1.Controls.Add(this._txtDatabase);
			this._pnlPage1.Controls.Add(this._lblDatabase);
			this._pnlPage1.Controls.Add(this._butBrowseDatabase);
			this._pnlPage1.Controls.Add(this._lblCreate);
			this._pnlPage1.Location = new System.Drawing.Point(0, 72);
			this._pnlPage1.Name = "_pnlPage1";
			this._pnlPage1.Size = new System.Drawing.Size(520, 264);
			this._pnlPage1.TabIndex = 18;
			// 
			// _txtDatabasePassword
			// 
			this._txtDatabasePassword.Location = new System.Drawing.Point(8, 72);
			this._txtDatabasePassword.Name = "_txtDatabasePassword";
			this._txtDatabasePassword.PasswordChar = '*';
			this._txtDatabasePassword.Size = new System.Drawing.Size(480, 21);
			this._txtDatabasePassword.TabIndex = 24;
			this._txtDatabasePassword.TextChanged += new System.EventHandler(this.TxtDatabasePasswordTextChanged);
			this._txtDatabasePassword.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// _lblDatabasePassword
			// 
			this._lblDatabasePassword.Location = new System.Drawing.Point(8, 54);
			this._lblDatabasePassword.Name = "_lblDatabasePassword";
			this._lblDatabasePassword.Size = new System.Drawing.Size(136, 16);
			this._lblDatabasePassword.TabIndex = 23;
			this._lblDatabasePassword.Text = "Database Password";
			// 
			// _txtDatabase
			// 
			this._txtDatabase.Location = new System.Drawing.Point(8, 24);
			this._txtDatabase.Name = "_txtDatabase";
			this._txtDatabase.Size = new System.Drawing.Size(480, 21);
			this._txtDatabase.TabIndex = 14;
			this._txtDatabase.TextChanged += new System.EventHandler(this.TxtDatabaseTextChanged);
			this._txtDatabase.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// _lblDatabase
			// 
			this._lblDatabase.Location = new System.Drawing.Point(8, 8);
			this._lblDatabase.Name = "_lblDatabase";
			this._lblDatabase.Size = new System.Drawing.Size(152, 16);
			this._lblDatabase.TabIndex = 13;
			this._lblDatabase.Text = "Database";
			// 
			// _butBrowseDatabase
			// 
			this._butBrowseDatabase.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._butBrowseDatabase.Location = new System.Drawing.Point(488, 24);
			this._butBrowseDatabase.Name = "_butBrowseDatabase";
			this._butBrowseDatabase.Size = new System.Drawing.Size(24, 20);
			this._butBrowseDatabase.TabIndex = 15;
			this._butBrowseDatabase.Text = "...";
			this._butBrowseDatabase.Click += new System.EventHandler(this.ButBrowseDatabaseClick);
			// 
			// MSSqlCeWritePropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this._pnlPage1);
			this.Controls.Add(this._pnlPage2);
			this.Name = "MSSqlCeWritePropertiesWizard";
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this._pnlPage2, 0);
			this.Controls.SetChildIndex(this._pnlPage1, 0);
			this._pnlPage1.ResumeLayout(false);
			this._pnlPage1.PerformLayout();
			this._pnlPage2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Setup Dialog for display
		/// </summary>
		protected override void DisplayPage()
		{
			// If Properties is not the expected type, nothing is shown.
			MSSqlCeWriteProperties properties = Properties as MSSqlCeWriteProperties;
			if (properties == null)
			{
				return; // Shouldn't happen!
			}

			switch (PageNumber)
			{
				case 1:
					_pnlPage1.Visible = true;
					_pnlPage2.Visible = false;
					PageTitle = "Connection";
					PageDescription = "Details neccessary in order to connect with an MS Access Database.";
					// Repaints before the following steps, which on page 2 may open the database.
					Refresh();
					// When the stored value differs, setting Text fires TxtDatabaseTextChanged,
					// which writes it back and marks page 1 as changed.
					_txtDatabase.Text = properties.Database;
					_txtDatabasePassword.Text = properties.DatabasePassword;
					helpWizard.SetHelpKeyword(this, "Getting_Started\\GS_Write_MSAccess_Connection.htm");
					break;

				case 2:
					_pnlPage2.Visible = true;
					_pnlPage1.Visible = false;
					PageTitle = "Table";
					PageDescription = "Destination Table to write records to.";
					Refresh();
					// Enabled only when DataHelper allows table creation and the source has at
					// least one column.
					_butCreateTable.Enabled = (DataHelper.CanCreateDatabaseTable && _source != null && _source.Columns.Count > 0);
					// Reloading queries the database, so it is skipped unless connection details
					// may have changed since the last visit.
					if (_page1Changed == true)
					{
						Cursor = Cursors.WaitCursor;
						RefreshTables();
						Cursor = Cursors.Default;
					}
					_sedSchema.Schema = (_source == null ? null : DataHelper.CreateSchema(_source));
					// Reselects the saved table if it is still listed, else the first one. A
					// change of index fires CboTableSelectedIndexChanged, which stores the table
					// and recomputes the match.
					if (_cboTable.Items.Contains(properties.Table) == true)
					{
						_cboTable.SelectedIndex = _cboTable.Items.IndexOf(properties.Table);
					}
					else if (_cboTable.Items.Count > 0)
					{
						_cboTable.SelectedIndex = 0;
					}
					_chkRemoveExistingRows.Checked = properties.RemoveExistingRows;
					_chkRollbackOnError.Checked = properties.RollbackOnError;
					// Cleared so returning to page 2 without touching page 1 keeps the loaded
					// list.
					_page1Changed = false;
					helpWizard.SetHelpKeyword(this, "Getting_Started\\GS_Write_MSAccess_Table.htm");
					break;
			}
		}

		/// <summary>
		/// Validate a Page
		/// </summary>
		/// <returns>True if valid</returns>
		protected override bool ValidatePage()
		{
			MSSqlCeWriteProperties properties = Properties as MSSqlCeWriteProperties;
			if (properties == null)
			{
				return false;
			}

			switch (PageNumber)
			{
				case 1:
					// An empty path is rejected before any connection attempt.
					if (_txtDatabase.Text == "")
					{
						MessageBox.Show(this, "Invalid Database. You must select a valid MS Access Database.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					Cursor = Cursors.WaitCursor;
					// ValidateConnection yields an empty string on success, otherwise a message to
					// show. The connection comes from Properties, which the text box handlers keep
					// in sync.
					string result = DataHelper.ValidateConnection(Helper.GetConnection(properties));
					Cursor = Cursors.Default;
					if (result != String.Empty)
					{
						MessageBox.Show(this, result, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return false;
					}
					break;

				case 2:
					// The combo is a DropDownList, so Text is empty only when nothing is selected,
					// e.g. when the database has no tables.
					if (_cboTable.Text == "")
					{
						MessageBox.Show(this, "Invalid Destination Table. You must specify a Table where data is to be written.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// Launch Help
		/// </summary>
		protected override void ShowHelp()
		{
			// Each page opens its own help topic, and any other page number falls back to the
			// general topic.
			switch (PageNumber)
			{
				case 1:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, "Getting_Started\\GS_Write_MSAccess_Connection.htm");
					break;
				case 2:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, "Getting_Started\\GS_Write_MSAccess_Table.htm");
					break;
				default:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, "Getting_Started\\GS_Write_MSAccess.htm");
					break;
			}
		}

		/// <summary>
		/// Track whether page 1 has been changed
		/// </summary>
		protected override void PageChanged()
		{
 			// Handlers on both pages call this, but only calls made while on page 1 force a table
 			// reload.
 			base.PageChanged();
			if (PageNumber == 1)
			{
				_page1Changed = true;
			}
		}

		#endregion

		#region Event Handlers

		private void ButBrowseDatabaseClick(object sender, EventArgs e)
		{
			_ofdBrowse.Filter = "MS SQL Server Compact 3.5 Databases (*.sdf)|*.sdf|All Files(*.*)|*.*";
			// Starts in the folder last used. A chosen file's folder is remembered for the next
			// browse.
			if (Helper.LastSaveFolder != string.Empty)
			{
				_ofdBrowse.InitialDirectory = Helper.LastSaveFolder;
			}
			if (_ofdBrowse.ShowDialog(this) == DialogResult.OK)
			{
				// Fires TxtDatabaseTextChanged, which stores the path in Properties.
				_txtDatabase.Text = _ofdBrowse.FileName;
				Helper.LastSaveFolder = Path.GetDirectoryName(_ofdBrowse.FileName);
			}
			_txtDatabase.Focus();
		}

		/// <summary>
		/// Selecting all text on entry lets typing replace the whole value.
		/// </summary>
		private void Textbox_Enter(object sender, System.EventArgs e)
		{
			((TextBox)sender).SelectAll();
		}

		/// <summary>
		/// Every keystroke updates Properties.Database and marks the page changed.
		/// </summary>
		private void TxtDatabaseTextChanged(object sender, System.EventArgs e)
		{
			((MSSqlCeWriteProperties)Properties).Database = _txtDatabase.Text;
			PageChanged();
		}

		private void TxtDatabasePasswordTextChanged(object sender, EventArgs e)
		{
			((MSSqlCeWriteProperties)Properties).DatabasePassword = _txtDatabasePassword.Text;
			PageChanged();
		}

		void CboTableSelectedIndexChanged(object sender, System.EventArgs e)
		{
			((MSSqlCeWriteProperties)Properties).Table = _cboTable.Text;
			PageChanged();
			// Opens the database and compares schemas on every selection change.
			RefreshMatch();
		}

		void ChkRemoveExistingRowsCheckedChanged(object sender, EventArgs e)
		{
			((MSSqlCeWriteProperties)Properties).RemoveExistingRows = _chkRemoveExistingRows.Checked;
			PageChanged();
		}

		private void ButCreateTableClick(object sender, EventArgs e)
		{
			// Default name offered in the dialog. It is also used in the error message if an
			// exception occurs before a name is chosen.
			string name = "NewTable";
			MSSqlCeWriteProperties properties = Properties as MSSqlCeWriteProperties;
			SqlCeConnection conn = Helper.GetConnection(properties);
			try
			{
				NameDialog nameDialog = new NameDialog();
				bool overwrite;
				nameDialog.AllowOverwrite = true;
				// Existing names let the dialog detect a clash, and AllowOverwrite lets the user
				// choose to replace that table.
				nameDialog.ExistingNames = Helper.AvailableTables(conn);
				nameDialog.ObjectName = name;
				if (nameDialog.ShowDialog() == DialogResult.OK)
				{
					name = nameDialog.ObjectName;
					overwrite = nameDialog.Overwrite;
					nameDialog.Dispose();
				}
				else
				{
					nameDialog.Dispose();
					return;
				}
				// The first connection served only to list names. This new one is used for the DDL
				// steps.
				conn = Helper.GetConnection(properties);
				MSSqlCeDDLManager ddlManager = new MSSqlCeDDLManager();
				// When overwriting, the old table is dropped first. If that fails, creation is not
				// attempted.
				if (overwrite == true)
				{
					if (ddlManager.DeleteTable(conn, name) == false)
					{
						MessageBox.Show(this, "Failed to overwrite existing table '" + name + "'", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return; // overwrite failed
					}
				}
				// Builds the table from the source DataTable's columns and shows
				// ddlManager.LastError on failure.
				if (ddlManager.CreateTable(conn, _source, name) == false)
				{
					MessageBox.Show(this, "Failed to create Table " + name + "\r\n\r\n" + ddlManager.LastError, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
				else
				{
					MessageBox.Show(this, "Table " + name + " created successfully.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				// Add/Select the Table name in _cboTable
				if (_cboTable.Items.Contains(name) == true)
				{
					// The explicit RefreshMatch ensures the comparison reruns even when the table
					// was already selected and no change event fires.
					_cboTable.SelectedIndex = _cboTable.Items.IndexOf(name);
					RefreshMatch();
				}
				else
				{
					// A new name is added and selected, which fires the selection handler and its
					// match refresh.
					_cboTable.Items.Add(name);
					_cboTable.SelectedIndex = _cboTable.Items.IndexOf(name);
				}
			}
			catch (Exception ex)
			{
				// Any exception from the dialog or DDL steps is reported instead of propagating.
				MessageBox.Show(this, "Failed to create Table " + name + ": " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		private void ButCreateClick(object sender, EventArgs e)
		{
			_sfdSaveAs.Filter = "MS SQL Server Compact 3.5 Databases (*.sdf;)|*.sdf|All Files(*.*)|*.*";
			if (_sfdSaveAs.ShowDialog(this) == DialogResult.OK)
			{
				try
				{
					try
					{
						// Delete if exists
						if (File.Exists(_sfdSaveAs.FileName) == true)
						{
							File.Delete(_sfdSaveAs.FileName);
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show(this, "Failed to overwrite existing database: " + ex.Message, "Create Database", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}
					// A separate properties object builds the connection string for the new file
					// with the current password. The wizard's settings are left unchanged until
					// creation succeeds.
					MSSqlCeWriteProperties properties = new MSSqlCeWriteProperties();
					properties.Database = _sfdSaveAs.FileName;
					properties.DatabasePassword = _txtDatabasePassword.Text;
					SqlCeEngine engine = new SqlCeEngine(Helper.GetConnectionString(properties));
					engine.CreateDatabase();
					engine.Dispose();
					// Runs only after a successful create. The TextChanged handler then stores the
					// new path in the wizard's Properties.
					_txtDatabase.Text = _sfdSaveAs.FileName;
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, "Failed to create new database: " + ex.Message, "Create Database", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
			_txtDatabase.Focus();
		}
		#endregion

		#region Private Methods
		private void RefreshTables()
		{
			// Replaces the list with the tables reported by the DDL manager for the current
			// connection.
			_cboTable.Items.Clear();
			MSSqlCeWriteProperties properties = Properties as MSSqlCeWriteProperties;
			SqlCeConnection conn = Helper.GetConnection(properties);
			MSSqlCeDDLManager ddlManager = new MSSqlCeDDLManager();
			_cboTable.Items.Clear();
			_cboTable.Items.AddRange(ddlManager.GetTables(conn));
		}

		private void RefreshMatch()
		{
			Cursor = Cursors.WaitCursor;
			// Warning and match labels are reset first, so they stay blank and hidden when no
			// comparison is possible.
			_lblWarning.Visible = false;
			_lblMatches.Text = "";
			_lblMatches.ForeColor = Color.Red;
			SchemaTable sourceSchema = _sedSchema.Schema;
			SchemaTable destinationSchema = null;

			if (_cboTable.Text != "")
			{
				MSSqlCeWriteProperties properties = Properties as MSSqlCeWriteProperties;
				SqlCeConnection conn = Helper.GetConnection(properties);
				MSSqlCeDDLManager ddlManager = new MSSqlCeDDLManager();
				destinationSchema = ddlManager.GetTableSchema(conn, _cboTable.Text);
			}
			// Compares only when both schemas exist and have at least one column.
			if ((sourceSchema != null) && (destinationSchema != null) && (sourceSchema.Columns.Count > 0) && (destinationSchema.Columns.Count > 0))
			{
				// The result is the count of source columns that don't map. For example, with 5
				// source columns and 2 mismatches the label reads "2 source columns don't map...".
				// If all 5 mismatch, it reads "No source columns...". A single-column source that
				// mismatches also hits that branch before the "1 source column" case.
				int mismatches = _sedSchema.CompareToSchema(destinationSchema);
				if (mismatches == 0)
				{
					_lblMatches.ForeColor = Color.DarkGreen;
					_lblMatches.Text = "All source columns map to destination columns";
				}
				else if (mismatches == sourceSchema.Columns.Count)
				{
					_lblMatches.Text = "No source columns map to destination columns";
				}
				else if (mismatches == 1)
				{
					_lblMatches.Text = string.Format("1 source column doesn't map to a destination column");
				}
				else
				{
					_lblMatches.Text = string.Format("{0} source columns don't map to destination columns", mismatches);
				}
				bool match = false;
				// The key warning shows unless the source has key columns and AreIdentical reports
				// both key sets the same.
				if ((sourceSchema.KeyColumns != null) && (destinationSchema.KeyColumns != null) && (sourceSchema.KeyColumns.Count > 0))
				{
					match = sourceSchema.KeyColumns.AreIdentical(destinationSchema.KeyColumns, false);
				}
				if (match == false)
				{
					_lblWarning.Visible = true;
				}
			}
			Cursor = Cursors.Default;
		}
		#endregion

		private void ChkRollbackOnErrorCheckedChanged(object sender, EventArgs e)
		{
			// While HoldUpdates is true, checkbox changes are not written back to Properties.
			if (HoldUpdates == true)
			{
				return;
			}
			((MSSqlCeWriteProperties)Properties).RollbackOnError = _chkRollbackOnError.Checked;
			PageChanged();
		}
	}
}
