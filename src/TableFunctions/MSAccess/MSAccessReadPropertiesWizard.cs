/*
 * Edits an MSAccessReadProperties object through a three-page wizard. Page 1 takes the Access
 * file, workgroup file and credentials, page 2 lists the tables and queries in a DatabaseView for
 * picking a source or typing SQL, and page 3 previews records. Edit events write straight into
 * Properties and call PageChanged, which marks the current page dirty. DisplayPage reloads page
 * 2's list only when page 1 is dirty and re-runs the preview only when page 2 is dirty.
 * ValidatePage tests the connection on page 1 and the built select command on page 2.
 */
using System;
using System.IO;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.UI.Wizard;
using Vallerio.DataSlave.UI.Controls;

namespace Vallerio.DataSlave.TableFunctions.MSAccess
{
	public class MSAccessReadPropertiesWizard : WizardDialog
	{
		#region Private Variables

		/// <summary>
		/// While true, DatabaseView selection and SQL events are ignored, so refilling the tree in
		/// DisplayPage cannot overwrite the saved QueryType and Query.
		/// </summary>
		private bool _holdUpdates = false;

		#endregion

		#region Form Fields

		private System.Windows.Forms.Panel pnlPage1;
		private System.Windows.Forms.TextBox txtDatabase;
		private System.Windows.Forms.Label lblDatabase;
		private System.Windows.Forms.TextBox txtDatabasePassword;
		private System.Windows.Forms.Label lblDatabasePassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.TextBox txtUsername;
		private System.Windows.Forms.Button butBrowseDatabase;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.Button butBrowseSystemDatabase;
		private System.Windows.Forms.TextBox txtSystemDatabase;
		private System.Windows.Forms.Label lblSystemDatabase;
		private System.Windows.Forms.GroupBox grpPage1Advanced;
		private System.Windows.Forms.OpenFileDialog ofdBrowse;
		private System.Windows.Forms.Panel pnlPage2;
		private System.Windows.Forms.Panel pnlPage3;
		private System.Windows.Forms.DataGrid grdPreview;
		private DatabaseView dbvDatabase;
		/// <summary>
		/// Both flags start true, so the first visits to pages 2 and 3 always load the list and the
		/// preview.
		/// </summary>
		private bool _page1Changed = true;
		private bool _page2Changed = true;

		private System.ComponentModel.IContainer components = null;

		public MSAccessReadPropertiesWizard()
		{
			InitializeComponent();

			// establish starting properties
			this.Properties = new MSAccessReadProperties();

			this.TotalPages = 3;

			// Context help keywords are only wired when help is enabled in preferences; ShowHelp
			// builds its own path either way.
			if (Vallerio.DataSlave.UI.Preferences.HelpEnabled)
			{
				helpWizard.HelpNamespace = Runtime.ApplicationFolder + "\\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this, "Reference.htm");
				helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Designer
		private void InitializeComponent()
		{
			this.pnlPage1 = new System.Windows.Forms.Panel();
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
			this.ofdBrowse = new System.Windows.Forms.OpenFileDialog();
			this.pnlPage2 = new System.Windows.Forms.Panel();
			this.dbvDatabase = new Vallerio.DataSlave.UI.Controls.DatabaseView();
			this.pnlPage3 = new System.Windows.Forms.Panel();
			this.grdPreview = new System.Windows.Forms.DataGrid();
			this.pnlPage1.SuspendLayout();
			this.grpPage1Advanced.SuspendLayout();
			this.pnlPage2.SuspendLayout();
			this.pnlPage3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grdPreview)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlHeader
			// 
			this.pnlHeader.Name = "pnlHeader";
			this.pnlHeader.Size = new System.Drawing.Size(532, 68);
			// 
			// pnlFooter
			// 
			this.pnlFooter.Location = new System.Drawing.Point(0, 338);
			this.pnlFooter.Name = "pnlFooter";
			this.pnlFooter.Size = new System.Drawing.Size(518, 48);
			// 
			// pnlPage1
			// 
			this.pnlPage1.Controls.Add(this.grpPage1Advanced);
			this.pnlPage1.Controls.Add(this.txtDatabase);
			this.pnlPage1.Controls.Add(this.lblDatabase);
			this.pnlPage1.Controls.Add(this.butBrowseDatabase);
			this.pnlPage1.Location = new System.Drawing.Point(0, 72);
			this.pnlPage1.Name = "pnlPage1";
			this.pnlPage1.Size = new System.Drawing.Size(520, 256);
			this.pnlPage1.TabIndex = 17;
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
			this.grpPage1Advanced.Location = new System.Drawing.Point(8, 64);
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
			this.txtDatabasePassword.Text = "";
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
			this.txtSystemDatabase.Text = "";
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
			this.txtPassword.Text = "";
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			this.txtPassword.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// txtUsername
			// 
			this.txtUsername.Location = new System.Drawing.Point(8, 88);
			this.txtUsername.Name = "txtUsername";
			this.txtUsername.Size = new System.Drawing.Size(168, 21);
			this.txtUsername.TabIndex = 17;
			this.txtUsername.Text = "";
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
			this.txtDatabase.Text = "";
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
			// pnlPage2
			// 
			this.pnlPage2.Controls.Add(this.dbvDatabase);
			this.pnlPage2.Location = new System.Drawing.Point(0, 72);
			this.pnlPage2.Name = "pnlPage2";
			this.pnlPage2.Size = new System.Drawing.Size(520, 264);
			this.pnlPage2.TabIndex = 18;
			// 
			// dbvDatabase
			// 
			this.dbvDatabase.CaptionProcedures = "Stored Procedures";
			this.dbvDatabase.CaptionSQL = "SQL";
			this.dbvDatabase.CaptionTables = "Tables";
			this.dbvDatabase.CaptionViews = "Views";
			this.dbvDatabase.Location = new System.Drawing.Point(8, 8);
			this.dbvDatabase.Name = "dbvDatabase";
			this.dbvDatabase.Size = new System.Drawing.Size(504, 248);
			this.dbvDatabase.TabIndex = 0;
			this.dbvDatabase.SQLChanged += new System.EventHandler(this.dbvDatabase_SQLChanged);
			this.dbvDatabase.SelectionChanged += new System.EventHandler(this.dbvDatabase_SelectionChanged);
			// 
			// pnlPage3
			// 
			this.pnlPage3.Controls.Add(this.grdPreview);
			this.pnlPage3.Location = new System.Drawing.Point(0, 72);
			this.pnlPage3.Name = "pnlPage3";
			this.pnlPage3.Size = new System.Drawing.Size(520, 264);
			this.pnlPage3.TabIndex = 19;
			// 
			// grdPreview
			// 
			this.grdPreview.BackgroundColor = System.Drawing.SystemColors.Control;
			this.grdPreview.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.grdPreview.CaptionVisible = false;
			this.grdPreview.DataMember = "";
			this.grdPreview.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.grdPreview.Location = new System.Drawing.Point(8, 8);
			this.grdPreview.Name = "grdPreview";
			this.grdPreview.ReadOnly = true;
			this.grdPreview.Size = new System.Drawing.Size(504, 248);
			this.grdPreview.TabIndex = 1;
			// 
			// MSAccessReadPropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.pnlPage1);
			this.Controls.Add(this.pnlPage2);
			this.Controls.Add(this.pnlPage3);
			this.Name = "MSAccessReadPropertiesWizard";
			this.Controls.SetChildIndex(this.pnlPage3, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlPage2, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.pnlPage1.ResumeLayout(false);
			this.grpPage1Advanced.ResumeLayout(false);
			this.pnlPage2.ResumeLayout(false);
			this.pnlPage3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grdPreview)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#endregion

		#region Wizard

		protected override void DisplayPage()
		{
			MSAccessReadProperties properties = this.Properties as MSAccessReadProperties;

			switch (this.PageNumber)
			{
				case 1 : pnlPage1.Visible = true;
						 pnlPage2.Visible = false;
						 pnlPage3.Visible = false;
						 
						 this.PageTitle = "Connection";
						 this.PageDescription = "Details neccessary in order to connect with an MS Access Database.";
						 
						 this.Refresh();

						 // Setting a box to a different value fires its TextChanged handler, which
						 // writes the same value back and marks page 1 changed.
						 txtDatabase.Text = properties.Database;
						 txtSystemDatabase.Text = properties.SystemDatabase;
						 txtUsername.Text = properties.Username;
						 txtPassword.Text = properties.Password;
						 txtDatabasePassword.Text = properties.DatabasePassword;

						 helpWizard.SetHelpKeyword(this, @"Using_DB\UD_MSRead_Sel.htm");
						 break;

				case 2 : pnlPage2.Visible = true;
						 pnlPage1.Visible = false;
						 pnlPage3.Visible = false;

						 this.PageTitle = "Record Source";
						 this.PageDescription = "Provides information on which records should be returned.";

						 // Repaints the new page and title before the slow table listing below.
						 this.Refresh();

						 // Built from the current properties on every visit, but used only if the
						 // list is rebuilt.
						 OleDbConnection connection = Helper.GetConnection(properties.Database, properties.Username, 
							properties.Password, properties.SystemDatabase, properties.DatabasePassword);
						 
						 // A rebuilt list may change the selection, so page 2 is marked dirty to
						 // force a fresh preview.
						 if (_page1Changed)
						 {
							 _page2Changed = true;
							 _holdUpdates = true;

							 try
							 {
								 this.Cursor = Cursors.WaitCursor;

								 // Captures the saved source before Clear, so it can be reselected
								 // after the reload. A saved SQL query is re-added as the SQL
								 // entry; otherwise an empty SQL entry is added.
								 DatabaseItem item = new DatabaseItem(properties.QueryType, properties.Query);

								 dbvDatabase.CaptionViews = "Queries";
								 dbvDatabase.Clear();
								 dbvDatabase.AddRange(QueryType.Table, DataHelper.AvailableTables(connection));
								 dbvDatabase.AddRange(QueryType.View, DataHelper.AvailableViews(connection));
								 dbvDatabase.ExpandAll();

								 if (properties.QueryType == QueryType.SQL)
									 dbvDatabase.Add(item);
								 else 
									 dbvDatabase.Add(QueryType.SQL, string.Empty);
								 
								 // Selection happens with updates held, so the saved properties
								 // stay as they are. If the saved item is not found, the hold is
								 // released first so SelectFirstItem writes the first item into
								 // the properties through SelectionChanged.
								 dbvDatabase.SelectItem(item);
								 
								 if (dbvDatabase.SelectedItem == null)
								 {
									 _holdUpdates = false;
									 dbvDatabase.SelectFirstItem();
								 }
							 }
							 catch (Exception) {}
							 finally { this.Cursor = Cursors.Default; }
							
							 // Next is enabled only when the tree ended with a selection.
							 this.NextButtonEnabled = (dbvDatabase.SelectedItem != null);
												
							 _holdUpdates = false;
						 }

						 // Cleared even when no rebuild ran, so page 2 is reloaded only after
						 // another page 1 edit.
						 _page1Changed = false;

						 helpWizard.SetHelpKeyword(this, @"Using_DB\UD_MSRead_Table.htm");

						 dbvDatabase.Focus();
						 break;

				case 3 : pnlPage3.Visible = true;
						 pnlPage1.Visible = false;
						 pnlPage2.Visible = false;

						 this.PageTitle = "Preview";
						 this.PageDescription = "Previews the first 50 records that will be returned.";

						 this.Refresh();

						 // The preview is rebuilt from Query and QueryType only when page 2 was
						 // edited or its list reloaded.
						 if (_page2Changed)
						 {
							 this.Cursor = Cursors.WaitCursor;
							 grdPreview.DataSource = DataHelper.GetPreviewRecords(Helper.BuildSelectCommand(properties.Query, 
								 properties.QueryType, Helper.GetConnection(properties.Database, properties.Username, 
								 properties.Password, properties.SystemDatabase, properties.DatabasePassword)));
							 Vallerio.DataSlave.UI.GridHelper.ApplyApplicationStyle(grdPreview);
							 this.Cursor = Cursors.Default;
						 }

						 _page2Changed = false;

						 helpWizard.SetHelpKeyword(this, @"Using_DB\UD_MSRead_Preview.htm");
						 break;
			}
		}

		/// <summary>
		/// Returns false to keep the wizard on the page. A non-empty error string from DataHelper
		/// counts as failure, and page 3 always passes.
		/// </summary>
		protected override bool ValidatePage()
		{
			MSAccessReadProperties properties = this.Properties as MSAccessReadProperties;
			string errorMessage = string.Empty;

			switch (this.PageNumber)
			{
				// Checks the text box, while the connection uses properties.Database;
				// txtDatabase_TextChanged keeps the two equal.
				case 1 : if (txtDatabase.Text == "")
						 {
							 MessageBox.Show(this, "Invalid Database. You must select a valid MS Access Database.", 
								this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							 return false;
						 }
						 
						 this.Cursor = Cursors.WaitCursor;
						 errorMessage = DataHelper.ValidateConnection(Helper.GetConnection(properties.Database, 
							properties.Username, properties.Password, properties.SystemDatabase, 
							properties.DatabasePassword));
						 this.Cursor = Cursors.Default;

						 if (errorMessage != string.Empty)
						 {
							 MessageBox.Show(this, errorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							 return false;
						 }
						 break;

				case 2 : this.Cursor = Cursors.WaitCursor;
						 errorMessage = DataHelper.ValidateRecordSource(Helper.BuildSelectCommand(properties.Query, 
							properties.QueryType, Helper.GetConnection(properties.Database, properties.Username, 
							properties.Password, properties.SystemDatabase, properties.DatabasePassword)));
						 this.Cursor = Cursors.Default;

						 if (errorMessage != string.Empty)
						 {
							 MessageBox.Show(this, errorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							 return false;
						 }
						 break;
			}

			return true;
		}

		/// <summary>
		/// Opens the topic for the current page; any other page number falls back to the general MS
		/// Access topic.
		/// </summary>
		protected override void ShowHelp()
		{
			switch (this.PageNumber)
			{
				case 1 : Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", 
							HelpNavigator.Topic, @"Using_DB\UD_MSRead_Sel.htm");
						 break;
				case 2 : Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", 
							HelpNavigator.Topic, @"Using_DB\UD_MSRead_Table.htm");
						 break;
				case 3 : Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", 
							HelpNavigator.Topic, @"Using_DB\UD_MSRead_Preview.htm");
						 break;
				default : Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", 
							HelpNavigator.Topic, @"Using_DB\UD_Read_MS_Access.htm");
						 break;
			}
		}

		/// <summary>
		/// Every edit handler calls this. Edits on page 1 invalidate page 2's list, and edits on
		/// page 2 invalidate the preview.
		/// </summary>
		protected override void PageChanged()
		{
			base.PageChanged ();

			if (this.PageNumber == 1)
				_page1Changed = true;
			else if (this.PageNumber == 2)
				_page2Changed = true;
		}

		#endregion

		#region UI Events

		private void butBrowseDatabase_Click(object sender, System.EventArgs e)
		{
			// ofdBrowse is shared with the workgroup browse, so the filter is reset on each use.
			ofdBrowse.Filter = "MS Access Databases (*.mdb;*.mde;*.adp;*.ade;*.accdb)|*.mdb;*.mde;*.adp;*.ade;*.accdb|All Files(*.*)|*.*";
			// The folder is shared through Helper and updated after a successful pick; the
			// workgroup browse neither reads nor updates it.
			if (Helper.LastLoadFolder != string.Empty) ofdBrowse.InitialDirectory = Helper.LastLoadFolder;
			
			if (ofdBrowse.ShowDialog(this) == DialogResult.OK )
			{
				txtDatabase.Text = ofdBrowse.FileName;
				Helper.LastLoadFolder = Path.GetDirectoryName(ofdBrowse.FileName);
			}

			txtDatabase.Focus();
		}

		private void butBrowseSystemDatabase_Click(object sender, System.EventArgs e)
		{
			ofdBrowse.Filter = "MS Access Workgroup File (*.mdw;*.mda)|*.mdw;*.mda";

			if (ofdBrowse.ShowDialog(this) == DialogResult.OK )
				txtSystemDatabase.Text = ofdBrowse.FileName;

			txtSystemDatabase.Focus();
		}

		/// <summary>
		/// Shared by all text boxes, so tabbing into one selects its whole value for overwriting.
		/// </summary>
		private void Textbox_Enter(object sender, System.EventArgs e)
		{
			(sender as TextBox).SelectAll();
		}

		/// <summary>
		/// Each text handler copies its box into the matching property, then marks the page
		/// changed.
		/// </summary>
		private void txtDatabase_TextChanged(object sender, System.EventArgs e)
		{
			(this.Properties as MSAccessReadProperties).Database = txtDatabase.Text;

			PageChanged();
		}

		private void txtDatabasePassword_TextChanged(object sender, System.EventArgs e)
		{
			(this.Properties as MSAccessReadProperties).DatabasePassword = txtDatabasePassword.Text;

			PageChanged();
		}

		private void txtPassword_TextChanged(object sender, System.EventArgs e)
		{
			(this.Properties as MSAccessReadProperties).Password = txtPassword.Text;

			PageChanged();
		}

		private void txtSystemDatabase_TextChanged(object sender, System.EventArgs e)
		{
			(this.Properties as MSAccessReadProperties).SystemDatabase = txtSystemDatabase.Text;
			
			PageChanged();
		}

		private void txtUsername_TextChanged(object sender, System.EventArgs e)
		{
			(this.Properties as MSAccessReadProperties).Username = txtUsername.Text;

			PageChanged();
		}

		/// <summary>
		/// Ignored while updates are held or when nothing is selected; otherwise the selected
		/// item's type and name become the query source.
		/// </summary>
		private void dbvDatabase_SelectionChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates && (dbvDatabase.SelectedItem != null))
			{
				MSAccessReadProperties properties = this.Properties as MSAccessReadProperties;

				properties.QueryType = dbvDatabase.SelectedItem.Type;
				properties.Query = dbvDatabase.SelectedItem.Name;
				PageChanged();
			}
		}

		/// <summary>
		/// Any SQL edit switches the source to SQL, taking the text from the selected item's Name.
		/// </summary>
		private void dbvDatabase_SQLChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				MSAccessReadProperties properties = this.Properties as MSAccessReadProperties;

				properties.QueryType = QueryType.SQL;
				properties.Query = dbvDatabase.SelectedItem.Name;
				PageChanged();
			}
		}

		#endregion
	}
}
