/*
 * A three-page wizard that fills a MySqlWriteProperties object with the settings for writing the
 * rows of a DataTable to a MySQL table. Page 1 takes server, port, username and password. Page 2
 * lists the databases on that server. Page 3 lists tables, shows the source schema and reports how
 * its columns and keys match the chosen table; pages 2 and 3 can also create a new database or
 * table. Control change handlers copy edits into Properties and call PageChanged, which marks the
 * database or table list stale. DisplayPage reloads a stale list, clears its flag and sets
 * _holdUpdates while it fills controls, so that filling them is not taken as an edit.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Wizard;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Dialogs;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.TableFunctions.MySql {
	public class MySqlWritePropertiesWizard : WizardDialog {
		/// <summary>
		/// The source table may be null; page 3 then shows no schema and keeps the create-table
		/// button disabled. Help file settings are applied only when help is enabled in the
		/// preferences.
		/// </summary>
		public MySqlWritePropertiesWizard(DataTable source) {
			_source = source;
			InitializeComponent();
			base.Properties = new MySqlWriteProperties();
			TotalPages = 3;
			if (Vallerio.DataSlave.UI.Preferences.HelpEnabled) {
				helpWizard.HelpNamespace = Runtime.ApplicationFolder + @"\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this, "Reference.htm");
				helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
			}
		}

		#region Controls
		/// <summary>
		/// The table whose rows are written. It feeds the schema shown on page 3 and the columns of
		/// any table made by butCreateTable_Click.
		/// </summary>
		private DataTable _source;
		/// <summary>
		/// While true, every change handler skips writing to Properties and calling PageChanged, so
		/// controls can be filled from Properties without counting as user edits.
		/// </summary>
		private bool _holdUpdates;
		private System.Windows.Forms.Panel pnlPage1;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.TextBox txtUsername;
		private System.Windows.Forms.TextBox txtServer;
		private System.Windows.Forms.Label lblServer;
		private System.Windows.Forms.Panel pnlPage3;
		private System.Windows.Forms.CheckBox chkRemoveExistingRows;
		private System.Windows.Forms.Label lblSourceSchema;
		private Vallerio.DataSlave.UI.Controls.SchemaEditor2 sedSchema;
		private System.Windows.Forms.Button butCreateTable;
		private System.Windows.Forms.Label lblWarning;
		private System.Windows.Forms.ComboBox cboTable;
		private System.Windows.Forms.Label lblTable;
		private System.Windows.Forms.Label lblMatches;
		private System.Windows.Forms.Panel pnlPage2;
		private System.Windows.Forms.ComboBox cboDatabase;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox chkRollbackOnError;
		private System.Windows.Forms.Button butCreateDatabase;
		private System.Windows.Forms.CheckBox chkIdentityInserts;
		private System.Windows.Forms.TextBox txtPort;
		private System.Windows.Forms.Label lblPort;
		private System.ComponentModel.IContainer components;
		#endregion

		#region Constructor and Dispose
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			Vallerio.DataSlave.Schema.SchemaTable schemaTable1 = new Vallerio.DataSlave.Schema.SchemaTable();
			this.pnlPage1 = new System.Windows.Forms.Panel();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.lblPort = new System.Windows.Forms.Label();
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
			this.pnlPage1.SuspendLayout();
			this.pnlPage3.SuspendLayout();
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
			this.pnlPage1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.txtPort,
																				   this.lblPort,
																				   this.txtPassword,
																				   this.lblPassword,
																				   this.lblUsername,
																				   this.txtUsername,
																				   this.txtServer,
																				   this.lblServer});
			this.pnlPage1.Location = new System.Drawing.Point(0, 72);
			this.pnlPage1.Name = "pnlPage1";
			this.pnlPage1.Size = new System.Drawing.Size(520, 263);
			this.pnlPage1.TabIndex = 0;
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(192, 78);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(168, 21);
			this.txtPassword.TabIndex = 7;
			this.txtPassword.Text = "";
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			this.txtPassword.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(192, 62);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(112, 16);
			this.lblPassword.TabIndex = 6;
			this.lblPassword.Text = "Password";
			// 
			// lblUsername
			// 
			this.lblUsername.Location = new System.Drawing.Point(8, 62);
			this.lblUsername.Name = "lblUsername";
			this.lblUsername.Size = new System.Drawing.Size(112, 16);
			this.lblUsername.TabIndex = 4;
			this.lblUsername.Text = "Username";
			// 
			// txtUsername
			// 
			this.txtUsername.Location = new System.Drawing.Point(8, 78);
			this.txtUsername.Name = "txtUsername";
			this.txtUsername.Size = new System.Drawing.Size(168, 21);
			this.txtUsername.TabIndex = 5;
			this.txtUsername.Text = "";
			this.txtUsername.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
			this.txtUsername.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(8, 24);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(352, 21);
			this.txtServer.TabIndex = 1;
			this.txtServer.Text = "";
			this.txtServer.TextChanged += new System.EventHandler(this.txtServer_TextChanged);
			this.txtServer.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblServer
			// 
			this.lblServer.Location = new System.Drawing.Point(8, 8);
			this.lblServer.Name = "lblServer";
			this.lblServer.Size = new System.Drawing.Size(152, 16);
			this.lblServer.TabIndex = 0;
			this.lblServer.Text = "Server";
			// 
			// pnlPage3
			// 
			this.pnlPage3.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.chkIdentityInserts,
																				   this.chkRemoveExistingRows,
																				   this.lblSourceSchema,
																				   this.sedSchema,
																				   this.butCreateTable,
																				   this.lblWarning,
																				   this.cboTable,
																				   this.lblTable,
																				   this.lblMatches,
																				   this.chkRollbackOnError});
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
			this.pnlPage2.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.butCreateDatabase,
																				   this.cboDatabase,
																				   this.label1});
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
			// txtPort
			// 
			this.txtPort.Location = new System.Drawing.Point(367, 24);
			this.txtPort.MaxLength = 5;
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new System.Drawing.Size(139, 21);
			this.txtPort.TabIndex = 3;
			this.txtPort.TextChanged += new System.EventHandler(this.txtPort_TextChanged);
			this.txtPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtPort_KeyPress);
			this.txtPort.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblPort
			// 
			this.lblPort.Location = new System.Drawing.Point(367, 8);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(139, 16);
			this.lblPort.TabIndex = 2;
			this.lblPort.Text = "Port";
			// 
			// MySqlWritePropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pnlPage1,
																		  this.pnlPage3,
																		  this.pnlPage2});
			this.Name = "MySqlWritePropertiesWizard";
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlPage2, 0);
			this.Controls.SetChildIndex(this.pnlPage3, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.pnlPage1.ResumeLayout(false);
			this.pnlPage1.PerformLayout();
			this.pnlPage3.ResumeLayout(false);
			this.pnlPage2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Wizard Logic
		/// <summary>
		/// Both flags start true so the first visits to pages 2 and 3 load the database and table
		/// lists from the server.
		/// </summary>
		private bool _page1Changed = true;
		private bool _page2Changed = true;

		/// <summary>
		/// Shows the panel for PageNumber and fills its controls from Properties. On pages 2 and 3
		/// it reloads the list from the server only when the matching changed flag is set.
		/// </summary>
		protected override void DisplayPage() {
			MySqlWriteProperties properties = this.Properties as MySqlWriteProperties;
			global::MySql.Data.MySqlClient.MySqlConnection connection = null;
			switch (this.PageNumber) {
				case 1:
					this.pnlPage1.Visible = true;
					this.pnlPage2.Visible = false;
					this.pnlPage3.Visible = false;
					this.PageTitle = "Connection";
					this.PageDescription = "Details neccessary in order to connect with a MySQL data source.";
					this.Refresh();
					// Held so that setting the text boxes below does not fire TextChanged, write
					// the same values back or mark page 1 as changed.
					_holdUpdates = true;
					this.txtServer.Text = properties.Server;
					this.txtPort.Text = properties.Port.ToString();
					this.txtUsername.Text = properties.Username;
					this.txtPassword.Text = properties.Password;
					_holdUpdates = false;
					this.NextButtonEnabled = true;
					this.helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Write_MySQL_Connection.htm");
					break;
				case 2:
					this.pnlPage2.Visible = true;
					this.pnlPage1.Visible = false;
					this.pnlPage3.Visible = false;
					this.PageTitle = "Database";
					this.PageDescription = "Select the database who wish to write records to.";
					// Refresh repaints the new page before the server query below blocks the UI
					// thread.
					this.Refresh();
					connection = new global::MySql.Data.MySqlClient.MySqlConnection(Helper.GetConnectionString(properties));
					// The list is reloaded only after connection details were edited; otherwise
					// the earlier list and selection are kept.
					if (_page1Changed) {
						_holdUpdates = true;
						// If listing fails, the list stays empty after Clear, the finally block
						// selects nothing and Next stays disabled.
						try {
							this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
							cboDatabase.Items.Clear();
							cboDatabase.Items.AddRange(Helper.AvailableDatabases(connection));
						}
						catch (System.Exception) {
						}
						finally {
							// A saved database is reselected while updates are still held, so
							// Properties.Database is not rewritten; _page2Changed is set by hand
							// so page 3 reloads its tables. Otherwise the hold is lifted first, so
							// that selecting item 0 fires cboDatabase_SelectedIndexChanged, which
							// stores that name and marks page 2 changed.
							if (cboDatabase.Items.Contains(properties.Database)) {
								cboDatabase.SelectedIndex = cboDatabase.Items.IndexOf(properties.Database);
								_page2Changed = true;
							}
							else {
								_holdUpdates = false;
								if (cboDatabase.Items.Count > 0) {
									cboDatabase.SelectedIndex = 0;
								}
							}
							this.Cursor = System.Windows.Forms.Cursors.Default;
						}
						_holdUpdates = false;
					}
					// An empty database list leaves SelectedIndex at -1, which keeps Next
					// disabled.
					this.NextButtonEnabled = cboDatabase.SelectedIndex > -1;
					_page1Changed = false;
					this.helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Write_MySQL_Database.htm");
					break;
				case 3:
					this.pnlPage3.Visible = true;
					this.pnlPage2.Visible = false;
					this.pnlPage1.Visible = false;
					this.PageTitle = "Table";
					this.PageDescription = "Destination Table to write records to.";
					this.Refresh();
					// A matching table can only be built from a source that has at least one
					// column.
					butCreateTable.Enabled = _source != null && _source.Columns.Count > 0;
					if (_page2Changed) {
						this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
						RefreshTables();
						this.Cursor = System.Windows.Forms.Cursors.Default;
					}
					if (_source == null) {
						sedSchema.Schema = null;
					}
					else {
						// The schema is set before the table is selected below, so the
						// RefreshMatch triggered by that selection compares against the current
						// source.
						sedSchema.Schema = DataHelper.CreateSchema(_source);
					}
					// Updates are not held here, so a change of selection runs
					// cboTable_SelectedIndexChanged, which stores the table name and refreshes the
					// match labels.
					if (cboTable.Items.Contains(properties.Table)) {
						cboTable.SelectedIndex = cboTable.Items.IndexOf(properties.Table);
					}
					else if (cboTable.Items.Count > 0) {
						cboTable.SelectedIndex = 0;
					}
					// The check boxes are set from Properties; any handler that fires writes back
					// the same value.
					chkRemoveExistingRows.Checked = properties.RemoveExistingRows;
					chkRollbackOnError.Checked = properties.RollbackOnError;
					chkIdentityInserts.Checked = properties.IdentityInserts;
					this.NextButtonEnabled = cboTable.SelectedIndex > -1;
					_page2Changed = false;
					this.helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Write_MySQL_Table.htm");
					break;
			}
		}
		/// <summary>
		/// Page 1 needs a non-blank server and a connection test that returns an empty string. Page
		/// 3 needs a table name. Page 2 has no check here because Next is enabled only when a
		/// database is selected.
		/// </summary>
		protected override bool ValidatePage() {
			MySqlWriteProperties properties = this.Properties as MySqlWriteProperties;
			string errorMessage = string.Empty;
			switch (this.PageNumber) {
				case 1:
					if (this.txtServer.Text.Trim() == "") {
						System.Windows.Forms.MessageBox.Show(this, "Invalid Server. You must enter the location (name or IP address) of a MySQL Server.", this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
						return false;
					}
					this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
					// The connection string is built from Properties, which already hold the text
					// box values through their TextChanged handlers.
					errorMessage = DataHelper.ValidateConnection(new global::MySql.Data.MySqlClient.MySqlConnection(Helper.GetConnectionString(properties)));
					this.Cursor = System.Windows.Forms.Cursors.Default;
					if (errorMessage != string.Empty) {
						System.Windows.Forms.MessageBox.Show(this, errorMessage, this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
						return false;
					}
					break;
				case 3:
					if (this.cboTable.Text == "") {
						System.Windows.Forms.MessageBox.Show(this, "Invalid Destination Table. You must specify a Table where data is to be written.", this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
						return false;
					}
					break;
			}
			return true;
		}
		/// <summary>
		/// Opens the help topic for the current page. Any page number outside 1 to 3 gets the
		/// general MySQL write topic.
		/// </summary>
		protected override void ShowHelp() {
			switch (this.PageNumber) {
				case 1:
					System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Write_MySQL_Connection.htm");
					break;
				case 2:
					System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Write_MySQL_Database.htm");
					break;
				case 3:
					System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Write_MySQL_Table.htm");
					break;
				default:
					System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Write_MySQL.htm");
					break;
			}
		}
		/// <summary>
		/// Handlers call this after each edit. An edit on page 1 makes page 2 reload databases; an
		/// edit on page 2 makes page 3 reload tables. Next is enabled only while the page's list
		/// has a selection.
		/// </summary>
		protected override void PageChanged() {
			base.PageChanged();
			if (this.PageNumber == 1) {
				_page1Changed = true;
			}
			else if (this.PageNumber == 2) {
				_page2Changed = true;
				this.NextButtonEnabled = cboDatabase.SelectedIndex > -1;
			}
			else if (this.PageNumber == 3) {
				this.NextButtonEnabled = (cboTable.SelectedIndex > -1);
			}
		}
		#endregion

		#region Other Events
		/// <summary>
		/// Selects all the text on entry, so typing replaces the current value.
		/// </summary>
		private void Textbox_Enter(object sender, System.EventArgs e) {
			(sender as System.Windows.Forms.TextBox).SelectAll();
		}
		private void txtServer_TextChanged(object sender, System.EventArgs e) {
			if (!_holdUpdates) {
				(this.Properties as MySqlWriteProperties).Server = this.txtServer.Text;
				this.PageChanged();
			}
		}
		/// <summary>
		/// Text that does not parse, such as an empty box, keeps the previous Port. KeyPress allows
		/// only digits and MaxLength is 5, so typing "3306" stores 3306 and the largest value that
		/// can be typed is 99999.
		/// </summary>
		private void txtPort_TextChanged(object sender, System.EventArgs e) {
			if (!_holdUpdates) {
				int port;
				if (Int32.TryParse(this.txtPort.Text, out port)) {
					(this.Properties as MySqlWriteProperties).Port = port;
				}
				this.PageChanged();
			}
		}
		private void txtUsername_TextChanged(object sender, System.EventArgs e) {
			if (!_holdUpdates) {
				(this.Properties as MySqlWriteProperties).Username = this.txtUsername.Text;
				this.PageChanged();
			}
		}
		private void txtPassword_TextChanged(object sender, System.EventArgs e) {
			if (!_holdUpdates) {
				(this.Properties as MySqlWriteProperties).Password = this.txtPassword.Text;
				this.PageChanged();
			}
		}
		private void cboDatabase_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (!_holdUpdates) {
				(this.Properties as MySqlWriteProperties).Database = this.cboDatabase.Text;
				this.PageChanged();
			}
		}
		/// <summary>
		/// After storing the name, RefreshMatch reads the schema of the chosen table from the
		/// server.
		/// </summary>
		private void cboTable_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (!_holdUpdates) {
				(this.Properties as MySqlWriteProperties).Table = this.cboTable.Text;
				this.PageChanged();
				RefreshMatch();
			}
		}
		private void chkRemoveExistingRows_CheckedChanged(object sender, System.EventArgs e) {
			if (!_holdUpdates) {
				(this.Properties as MySqlWriteProperties).RemoveExistingRows = this.chkRemoveExistingRows.Checked;
				this.PageChanged();
			}
		}
		private void chkRollbackOnError_CheckedChanged(object sender, System.EventArgs e) {
			if (!_holdUpdates) {
				(this.Properties as MySqlWriteProperties).RollbackOnError = this.chkRollbackOnError.Checked;
				this.PageChanged();
			}
		}
		private void chkIdentityInserts_CheckedChanged(object sender, System.EventArgs e) {
			if (!_holdUpdates) {
				(this.Properties as MySqlWriteProperties).IdentityInserts = this.chkIdentityInserts.Checked;
				this.PageChanged();
			}

		}
		/// <summary>
		/// Lists the tables reachable with the current Properties connection. Exceptions are not
		/// caught here, so they reach the caller.
		/// </summary>
		private void RefreshTables() {
			cboTable.Items.Clear();
			MySqlWriteProperties properties = this.Properties as MySqlWriteProperties;
			global::MySql.Data.MySqlClient.MySqlConnection connection = new global::MySql.Data.MySqlClient.MySqlConnection(Helper.GetConnectionString(properties));
			cboTable.Items.Clear();
			cboTable.Items.AddRange(Helper.AvailableTables(connection));
		}
		/// <summary>
		/// Clears both labels, then compares the source schema with the destination table's schema.
		/// CompareToSchema returns the number of source columns that do not map. With 5 source
		/// columns, 0 misses shows green "All", 5 shows "No", 1 uses the singular text and 3 shows
		/// "3 source columns don't map".
		/// </summary>
		private void RefreshMatch() {
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			lblWarning.Visible = false;
			lblMatches.Text = "";
			lblMatches.ForeColor = System.Drawing.Color.Red;
			SchemaTable source = sedSchema.Schema;
			SchemaTable dest = null;
			if (cboTable.Text != "") {
				MySqlWriteProperties properties = this.Properties as MySqlWriteProperties;
				global::MySql.Data.MySqlClient.MySqlConnection connection = new global::MySql.Data.MySqlClient.MySqlConnection(Helper.GetConnectionString(properties));
				MySqlDDLManager ddl = new MySqlDDLManager();
				dest = ddl.GetTableSchema(connection, cboTable.Text);
			}
			// With no table chosen, or with either schema empty, both labels stay cleared and no
			// warning is shown.
			if (source != null && dest != null && source.Columns.Count > 0 && dest.Columns.Count > 0) {
				int miss = sedSchema.CompareToSchema(dest);
				if (miss == 0) {
					lblMatches.ForeColor = System.Drawing.Color.DarkGreen;
					lblMatches.Text = "All source columns map to destination columns";
				}
				else if (miss == source.Columns.Count) {
					lblMatches.Text = "No source columns map to destination columns";
				}
				else if (miss == 1) {
					lblMatches.Text = String.Format("1 source column doesn't map to a destination column");
				}
				else {
					lblMatches.Text = String.Format("{0} source columns don't map to destination columns", miss);
				}
				bool match = false;
				// The warning is shown unless the source has key columns and they are identical to
				// the destination keys; a source with no keys always gets the warning.
				if (source.KeyColumns != null && dest.KeyColumns != null && source.KeyColumns.Count > 0) {
					match = source.KeyColumns.AreIdentical(dest.KeyColumns, false);
				}
				if (!match) {
					lblWarning.Visible = true;
				}
			}
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// Asks for a table name, offering the existing names and allowing overwrite. An
		/// overwritten table is dropped first, and a failed drop stops the click. The new table is
		/// then created from _source's columns and selected in the list.
		/// </summary>
		private void butCreateTable_Click(object sender, System.EventArgs e) {
			string newTableName = "NewTable";
			bool overwrite = false;
			MySqlWriteProperties properties = this.Properties as MySqlWriteProperties;
			global::MySql.Data.MySqlClient.MySqlConnection connection = new global::MySql.Data.MySqlClient.MySqlConnection(Helper.GetConnectionString(properties));
			try {
				NameDialog d = new NameDialog();
				d.ExistingNames = Helper.AvailableTables(connection);
				d.ObjectType = "Table";
				d.ObjectName = newTableName;
				d.AllowOverwrite = true;
				d.AllowSpaces = true;
				d.AllowHyphens = true;
				d.AllowPeriods = true;
				if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
					newTableName = d.ObjectName;
					overwrite = d.Overwrite;
					d.Dispose();
				}
				else {
					d.Dispose();
					return;
				}
				MySqlDDLManager ddl = new MySqlDDLManager();
				// Short-circuit: DeleteTable runs only when overwrite was chosen.
				if (overwrite && !ddl.DeleteTable(connection, newTableName)) {
					System.Windows.Forms.MessageBox.Show(this, "Failed to overwrite existing table '" + newTableName + "'\r\n\r\n" + ddl.LastError, this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
					return;
				}
				if (ddl.CreateTable(connection, _source, newTableName)) {
					System.Windows.Forms.MessageBox.Show(this, "Table " + newTableName + " created successfully.", this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
					// The name is already listed, as it is after an overwrite, so it is selected
					// and its new schema is re-read by RefreshMatch.
					if (cboTable.Items.Contains(newTableName)) {
						cboTable.SelectedIndex = cboTable.Items.IndexOf(newTableName);
						RefreshMatch();
					}
					else {
						// Listed names may be qualified with dots, so only the part after the last
						// dot is compared. For items "shop.orders" and "shop.NewTable" and the
						// name "NewTable", newTable first takes "shop.orders" as a fallback and is
						// then replaced by "shop.NewTable". If nothing matches, the first item is
						// selected.
						string newTable = "";
						RefreshTables();
						string[] strs;
						foreach (string table in cboTable.Items) {
							if (newTable == "") {
								newTable = table;
							}
							if (table.IndexOf(".") > -1) {
								strs = table.Split('.');
								if (strs[strs.Length - 1] == newTableName) {
									newTable = table;
									break;
								}
							}
							else if (table == newTableName) {
								newTable = table;
								break;
							}
						}
						if (newTable != "") {
							cboTable.SelectedIndex = cboTable.Items.IndexOf(newTable);
						}
					}
				}
				else {
					System.Windows.Forms.MessageBox.Show(this, "Failed to create Table " + newTableName + "\r\n\r\n" + ddl.LastError, this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
				}
			}
			catch (System.Exception ex) {
				System.Windows.Forms.MessageBox.Show(this, "Failed to create Table " + newTableName + ": " + ex.Message, this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
			}
			connection = null;
		}

		/// <summary>
		/// Creating a database offers no overwrite. On success the name is added and selected; that
		/// selection runs cboDatabase_SelectedIndexChanged, which stores it in Properties and marks
		/// the table list stale.
		/// </summary>
		private void butCreateDatabase_Click(object sender, System.EventArgs e) {
			string newDatabase = "NewDatabase";
			MySqlWriteProperties properties = this.Properties as MySqlWriteProperties;
			global::MySql.Data.MySqlClient.MySqlConnection connection = new global::MySql.Data.MySqlClient.MySqlConnection(Helper.GetConnectionString(properties));
			try {
				NameDialog d = new NameDialog();
				d.ExistingNames = Helper.AvailableDatabases(connection);
				d.ObjectType = "Database";
				d.ObjectName = newDatabase;
				d.AllowOverwrite = false;
				d.AllowSpaces = true;
				d.AllowHyphens = true;
				d.AllowPeriods = true;
				if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
					newDatabase = d.ObjectName;
					d.Dispose();
				}
				else {
					d.Dispose();
					return;
				}
				MySqlDDLManager ddl = new MySqlDDLManager();
				if (ddl.CreateDatabase(connection, newDatabase)) {
					System.Windows.Forms.MessageBox.Show(this, "Database " + newDatabase + " created successfully.", this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
					cboDatabase.Items.Add(newDatabase);
					cboDatabase.SelectedIndex = cboDatabase.Items.IndexOf(newDatabase);
				}
				else {
					System.Windows.Forms.MessageBox.Show(this, "Failed to create Database " + newDatabase + "\r\n\r\n" + ddl.LastError, this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
				}
			}
			catch (System.Exception ex) {
				System.Windows.Forms.MessageBox.Show(this, "Failed to create Database " + newDatabase + ": " + ex.Message, this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
			}
			connection = null;
		}

		#endregion

		/// <summary>
		/// Non-control keys other than digits are replaced with '\0', which blocks them. Backspace
		/// and other control keys still work.
		/// </summary>
		private void txtPort_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e) {
			if (!Char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar)) { e.KeyChar = '\0'; }
		}

	}
}
