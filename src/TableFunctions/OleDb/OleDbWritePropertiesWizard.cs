/*
 * Collects the settings for writing a table to an OLE DB database into an OleDbWriteProperties
 * object, across two wizard pages: the connection string first, then the destination table with
 * delete and rollback options. The base WizardDialog drives the pages through DisplayPage,
 * ValidatePage, ShowHelp and PageChanged, keyed by PageNumber. Each control's change handler
 * writes its value straight into Properties and calls PageChanged. Edits made on page 1 set
 * _page1Changed, which makes page 2 reload its table list from the new connection. Page 2 also
 * compares the source table's schema with the chosen destination table and reports column and key
 * mismatches.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Wizard;

namespace Vallerio.DataSlave.TableFunctions.OleDb
{
	public class OleDbWritePropertiesWizard : WizardDialog {
		private Panel pnlPage1;
		private TextBox txtConnectionString;
		private Label lblConnectionString;
		private Button butBuildConnectionString;
		private Panel pnlPage2;
		private CheckBox chkRemoveExistingRows;
		private Label lblSourceSchema;
		private SchemaEditor2 sedSchema;
		private Label lblWarning;
		private ComboBox cboTable;
		private Label lblTable;
		private System.ComponentModel.IContainer components = null;
		private Label lblMatches;
		/// <summary>
		/// Source table whose schema page 2 shows and compares; when it is null the schema editor
		/// is left empty.
		/// </summary>
		private DataTable _source;
		bool _holdUpdates;
		/// <summary>
		/// Starts true so the first visit to page 2 loads the table list.
		/// </summary>
		bool _page1Changed = true;
		private CheckBox chkRollbackOnError;

		/// <summary>
		/// Properties always starts as a fresh OleDbWriteProperties, and TotalPages fixes the
		/// wizard at two pages. The help file is wired up only when help is enabled in Preferences.
		/// </summary>
		public OleDbWritePropertiesWizard(DataTable source)
		{
			_source = source;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//
			// Initialize properties
			//
			Properties = new OleDbWriteProperties();
			// 
			// Initialize Pages
			// 
			TotalPages = 2;

			if (Preferences.HelpEnabled) {
				helpWizard.HelpNamespace = Runtime.ApplicationFolder + "\\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this, "Reference.htm");
				helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlPage1 = new System.Windows.Forms.Panel();
			this.txtConnectionString = new System.Windows.Forms.TextBox();
			this.lblConnectionString = new System.Windows.Forms.Label();
			this.butBuildConnectionString = new System.Windows.Forms.Button();
			this.pnlPage2 = new System.Windows.Forms.Panel();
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
			this.pnlPage1.Controls.Add(this.txtConnectionString);
			this.pnlPage1.Controls.Add(this.lblConnectionString);
			this.pnlPage1.Controls.Add(this.butBuildConnectionString);
			this.pnlPage1.Location = new System.Drawing.Point(0, 72);
			this.pnlPage1.Name = "pnlPage1";
			this.pnlPage1.Size = new System.Drawing.Size(520, 264);
			this.pnlPage1.TabIndex = 19;
			// 
			// txtConnectionString
			// 
			this.txtConnectionString.Location = new System.Drawing.Point(8, 24);
			this.txtConnectionString.Multiline = true;
			this.txtConnectionString.Name = "txtConnectionString";
			this.txtConnectionString.Size = new System.Drawing.Size(480, 120);
			this.txtConnectionString.TabIndex = 14;
			this.txtConnectionString.Text = "";
			this.txtConnectionString.TextChanged += new System.EventHandler(this.txtConnectionString_TextChanged);
			this.txtConnectionString.Enter += new System.EventHandler(Textbox_Enter);
			// 
			// lblConnectionString
			// 
			this.lblConnectionString.Location = new System.Drawing.Point(8, 8);
			this.lblConnectionString.Name = "lblConnectionString";
			this.lblConnectionString.Size = new System.Drawing.Size(152, 16);
			this.lblConnectionString.TabIndex = 13;
			this.lblConnectionString.Text = "Connection String";
			// 
			// butBuildConnectionString
			// 
			this.butBuildConnectionString.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butBuildConnectionString.Location = new System.Drawing.Point(488, 24);
			this.butBuildConnectionString.Name = "butBuildConnectionString";
			this.butBuildConnectionString.Size = new System.Drawing.Size(24, 20);
			this.butBuildConnectionString.TabIndex = 15;
			this.butBuildConnectionString.Text = "...";
			this.butBuildConnectionString.Click += new System.EventHandler(this.butBuildConnectionString_Click);
			// 
			// pnlPage2
			// 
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
			this.pnlPage2.TabIndex = 20;
			// 
			// chkRollbackOnError
			// 
			this.chkRollbackOnError.Location = new System.Drawing.Point(160, 48);
			this.chkRollbackOnError.Name = "chkRollbackOnError";
			this.chkRollbackOnError.Size = new System.Drawing.Size(248, 24);
			this.chkRollbackOnError.TabIndex = 9;
			this.chkRollbackOnError.Text = "Rollback On Error (if supported)";
			this.chkRollbackOnError.CheckedChanged += new System.EventHandler(this.chkRollbackOnError_CheckedChanged);
			// 
			// chkRemoveExistingRows
			// 
			this.chkRemoveExistingRows.Location = new System.Drawing.Point(8, 48);
			this.chkRemoveExistingRows.Name = "chkRemoveExistingRows";
			this.chkRemoveExistingRows.Size = new System.Drawing.Size(152, 22);
			this.chkRemoveExistingRows.TabIndex = 6;
			this.chkRemoveExistingRows.Text = "Delete Existing Rows";
			this.chkRemoveExistingRows.CheckedChanged += new System.EventHandler(this.chkRemoveExistingRows_CheckedChanged);
			// 
			// lblSourceSchema
			// 
			this.lblSourceSchema.Location = new System.Drawing.Point(8, 72);
			this.lblSourceSchema.Name = "lblSourceSchema";
			this.lblSourceSchema.Size = new System.Drawing.Size(152, 16);
			this.lblSourceSchema.TabIndex = 5;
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
			this.sedSchema.Size = new System.Drawing.Size(504, 136);
			this.sedSchema.TabIndex = 4;
			// 
			// lblWarning
			// 
			this.lblWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblWarning.ForeColor = System.Drawing.Color.Red;
			this.lblWarning.Location = new System.Drawing.Point(8, 232);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new System.Drawing.Size(504, 32);
			this.lblWarning.TabIndex = 2;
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
			// OleDbWritePropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.pnlPage2);
			this.Controls.Add(this.pnlPage1);
			this.Name = "OleDbWritePropertiesWizard";
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.Controls.SetChildIndex(this.pnlPage2, 0);
			this.pnlPage1.ResumeLayout(false);
			this.pnlPage2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		protected override void DisplayPage() {
			OleDbWriteProperties properties = Properties as OleDbWriteProperties;
			switch (PageNumber) {
				case 1 :
					pnlPage1.Visible = true;
					pnlPage2.Visible = false;
					PageTitle = "Connection";
					PageDescription = "Details neccessary in order to connect with an OLE DB Database.";
					Refresh();
					// Assigning a different value raises TextChanged, which writes the text back
					// into Properties and marks page 1 as changed.
					txtConnectionString.Text = properties.ConnectionString;
					// ########### Set the help Context to the page
					helpWizard.SetHelpKeyword(this, "Using_DB\\UD_Write_OLEDB_Sel.htm");
					break;
				case 2 :
					pnlPage2.Visible = true;
					pnlPage1.Visible = false;
					PageTitle = "Table";
					PageDescription = "Destination Table to write records to.";
					Refresh();
					// The table list is queried only if page 1 has been edited since the last
					// visit, because the lookup goes through the database connection.
					if (_page1Changed) {
						Cursor = Cursors.WaitCursor;
						RefreshTables();
						Cursor = Cursors.Default;
					}
					if (_source == null) {
						sedSchema.Schema = null;
					} else {
						sedSchema.Schema = DataHelper.CreateSchema(_source);
					}
					// The schema editor is filled before a table is selected, so the
					// SelectedIndexChanged handler compares against the current source. If the
					// stored table is missing, for example "Orders" when the list holds [A, B], A
					// is selected and that handler overwrites Properties.Table with "A".
					if (cboTable.Items.Contains(properties.Table)) {
						cboTable.SelectedIndex = cboTable.Items.IndexOf(properties.Table);
					} else if (cboTable.Items.Count > 0) {
						cboTable.SelectedIndex = 0;
					}
					chkRemoveExistingRows.Checked = properties.RemoveExistingRows;
					chkRollbackOnError.Checked = properties.RollbackOnError;
					// Cleared only after the list has been reloaded, so returning to page 2
					// without editing page 1 skips the query.
					_page1Changed = false;
					// ########### Set the help Context to the page
					helpWizard.SetHelpKeyword(this, "Using_DB\\UD_Write_OLEDB_Table.htm");
						
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Page 1 passes only when the text is non-empty and DataHelper.ValidateConnection returns
		/// an empty string; any other return value is shown as the warning. Page 2 needs only some
		/// table text.
		/// </summary>
		protected override bool ValidatePage() {
			OleDbWriteProperties properties = Properties as OleDbWriteProperties;
			string sErrorMessage = string.Empty;
			switch (PageNumber) {
				case 1 :
					if (txtConnectionString.Text == "") {

						MessageBox.Show(this, "Invalid Connection String. You must enter a valid OLE DB connection string.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					} else {
						Cursor = Cursors.WaitCursor;
						sErrorMessage = DataHelper.ValidateConnection(new OleDbConnection(txtConnectionString.Text));
						Cursor = Cursors.Default;

						if (sErrorMessage != string.Empty) {
							MessageBox.Show(this, sErrorMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return false;
						}
					}
					break;
				case 2 :
					if (cboTable.Text == "") {
						MessageBox.Show(this, "Invalid Destination Table. You must specify a Table where data is to be written.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					break;
				default:
					break;
			}

			return true;
		}

		/// <summary>
		/// Any page number other than 1 or 2 opens the general OLE DB write topic.
		/// </summary>
		protected override void ShowHelp() {
			switch (PageNumber) {
				case 1:
					System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Write_OLEDB_Sel.htm");
					return;
				case 2:
					System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Write_OLEDB_Table.htm");
					return;
				default:
					System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Write_OLEDB.htm");
					return;
			}
		}

		protected override void PageChanged() {
			base.PageChanged ();

			//
			// When anything changes on page 1, we need to reset conditions on the following pages
			// so that they'll be read correctly
			if (PageNumber == 1) _page1Changed = true;
		}

		private void Textbox_Enter(object sender, System.EventArgs e) {
			(sender as TextBox).SelectAll();
		}

		private void txtConnectionString_TextChanged(object sender, System.EventArgs e) {
			if (_holdUpdates) return;
			((OleDbWriteProperties)Properties).ConnectionString = txtConnectionString.Text;
			PageChanged();
		}

		/// <summary>
		/// Opens the OLE DB Data Link dialog through COM. It starts a new connection when the
		/// textbox is blank and edits the current string otherwise.
		/// </summary>
		private void butBuildConnectionString_Click(object sender, System.EventArgs e) {
			try {
				MSDASC.DataLinks oLink = new MSDASC.DataLinksClass();
				// Makes this form the owner window of the dialog.
				oLink.hWnd = Handle.ToInt32();
				ADODB._Connection oConn;
				object oEdit;
				if (txtConnectionString.Text.Trim() == string.Empty) {
					oConn = (ADODB._Connection) oLink.PromptNew();
				} else {
					oConn = new ADODB.ConnectionClass();
					oConn.ConnectionString = txtConnectionString.Text;
					oEdit = oConn;
					// The dialog edits the connection object passed by ref, so
					// oConn.ConnectionString holds the edited value afterwards.
					oLink.PromptEdit(ref oEdit);
				}
				if (oConn != null) {
					// Setting the text raises TextChanged, which stores the new string in
					// Properties.
					txtConnectionString.Text = oConn.ConnectionString;
				}
			} catch (Exception) {
			}
		}

		private void cboTable_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (_holdUpdates) return;
			((OleDbWriteProperties)Properties).Table = cboTable.Text;
			PageChanged();
			RefreshMatch();
		}

		private void chkRemoveExistingRows_CheckedChanged(object sender, System.EventArgs e) {
			if (_holdUpdates) return;
			((OleDbWriteProperties)Properties).RemoveExistingRows = chkRemoveExistingRows.Checked;
			PageChanged();
		}

		private void chkRollbackOnError_CheckedChanged(object sender, System.EventArgs e) {
			if (_holdUpdates) return;
			((OleDbWriteProperties)Properties).RollbackOnError = chkRollbackOnError.Checked;
			PageChanged();
		}

		private void RefreshTables() {
			cboTable.Items.Clear();
			OleDbWriteProperties properties = Properties as OleDbWriteProperties;
			// Reads the connection string already stored in Properties, not the textbox.
			OleDbConnection oConn = new OleDbConnection(properties.ConnectionString);
			OleDbDDLManager mgr = new OleDbDDLManager();
			cboTable.Items.Clear();
			cboTable.Items.AddRange(mgr.GetTables(oConn));
		}

		/// <summary>
		/// The destination schema is fetched only when a table is named. Counts are shown only when
		/// both schemas have at least one column. CompareToSchema returns how many source columns
		/// have no destination match; with 5 source columns, 0 shows the green all-match text, 5
		/// shows "No source columns…", 1 uses the singular, and 3 gives "3 source columns don't
		/// map…".
		/// </summary>
		private void RefreshMatch() {
			Cursor = Cursors.WaitCursor;
			lblWarning.Visible = false;
			lblMatches.Text = "";
			lblMatches.ForeColor = Color.Red;
			SchemaTable oSchema, oDestSchema = null;
			oSchema = sedSchema.Schema;
			if (cboTable.Text != "") {
				OleDbWriteProperties properties = Properties as OleDbWriteProperties;
				OleDbConnection oConn = new OleDbConnection(properties.ConnectionString);
				OleDbDDLManager mgr = new OleDbDDLManager();
				oDestSchema = mgr.GetTableSchema(oConn, cboTable.Text);
			}
			//
			if (oSchema != null && oDestSchema != null && oSchema.Columns.Count > 0 && oDestSchema.Columns.Count > 0) {
				int iNoMatch = sedSchema.CompareToSchema(oDestSchema);
				if (iNoMatch == 0) {
					lblMatches.ForeColor = Color.DarkGreen;
					lblMatches.Text = "All source columns map to destination columns";
				} else if (iNoMatch == oSchema.Columns.Count) {
					lblMatches.Text = "No source columns map to destination columns";
				} else if (iNoMatch == 1) {
					lblMatches.Text = string.Format("1 source column doesn't map to a destination column");
				} else {
					lblMatches.Text = string.Format("{0} source columns don't map to destination columns", iNoMatch);
				}

				// The warning shows unless the source has key columns identical to the
				// destination's, so a source without keys always warns once the comparison is
				// reached.
				bool bKeyMatch = false;
				if (oSchema.KeyColumns != null && oDestSchema.KeyColumns != null && oSchema.KeyColumns.Count > 0) {
					bKeyMatch = oSchema.KeyColumns.AreIdentical(oDestSchema.KeyColumns, false);
				}
				if (!bKeyMatch) {
					lblWarning.Visible = true;
				}
			}

			Cursor = Cursors.Default;
		}

	}
}
