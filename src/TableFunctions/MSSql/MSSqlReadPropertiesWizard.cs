/*
 * Runs a four-page wizard that edits an MSSqlReadProperties object: connection details, database
 * choice, record source and a preview of the records. DisplayPage fills the visible page from the
 * properties and loads lists from the server. The control event handlers write user edits back
 * into the properties and call PageChanged, which sets per-page dirty flags so that a later page
 * reloads only when an earlier one changed. _holdUpdates is raised while the code itself sets
 * control values, so those programmatic changes are not written back. ValidatePage shows a warning
 * and returns false when the connection or the record source fails.
 */
using System;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Wizard;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.TableFunctions.MSSql
{
	public class MSSqlReadPropertiesWizard : WizardDialog
	{
		/// <summary>
		/// Dirty flags start true so that each page loads on its first visit. _page1Changed gates
		/// the page 2 database list, _page2Changed gates the page 3 record source, and
		/// _page3Changed gates the page 4 preview.
		/// </summary>
		private bool _page1Changed = true;
		private bool _page2Changed = true;
		private bool _page3Changed = true;

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// While true, every handler that writes to the properties skips both the write and its
		/// PageChanged call.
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
		private System.Windows.Forms.RadioButton optIntegratedSecurity;
		private System.Windows.Forms.RadioButton optUsernamePassword;
		private System.Windows.Forms.Panel pnlPage2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel pnlPage3;
		private Vallerio.DataSlave.UI.Controls.DatabaseView dbvDatabase;
		private System.Windows.Forms.Panel pnlPage4;
		private System.Windows.Forms.DataGrid grdPreview;
		private System.Windows.Forms.NumericUpDown numTimeout;
		private System.Windows.Forms.Label lblTimeout;
		private System.Windows.Forms.NumericUpDown CommandTimeoutUpDown;
		private System.Windows.Forms.Label CommandTimeoutLabel;
		private System.Windows.Forms.ComboBox cboDatabase;

		/// <summary>
		/// The other methods cast base.Properties to MSSqlReadProperties, so it must be set here
		/// before any page is shown; TotalPages matches the four cases in DisplayPage.
		/// </summary>
		public MSSqlReadPropertiesWizard()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Initialize Generic variables
			base.Properties = new MSSqlReadProperties();
			base.TotalPages = 4;

			// The help file and default topic are wired only when help is enabled; each page later
			// changes the keyword.
			if(Preferences.HelpEnabled)
			{
				this.helpWizard.HelpNamespace = Runtime.ApplicationFolder + @"\DS_User_Guide.chm";
				this.helpWizard.SetHelpKeyword(this,"Reference.htm");
				this.helpWizard.SetHelpNavigator(this,System.Windows.Forms.HelpNavigator.Topic);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlPage1 = new System.Windows.Forms.Panel();
			this.CommandTimeoutUpDown = new System.Windows.Forms.NumericUpDown();
			this.CommandTimeoutLabel = new System.Windows.Forms.Label();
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
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.pnlPage2 = new System.Windows.Forms.Panel();
			this.cboDatabase = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pnlPage3 = new System.Windows.Forms.Panel();
			this.dbvDatabase = new Vallerio.DataSlave.UI.Controls.DatabaseView();
			this.pnlPage4 = new System.Windows.Forms.Panel();
			this.grdPreview = new System.Windows.Forms.DataGrid();
			this.pnlPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.CommandTimeoutUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numTimeout)).BeginInit();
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
			this.pnlPage1.TabIndex = 18;
			// 
			// CommandTimeoutUpDown
			// 
			this.CommandTimeoutUpDown.Location = new System.Drawing.Point(143, 175);
			this.CommandTimeoutUpDown.Maximum = new System.Decimal(new int[] {
																				 2147483647,
																				 0,
																				 0,
																				 0});
			this.CommandTimeoutUpDown.Name = "CommandTimeoutUpDown";
			this.CommandTimeoutUpDown.Size = new System.Drawing.Size(114, 21);
			this.CommandTimeoutUpDown.TabIndex = 38;
			this.CommandTimeoutUpDown.ValueChanged += new System.EventHandler(this.CommandTimeoutUpDown_ValueChanged);
			// 
			// CommandTimeoutLabel
			// 
			this.CommandTimeoutLabel.Location = new System.Drawing.Point(141, 156);
			this.CommandTimeoutLabel.Name = "CommandTimeoutLabel";
			this.CommandTimeoutLabel.Size = new System.Drawing.Size(116, 16);
			this.CommandTimeoutLabel.TabIndex = 37;
			this.CommandTimeoutLabel.Text = "Command Timeout";
			// 
			// numTimeout
			// 
			this.numTimeout.Location = new System.Drawing.Point(11, 175);
			this.numTimeout.Maximum = new System.Decimal(new int[] {
																	   2147483647,
																	   0,
																	   0,
																	   0});
			this.numTimeout.Name = "numTimeout";
			this.numTimeout.Size = new System.Drawing.Size(114, 21);
			this.numTimeout.TabIndex = 36;
			this.numTimeout.ValueChanged += new System.EventHandler(this.numTimeout_ValueChanged);
			// 
			// lblTimeout
			// 
			this.lblTimeout.Location = new System.Drawing.Point(9, 156);
			this.lblTimeout.Name = "lblTimeout";
			this.lblTimeout.Size = new System.Drawing.Size(126, 16);
			this.lblTimeout.TabIndex = 34;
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
			this.txtPassword.Text = "";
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
			this.txtUsername.Text = "";
			this.txtUsername.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
			this.txtUsername.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(8, 24);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(504, 21);
			this.txtServer.TabIndex = 14;
			this.txtServer.Text = "";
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
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(0, 0);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(100, 20);
			this.textBox2.TabIndex = 0;
			this.textBox2.Text = "";
			// 
			// pnlPage2
			// 
			this.pnlPage2.Controls.Add(this.cboDatabase);
			this.pnlPage2.Controls.Add(this.label1);
			this.pnlPage2.Location = new System.Drawing.Point(0, 72);
			this.pnlPage2.Name = "pnlPage2";
			this.pnlPage2.Size = new System.Drawing.Size(520, 263);
			this.pnlPage2.TabIndex = 19;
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
			// pnlPage3
			// 
			this.pnlPage3.Controls.Add(this.dbvDatabase);
			this.pnlPage3.Location = new System.Drawing.Point(0, 72);
			this.pnlPage3.Name = "pnlPage3";
			this.pnlPage3.Size = new System.Drawing.Size(520, 264);
			this.pnlPage3.TabIndex = 20;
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
			this.pnlPage4.TabIndex = 21;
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
			// MSSqlReadPropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.pnlPage1);
			this.Controls.Add(this.pnlPage4);
			this.Controls.Add(this.pnlPage3);
			this.Controls.Add(this.pnlPage2);
			this.Name = "MSSqlReadPropertiesWizard";
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlPage2, 0);
			this.Controls.SetChildIndex(this.pnlPage3, 0);
			this.Controls.SetChildIndex(this.pnlPage4, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.pnlPage1.ResumeLayout(false);
			this.pnlPage1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.CommandTimeoutUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numTimeout)).EndInit();
			this.pnlPage2.ResumeLayout(false);
			this.pnlPage3.ResumeLayout(false);
			this.pnlPage4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grdPreview)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Overrides
		/// <summary>
		/// Shows the panel for the current page and hides the other three, then loads that page's
		/// data. Loading that needs the server is skipped unless the previous page's dirty flag is
		/// set.
		/// </summary>
		protected override void DisplayPage()
		{
			MSSqlReadProperties props = base.Properties as MSSqlReadProperties;

			// Initialize the Connection
			SqlConnection connection = null;

			switch(base.PageNumber)
			{
				case 1:
				{
					#region Connection
					this.pnlPage1.Visible = true;
					this.pnlPage2.Visible = false;
					this.pnlPage3.Visible = false;
					this.pnlPage4.Visible = false;

					base.PageTitle = "Connection";
					base.PageDescription = "Details neccessary in order to connect with a MS SQL Server.";

					// Clear out any old garbage
					Refresh();

					// The hold is needed because setting txtServer.Text would otherwise fire
					// txtServer_TextChanged, which clears the saved Database, Username and
					// Password.
					_holdUpdates = true;
					this.txtServer.Text = props.Server;
					if(props.IntegratedSecurity)
					{
						this.optIntegratedSecurity.Checked = true;
					}
					else
					{
						this.optUsernamePassword.Checked = true;
					}
					this.txtUsername.Text = props.Username;
					this.txtPassword.Text = props.Password;
					// NumericUpDown.Value throws when it is outside the control's range, so
					// Timeout and CommandTimeout must lie between 0 and int.MaxValue.
					this.numTimeout.Value = props.Timeout;
					this.CommandTimeoutUpDown.Value = props.CommandTimeout;
					_holdUpdates = false;

					helpWizard.SetHelpKeyword(this,"Using_DB\\UD_Read_SQL_Sel.htm");
					#endregion

					break;
				}

				case 2:
				{
					#region Database
					this.pnlPage2.Visible = true;
					this.pnlPage1.Visible = false;
					this.pnlPage3.Visible = false;
					this.pnlPage4.Visible = false;

					base.PageTitle = "Database";
					base.PageDescription = "Select the database you wish to retrieve records from.";

					// Clear out any old garbage
					Refresh();
					
					// The connection is only built here and handed to the helper; DisplayPage
					// never opens it.
					connection = new SqlConnection(Helper.GetConnectionString(props));

					if(_page1Changed)
					{
						// A rebuilt database list can change the selected database, so page 3 is
						// forced to reload as well.
						_page2Changed = true;
						// Avoid saving anything to the object somehow
						_holdUpdates = true;

						try
						{
							this.Cursor = Cursors.WaitCursor;

							cboDatabase.Items.Clear();
							// Any exception from the load is swallowed; the finally block still
							// picks a selection from whatever items were loaded, so a failed load
							// leaves the list empty and Next disabled.
							cboDatabase.Items.AddRange(Helper.AvailableDatabases(connection));
						}
						catch(Exception) {}
						finally
						{
							// A saved database that is still listed is reselected under the hold,
							// so the properties stay unchanged. Otherwise the first item is chosen
							// with the hold released, so its handler stores it: with saved "Sales"
							// and a list of [A, B], A becomes props.Database.
							if(cboDatabase.Items.Contains(props.Database))
							{
								cboDatabase.SelectedIndex = cboDatabase.Items.IndexOf(props.Database);
							}
							else
							{
								// Turn off the holdupdates if we arent going to set
								// the index. if we are, then it happens below
								if(cboDatabase.Items.Count > 0)
								{
									_holdUpdates = false;
									cboDatabase.SelectedIndex = 0;
								}
							}

							this.Cursor = Cursors.Default;

							_holdUpdates = false;
						}
					}

					// An empty list leaves SelectedIndex at -1, which keeps Next disabled.
					base.NextButtonEnabled = (cboDatabase.SelectedIndex > -1);
					// Cleared so that going back to page 2 without editing page 1 keeps the loaded
					// list and selection.
					_page1Changed = false;

					helpWizard.SetHelpKeyword(this,"Using_DB\\UD_Read_SQL_Database.htm");
					#endregion

					break;
				}

				
				case 3:
				{
					#region Record Source
					this.pnlPage3.Visible = true;
					this.pnlPage1.Visible = false;
					this.pnlPage2.Visible = false;
					this.pnlPage4.Visible = false;

					base.PageTitle = "Record Source";
					base.PageDescription = "Provides information on which records should be returned.";

					// Clear out any old garbage
					Refresh();

					connection = new SqlConnection(Helper.GetConnectionString(props));

					// The tree is rebuilt only after page 2 changed; otherwise the earlier tree
					// and selection are kept.
					if(_page2Changed)
					{
						// Avoid saving anything to the object somehow
						_holdUpdates = true;

						try
						{
							this.Cursor = Cursors.WaitCursor;

							// Create a DatabaseItem that is the same as the props. Used for the selected
							// item so that the database structure doesnt update the props when its populated
							// it looks if the items are the same
							DatabaseItem selItem = new DatabaseItem(props.QueryType, props.Query);

							// Setup the database view items on the right
							this.dbvDatabase.Clear();
							// Tables and views are both read through the same unopened connection.
							this.dbvDatabase.AddRange(QueryType.Table, Helper.AvailableTables(connection));
							this.dbvDatabase.AddRange(QueryType.View, Helper.AvailableViews(connection));
							this.dbvDatabase.ExpandAll();
							// if its custom SQL we should prepopulate it's value
							if(props.QueryType == QueryType.Custom)
							{
								this.dbvDatabase.Add(selItem);
							}
							else
							{
								// add it in regardless so the listview can be scrolled over correctly
								this.dbvDatabase.Add(QueryType.Custom,string.Empty);
							}
							// Under the hold, this selects the node that matches the saved query
							// without writing it back.
							this.dbvDatabase.SelectItem(selItem);

							// Make sure somethings selected
							if(dbvDatabase.SelectedItem == null)
							{
								// No node matched, for example because the saved table no longer
								// exists, so the hold is released and the first item's
								// SelectionChanged stores it as the query.
								_holdUpdates = false;
								dbvDatabase.SelectFirstItem();
							}

						}
						catch(Exception) {}
						finally
						{
							this.Cursor = Cursors.Default;
						}

						base.NextButtonEnabled = (dbvDatabase.SelectedItem != null);

						_holdUpdates = false;
					}

					// Runs on every visit, including when the reload was skipped.
					base.NextButtonEnabled = (dbvDatabase.SelectedItem != null);
					_page2Changed = false;

					helpWizard.SetHelpKeyword(this,"Using_DB\\UD_Read_SQL_Table.htm");
					
					this.dbvDatabase.Focus();
					#endregion

					break;
				}

				case 4:
				{
					#region Record Preview
					this.pnlPage4.Visible = true;
					this.pnlPage1.Visible = false;
					this.pnlPage2.Visible = false;
					this.pnlPage3.Visible = false;

					base.PageTitle = "Preview";
					base.PageDescription = "Previews the first 50 records that will be returned.";

					// Clear out any old garbage
					Refresh();

					connection = new SqlConnection(Helper.GetConnectionString(props));

					// The preview query runs again only when page 3 changed; otherwise the grid
					// keeps its earlier rows.
					if(_page3Changed)
					{
						try
						{
							this.Cursor = Cursors.WaitCursor;

							// The same command builder is used by ValidatePage for page 3, so the
							// preview runs the query that was validated. Failures are swallowed
							// and leave the grid as it was.
							SqlCommand previewCommand = Helper.BuildSelectCommand(props.Query,props.QueryType,connection,props.CommandTimeout);
							this.grdPreview.DataSource = Helper.GetPreviewRecords(previewCommand);
							GridHelper.ApplyApplicationStyle(this.grdPreview);
						}
						catch(Exception) {}
						finally
						{
							this.Cursor = Cursors.Default;
						}
					}

					_page3Changed = false;

					helpWizard.SetHelpKeyword(this,"Using_DB\\UD_Read_SQL_Preview.htm");
					#endregion

					break;
				}
			}
		}

		/// <summary>
		/// Returning false keeps the user on the current page. Only pages 1 and 3 have checks;
		/// every other page passes.
		/// </summary>
		protected override bool ValidatePage()
		{
			string errorMsg = string.Empty;

			MSSqlReadProperties props = base.Properties as MSSqlReadProperties;

			switch(base.PageNumber)
			{
				#region Connection
				case 1:
					// A blank or whitespace-only server is rejected before any connection attempt.
					if(txtServer.Text.Trim() == "")
					{
						MessageBox.Show(this,"Invalid Server. You must enter the location (name or IP address) of a MS SQL Server.",this.Text,MessageBoxButtons.OK,MessageBoxIcon.Warning);
						return false;
					}

					this.Cursor = Cursors.WaitCursor;
					// The helper returns an empty string on success; any other text is shown as
					// the warning.
					errorMsg = DataHelper.ValidateConnection(new SqlConnection(Helper.GetConnectionString(props)));
					this.Cursor = Cursors.Default;
					
					if(errorMsg != string.Empty)
					{
						MessageBox.Show(this,errorMsg,this.Text,MessageBoxButtons.OK,MessageBoxIcon.Warning);
						return false;
					}

					break;
				#endregion

				#region Source
				case 3:

					this.Cursor = Cursors.WaitCursor;
					
					SqlConnection connection = new SqlConnection(Helper.GetConnectionString(props));
					// The record source is checked by building the select command for the chosen
					// query, query type and command timeout.
					errorMsg = DataHelper.ValidateRecordSource(Helper.BuildSelectCommand(props.Query,props.QueryType,connection,props.CommandTimeout));
					
					this.Cursor = Cursors.Default;
					
					if(errorMsg != string.Empty)
					{
						MessageBox.Show(this,errorMsg,this.Text,MessageBoxButtons.OK,MessageBoxIcon.Warning);
						return false;
					}

					break;
				#endregion
			}

			return true;
		}

		/// <summary>
		/// Opens the help topic for the current page; any page number outside 1 to 4 gets the
		/// general topic.
		/// </summary>
		protected override void ShowHelp()
		{
			switch(base.PageNumber)
			{
				case 1:
					Help.ShowHelp(this,Runtime.ApplicationFolder + @"\DS_User_Guide.chm",HelpNavigator.Topic,"Using_DB\\UD_Read_SQL_Sel.htm");
					break;
				case 2:
					Help.ShowHelp(this,Runtime.ApplicationFolder + @"\DS_User_Guide.chm",HelpNavigator.Topic,"Using_DB\\UD_Read_SQL_Database.htm");
					break;
				case 3:
					Help.ShowHelp(this,Runtime.ApplicationFolder + @"\DS_User_Guide.chm",HelpNavigator.Topic,"Using_DB\\UD_Read_SQL_Table.htm");
					break;
				case 4:
					Help.ShowHelp(this,Runtime.ApplicationFolder + @"\DS_User_Guide.chm",HelpNavigator.Topic,"Using_DB\\UD_Read_SQL_Preview.htm");
					break;
				default:
					Help.ShowHelp(this,Runtime.ApplicationFolder + @"\DS_User_Guide.chm",HelpNavigator.Topic,"Using_DB\\UD_Read_SQL.htm");
					break;
			}
		}

		/// <summary>
		/// The handlers call this after each edit. It marks the current page dirty so the next page
		/// reloads. Editing the server on page 1, for example, sets _page1Changed; page 2 then
		/// rebuilds its list and sets _page2Changed, which cascades to page 3. On pages 2 and 3 it
		/// also recomputes Next from the current selection.
		/// </summary>
		protected override void PageChanged()
		{
			base.PageChanged ();
			
			if(base.PageNumber == 1)
			{
				_page1Changed = true;
			}
			else if(base.PageNumber == 2)
			{
				_page2Changed = true;
				base.NextButtonEnabled = (cboDatabase.SelectedIndex > -1);
			}
			else if(base.PageNumber == 3)
			{
				_page3Changed = true;
				base.NextButtonEnabled = (dbvDatabase.SelectedItem != null);
			}
		}
		#endregion

		/// <summary>
		/// Shared Enter handler for the server, username and password boxes: it selects the
		/// existing text so typing replaces it.
		/// </summary>
		private void Textbox_Enter(object sender, System.EventArgs e)
		{
			(sender as TextBox).SelectAll();
		}

		/// <summary>
		/// A new server invalidates the saved database. Clearing the username and password boxes
		/// fires their own handlers, which store the empty values and call PageChanged again.
		/// </summary>
		private void txtServer_TextChanged(object sender, System.EventArgs e)
		{	
			if(!_holdUpdates)
			{
				(base.Properties as MSSqlReadProperties).Server = this.txtServer.Text;
				(base.Properties as MSSqlReadProperties).Database = "";
				this.txtUsername.Text = "";
				this.txtPassword.Text = "";
				PageChanged();
			}
		}

		private void txtUsername_TextChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				(base.Properties as MSSqlReadProperties).Username = this.txtUsername.Text;
				PageChanged();
			}
		}

		private void txtPassword_TextChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				(base.Properties as MSSqlReadProperties).Password = this.txtPassword.Text;
				PageChanged();
			}
		}

		/// <summary>
		/// Both radio handlers set the enabled state even under the hold, so filling page 1 still
		/// enables or disables the credential fields correctly. Switching buttons raises
		/// CheckedChanged on both, so the same value is written twice.
		/// </summary>
		private void optIntegratedSecurity_CheckedChanged(object sender, System.EventArgs e)
		{
			this.lblUsername.Enabled = optUsernamePassword.Checked;
			this.txtUsername.Enabled = optUsernamePassword.Checked;
			this.lblPassword.Enabled = optUsernamePassword.Checked;
			this.txtPassword.Enabled = optUsernamePassword.Checked;

			if(!_holdUpdates)
			{
				(base.Properties as MSSqlReadProperties).IntegratedSecurity = optIntegratedSecurity.Checked;
				PageChanged();
			}
		}

		private void optUsernamePassword_CheckedChanged(object sender, System.EventArgs e)
		{
			this.lblUsername.Enabled = optUsernamePassword.Checked;
			this.txtUsername.Enabled = optUsernamePassword.Checked;
			this.lblPassword.Enabled = optUsernamePassword.Checked;
			this.txtPassword.Enabled = optUsernamePassword.Checked;

			if(!_holdUpdates)
			{
				(base.Properties as MSSqlReadProperties).IntegratedSecurity = optIntegratedSecurity.Checked;
				PageChanged();
			}
		}

		/// <summary>
		/// With DropDownList style, Text is the selected item's text.
		/// </summary>
		private void cboDatabase_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				(base.Properties as MSSqlReadProperties).Database = cboDatabase.Text;
				PageChanged();
			}
		}

		/// <summary>
		/// A null selection is ignored, so the previous query stays in the properties.
		/// </summary>
		private void dbvDatabase_SelectionChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				if(dbvDatabase.SelectedItem != null)
				{
					MSSqlReadProperties props = base.Properties as MSSqlReadProperties;

					props.QueryType = dbvDatabase.SelectedItem.Type;
					props.Query = dbvDatabase.SelectedItem.Name;

					PageChanged();
				}
			}
		}

		/// <summary>
		/// Editing the SQL text turns the query into custom SQL, taken from the selected item's
		/// Name.
		/// </summary>
		private void dbvDatabase_SQLChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				MSSqlReadProperties props = base.Properties as MSSqlReadProperties;

				props.QueryType = QueryType.Custom;
				props.Query = dbvDatabase.SelectedItem.Name;

				PageChanged();
			}
		}

		/// <summary>
		/// The control's range is 0 to int.MaxValue with no decimal places, so the cast to int
		/// keeps the value as it is.
		/// </summary>
		private void numTimeout_ValueChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				MSSqlReadProperties props = base.Properties as MSSqlReadProperties;
				props.Timeout = (int)numTimeout.Value;
				PageChanged();
			}		
		}

		private void CommandTimeoutUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			if(!_holdUpdates)
			{
				MSSqlReadProperties props = base.Properties as MSSqlReadProperties;
				props.CommandTimeout = (int)CommandTimeoutUpDown.Value;
				PageChanged();
			}	
		}
	}
}
