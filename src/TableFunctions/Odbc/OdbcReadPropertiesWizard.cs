/*
 * Three-page wizard that collects settings for reading records through ODBC into the
 * OdbcReadProperties object held in base.Properties. Page 1 picks a system, user or file DSN plus
 * a user id and password; page 2 lists the source's tables and views, plus a SQL entry, in a
 * DatabaseView; page 3 fills a preview grid from the chosen query. Control handlers write straight
 * into the properties and call PageChanged, which marks the current page dirty so DisplayPage
 * rebuilds a later page only after something before it changed. _holdUpdates mutes those handlers
 * while code, not the user, fills the controls.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Wizard;
using Vallerio.DataSlave.Common;
using System.Data.Odbc;


namespace Vallerio.DataSlave.TableFunctions.Odbc 
{
	/// <summary>
	/// Gets the header, footer, page counter and Next button state from WizardDialog and overrides
	/// its page hooks.
	/// </summary>
	public class OdbcReadPropertiesWizard : WizardDialog
	{
		/// <summary>
		/// True while code fills controls, so their change handlers neither write to the properties
		/// nor mark a page changed.
		/// </summary>
		private bool _holdUpdates = false;
		/// <summary>
		/// Starts true so the first visit to page 2 loads the table and view lists; PageChanged
		/// sets it on page 1 and page 2 clears it after loading.
		/// </summary>
		private bool _page1Changed = true;
		/// <summary>
		/// Starts true so the first visit to page 3 runs the preview; set by edits on page 2 or by
		/// a reload of page 2, cleared once page 3 is shown.
		/// </summary>
		private bool _page2Changed = true;

		#region Class Constructors
		public OdbcReadPropertiesWizard()
		{
			InitializeComponent();

			// Must be set before any page is shown, since every handler reads base.Properties
			// through an as-cast, which yields null for any other type.
			base.Properties = new OdbcReadProperties();
			// Matches the three panels and the three cases handled in DisplayPage and ShowHelp.
			TotalPages = 3;

			if (Preferences.HelpEnabled)
			{
				helpWizard.HelpNamespace = Runtime.ApplicationFolder + @"\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this, "Reference.htm");
				helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
			}
		}
		#endregion

		#region Windows Form Designer generated code

		private System.Windows.Forms.Panel pnlPage1;
		private IContainer components = null;
		private System.Windows.Forms.ComboBox cboSystemDSN;
		private System.Windows.Forms.RadioButton optSystemDSN;
		private System.Windows.Forms.RadioButton optUserDSN;
		private System.Windows.Forms.ComboBox cboUserDSN;
		private System.Windows.Forms.RadioButton optFileDSN;
		private System.Windows.Forms.TextBox txtFileDSN;
		private System.Windows.Forms.Button butFileDSN;
		private System.Windows.Forms.OpenFileDialog ofdBrowse;
		private System.Windows.Forms.Button butRefresh;
		private System.Windows.Forms.Button butManage;
		private System.Windows.Forms.Panel pnlPage2;
		private DatabaseView dbvDatabase;
		private System.Windows.Forms.Label lblUserId;
		private System.Windows.Forms.TextBox txtUserId;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Panel pnlPage3;
		private System.Windows.Forms.DataGrid grdPreview;
		private System.Windows.Forms.Button button1;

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

		#region Designer generated code

		private void InitializeComponent()
		{
			this.pnlPage1 = new System.Windows.Forms.Panel();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtUserId = new System.Windows.Forms.TextBox();
			this.lblUserId = new System.Windows.Forms.Label();
			this.butManage = new System.Windows.Forms.Button();
			this.butRefresh = new System.Windows.Forms.Button();
			this.butFileDSN = new System.Windows.Forms.Button();
			this.txtFileDSN = new System.Windows.Forms.TextBox();
			this.optFileDSN = new System.Windows.Forms.RadioButton();
			this.optUserDSN = new System.Windows.Forms.RadioButton();
			this.cboUserDSN = new System.Windows.Forms.ComboBox();
			this.optSystemDSN = new System.Windows.Forms.RadioButton();
			this.cboSystemDSN = new System.Windows.Forms.ComboBox();
			this.button1 = new System.Windows.Forms.Button();
			this.ofdBrowse = new System.Windows.Forms.OpenFileDialog();
			this.pnlPage2 = new System.Windows.Forms.Panel();
			this.dbvDatabase = new Vallerio.DataSlave.UI.Controls.DatabaseView();
			this.pnlPage3 = new System.Windows.Forms.Panel();
			this.grdPreview = new System.Windows.Forms.DataGrid();
			this.pnlPage1.SuspendLayout();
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
			this.pnlPage1.Controls.Add(this.txtPassword);
			this.pnlPage1.Controls.Add(this.lblPassword);
			this.pnlPage1.Controls.Add(this.txtUserId);
			this.pnlPage1.Controls.Add(this.lblUserId);
			this.pnlPage1.Controls.Add(this.butManage);
			this.pnlPage1.Controls.Add(this.butRefresh);
			this.pnlPage1.Controls.Add(this.butFileDSN);
			this.pnlPage1.Controls.Add(this.txtFileDSN);
			this.pnlPage1.Controls.Add(this.optFileDSN);
			this.pnlPage1.Controls.Add(this.optUserDSN);
			this.pnlPage1.Controls.Add(this.cboUserDSN);
			this.pnlPage1.Controls.Add(this.optSystemDSN);
			this.pnlPage1.Controls.Add(this.cboSystemDSN);
			this.pnlPage1.Location = new System.Drawing.Point(0, 72);
			this.pnlPage1.Name = "pnlPage1";
			this.pnlPage1.Size = new System.Drawing.Size(520, 264);
			this.pnlPage1.TabIndex = 19;
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(176, 192);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(160, 21);
			this.txtPassword.TabIndex = 27;
			this.txtPassword.Text = "";
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			this.txtPassword.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(176, 176);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.TabIndex = 26;
			this.lblPassword.Text = "Password";
			// 
			// txtUserId
			// 
			this.txtUserId.Location = new System.Drawing.Point(8, 192);
			this.txtUserId.Name = "txtUserId";
			this.txtUserId.Size = new System.Drawing.Size(160, 21);
			this.txtUserId.TabIndex = 25;
			this.txtUserId.Text = "";
			this.txtUserId.TextChanged += new System.EventHandler(this.txtUserId_TextChanged);
			this.txtUserId.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblUserId
			// 
			this.lblUserId.Location = new System.Drawing.Point(8, 176);
			this.lblUserId.Name = "lblUserId";
			this.lblUserId.TabIndex = 24;
			this.lblUserId.Text = "User Id";
			// 
			// butManage
			// 
			this.butManage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butManage.Location = new System.Drawing.Point(176, 232);
			this.butManage.Name = "butManage";
			this.butManage.Size = new System.Drawing.Size(160, 23);
			this.butManage.TabIndex = 23;
			this.butManage.Text = "Manage Data Sources";
			this.butManage.Click += new System.EventHandler(this.butManage_Click);
			// 
			// butRefresh
			// 
			this.butRefresh.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butRefresh.Location = new System.Drawing.Point(8, 232);
			this.butRefresh.Name = "butRefresh";
			this.butRefresh.Size = new System.Drawing.Size(160, 23);
			this.butRefresh.TabIndex = 22;
			this.butRefresh.Text = "Refresh Data Sources";
			this.butRefresh.Click += new System.EventHandler(this.butRefresh_Click);
			// 
			// butFileDSN
			// 
			this.butFileDSN.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butFileDSN.Location = new System.Drawing.Point(488, 144);
			this.butFileDSN.Name = "butFileDSN";
			this.butFileDSN.Size = new System.Drawing.Size(24, 21);
			this.butFileDSN.TabIndex = 21;
			this.butFileDSN.Text = "...";
			this.butFileDSN.Click += new System.EventHandler(this.butFileDSN_Click);
			// 
			// txtFileDSN
			// 
			this.txtFileDSN.Location = new System.Drawing.Point(24, 144);
			this.txtFileDSN.Name = "txtFileDSN";
			this.txtFileDSN.Size = new System.Drawing.Size(464, 21);
			this.txtFileDSN.TabIndex = 20;
			this.txtFileDSN.Text = "";
			this.txtFileDSN.TextChanged += new System.EventHandler(this.txtFileDSN_TextChanged);
			this.txtFileDSN.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// optFileDSN
			// 
			this.optFileDSN.Location = new System.Drawing.Point(8, 120);
			this.optFileDSN.Name = "optFileDSN";
			this.optFileDSN.TabIndex = 19;
			this.optFileDSN.Text = "File DSN";
			this.optFileDSN.CheckedChanged += new System.EventHandler(this.optFileDSN_CheckedChanged);
			// 
			// optUserDSN
			// 
			this.optUserDSN.Location = new System.Drawing.Point(8, 64);
			this.optUserDSN.Name = "optUserDSN";
			this.optUserDSN.TabIndex = 17;
			this.optUserDSN.Text = "User DSN";
			this.optUserDSN.CheckedChanged += new System.EventHandler(this.optUserDSN_CheckedChanged);
			// 
			// cboUserDSN
			// 
			this.cboUserDSN.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboUserDSN.Location = new System.Drawing.Point(24, 88);
			this.cboUserDSN.Name = "cboUserDSN";
			this.cboUserDSN.Size = new System.Drawing.Size(488, 23);
			this.cboUserDSN.TabIndex = 16;
			this.cboUserDSN.SelectedIndexChanged += new System.EventHandler(this.cboUserDSN_SelectedIndexChanged);
			// 
			// optSystemDSN
			// 
			this.optSystemDSN.Location = new System.Drawing.Point(8, 8);
			this.optSystemDSN.Name = "optSystemDSN";
			this.optSystemDSN.TabIndex = 15;
			this.optSystemDSN.Text = "System DSN";
			this.optSystemDSN.CheckedChanged += new System.EventHandler(this.optSystemDSN_CheckedChanged);
			// 
			// cboSystemDSN
			// 
			this.cboSystemDSN.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboSystemDSN.Location = new System.Drawing.Point(24, 32);
			this.cboSystemDSN.Name = "cboSystemDSN";
			this.cboSystemDSN.Size = new System.Drawing.Size(488, 23);
			this.cboSystemDSN.TabIndex = 14;
			this.cboSystemDSN.SelectedIndexChanged += new System.EventHandler(this.cboSystemDSN_SelectedIndexChanged);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(0, 0);
			this.button1.Name = "button1";
			this.button1.TabIndex = 0;
			// 
			// pnlPage2
			// 
			this.pnlPage2.Controls.Add(this.dbvDatabase);
			this.pnlPage2.Location = new System.Drawing.Point(0, 72);
			this.pnlPage2.Name = "pnlPage2";
			this.pnlPage2.Size = new System.Drawing.Size(520, 264);
			this.pnlPage2.TabIndex = 20;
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
			this.pnlPage3.TabIndex = 21;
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
			// OdbcReadPropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.pnlPage1);
			this.Controls.Add(this.pnlPage3);
			this.Controls.Add(this.pnlPage2);
			this.Name = "OdbcReadPropertiesWizard";
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlPage2, 0);
			this.Controls.SetChildIndex(this.pnlPage3, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.pnlPage1.ResumeLayout(false);
			this.pnlPage2.ResumeLayout(false);
			this.pnlPage3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grdPreview)).EndInit();
			this.ResumeLayout(false);

		}
		
		#endregion
		#endregion

		#region WizardDialog Overrides

		protected override void DisplayPage()
		{
			//-- Get properties
			OdbcReadProperties p = base.Properties as OdbcReadProperties;
			OdbcConnection conn = null;

			// Each case shows one panel and hides the other two, sets the header text and help
			// topic, then loads that page's content.
			switch (PageNumber)
			{
				case 1:
					pnlPage1.Visible = true;
					pnlPage2.Visible = false;
					pnlPage3.Visible = false;

					//-- SET Page Header Text
					PageTitle = "Connection";
					PageDescription = "Details neccessary in order to connect with an ODBC Data Source.";
					// Repaints the header before the slower DSN or database loading below.
					Refresh();

					//-- GET Available DSNs
					RefreshDSNs();
		
					//-- GET User Id / Password
					txtUserId.Text = p.UserId;
					// Runs after RefreshDSNs, so a saved DSN replaced by the first listed one has
					// already emptied these values; with _holdUpdates released, the TextChanged
					// handlers write the same values back and mark page 1 changed.
					txtPassword.Text = p.Password;					
		

					//-- Sets the Help Topic
					helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Read_ODBC_Sel.htm");
					break;

				case 2: 
					pnlPage2.Visible = true;
					pnlPage1.Visible = false;
					pnlPage3.Visible = false;

					//-- Sets the Page Header Text
					PageTitle = "Record Source";
					PageDescription = "Provides information on which records should be returned.";
					Refresh();

					//-- Build Connection
					conn = new OdbcConnection(Helper.GetConnectionString(p));

					//-- DISP Table properties
					//  Execute this code if the Page 1 has been changed and has not been
					//   accessed before.  Otherwise, do not change the properties.  This
					//   makes the database work similar to the rest of the wizard.
					if (_page1Changed)
					{
						// A reload of the record source list means the preview must be rebuilt
						// too.
						_page2Changed = true;
						// Held so Clear, AddRange and SelectItem below don't overwrite p.QueryType
						// and p.Query through the selection handler.
						_holdUpdates = true;	
						
						try
						{
							Cursor = Cursors.WaitCursor;

							//-- Save the current selection
							DatabaseItem selectedItem = new DatabaseItem(p.QueryType, p.Query);

							//-- Clear current items
							dbvDatabase.Clear();

							//-- Get a list of tables
							dbvDatabase.AddRange(QueryType.Table, Helper.AvailableTables(conn));

							//-- Get a list of views
							dbvDatabase.AddRange(QueryType.View, Helper.AvailableViews(conn));

							//-- Tables and View are expanded
							dbvDatabase.ExpandAll();

							//-- Get parameterized SQL
							if (p.QueryType == QueryType.Sql)
								dbvDatabase.Add(selectedItem);
							else
								dbvDatabase.Add(QueryType.Sql, string.Empty);

							//--  Select the parameter SQL item
							dbvDatabase.SelectItem(selectedItem);

							//-- If no item is selected, select the first item
							if (dbvDatabase.SelectedItem == null)
							{
								// Released so SelectFirstItem fires SelectionChanged and stores
								// that item in the properties; for example, a saved table missing
								// from a newly chosen DSN is replaced by the first listed item.
								_holdUpdates = false;
								dbvDatabase.SelectFirstItem();
							}

						}
						catch (Exception)
						{						
						}
						finally
						{
							Cursor = Cursors.Default;
						}
						
						//-- Update state of the next button
						NextButtonEnabled = dbvDatabase.SelectedItem != null;
						
						_holdUpdates = false;
						
					} //-- Initial load of database

					// Cleared even when no reload ran, so returning to page 2 keeps the user's
					// current selection.
					_page1Changed = false;

					//-- Sets the Help Topic
					helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Read_ODBC_Table.htm");
					
					//-- Set focus to database
					dbvDatabase.Focus();
		
					break;

				case 3:
					pnlPage3.Visible = true;
					pnlPage1.Visible = false;
					pnlPage2.Visible = false;

					//-- Sets the Page Header Text
					PageTitle = "Preview";
					PageDescription = "Previews the first 50 records that will be returned.";
					Refresh();

					//-- Preview reserve view
					if (_page2Changed)
					{
						try
						{
							Cursor = Cursors.WaitCursor;

							// Builds the command from the stored query and type, binds the grid to
							// the preview records and applies the grid style after binding.
							conn = new OdbcConnection(Helper.GetConnectionString(p));
							OdbcCommand cmd = Helper.BuildSelectCommand(p.Query, p.QueryType, conn);
							grdPreview.DataSource = Helper.GetPreviewRecords(cmd);
							GridHelper.ApplyApplicationStyle(grdPreview);
						}
						catch (Exception)
						{
						}
						finally
						{
							Cursor = Cursors.Default;
						}		
					}

					// Cleared so a later visit to page 3 reuses the grid unless page 2 is marked
					// changed again.
					_page2Changed = false;
					//-- Sets the Help Topic
					helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Read_ODBC_Preview.htm");
					break;
			}
		}

		/// <summary>
		/// Returns false after a warning box to keep the wizard on the current page; page numbers
		/// other than 1 and 2 always pass.
		/// </summary>
		protected override bool ValidatePage()
		{
			OdbcReadProperties p = base.Properties as OdbcReadProperties;

			string Error = string.Empty;

			switch (PageNumber)
			{
				case 1:
					//-- Validate Connection
					Cursor = Cursors.WaitCursor;

					// An empty string means the connection built from the current properties is
					// usable; any other text becomes the warning message.
					Error = DataHelper.ValidateConnection(new OdbcConnection(Helper.GetConnectionString(p)));

					Cursor = Cursors.Default;

					if (Error != string.Empty)
					{
						MessageBox.Show(this, Error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					break;

				case 2:
					//-- Validate Record Source Details
					Cursor = Cursors.WaitCursor;

					OdbcConnection conn = new OdbcConnection(Helper.GetConnectionString(p));
					// Checks the stored query against the same connection string that page 3 later
					// uses for the preview.
					Error = DataHelper.ValidateRecordSource(Helper.BuildSelectCommand(p.Query, p.QueryType, conn));

					Cursor = Cursors.Default;

					if (Error != string.Empty)
					{
						MessageBox.Show(this, Error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// Uses the same topic per page as DisplayPage; any other page number falls back to the
		/// general ODBC read topic.
		/// </summary>
		protected override void ShowHelp()
		{
			//-- Launch help manual
			switch (PageNumber)
			{
				case 1: 
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Read_ODBC_Sel.htm");
					break;
	
				case 2: 
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Read_ODBC_Table.htm");
					break;
	
				case 3:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Read_ODBC_Preview.htm");
					break;
	
				default: 
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Read_ODBC.htm");
					break;
			}
		}

		/// <summary>
		/// Called by the control handlers after each property change; it marks the current page
		/// dirty so the following page rebuilds its content.
		/// </summary>
		protected override void PageChanged()
		{
			base.PageChanged ();

			switch (PageNumber)
			{
				case 1:
					// Forces page 2 to reload its table and view lists for the new connection
					// details.
					_page1Changed = true;
					break;

				case 2:
					// The Next button follows whether the database view has a selection.
					_page2Changed = true;

					//-- Update the state of the next button
					if (dbvDatabase.SelectedItem != null)
						base.NextButtonEnabled = true;
					else
						base.NextButtonEnabled = false;

					break;
			}
		}

		#endregion

		#region Control Events
		/// <summary>
		/// Each DSN option records its type and takes the DSN from its own control, so switching
		/// options reuses that control's value; the option being unchecked fires too, and then only
		/// the enabled state is refreshed.
		/// </summary>
		private void optSystemDSN_CheckedChanged(object sender, System.EventArgs e)
		{
			if (optSystemDSN.Checked && !_holdUpdates)
			{
				(base.Properties as OdbcProperties).DsnType = DsnTypes.SystemDSN;
				(base.Properties as OdbcProperties).DSN = cboSystemDSN.Text;
				PageChanged();
			}
			RefreshPage1State();
		}

		private void optUserDSN_CheckedChanged(object sender, System.EventArgs e)
		{
			if (optUserDSN.Checked && !_holdUpdates)
			{
				(base.Properties as OdbcProperties).DsnType = DsnTypes.UserDSN;
				(base.Properties as OdbcProperties).DSN = cboUserDSN.Text;
				PageChanged();
			}
			RefreshPage1State();
		}

		private void optFileDSN_CheckedChanged(object sender, System.EventArgs e)
		{
			if (optFileDSN.Checked && !_holdUpdates)
			{
				(base.Properties as OdbcProperties).DsnType = DsnTypes.FileDSN;
				(base.Properties as OdbcProperties).DSN = txtFileDSN.Text;
				PageChanged();
			}
			RefreshPage1State();
		}

		/// <summary>
		/// A newly chosen DSN blanks the user id and password; with _holdUpdates false their
		/// TextChanged handlers also blank UserId and Password in the properties.
		/// </summary>
		private void cboSystemDSN_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{ 
				(base.Properties as OdbcProperties).DSN = cboSystemDSN.Text;
				txtUserId.Text = "";
				txtPassword.Text = "";
				PageChanged();
			}

			RefreshPage1State();
		}

		private void cboUserDSN_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{ 
				(base.Properties as OdbcProperties).DSN = cboUserDSN.Text;
				txtUserId.Text = "";
				txtPassword.Text = "";
				PageChanged();
			}

			RefreshPage1State();
		}

		/// <summary>
		/// Each keystroke stores the path as the DSN and clears the credentials.
		/// </summary>
		private void txtFileDSN_TextChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{ 
				(base.Properties as OdbcProperties).DSN = txtFileDSN.Text;
				txtUserId.Text = "";
				txtPassword.Text = "";
				PageChanged();
			}

			RefreshPage1State();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Fills the system list with Helper.DsnList(true) and the user list with
		/// Helper.DsnList(false), then restores the option and DSN saved in the properties.
		/// </summary>
		private void RefreshDSNs()
		{
			OdbcReadProperties properties = base.Properties as OdbcReadProperties;
	
			// Held so clearing and filling the lists and checking an option leave the saved DSN
			// type, DSN and credentials untouched.
			_holdUpdates = true;

			cboSystemDSN.Items.Clear();
			cboSystemDSN.Items.AddRange(Helper.DsnList(true));

			cboUserDSN.Items.Clear();
			cboUserDSN.Items.AddRange(Helper.DsnList(false));

			if (properties.DsnType == DsnTypes.SystemDSN)
			{
				optSystemDSN.Checked = true;
				// Held while the saved DSN is selected, so its user id and password stay.
				// Released only when the first available DSN is picked instead, so that choice
				// is stored in the properties and its SelectedIndexChanged clears the user id
				// and password.

				if (cboSystemDSN.Items.Contains(properties.DSN))
					cboSystemDSN.SelectedIndex = cboSystemDSN.Items.IndexOf(properties.DSN);
				else
				{
					_holdUpdates = false;
					if (cboSystemDSN.Items.Count > 0)
						cboSystemDSN.SelectedIndex = 0;
				}
				// Released on both paths so later user edits are recorded.
				_holdUpdates = false;
			}
			else if (properties.DsnType == DsnTypes.UserDSN)
			{
				optUserDSN.Checked = true;

				if (cboUserDSN.Items.Contains(properties.DSN))
					cboUserDSN.SelectedIndex = cboUserDSN.Items.IndexOf(properties.DSN);
				else
				{
					_holdUpdates = false;
					if (cboUserDSN.Items.Count > 0)
						cboUserDSN.SelectedIndex = 0;
				}
				_holdUpdates = false;
			}
			else
			{
				// Any type other than system or user is treated as a file DSN, and the saved path
				// is restored while updates are still held.
				optFileDSN.Checked = true;
				txtFileDSN.Text = properties.DSN;
				_holdUpdates = false;
			}

			RefreshPage1State();
		}

		private void RefreshPage1State()
		{
			//-- Enabled controls
			cboSystemDSN.Enabled = optSystemDSN.Checked;
			cboUserDSN.Enabled = optUserDSN.Checked;
			txtFileDSN.Enabled = optFileDSN.Checked;
			butFileDSN.Enabled = optFileDSN.Checked;

			//-- Update state of the next button
			try
			{
				// Next needs a selected entry for a system or user DSN, or an existing file for a
				// file DSN; for example, a typed path to a missing file leaves Next disabled, and
				// any exception also disables it.
				NextButtonEnabled = ((optSystemDSN.Checked && (cboSystemDSN.SelectedIndex > -1))
					|| (optUserDSN.Checked && (cboUserDSN.SelectedIndex > -1))
					|| (optFileDSN.Checked && File.Exists(txtFileDSN.Text)));
			}
			catch
			{
				NextButtonEnabled = false;
			}
		}
		#endregion

		/// <summary>
		/// Shared Enter handler for the text boxes, so typing replaces the whole value.
		/// </summary>
		private void Textbox_Enter (object sender, System.EventArgs e)
		{
			(sender as TextBox).SelectAll();
		}

		private void txtUserId_TextChanged(object sender, System.EventArgs e)
		{
			// Credentials are written to the properties as typed and mark page 1 changed, which
			// forces page 2 to reload.
			if (!_holdUpdates)
			{ 
				(base.Properties as OdbcProperties).UserId = txtUserId.Text;
				PageChanged();
			}
		}

		private void txtPassword_TextChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{ 
				(base.Properties as OdbcProperties).Password = txtPassword.Text;
				PageChanged();
			}
		}

		private void butFileDSN_Click(object sender, System.EventArgs e)
		{
			// Browsing starts in the ODBC Data Sources folder under the common program files
			// folder, filtered to .dsn files.
			ofdBrowse.InitialDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"ODBC\Data Sources");
			ofdBrowse.Filter = "ODBC Data Sources (*.dsn)|*.dsn";

			if (ofdBrowse.ShowDialog(this) == DialogResult.OK)
			{
				// Setting the text fires txtFileDSN_TextChanged, which stores the path and clears
				// the credentials.
				txtFileDSN.Text = ofdBrowse.FileName;
			}

			txtFileDSN.Focus();
		}

		private void butRefresh_Click(object sender, System.EventArgs e)
		{
			RefreshDSNs();
		}

		private void butManage_Click(object sender, System.EventArgs e)
		{
			try
			{
				//-- Launch the ODBC Manager

				Process proc = new Process();
				// A major OS version below 6 opens the ODBC control panel applet; 6 and above runs
				// odbcad32.exe.
				if (Environment.OSVersion.Version.Major < 6)
					proc.StartInfo = new ProcessStartInfo("odbccp32.cpl");
				else
					proc.StartInfo = new ProcessStartInfo("odbcad32.exe");

				proc.Start();
			}
			catch
			{}
		}

		private void dbvDatabase_SelectionChanged(object sender, System.EventArgs e)
		{
			// Ignored while updates are held or when nothing is selected; otherwise the selected
			// item's type and name become the query.
			if (!_holdUpdates && (dbvDatabase.SelectedItem != null))
			{
				OdbcReadProperties properties = base.Properties as OdbcReadProperties;
				properties.QueryType = dbvDatabase.SelectedItem.Type;
				properties.Query = dbvDatabase.SelectedItem.Name;

				PageChanged();
			}
		}

		private void dbvDatabase_SQLChanged(object sender, System.EventArgs e)
		{	
			// Edits to the SQL text switch the query type to SQL and store the selected item's
			// name as the query text.
			if (!_holdUpdates)
			{
				OdbcReadProperties properties = base.Properties as OdbcReadProperties;
				properties.QueryType = QueryType.Sql;
				properties.Query = dbvDatabase.SelectedItem.Name;

				PageChanged();
			}
		}


	}
}
