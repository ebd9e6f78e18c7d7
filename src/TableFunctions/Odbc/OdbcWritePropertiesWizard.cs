/*
 * A two-page wizard dialog that collects the settings for writing a DataTable to an ODBC data
 * source. Page one picks a system, user or file DSN and its credentials. Page two picks the
 * destination table and the write options, and compares the source schema with the destination's.
 * Each control handler copies its value into the shared Properties object unless _holdUpdates is
 * set, then calls PageChanged. While page one is showing, PageChanged sets _page1Changed, and
 * DisplayPage lists the tables again only when that flag is set. ValidatePage tests the connection
 * before the user can leave page one.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.Odbc
{
	/// <summary>
	/// Summary description for OdbcWritePropertiesWizard.
	/// </summary>
	public class OdbcWritePropertiesWizard : Vallerio.DataSlave.UI.Wizard.WizardDialog
	{
		#region Fields

		/// <summary>
		/// Source table whose schema is shown on page two and compared against the chosen
		/// destination table. It may be null.
		/// </summary>
		private DataTable _source;
		/// <summary>
		/// Starts true so the first visit to page two always loads the table list from the data
		/// source.
		/// </summary>
		private bool _page1Changed = true;
		/// <summary>
		/// While set, control change handlers do not copy control values into Properties.
		/// </summary>
		private bool _holdUpdates = false;

		#endregion

		private System.Windows.Forms.Panel pnlPage1;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtUserId;
		private System.Windows.Forms.Label lblUserId;
		private System.Windows.Forms.Button butManage;
		private System.Windows.Forms.Button butRefresh;
		private System.Windows.Forms.Button butFileDSN;
		private System.Windows.Forms.TextBox txtFileDSN;
		private System.Windows.Forms.RadioButton optFileDSN;
		private System.Windows.Forms.RadioButton optUserDSN;
		private System.Windows.Forms.ComboBox cboUserDSN;
		private System.Windows.Forms.RadioButton optSystemDSN;
		private System.Windows.Forms.ComboBox cboSystemDSN;
		private System.Windows.Forms.OpenFileDialog ofdBrowse;
		private System.Windows.Forms.Panel pnlPage2;
		private System.Windows.Forms.CheckBox chkRemoveExistingRows;
		private System.Windows.Forms.Label lblSourceSchema;
		private Vallerio.DataSlave.UI.Controls.SchemaEditor2 sedSchema;
		private System.Windows.Forms.Label lblWarning;
		private System.Windows.Forms.ComboBox cboTable;
		private System.Windows.Forms.Label lblTable;
		private System.Windows.Forms.Label lblMatches;
		private System.Windows.Forms.CheckBox chkRollbackOnError;
		private System.Windows.Forms.CheckBox chkBracketColumns;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Construction & Destruction

		public OdbcWritePropertiesWizard(DataTable source)
		{
			_source = source;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The wizard starts with fresh default properties. The callers read the results back
			// from Properties.
			Properties = new OdbcWriteProperties();
			// Must match the pages handled by DisplayPage, ValidatePage and ShowHelp, which each
			// have a case for pages 1 and 2 only.
			TotalPages = 2;

			// setup context sensitive help
			if(Preferences.HelpEnabled)
			{
				// The per-page keywords set later in DisplayPage replace this initial
				// Reference.htm topic.
				helpWizard.HelpNamespace = Runtime.ApplicationFolder + @"\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this, @"Reference.htm");
				helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released only when called through Dispose, while the base class is
			// told in both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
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
			this.ofdBrowse = new System.Windows.Forms.OpenFileDialog();
			this.pnlPage2 = new System.Windows.Forms.Panel();
			this.chkBracketColumns = new System.Windows.Forms.CheckBox();
			this.chkRollbackOnError = new System.Windows.Forms.CheckBox();
			this.chkRemoveExistingRows = new System.Windows.Forms.CheckBox();
			this.lblSourceSchema = new System.Windows.Forms.Label();
			this.sedSchema = new Vallerio.DataSlave.UI.Controls.SchemaEditor2();
			this.lblWarning = new System.Windows.Forms.Label();
			this.cboTable = new System.Windows.Forms.ComboBox();
			this.lblTable = new System.Windows.Forms.Label();
			this.lblMatches = new System.Windows.Forms.Label();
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
			this.pnlFooter.TabIndex = 0;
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
			this.pnlPage1.TabIndex = 20;
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(176, 192);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(160, 21);
			this.txtPassword.TabIndex = 7;
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			this.txtPassword.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(176, 176);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(100, 23);
			this.lblPassword.TabIndex = 5;
			this.lblPassword.Text = "Password";
			// 
			// txtUserId
			// 
			this.txtUserId.Location = new System.Drawing.Point(8, 192);
			this.txtUserId.Name = "txtUserId";
			this.txtUserId.Size = new System.Drawing.Size(160, 21);
			this.txtUserId.TabIndex = 6;
			this.txtUserId.TextChanged += new System.EventHandler(this.txtUserId_TextChanged);
			this.txtUserId.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblUserId
			// 
			this.lblUserId.Location = new System.Drawing.Point(8, 176);
			this.lblUserId.Name = "lblUserId";
			this.lblUserId.Size = new System.Drawing.Size(100, 23);
			this.lblUserId.TabIndex = 4;
			this.lblUserId.Text = "User Id";
			// 
			// butManage
			// 
			this.butManage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butManage.Location = new System.Drawing.Point(176, 232);
			this.butManage.Name = "butManage";
			this.butManage.Size = new System.Drawing.Size(160, 23);
			this.butManage.TabIndex = 9;
			this.butManage.Text = "Manage Data Sources";
			this.butManage.Click += new System.EventHandler(this.butManage_Click);
			// 
			// butRefresh
			// 
			this.butRefresh.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butRefresh.Location = new System.Drawing.Point(8, 232);
			this.butRefresh.Name = "butRefresh";
			this.butRefresh.Size = new System.Drawing.Size(160, 23);
			this.butRefresh.TabIndex = 8;
			this.butRefresh.Text = "Refresh Data Sources";
			this.butRefresh.Click += new System.EventHandler(this.butRefresh_Click);
			// 
			// butFileDSN
			// 
			this.butFileDSN.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butFileDSN.Location = new System.Drawing.Point(488, 144);
			this.butFileDSN.Name = "butFileDSN";
			this.butFileDSN.Size = new System.Drawing.Size(24, 21);
			this.butFileDSN.TabIndex = 3;
			this.butFileDSN.Text = "...";
			this.butFileDSN.Click += new System.EventHandler(this.butFileDSN_Click);
			// 
			// txtFileDSN
			// 
			this.txtFileDSN.Location = new System.Drawing.Point(24, 144);
			this.txtFileDSN.Name = "txtFileDSN";
			this.txtFileDSN.Size = new System.Drawing.Size(464, 21);
			this.txtFileDSN.TabIndex = 2;
			this.txtFileDSN.TextChanged += new System.EventHandler(this.txtFileDSN_TextChanged);
			this.txtFileDSN.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// optFileDSN
			// 
			this.optFileDSN.Location = new System.Drawing.Point(8, 120);
			this.optFileDSN.Name = "optFileDSN";
			this.optFileDSN.Size = new System.Drawing.Size(104, 24);
			this.optFileDSN.TabIndex = 1;
			this.optFileDSN.Text = "File DSN";
			this.optFileDSN.CheckedChanged += new System.EventHandler(this.optFileDSN_CheckedChanged);
			// 
			// optUserDSN
			// 
			this.optUserDSN.Location = new System.Drawing.Point(8, 64);
			this.optUserDSN.Name = "optUserDSN";
			this.optUserDSN.Size = new System.Drawing.Size(104, 24);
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
			this.cboUserDSN.TabIndex = 0;
			this.cboUserDSN.SelectedIndexChanged += new System.EventHandler(this.cboUserDSN_SelectedIndexChanged);
			// 
			// optSystemDSN
			// 
			this.optSystemDSN.Location = new System.Drawing.Point(8, 8);
			this.optSystemDSN.Name = "optSystemDSN";
			this.optSystemDSN.Size = new System.Drawing.Size(104, 24);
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
			// pnlPage2
			// 
			this.pnlPage2.Controls.Add(this.chkBracketColumns);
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
			this.pnlPage2.TabIndex = 21;
			// 
			// chkBracketColumns
			// 
			this.chkBracketColumns.Location = new System.Drawing.Point(351, 49);
			this.chkBracketColumns.Name = "chkBracketColumns";
			this.chkBracketColumns.Size = new System.Drawing.Size(165, 22);
			this.chkBracketColumns.TabIndex = 7;
			this.chkBracketColumns.Text = "Bracket Column Names";
			this.chkBracketColumns.CheckedChanged += new System.EventHandler(this.chkBracketColumns_CheckedChanged);
			// 
			// chkRollbackOnError
			// 
			this.chkRollbackOnError.Location = new System.Drawing.Point(152, 48);
			this.chkRollbackOnError.Name = "chkRollbackOnError";
			this.chkRollbackOnError.Size = new System.Drawing.Size(248, 24);
			this.chkRollbackOnError.TabIndex = 6;
			this.chkRollbackOnError.Text = "Rollback On Error (if supported)";
			this.chkRollbackOnError.CheckedChanged += new System.EventHandler(this.chkRollbackOnError_CheckedChanged);
			// 
			// chkRemoveExistingRows
			// 
			this.chkRemoveExistingRows.Location = new System.Drawing.Point(8, 48);
			this.chkRemoveExistingRows.Name = "chkRemoveExistingRows";
			this.chkRemoveExistingRows.Size = new System.Drawing.Size(152, 22);
			this.chkRemoveExistingRows.TabIndex = 5;
			this.chkRemoveExistingRows.Text = "Delete Existing Rows";
			this.chkRemoveExistingRows.CheckedChanged += new System.EventHandler(this.chkRemoveExistingRows_CheckedChanged);
			// 
			// lblSourceSchema
			// 
			this.lblSourceSchema.Location = new System.Drawing.Point(8, 72);
			this.lblSourceSchema.Name = "lblSourceSchema";
			this.lblSourceSchema.Size = new System.Drawing.Size(152, 16);
			this.lblSourceSchema.TabIndex = 8;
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
			this.sedSchema.TabIndex = 1;
			// 
			// lblWarning
			// 
			this.lblWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblWarning.ForeColor = System.Drawing.Color.Red;
			this.lblWarning.Location = new System.Drawing.Point(8, 232);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new System.Drawing.Size(504, 32);
			this.lblWarning.TabIndex = 2;
			this.lblWarning.Text = "Warning! Primary Keys absent or do not match. Rows will be appended, possibly l" +
				"eading to duplicate data.";
			this.lblWarning.Visible = false;
			// 
			// cboTable
			// 
			this.cboTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboTable.Location = new System.Drawing.Point(8, 24);
			this.cboTable.Name = "cboTable";
			this.cboTable.Size = new System.Drawing.Size(504, 23);
			this.cboTable.TabIndex = 4;
			this.cboTable.SelectedIndexChanged += new System.EventHandler(this.cboTable_SelectedIndexChanged);
			// 
			// lblTable
			// 
			this.lblTable.Location = new System.Drawing.Point(8, 8);
			this.lblTable.Name = "lblTable";
			this.lblTable.Size = new System.Drawing.Size(152, 16);
			this.lblTable.TabIndex = 3;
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
			// OdbcWritePropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.pnlPage2);
			this.Controls.Add(this.pnlPage1);
			this.Name = "OdbcWritePropertiesWizard";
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

		#region Base Class Methods

		/// <summary>
		/// Shows one page and loads its controls from Properties. The control handlers then write
		/// the user's edits back into Properties.
		/// </summary>
		protected override void DisplayPage()
		{
			// The constructor assigned an OdbcWriteProperties, so this cast returns that same
			// object and the page loads read the values the handlers stored.
			OdbcWriteProperties properties = Properties as OdbcWriteProperties;

			switch(PageNumber)
			{
				#region Page 1 - Connection

				case 1:

					pnlPage1.Visible = true;
					pnlPage2.Visible = false;
					this.PageTitle = "Connection";
					this.PageDescription = "Details neccessary in order to connect with an ODBC Data Source.";

					// Repaints the newly shown panel and titles before the DSN lookup that
					// follows.
					this.Refresh();

					// Runs before the credential boxes are filled, because a missing saved DSN
					// makes it select the first entry, whose handler clears UserId and Password in
					// Properties; the boxes then load those cleared values.
					RefreshDSNs();
					txtUserId.Text = properties.UserId;
					txtPassword.Text = properties.Password;

					helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Write_ODBC_Sel.htm");
					break;
				
					#endregion

				#region Page 2 - Table

				case 2:

					pnlPage2.Visible = true;
					pnlPage1.Visible = false;
					this.PageTitle = "Table";
					this.PageDescription = "Destination Table to write records to.";

					// Repaints page two before the table listing, which can be slow.
					this.Refresh();

					// Tables are loaded again only after a page-one change, because listing them
					// needs a live connection and can be slow.
					if(_page1Changed)
					{
						this.Cursor = Cursors.WaitCursor;
						RefreshTables();
						this.Cursor = Cursors.Default;
					}

					// With no source table the schema editor is left empty, and RefreshMatch then
					// reports nothing.
					if(_source == null)
					{
						sedSchema.Schema = null;
					}
					else
					{
						// The editor was made read-only in InitializeComponent, so the user sees
						// this schema but cannot change it.
						sedSchema.Schema = DataHelper.CreateSchema(_source);
					}

					// A saved table that the data source no longer lists falls back to the first
					// table. With no tables listed, nothing is selected and ValidatePage rejects
					// the page.
					if(cboTable.Items.Contains(properties.Table))
					{
						// Changing the index raises cboTable_SelectedIndexChanged, which stores
						// the table name and runs RefreshMatch against the destination.
						cboTable.SelectedIndex = cboTable.Items.IndexOf(properties.Table);
					}
					else if(cboTable.Items.Count > 0)
					{
						cboTable.SelectedIndex = 0;
					}

					// A checkbox whose state changes here raises its handler, which writes the
					// same value back; PageNumber is 2, so _page1Changed is not touched.
					chkRemoveExistingRows.Checked = properties.RemoveExistingRows;
					chkRollbackOnError.Checked = properties.RollbackOnError;
					chkBracketColumns.Checked = properties.BracketColumnNames;
					// Cleared only once page two has been filled. PageChanged sets it again
					// whenever page-one input changes while PageNumber is 1.
					_page1Changed = false;

					helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Write_ODBC_Table.htm");
					break;

				#endregion
			}
		}

		/// <summary>
		/// Returning false keeps the user on the current page after the warning has been shown; any
		/// page number other than 1 or 2 passes.
		/// </summary>
		protected override bool ValidatePage()
		{
			OdbcWriteProperties properties = Properties as OdbcWriteProperties;

			string errMsg = string.Empty;

			switch(PageNumber)
			{
				#region Page 1 - Connection Confirmation

				case 1:

					this.Cursor = Cursors.WaitCursor;
					// The connection is tested before leaving page one, so a bad DSN or bad
					// credentials stop the wizard here rather than on the table page.
					errMsg = DataHelper.ValidateConnection(new OdbcConnection(Helper.GetConnectionString(properties)));
					this.Cursor = Cursors.Default;

					// An empty string from ValidateConnection means the connection succeeded; any
					// other text is shown as the reason.
					if (errMsg != string.Empty)
					{
						System.Windows.Forms.MessageBox.Show(this, errMsg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					break;

				#endregion

				#region Page 2 - Table Info

				case 2:

					// Only an empty table name is checked. cboTable is a drop-down list, so any
					// non-empty text is one of the listed tables.
					if(cboTable.Text == "")
					{
						System.Windows.Forms.MessageBox.Show(this, "Invalid Destination Table. You must specify a Table where data is to be written.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					break;

					#endregion
			}
			return true;
		}

		/// <summary>
		/// Uses the same topics that DisplayPage assigns as help keywords, with the general ODBC
		/// write topic for any other page number. Unlike the constructor, it does not check
		/// Preferences.HelpEnabled.
		/// </summary>
		protected override void ShowHelp()
		{
			switch(PageNumber)
			{
				case 1:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Write_ODBC_Sel.htm");
					break;

				case 2:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Write_ODBC_Table.htm");
					break;

				default:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Write_ODBC.htm");
					break;

			}
		}

		protected override void PageChanged()
		{
			// Every edit handler in this class calls this method after storing its value.
			base.PageChanged();

			// Only edits made while page one is showing mark the connection as changed. Page-two
			// edits leave the table list cached.
			if(PageNumber == 1)
			{			
				_page1Changed = true;
			}
		}

		#endregion

		#region Events

		private void optSystemDSN_CheckedChanged(object sender, System.EventArgs e)
		{
			// CheckedChanged fires on the option being cleared as well as on the one being
			// checked; only the checked one stores its values, but both refresh the enabled state.
			if(optSystemDSN.Checked && !_holdUpdates)
			{
				(Properties as OdbcProperties).DsnType = DsnTypes.SystemDSN;
				(Properties as OdbcProperties).DSN = cboSystemDSN.Text;
				PageChanged();
			}

			RefreshPage1State();
		}

		private void optUserDSN_CheckedChanged(object sender, System.EventArgs e)
		{
			if(optUserDSN.Checked && !_holdUpdates)
			{
				(Properties as OdbcProperties).DsnType = DsnTypes.UserDSN;
				(Properties as OdbcProperties).DSN = cboUserDSN.Text;
				PageChanged();
			}

			RefreshPage1State();
		}

		private void optFileDSN_CheckedChanged(object sender, System.EventArgs e)
		{
			if(optFileDSN.Checked && !_holdUpdates)
			{
				(Properties as OdbcProperties).DsnType = DsnTypes.FileDSN;
				(Properties as OdbcProperties).DSN = txtFileDSN.Text;
				PageChanged();
			}

			RefreshPage1State();
		}

		private void cboSystemDSN_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				(Properties as OdbcProperties).DSN = cboSystemDSN.Text;
				// A different data source clears the credentials. This also writes empty UserId
				// and Password into Properties through the text handlers.
				txtUserId.Text = "";
				txtPassword.Text = "";
				PageChanged();
			}

			RefreshPage1State();
		}

		private void cboUserDSN_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				(Properties as OdbcProperties).DSN = cboUserDSN.Text;
				txtUserId.Text = "";
				txtPassword.Text = "";
				PageChanged();
			}

			RefreshPage1State();
		}

		private void txtFileDSN_TextChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				(Properties as OdbcProperties).DSN = txtFileDSN.Text;
				txtUserId.Text = "";
				txtPassword.Text = "";
				PageChanged();
				RefreshPage1State();
			}

			RefreshPage1State();
		}


		/// <summary>
		/// Reloads both DSN lists and restores the stored kind and DSN. The argument true fills the
		/// system list and false fills the user list.
		/// </summary>
		private void RefreshDSNs()
		{
			OdbcWriteProperties properties = Properties as OdbcWriteProperties;
			// _holdUpdates stays set until the matching option is checked, so that check does not
			// write DsnType or DSN back into Properties, and repopulating the lists cannot
			// overwrite the stored choice.
			_holdUpdates = true;

			cboSystemDSN.Items.Clear();
			cboSystemDSN.Items.AddRange(Helper.DsnList(true));

			cboUserDSN.Items.Clear();
			cboUserDSN.Items.AddRange(Helper.DsnList(false));

			if(properties.DsnType == DsnTypes.SystemDSN)
			{
				// Raises optSystemDSN_CheckedChanged while updates are held, so only the enabled
				// state is refreshed.
				optSystemDSN.Checked = true;
				// Held while the saved DSN is selected, so its user id and password stay.
				// Released only when the first available DSN is picked instead, so that choice
				// is stored in the properties and its SelectedIndexChanged clears the user id
				// and password.

				if(cboSystemDSN.Items.Contains(properties.DSN))
				{
					cboSystemDSN.SelectedIndex = cboSystemDSN.Items.IndexOf(properties.DSN);
				}
				else
				{
					_holdUpdates = false;
					// For example, a stored DSN that is no longer listed, with entries A and B
					// available, leaves A selected and stored with empty credentials. An empty
					// list selects nothing, keeps the old DSN in Properties, and leaves Next
					// disabled.
					if(cboSystemDSN.Items.Count > 0)
						cboSystemDSN.SelectedIndex = 0;
				}
				// Also releases the hold when the stored DSN was found.
				_holdUpdates = false;
			}
			else if(properties.DsnType == DsnTypes.UserDSN)
			{
				optUserDSN.Checked = true;

				if(cboUserDSN.Items.Contains(properties.DSN))
				{
					cboUserDSN.SelectedIndex = cboUserDSN.Items.IndexOf(properties.DSN);
				}
				else
				{
					_holdUpdates = false;
					if(cboUserDSN.Items.Count > 0)
						cboUserDSN.SelectedIndex = 0;
				}
				_holdUpdates = false;
			}
			else 
			{
				// Any DsnType other than system or user is treated as a file DSN.
				optFileDSN.Checked = true;
				txtFileDSN.Text = properties.DSN;
				_holdUpdates = false;
			}

			RefreshPage1State();		
		}
		
		/// <summary>
		/// Enables only the input that belongs to the checked option, then decides whether Next is
		/// available.
		/// </summary>
		private void RefreshPage1State()
		{
			cboSystemDSN.Enabled = optSystemDSN.Checked;
			cboUserDSN.Enabled = optUserDSN.Checked;
			txtFileDSN.Enabled = optFileDSN.Checked;
			butFileDSN.Enabled = optFileDSN.Checked;

			try
			{
				// Next is enabled only when the chosen DSN kind has a usable value: a selected
				// list item, or a file path that exists on disk.
				NextButtonEnabled = 
					((optSystemDSN.Checked && cboSystemDSN.SelectedIndex > -1) ||
					(optUserDSN.Checked && cboUserDSN.SelectedIndex > -1) ||
					(optFileDSN.Checked && File.Exists(txtFileDSN.Text)));
			}
			catch
			{
				// Any exception while working this out leaves Next disabled.
				NextButtonEnabled = false;
			}
		}
		
		/// <summary>
		/// Shared by the three text boxes, so entering one selects its text and typing replaces it.
		/// </summary>
		private void Textbox_Enter(object sender, System.EventArgs e)
		{
			(sender as TextBox).SelectAll();
		}

		private void txtUserId_TextChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				(Properties as OdbcProperties).UserId = txtUserId.Text;
				PageChanged();
			}
		}
		
		private void txtPassword_TextChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				(Properties as OdbcProperties).Password = txtPassword.Text;
				PageChanged();
			}
		}

		private void butFileDSN_Click(object sender, System.EventArgs e)
		{
			// The browse dialog starts in the common ODBC Data Sources folder under Common Program
			// Files.
			ofdBrowse.InitialDirectory = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"ODBC\Data Sources");
			ofdBrowse.Filter = "ODBC Data Sources (*.dsn)|*.dsn";

			// Cancel leaves the path unchanged. Choosing a file sets the text box, whose handler
			// stores the DSN and clears the credentials.
			if(ofdBrowse.ShowDialog(this) == DialogResult.OK)
			{
				txtFileDSN.Text = ofdBrowse.FileName;
			}

			txtFileDSN.Focus();
		}
		
		private void butRefresh_Click(object sender, System.EventArgs e)
		{
			// Restores the stored choice if it is still listed, or falls back to the first entry
			// as described in RefreshDSNs.
			RefreshDSNs();
		}

		private void butManage_Click(object sender, System.EventArgs e)
		{
			try
			{
				System.Diagnostics.Process process = new System.Diagnostics.Process();
				// Opens the ODBC Data Source Administrator. A failure to start it is ignored.
				process.StartInfo = new System.Diagnostics.ProcessStartInfo("odbccp32.cpl");
				process.Start();
			}
			catch
			{
			}
		}

		/// <summary>
		/// The table selection is stored and the match display refreshed only when updates are not
		/// held.
		/// </summary>
		private void cboTable_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				(Properties as OdbcWriteProperties).Table = cboTable.Text;
				PageChanged();
				// Opens a connection to read the destination schema each time the selection
				// changes while updates are not held.
				RefreshMatch();

			}
		}

		private void chkRemoveExistingRows_CheckedChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				(Properties as OdbcWriteProperties).RemoveExistingRows = chkRemoveExistingRows.Checked;
				PageChanged();
			}
		}

		private void chkRollbackOnError_CheckedChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				(Properties as OdbcWriteProperties).RollbackOnError = chkRollbackOnError.Checked;
				PageChanged();
			}
		}

		private void chkBracketColumns_CheckedChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				(Properties as OdbcWriteProperties).BracketColumnNames = chkBracketColumns.Checked;
				PageChanged();
			}		
		}

		private void RefreshTables()
		{
			// Clearing the list drops the current selection, so DisplayPage selects a table again
			// and raises the selection handler.
			cboTable.Items.Clear();

			OdbcWriteProperties properties = Properties as OdbcWriteProperties;
			OdbcConnection connection = new OdbcConnection(Helper.GetConnectionString(properties));

			cboTable.Items.Clear();
			// The connection is built from the properties as they stand now, so it reflects the
			// latest page-one choices.
			cboTable.Items.AddRange(Helper.AvailableTables(connection));
		}

		private void RefreshMatch()
		{
			this.Cursor = Cursors.WaitCursor;

			// Both labels are reset first, so a blank table name or a missing schema leaves
			// nothing shown.
			lblWarning.Visible = false;
			lblMatches.Text = "";
			lblMatches.ForeColor = Color.Red;

			// Null when DisplayPage had no source table.
			SchemaTable sourceSchema = sedSchema.Schema;
			SchemaTable destSchema = null;

			if(cboTable.Text != "")
			{
				OdbcWriteProperties properties = Properties as OdbcWriteProperties;
				OdbcConnection connection = new OdbcConnection(Helper.GetConnectionString(properties));
				destSchema = Helper.GetTableSchema(connection, cboTable.Text);
			}

			// Nothing is reported when either schema is missing or has no columns.
			if(sourceSchema != null && destSchema != null && sourceSchema.Columns.Count > 0 && destSchema.Columns.Count > 0)
			{
				// The return value is taken as the number of source columns that have no match in
				// the destination. It equals the source column count when none match.
				int diffs = sedSchema.CompareToSchema(destSchema);

				// For example, with five source columns: 0 reports that all columns map, 5 that
				// none map, 1 uses the singular text, and 3 gives "3 source columns don't map".
				// With a single source column, diffs of 1 equals the count, so the "No source
				// columns" text wins over the singular one.
				if(diffs == 0)
				{
					lblMatches.ForeColor = Color.DarkGreen;
					lblMatches.Text = "All source columns map to destination columns";
				}
				else if(diffs == sourceSchema.Columns.Count)
				{
					lblMatches.Text = "No source columns map to destination columns";
				}
				else if(diffs == 1)
				{
					lblMatches.Text = string.Format("1 source column doesn't map to a destination column");
				}
				else
				{
					lblMatches.Text = string.Format("{0} source columns don't map to destination columns", diffs);
				}

				// Starts false, so missing key columns on either side count as a mismatch.
				bool primaryKeysMatch = false;

				// Keys are treated as matching only when the source has at least one key column
				// and the key sets are identical. Otherwise the append-duplicates warning is
				// shown.
				if(sourceSchema.KeyColumns != null && destSchema.KeyColumns != null && sourceSchema.KeyColumns.Count > 0)
				{
					primaryKeysMatch = sourceSchema.KeyColumns.AreIdentical(destSchema.KeyColumns, false);
				}

				if(!primaryKeysMatch)
				{
					lblWarning.Visible = true;
				}
			}

			// The default cursor is restored here, after the label updates on all paths through
			// this method.
			this.Cursor = Cursors.Default;
		}

		#endregion
	}
}
