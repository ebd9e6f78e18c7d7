/*
 * Walks the user through four pages that fill a MySqlReadProperties object: connection details,
 * then database choice, then a table, view or SQL record source, then a record preview. Edits to
 * controls are written straight into Properties by the event handlers, and each handler calls
 * PageChanged to mark the current page dirty. DisplayPage reloads a page's list only when the page
 * before it is dirty, so connection edits refetch the database list and a database change
 * refetches the record-source tree. _holdUpdates is raised while DisplayPage fills controls, so
 * the handlers don't push the values being loaded back into Properties. ValidatePage checks the
 * connection and the record source before the user can leave pages 1 and 3.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using Vallerio.DataSlave;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Wizard;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.TableFunctions.MySql
{
	public class MySqlReadPropertiesWizard : WizardDialog
	{
		#region Class Members
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// The dirty flags start true so each page loads its list on first display. The flag for
		/// page N is set when page N is edited, and it tells page N+1 to reload.
		/// </summary>
		private bool _page1Changed = true;
		private bool _page2Changed = true;
		private bool _page3Changed = true;
		/// <summary>
		/// While true, every change handler ignores its event, so DisplayPage can load stored
		/// values into controls without writing them back.
		/// </summary>
		private bool _holdUpdates = false;
		private System.Windows.Forms.Panel pnlPage1;
		private System.Windows.Forms.Label lblServer;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.TextBox txtUsername;
		private System.Windows.Forms.TextBox txtServer;
		private System.Windows.Forms.Panel pnlPage2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel pnlPage3;
		private Vallerio.DataSlave.UI.Controls.DatabaseView dbvDatabase;
		private System.Windows.Forms.Panel pnlPage4;
		private System.Windows.Forms.DataGrid grdPreview;
		private System.Windows.Forms.TextBox txtPort;
		private System.Windows.Forms.Label lblPort;
		private System.Windows.Forms.CheckBox chkAllowZeroDates;
		private System.Windows.Forms.ComboBox cboDatabase;
		#endregion

		#region Constructor
		public MySqlReadPropertiesWizard()
		{
			InitializeComponent();

			Properties = new MySqlReadProperties();
			// Matches the four page cases handled by DisplayPage, ValidatePage and ShowHelp.
			TotalPages = 4;

			if( Preferences.HelpEnabled )
			{
				helpWizard.HelpNamespace = Runtime.ApplicationFolder + @"\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this, "Reference.htm");
				helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
			}
		}
		#endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.pnlPage1 = new System.Windows.Forms.Panel();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.lblPort = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblUsername = new System.Windows.Forms.Label();
			this.txtUsername = new System.Windows.Forms.TextBox();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.lblServer = new System.Windows.Forms.Label();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.pnlPage2 = new System.Windows.Forms.Panel();
			this.cboDatabase = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pnlPage3 = new System.Windows.Forms.Panel();
			this.dbvDatabase = new Vallerio.DataSlave.UI.Controls.DatabaseView();
			this.pnlPage4 = new System.Windows.Forms.Panel();
			this.grdPreview = new System.Windows.Forms.DataGrid();
			this.chkAllowZeroDates = new System.Windows.Forms.CheckBox();
			this.pnlPage1.SuspendLayout();
			this.pnlPage2.SuspendLayout();
			this.pnlPage3.SuspendLayout();
			this.pnlPage4.SuspendLayout();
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
			this.pnlPage1.Controls.Add(this.chkAllowZeroDates);
			this.pnlPage1.Controls.Add(this.txtPort);
			this.pnlPage1.Controls.Add(this.lblPort);
			this.pnlPage1.Controls.Add(this.txtPassword);
			this.pnlPage1.Controls.Add(this.lblPassword);
			this.pnlPage1.Controls.Add(this.lblUsername);
			this.pnlPage1.Controls.Add(this.txtUsername);
			this.pnlPage1.Controls.Add(this.txtServer);
			this.pnlPage1.Controls.Add(this.lblServer);
			this.pnlPage1.Location = new System.Drawing.Point(0, 72);
			this.pnlPage1.Name = "pnlPage1";
			this.pnlPage1.Size = new System.Drawing.Size(520, 263);
			this.pnlPage1.TabIndex = 0;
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
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(193, 77);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(168, 21);
			this.txtPassword.TabIndex = 7;
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			this.txtPassword.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(193, 61);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(112, 14);
			this.lblPassword.TabIndex = 6;
			this.lblPassword.Text = "Password";
			// 
			// lblUsername
			// 
			this.lblUsername.Location = new System.Drawing.Point(9, 61);
			this.lblUsername.Name = "lblUsername";
			this.lblUsername.Size = new System.Drawing.Size(112, 14);
			this.lblUsername.TabIndex = 4;
			this.lblUsername.Text = "Username";
			// 
			// txtUsername
			// 
			this.txtUsername.Location = new System.Drawing.Point(9, 77);
			this.txtUsername.Name = "txtUsername";
			this.txtUsername.Size = new System.Drawing.Size(168, 21);
			this.txtUsername.TabIndex = 5;
			this.txtUsername.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
			this.txtUsername.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(8, 24);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(353, 21);
			this.txtServer.TabIndex = 1;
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
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(0, 0);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(100, 20);
			this.textBox2.TabIndex = 0;
			// 
			// pnlPage2
			// 
			this.pnlPage2.Controls.Add(this.cboDatabase);
			this.pnlPage2.Controls.Add(this.label1);
			this.pnlPage2.Location = new System.Drawing.Point(0, 72);
			this.pnlPage2.Name = "pnlPage2";
			this.pnlPage2.Size = new System.Drawing.Size(520, 263);
			this.pnlPage2.TabIndex = 1;
			// 
			// cboDatabase
			// 
			this.cboDatabase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboDatabase.Location = new System.Drawing.Point(8, 24);
			this.cboDatabase.Name = "cboDatabase";
			this.cboDatabase.Size = new System.Drawing.Size(504, 23);
			this.cboDatabase.TabIndex = 1;
			this.cboDatabase.SelectedIndexChanged += new System.EventHandler(this.cboDatabase_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Database";
			// 
			// pnlPage3
			// 
			this.pnlPage3.Controls.Add(this.dbvDatabase);
			this.pnlPage3.Location = new System.Drawing.Point(0, 72);
			this.pnlPage3.Name = "pnlPage3";
			this.pnlPage3.Size = new System.Drawing.Size(520, 264);
			this.pnlPage3.TabIndex = 3;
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
			// pnlPage4
			// 
			this.pnlPage4.Controls.Add(this.grdPreview);
			this.pnlPage4.Location = new System.Drawing.Point(0, 72);
			this.pnlPage4.Name = "pnlPage4";
			this.pnlPage4.Size = new System.Drawing.Size(520, 264);
			this.pnlPage4.TabIndex = 2;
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
			this.grdPreview.TabIndex = 0;
			// 
			// chkAllowZeroDates
			// 
			this.chkAllowZeroDates.AutoSize = true;
			this.chkAllowZeroDates.Location = new System.Drawing.Point(12, 118);
			this.chkAllowZeroDates.Name = "chkAllowZeroDates";
			this.chkAllowZeroDates.Size = new System.Drawing.Size(125, 19);
			this.chkAllowZeroDates.TabIndex = 8;
			this.chkAllowZeroDates.Text = "Allow Zero Dates?";
			this.chkAllowZeroDates.UseVisualStyleBackColor = true;
			this.chkAllowZeroDates.CheckedChanged += new System.EventHandler(this.chkAllowZeroDates_CheckedChanged);
			// 
			// MySqlReadPropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.pnlPage1);
			this.Controls.Add(this.pnlPage2);
			this.Controls.Add(this.pnlPage4);
			this.Controls.Add(this.pnlPage3);
			this.Name = "MySqlReadPropertiesWizard";
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlPage3, 0);
			this.Controls.SetChildIndex(this.pnlPage4, 0);
			this.Controls.SetChildIndex(this.pnlPage2, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.pnlPage1.ResumeLayout(false);
			this.pnlPage1.PerformLayout();
			this.pnlPage2.ResumeLayout(false);
			this.pnlPage3.ResumeLayout(false);
			this.pnlPage4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grdPreview)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region Events
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Shows only the panel for PageNumber. It then refills that page's controls from
		/// Properties, reloading lists only when the preceding page's dirty flag is set.
		/// </summary>
		override protected void DisplayPage()
		{
			MySqlReadProperties props = Properties as MySqlReadProperties;
			MySqlConnection conn = null;

			DatabaseItem dbi;

			switch( PageNumber )
			{
				case 1: //Connection
					pnlPage1.Visible = true;
					pnlPage2.Visible = false;
					pnlPage3.Visible = false;
					pnlPage4.Visible = false;

					PageTitle = "Connection";
					PageDescription = "Details neccessary in order to connect with a MySQL data source.";

					Refresh();

					// Holding updates matters here. Setting txtServer.Text would otherwise run
					// txtServer_TextChanged, which clears the username, password and database just
					// read from props.
					_holdUpdates = true;
					txtServer.Text = props.Server;
					txtPort.Text = props.Port.ToString();
					txtUsername.Text = props.Username;
					txtPassword.Text = props.Password;
					chkAllowZeroDates.Checked = props.AllowZeroDates;

					_holdUpdates = false;

					NextButtonEnabled = true;

					// Set HTML help to the correct topic.
					helpWizard.SetHelpKeyword( this, @"Using_DB\UD_Read_MySQL_Sel.htm" );

					break;
				case 2: //Database
					pnlPage2.Visible = true;
					pnlPage1.Visible = false;
					pnlPage3.Visible = false;
					pnlPage4.Visible = false;

					PageTitle = "Database";
					PageDescription = "Select the database you wish to retrieve records from.";

					Refresh();

					//If the connection information has changed
					//then we must reload the list of databases.
					conn = new MySqlConnection(Helper.GetConnectionString(props));
					// Connection details changed, so the databases are refetched. Page 2 is also
					// marked dirty so that page 3 reloads its tree.
					if (_page1Changed == true)
					{
						_page2Changed = true;
						_holdUpdates = true;

						try
						{
							Cursor = Cursors.WaitCursor;

							cboDatabase.Items.Clear();
							// A failed listing is swallowed by the empty catch and leaves the
							// combo empty. Next then stays disabled.
							cboDatabase.Items.AddRange( Helper.AvailableDatabases( conn ) );
						}
						catch(Exception)
						{
						}
						finally
						{
							// If the stored database is still listed, it is reselected with
							// updates held, because props already holds that name.
							if (cboDatabase.Items.Contains(props.Database))
							{
								cboDatabase.SelectedIndex = cboDatabase.Items.IndexOf(props.Database);
							}
							else if (cboDatabase.Items.Count > 0)
							{
								// Updates are released first so the handler copies the first
								// database's name into props. The handler also marks page 2 dirty.
								_holdUpdates = false;
								cboDatabase.SelectedIndex  = 0;
							}

							Cursor = Cursors.Default;
							_holdUpdates = false;
						}
					}

					// Next is allowed only once a database is chosen. For example, an empty list
					// gives SelectedIndex -1, so Next stays disabled.
					NextButtonEnabled = (cboDatabase.SelectedIndex > -1);

					_page1Changed = false;

					// Set HTML help to the correct topic.
					helpWizard.SetHelpKeyword( this, @"Using_DB\UD_Read_MySQL_Database.htm" );

					break;
				case 3: //Table/View/SQL
					pnlPage3.Visible = true;
					pnlPage1.Visible = false;
					pnlPage2.Visible = false;
					pnlPage4.Visible = false;

					PageTitle = "Record Source";
					PageDescription = "Provides information on which records should be returned.";

					Refresh();

					conn = new MySqlConnection(Helper.GetConnectionString(props));
					if (_page2Changed == true)
					{
						_holdUpdates = true;

						try
						{
							Cursor = Cursors.WaitCursor;

							// Built from the stored query so SelectItem below can try to restore
							// the earlier choice.
							dbi = new DatabaseItem( props.QueryType, props.Query );

							dbvDatabase.Clear();
							dbvDatabase.AddRange(QueryType.Table, Helper.AvailableTables(conn));
							dbvDatabase.AddRange(QueryType.View, Helper.AvailableViews(conn));
							dbvDatabase.ExpandAll();

							// The tree always gets exactly one SQL node. It carries the saved
							// statement only when the stored query type is SQL; otherwise it
							// starts empty.
							if (props.QueryType == QueryType.SQL)
								dbvDatabase.Add( dbi );
							else
								dbvDatabase.Add( QueryType.SQL, string.Empty );

							dbvDatabase.SelectItem( dbi );

							// The stored item was not found, for instance after a database change.
							// Updates are released so that selecting the first item writes its
							// type and name into props.
							if( dbvDatabase.SelectedItem == null )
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

						// Errors while loading the tree are swallowed, so Next depends only on
						// whether an item ended up selected.
						NextButtonEnabled = (dbvDatabase.SelectedItem != null);
						_holdUpdates = false;
					}

					NextButtonEnabled = (dbvDatabase.SelectedItem != null);

					_page2Changed = false;

					// Set HTML help to the correct topic.
					helpWizard.SetHelpKeyword( this, @"Using_DB\UD_Read_MySQL_Table.htm" );

					//Focus on the tables/views control so
					//The correct field is auto selected
					dbvDatabase.Focus();

					break;
				case 4: // Preview
					pnlPage4.Visible = true;
					pnlPage1.Visible = false;
					pnlPage2.Visible = false;
					pnlPage3.Visible = false;

					PageTitle = "Preview";
					PageDescription = "Previews the first 50 records that will be returned.";

					Refresh();

					conn = new MySqlConnection(Helper.GetConnectionString(props));
					if (_page3Changed == true)
					{
						try
						{
							Cursor = Cursors.WaitCursor;

							MySqlCommand cmdPreview = Helper.BuildSelectCommand(props.Query, props.QueryType, conn);
							// Only table reads get a limit appended to the command text; view and
							// SQL commands are passed on as built.
							if( props.QueryType == QueryType.Table )
								cmdPreview.CommandText += " limit 50 ";

							grdPreview.DataSource = Helper.GetPreviewRecords(cmdPreview);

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

					// Cleared even if the preview query failed, so returning without edits does
					// not rerun it.
					_page3Changed = false;

					// Set HTML help to the correct topic.
					helpWizard.SetHelpKeyword( this, @"Using_DB\UD_Read_MySQL_Preview.htm" );

					break;
			}
		}

		/// <summary>
		/// Returns false and shows a message box to keep the user on the page. Only pages 1 and 3
		/// are checked; pages 2 and 4 always pass.
		/// </summary>
		protected override bool ValidatePage()
		{
			MySqlReadProperties props = Properties as MySqlReadProperties;
			string validationError = string.Empty;

			switch (PageNumber)
			{
				case 1: //Connection
					if (txtServer.Text.Trim() == "")
					{
						MessageBox.Show(this, @"Invalid Server. You must enter the location (name or IP address) of a MySQL Server.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return false;
					}

					// The connection is tested with the values already copied into props by the
					// text handlers, not read from the text boxes.
					Cursor = Cursors.WaitCursor;
					validationError = DataHelper.ValidateConnection( new MySqlConnection(Helper.GetConnectionString(props)));
					Cursor = Cursors.Default;

					// An empty string from the validator means the check passed; any other text is
					// shown to the user.
					if (validationError != string.Empty)
					{
						MessageBox.Show(this, validationError, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return false;
					}

					break;
				case 3: //Table
					Cursor = Cursors.WaitCursor;
					MySqlConnection conn = new MySqlConnection(Helper.GetConnectionString(props));
					validationError = DataHelper.ValidateRecordSource(Helper.BuildSelectCommand(props.Query, props.QueryType, conn));
					Cursor = Cursors.Default;

					if (validationError != string.Empty)
					{
						MessageBox.Show(this, validationError, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return false;
					}

					break;
			}

			return true;
		}

		/// <summary>
		/// Each page opens its own topic in the user guide. Any other page number falls back to the
		/// general MySQL read topic.
		/// </summary>
		protected override void ShowHelp()
		{
			switch( PageNumber )
			{
				case 1: // Connection
					Help.ShowHelp( this,
						Runtime.ApplicationFolder + @"\DS_User_Guide.chm",
						HelpNavigator.Topic,
						@"Using_DB\UD_Read_MySQL_Sel.htm" );
					break;
				case 2: // Database
					Help.ShowHelp( this,
						Runtime.ApplicationFolder + @"\DS_User_Guide.chm",
						HelpNavigator.Topic,
						@"Using_DB\UD_Read_MySQL_Database.htm" );
					break;
				case 3: // Table
					Help.ShowHelp( this,
						Runtime.ApplicationFolder + @"\DS_User_Guide.chm",
						HelpNavigator.Topic,
						@"Using_DB\UD_Read_MySQL_Table.htm" );
					break;
				case 4: // Preview
					Help.ShowHelp( this,
						Runtime.ApplicationFolder + @"\DS_User_Guide.chm",
						HelpNavigator.Topic,
						@"Using_DB\UD_Read_MySQL_Preview.htm" );
					break;
				default:
					Help.ShowHelp( this,
						Runtime.ApplicationFolder + @"\DS_User_Guide.chm",
						HelpNavigator.Topic,
						@"Using_DB\UD_Read_MySQL.htm" );
					break;
			}
		}

		/// <summary>
		/// Marks the current page dirty and recomputes Next for pages 2 and 3. The handlers call
		/// this after every edit that is not held.
		/// </summary>
		protected override void PageChanged()
		{
			base.PageChanged();

			if (PageNumber == 1)
			{
				_page1Changed = true;
			}
			else if (PageNumber == 2)
			{
				_page2Changed = true;
				NextButtonEnabled = (cboDatabase.SelectedIndex > -1);
			}
			else if (PageNumber == 3)
			{
				_page3Changed = true;
				NextButtonEnabled = (dbvDatabase.SelectedItem != null);
			}
		}

		/// <summary>
		/// Selects all text on entry so that typing replaces the old value.
		/// </summary>
		private void Textbox_Enter(Object sender, EventArgs e)
		{
			(sender as TextBox).SelectAll();
		}
		#endregion

		#region Events

		/// <summary>
		/// A new server makes the old database invalid, so Database is reset. The port is also
		/// reparsed so props stays in step with the port box.
		/// </summary>
		private void txtServer_TextChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(Properties as MySqlReadProperties).Server = txtServer.Text;
				int port;
				if (int.TryParse(txtPort.Text, out port))
					(Properties as MySqlReadProperties).Port = port;
				(Properties as MySqlReadProperties).Database = "";
				// These assignments run the username and password handlers, which also blank the
				// stored credentials.
				txtUsername.Text = "";
				txtPassword.Text = "";
				PageChanged();
			}
		}

		private void txtPort_TextChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				int port;
				// A box that does not parse leaves the last port in props. For example, clearing
				// "3306" to "" keeps Port at 3306.
				if (int.TryParse(txtPort.Text, out port))
					(Properties as MySqlReadProperties).Port = port;
				PageChanged();
			}
		}

		private void txtUsername_TextChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(Properties as MySqlReadProperties).Username = txtUsername.Text;
				PageChanged();
			}
		}

		private void txtPassword_TextChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(Properties as MySqlReadProperties).Password = txtPassword.Text;
				PageChanged();
			}
		}

		private void chkAllowZeroDates_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(Properties as MySqlReadProperties).AllowZeroDates = chkAllowZeroDates.Checked;
				PageChanged();
			}
		}

		/// <summary>
		/// cboDatabase.Text is the selected item's text, because the combo is a drop-down list.
		/// </summary>
		private void cboDatabase_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(Properties as MySqlReadProperties).Database = cboDatabase.Text;
				PageChanged();
			}
		}

		/// <summary>
		/// A cleared selection (null) is ignored, so props keeps the last chosen source.
		/// </summary>
		private void dbvDatabase_SelectionChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates && dbvDatabase.SelectedItem != null)
			{
				MySqlReadProperties props = Properties as MySqlReadProperties;
				props.QueryType = dbvDatabase.SelectedItem.Type;
				props.Query = dbvDatabase.SelectedItem.Name;
				PageChanged();
			}
		}

		/// <summary>
		/// Any SQL edit switches the source to SQL. The statement is read from the selected item's
		/// Name.
		/// </summary>
		private void dbvDatabase_SQLChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				MySqlReadProperties props = Properties as MySqlReadProperties;
				props.QueryType = QueryType.SQL;
				props.Query = dbvDatabase.SelectedItem.Name;
				PageChanged();
			}
		}

		private void txtPort_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Non-digit characters are swallowed by replacing them with '\0', while control keys
			// such as Backspace still work. Together with MaxLength 5, this limits the box to
			// ports of at most 99999.
			if( !char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) )
				e.KeyChar = '\0';
		}

		#endregion
	}
}
