/*
 * Collects the settings of an OLE DB read step over three pages: the user types or builds a
 * connection string, picks a table, view or SQL statement from lists read through that connection,
 * and then sees preview rows. Every edit writes straight into the shared OleDbReadProperties
 * object. PageChanged sets a flag for the page being edited, so DisplayPage reloads page 2's lists
 * or page 3's preview only after an earlier page changed. ValidatePage checks the connection
 * before leaving page 1 and the record source before leaving page 2.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Wizard;

namespace Vallerio.DataSlave.TableFunctions.OleDb
{
	/// <summary>
	/// Three-page wizard that fills an OleDbReadProperties: the connection string, then the
	/// record source (a table, view or SQL statement), then a preview of the first 50 records.
	/// </summary>
	public class OleDbReadPropertiesWizard : WizardDialog
	{
		private Panel pnlPage1;
		private TextBox txtConnectionString;
		private Label lblConnectionString;
		private Button butBuildConnectionString;
		private Panel pnlPage2;
		private DatabaseView dbvDatabase;
		private Panel pnlPage3;
		private DataGrid grdPreview;
		/// <summary>
		/// Set while page 2 refills the database view, so that SelectionChanged and SQLChanged
		/// ignore the events raised by Clear, AddRange and SelectItem, and the saved query type and
		/// text stay as they were.
		/// </summary>
		private bool _holdUpdates;
		/// <summary>
		/// Both start true so the first visit to pages 2 and 3 loads their contents.
		/// </summary>
		private bool _page1Changed = true;
		private bool _page2Changed = true;

		public OleDbReadPropertiesWizard()
		{
			InitializeComponent();
			// DisplayPage and the event handlers cast Properties to OleDbReadProperties, so
			// anything later assigned to it must be of that type.
			Properties = new OleDbReadProperties();
			TotalPages = 3;

			if (Preferences.HelpEnabled)
			{
				helpWizard.HelpNamespace = Runtime.ApplicationFolder + "\\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this, "Reference.htm");
				helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
			}
		}

		private void InitializeComponent()
		{
			pnlPage1 = new Panel();
			txtConnectionString = new TextBox();
			lblConnectionString = new Label();
			butBuildConnectionString = new Button();
			pnlPage2 = new Panel();
			dbvDatabase = new DatabaseView();
			pnlPage3 = new Panel();
			grdPreview = new DataGrid();
			((System.ComponentModel.ISupportInitialize)grdPreview).BeginInit();
			SuspendLayout();
			pnlHeader.Size = new System.Drawing.Size(532, 68);
			pnlFooter.Location = new System.Drawing.Point(0, 338);
			pnlFooter.Size = new System.Drawing.Size(518, 48);
			pnlPage1.Controls.AddRange(new Control[] { txtConnectionString, lblConnectionString, butBuildConnectionString });
			pnlPage1.Location = new System.Drawing.Point(0, 72);
			pnlPage1.Size = new System.Drawing.Size(520, 264);
			txtConnectionString.Location = new System.Drawing.Point(8, 24);
			txtConnectionString.Multiline = true;
			txtConnectionString.Name = "txtConnectionString";
			txtConnectionString.Size = new System.Drawing.Size(480, 120);
			txtConnectionString.TextChanged += new EventHandler(txtConnectionString_TextChanged);
			lblConnectionString.Location = new System.Drawing.Point(8, 8);
			lblConnectionString.Size = new System.Drawing.Size(152, 16);
			lblConnectionString.Text = "Connection String";
			butBuildConnectionString.Name = "butBuildConnectionString";
			butBuildConnectionString.FlatStyle = FlatStyle.System;
			butBuildConnectionString.Location = new System.Drawing.Point(488, 24);
			butBuildConnectionString.Size = new System.Drawing.Size(24, 20);
			butBuildConnectionString.Text = "...";
			butBuildConnectionString.Click += new EventHandler(butBuildConnectionString_Click);
			pnlPage2.Controls.Add(dbvDatabase);
			pnlPage2.Location = new System.Drawing.Point(0, 72);
			pnlPage2.Size = new System.Drawing.Size(520, 264);
			dbvDatabase.Location = new System.Drawing.Point(8, 8);
			dbvDatabase.Name = "dbvDatabase";
			dbvDatabase.Size = new System.Drawing.Size(504, 248);
			dbvDatabase.SQLChanged += new EventHandler(dbvDatabase_SQLChanged);
			dbvDatabase.SelectionChanged += new EventHandler(dbvDatabase_SelectionChanged);
			pnlPage3.Controls.Add(grdPreview);
			pnlPage3.Location = new System.Drawing.Point(0, 72);
			pnlPage3.Size = new System.Drawing.Size(520, 264);
			grdPreview.CaptionVisible = false;
			grdPreview.Location = new System.Drawing.Point(8, 8);
			grdPreview.Name = "grdPreview";
			grdPreview.ReadOnly = true;
			grdPreview.Size = new System.Drawing.Size(504, 248);
			ClientSize = new System.Drawing.Size(518, 386);
			Controls.AddRange(new Control[] { pnlPage1, pnlPage2, pnlPage3 });
			Name = "OleDbReadPropertiesWizard";
			((System.ComponentModel.ISupportInitialize)grdPreview).EndInit();
			ResumeLayout(false);
		}

		protected override void DisplayPage()
		{
			OleDbReadProperties p = Properties as OleDbReadProperties;
			// Only one panel is visible at a time. All three share the same location and size, so
			// they lie on top of each other.
			pnlPage1.Visible = PageNumber == 1;
			pnlPage2.Visible = PageNumber == 2;
			pnlPage3.Visible = PageNumber == 3;
			switch (PageNumber)
			{
				case 1:
					PageTitle = "Connection";
					PageDescription = "Details neccessary in order to connect with an OLE DB Database.";
					Refresh();
					// If the text differs, setting it fires TextChanged, which copies the value
					// back into the properties and marks page 1 changed.
					txtConnectionString.Text = p.ConnectionString;
					helpWizard.SetHelpKeyword(this, "Using_DB\\UD_Read_OLEDB_Sel.htm");
					break;

				case 2:
					PageTitle = "Record Source";
					PageDescription = "Provides information on which records should be returned.";
					Refresh();
					// The lists are rebuilt only when the connection changed since the last visit,
					// and the saved source is selected again when it is still there.
					if (_page1Changed)
					{
						_page2Changed = true;
						_holdUpdates = true;
						try
						{
							Cursor = Cursors.WaitCursor;
							OleDbConnection connection = new OleDbConnection(p.ConnectionString);
							// Holds the saved query type and text. They are still in p because
							// _holdUpdates blocks the handlers while the view is rebuilt.
							DatabaseItem item = new DatabaseItem(p.QueryType, p.Query);
							dbvDatabase.Clear();
							dbvDatabase.AddRange(QueryType.Table, DataHelper.AvailableTables(connection));
							dbvDatabase.AddRange(QueryType.View, DataHelper.AvailableViews(connection));
							dbvDatabase.ExpandAll();
							// The SQL entry is always added. It carries the saved statement only
							// when the saved source is SQL; otherwise it starts empty.
							dbvDatabase.Add(QueryType.SQL, p.QueryType == QueryType.SQL ? p.Query : string.Empty);
							dbvDatabase.SelectItem(item);
							// When the saved source is no longer listed, updates are released
							// before selecting the first item. That item's SelectionChanged then
							// writes it into the properties, so a saved table that has since been
							// dropped is replaced by the first item in the view.
							if (dbvDatabase.SelectedItem == null)
							{
								_holdUpdates = false;
								dbvDatabase.SelectFirstItem();
							}
						}
						catch (Exception) {}
						finally { Cursor = Cursors.Default; }
						NextButtonEnabled = dbvDatabase.SelectedItem != null;
						_holdUpdates = false;
					}
					// Cleared on every visit, so page 2 reloads again only after a later edit on
					// page 1.
					_page1Changed = false;
					helpWizard.SetHelpKeyword(this, "Using_DB\\UD_Read_OLEDB_Table.htm");
					break;

				case 3:
					PageTitle = "Preview";
					PageDescription = "Previews the first 50 records that will be returned.";
					Refresh();
					// Reloads when the source changed on page 2, or when page 1 changed, because
					// the reload above also sets _page2Changed.
					if (_page2Changed)
					{
						Cursor = Cursors.WaitCursor;
						// The grid is rebound to rows fetched with a select command built from the
						// saved query and query type over a new connection, and is then restyled.
						grdPreview.DataSource = DataHelper.GetPreviewRecords(Helper.BuildSelectCommand(p.Query, p.QueryType, new OleDbConnection(p.ConnectionString)));
						GridHelper.ApplyApplicationStyle(grdPreview);
						Cursor = Cursors.Default;
					}
					_page2Changed = false;
					helpWizard.SetHelpKeyword(this, "Using_DB\\UD_Read_OLEDB_Preview.htm");
					break;
			}
		}

		/// <summary>
		/// A non-empty message means the page failed: it is shown as a warning and the page is
		/// kept. Page 1 rejects an empty connection string before trying to connect, page 2 checks
		/// the command built from the saved source, and page 3 has no check.
		/// </summary>
		protected override bool ValidatePage()
		{
			OleDbReadProperties p = Properties as OleDbReadProperties;
			string message = string.Empty;
			Cursor = Cursors.WaitCursor;
			if (PageNumber == 1)
				message = p.ConnectionString == "" ? "Invalid Connection String. You must enter a valid OLE DB connection string."
					: DataHelper.ValidateConnection(new OleDbConnection(p.ConnectionString));
			else if (PageNumber == 2)
				message = DataHelper.ValidateRecordSource(Helper.BuildSelectCommand(p.Query, p.QueryType, new OleDbConnection(p.ConnectionString)));
			Cursor = Cursors.Default;
			if (message != string.Empty)
			{
				MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		protected override void ShowHelp()
		{
			string[] topics = { "Using_DB\\UD_Read_OLEDB.htm", "Using_DB\\UD_Read_OLEDB_Sel.htm", "Using_DB\\UD_Read_OLEDB_Table.htm", "Using_DB\\UD_Read_OLEDB_Preview.htm" };
			// Pages 1 to 3 index the same topics that DisplayPage sets as help keywords. Any other
			// page number falls back to topics[0].
			Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, topics[PageNumber >= 1 && PageNumber <= 3 ? PageNumber : 0]);
		}

		/// <summary>
		/// Edits on page 1 make page 2 reload its lists, edits on page 2 make page 3 reload.
		/// </summary>
		protected override void PageChanged()
		{
			base.PageChanged();
			if (PageNumber == 1)
				_page1Changed = true;
			else if (PageNumber == 2)
			{
				_page2Changed = true;
				// Next follows the selection, so an empty view blocks moving on to the preview.
				NextButtonEnabled = dbvDatabase.SelectedItem != null;
			}
		}

		private void txtConnectionString_TextChanged(object sender, EventArgs e)
		{
			(Properties as OleDbReadProperties).ConnectionString = txtConnectionString.Text;
			// Every keystroke marks page 1 changed, so the next visit to page 2 reconnects and
			// rebuilds its lists.
			PageChanged();
		}

		private void butBuildConnectionString_Click(object sender, EventArgs e)
		{
			// Opens the OLE DB Data Links dialog through COM interop, owned by this window's
			// handle. Any failure is ignored and the text stays as it was.
			try
			{
				MSDASC.DataLinks links = new MSDASC.DataLinksClass();
				links.hWnd = Handle.ToInt32();
				ADODB._Connection connection;
				// A blank box opens the new-connection dialog; otherwise the current string is
				// edited in place. Cancel leaves the text as it is.
				if (txtConnectionString.Text.Trim() == string.Empty)
					connection = (ADODB._Connection)links.PromptNew();
				else
				{
					connection = new ADODB.ConnectionClass();
					connection.ConnectionString = txtConnectionString.Text;
					object edit = connection;
					links.PromptEdit(ref edit);
				}
				if (connection != null)
					txtConnectionString.Text = connection.ConnectionString;
			}
			catch (Exception) {}
		}

		private void dbvDatabase_SelectionChanged(object sender, EventArgs e)
		{
			// Events raised during the page 2 rebuild are ignored, as is a cleared selection.
			// Otherwise the item's type and name become the query; for example, a selected view
			// stores QueryType.View and the view's name.
			if (!_holdUpdates && dbvDatabase.SelectedItem != null)
			{
				OleDbReadProperties p = Properties as OleDbReadProperties;
				p.QueryType = dbvDatabase.SelectedItem.Type;
				p.Query = dbvDatabase.SelectedItem.Name;
				PageChanged();
			}
		}

		private void dbvDatabase_SQLChanged(object sender, EventArgs e)
		{
			if (!_holdUpdates)
			{
				OleDbReadProperties p = Properties as OleDbReadProperties;
				// Editing the SQL text always switches the source to SQL and stores the text,
				// which is held as the selected item's Name.
				p.QueryType = QueryType.SQL;
				p.Query = dbvDatabase.SelectedItem.Name;
				PageChanged();
			}
		}
	}
}
