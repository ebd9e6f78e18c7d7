/*
 * Runs a two-page wizard that collects the settings for writing a DataTable into an Oracle table.
 * Page one gathers data source, username and password, and checks them by testing a connection.
 * Page two lists the tables on that connection, shows the source schema, compares it with the
 * chosen table, and can create a matching table. Each control handler writes its value straight
 * into the OracleWriteProperties held in Properties. _holdUpdates stops those writes while page
 * one is loaded, and _page1Changed marks the table list for reload after connection details
 * change.
 */
using System;
using System.Data;
using Vallerio.DataSlave.Schema;
using System.Windows.Forms;
using System.ComponentModel;

using Vallerio.DataSlave.UI.Dialogs;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.TableFunctions.Oracle 
{
	public class OracleWritePropertiesWizard : Vallerio.DataSlave.UI.Wizard.WizardDialog
	{
		private System.Windows.Forms.Panel pnlPage1;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.TextBox txtUsername;
		private System.Windows.Forms.TextBox txtServer;
		private System.Windows.Forms.Label lblServer;

		/// <summary>
		/// Rows to be written; its columns give the source schema and the layout for a created
		/// table. May be null, which clears the schema editor and disables table creation.
		/// </summary>
		private System.Data.DataTable	_source = null;
		/// <summary>
		/// True only while DisplayPage copies stored values into the page one text boxes, so their
		/// TextChanged handlers neither write back nor call PageChanged.
		/// </summary>
		private bool	_holdUpdates = false;
		/// <summary>
		/// Starts true so the first visit to page two loads the table list; set again by
		/// PageChanged on page one and cleared once page two is shown.
		/// </summary>
		private bool	_page1Changed = true;
		private System.Windows.Forms.Panel pnlPage2;
		private System.Windows.Forms.CheckBox chkRemoveExistingRows;
		private System.Windows.Forms.Label lblSourceSchema;
		private Vallerio.DataSlave.UI.Controls.SchemaEditor2 sedSchema;
		private System.Windows.Forms.Button butCreateTable;
		private System.Windows.Forms.Label lblWarning;
		private System.Windows.Forms.ComboBox cboTable;
		private System.Windows.Forms.Label lblTable;
		private System.Windows.Forms.Label lblMatches;
		private System.Windows.Forms.CheckBox chkRollbackOnError;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;


		/// <summary>
		/// The source table is stored before InitializeComponent, and Properties is replaced with a
		/// new OracleWriteProperties that the handlers below cast back to that type.
		/// </summary>
		public OracleWritePropertiesWizard(DataTable source)
		{
			_source = source;
			
			// Required designer support
			InitializeComponent();
	
			// Use the Oracle source specific write properties file.
			this.Properties = new OracleWriteProperties();

			// DisplayPage, ValidatePage and ShowHelp each handle page numbers 1 and 2.
			base.TotalPages = 2;
            if (UI.Preferences.HelpEnabled==true)
            {
                this.helpWizard.HelpNamespace = DataSlave.Runtime.ApplicationFolder + "\\DS_User_Guide.chm";
                this.helpWizard.SetHelpKeyword(this, "Reference.htm");
                this.helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
            }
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			Vallerio.DataSlave.Schema.SchemaTable schemaTable1 = new Vallerio.DataSlave.Schema.SchemaTable();
			this.pnlPage1 = new System.Windows.Forms.Panel();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblUsername = new System.Windows.Forms.Label();
			this.txtUsername = new System.Windows.Forms.TextBox();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.lblServer = new System.Windows.Forms.Label();
			this.chkRemoveExistingRows = new System.Windows.Forms.CheckBox();
			this.lblSourceSchema = new System.Windows.Forms.Label();
			this.sedSchema = new Vallerio.DataSlave.UI.Controls.SchemaEditor2();
			this.butCreateTable = new System.Windows.Forms.Button();
			this.lblWarning = new System.Windows.Forms.Label();
			this.cboTable = new System.Windows.Forms.ComboBox();
			this.lblTable = new System.Windows.Forms.Label();
			this.lblMatches = new System.Windows.Forms.Label();
			this.chkRollbackOnError = new System.Windows.Forms.CheckBox();
			this.pnlPage2 = new System.Windows.Forms.Panel();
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
			this.pnlPage1.Controls.Add(this.txtPassword);
			this.pnlPage1.Controls.Add(this.lblPassword);
			this.pnlPage1.Controls.Add(this.lblUsername);
			this.pnlPage1.Controls.Add(this.txtUsername);
			this.pnlPage1.Controls.Add(this.txtServer);
			this.pnlPage1.Controls.Add(this.lblServer);
			this.pnlPage1.Location = new System.Drawing.Point(0, 72);
			this.pnlPage1.Name = "pnlPage1";
			this.pnlPage1.Size = new System.Drawing.Size(520, 263);
			this.pnlPage1.TabIndex = 19;
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(192, 72);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(168, 21);
			this.txtPassword.TabIndex = 29;
			this.txtPassword.Enter += new System.EventHandler(this.Textbox_Enter);
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(192, 56);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(112, 16);
			this.lblPassword.TabIndex = 28;
			this.lblPassword.Text = "Password";
			// 
			// lblUsername
			// 
			this.lblUsername.Location = new System.Drawing.Point(8, 56);
			this.lblUsername.Name = "lblUsername";
			this.lblUsername.Size = new System.Drawing.Size(112, 16);
			this.lblUsername.TabIndex = 26;
			this.lblUsername.Text = "Username";
			// 
			// txtUsername
			// 
			this.txtUsername.Location = new System.Drawing.Point(8, 72);
			this.txtUsername.Name = "txtUsername";
			this.txtUsername.Size = new System.Drawing.Size(168, 21);
			this.txtUsername.TabIndex = 27;
			this.txtUsername.Enter += new System.EventHandler(this.Textbox_Enter);
			this.txtUsername.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(8, 24);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(504, 21);
			this.txtServer.TabIndex = 14;
			this.txtServer.Enter += new System.EventHandler(this.Textbox_Enter);
			this.txtServer.TextChanged += new System.EventHandler(this.txtServer_TextChanged);
			// 
			// lblServer
			// 
			this.lblServer.Location = new System.Drawing.Point(8, 8);
			this.lblServer.Name = "lblServer";
			this.lblServer.Size = new System.Drawing.Size(152, 16);
			this.lblServer.TabIndex = 13;
			this.lblServer.Text = "Data Source";
			// 
			// chkRemoveExistingRows
			// 
			this.chkRemoveExistingRows.Location = new System.Drawing.Point(8, 48);
			this.chkRemoveExistingRows.Name = "chkRemoveExistingRows";
			this.chkRemoveExistingRows.Size = new System.Drawing.Size(152, 22);
			this.chkRemoveExistingRows.TabIndex = 3;
			this.chkRemoveExistingRows.Text = "Delete Existing Rows";
			this.chkRemoveExistingRows.CheckedChanged += new System.EventHandler(this.chkRemoveExistingRows_CheckedChanged);
			// 
			// lblSourceSchema
			// 
			this.lblSourceSchema.Location = new System.Drawing.Point(8, 72);
			this.lblSourceSchema.Name = "lblSourceSchema";
			this.lblSourceSchema.Size = new System.Drawing.Size(152, 16);
			this.lblSourceSchema.TabIndex = 6;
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
			this.sedSchema.TabIndex = 7;
			// 
			// butCreateTable
			// 
			this.butCreateTable.Enabled = false;
			this.butCreateTable.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butCreateTable.Location = new System.Drawing.Point(360, 232);
			this.butCreateTable.Name = "butCreateTable";
			this.butCreateTable.Size = new System.Drawing.Size(152, 24);
			this.butCreateTable.TabIndex = 9;
			this.butCreateTable.Text = "C&reate Matching Table";
			this.butCreateTable.Click += new System.EventHandler(this.butCreateTable_Click);
			// 
			// lblWarning
			// 
			this.lblWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblWarning.ForeColor = System.Drawing.Color.Red;
			this.lblWarning.Location = new System.Drawing.Point(8, 232);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new System.Drawing.Size(344, 32);
			this.lblWarning.TabIndex = 8;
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
			// chkRollbackOnError
			// 
			this.chkRollbackOnError.Location = new System.Drawing.Point(160, 48);
			this.chkRollbackOnError.Name = "chkRollbackOnError";
			this.chkRollbackOnError.Size = new System.Drawing.Size(124, 24);
			this.chkRollbackOnError.TabIndex = 4;
			this.chkRollbackOnError.Text = "Rollback On Error";
			this.chkRollbackOnError.CheckedChanged += new System.EventHandler(this.chkRollbackOnError_CheckedChanged);
			// 
			// pnlPage2
			// 
			this.pnlPage2.Controls.Add(this.chkRemoveExistingRows);
			this.pnlPage2.Controls.Add(this.lblSourceSchema);
			this.pnlPage2.Controls.Add(this.sedSchema);
			this.pnlPage2.Controls.Add(this.butCreateTable);
			this.pnlPage2.Controls.Add(this.lblWarning);
			this.pnlPage2.Controls.Add(this.cboTable);
			this.pnlPage2.Controls.Add(this.lblTable);
			this.pnlPage2.Controls.Add(this.lblMatches);
			this.pnlPage2.Controls.Add(this.chkRollbackOnError);
			this.pnlPage2.Location = new System.Drawing.Point(0, 72);
			this.pnlPage2.Name = "pnlPage2";
			this.pnlPage2.Size = new System.Drawing.Size(520, 264);
			this.pnlPage2.TabIndex = 21;
			// 
			// OracleWritePropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.pnlPage2);
			this.Controls.Add(this.pnlPage1);
			this.Name = "OracleWritePropertiesWizard";
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.Controls.SetChildIndex(this.pnlPage2, 0);
			this.pnlPage1.ResumeLayout(false);
			this.pnlPage1.PerformLayout();
			this.pnlPage2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shows the panel for the current page, sets its title and help topic, and fills its
		/// controls from the stored properties.
		/// </summary>
		protected override void DisplayPage()
		{
			OracleWriteProperties props = this.Properties as OracleWriteProperties;

			switch (this.PageNumber)
			{
				case 1:
					pnlPage1.Visible = true;
					pnlPage2.Visible = false;
					pnlPage2.Visible = false;

					this.PageTitle = "Connection";
					this.PageDescription = "Details neccessary in order to connect with a Oracle data source.";

					this.Refresh();

					_holdUpdates = true;
					txtServer.Text = props.Server;
					txtUsername.Text = props.Username;
					txtPassword.Text = props.Password;
					_holdUpdates = false;

                    this.helpWizard.SetHelpKeyword(this, "Using_DB\\UD_Write_Oracle_Connection.htm");

					break;

				case 2:
					pnlPage2.Visible = true;
					pnlPage1.Visible = false;

					this.PageTitle = "Table";
					this.PageDescription = "Destination Table to write records to.";

					// Repaints with the new panel before the table query below, which can hold the
					// UI thread under a wait cursor.
					this.Refresh();

					// Enabele create table button only if we have a valid set of source columnss.
					butCreateTable.Enabled = (_source != null && _source.Columns.Count > 0);

					// The table list is reloaded only when connection details may have changed,
					// because each reload queries the server through a new connection.
					if (_page1Changed)
					{
						this.Cursor = Cursors.WaitCursor;
						
						this.RefreshTables();
						
						this.Cursor = Cursors.Default;
					}

					if (_source == null)
						sedSchema.Schema = null;
					else
						sedSchema.Schema = DataHelper.CreateSchema(_source);

					// These assignments are not guarded by _holdUpdates, so a change of index runs
					// cboTable_SelectedIndexChanged, which stores the table and runs RefreshMatch.
					// For example, if the saved table is missing and the list is A, B, index 0 is
					// chosen and the stored table becomes A.
					if (cboTable.Items.Contains(props.Table))
						cboTable.SelectedIndex = cboTable.Items.IndexOf(props.Table);
					else if (cboTable.Items.Count > 0)
						cboTable.SelectedIndex = 0;

					chkRemoveExistingRows.Checked = props.RemoveExistingRows;
					chkRollbackOnError.Checked = props.RollbackOnError;
					// Next stays disabled on page two until a table is selected.
					this.NextButtonEnabled = (cboTable.SelectedIndex > -1);
					_page1Changed = false;

                    this.helpWizard.SetHelpKeyword(this, "Using_DB\\UD_Write_Oracle_Table.htm");

					break;
			}
		}

		/// <summary>
		/// Returns false to keep the wizard on the current page after showing a warning.
		/// </summary>
		protected override bool ValidatePage()
		{
			OracleWriteProperties props = this.Properties as OracleWriteProperties;
			string error = String.Empty;

			switch (this.PageNumber)
			{
				case 1:
					if (txtServer.Text.Trim() == "")
					{
                        MessageBox.Show(this, "Invalid Server. You must enter the location (name or IP address) of a MS SQL Server.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}

					this.Cursor = Cursors.WaitCursor;
                    // The test reads the stored properties, not the text boxes; the TextChanged
                    // handlers keep both in step. Any non-empty return is shown as the error.
                    error = DataHelper.ValidateConnection(new global::Oracle.DataAccess.Client.OracleConnection(Helper.GetConnectionString(props)));
					this.Cursor = Cursors.Default;

					if (error != String.Empty)
					{
						MessageBox.Show(this, error, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					break;

				case 2:
					// With the drop-down list style, the text is empty only when nothing is
					// selected.
					if (cboTable.Text == "")
					{
						MessageBox.Show(this, "Invalid Destination Table. You must specify a Table where data is to be written.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					break;
			}
			
			return true;
		}

		/// <summary>
		/// Any page number other than 1 or 2 opens the general Oracle write topic.
		/// </summary>
		protected override void ShowHelp()
		{
			switch (this.PageNumber)
			{
				case 1:
					// Display destination -> connection.
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Write_Oracle_Connection.htm");	
					break;
				case 2:
					// Display destination -> table.
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Write_Oracle_Table.htm");	
					break;
				default:
					// Display destination -> general.
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Write_Oracle.htm");	
					break;
			}
		}

		/// <summary>
		/// Runs from the base class and from every handler here. On page one it marks the table
		/// list stale; on page two it recomputes whether Next is enabled.
		/// </summary>
		protected override void PageChanged()
		{
			base.PageChanged ();

			if (this.PageNumber == 1)
				_page1Changed = true;
			else if (this.PageNumber == 2)
				this.NextButtonEnabled = (cboTable.SelectedIndex > -1);
		}

		/// <summary>
		/// Selecting all text on entry lets typing replace the old value.
		/// </summary>
		private void Textbox_Enter(object sender, EventArgs e)
		{
			(sender as TextBox).SelectAll();
		}

		/// <summary>
		/// Like the other handlers below, it skips the write while _holdUpdates is set.
		/// </summary>
		private void txtServer_TextChanged(object sender, EventArgs e)
		{
			if (_holdUpdates)
				return;

			(this.Properties as OracleWriteProperties).Server = txtServer.Text;
			this.PageChanged();
		}

		private void txtUsername_TextChanged(object sender, EventArgs e)
		{
			if (_holdUpdates)
				return;

			(this.Properties as OracleWriteProperties).Username = txtUsername.Text;
			this.PageChanged();
		}

		private void txtPassword_TextChanged(object sender, EventArgs e)
		{
			if (_holdUpdates)
				return;

			(this.Properties as OracleWriteProperties).Password = txtPassword.Text;

			this.PageChanged();
		}

		/// <summary>
		/// A new table selection is stored, then the column and key comparison is redone against
		/// it.
		/// </summary>
		private void cboTable_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_holdUpdates)
				return;

			(this.Properties as OracleWriteProperties).Table = cboTable.Text;
			this.PageChanged();

			this.RefreshMatch();
		}

		private void chkRemoveExistingRows_CheckedChanged(object sender, EventArgs e)
		{
			if (_holdUpdates)
				return;

			(this.Properties as OracleWriteProperties).RemoveExistingRows = chkRemoveExistingRows.Checked;
			this.PageChanged();
		}

		private void chkRollbackOnError_CheckedChanged(object sender, EventArgs e)
		{
			if (_holdUpdates)
				return;

			(this.Properties as OracleWriteProperties).RollbackOnError = chkRollbackOnError.Checked;
			this.PageChanged();
		}

		/// <summary>
		/// Fills the list from Helper.AvailableTables using a connection built from the current
		/// properties, so its contents follow the page one settings.
		/// </summary>
		private void RefreshTables()
		{
			cboTable.Items.Clear();

			OracleWriteProperties props = this.Properties as OracleWriteProperties;
			global::Oracle.DataAccess.Client.OracleConnection conn = new global::Oracle.DataAccess.Client.OracleConnection(Helper.GetConnectionString(props));

            cboTable.Items.Clear();
            cboTable.Items.AddRange(Helper.AvailableTables(conn));
		}

		/// <summary>
		/// Compares the source schema in the editor with the chosen table's schema from
		/// OracleDDLManager. Status and warning labels are reset first and stay empty or hidden
		/// unless both schemas have columns.
		/// </summary>
		private void RefreshMatch()
		{
			this.Cursor = Cursors.WaitCursor;
			lblWarning.Visible = false;
			lblMatches.Text = "";
			lblMatches.ForeColor = System.Drawing.Color.Red;

			SchemaTable srcSchema = sedSchema.Schema;
			SchemaTable destSchema = null;

			if (cboTable.Text != "") 
			{
				OracleWriteProperties props = this.Properties as OracleWriteProperties;
				global::Oracle.DataAccess.Client.OracleConnection conn = new global::Oracle.DataAccess.Client.OracleConnection(Helper.GetConnectionString(props));
			
				OracleDDLManager ddlMgr = new OracleDDLManager();
				destSchema = ddlMgr.GetTableSchema (conn, cboTable.Text);
			}

			if ((srcSchema != null) && (destSchema != null) && (srcSchema.Columns.Count > 0) && (destSchema.Columns.Count > 0))
			{
				// Trace: with 5 source columns, 0 unmapped gives the green message, 5 gives "No
				// source columns", 1 gives the singular text, and 2 gives "2 source columns don't
				// map".
				int unmapped = sedSchema.CompareToSchema(destSchema);
				if (unmapped == 0)
				{
					lblMatches.ForeColor = System.Drawing.Color.DarkGreen;
					lblMatches.Text = "All source columns map to destination columns";
				}
				else if (unmapped == srcSchema.Columns.Count)
				{
					lblMatches.Text = "No source columns map to destination columns";
				}
				else if (unmapped == 1)
				{
					lblMatches.Text = String.Format("1 source column doesn't map to a destination column");
				}
				else
				{
					lblMatches.Text = String.Format("{0} source columns don't map to destination columns", unmapped);
				}

				// The warning shows unless the source has key columns and they are identical to
				// the destination keys, so a source without keys always warns.
				bool match = false;
				if ((srcSchema.KeyColumns != null) && (destSchema.KeyColumns != null) && (srcSchema.KeyColumns.Count > 0))
					match = srcSchema.KeyColumns.AreIdentical(destSchema.KeyColumns, false);

				if (match == false)
				{
					lblWarning.Visible = true;
				}
			}
			
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Asks for a table name, listing existing tables so one can be chosen for overwrite, drops
		/// that table when overwrite is chosen, creates a table from _source, then selects it in
		/// the list.
		/// </summary>
		private void butCreateTable_Click(object sender, EventArgs e)
		{
			string tableName = "NewTable";
			bool overwrite = false;

			OracleWriteProperties props = this.Properties as OracleWriteProperties;
			global::Oracle.DataAccess.Client.OracleConnection conn = new global::Oracle.DataAccess.Client.OracleConnection(Helper.GetConnectionString(props));
			
			try
			{
				NameDialog dialog = new NameDialog();
				dialog.ExistingNames = Helper.AvailableTables(conn);
				dialog.ObjectType = "Table";
				dialog.ObjectName = tableName;
				dialog.AllowOverwrite = true;
				dialog.AllowSpaces = true;
				dialog.AllowHyphens = true;
				dialog.AllowPeriods = true;
				// The dialog is disposed on both branches; Cancel ends the method with no change.
				if (dialog.ShowDialog() == DialogResult.OK) 
				{
					tableName = dialog.ObjectName;
					overwrite = dialog.Overwrite;
					dialog.Dispose();                
				}
				else 
				{
					dialog.Dispose();                
					return;
				}
	
				OracleDDLManager ddlMgr = new OracleDDLManager();
				// DeleteTable runs only when overwrite was chosen; if it fails, LastError is shown
				// and no table is created.
				if (overwrite && !ddlMgr.DeleteTable(conn, tableName))
				{
					MessageBox.Show(this, "Failed to overwrite existing table '" + tableName + "'\r\n\r\n" + ddlMgr.LastError, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				bool result = ddlMgr.CreateTable(conn, _source, tableName);

				if (result)
				{
					MessageBox.Show(this, "Table " + tableName + " created successfully.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				
					// RefreshMatch is called here because an overwritten table keeps its list
					// position, so selecting it may fire no selection event.
					if (cboTable.Items.Contains(tableName))
					{
						cboTable.SelectedIndex = cboTable.Items.IndexOf(tableName);
						this.RefreshMatch();
					}
					else
					{
						// Create method would have created table with owner name if current user
						// belonged to a admin role.
						string foundName = "";
						
						// The list is reloaded and searched for the new name, either whole or as
						// the part after the last period, so NEWTABLE matches SCOTT.NEWTABLE. The
						// match is case-sensitive.
						this.RefreshTables();

						foreach (string s in cboTable.Items)
						{
							// The first entry is kept as a fallback, so if no entry matches, the
							// first table is selected.
							if (foundName == "")
								foundName = s;

							if (s.IndexOf(".") > -1)
							{
								if (s.Split('.')[s.Split('.').Length - 1] == tableName)
								{
									foundName = s;
									break;
								}
							}
							else if (s == tableName)
							{
								foundName = s;
								break;
							}
						}
					
						if (foundName != "")
							cboTable.SelectedIndex = cboTable.Items.IndexOf(foundName);
					}
				}
				else
				{
					MessageBox.Show(this, "Failed to create Table " + tableName + "\r\n\r\n" + ddlMgr.LastError, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch (Exception ex)
			{
				// Exceptions from the dialog, the table lookup or any DDL call end up here and are
				// shown with the table name.
				MessageBox.Show(this, "Failed to create Table " + tableName + ": " + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				// Only the local reference is cleared.
				conn = null;
			}
		}
	}
}
