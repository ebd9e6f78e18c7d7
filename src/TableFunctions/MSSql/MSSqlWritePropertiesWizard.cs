/*
 * A three-page wizard that edits an MSSqlWriteProperties object: the connection on page 1, the
 * database on page 2, and the destination table and write options on page 3. Each control's change
 * handler copies its value into Properties and calls PageChanged, except while _holdUpdates is set
 * as DisplayPage fills the controls from the saved values. PageChanged marks the following page
 * stale through _page1Changed and _page2Changed, so DisplayPage queries the server for databases
 * or tables only after an earlier page was edited. Page 3 compares the source DataTable given to
 * the constructor with the chosen table. Pages 2 and 3 can create a database or a matching table
 * through MSSqlDDLManager, which shows the SQL for confirmation first.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using Vallerio.DataSlave;
using Vallerio.DataSlave.TableFunctions;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Wizard;
using Vallerio.DataSlave.UI.Dialogs;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.TableFunctions.MSSql
{
	/// <summary>
	/// The wizard edits the object held in Properties in place, so whatever it holds when a page is
	/// displayed is what the controls show.
	/// </summary>
	public class MSSqlWritePropertiesWizard : WizardDialog
	{
		private Panel pnlPage1;
		/// <summary>
		/// The source table whose schema page 3 shows and copies when creating a table; it may be
		/// null, which disables the create button and leaves the schema editor without a schema.
		/// </summary>
		private DataTable _source;
		/// <summary>
		/// While true, every change handler skips writing to the properties and raising
		/// PageChanged; the radio handlers still update the enabled state of the username and
		/// password fields.
		/// </summary>
		private bool _holdUpdates = false;
		/// <summary>
		/// Starts true so the first visit to page 2 always loads the database list.
		/// </summary>
		private bool _page1Changed = true;
		private RadioButton optUsernamePassword;
		private RadioButton optIntegratedSecurity;
		private TextBox txtPassword;
		private Label lblPassword;
		private Label lblUsername;
		private TextBox txtUsername;
		private TextBox txtServer;
		private Label lblServer;
		private Panel pnlPage3;
		private CheckBox chkRemoveExistingRows;
		private Label lblSourceSchema;
		private Vallerio.DataSlave.UI.Controls.SchemaEditor2 sedSchema;
		/// <summary>
		/// Starts true so the first visit to page 3 always loads the table list.
		/// </summary>
		private bool _page2Changed = true;
		private Button butCreateTable;
		private Label lblWarning;
		private ComboBox cboTable;
		private Label lblTable;
		private Label lblMatches;
		private Panel pnlPage2;
		private ComboBox cboDatabase;
		private Label label1;
		private CheckBox chkRollbackOnError;
		private Button butCreateDatabase;
		private CheckBox chkIdentityInserts;
		private NumericUpDown numTimeout;
		private Label lblTimeout;
		private System.Windows.Forms.NumericUpDown CommandTimeoutUpDown;
		private System.Windows.Forms.Label CommandTimeoutLabel;
		private System.ComponentModel.IContainer components = null;

		public MSSqlWritePropertiesWizard(DataTable source)
			: base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			_source = source;
			// Starts from the defaults, so a caller that wants to edit saved settings must replace
			// Properties after construction.
			this.Properties = new MSSqlWriteProperties();
			// Matches the three cases handled in DisplayPage, ValidatePage and PageChanged.
			this.TotalPages = 3;

			// The help file is wired up only when help is enabled; the per-page keywords set later
			// in DisplayPage refine the topic.
			if (Preferences.HelpEnabled)
			{
                helpWizard.HelpNamespace = Runtime.ApplicationFolder + @"\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this, @"Reference.htm");
				helpWizard.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			}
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
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows.Forms Designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			Vallerio.DataSlave.Schema.SchemaTable schemaTable1 = new Vallerio.DataSlave.Schema.SchemaTable();
			this.pnlPage1 = new System.Windows.Forms.Panel();
			this.numTimeout = new System.Windows.Forms.NumericUpDown();
			this.lblTimeout = new System.Windows.Forms.Label();
			this.optUsernamePassword = new System.Windows.Forms.RadioButton();
			this.optIntegratedSecurity = new System.Windows.Forms.RadioButton();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblUsername = new System.Windows.Forms.Label();
			this.txtUsername = new System.Windows.Forms.TextBox();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.lblServer = new System.Windows.Forms.Label();
			this.pnlPage3 = new System.Windows.Forms.Panel();
			this.chkIdentityInserts = new System.Windows.Forms.CheckBox();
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
			this.butCreateDatabase = new System.Windows.Forms.Button();
			this.cboDatabase = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.CommandTimeoutUpDown = new System.Windows.Forms.NumericUpDown();
			this.CommandTimeoutLabel = new System.Windows.Forms.Label();
			this.pnlPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numTimeout)).BeginInit();
			this.pnlPage3.SuspendLayout();
			this.pnlPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.CommandTimeoutUpDown)).BeginInit();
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
			this.pnlPage1.Controls.Add(this.CommandTimeoutUpDown);
			this.pnlPage1.Controls.Add(this.CommandTimeoutLabel);
			this.pnlPage1.Controls.Add(this.numTimeout);
			this.pnlPage1.Controls.Add(this.lblTimeout);
			this.pnlPage1.Controls.Add(this.optUsernamePassword);
			this.pnlPage1.Controls.Add(this.optIntegratedSecurity);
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
			// numTimeout
			// 
			this.numTimeout.Location = new System.Drawing.Point(8, 175);
			this.numTimeout.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
			this.numTimeout.Name = "numTimeout";
			this.numTimeout.Size = new System.Drawing.Size(117, 21);
			this.numTimeout.TabIndex = 38;
			this.numTimeout.ValueChanged += new System.EventHandler(this.numTimeout_ValueChanged);
			// 
			// lblTimeout
			// 
			this.lblTimeout.Location = new System.Drawing.Point(9, 156);
			this.lblTimeout.Name = "lblTimeout";
			this.lblTimeout.Size = new System.Drawing.Size(151, 16);
			this.lblTimeout.TabIndex = 37;
			this.lblTimeout.Text = "Connection Timeout";
			// 
			// optUsernamePassword
			// 
			this.optUsernamePassword.Location = new System.Drawing.Point(8, 80);
			this.optUsernamePassword.Name = "optUsernamePassword";
			this.optUsernamePassword.Size = new System.Drawing.Size(352, 24);
			this.optUsernamePassword.TabIndex = 33;
			this.optUsernamePassword.Text = "Use a specific username and password";
			this.optUsernamePassword.CheckedChanged += new System.EventHandler(this.optUsernamePassword_CheckedChanged);
			// 
			// optIntegratedSecurity
			// 
			this.optIntegratedSecurity.Location = new System.Drawing.Point(8, 56);
			this.optIntegratedSecurity.Name = "optIntegratedSecurity";
			this.optIntegratedSecurity.Size = new System.Drawing.Size(352, 24);
			this.optIntegratedSecurity.TabIndex = 32;
			this.optIntegratedSecurity.Text = "Use Windows NT integrated security";
			this.optIntegratedSecurity.CheckedChanged += new System.EventHandler(this.optIntegratedSecurity_CheckedChanged);
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(216, 128);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(168, 21);
			this.txtPassword.TabIndex = 29;
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			this.txtPassword.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(216, 112);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(112, 16);
			this.lblPassword.TabIndex = 28;
			this.lblPassword.Text = "Password";
			// 
			// lblUsername
			// 
			this.lblUsername.Location = new System.Drawing.Point(32, 112);
			this.lblUsername.Name = "lblUsername";
			this.lblUsername.Size = new System.Drawing.Size(112, 16);
			this.lblUsername.TabIndex = 26;
			this.lblUsername.Text = "Username";
			// 
			// txtUsername
			// 
			this.txtUsername.Location = new System.Drawing.Point(32, 128);
			this.txtUsername.Name = "txtUsername";
			this.txtUsername.Size = new System.Drawing.Size(168, 21);
			this.txtUsername.TabIndex = 27;
			this.txtUsername.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
			this.txtUsername.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(8, 24);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(504, 21);
			this.txtServer.TabIndex = 14;
			this.txtServer.TextChanged += new System.EventHandler(this.txtServer_TextChanged);
			this.txtServer.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblServer
			// 
			this.lblServer.Location = new System.Drawing.Point(8, 8);
			this.lblServer.Name = "lblServer";
			this.lblServer.Size = new System.Drawing.Size(152, 16);
			this.lblServer.TabIndex = 13;
			this.lblServer.Text = "Server";
			// 
			// pnlPage3
			// 
			this.pnlPage3.Controls.Add(this.chkIdentityInserts);
			this.pnlPage3.Controls.Add(this.chkRemoveExistingRows);
			this.pnlPage3.Controls.Add(this.lblSourceSchema);
			this.pnlPage3.Controls.Add(this.sedSchema);
			this.pnlPage3.Controls.Add(this.butCreateTable);
			this.pnlPage3.Controls.Add(this.lblWarning);
			this.pnlPage3.Controls.Add(this.cboTable);
			this.pnlPage3.Controls.Add(this.lblTable);
			this.pnlPage3.Controls.Add(this.lblMatches);
			this.pnlPage3.Controls.Add(this.chkRollbackOnError);
			this.pnlPage3.Location = new System.Drawing.Point(0, 72);
			this.pnlPage3.Name = "pnlPage3";
			this.pnlPage3.Size = new System.Drawing.Size(520, 264);
			this.pnlPage3.TabIndex = 21;
			// 
			// chkIdentityInserts
			// 
			this.chkIdentityInserts.Location = new System.Drawing.Point(290, 48);
			this.chkIdentityInserts.Name = "chkIdentityInserts";
			this.chkIdentityInserts.Size = new System.Drawing.Size(110, 24);
			this.chkIdentityInserts.TabIndex = 5;
			this.chkIdentityInserts.Text = "Identity Inserts";
			this.chkIdentityInserts.CheckedChanged += new System.EventHandler(this.chkIdentityInserts_CheckedChanged);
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
			this.lblWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblWarning.ForeColor = System.Drawing.Color.Red;
			this.lblWarning.Location = new System.Drawing.Point(8, 232);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new System.Drawing.Size(344, 32);
			this.lblWarning.TabIndex = 8;
			this.lblWarning.Text = "Warning! Primary Keys absent or do not match. Rows will be appended, possibly lead" +
                "ing to duplicate data.";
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
			this.lblMatches.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
			this.pnlPage2.Controls.Add(this.butCreateDatabase);
			this.pnlPage2.Controls.Add(this.cboDatabase);
			this.pnlPage2.Controls.Add(this.label1);
			this.pnlPage2.Location = new System.Drawing.Point(0, 72);
			this.pnlPage2.Name = "pnlPage2";
			this.pnlPage2.Size = new System.Drawing.Size(520, 263);
			this.pnlPage2.TabIndex = 22;
			// 
			// butCreateDatabase
			// 
			this.butCreateDatabase.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butCreateDatabase.Location = new System.Drawing.Point(8, 56);
			this.butCreateDatabase.Name = "butCreateDatabase";
			this.butCreateDatabase.Size = new System.Drawing.Size(128, 23);
			this.butCreateDatabase.TabIndex = 32;
			this.butCreateDatabase.Text = "&Create Database";
			this.butCreateDatabase.Click += new System.EventHandler(this.butCreateDatabase_Click);
			// 
			// cboDatabase
			// 
			this.cboDatabase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboDatabase.Location = new System.Drawing.Point(8, 24);
			this.cboDatabase.Name = "cboDatabase";
			this.cboDatabase.Size = new System.Drawing.Size(504, 23);
			this.cboDatabase.TabIndex = 31;
			this.cboDatabase.SelectedIndexChanged += new System.EventHandler(this.cboDatabase_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 16);
			this.label1.TabIndex = 30;
			this.label1.Text = "Database";
			// 
			// CommandTimeoutUpDown
			// 
			this.CommandTimeoutUpDown.Location = new System.Drawing.Point(142, 175);
			this.CommandTimeoutUpDown.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
			this.CommandTimeoutUpDown.Name = "CommandTimeoutUpDown";
			this.CommandTimeoutUpDown.Size = new System.Drawing.Size(114, 21);
			this.CommandTimeoutUpDown.TabIndex = 40;
			this.CommandTimeoutUpDown.ValueChanged += new System.EventHandler(this.CommandTimeoutUpDown_ValueChanged);
			// 
			// CommandTimeoutLabel
			// 
			this.CommandTimeoutLabel.Location = new System.Drawing.Point(140, 156);
			this.CommandTimeoutLabel.Name = "CommandTimeoutLabel";
			this.CommandTimeoutLabel.Size = new System.Drawing.Size(116, 16);
			this.CommandTimeoutLabel.TabIndex = 39;
			this.CommandTimeoutLabel.Text = "Command Timeout";
			// 
			// MSSqlWritePropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.pnlPage1);
			this.Controls.Add(this.pnlPage3);
			this.Controls.Add(this.pnlPage2);
			this.Name = "MSSqlWritePropertiesWizard";
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlPage2, 0);
			this.Controls.SetChildIndex(this.pnlPage3, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.pnlPage1.ResumeLayout(false);
			this.pnlPage1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numTimeout)).EndInit();
			this.pnlPage3.ResumeLayout(false);
			this.pnlPage2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.CommandTimeoutUpDown)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shows the panel for the current page and fills its controls from the properties. Pages 2
		/// and 3 query the server, but only when an earlier page has changed since they were last
		/// loaded.
		/// </summary>
		protected override void DisplayPage()
		{
			// Properties must hold an MSSqlWriteProperties; with any other object props is null
			// and the first access throws.
			MSSqlWriteProperties props = this.Properties as MSSqlWriteProperties;
			// Used only by page 2; page 3 builds its connections inside RefreshTables and
			// RefreshMatch.
			SqlConnection cn = null;

			switch (this.PageNumber)
			{
				case 1:
					pnlPage1.Visible = true;
					pnlPage2.Visible = false;
					pnlPage3.Visible = false;
					this.PageTitle = "Connection";
					this.PageDescription = "Details neccessary in order to connect with a MS SQL Server.";
					// Repaints the new page before the server is queried, so the user does not see
					// the old panel during the wait.
					this.Refresh();
					// Populating the controls raises their change handlers, and this flag stops
					// those handlers from writing back to the properties or raising PageChanged
					// while the saved values load.
					_holdUpdates = true;
					txtServer.Text = props.Server;
					// Checking one radio button unchecks the other, and both handlers run; with
					// updates held they only adjust which credential fields are enabled.
					if (props.IntegratedSecurity)
						optIntegratedSecurity.Checked = true;
					else
						optUsernamePassword.Checked = true;
					txtUsername.Text = props.Username;
					txtPassword.Text = props.Password;
					// NumericUpDown throws when the value lies outside its range, so the stored
					// timeout must be between zero and int.MaxValue.
					numTimeout.Value = props.Timeout;
                    CommandTimeoutUpDown.Value = props.CommandTimeout;
					_holdUpdates = false;
					this.helpWizard.SetHelpKeyword( this, @"Using_DB\UD_Write_SQL_Connection.htm" );
					break;
				case 2:
					pnlPage2.Visible = true;
					pnlPage1.Visible = false;
					pnlPage3.Visible = false;
					this.PageTitle = "Database";
					this.PageDescription = "Select the database who wish to write records to.";
					this.Refresh();
					// The connection string is built from the stored properties, which the page 1
					// handlers kept in step with the text boxes.
					cn = new SqlConnection(Helper.GetConnectionString(props));

					// The database list is reloaded only after the connection page was edited.
					// Otherwise the list from the last visit is kept.
					if (_page1Changed)
					{
						// A reloaded database list can leave a different selection, so page 3 must
						// reload its tables as well.
						_page2Changed = true;
						_holdUpdates = true;
						try
						{
							this.Cursor = Cursors.WaitCursor;
							// If the query throws, the empty catch leaves the list empty, no
							// database gets selected and Next stays disabled.
							cboDatabase.Items.Clear();
							cboDatabase.Items.AddRange(Helper.AvailableDatabases(cn));
						}
						catch (Exception) { }
						finally
						{
							// Runs after success and after failure alike, so a selection is
							// attempted even when the query failed.
							if (cboDatabase.Items.Contains(props.Database))
								cboDatabase.SelectedIndex = cboDatabase.Items.IndexOf(props.Database);
							else
							{
								// Updates are released before the first database is picked, so the
								// selection handler stores it in the properties. A database that
								// is already saved is reselected with updates still held, since
								// the properties already match.
								_holdUpdates = false;
								// With an empty list the index stays at -1.
								if (cboDatabase.Items.Count > 0)
									cboDatabase.SelectedIndex = 0;
							}

							this.Cursor = Cursors.Default;
						}
						// Released here as well, because the branch that reselects a saved
						// database keeps updates held.
						_holdUpdates = false;
					}

					// Page 2 is never checked in ValidatePage, so this line alone keeps the user
					// from moving on without a database.
					this.NextButtonEnabled = cboDatabase.SelectedIndex > -1;
					// Cleared here and set again by PageChanged whenever a connection field is
					// edited on page 1.
					_page1Changed = false;
					this.helpWizard.SetHelpKeyword( this, @"Using_DB\UD_Write_SQL_Database.htm" );
					break;
				case 3:
					pnlPage3.Visible = true;
					pnlPage2.Visible = false;
					pnlPage1.Visible = false;
					this.PageTitle = "Table";
					this.PageDescription = "Destination Table to write records to.";
					this.Refresh();
					// A matching table can only be built from a source that has at least one
					// column.
					butCreateTable.Enabled = (_source != null && _source.Columns.Count > 0);

					// Tables are reloaded only after the database selection changed on page 2 or
					// the database list was reloaded.
					if (_page2Changed)
					{
						// RefreshTables does not catch errors from the server, so a failed query
						// leaves this method early with the wait cursor still showing.
						this.Cursor = Cursors.WaitCursor;
						this.RefreshTables();
						this.Cursor = Cursors.Default;
					}

					//Schema
					sedSchema.Schema = (_source == null ? null : DataHelper.CreateSchema(_source));

					//Existing Table
					if (cboTable.Items.Contains(props.Table))
						cboTable.SelectedIndex = cboTable.Items.IndexOf(props.Table);
					else if (cboTable.Items.Count > 0)
						cboTable.SelectedIndex = 0;

					// These are set without holding updates, so each handler may store the same
					// value and raise PageChanged.
					chkRemoveExistingRows.Checked = props.RemoveExistingRows;
					// Rollback is checked by default because the properties constructor defaults
					// it to true.
					chkRollbackOnError.Checked = props.RollbackOnError;
					chkIdentityInserts.Checked = props.IdentityInserts;

					// Together with the combo's DropDownList style, an empty table list leaves
					// Next disabled.
					this.NextButtonEnabled = cboTable.SelectedIndex > -1;
					// Cleared only after the tables and selection are in place, so a later edit on
					// page 2 marks them stale again.
					_page2Changed = false;
					this.helpWizard.SetHelpKeyword( this, @"Using_DB\UD_Write_SQL_Table.htm" );
					break;
			}
		}

		/// <summary>
		/// Page 1 tests a live connection built from the stored properties, not from the text
		/// boxes. This depends on the change handlers having kept the two in sync. Page 2 needs no
		/// check here because Next is enabled only once a database is selected.
		/// </summary>
		protected override bool ValidatePage()
		{
			MSSqlWriteProperties props = this.Properties as MSSqlWriteProperties;
			// An empty string from ValidateConnection means the connection succeeded; any other
			// text is shown and keeps the user on page 1.
			string errorMessage = string.Empty;

			switch (this.PageNumber)
			{
				// Only the server name is checked locally; credentials are checked by the live
				// connection test below.
				case 1:
					//Server
					if (this.txtServer.Text.Trim() == "")
					{
						MessageBox.Show(this, "Invalid Server. You must enter the location (name or IP address) of a MS SQL Server.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}

					//Test Connection
					this.Cursor = Cursors.WaitCursor;
					// A new connection is built for the test, so nothing opened on earlier visits
					// is reused.
					errorMessage = DataHelper.ValidateConnection(new SqlConnection(Helper.GetConnectionString(props)));
					this.Cursor = Cursors.Default;
					if (errorMessage != string.Empty)
					{
						MessageBox.Show(this, errorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					break;
				// No case for page 2, since its Next button is enabled only when a database is
				// selected.
				case 3:
					// Checks the combo text instead of the index, so an empty table list blocks
					// Next.
					if (cboTable.Text == "")
					{
						MessageBox.Show(this, "Invalid Destination Table. You must specify a Table where data is to be written.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					break;
			}

			// Page 2 and any unlisted page pass without checks.
			return true;
		}

		/// <summary>
		/// Opens the same topics that DisplayPage assigns as help keywords for each page; any other
		/// page number falls back to the general topic.
		/// </summary>
		protected override void ShowHelp()
		{
			switch (this.PageNumber)
			{
				case 1:
					Help.ShowHelp( this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Write_SQL_Connection.htm" );
					break;
				case 2:
					Help.ShowHelp( this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Write_SQL_Database.htm" );
					break;
				case 3:
					Help.ShowHelp( this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Write_SQL_Table.htm" );
					break;
				default:
					Help.ShowHelp( this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Write_SQL.htm" );
					break;
			}
		}

		/// <summary>
		/// Marks the data of the following page as stale. An edit on page 1 forces page 2 to reload
		/// the databases, and an edit on page 2 forces page 3 to reload the tables.
		/// </summary>
		protected override void PageChanged()
		{
			// The base behaviour runs before the stale flags and the Next state are set for the
			// current page.
			base.PageChanged();

			switch (this.PageNumber)
			{
				case 1:
					_page1Changed = true;
					break;
				case 2:
					_page2Changed = true;
					// Re-evaluated on each edit so that deselecting or selecting a database
					// updates Next immediately.
					this.NextButtonEnabled = cboDatabase.SelectedIndex > -1;
					break;
				case 3:
					this.NextButtonEnabled = cboTable.SelectedIndex > -1;
					break;
			}
		}

		/// <summary>
		/// Attached only to the three text boxes, so the cast always yields a TextBox.
		/// </summary>
		private void Textbox_Enter(object sender, System.EventArgs e)
		{
			(sender as TextBox).SelectAll();
		}

		private void txtServer_TextChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(this.Properties as MSSqlWriteProperties).Server = txtServer.Text;
				// An edit on page 1 sets _page1Changed, so page 2 reloads its databases on the
				// next visit.
				this.PageChanged();
			}
		}

		private void txtUsername_TextChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(this.Properties as MSSqlWriteProperties).Username = txtUsername.Text;
				this.PageChanged();
			}
		}

		private void txtPassword_TextChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(this.Properties as MSSqlWriteProperties).Password = txtPassword.Text;
				this.PageChanged();
			}
		}

		/// <summary>
		/// Both radio buttons raise CheckedChanged when either one toggles. Each handler recomputes
		/// the same state, so the order in which they fire does not matter.
		/// </summary>
		private void optIntegratedSecurity_CheckedChanged(object sender, System.EventArgs e)
		{
			// Enabled is set before the hold check, so the credential fields track the radio
			// buttons even while DisplayPage loads values.
			lblUsername.Enabled = optUsernamePassword.Checked;
			txtUsername.Enabled = optUsernamePassword.Checked;
			lblPassword.Enabled = optUsernamePassword.Checked;
			txtPassword.Enabled = optUsernamePassword.Checked;

			if (!_holdUpdates)
			{
				(this.Properties as MSSqlWriteProperties).IntegratedSecurity = optIntegratedSecurity.Checked;
				this.PageChanged();
			}
		}

		private void optUsernamePassword_CheckedChanged(object sender, System.EventArgs e)
		{
			lblUsername.Enabled = optUsernamePassword.Checked;
			txtUsername.Enabled = optUsernamePassword.Checked;
			lblPassword.Enabled = optUsernamePassword.Checked;
			txtPassword.Enabled = optUsernamePassword.Checked;

			if (!_holdUpdates)
			{
				(this.Properties as MSSqlWriteProperties).IntegratedSecurity = optIntegratedSecurity.Checked;
				this.PageChanged();
			}
		}

		private void cboDatabase_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(this.Properties as MSSqlWriteProperties).Database = cboDatabase.Text;
				// Sets _page2Changed, so page 3 reloads its tables on the next visit.
				this.PageChanged();
			}
		}

		/// <summary>
		/// Setting the index with updates not held also lands here. Through this path, showing page
		/// 3 stores the table and refreshes the match.
		/// </summary>
		private void cboTable_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// When updates are held, neither the stored table nor the match labels change.
			if (!_holdUpdates)
			{
				(this.Properties as MSSqlWriteProperties).Table = cboTable.Text;
				this.PageChanged();

				//Refresh match
				this.RefreshMatch();
			}
		}

		private void chkRemoveExistingRows_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(this.Properties as MSSqlWriteProperties).RemoveExistingRows = chkRemoveExistingRows.Checked;
				this.PageChanged();
			}
		}

		private void chkRollbackOnError_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(this.Properties as MSSqlWriteProperties).RollbackOnError = chkRollbackOnError.Checked;
				this.PageChanged();
			}
		}

		private void chkIdentityInserts_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(this.Properties as MSSqlWriteProperties).IdentityInserts = chkIdentityInserts.Checked;
				this.PageChanged();
			}
		}

		/// <summary>
		/// Exceptions from the table query are not caught here; they reach the caller, which is
		/// DisplayPage or the catch in butCreateTable_Click.
		/// </summary>
		private void RefreshTables()
		{
			cboTable.Items.Clear();

			MSSqlWriteProperties props = this.Properties as MSSqlWriteProperties;
			// A new connection is built from the properties on every call, so a change of database
			// is picked up.
			SqlConnection cn = new SqlConnection(Helper.GetConnectionString(props));
			cboTable.Items.Clear();
			cboTable.Items.AddRange(Helper.AvailableTables(cn));
		}

		/// <summary>
		/// Compares the source schema with the selected table and sets the two red labels. The
		/// value from CompareToSchema is read as the number of unmapped source columns. For
		/// example, with 5 source columns, 0 shows the green text, 5 shows "No source columns", and
		/// 2 shows "2 source columns".
		/// </summary>
		private void RefreshMatch()
		{
			// Each call queries the server for the target schema, hence the wait cursor.
			this.Cursor = Cursors.WaitCursor;

			//Reset for default
			lblWarning.Visible = false;
			lblMatches.Text = "";
			lblMatches.ForeColor = Color.Red;

			//Read schema
			SchemaTable sourceTable = this.sedSchema.Schema;
			// Stays null when no table is selected, which skips the comparison and leaves both
			// labels cleared.
			SchemaTable targetTable = null;
			if (cboTable.Text != "")
			{
				MSSqlWriteProperties props = this.Properties as MSSqlWriteProperties;
				SqlConnection cn = new SqlConnection(Helper.GetConnectionString(props));
				MSSqlDDLManager ddl = new MSSqlDDLManager();
				// GetTableSchema returns null on failure, keeping the message in LastError; this
				// method does not show it, and the labels stay cleared.
				targetTable = ddl.GetTableSchema(cn, cboTable.Text);
			}

			//compare
			if (sourceTable != null && targetTable != null && sourceTable.Columns.Count > 0 && targetTable.Columns.Count > 0)
			{
				// Both schemas have at least one column here, so every branch below has something
				// to compare.
				int diff = this.sedSchema.CompareToSchema(targetTable);
				if (diff == 0)
				{
					lblMatches.ForeColor = Color.DarkGreen;
					lblMatches.Text = "All source columns map to destination columns";
				}
				else if (diff == sourceTable.Columns.Count)
					lblMatches.Text = "No source columns map to destination columns";
				else if (diff == 1)
					lblMatches.Text = string.Format("1 source column doesn't map to a destination column");
				else
					lblMatches.Text = string.Format("{0} source columns don't map to destination columns", diff);
					
				//Warn unless keys are identical
				bool keysIdentical = false;
				// A source with no key columns counts as not identical, so the append warning is
				// shown.
				if (sourceTable.KeyColumns != null && targetTable.KeyColumns != null && sourceTable.KeyColumns.Count > 0)
					keysIdentical = (sourceTable.KeyColumns.AreIdentical(targetTable.KeyColumns, false));
				// The key warning is independent of the column count; a full column match can
				// still show it.
				if (!keysIdentical)
					lblWarning.Visible = true;
			}

			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Asks for a name, creates a table shaped like the source, then selects it in the table
		/// combo.
		/// </summary>
		private void butCreateTable_Click(object sender, System.EventArgs e)
		{
			// Used as the name the dialog suggests first.
			string tableName = "NewTable";
			bool overwrite = false;

			MSSqlWriteProperties props = this.Properties as MSSqlWriteProperties;
			// The connection is not opened here; MSSqlDDLManager opens it for each statement when
			// it is closed and closes it again.
			SqlConnection cn = new SqlConnection(Helper.GetConnectionString(props));
			try
			{
				using (NameDialog dlg = new NameDialog())
				{
					// Lets the dialog recognise a name that is already taken, and with overwrite
					// allowed, report that choice through Overwrite.
					dlg.ExistingNames = Helper.AvailableTables(cn);
					dlg.ObjectType = "Table";
					dlg.ObjectName = tableName;
					// An existing name may be chosen here, unlike in the database dialog.
					dlg.AllowOverwrite = true;
					dlg.AllowSpaces = true;
					dlg.AllowHyphens = true;
					dlg.AllowPeriods = true;

					// Cancelling leaves the method before any statement runs; the finally block
					// still runs.
					if (dlg.ShowDialog() == DialogResult.OK)
					{
						tableName = dlg.ObjectName;
						overwrite = dlg.Overwrite;
					}
					else
						return;
				}

				Vallerio.DataSlave.TableFunctions.MSSql.MSSqlDDLManager ddl = new Vallerio.DataSlave.TableFunctions.MSSql.MSSqlDDLManager();
				// With overwrite chosen, the old table is dropped before the new one is created. If
				// the drop fails, creation is not attempted.
				if (overwrite && !ddl.DeleteTable(cn, tableName))
				{
					MessageBox.Show(this, "Failed to overwrite existing table '" + tableName + "'\r\n\r\n" + ddl.LastError, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				// Cancelling the SQL confirmation also returns false, so it lands in the failure
				// branch below.
				if (ddl.CreateTable(cn, _source, tableName))
				{
					MessageBox.Show(this, "Table " + tableName + " created successfully.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);

					//Refresh table list
					if (cboTable.Items.Contains(tableName))
					{
						//Immediate find
						cboTable.SelectedIndex = cboTable.Items.IndexOf(tableName);
						// Called directly because, when the table was already selected, the index
						// does not change and the selection handler does not run.
						this.RefreshMatch();
					}
					else
					{
						//Find among schema tables
						string found = "";
						// The new table may come back with a schema prefix, so the refreshed list
						// is searched by name instead of exact match.
						this.RefreshTables();
						// The first item becomes the fallback, so an unmatched name still selects
						// the first table.
						foreach (string item in cboTable.Items)
						{
							//Capture first as last resort
							if (found == "")
								found = item;

							//With schema qualified names we can't just look for exact match of name
							if (item.IndexOf(".") > -1)
							{
								string[] parts = item.Split('.');
								// For example, "dbo.NewTable" splits into { "dbo", "NewTable" }
								// and matches "NewTable".
								if (parts[parts.Length - 1] == tableName || item == tableName || item.EndsWith("." + tableName, StringComparison.Ordinal))
								{
									found = item;
									break;
								}
							}
							else if (item == tableName)
							{
								found = item;
								break;
							}
						}
						// found stays empty only when the refreshed list is empty; selecting it
						// runs the selection handler, which stores the table and refreshes the
						// match.
						if (found != "")
							cboTable.SelectedIndex = cboTable.Items.IndexOf(found);
					}
				}
				else
				{
					MessageBox.Show(this, "Failed to create Table " + tableName + "\r\n\r\n" + ddl.LastError, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch (Exception ex)
			{
				// Catches failures from the table query and the name dialog; failures inside
				// MSSqlDDLManager come back as false with LastError instead.
				MessageBox.Show(this, "Failed to create Table " + tableName + ": " + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				cn = null;
			}
		}

		/// <summary>
		/// Creates a database on the server and selects it without listing the databases again.
		/// </summary>
		private void butCreateDatabase_Click(object sender, System.EventArgs e)
		{
			string databaseName = "NewDatabase";

			MSSqlWriteProperties props = this.Properties as MSSqlWriteProperties;
			SqlConnection cn = new SqlConnection(Helper.GetConnectionString(props));
			try
			{
				using (NameDialog dlg = new NameDialog())
				{
					// Unlike the table dialog, an existing database name must be rejected, because
					// overwrite is not allowed.
					dlg.ExistingNames = Helper.AvailableDatabases(cn);
					dlg.ObjectType = "Database";
					dlg.ObjectName = databaseName;
					dlg.AllowOverwrite = false;
					dlg.AllowSpaces = true;
					dlg.AllowHyphens = true;
					dlg.AllowPeriods = true;

					if (dlg.ShowDialog() == DialogResult.OK)
						databaseName = dlg.ObjectName;
					else
						return;
				}

				Vallerio.DataSlave.TableFunctions.MSSql.MSSqlDDLManager ddl = new Vallerio.DataSlave.TableFunctions.MSSql.MSSqlDDLManager();
				// The name is bracket-quoted with any closing bracket doubled, so "My]Db" is sent
				// as CREATE DATABASE [My]]Db], after the user confirms the SQL.
				if (ddl.CreateDatabase(cn, databaseName))
				{
					MessageBox.Show(this, "Database " + databaseName + " created successfully.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);

					// Appended to the end of the current list, so its place may differ from where
					// a fresh database query would list it.
					cboDatabase.Items.Add(databaseName);
					// Selecting the new name stores it through the handler and raises PageChanged,
					// so page 3 reloads its tables.
					cboDatabase.SelectedIndex = cboDatabase.Items.IndexOf(databaseName);
				}
				else
				{
					MessageBox.Show(this, "Failed to create Database " + databaseName + "\r\n\r\n" + ddl.LastError, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Failed to create Database " + databaseName + ": " + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				cn = null;
			}
		}

		/// <summary>
		/// Connection timeout as entered on page 1; written to the properties like the other fields
		/// unless updates are held.
		/// </summary>
		private void numTimeout_ValueChanged(object sender, System.EventArgs e)
		{
			if( !_holdUpdates )
			{
				MSSqlWriteProperties props = ( Properties as MSSqlWriteProperties );
				
				// The control's Maximum is int.MaxValue and its default Minimum is zero, so the
				// cast cannot overflow.
				props.Timeout = ( int ) numTimeout.Value;
                
				PageChanged();
			}
		}

        /// <summary>
        /// Command timeout as entered on page 1; Clone copies it alongside the connection timeout.
        /// </summary>
        private void CommandTimeoutUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            if( !_holdUpdates )
            {
                MSSqlWriteProperties props = ( Properties as MSSqlWriteProperties );
                
                // Same range as the connection timeout control, so the cast to int is exact.
                props.CommandTimeout = ( int ) CommandTimeoutUpDown.Value;
                
                PageChanged();
            }
        }
	}
}
