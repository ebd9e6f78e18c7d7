/*
 * A three-page wizard that fills an MSSqlCeReadProperties: page 1 takes the database file and
 * password, page 2 chooses a table or SQL query, and page 3 previews records. Text boxes and view
 * events write straight into Properties and call PageChanged, which sets _page1Changed or
 * _page2Changed. DisplayPage checks those flags and reloads the table list or the preview only
 * after an earlier page changed. ValidatePage tests the connection on page 1 and the record source
 * on page 2 before the page can change. _holdUpdates mutes the view's events while DisplayPage
 * refills it, so that filling the list does not overwrite the saved query.
 */
using System.Data.SqlServerCe;
using System.Drawing;
using System.Windows.Forms;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Wizard;

namespace Vallerio.DataSlave.TableFunctions.MSSqlCe
{
	/// <summary>
	/// Wizard for editing the properties used to read from a SQL Server Compact database.
	/// </summary>
	public class MSSqlCeReadPropertiesWizard : WizardDialog
	{
		/// <summary>
		/// Both flags start true so the first visit to pages 2 and 3 loads their data.
		/// </summary>
		private bool _page1Changed = true;
		private bool _page2Changed = true;
		private System.Windows.Forms.Panel _pnlPage1;
		private System.Windows.Forms.TextBox _txtDatabase;
		private System.Windows.Forms.Label _lblDatabase;
		private System.Windows.Forms.TextBox _txtDatabasePassword;
		private System.Windows.Forms.Label _lblDatabasePassword;
		private System.Windows.Forms.Button _butBrowseDatabase;
		private System.Windows.Forms.OpenFileDialog _ofdBrowse;
		private System.Windows.Forms.Panel _pnlPage2;
		private System.Windows.Forms.Panel _pnlPage3;
		private System.Windows.Forms.DataGrid _grdPreview;
		private DatabaseView _dbvDatabase;
		/// <summary>
		/// True while DisplayPage fills the DatabaseView; the view's event handlers return at once
		/// while it is set.
		/// </summary>
		private bool _holdUpdates;

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="MSSqlCeReadPropertiesWizard"/> class.
		/// </summary>
		public MSSqlCeReadPropertiesWizard()
		{
			InitializeComponent();

			// Starts with empty read properties; every page works on whatever object Properties
			// holds.
			Properties = new MSSqlCeReadProperties();
			// Matches the three pages handled in DisplayPage.
			TotalPages = 3;

			// The help file and keywords are wired up only when help is enabled in the
			// preferences.
			if (UI.Preferences.HelpEnabled)
			{
				helpWizard.HelpNamespace = Runtime.ApplicationFolder + "\\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this, "Reference.htm");
				helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
			}
		}

		#endregion

		#region Designer generated code

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this._pnlPage1 = new System.Windows.Forms.Panel();
			this._txtDatabasePassword = new System.Windows.Forms.TextBox();
			this._lblDatabasePassword = new System.Windows.Forms.Label();
			this._txtDatabase = new System.Windows.Forms.TextBox();
			this._lblDatabase = new System.Windows.Forms.Label();
			this._butBrowseDatabase = new System.Windows.Forms.Button();
			this._ofdBrowse = new System.Windows.Forms.OpenFileDialog();
			this._pnlPage2 = new System.Windows.Forms.Panel();
			this._dbvDatabase = new Vallerio.DataSlave.UI.Controls.DatabaseView();
			this._pnlPage3 = new System.Windows.Forms.Panel();
			this._grdPreview = new System.Windows.Forms.DataGrid();
			this._pnlPage1.SuspendLayout();
			this._pnlPage2.SuspendLayout();
			this._pnlPage3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._grdPreview)).BeginInit();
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
			// _pnlPage1
			// 
			this._pnlPage1.Controls.Add(this._txtDatabasePassword);
			this._pnlPage1.Controls.Add(this._lblDatabasePassword);
			this._pnlPage1.Controls.Add(this._txtDatabase);
			this._pnlPage1.Controls.Add(this._lblDatabase);
			this._pnlPage1.Controls.Add(this._butBrowseDatabase);
			this._pnlPage1.Location = new System.Drawing.Point(0, 72);
			this._pnlPage1.Name = "_pnlPage1";
			this._pnlPage1.Size = new System.Drawing.Size(520, 256);
			this._pnlPage1.TabIndex = 17;
			// 
			// _txtDatabasePassword
			// 
			this._txtDatabasePassword.Location = new System.Drawing.Point(8, 80);
			this._txtDatabasePassword.Name = "_txtDatabasePassword";
			this._txtDatabasePassword.PasswordChar = '*';
			this._txtDatabasePassword.Size = new System.Drawing.Size(480, 21);
			this._txtDatabasePassword.TabIndex = 24;
			this._txtDatabasePassword.TextChanged += new System.EventHandler(this.TxtDatabasePasswordTextChanged);
			this._txtDatabasePassword.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// _lblDatabasePassword
			// 
			this._lblDatabasePassword.Location = new System.Drawing.Point(9, 61);
			this._lblDatabasePassword.Name = "_lblDatabasePassword";
			this._lblDatabasePassword.Size = new System.Drawing.Size(136, 16);
			this._lblDatabasePassword.TabIndex = 23;
			this._lblDatabasePassword.Text = "Database Password";
			// 
			// _txtDatabase
			// 
			this._txtDatabase.Location = new System.Drawing.Point(8, 24);
			this._txtDatabase.Name = "_txtDatabase";
			this._txtDatabase.Size = new System.Drawing.Size(480, 21);
			this._txtDatabase.TabIndex = 14;
			this._txtDatabase.TextChanged += new System.EventHandler(this.TxtDatabaseTextChanged);
			this._txtDatabase.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// _lblDatabase
			// 
			this._lblDatabase.Location = new System.Drawing.Point(8, 8);
			this._lblDatabase.Name = "_lblDatabase";
			this._lblDatabase.Size = new System.Drawing.Size(152, 16);
			this._lblDatabase.TabIndex = 13;
			this._lblDatabase.Text = "Database";
			// 
			// _butBrowseDatabase
			// 
			this._butBrowseDatabase.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._butBrowseDatabase.Location = new System.Drawing.Point(488, 24);
			this._butBrowseDatabase.Name = "_butBrowseDatabase";
			this._butBrowseDatabase.Size = new System.Drawing.Size(24, 20);
			this._butBrowseDatabase.TabIndex = 15;
			this._butBrowseDatabase.Text = "...";
			this._butBrowseDatabase.Click += new System.EventHandler(this.ButBrowseDatabaseClick);
			// 
			// _pnlPage2
			// 
			this._pnlPage2.Controls.Add(this._dbvDatabase);
			this._pnlPage2.Location = new System.Drawing.Point(0, 72);
			this._pnlPage2.Name = "_pnlPage2";
			this._pnlPage2.Size = new System.Drawing.Size(520, 264);
			this._pnlPage2.TabIndex = 18;
			// 
			// _dbvDatabase
			// 
			this._dbvDatabase.CaptionProcedures = "Stored Procedures";
			this._dbvDatabase.CaptionSQL = "SQL";
			this._dbvDatabase.CaptionTables = "Tables";
			this._dbvDatabase.CaptionViews = "Views";
			this._dbvDatabase.Location = new System.Drawing.Point(8, 8);
			this._dbvDatabase.Name = "_dbvDatabase";
			this._dbvDatabase.Size = new System.Drawing.Size(504, 248);
			this._dbvDatabase.TabIndex = 0;
			this._dbvDatabase.SelectionChanged += new System.EventHandler(this.DbvDatabaseSelectionChanged);
			this._dbvDatabase.SQLChanged += new System.EventHandler(this.DbvDatabaseSQLChanged);
			// 
			// _pnlPage3
			// 
			this._pnlPage3.Controls.Add(this._grdPreview);
			this._pnlPage3.Location = new System.Drawing.Point(0, 72);
			this._pnlPage3.Name = "_pnlPage3";
			this._pnlPage3.Size = new System.Drawing.Size(520, 264);
			this._pnlPage3.TabIndex = 19;
			// 
			// _grdPreview
			// 
			this._grdPreview.BackgroundColor = System.Drawing.SystemColors.Control;
			this._grdPreview.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._grdPreview.CaptionVisible = false;
			this._grdPreview.DataMember = "";
			this._grdPreview.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this._grdPreview.Location = new System.Drawing.Point(8, 8);
			this._grdPreview.Name = "_grdPreview";
			this._grdPreview.ReadOnly = true;
			this._grdPreview.Size = new System.Drawing.Size(504, 248);
			this._grdPreview.TabIndex = 1;
			// 
			// MSSqlCeReadPropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this._pnlPage1);
			this.Controls.Add(this._pnlPage2);
			this.Controls.Add(this._pnlPage3);
			this.Name = "MSSqlCeReadPropertiesWizard";
			this.Controls.SetChildIndex(this._pnlPage3, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this._pnlPage2, 0);
			this.Controls.SetChildIndex(this._pnlPage1, 0);
			this._pnlPage1.ResumeLayout(false);
			this._pnlPage1.PerformLayout();
			this._pnlPage2.ResumeLayout(false);
			this._pnlPage3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._grdPreview)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region WizardDialog overrides

		/// <summary>
		/// Displays the details of the current page.
		/// </summary>
		protected override void DisplayPage()
		{
			// Check the type of edit properties we have first
			MSSqlCeReadProperties readProperties = Properties as MSSqlCeReadProperties;

			// Nothing is shown if Properties is not MSSqlCeReadProperties.
			if (readProperties == null)
			{
				return;
			}
			
			switch (PageNumber)
			{
				case 1:
					_pnlPage1.Visible = true;
					_pnlPage2.Visible = false;
					_pnlPage3.Visible = false;
					PageTitle = "Connection";
					PageDescription = "Details neccessary in order to connect with a SQL Server Compact Database.";
					Refresh();

					// Assigning Text can raise TextChanged, whose handler writes the value back
					// into Properties and calls PageChanged.
					_txtDatabase.Text = readProperties.Database;
					_txtDatabasePassword.Text = readProperties.DatabasePassword;

					helpWizard.SetHelpKeyword(this, "Using_DB\\UD_MSRead_Sel.htm");

					NextButtonEnabled = true;
					break;
				case 2:
					_pnlPage2.Visible = true;
					_pnlPage1.Visible = false;
					_pnlPage3.Visible = false;
					PageTitle = "Record Source";
					PageDescription = "Provides information on which records should be returned.";
					Refresh();

					SqlCeConnection connection = Helper.GetConnection(readProperties);

					// The table list is rebuilt only after page 1 changed, so returning from page
					// 3 keeps the current view.
					if (_page1Changed)
					{
						// New table data means the preview on page 3 must be rebuilt too.
						_page2Changed = true;
						_holdUpdates = true;
							
						try
						{
							Cursor = Cursors.WaitCursor;

							// Built from the saved properties so a previous choice can be selected
							// again after the reload.
							DatabaseItem initialItem = new DatabaseItem(readProperties.QueryType, readProperties.Query);

							_dbvDatabase.CaptionViews = "Queries";

							_dbvDatabase.Clear();
							_dbvDatabase.AddRange(QueryType.Table, Helper.AvailableTables(connection));
							_dbvDatabase.ExpandAll();

							// A saved query is added with its SQL text; otherwise an empty query
							// entry is added so the user can still type SQL.
							if (readProperties.QueryType == QueryType.Query)
							{
								_dbvDatabase.Add(initialItem);
							}
							else
							{
								_dbvDatabase.Add(QueryType.Query, string.Empty);
							}

							_dbvDatabase.SelectItem(initialItem);
									
							// If nothing matched, the hold is released first so the event raised
							// by SelectFirstItem writes that item into Properties.
							if (_dbvDatabase.SelectedItem == null)
							{
								_holdUpdates = false;
								_dbvDatabase.SelectFirstItem();
							}
						}
						catch (System.Exception)
						{
						}

						Cursor = Cursors.Default;

						// Next is enabled only when some item is selected.
						NextButtonEnabled = (_dbvDatabase.SelectedItem != null);

						_holdUpdates = false;
					}

					_page1Changed = false;

					helpWizard.SetHelpKeyword(this, "Using_DB\\UD_MSRead_Table.htm");

					_dbvDatabase.Focus();
					break;
				case 3:
					_pnlPage3.Visible = true;
					_pnlPage1.Visible = false;
					_pnlPage2.Visible = false;
					PageTitle = "Preview";
					PageDescription = "Previews the first 50 records that will be returned.";
					Refresh();

					// The preview runs only when page 2 changed since it was last shown.
					if (_page2Changed)
					{
						Cursor = Cursors.WaitCursor;

						_grdPreview.DataSource = Helper.GetPreviewRecords(Helper.BuildSelectCommand(readProperties.Query, readProperties.QueryType, Helper.GetConnection(readProperties)));
						GridHelper.ApplyApplicationStyle(_grdPreview);

						Cursor = Cursors.Default;
					}

					_page2Changed = false;

					helpWizard.SetHelpKeyword(this, "Using_DB\\UD_MSRead_Preview.htm");
					break;
			}
		}

		/// <summary>
		/// This method will get called when the user clicks a button that will change the 
		/// page (cancel, next, previous)
		/// </summary>
		/// <returns>Returns true is the page is valid, false otherwise</returns>
		protected override bool ValidatePage()
		{
			// Check the type of edit properties we have first
			MSSqlCeReadProperties readProperties = Properties as MSSqlCeReadProperties;

			if (readProperties == null)
			{
				// Returning false keeps the wizard on the current page.
				return false;
			}

			string errorMsg;
			
			switch (PageNumber)
			{
				case 1:
					// Make sure we have a valid database specified
					if (_txtDatabase.Text == "")
					{
						MessageBox.Show(this, "Invalid Database. You must select a valid MS SQL Server Compact Database.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);

						return false;
					}
					
					// Make sure we can open the database
					Cursor = Cursors.WaitCursor;

					// Tries the connection built from the properties; an empty message means it
					// opened.
					errorMsg = DataHelper.ValidateConnection(Helper.GetConnection(readProperties));

					Cursor = Cursors.Default;

					if (errorMsg != string.Empty)
					{
						MessageBox.Show(this, errorMsg, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);

						return false;
					}
					break;
				case 2:
					Cursor = Cursors.WaitCursor;

					// Validates the query and query type held in Properties, not the view's
					// current state.
					errorMsg = DataHelper.ValidateRecordSource(Helper.BuildSelectCommand(readProperties.Query, readProperties.QueryType, Helper.GetConnection(readProperties)));

					Cursor = Cursors.Default;

					if (errorMsg != string.Empty)
					{
						MessageBox.Show(this, errorMsg, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);

						return false;
					}
					break;
				case 3:
					// The preview page needs no check.
					break;
			}

			return true;
		}

		/// <summary>
		/// Displays help related to the current page
		/// </summary>
		protected override void ShowHelp()
		{
			switch (PageNumber)
			{
				case 1:
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_MSRead_Sel.htm");
					break;
				case 2:
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_MSRead_Table.htm");
					break;
				case 3:
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_MSRead_Preview.htm");
					break;
				default:
					// Any page number other than 1 to 3 gets the general topic.
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Read_MS_Access.htm");
					break;
			}
		}

		/// <summary>
		/// Executed when the page has changed
		/// </summary>
		protected override void PageChanged()
		{
			base.PageChanged();

			// Marking page 1 changed forces DisplayPage to reload the table list on the next page
			// 2 visit; marking page 2 changed forces a new preview.
			if (PageNumber == 1)
			{
				_page1Changed = true;
				NextButtonEnabled = (_txtDatabase.Text != string.Empty);
			}
			else if (PageNumber == 2)
			{
				_page2Changed = true;
				NextButtonEnabled = (_dbvDatabase.SelectedItem != null);
			}
		}
		#endregion
		
		#region Event Handlers

		private void ButBrowseDatabaseClick(object sender, System.EventArgs e)
		{
			// Build the filter
			_ofdBrowse.Filter = "MS Sql Compact Databases (*.sdf)|*.sdf;|All Files(*.*)|*.*";

			// Check if we should use the last load folder
			if (Helper.LastLoadFolder != string.Empty)
			{
				_ofdBrowse.InitialDirectory = Helper.LastLoadFolder;
			}

			// Open the dialog
			if (_ofdBrowse.ShowDialog(this) == DialogResult.OK)
			{
				_txtDatabase.Text = _ofdBrowse.FileName;
				// Setting Text here raises TextChanged, which stores the path in Properties.
				Helper.LastLoadFolder = System.IO.Path.GetDirectoryName(_ofdBrowse.FileName);
			}

			_txtDatabase.Focus();
		}
			
		/// <summary>
		/// Selects all text on entry so typing replaces the old value.
		/// </summary>
		private void Textbox_Enter(object sender, System.EventArgs e)
		{
			((TextBox) sender).SelectAll();
		}

		private void TxtDatabaseTextChanged(object sender, System.EventArgs e)
		{
			((MSSqlCeReadProperties) Properties).Database = _txtDatabase.Text;
			PageChanged();
		}

		private void TxtDatabasePasswordTextChanged(object sender, System.EventArgs e)
		{
			((MSSqlCeReadProperties) Properties).DatabasePassword = _txtDatabasePassword.Text;
			PageChanged();
		}

		private void DbvDatabaseSelectionChanged(object sender, System.EventArgs e)
		{
			// Ignores selections made while DisplayPage fills the view.
			if (_holdUpdates)
			{
				return;
			}
			
			if (_dbvDatabase.SelectedItem != null)
			{
				MSSqlCeReadProperties properties = Properties as MSSqlCeReadProperties;

				if (properties != null)
				{
					// The item's Type and Name become the query type and query text.
					properties.QueryType = _dbvDatabase.SelectedItem.Type;
					properties.Query = _dbvDatabase.SelectedItem.Name;

					PageChanged();
				}
			}
		}
		
		private void DbvDatabaseSQLChanged(object sender, System.EventArgs e)
		{
			if (_holdUpdates)
			{
				return;
			}

			MSSqlCeReadProperties properties = Properties as MSSqlCeReadProperties;

			if (properties == null)
			{
				return;
			}

			// Any SQL edit makes this a query; the SQL text is read from the selected item's Name.
			properties.QueryType = QueryType.Query;
			properties.Query = _dbvDatabase.SelectedItem.Name;

			PageChanged();
		}
		#endregion
	}
}
