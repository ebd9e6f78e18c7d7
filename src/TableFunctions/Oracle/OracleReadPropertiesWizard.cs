/*
 * Drives a three-page dialog that edits an OracleReadProperties object. Page 1 takes the data
 * source, username and password. Page 2 lists the tables, views and a SQL entry read through that
 * connection, and page 3 shows preview rows for the chosen record source. Text box and tree events
 * write straight into Properties and call PageChanged, which sets a stale flag so DisplayPage
 * rebuilds the tree or the preview only after earlier input changed. _holdUpdates is raised while
 * DisplayPage fills controls from Properties so the change handlers don't write those values back.
 * ValidatePage shows a warning and returns false when the connection or record source check
 * reports a message.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Oracle.DataAccess.Client;
using Vallerio.DataSlave.Common;
using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.UI.Wizard;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Controls;

namespace Vallerio.DataSlave.TableFunctions.Oracle
{
	/// <summary>
	/// Wizard Dialog that housed the properties pages for an Oracle Read Table Function.
	/// </summary>
	public class OracleReadPropertiesWizard : WizardDialog
	{
		#region Fields

        private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set while DisplayPage writes into the text boxes or the database view, so the
		/// TextChanged and SelectionChanged handlers skip storing into Properties and calling
		/// PageChanged.
		/// </summary>
		private bool _holdUpdates;
		private System.Windows.Forms.Panel pnlPage1;
		private System.Windows.Forms.Label lblServer;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.TextBox txtUsername;
		private System.Windows.Forms.TextBox txtServer;
		private System.Windows.Forms.Panel pnlPage2;
		private Vallerio.DataSlave.UI.Controls.DatabaseView dbvDatabase;
		private System.Windows.Forms.Panel pnlPage3;
		private System.Windows.Forms.DataGrid grdPreview;
		/// <summary>
		/// Both start true so the first visit to page 2 loads the tree and the first visit to page
		/// 3 loads the preview; PageChanged sets them and DisplayPage clears them.
		/// </summary>
		private bool _page1Changed = true;
		private bool _page2Changed = true;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance of the OracleReadPropertiesWizard.
		/// </summary>
		public OracleReadPropertiesWizard()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Properties = new OracleReadProperties();
			// DisplayPage, ValidatePage and ShowHelp switch on page numbers 1 to 3, matching this
			// count.
			base.TotalPages = 3;

			if(Preferences.HelpEnabled)
			{
				helpWizard.HelpNamespace = Runtime.ApplicationFolder + "\\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this, "Reference.htm");
				helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
			}

		}
		#endregion


		#region Methods

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        
		/// <summary>
		/// Reacts to a Page change by switching panel visibilities and
		/// enabling/disabling buttons.
		/// </summary>
		protected override void DisplayPage()
		{
			OracleReadProperties props = this.Properties as OracleReadProperties;
			OracleConnection cn = null;

			switch(base.PageNumber)
			{
				case 1:
					pnlPage1.Visible = true;
					pnlPage2.Visible = false;
					pnlPage2.Visible = false;

					base.PageTitle = "Connection";
					base.PageDescription = "Details neccessary in order to connect with a Oracle data source.";
					this.Refresh();
					// Guards the assignments below: without it, setting txtServer.Text would run
					// txtServer_TextChanged, which blanks the username and password before they
					// are loaded and calls PageChanged.
					_holdUpdates = true;
					txtServer.Text = props.Server;
					txtUsername.Text = props.Username;
					txtPassword.Text = props.Password;
					_holdUpdates = false;

					base.NextButtonEnabled = true;
					helpWizard.SetHelpKeyword(this, "Using_DB\\UD_Read_Oracle_Sel.htm");
					break;

				case 2:
                    pnlPage2.Visible = true;
					pnlPage1.Visible = false;
					pnlPage3.Visible = false;

					base.PageTitle = "Record Source";
					base.PageDescription = "Provides information on which records should be returned.";
					this.Refresh();
					cn = new OracleConnection(Helper.GetConnectionString(props));

					// The tree is rebuilt only when page 1 input changed since the last build,
					// because listing tables and views queries the server; a rebuild also marks
					// page 2 changed so the preview is rerun.
					if(_page1Changed)
					{
						_page2Changed = true;
						_holdUpdates = true;
						try
						{
							Cursor = Cursors.WaitCursor;
							DatabaseItem currentItem = new DatabaseItem(props.QueryType, props.Query);
							dbvDatabase.Clear();
							dbvDatabase.AddRange(QueryType.Table, Helper.AvailableTables(cn));
							dbvDatabase.AddRange(QueryType.View, Helper.AvailableViews(cn));
							dbvDatabase.ExpandAll();
							// A stored SQL query becomes the SQL item itself; otherwise an empty
							// SQL item is added so the user can still type one.
							if(props.QueryType == QueryType.SQL)
								dbvDatabase.Add(currentItem);
							else
								dbvDatabase.Add(QueryType.SQL, string.Empty);
							// Reselects the stored table, view or SQL item; if nothing matches,
							// the hold is lifted first so the selection event raised by
							// SelectFirstItem stores that first item in Properties.
							dbvDatabase.SelectItem(currentItem);

							if(dbvDatabase.SelectedItem == null)
							{
								_holdUpdates = false;
								dbvDatabase.SelectFirstItem();
							}
						}
						catch(Exception)
						{
						}
						finally
						{
							Cursor = Cursors.Default;
						}
						base.NextButtonEnabled = (dbvDatabase.SelectedItem != null);

						_holdUpdates = false;
					}

					// Next is enabled only while an item is selected, whether or not the tree was
					// rebuilt on this visit.
					base.NextButtonEnabled = (dbvDatabase.SelectedItem != null);
					_page1Changed = false;
					helpWizard.SetHelpKeyword(this, "Using_DB\\UD_Read_Oracle_Table.htm");
					dbvDatabase.Focus();
					break;

				case 3:
					pnlPage3.Visible = true;
					pnlPage1.Visible = false;
					pnlPage2.Visible = false;

					base.PageTitle = "Preview";
					base.PageDescription = "Previews the first 50 records that will be returned.";
					this.Refresh();
					cn = new OracleConnection(Helper.GetConnectionString(props));

					// The preview query is rerun only when the connection or record source changed
					// since the last preview.
					if(_page2Changed)
					{
						try
						{
							Cursor = Cursors.WaitCursor;
							OracleCommand cmdSelect = Helper.BuildSelectCommand(props.Query, props.QueryType, cn);
							grdPreview.DataSource = Helper.GetPreviewRecords(cmdSelect);
							GridHelper.ApplyApplicationStyle(grdPreview);
						}
						catch(Exception)
						{
						}
						finally
						{
							Cursor = Cursors.Default;
						}
					}
					_page2Changed = false;
					helpWizard.SetHelpKeyword(this, "Using_DB\\UD_Read_Oracle_Preview.htm");
					break;
			}
		}

		protected override bool ValidatePage()
		{
			OracleReadProperties props = Properties as OracleReadProperties;
			string msg = string.Empty;

			switch(base.PageNumber)
			{
				case 1:
					if(this.txtServer.Text.Trim() == "")
					{
						MessageBox.Show(this, "Invalid Server. You must enter the location (name or IP address) of a MS SQL Server.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					else
					{

						Cursor = Cursors.WaitCursor;
						// A non-empty message from ValidateConnection is shown as the warning and
						// makes the page fail validation.
						msg = DataHelper.ValidateConnection(new OracleConnection(Helper.GetConnectionString(props)));
						Cursor = Cursors.Default;
						if(msg != string.Empty)
						{
							MessageBox.Show(this, msg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return false;
						}
					}
					break;
				case 2:
					Cursor = Cursors.WaitCursor;
					OracleConnection cn = new OracleConnection(Helper.GetConnectionString(props));
					// The command is built from the query type and query held in Properties, not
					// from the tree, so this check depends on the selection and SQL handlers
					// having already stored the choice.
					msg = DataHelper.ValidateRecordSource(Helper.BuildSelectCommand(props.Query, props.QueryType, cn));
					Cursor = Cursors.Default;
					if(msg != string.Empty)
					{
						MessageBox.Show(this, msg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					break;
			}

			return true;
		}

		protected override void ShowHelp()
		{
			// Opens the topic for the current page in the user guide beside the application; any
			// other page number falls back to the general Oracle read topic.
			switch(base.PageNumber)
			{
				case 1:
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Read_Oracle_Sel.htm");
					break;
				case 2:
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Read_Oracle_Table.htm");
					break;
				case 3:
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Read_Oracle_Preview.htm");
					break;
				default:
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Read_Oracle.htm");
					break;
			}
		}

		/// <summary>
		/// Called by every edit handler: an edit on page 1 marks the tree stale, and an edit on
		/// page 2 marks the preview stale and sets Next from the current selection.
		/// </summary>
		protected override void PageChanged()
		{
			base.PageChanged();

			if(base.PageNumber == 1)
				_page1Changed = true;
			else if(base.PageNumber == 2)
			{
				_page2Changed = true;
				base.NextButtonEnabled = (dbvDatabase.SelectedItem != null);
			}
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			
		
			this.pnlPage1 = new System.Windows.Forms.Panel();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblUsername = new System.Windows.Forms.Label();
			this.txtUsername = new System.Windows.Forms.TextBox();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.lblServer = new System.Windows.Forms.Label();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.pnlPage2 = new System.Windows.Forms.Panel();
			this.dbvDatabase = new Vallerio.DataSlave.UI.Controls.DatabaseView();
			this.pnlPage3 = new System.Windows.Forms.Panel();
			this.grdPreview = new System.Windows.Forms.DataGrid();

			pnlPage1.SuspendLayout();
			pnlPage2.SuspendLayout();
			pnlPage3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grdPreview)).BeginInit();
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
			this.pnlPage1.TabIndex = 18;
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(193, 77);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(168, 21);
			this.txtPassword.TabIndex = 29;
			this.txtPassword.Enter += new System.EventHandler(this.Textbox_Enter);
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(193, 61);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(112, 14);
			this.lblPassword.TabIndex = 28;
			this.lblPassword.Text = "Password";
			// 
			// lblUsername
			// 
			this.lblUsername.Location = new System.Drawing.Point(9, 61);
			this.lblUsername.Name = "lblUsername";
			this.lblUsername.Size = new System.Drawing.Size(112, 14);
			this.lblUsername.TabIndex = 26;
			this.lblUsername.Text = "Username";
			// 
			// txtUsername
			// 
			this.txtUsername.Location = new System.Drawing.Point(9, 77);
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
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(0, 0);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(100, 20);
			this.textBox2.TabIndex = 0;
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
			this.dbvDatabase.SelectionChanged += new System.EventHandler(this.dbvDatabase_SelectionChanged);
			this.dbvDatabase.SQLChanged += new System.EventHandler(this.dbvDatabase_SQLChanged);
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
			// OracleReadPropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.pnlPage2);
			this.Controls.Add(this.pnlPage1);
			this.Controls.Add(this.pnlPage3);
			this.Name = "OracleReadPropertiesWizard";
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlPage3, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.Controls.SetChildIndex(this.pnlPage2, 0);

			pnlPage1.ResumeLayout(false);
			pnlPage1.PerformLayout();
			pnlPage2.ResumeLayout(false);
			pnlPage3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grdPreview)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers

		#region Page 1 Event Handlers
		private void Textbox_Enter(object sender, EventArgs e)
		{
			(sender as TextBox).SelectAll();
		}
		
		private void txtServer_TextChanged(object sender, EventArgs e)
		{
			if(!_holdUpdates)
			{
				(this.Properties as OracleReadProperties).Server = this.txtServer.Text;
                // Changing the server blanks the credentials; these assignments run the username
                // and password handlers, which store the empty values and call PageChanged
                // themselves.
                this.txtUsername.Text = "";
                this.txtPassword.Text = "";
				PageChanged();
			}
		}
		private void txtUsername_TextChanged(object sender, EventArgs e)
		{
			if(!_holdUpdates)
			{
				(this.Properties as OracleReadProperties).Username = this.txtUsername.Text;
				PageChanged();
			}
		}
		private void txtPassword_TextChanged(object sender, EventArgs e)
		{
			if(!_holdUpdates)
			{
				(this.Properties as OracleReadProperties).Password = this.txtPassword.Text;
				PageChanged();
			}
		}

		#endregion


		#region Page 2 Event Handlers

		private void dbvDatabase_SelectionChanged(object sender, EventArgs e)
		{
			// A deselection is ignored, so Properties keeps the last chosen item.
			if(!_holdUpdates && dbvDatabase.SelectedItem != null)
			{
				OracleReadProperties props = Properties as OracleReadProperties;
				props.QueryType = dbvDatabase.SelectedItem.Type;
				props.Query = dbvDatabase.SelectedItem.Name;
				PageChanged();
			}
		}

		private void dbvDatabase_SQLChanged(object sender, EventArgs e)
		{
			
			// Edited SQL text is read from the selected item's Name and stored with the SQL query
			// type.
			if(!_holdUpdates)
			{
				OracleReadProperties props = Properties as OracleReadProperties;
				props.QueryType = QueryType.SQL;
				props.Query = dbvDatabase.SelectedItem.Name;
				PageChanged();
			}
		}
        #endregion

		#endregion
	}
}
