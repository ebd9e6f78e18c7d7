/*
 * Collects the settings for writing rows into an MS Access table: a database file with optional
 * login, system database and database password, then a destination table, and whether existing
 * rows are deleted first. Each control edit is copied into the MSAccessWriteProperties held in
 * Properties and then calls PageChanged, which marks the table list as stale only while page 1 is
 * showing. Displaying page 2 reloads a stale list from the database and shows the source DataTable
 * as a read-only schema. Selecting a table then compares that schema with the destination's
 * columns and keys through RefreshMatch. ValidatePage opens a test connection before page 1 can be
 * left, and two buttons create either a new database file or a table shaped like the source.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.IO;
using ADOX;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Dialogs;
using Vallerio.DataSlave.UI.Wizard;

namespace Vallerio.DataSlave.TableFunctions.MSAccess
{
	/// <summary>
	/// Two-page wizard that fills an MSAccessWriteProperties. Page 1 holds the connection details
	/// and page 2 holds the destination table. Every edit is written straight into Properties, so
	/// Properties always matches what the controls show.
	/// </summary>
	public class MSAccessWritePropertiesWizard : WizardDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Source rows whose shape is shown on page 2 and copied by the create-table button; it may
		/// be null, which clears the schema view and keeps that button disabled.
		/// </summary>
		private DataTable _source;
		/// <summary>
		/// Starts true so the first visit to page 2 loads the table list. PageChanged sets it back
		/// to true whenever an edit happens while page 1 is showing.
		/// </summary>
		private bool _page1Changed = true;

		private System.Windows.Forms.Panel pnlPage1;
		private System.Windows.Forms.GroupBox grpPage1Advanced;
		private System.Windows.Forms.TextBox txtDatabasePassword;
		private System.Windows.Forms.Label lblDatabasePassword;
		private System.Windows.Forms.Button butBrowseSystemDatabase;
		private System.Windows.Forms.TextBox txtSystemDatabase;
		private System.Windows.Forms.Label lblSystemDatabase;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.TextBox txtUsername;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.TextBox txtDatabase;
		private System.Windows.Forms.Label lblDatabase;
		private System.Windows.Forms.Button butBrowseDatabase;
		private System.Windows.Forms.OpenFileDialog ofdBrowse;
		private System.Windows.Forms.Panel pnlPage2;
		private System.Windows.Forms.Label lblTable;
		private System.Windows.Forms.ComboBox cboTable;
		private System.Windows.Forms.Label lblWarning;
		private System.Windows.Forms.Button butCreateTable;
		private System.Windows.Forms.Button butCreate;
		private SaveFileDialog sfdSaveAs;
		private System.Windows.Forms.Label lblCreate;
		private Label lblSourceSchema;
		private SchemaEditor2 sedSchema;
		private Label lblMatches;
		private CheckBox chkRemoveExistingRows;

		/// <summary>
		/// InitializeComponent runs first so the controls exist, then Properties is replaced with
		/// an empty settings object; the designer code sets no text box text, so no TextChanged
		/// handler runs before Properties exists.
		/// </summary>
		public MSAccessWritePropertiesWizard(DataTable source)
		{
			_source = source;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Properties = new MSAccessWriteProperties();
			TotalPages = 2;

			// The help file and start topic are set only when help is enabled; DisplayPage later
			// swaps the keyword for the topic of the current page.
			if (Preferences.HelpEnabled)
			{
				helpWizard.HelpNamespace = Runtime.ApplicationFolder + "\\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this, "Reference.htm");
				helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; the controls and dialogs it does not
			// hold go through the base class disposal.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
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
			this.butCreate = new System.Windows.Forms.Button();
			this.grpPage1Advanced = new System.Windows.Forms.GroupBox();
			this.txtDatabasePassword = new System.Windows.Forms.TextBox();
			this.lblDatabasePassword = new System.Windows.Forms.Label();
			this.butBrowseSystemDatabase = new System.Windows.Forms.Button();
			this.txtSystemDatabase = new System.Windows.Forms.TextBox();
			this.lblSystemDatabase = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.txtUsername = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblUsername = new System.Windows.Forms.Label();
			this.txtDatabase = new System.Windows.Forms.TextBox();
			this.lblDatabase = new System.Windows.Forms.Label();
			this.butBrowseDatabase = new System.Windows.Forms.Button();
			this.lblCreate = new System.Windows.Forms.Label();
			this.ofdBrowse = new System.Windows.Forms.OpenFileDialog();
			this.pnlPage2 = new System.Windows.Forms.Panel();
			this.chkRemoveExistingRows = new System.Windows.Forms.CheckBox();
			this.lblSourceSchema = new System.Windows.Forms.Label();
			this.sedSchema = new Vallerio.DataSlave.UI.Controls.SchemaEditor2();
			this.butCreateTable = new System.Windows.Forms.Button();
			this.lblWarning = new System.Windows.Forms.Label();
			this.cboTable = new System.Windows.Forms.ComboBox();
			this.lblTable = new System.Windows.Forms.Label();
			this.lblMatches = new System.Windows.Forms.Label();
			this.sfdSaveAs = new System.Windows.Forms.SaveFileDialog();
			this.pnlPage1.SuspendLayout();
			this.grpPage1Advanced.SuspendLayout();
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
			this.pnlPage1.Controls.Add(this.butCreate);
			this.pnlPage1.Controls.Add(this.grpPage1Advanced);
			this.pnlPage1.Controls.Add(this.txtDatabase);
			this.pnlPage1.Controls.Add(this.lblDatabase);
			this.pnlPage1.Controls.Add(this.butBrowseDatabase);
			this.pnlPage1.Controls.Add(this.lblCreate);
			this.pnlPage1.Location = new System.Drawing.Point(0, 72);
			this.pnlPage1.Name = "pnlPage1";
			this.pnlPage1.Size = new System.Drawing.Size(520, 264);
			this.pnlPage1.TabIndex = 18;
			// 
			// butCreate
			// 
			this.butCreate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butCreate.Location = new System.Drawing.Point(8, 232);
			this.butCreate.Name = "butCreate";
			this.butCreate.Size = new System.Drawing.Size(128, 23);
			this.butCreate.TabIndex = 26;
			this.butCreate.Text = "&Create Database";
			this.butCreate.Click += new System.EventHandler(this.butCreate_Click);
			// 
			// grpPage1Advanced
			// 
			this.grpPage1Advanced.Controls.Add(this.txtDatabasePassword);
			this.grpPage1Advanced.Controls.Add(this.lblDatabasePassword);
			this.grpPage1Advanced.Controls.Add(this.butBrowseSystemDatabase);
			this.grpPage1Advanced.Controls.Add(this.txtSystemDatabase);
			this.grpPage1Advanced.Controls.Add(this.lblSystemDatabase);
			this.grpPage1Advanced.Controls.Add(this.txtPassword);
			this.grpPage1Advanced.Controls.Add(this.txtUsername);
			this.grpPage1Advanced.Controls.Add(this.lblPassword);
			this.grpPage1Advanced.Controls.Add(this.lblUsername);
			this.grpPage1Advanced.Location = new System.Drawing.Point(8, 56);
			this.grpPage1Advanced.Name = "grpPage1Advanced";
			this.grpPage1Advanced.Size = new System.Drawing.Size(504, 168);
			this.grpPage1Advanced.TabIndex = 25;
			this.grpPage1Advanced.TabStop = false;
			this.grpPage1Advanced.Text = "Advanced";
			// 
			// txtDatabasePassword
			// 
			this.txtDatabasePassword.Location = new System.Drawing.Point(8, 136);
			this.txtDatabasePassword.Name = "txtDatabasePassword";
			this.txtDatabasePassword.PasswordChar = '*';
			this.txtDatabasePassword.Size = new System.Drawing.Size(168, 21);
			this.txtDatabasePassword.TabIndex = 24;
			this.txtDatabasePassword.TextChanged += new System.EventHandler(this.txtDatabasePassword_TextChanged);
			this.txtDatabasePassword.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblDatabasePassword
			// 
			this.lblDatabasePassword.Location = new System.Drawing.Point(8, 120);
			this.lblDatabasePassword.Name = "lblDatabasePassword";
			this.lblDatabasePassword.Size = new System.Drawing.Size(136, 16);
			this.lblDatabasePassword.TabIndex = 23;
			this.lblDatabasePassword.Text = "Database Password";
			// 
			// butBrowseSystemDatabase
			// 
			this.butBrowseSystemDatabase.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butBrowseSystemDatabase.Location = new System.Drawing.Point(472, 40);
			this.butBrowseSystemDatabase.Name = "butBrowseSystemDatabase";
			this.butBrowseSystemDatabase.Size = new System.Drawing.Size(24, 20);
			this.butBrowseSystemDatabase.TabIndex = 22;
			this.butBrowseSystemDatabase.Text = "...";
			this.butBrowseSystemDatabase.Click += new System.EventHandler(this.butBrowseSystemDatabase_Click);
			// 
			// txtSystemDatabase
			// 
			this.txtSystemDatabase.Location = new System.Drawing.Point(8, 40);
			this.txtSystemDatabase.Name = "txtSystemDatabase";
			this.txtSystemDatabase.Size = new System.Drawing.Size(464, 21);
			this.txtSystemDatabase.TabIndex = 21;
			this.txtSystemDatabase.TextChanged += new System.EventHandler(this.txtSystemDatabase_TextChanged);
			this.txtSystemDatabase.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblSystemDatabase
			// 
			this.lblSystemDatabase.Location = new System.Drawing.Point(8, 24);
			this.lblSystemDatabase.Name = "lblSystemDatabase";
			this.lblSystemDatabase.Size = new System.Drawing.Size(152, 16);
			this.lblSystemDatabase.TabIndex = 20;
			this.lblSystemDatabase.Text = "System Database";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(192, 88);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(168, 21);
			this.txtPassword.TabIndex = 19;
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			this.txtPassword.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// txtUsername
			// 
			this.txtUsername.Location = new System.Drawing.Point(8, 88);
			this.txtUsername.Name = "txtUsername";
			this.txtUsername.Size = new System.Drawing.Size(168, 21);
			this.txtUsername.TabIndex = 17;
			this.txtUsername.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
			this.txtUsername.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(192, 72);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(112, 16);
			this.lblPassword.TabIndex = 18;
			this.lblPassword.Text = "Password";
			// 
			// lblUsername
			// 
			this.lblUsername.Location = new System.Drawing.Point(8, 72);
			this.lblUsername.Name = "lblUsername";
			this.lblUsername.Size = new System.Drawing.Size(112, 16);
			this.lblUsername.TabIndex = 16;
			this.lblUsername.Text = "Username";
			// 
			// txtDatabase
			// 
			this.txtDatabase.Location = new System.Drawing.Point(8, 24);
			this.txtDatabase.Name = "txtDatabase";
			this.txtDatabase.Size = new System.Drawing.Size(480, 21);
			this.txtDatabase.TabIndex = 14;
			this.txtDatabase.TextChanged += new System.EventHandler(this.txtDatabase_TextChanged);
			this.txtDatabase.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblDatabase
			// 
			this.lblDatabase.Location = new System.Drawing.Point(8, 8);
			this.lblDatabase.Name = "lblDatabase";
			this.lblDatabase.Size = new System.Drawing.Size(152, 16);
			this.lblDatabase.TabIndex = 13;
			this.lblDatabase.Text = "Database";
			// 
			// butBrowseDatabase
			// 
			this.butBrowseDatabase.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butBrowseDatabase.Location = new System.Drawing.Point(488, 24);
			this.butBrowseDatabase.Name = "butBrowseDatabase";
			this.butBrowseDatabase.Size = new System.Drawing.Size(24, 20);
			this.butBrowseDatabase.TabIndex = 15;
			this.butBrowseDatabase.Text = "...";
			this.butBrowseDatabase.Click += new System.EventHandler(this.butBrowseDatabase_Click);
			// 
			// lblCreate
			// 
			this.lblCreate.Location = new System.Drawing.Point(144, 228);
			this.lblCreate.Name = "lblCreate";
			this.lblCreate.Size = new System.Drawing.Size(368, 32);
			this.lblCreate.TabIndex = 27;
			this.lblCreate.Text = "Creates a new MS Access database, using above entered details - including advance" +
				"d settings.";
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
			this.pnlPage2.Location = new System.Drawing.Point(0, 72);
			this.pnlPage2.Name = "pnlPage2";
			this.pnlPage2.Size = new System.Drawing.Size(520, 264);
			this.pnlPage2.TabIndex = 19;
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
			// butCreateTable
			// 
			this.butCreateTable.Enabled = false;
			this.butCreateTable.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butCreateTable.Location = new System.Drawing.Point(360, 232);
			this.butCreateTable.Name = "butCreateTable";
			this.butCreateTable.Size = new System.Drawing.Size(152, 24);
			this.butCreateTable.TabIndex = 2;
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
			// MSAccessWritePropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.pnlPage1);
			this.Controls.Add(this.pnlPage2);
			this.Name = "MSAccessWritePropertiesWizard";
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlPage2, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.pnlPage1.ResumeLayout(false);
			this.pnlPage1.PerformLayout();
			this.grpPage1Advanced.ResumeLayout(false);
			this.grpPage1Advanced.PerformLayout();
			this.pnlPage2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Shows the panel for the current PageNumber and loads its controls from Properties; a
		/// page number other than 1 or 2 leaves the form unchanged.
		/// </summary>
		protected override void DisplayPage()
		{
			switch (this.PageNumber)
			{
				case 1:
					// databases
					pnlPage1.Visible = true;
					pnlPage2.Visible = false;
				
					this.PageTitle = "Connection";
					this.PageDescription = "Details neccessary in order to connect with an MS Access Database.";
					// Refresh repaints the new title and panel at once, so on page 2 they are
					// visible before the table list, which may be slow, is loaded on the UI
					// thread.
					this.Refresh();

					// Assigning these texts raises their TextChanged handlers. Those write the
					// same values back and call PageChanged while on page 1, which marks the table
					// list for reload.
					txtDatabase.Text = (Properties as MSAccessWriteProperties).Database;
					txtSystemDatabase.Text = (Properties as MSAccessWriteProperties).SystemDatabase;
					txtUsername.Text = (Properties as MSAccessWriteProperties).Username;
					txtPassword.Text = (Properties as MSAccessWriteProperties).Password;
					txtDatabasePassword.Text = (Properties as MSAccessWriteProperties).DatabasePassword;
					
					helpWizard.SetHelpKeyword(this, "Getting_Started\\GS_Write_MSAccess_Connection.htm");
					break;
				case 2:
					// tables
					pnlPage2.Visible = true;
					pnlPage1.Visible = false;
				
					this.PageTitle = "Table";
					this.PageDescription = "Destination Table to write records to.";
					this.Refresh();
					
					// Building a matching table needs source columns to copy, so the button stays
					// off when there is no source or it has zero columns.
					butCreateTable.Enabled = DataHelper.CanCreateDatabaseTable && _source != null && _source.Columns.Count > 0;

					// Listing tables opens a connection, so the list is reloaded only when page 1
					// details may have changed since the last load.
					if (this._page1Changed)
					{
						this.Cursor = Cursors.WaitCursor;
						this.RefreshTables();
						this.Cursor = Cursors.Default;
					}
					// The schema is assigned before a table is selected. Selecting a table raises
					// SelectedIndexChanged, and RefreshMatch compares the table against
					// sedSchema.Schema, so that schema must already be current.
					if (_source == null)
					{
						// With no schema in the editor, RefreshMatch finds a null source schema
						// and shows no match result or warning.
						sedSchema.Schema = null;
					}
					else
					{
						sedSchema.Schema = DataHelper.CreateSchema(_source);
					}

					// Reselect the saved table if it still exists, otherwise fall back to the
					// first table. When the list is empty, nothing is selected and ValidatePage
					// stops the wizard on the empty table name.
					if (cboTable.Items.Contains((Properties as MSAccessWriteProperties).Table))
					{
						cboTable.SelectedIndex = cboTable.Items.IndexOf((Properties as MSAccessWriteProperties).Table);
					}
					else
					{
						if (cboTable.Items.Count > 0)
						{
							cboTable.SelectedIndex = 0;
						}
					}
					// The checkbox is loaded after the table selection; its handler writes the
					// same value back and calls PageChanged, which on page 2 does not touch the
					// reload flag.
					chkRemoveExistingRows.Checked = (Properties as MSAccessWriteProperties).RemoveExistingRows;
					// Cleared last, after the selection and checkbox handlers have run, so the
					// list is reloaded only if page 1 is edited again.
					this._page1Changed = false;

					helpWizard.SetHelpKeyword(this, "Getting_Started\\GS_Write_MSAccess_Table.htm");
					break;
			}
		}

		/// <summary>
		/// Returning false keeps the user on the current page after the message is shown; any page
		/// number other than 1 or 2 always passes.
		/// </summary>
		protected override bool ValidatePage()
		{
			MSAccessWriteProperties properties = Properties as MSAccessWriteProperties;
			string message = string.Empty;
			switch (PageNumber)
			{
				case 1:
					// Only emptiness is checked here. Whether the file opens is left to the
					// connection test that follows.
					if (txtDatabase.Text == string.Empty)
					{
						MessageBox.Show(this, "Invalid Database. You must select a valid MS Access Database.",
							this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return false;
					}
					this.Cursor = Cursors.WaitCursor;
					// Reads Properties rather than the text boxes. The TextChanged handlers keep
					// the two in step.
					message = DataHelper.ValidateConnection(Helper.GetConnection(
						properties.Database, properties.Username, properties.Password,properties.SystemDatabase,properties.DatabasePassword));
					this.Cursor = Cursors.Default;
					// ValidateConnection signals success with an empty string; any other text is
					// the error shown to the user.
					if (message != string.Empty)
					{
						MessageBox.Show(this, message,
							this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return false;
					}
					break;
				case 2:
					// The combo box is a drop-down list, so its text is empty only when nothing is
					// selected, for example when the database holds no tables.
					if (cboTable.Text == string.Empty)
					{
						MessageBox.Show(this, "Invalid Destination Table. You must specify a Table where data is to be written.",
							this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return false;
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// Picks the help topic for the current page, and falls back to the general MS Access write
		/// topic for any other page number.
		/// </summary>
		protected override void ShowHelp() 
		{
			switch (this.PageNumber)
			{
				case 1:
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Getting_Started\\GS_Write_MSAccess_Connection.htm");
					break;
				case 2:
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Getting_Started\\GS_Write_MSAccess_Table.htm");
					break;
				default:
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Getting_Started\\GS_Write_MSAccess.htm");
					break;
			}
		}
		#endregion

		/// <summary>
		/// The base behaviour runs first. Edits on page 2, such as choosing a table or ticking the
		/// checkbox, leave the table list valid, so only page 1 edits force a reload.
		/// </summary>
		protected override void PageChanged()
		{
			base.PageChanged ();
			if (this.PageNumber == 1)
			{
				this._page1Changed = true;
			}
		}

		#region Private Methods

		private void butBrowseDatabase_Click(object sender, System.EventArgs e)
		{
			// The first filter covers the three Access file extensions, and the second lets any
			// file be chosen.
			ofdBrowse.Filter = "MS Access Databases (*.mdb;*.mde;*.accdb)|*.mdb;*.mde;*.accdb|All Files(*.*)|*.*";
			// Starts in the folder last used, and the folder chosen here is remembered for the
			// next browse.
			if (Helper.LastSaveFolder != string.Empty)
			{
				ofdBrowse.InitialDirectory = Helper.LastSaveFolder;
			}

			if (ofdBrowse.ShowDialog(this) == DialogResult.OK)
			{
				txtDatabase.Text = ofdBrowse.FileName;
				Helper.LastSaveFolder = Path.GetDirectoryName(ofdBrowse.FileName);
			}
			// Focus returns to the text box whether the dialog was accepted or cancelled, and
			// Textbox_Enter then selects its whole text.
			txtDatabase.Focus();
		}

		private void butBrowseSystemDatabase_Click(object sender, System.EventArgs e)
		{
			// This shares ofdBrowse with the database browse, but it neither sets InitialDirectory
			// nor records LastSaveFolder, so the starting folder is whatever the dialog last held.
			ofdBrowse.Filter = "MS Access System Databases (*.mdw;*.mda)|*.mdw;*.mda";
			if (ofdBrowse.ShowDialog(this) == DialogResult.OK)
			{
				txtSystemDatabase.Text = ofdBrowse.FileName;
			}
			txtSystemDatabase.Focus();
		}
		
		/// <summary>
		/// Selects the whole text on entry, so typing replaces the old value.
		/// </summary>
		private void Textbox_Enter(object sender, System.EventArgs e)
		{
			(sender as TextBox).SelectAll();
		}

		/// <summary>
		/// Each of the five page 1 text handlers copies its box into the matching property and then
		/// calls PageChanged, so any change to connection details forces a fresh table list on the
		/// next visit to page 2.
		/// </summary>
		private void txtDatabase_TextChanged(object sender, System.EventArgs e)
		{
			(Properties as MSAccessWriteProperties).Database = txtDatabase.Text;
			PageChanged();
		}

		private void txtDatabasePassword_TextChanged(object sender, System.EventArgs e)
		{
			(Properties as MSAccessWriteProperties).DatabasePassword = txtDatabasePassword.Text;
			PageChanged();
		}

		private void txtPassword_TextChanged(object sender, System.EventArgs e)
		{
			(Properties as MSAccessWriteProperties).Password = txtPassword.Text;
			PageChanged();
		}

		private void txtSystemDatabase_TextChanged(object sender, System.EventArgs e)
		{
			(Properties as MSAccessWriteProperties).SystemDatabase = txtSystemDatabase.Text;
			PageChanged();
		}

		private void txtUsername_TextChanged(object sender, System.EventArgs e)
		{
			(Properties as MSAccessWriteProperties).Username = txtUsername.Text;
			PageChanged();
		}

		/// <summary>
		/// Selecting a different table rechecks how the source columns and keys map onto it.
		/// </summary>
		private void cboTable_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			(Properties as MSAccessWriteProperties).Table = cboTable.Text;
			// RefreshMatch opens a new connection to read the destination schema, so each change
			// of selection costs one database round trip.
			PageChanged();
			RefreshMatch();
		}

		private void chkRemoveExistingRows_CheckedChanged(object sender, System.EventArgs e)
		{
			(Properties as MSAccessWriteProperties).RemoveExistingRows = chkRemoveExistingRows.Checked;
			PageChanged();
		}

		/// <summary>
		/// Opens a connection first so the name dialog can list the existing tables. Choosing an
		/// existing name is allowed only as an overwrite, which drops that table before the new one
		/// is built from _source.
		/// </summary>
		private void butCreateTable_Click(object sender, System.EventArgs e)
		{
			string tableName = "NewTable";
			bool overwrite = false;
			MSAccessWriteProperties properties = Properties as MSAccessWriteProperties;
			OleDbConnection connection = Helper.GetConnection(properties.Database, properties.Username, properties.Password, properties.SystemDatabase, properties.DatabasePassword);

			try
			{
				// get tableName
				NameDialog dlgName = new NameDialog();
				dlgName.AllowOverwrite = true;
				dlgName.ExistingNames = DataHelper.AvailableTables(connection);
				dlgName.ObjectName = tableName;

				if (dlgName.ShowDialog() == DialogResult.OK)
				{
					tableName = dlgName.ObjectName;
					overwrite = dlgName.Overwrite;
					// The name dialog is disposed on both the accept and the cancel path;
					// cancelling returns before any table is touched.
					dlgName.Dispose();
				}
				else
				{
					dlgName.Dispose();
					return;
				}
				
				connection = Helper.GetConnection(properties.Database, properties.Username, properties.Password,properties.SystemDatabase,properties.DatabasePassword);
				MSAccessDDLManager mgr = new MSAccessDDLManager();
				if (overwrite)
				{
					// With overwrite chosen, the old table is dropped before the new one is
					// created. If the drop fails, creation is not attempted.
					if (!mgr.DeleteTable(connection, tableName))
					{
						MessageBox.Show(this, "Failed to overwrite existing table '" + tableName + "'",
							this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}
				}
				if (mgr.CreateTable(connection, _source, tableName))
				{
					MessageBox.Show(this, "Table " + tableName + " created successfully.",
						this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				else
				{
					MessageBox.Show(this, "Failed to create Table " + tableName +"\r\n\r\n" + mgr.LastError,
						this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
				
				// When the name is already listed, the selected index may not change and no event
				// fires, so the match is refreshed explicitly. When the name is new, selecting it
				// raises SelectedIndexChanged, which refreshes the match.
				if (cboTable.Items.Contains(tableName))
				{
					cboTable.SelectedIndex = cboTable.Items.IndexOf(tableName);
					RefreshMatch();
				}
				else
				{
					cboTable.Items.Add(tableName);
					cboTable.SelectedIndex = cboTable.Items.IndexOf(tableName);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Failed to create Table " + tableName + ": " + ex.Message,
					this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			connection = null;
		}

		/// <summary>
		/// Creates an empty database file at the chosen path and points page 1 at it. Cancelling
		/// the save dialog only returns focus to the database box.
		/// </summary>
		private void butCreate_Click(object sender, System.EventArgs e)
		{
			sfdSaveAs.Filter = "MS Access Databases (*.mdb;*.accdb)|*.mdb;*.accdb";
			if (sfdSaveAs.ShowDialog(this) == DialogResult.OK)
			{
				try
				{
					try
					{
						// Any existing file is deleted first, because ADOX Catalog.Create fails
						// when the target file already exists. If the delete fails, the method
						// returns before anything is created.
						if (File.Exists(sfdSaveAs.FileName))
						{
							File.Delete(sfdSaveAs.FileName);
						}

					}
					catch (Exception ex)
					{
						MessageBox.Show(this, "Failed to overwrite existing database: " + ex.Message,
							"Create Database", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}
					
					// If Catalog.Create throws, the outer catch reports it, and txtDatabase keeps
					// its old path because the assignment below is skipped.
					ADOX.CatalogClass catalog = new ADOX.CatalogClass();
					// The connection string is built from the text boxes, so the new file gets the
					// username, password, system database and database password entered on page 1.
					catalog.Create(Helper.GetConnection(sfdSaveAs.FileName,txtUsername.Text,txtPassword.Text,txtSystemDatabase.Text, txtDatabasePassword.Text).ConnectionString);

					// Setting the path updates Properties.Database through TextChanged and marks
					// the table list for reload.
					txtDatabase.Text = sfdSaveAs.FileName;
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, "Failed to create new database: " + ex.Message,
						"Create Database", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
			txtDatabase.Focus();
		}

		/// <summary>
		/// Replaces the list contents with the table names read from the database given in
		/// Properties. Any previous selection is lost, and DisplayPage reselects a table
		/// afterwards.
		/// </summary>
		private void RefreshTables()
		{
			cboTable.Items.Clear();
			MSAccessWriteProperties properties = Properties as MSAccessWriteProperties;
			OleDbConnection connection = Helper.GetConnection(properties.Database, properties.Username, properties.Password, properties.SystemDatabase, properties.DatabasePassword);

			MSAccessDDLManager tableManager = new MSAccessDDLManager();

			cboTable.Items.Clear();
			cboTable.Items.AddRange(tableManager.GetTables(connection));
		}

		/// <summary>
		/// Shows how the source schema maps onto the selected destination table. For example, with
		/// five source columns and a comparison result of 2, the label reads "2 source columns
		/// don't map to destination columns". With a single source column and a result of 1, the
		/// equality check against the column count runs first, so "No source columns map" is shown
		/// instead of the one-column text.
		/// </summary>
		private void RefreshMatch()
		{
			// Resets the labels first, so no stale result stays visible when either schema is
			// missing or has no columns.
			this.Cursor = Cursors.WaitCursor;
			lblWarning.Visible = false;
			lblMatches.Text = "";
			lblMatches.ForeColor = Color.Red;

			SchemaTable sourceSchema = sedSchema.Schema;
			SchemaTable destSchema = null;

			// The destination schema is read only when a table is selected; otherwise it stays
			// null and the comparison below is skipped.
			if (cboTable.Text != string.Empty)
			{
				MSAccessWriteProperties properties = Properties as MSAccessWriteProperties;
				OleDbConnection connection = Helper.GetConnection(properties.Database, properties.Username, properties.Password, properties.SystemDatabase, properties.DatabasePassword);
				MSAccessDDLManager tableManager = new MSAccessDDLManager();
				destSchema = tableManager.GetTableSchema(connection, cboTable.Text);
			}

			if (sourceSchema != null && destSchema != null && sourceSchema.Columns.Count > 0 && destSchema.Columns.Count > 0)
			{
				// column mapping
				int result = sedSchema.CompareToSchema(destSchema);
				// A result of zero is the only case shown in green; every other outcome keeps the
				// red colour set at the top.
				if (result == 0)
				{
					lblMatches.ForeColor = Color.DarkGreen;
					lblMatches.Text = "All source columns map to destination columns";
				}
				else if (result == sourceSchema.Columns.Count)
				{
					lblMatches.Text = "No source columns map to destination columns";
				}
				else if (result == 1)
				{
					lblMatches.Text = string.Format("1 source column doesn't map to a destination column", result);
				}
				else
				{
					lblMatches.Text = string.Format("{0} source columns don't map to destination columns", result);
				}

				// key mapping
				bool keyMatches = false;
				// Keys count as matching only when the source has at least one key column and the
				// two key sets are identical. A source without keys therefore always shows the
				// duplicate-rows warning.
				if (sourceSchema.KeyColumns != null && destSchema.KeyColumns != null && sourceSchema.KeyColumns.Count > 0)
				{
					keyMatches = sourceSchema.KeyColumns.AreIdentical(destSchema.KeyColumns, false);
				}
				if(keyMatches == false)
				{
					lblWarning.Visible = true;
				}
			}
			

			// The cursor is restored on every path through the method, including the paths where
			// no comparison was made.
			this.Cursor = Cursors.Default;
		}

		#endregion
	}
}
