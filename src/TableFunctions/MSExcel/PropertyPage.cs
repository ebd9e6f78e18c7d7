/*
 * A three-page wizard that fills a ReadExcelProperties object with the settings for reading an
 * Excel workbook. Page 1 picks the workbook file, page 2 chooses a worksheet, a named range or an
 * SQL statement as the record source, and page 3 shows a preview grid. Control handlers write each
 * edit straight into Properties and call PageChanged, which marks the current page as changed.
 * DisplayPage reads those flags so that it reloads the sheet and range lists only after the
 * workbook changed, and rebuilds the preview only after page 2 changed. ValidatePage blocks moving
 * on by test-opening the workbook or asking Helper to check the query.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Data.OleDb;

using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Wizard;

namespace Vallerio.DataSlave.TableFunctions.MSExcel
{
	/// <summary>
	/// Record source chosen on page 2; DisplayPage falls from Worksheet to NamedRange to SQL when
	/// the preferred source has no entries in the workbook.
	/// </summary>
	public enum QueryType
	{
		Worksheet,
		NamedRange,
		SQL
	}

	public class ReadExcelPropertiesWizard : WizardDialog
	{
		/// <summary>
		/// Set by PageChanged while page 1 is shown; page 2 then re-reads the worksheet and
		/// named-range lists from the workbook and clears this flag.
		/// </summary>
		private bool _page1Changed;
		/// <summary>
		/// Set by edits on page 2 and by a page 1 reload, so the next visit to page 3 rebuilds the
		/// preview; cleared once page 3 is shown.
		/// </summary>
		private bool _page2Changed;
		/// <summary>
		/// True while DisplayPage refills the combo boxes, so handlers fired by those programmatic
		/// selections neither overwrite Properties nor mark the page changed.
		/// </summary>
		private bool _holdUpdates;

		#region Form Controls

		private System.Windows.Forms.Panel pnlPage1;
		private System.Windows.Forms.TextBox txtWorkbook;
		private System.Windows.Forms.Label lblWorkbook;
		private System.Windows.Forms.Button butBrowseWorkbook;
		private System.Windows.Forms.OpenFileDialog ofdBrowse;
		private System.Windows.Forms.Panel pnlPage2;
		private System.Windows.Forms.RadioButton optSQL;
		private System.Windows.Forms.TextBox txtSQLStatement;
		private System.Windows.Forms.ComboBox cboWorksheet;
		private System.Windows.Forms.RadioButton optNamedRange;
		private System.Windows.Forms.ComboBox cboNamedRange;
		private System.Windows.Forms.RadioButton optWorksheet;
		private System.Windows.Forms.CheckBox chkFirstRowHeaders;
		private System.Windows.Forms.CheckBox chkRange;
		private System.Windows.Forms.TextBox txtRange;
		private System.Windows.Forms.Panel pnlPage3;
		private System.Windows.Forms.DataGrid grdPreview;
		private System.ComponentModel.IContainer components;
		#endregion

		public ReadExcelPropertiesWizard()
		{
			InitializeComponent();

			Properties = new ReadExcelProperties();

			// Matches the three cases handled in DisplayPage, ValidatePage and ShowHelp.
			TotalPages = 3;

			// setup help for the form and all controls
			if (Preferences.HelpEnabled)
			{
				// Only the keyword set here is a fallback; DisplayPage replaces it with a topic
				// for each page.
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
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlPage1 = new System.Windows.Forms.Panel();
			this.txtWorkbook = new System.Windows.Forms.TextBox();
			this.lblWorkbook = new System.Windows.Forms.Label();
			this.butBrowseWorkbook = new System.Windows.Forms.Button();
			this.ofdBrowse = new System.Windows.Forms.OpenFileDialog();
			this.pnlPage2 = new System.Windows.Forms.Panel();
			this.txtRange = new System.Windows.Forms.TextBox();
			this.chkFirstRowHeaders = new System.Windows.Forms.CheckBox();
			this.optSQL = new System.Windows.Forms.RadioButton();
			this.txtSQLStatement = new System.Windows.Forms.TextBox();
			this.cboWorksheet = new System.Windows.Forms.ComboBox();
			this.optNamedRange = new System.Windows.Forms.RadioButton();
			this.cboNamedRange = new System.Windows.Forms.ComboBox();
			this.optWorksheet = new System.Windows.Forms.RadioButton();
			this.chkRange = new System.Windows.Forms.CheckBox();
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
			this.pnlHeader.Size = new System.Drawing.Size(532, 68);
			// 
			// pnlFooter
			// 
			this.pnlFooter.Location = new System.Drawing.Point(0, 368);
			this.pnlFooter.Size = new System.Drawing.Size(518, 48);
			// 
			// pnlPage1
			// 
			this.pnlPage1.Controls.Add(this.txtWorkbook);
			this.pnlPage1.Controls.Add(this.lblWorkbook);
			this.pnlPage1.Controls.Add(this.butBrowseWorkbook);
			this.pnlPage1.Location = new System.Drawing.Point(-1, 72);
			this.pnlPage1.Name = "pnlPage1";
			this.pnlPage1.Size = new System.Drawing.Size(520, 288);
			this.pnlPage1.TabIndex = 18;
			// 
			// txtWorkbook
			// 
			this.txtWorkbook.Location = new System.Drawing.Point(8, 24);
			this.txtWorkbook.Name = "txtWorkbook";
			this.txtWorkbook.Size = new System.Drawing.Size(480, 21);
			this.txtWorkbook.TabIndex = 14;
			this.txtWorkbook.TextChanged += new System.EventHandler(this.txtWorkbook_TextChanged);
			this.txtWorkbook.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblWorkbook
			// 
			this.lblWorkbook.Location = new System.Drawing.Point(8, 8);
			this.lblWorkbook.Name = "lblWorkbook";
			this.lblWorkbook.Size = new System.Drawing.Size(152, 16);
			this.lblWorkbook.TabIndex = 13;
			this.lblWorkbook.Text = "Workbook";
			// 
			// butBrowseWorkbook
			// 
			this.butBrowseWorkbook.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butBrowseWorkbook.Location = new System.Drawing.Point(488, 24);
			this.butBrowseWorkbook.Name = "butBrowseWorkbook";
			this.butBrowseWorkbook.Size = new System.Drawing.Size(24, 20);
			this.butBrowseWorkbook.TabIndex = 15;
			this.butBrowseWorkbook.Text = "...";
			this.butBrowseWorkbook.Click += new System.EventHandler(this.butBrowseWorkbook_Click);
			// 
			// pnlPage2
			// 
			this.pnlPage2.Controls.Add(this.txtRange);
			this.pnlPage2.Controls.Add(this.chkFirstRowHeaders);
			this.pnlPage2.Controls.Add(this.optSQL);
			this.pnlPage2.Controls.Add(this.txtSQLStatement);
			this.pnlPage2.Controls.Add(this.cboWorksheet);
			this.pnlPage2.Controls.Add(this.optNamedRange);
			this.pnlPage2.Controls.Add(this.cboNamedRange);
			this.pnlPage2.Controls.Add(this.optWorksheet);
			this.pnlPage2.Controls.Add(this.chkRange);
			this.pnlPage2.Location = new System.Drawing.Point(-1, 72);
			this.pnlPage2.Name = "pnlPage2";
			this.pnlPage2.Size = new System.Drawing.Size(520, 288);
			this.pnlPage2.TabIndex = 19;
			// 
			// txtRange
			// 
			this.txtRange.Enabled = false;
			this.txtRange.Location = new System.Drawing.Point(232, 88);
			this.txtRange.Name = "txtRange";
			this.txtRange.Size = new System.Drawing.Size(112, 21);
			this.txtRange.TabIndex = 16;
			this.txtRange.TextChanged += new System.EventHandler(this.txtRange_TextChanged);
			this.txtRange.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// chkFirstRowHeaders
			// 
			this.chkFirstRowHeaders.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkFirstRowHeaders.Location = new System.Drawing.Point(8, 8);
			this.chkFirstRowHeaders.Name = "chkFirstRowHeaders";
			this.chkFirstRowHeaders.Size = new System.Drawing.Size(504, 16);
			this.chkFirstRowHeaders.TabIndex = 14;
			this.chkFirstRowHeaders.Text = "First Row contains Column Headers";
			this.chkFirstRowHeaders.CheckedChanged += new System.EventHandler(this.chkFirstRowHeaders_CheckedChanged);
			// 
			// optSQL
			// 
			this.optSQL.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optSQL.Location = new System.Drawing.Point(8, 184);
			this.optSQL.Name = "optSQL";
			this.optSQL.Size = new System.Drawing.Size(104, 24);
			this.optSQL.TabIndex = 12;
			this.optSQL.Text = "&SQL Statement";
			this.optSQL.CheckedChanged += new System.EventHandler(this.optSQL_CheckedChanged);
			// 
			// txtSQLStatement
			// 
			this.txtSQLStatement.Enabled = false;
			this.txtSQLStatement.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtSQLStatement.Location = new System.Drawing.Point(24, 208);
			this.txtSQLStatement.Multiline = true;
			this.txtSQLStatement.Name = "txtSQLStatement";
			this.txtSQLStatement.Size = new System.Drawing.Size(480, 72);
			this.txtSQLStatement.TabIndex = 13;
			this.txtSQLStatement.TextChanged += new System.EventHandler(this.txtSQLStatement_TextChanged);
			this.txtSQLStatement.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// cboWorksheet
			// 
			this.cboWorksheet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboWorksheet.Enabled = false;
			this.cboWorksheet.Location = new System.Drawing.Point(24, 56);
			this.cboWorksheet.Name = "cboWorksheet";
			this.cboWorksheet.Size = new System.Drawing.Size(480, 23);
			this.cboWorksheet.TabIndex = 9;
			this.cboWorksheet.SelectedIndexChanged += new System.EventHandler(this.cboWorksheet_SelectedIndexChanged);
			// 
			// optNamedRange
			// 
			this.optNamedRange.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optNamedRange.Location = new System.Drawing.Point(8, 128);
			this.optNamedRange.Name = "optNamedRange";
			this.optNamedRange.Size = new System.Drawing.Size(104, 16);
			this.optNamedRange.TabIndex = 10;
			this.optNamedRange.Text = "&Named Range";
			this.optNamedRange.CheckedChanged += new System.EventHandler(this.optNamedRange_CheckedChanged);
			// 
			// cboNamedRange
			// 
			this.cboNamedRange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboNamedRange.Enabled = false;
			this.cboNamedRange.Location = new System.Drawing.Point(24, 144);
			this.cboNamedRange.Name = "cboNamedRange";
			this.cboNamedRange.Size = new System.Drawing.Size(480, 23);
			this.cboNamedRange.TabIndex = 11;
			this.cboNamedRange.SelectedIndexChanged += new System.EventHandler(this.cboNamedRange_SelectedIndexChanged);
			// 
			// optWorksheet
			// 
			this.optWorksheet.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optWorksheet.Location = new System.Drawing.Point(8, 32);
			this.optWorksheet.Name = "optWorksheet";
			this.optWorksheet.Size = new System.Drawing.Size(104, 16);
			this.optWorksheet.TabIndex = 8;
			this.optWorksheet.Text = "&Worksheet";
			this.optWorksheet.CheckedChanged += new System.EventHandler(this.optWorksheet_CheckedChanged);
			// 
			// chkRange
			// 
			this.chkRange.Enabled = false;
			this.chkRange.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkRange.Location = new System.Drawing.Point(24, 88);
			this.chkRange.Name = "chkRange";
			this.chkRange.Size = new System.Drawing.Size(208, 24);
			this.chkRange.TabIndex = 15;
			this.chkRange.Text = "Range of cells within Worksheet";
			this.chkRange.CheckedChanged += new System.EventHandler(this.chkRange_CheckedChanged);
			// 
			// pnlPage3
			// 
			this.pnlPage3.Controls.Add(this.grdPreview);
			this.pnlPage3.Location = new System.Drawing.Point(-1, 76);
			this.pnlPage3.Name = "pnlPage3";
			this.pnlPage3.Size = new System.Drawing.Size(520, 284);
			this.pnlPage3.TabIndex = 20;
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
			this.grdPreview.Size = new System.Drawing.Size(504, 272);
			this.grdPreview.TabIndex = 1;
			// 
			// ReadExcelPropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 416);
			this.Controls.Add(this.pnlPage1);
			this.Controls.Add(this.pnlPage3);
			this.Controls.Add(this.pnlPage2);
			this.Name = "ReadExcelPropertiesWizard";
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlPage2, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlPage3, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.pnlPage1.ResumeLayout(false);
			this.pnlPage1.PerformLayout();
			this.pnlPage2.ResumeLayout(false);
			this.pnlPage2.PerformLayout();
			this.pnlPage3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grdPreview)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region Wizard Events

		protected override void DisplayPage()
		{
			ReadExcelProperties p = Properties as ReadExcelProperties;

			switch(PageNumber)
			{
				case 1:
					pnlPage1.Visible = true;
					pnlPage2.Visible = false;
					pnlPage3.Visible = false;

					PageTitle = "Workbook";
					PageDescription = "Please specify an Excel Workbook.";
					Refresh();

					// If the text differs, this raises txtWorkbook_TextChanged, which writes the
					// same value back and marks page 1 changed.
					txtWorkbook.Text = p.Workbook;

					helpWizard.SetHelpKeyword(this, @"Using_DB\UD_MSExcel_Read_Sel.htm");
					break;

				case 2:
					pnlPage2.Visible = true;
					pnlPage1.Visible = false;
					pnlPage3.Visible = false;

					PageTitle = "Record Source";
					PageDescription = "Provides information on which records should be returned.";
					Refresh();

					// The lists are read from the workbook only when it may have changed, because
					// reading them is slow (hence the wait cursor).
					if (_page1Changed)
					{
						_page2Changed = true;
						Cursor = Cursors.WaitCursor;
						_holdUpdates = true;

						cboWorksheet.Items.Clear();
						cboWorksheet.Items.AddRange(Helper.GetWorksheets(Properties as ReadExcelProperties));
						// A source option with an empty list is disabled so it cannot be chosen;
						// its combo gets index -1.
						optWorksheet.Enabled = (cboWorksheet.Items.Count > 0);
						cboWorksheet.SelectedIndex = (cboWorksheet.Items.Count > 0 ? 0 : -1);

						cboNamedRange.Items.Clear();
						cboNamedRange.Items.AddRange(Helper.GetNamedRanges(Properties as ReadExcelProperties));
						optNamedRange.Enabled = (cboNamedRange.Items.Count > 0);
						cboNamedRange.SelectedIndex = (cboNamedRange.Items.Count > 0 ? 0 : -1);
	
						_holdUpdates = false;
						Cursor = Cursors.Default;
					}

					chkFirstRowHeaders.Checked = p.FirstRowHeaders;
					chkRange.Checked = p.IsRange;
					txtRange.Text = p.Range;

					// The fallback runs in order: with no worksheets and no named ranges, a
					// Worksheet query becomes NamedRange and then SQL with an empty query.
					if (p.QueryType == QueryType.Worksheet)
					{
						if (cboWorksheet.Items.Contains(p.Worksheet))
						{
							cboWorksheet.SelectedIndex = cboWorksheet.Items.IndexOf(p.Worksheet);
							// Checking the option fires optWorksheet_CheckedChanged, which stores
							// QueryType and Worksheet, marks page 2 changed and enables the
							// matching controls.
							optWorksheet.Checked = true;
						}
						else if (cboWorksheet.Items.Count > 0)
						{
							// The stored sheet is missing from the list, so the combo's current
							// selection replaces it.
							p.Worksheet = cboWorksheet.Text;
							optWorksheet.Checked = true;
						}
						else
							p.QueryType = QueryType.NamedRange;
					}

					if (p.QueryType == QueryType.NamedRange)
					{
						if (cboNamedRange.Items.Contains(p.NamedRange))
						{
							cboNamedRange.SelectedIndex = cboNamedRange.Items.IndexOf(p.NamedRange);
							optNamedRange.Checked = true;
						}
						else if (cboNamedRange.Items.Count > 0)
						{
							p.NamedRange = cboNamedRange.Text;
							optNamedRange.Checked = true;
						}
						else
						{
							p.QueryType = QueryType.SQL;
							p.Query = "";
						}
					}

					if (p.QueryType == QueryType.SQL)
					{
						txtSQLStatement.Text = p.Query;
						optSQL.Checked = true;
					}

					// Cleared after the reload, so returning to page 2 without editing the
					// workbook keeps the current lists and selections.
					_page1Changed = false;

					helpWizard.SetHelpKeyword(this, @"Using_DB\UD_MSExcel_Read_Range.htm");
					break;

				case 3:
					pnlPage3.Visible = true;
					pnlPage1.Visible = false;
					pnlPage2.Visible = false;

					PageTitle = "Preview";
					PageDescription = "Previews the first 50 records that will be returned.";
					Refresh();

					// Without changes on page 2, the grid keeps its earlier rows when the user
					// steps back and forth.
					if (_page2Changed)
					{
						Cursor = Cursors.WaitCursor;
						grdPreview.DataSource = Helper.GetPreviewRows(Properties as ReadExcelProperties);
						GridHelper.ApplyApplicationStyle(grdPreview);
						Cursor = Cursors.Default;
					}
					_page2Changed = false;

					helpWizard.SetHelpKeyword(this, @"Using_DB\UD_MSExcel_Read_Preview.htm");
					break;
			}

		}

		/// <summary>
		/// Returning false keeps the wizard on the current page after showing a warning.
		/// </summary>
		protected override bool ValidatePage()
		{
			string message = string.Empty;
			
			switch (PageNumber)
			{
				case 1:
					// Only emptiness is checked here; whether the file is a readable workbook is
					// tested by opening a connection.
					if(txtWorkbook.Text == "")
					{
						MessageBox.Show(this, "Invalid Workbook. You must select a valid MS Excel Workbook.", 
							Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}

					Cursor = Cursors.WaitCursor;
					// The connection is opened and closed only as a test; any exception counts as
					// an invalid workbook, and the cursor is reset on both paths.
					OleDbConnection conn = Helper.GetConnection(Properties as ReadExcelProperties);
					try
					{
						conn.Open();
						conn.Close();
						Cursor = Cursors.Default;
					}
					catch(Exception)
					{
						Cursor = Cursors.Default;
						MessageBox.Show(this,"Invalid Workbook!", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					break;

				case 2:
					Cursor = Cursors.WaitCursor;
					// ValidateQuery returns an empty string when the query is usable, otherwise
					// the message to show.
					message = Helper.ValidateQuery(Properties as ReadExcelProperties);
					Cursor = Cursors.Default;

					if(message != string.Empty)
					{
						MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					break;
			}
			// Page 3, and any page not listed, always passes.
			return true;
		}

		/// <summary>
		/// Uses the same per-page topics that DisplayPage sets as help keywords, with Reference.htm
		/// for any other page.
		/// </summary>
		protected override void ShowHelp()
		{
			switch (PageNumber)
			{
				case 1:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", 
						HelpNavigator.Topic, @"Using_DB\UD_MSExcel_Read_Sel.htm");
					break;
				case 2:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", 
						HelpNavigator.Topic, @"Using_DB\UD_MSExcel_Read_Range.htm");
					break;
				case 3:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", 
						HelpNavigator.Topic, @"Using_DB\UD_MSExcel_Read_Preview.htm");
					break;
				default:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", 
						HelpNavigator.Topic,@"Reference.htm");
					break;
			}
		}

		/// <summary>
		/// Every edit handler calls this, so the flag for the page on screen records that later
		/// pages need refreshing.
		/// </summary>
		protected override void PageChanged()
		{
			base.PageChanged ();

			if(PageNumber == 1)
				_page1Changed = true;
			else if (PageNumber == 2)
				_page2Changed = true;
		}

		#endregion

		#region Event Handlers

		private void Textbox_Enter(object sender, System.EventArgs e)
		{
			(sender as System.Windows.Forms.TextBox).SelectAll();
		}

		/// <summary>
		/// Each keystroke updates Workbook and marks page 1 changed, which forces a list reload on
		/// the next visit to page 2.
		/// </summary>
		private void txtWorkbook_TextChanged(object sender, System.EventArgs e)
		{
			(Properties as ReadExcelProperties).Workbook = txtWorkbook.Text;
			PageChanged();
		}

		private void butBrowseWorkbook_Click(object sender, System.EventArgs e)
		{
			ofdBrowse.Filter= "MS Excel Workbooks (*.xls, *.xlsx, *.xlsb, *.xlsm)|*.xls;*.xlsx;*.xlsb;*.xlsm";
			// Helper.LastLoadFolder holds the folder of the last chosen file, so the next browse
			// starts there.
			if(Helper.LastLoadFolder != string.Empty)
				ofdBrowse.InitialDirectory = Helper.LastLoadFolder;
			
			if(ofdBrowse.ShowDialog(this) == DialogResult.OK)
			{
				// Setting the text raises txtWorkbook_TextChanged, which copies the path into
				// Properties.
				txtWorkbook.Text = ofdBrowse.FileName;

				// track this for the next go around
				Helper.LastLoadFolder = Path.GetDirectoryName(ofdBrowse.FileName);
			}
			txtWorkbook.Focus();
		}

		private void optWorksheet_CheckedChanged(object sender, System.EventArgs e)
		{
			// CheckedChanged fires for both the button being cleared and the one being set; only
			// the newly checked button acts.
			if(optWorksheet.Checked)
			{
				if (!_holdUpdates)
				{
					(Properties as ReadExcelProperties).QueryType = QueryType.Worksheet;
					(Properties as ReadExcelProperties).Worksheet = cboWorksheet.Text;
					PageChanged();
				}

				// Enable states are updated even while updates are held, so the controls always
				// match the selected option.
				cboNamedRange.Enabled = false;
				cboWorksheet.Enabled = true;
				chkRange.Enabled = true;
				// The range box stays disabled unless the range checkbox is ticked.
				txtRange.Enabled = chkRange.Checked;
				txtSQLStatement.Enabled = false;
			}
		}

		private void optNamedRange_CheckedChanged(object sender, System.EventArgs e)
		{
			if(optNamedRange.Checked)
			{
				if (!_holdUpdates)
				{
					(Properties as ReadExcelProperties).QueryType = QueryType.NamedRange;
					(Properties as ReadExcelProperties).NamedRange = cboNamedRange.Text;
					PageChanged();
				}

				cboNamedRange.Enabled = true;
				cboWorksheet.Enabled = false;
				chkRange.Enabled = false;
				txtRange.Enabled = false;
				txtSQLStatement.Enabled = false;
			}
		}

		private void optSQL_CheckedChanged(object sender, System.EventArgs e)
		{
			if(optSQL.Checked)
			{
				if (!_holdUpdates)
				{
					(Properties as ReadExcelProperties).QueryType = QueryType.SQL;
					(Properties as ReadExcelProperties).Query = txtSQLStatement.Text;
					PageChanged();
				}

				cboNamedRange.Enabled = false;
				cboWorksheet.Enabled = false;
				chkRange.Enabled = false;
				txtRange.Enabled = false;
				txtSQLStatement.Enabled = true;
			}
		}

		private void chkRange_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(Properties as ReadExcelProperties).IsRange = chkRange.Checked;
				// The range text box is enabled only when a range is requested; the worksheet
				// option re-applies this.
				txtRange.Enabled = chkRange.Checked;
				PageChanged();
			}
		}

		private void txtRange_TextChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(Properties as ReadExcelProperties).Range = txtRange.Text;
				PageChanged();
			}
		}

		private void txtSQLStatement_TextChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(Properties as ReadExcelProperties).Query = txtSQLStatement.Text;
				PageChanged();
			}
		}

		private void chkFirstRowHeaders_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(Properties as ReadExcelProperties).FirstRowHeaders = chkFirstRowHeaders.Checked;
				PageChanged();
			}
		}

		/// <summary>
		/// cboWorksheet.Text is the selected sheet name; while updates are held this copy is
		/// skipped, and DisplayPage stores the sheet itself.
		/// </summary>
		private void cboWorksheet_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!_holdUpdates)
			{
				(Properties as ReadExcelProperties).Worksheet = cboWorksheet.Text;
				PageChanged();
			}
		}

		private void cboNamedRange_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Same pattern for named ranges: the selected name goes into Properties and page 2 is
			// marked changed.
			if (!_holdUpdates)
			{
				(Properties as ReadExcelProperties).NamedRange = cboNamedRange.Text;
				PageChanged();
			}
		}

		#endregion
	}
}
