/*
 * Collects the settings for writing records to a text file through a three-page wizard: file
 * location and encoding, then record format, then field sizes for fixed-width output. Every page
 * reads its controls from the shared TextWriteProperties held in base.Properties, and each
 * control's change handler writes its value back to that object unless base.HoldUpdates is set.
 * Each write calls PageChanged, which rebuilds a preview of up to 100 rows from the Source
 * DataTable using Helper. Picking Delimited cuts the wizard to two pages, so the schema page is
 * reached only for Fixed output.
 */
using System;
using System.Windows.Forms;
using Vallerio.DataSlave;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.UI;
using System.Data;
using System.Text;

namespace Vallerio.DataSlave.TableFunctions.TextFile
{
	/// <summary>
	/// Chooses the record layout: Delimited uses the field delimiter, text qualifier and header
	/// row, while Fixed enables the third, schema page.
	/// </summary>
	public enum FileTypes
	{
		Delimited,
		Fixed
	}

	/// <summary>
	/// Line ending between records, chosen on page 2 by the display text of cboRecordSeparator.
	/// </summary>
	public enum RecordSeparators
	{
		Windows,
		Unix,
		Mac
	}

	public class TextWritePropertiesWizard : Vallerio.DataSlave.UI.Wizard.WizardDialog
	{
		// mandatory properties
		private object _source;

		#region Controls

		private System.Windows.Forms.TextBox txtFilename;
		private System.Windows.Forms.Label lblFilename;
		private System.Windows.Forms.Button butBrowseTextFile;
		private System.Windows.Forms.Panel pnlPage1;
		private System.Windows.Forms.Panel pnlPage2;
		private System.Windows.Forms.ComboBox cboTextQualifier;
		private System.Windows.Forms.Label lblTextQualifier;
		private System.Windows.Forms.ComboBox cboFieldDelimiter;
		private System.Windows.Forms.Label lblFieldDelimiter;
		private System.Windows.Forms.CheckBox chkFieldNames;
		private System.Windows.Forms.RadioButton optFixed;
		private System.Windows.Forms.RadioButton optDelimited;
		private System.Windows.Forms.Panel pnlPage3;
		private System.Windows.Forms.TextBox txtPage3Preview;
		private System.Windows.Forms.TextBox txtPage2Preview;
		private System.Windows.Forms.Label lblDateFormat;
		private System.Windows.Forms.TextBox txtDateFormat;
		private System.Windows.Forms.CheckBox chkAppend;
		private System.Windows.Forms.SaveFileDialog sfdBrowse;
		private Vallerio.DataSlave.UI.Controls.SchemaEditor2 sedSchema;
		private System.Windows.Forms.ComboBox cboEncoding;
		private System.Windows.Forms.Label lblEncoding;
		private System.Windows.Forms.ComboBox cboRecordSeparator;
		private System.Windows.Forms.Label lblRecordSeparator;
		private System.ComponentModel.IContainer components;
		#endregion

		/// <summary>
		/// Starts with fresh properties and three pages; RefreshState later sets the page count to
		/// 2 or 3 as the file type changes.
		/// </summary>
		public TextWritePropertiesWizard()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// mandatory code
			base.Properties = new TextWriteProperties();
			base.TotalPages = 3;

			if (Preferences.HelpEnabled)
			{
				this.helpWizard.HelpNamespace = Runtime.ApplicationFolder + "\\DS_User_Guide.chm";
				this.helpWizard.SetHelpKeyword(this, "Reference.htm");
				this.helpWizard.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			}

			// add encodings
			foreach(System.Text.EncodingInfo info in System.Text.Encoding.GetEncodings())
				cboEncoding.Items.Add(info.DisplayName);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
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

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            Vallerio.DataSlave.Schema.SchemaTable schemaTable2 = new Vallerio.DataSlave.Schema.SchemaTable();
            this.lblFilename = new System.Windows.Forms.Label();
            this.txtFilename = new System.Windows.Forms.TextBox();
            this.butBrowseTextFile = new System.Windows.Forms.Button();
            this.pnlPage1 = new System.Windows.Forms.Panel();
            this.chkAppend = new System.Windows.Forms.CheckBox();
            this.cboEncoding = new System.Windows.Forms.ComboBox();
            this.lblEncoding = new System.Windows.Forms.Label();
            this.pnlPage2 = new System.Windows.Forms.Panel();
            this.cboRecordSeparator = new System.Windows.Forms.ComboBox();
            this.lblRecordSeparator = new System.Windows.Forms.Label();
            this.txtDateFormat = new System.Windows.Forms.TextBox();
            this.lblDateFormat = new System.Windows.Forms.Label();
            this.txtPage2Preview = new System.Windows.Forms.TextBox();
            this.cboTextQualifier = new System.Windows.Forms.ComboBox();
            this.lblTextQualifier = new System.Windows.Forms.Label();
            this.cboFieldDelimiter = new System.Windows.Forms.ComboBox();
            this.lblFieldDelimiter = new System.Windows.Forms.Label();
            this.chkFieldNames = new System.Windows.Forms.CheckBox();
            this.optFixed = new System.Windows.Forms.RadioButton();
            this.optDelimited = new System.Windows.Forms.RadioButton();
            this.pnlPage3 = new System.Windows.Forms.Panel();
            this.sedSchema = new Vallerio.DataSlave.UI.Controls.SchemaEditor2();
            this.txtPage3Preview = new System.Windows.Forms.TextBox();
            this.sfdBrowse = new System.Windows.Forms.SaveFileDialog();
            this.pnlPage1.SuspendLayout();
            this.pnlPage2.SuspendLayout();
            this.pnlPage3.SuspendLayout();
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
            // lblFilename
            // 
            this.lblFilename.Location = new System.Drawing.Point(8, 9);
            this.lblFilename.Name = "lblFilename";
            this.lblFilename.Size = new System.Drawing.Size(422, 17);
            this.lblFilename.TabIndex = 0;
            this.lblFilename.Text = "Text File to write records to";
            // 
            // txtFilename
            // 
            this.txtFilename.Location = new System.Drawing.Point(8, 26);
            this.txtFilename.Name = "txtFilename";
            this.txtFilename.Size = new System.Drawing.Size(472, 21);
            this.txtFilename.TabIndex = 0;
            this.txtFilename.TextChanged += new System.EventHandler(this.txtFilename_TextChanged);
            this.txtFilename.Enter += new System.EventHandler(this.txtFilename_Enter);
            // 
            // butBrowseTextFile
            // 
            this.butBrowseTextFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.butBrowseTextFile.Location = new System.Drawing.Point(480, 26);
            this.butBrowseTextFile.Name = "butBrowseTextFile";
            this.butBrowseTextFile.Size = new System.Drawing.Size(28, 21);
            this.butBrowseTextFile.TabIndex = 0;
            this.butBrowseTextFile.Text = "...";
            this.butBrowseTextFile.Click += new System.EventHandler(this.butBrowseTextFile_Click);
            // 
            // pnlPage1
            // 
            this.pnlPage1.Controls.Add(this.chkAppend);
            this.pnlPage1.Controls.Add(this.butBrowseTextFile);
            this.pnlPage1.Controls.Add(this.lblFilename);
            this.pnlPage1.Controls.Add(this.txtFilename);
            this.pnlPage1.Controls.Add(this.cboEncoding);
            this.pnlPage1.Controls.Add(this.lblEncoding);
            this.pnlPage1.Location = new System.Drawing.Point(0, 72);
            this.pnlPage1.Name = "pnlPage1";
            this.pnlPage1.Size = new System.Drawing.Size(552, 264);
            this.pnlPage1.TabIndex = 16;
            // 
            // chkAppend
            // 
            this.chkAppend.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkAppend.Location = new System.Drawing.Point(8, 56);
            this.chkAppend.Name = "chkAppend";
            this.chkAppend.Size = new System.Drawing.Size(424, 24);
            this.chkAppend.TabIndex = 2;
            this.chkAppend.Text = "Append new records to end of file (if already exists)";
            this.chkAppend.CheckedChanged += new System.EventHandler(this.chkAppend_CheckedChanged);
            // 
            // cboEncoding
            // 
            this.cboEncoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboEncoding.Location = new System.Drawing.Point(8, 104);
            this.cboEncoding.Name = "cboEncoding";
            this.cboEncoding.Size = new System.Drawing.Size(472, 23);
            this.cboEncoding.TabIndex = 20;
            this.cboEncoding.SelectedIndexChanged += new System.EventHandler(this.cboEncoding_SelectedIndexChanged);
            // 
            // lblEncoding
            // 
            this.lblEncoding.Location = new System.Drawing.Point(8, 88);
            this.lblEncoding.Name = "lblEncoding";
            this.lblEncoding.Size = new System.Drawing.Size(100, 16);
            this.lblEncoding.TabIndex = 19;
            this.lblEncoding.Text = "Encoding";
            // 
            // pnlPage2
            // 
            this.pnlPage2.Controls.Add(this.cboRecordSeparator);
            this.pnlPage2.Controls.Add(this.lblRecordSeparator);
            this.pnlPage2.Controls.Add(this.txtDateFormat);
            this.pnlPage2.Controls.Add(this.lblDateFormat);
            this.pnlPage2.Controls.Add(this.txtPage2Preview);
            this.pnlPage2.Controls.Add(this.cboTextQualifier);
            this.pnlPage2.Controls.Add(this.lblTextQualifier);
            this.pnlPage2.Controls.Add(this.cboFieldDelimiter);
            this.pnlPage2.Controls.Add(this.lblFieldDelimiter);
            this.pnlPage2.Controls.Add(this.chkFieldNames);
            this.pnlPage2.Controls.Add(this.optFixed);
            this.pnlPage2.Controls.Add(this.optDelimited);
            this.pnlPage2.Location = new System.Drawing.Point(0, 72);
            this.pnlPage2.Name = "pnlPage2";
            this.pnlPage2.Size = new System.Drawing.Size(518, 264);
            this.pnlPage2.TabIndex = 17;
            // 
            // cboRecordSeparator
            // 
            this.cboRecordSeparator.Items.AddRange(new object[] {
            "Windows (CR+LF)",
            "Unix (LF)",
            "Mac (CR)"});
            this.cboRecordSeparator.Location = new System.Drawing.Point(136, 123);
            this.cboRecordSeparator.Name = "cboRecordSeparator";
            this.cboRecordSeparator.Size = new System.Drawing.Size(136, 23);
            this.cboRecordSeparator.TabIndex = 8;
            this.cboRecordSeparator.SelectedIndexChanged += new System.EventHandler(this.cboRecordSeparator_SelectedIndexChanged);
            // 
            // lblRecordSeparator
            // 
            this.lblRecordSeparator.Location = new System.Drawing.Point(9, 127);
            this.lblRecordSeparator.Name = "lblRecordSeparator";
            this.lblRecordSeparator.Size = new System.Drawing.Size(106, 18);
            this.lblRecordSeparator.TabIndex = 7;
            this.lblRecordSeparator.Text = "Record Separator";
            // 
            // txtDateFormat
            // 
            this.txtDateFormat.Location = new System.Drawing.Point(359, 124);
            this.txtDateFormat.Name = "txtDateFormat";
            this.txtDateFormat.Size = new System.Drawing.Size(144, 21);
            this.txtDateFormat.TabIndex = 10;
            this.txtDateFormat.TextChanged += new System.EventHandler(this.txtDateFormat_TextChanged);
            this.txtDateFormat.Leave += new System.EventHandler(this.txtDateFormat_Leave);
            this.txtDateFormat.Enter += new System.EventHandler(this.txtDateFormat_Enter);
            // 
            // lblDateFormat
            // 
            this.lblDateFormat.Location = new System.Drawing.Point(278, 126);
            this.lblDateFormat.Name = "lblDateFormat";
            this.lblDateFormat.Size = new System.Drawing.Size(96, 24);
            this.lblDateFormat.TabIndex = 9;
            this.lblDateFormat.Text = "Date Format";
            // 
            // txtPage2Preview
            // 
            this.txtPage2Preview.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPage2Preview.Location = new System.Drawing.Point(8, 160);
            this.txtPage2Preview.Multiline = true;
            this.txtPage2Preview.Name = "txtPage2Preview";
            this.txtPage2Preview.ReadOnly = true;
            this.txtPage2Preview.Size = new System.Drawing.Size(504, 96);
            this.txtPage2Preview.TabIndex = 11;
            this.txtPage2Preview.WordWrap = false;
            // 
            // cboTextQualifier
            // 
            this.cboTextQualifier.Items.AddRange(new object[] {
            "\"",
            "\'",
            "{none}"});
            this.cboTextQualifier.Location = new System.Drawing.Point(136, 64);
            this.cboTextQualifier.Name = "cboTextQualifier";
            this.cboTextQualifier.Size = new System.Drawing.Size(136, 23);
            this.cboTextQualifier.TabIndex = 5;
            this.cboTextQualifier.TextChanged += new System.EventHandler(this.cboTextQualifier_TextChanged);
            // 
            // lblTextQualifier
            // 
            this.lblTextQualifier.Location = new System.Drawing.Point(31, 67);
            this.lblTextQualifier.Name = "lblTextQualifier";
            this.lblTextQualifier.Size = new System.Drawing.Size(106, 18);
            this.lblTextQualifier.TabIndex = 4;
            this.lblTextQualifier.Text = "Text Qualifier";
            // 
            // cboFieldDelimiter
            // 
            this.cboFieldDelimiter.Items.AddRange(new object[] {
            ",",
            ";",
            "{tab}",
            "{space}"});
            this.cboFieldDelimiter.Location = new System.Drawing.Point(136, 34);
            this.cboFieldDelimiter.Name = "cboFieldDelimiter";
            this.cboFieldDelimiter.Size = new System.Drawing.Size(136, 23);
            this.cboFieldDelimiter.TabIndex = 2;
            this.cboFieldDelimiter.TextChanged += new System.EventHandler(this.cboFieldDelimiter_TextChanged);
            // 
            // lblFieldDelimiter
            // 
            this.lblFieldDelimiter.Location = new System.Drawing.Point(31, 39);
            this.lblFieldDelimiter.Name = "lblFieldDelimiter";
            this.lblFieldDelimiter.Size = new System.Drawing.Size(105, 18);
            this.lblFieldDelimiter.TabIndex = 1;
            this.lblFieldDelimiter.Text = "Field Delimiter";
            // 
            // chkFieldNames
            // 
            this.chkFieldNames.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkFieldNames.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkFieldNames.Location = new System.Drawing.Point(283, 35);
            this.chkFieldNames.Name = "chkFieldNames";
            this.chkFieldNames.Size = new System.Drawing.Size(220, 24);
            this.chkFieldNames.TabIndex = 3;
            this.chkFieldNames.Text = "First row contains field names";
            this.chkFieldNames.CheckedChanged += new System.EventHandler(this.chkFieldNames_CheckedChanged);
            // 
            // optFixed
            // 
            this.optFixed.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.optFixed.Location = new System.Drawing.Point(8, 96);
            this.optFixed.Name = "optFixed";
            this.optFixed.Size = new System.Drawing.Size(478, 17);
            this.optFixed.TabIndex = 6;
            this.optFixed.Text = "Fixed Width - Fields are aligned in columns with spaces between each field";
            this.optFixed.CheckedChanged += new System.EventHandler(this.optFixed_CheckedChanged);
            // 
            // optDelimited
            // 
            this.optDelimited.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.optDelimited.Location = new System.Drawing.Point(10, 9);
            this.optDelimited.Name = "optDelimited";
            this.optDelimited.Size = new System.Drawing.Size(470, 17);
            this.optDelimited.TabIndex = 0;
            this.optDelimited.Text = "Delimited - Characters such as comma or tab separate each field";
            this.optDelimited.CheckedChanged += new System.EventHandler(this.optDelimited_CheckedChanged);
            // 
            // pnlPage3
            // 
            this.pnlPage3.Controls.Add(this.sedSchema);
            this.pnlPage3.Controls.Add(this.txtPage3Preview);
            this.pnlPage3.Location = new System.Drawing.Point(0, 72);
            this.pnlPage3.Name = "pnlPage3";
            this.pnlPage3.Size = new System.Drawing.Size(552, 264);
            this.pnlPage3.TabIndex = 18;
            // 
            // sedSchema
            // 
            this.sedSchema.AllowAdd = false;
            this.sedSchema.AllowKeyEdit = false;
            this.sedSchema.AllowMove = false;
            this.sedSchema.AllowNameEdit = false;
            this.sedSchema.AllowRemove = false;
            this.sedSchema.AllowSizeEdit = true;
            this.sedSchema.AllowTypeEdit = false;
            this.sedSchema.Location = new System.Drawing.Point(8, 8);
            this.sedSchema.Name = "sedSchema";
            schemaTable2.TableName = "";
            this.sedSchema.Schema = schemaTable2;
            this.sedSchema.Size = new System.Drawing.Size(504, 120);
            this.sedSchema.TabIndex = 15;
            this.sedSchema.SchemaChanged += new System.EventHandler(this.sedSchema_SchemaChanged);
            // 
            // txtPage3Preview
            // 
            this.txtPage3Preview.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPage3Preview.Location = new System.Drawing.Point(8, 136);
            this.txtPage3Preview.Multiline = true;
            this.txtPage3Preview.Name = "txtPage3Preview";
            this.txtPage3Preview.ReadOnly = true;
            this.txtPage3Preview.Size = new System.Drawing.Size(504, 120);
            this.txtPage3Preview.TabIndex = 14;
            this.txtPage3Preview.WordWrap = false;
            // 
            // TextWritePropertiesWizard
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(518, 386);
            this.Controls.Add(this.pnlPage1);
            this.Controls.Add(this.pnlPage2);
            this.Controls.Add(this.pnlPage3);
            this.Name = "TextWritePropertiesWizard";
            this.Controls.SetChildIndex(this.pnlHeader, 0);
            this.Controls.SetChildIndex(this.pnlFooter, 0);
            this.Controls.SetChildIndex(this.pnlPage3, 0);
            this.Controls.SetChildIndex(this.pnlPage2, 0);
            this.Controls.SetChildIndex(this.pnlPage1, 0);
            this.pnlPage1.ResumeLayout(false);
            this.pnlPage1.PerformLayout();
            this.pnlPage2.ResumeLayout(false);
            this.pnlPage2.PerformLayout();
            this.pnlPage3.ResumeLayout(false);
            this.pnlPage3.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion
		
		#region Generic Properties

		public object Source
		{
			get { return _source; }
			set { _source = value; }
		}

		#endregion

		#region WizardDialog Implementation

		/// <summary>
		/// Shows the panel for the current page and loads its controls from the properties; setting
		/// a control can raise its change handler, which writes the same value back unless
		/// HoldUpdates is set.
		/// </summary>
		protected override void DisplayPage()
		{
			TextWriteProperties props = base.Properties as TextWriteProperties;
	
			switch(base.PageNumber)
			{
				case 1:
				{
					pnlPage1.Visible = true;
					pnlPage2.Visible = false;
					pnlPage3.Visible = false;

					base.PageTitle = "File Location";
					base.PageDescription = "Specify or browse to the location of the Text File.";

					txtFilename.Text = props.Filename;
					chkAppend.Checked = props.Append;

					// A stored encoding that matches no listed name falls back to the first entry
					// in the list.
					if(cboEncoding.Items.IndexOf(Helper.GetEncodingName(props.Encoding)) > -1)
						cboEncoding.SelectedIndex = cboEncoding.Items.IndexOf(Helper.GetEncodingName(props.Encoding));
					else
						cboEncoding.SelectedIndex = 0;
					
					this.helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Write_File_Loc.htm");

					break;
				}
				case 2:
				{
					pnlPage1.Visible = false;
					pnlPage2.Visible = true;
					pnlPage3.Visible = false;

					base.PageTitle = "File Format";
					base.PageDescription = "Specify the format of records contained within the Text File.";

					this.Refresh();
					RefreshPreview();

					// Checking a radio button raises its CheckedChanged handler, which calls
					// RefreshState, so the enabled controls and page count follow the stored file
					// type.
					if(props.FileType == FileTypes.Delimited)
						optDelimited.Checked = true;
					else
						optFixed.Checked = true;

					// Tab and space are stored as the real characters but shown as the {tab} and
					// {space} tokens; any other delimiter is shown as typed text.
					switch(props.FieldDelimiter)
					{
						case "\t":
							cboFieldDelimiter.SelectedIndex = cboFieldDelimiter.Items.IndexOf("{tab}");
							break;
						case " " :
							cboFieldDelimiter.SelectedIndex = cboFieldDelimiter.Items.IndexOf("{space}");
							break;
						default :
							cboFieldDelimiter.Text = props.FieldDelimiter;
							break;
					}
					
					// An empty qualifier is shown as {none}, the same token that
					// cboTextQualifier_TextChanged turns back into an empty string.
					switch(props.TextQualifier)
					{
						case "" :
							cboTextQualifier.SelectedIndex = cboTextQualifier.Items.IndexOf("{none}");
							break;
						default :
							cboTextQualifier.Text = props.TextQualifier;
							break;
					}

					switch(props.RecordSeparator)
					{
						case RecordSeparators.Unix :
							cboRecordSeparator.SelectedIndex = cboRecordSeparator.Items.IndexOf("Unix (LF)");
							break;
						case RecordSeparators.Mac :
							cboRecordSeparator.SelectedIndex = cboRecordSeparator.Items.IndexOf("Mac (CR)");
							break;
						// Windows and any unknown value both select the CR+LF entry.
						default :
							cboRecordSeparator.SelectedIndex = cboRecordSeparator.Items.IndexOf("Windows (CR+LF)");
							break;
					}

					chkFieldNames.Checked = props.FirstRowHeaders;
					txtDateFormat.Text = props.DateFormat;

					this.helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Write_File_Format.htm");

					break;
				}

				case 3:
				{
					pnlPage1.Visible = false;
					pnlPage2.Visible = false;
					pnlPage3.Visible = true;

					base.PageTitle = "File Schema";
					base.PageDescription = "Specify names, data type and length of each field within a record.";

					RefreshPreview();
					// The editor is loaded with the current props.Schema each time page 3 is
					// shown.
					sedSchema.Schema = props.Schema;

					this.helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Write_File_Schema.htm");

					break;
				}
			}
		}

		/// <summary>
		/// Only page 1 is checked: an empty filename keeps the wizard on that page and focuses the
		/// text box, while pages 2 and 3 always pass.
		/// </summary>
		protected override bool ValidatePage()
		{
			switch(base.PageNumber)
			{
				case 1 :
				{
					if(txtFilename.Text == "")
					{
						MessageBox.Show(this, "Invalid Filename. You must select a valid Text File.",
							this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						txtFilename.Focus();
						return false;
					}
					break;
				}
			}
			
			return true;
		}

		/// <summary>
		/// Opens the help topic for the current page, or the reference topic for any other page
		/// number.
		/// </summary>
		protected override void ShowHelp()
		{
			switch(base.PageNumber)
			{
				case 1 :
					System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", System.Windows.Forms.HelpNavigator.Topic, @"Using_DB\UD_Write_File_Loc.htm");
					break;
				case 2 :
					System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", System.Windows.Forms.HelpNavigator.Topic, @"Using_DB\UD_Write_File_Format.htm");
					break;
				case 3 :
					System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", System.Windows.Forms.HelpNavigator.Topic, @"Using_DB\UD_Write_File_Schema.htm");
					break;
				default :
					System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", System.Windows.Forms.HelpNavigator.Topic, @"Reference.htm");
					break;
			}
		}

		/// <summary>
		/// Runs after each property change; the preview is rebuilt only on pages 2 and 3, because
		/// page 1 has no preview box.
		/// </summary>
		protected override void PageChanged()
		{
			base.PageChanged();

			TextWriteProperties props = base.Properties as TextWriteProperties;

			if(base.PageNumber == 2)
				RefreshPreview();
			else if(base.PageNumber == 3)
				RefreshPreview();
		}

		/// <summary>
		/// In Fixed mode the delimiter, qualifier and header-row controls are disabled, since they
		/// only affect delimited output.
		/// </summary>
		private void RefreshState()
		{
			lblFieldDelimiter.Enabled = optDelimited.Checked;
			cboFieldDelimiter.Enabled = optDelimited.Checked;
			lblTextQualifier.Enabled = optDelimited.Checked;
			cboTextQualifier.Enabled = optDelimited.Checked;
			chkFieldNames.Enabled = optDelimited.Checked;

			// Two pages for Delimited means the schema page can't be reached; Fixed keeps page 3
			// for field sizes.
			if (optDelimited.Checked)
				base.TotalPages = 2;
			else
				base.TotalPages = 3;
		}

		#endregion

		#region Event Handlers

		private void txtFilename_TextChanged(object sender, System.EventArgs e)
		{
			if(!base.HoldUpdates)
			{
				(base.Properties as TextWriteProperties).Filename = txtFilename.Text;
				PageChanged();
			}
		}

		private void txtFilename_Enter(object sender, System.EventArgs e)
		{
			txtFilename.SelectAll();
		}

		/// <summary>
		/// Starts in the folder of the last save and remembers the folder of the chosen file, then
		/// puts the path into txtFilename, whose TextChanged handler stores it.
		/// </summary>
		private void butBrowseTextFile_Click(object sender, System.EventArgs e)
		{
			sfdBrowse.Filter = "Text Files (*.txt;*.csv;*.tab;*.log)|*.txt;*.csv;*.tab;*.log|All Files (*.*)|*.*";
			sfdBrowse.FilterIndex = 1;

			if(Helper.LastSaveFolder != string.Empty)
				sfdBrowse.InitialDirectory = Helper.LastSaveFolder;

			if(sfdBrowse.ShowDialog(this) == DialogResult.OK)
			{
				txtFilename.Text = sfdBrowse.FileName;
				Helper.LastSaveFolder = System.IO.Path.GetDirectoryName(sfdBrowse.FileName);
			}

			txtFilename.Focus();
		}

		private void optDelimited_CheckedChanged(object sender, System.EventArgs e)
		{
			if(!base.HoldUpdates)
			{
				if(optDelimited.Checked)
				{
					(base.Properties as TextWriteProperties).FileType = FileTypes.Delimited;
					PageChanged();
				}
			}

			RefreshState();
		}

		private void optFixed_CheckedChanged(object sender, System.EventArgs e)
		{
			if(!base.HoldUpdates)
			{
				if(optFixed.Checked)
				{
					(base.Properties as TextWriteProperties).FileType = FileTypes.Fixed;
					PageChanged();
				}
			}

			RefreshState();
		}

		private void chkFieldNames_CheckedChanged(object sender, System.EventArgs e)
		{
			if(!base.HoldUpdates)
			{
				(base.Properties as TextWriteProperties).FirstRowHeaders = chkFieldNames.Checked;
				PageChanged();
			}
		}

		/// <summary>
		/// The {tab} and {space} tokens become the real characters; any other text, including a
		/// typed custom delimiter, is stored as it is.
		/// </summary>
		private void cboFieldDelimiter_TextChanged(object sender, System.EventArgs e)
		{
			if(!base.HoldUpdates)
			{
				switch(cboFieldDelimiter.Text)
				{
					case "{tab}" :
						(base.Properties as TextWriteProperties).FieldDelimiter = "\t";
						break;
					case "{space}" :
						(base.Properties as TextWriteProperties).FieldDelimiter = " ";
						break;
					default :
						(base.Properties as TextWriteProperties).FieldDelimiter = cboFieldDelimiter.Text;
						break;
				}
			
				PageChanged();
			}
		}

		private void cboTextQualifier_TextChanged(object sender, System.EventArgs e)
		{
			if(!base.HoldUpdates)
			{
				switch(cboTextQualifier.Text)
				{
					case "{none}" :
						(base.Properties as TextWriteProperties).TextQualifier = "";
						break;
					default :
						(base.Properties as TextWriteProperties).TextQualifier = cboTextQualifier.Text;
						break;
				}

				PageChanged();
			}
		}

		/// <summary>
		/// Stores the display name, not an Encoding object.
		/// </summary>
		private void cboEncoding_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!base.HoldUpdates)
			{
				(base.Properties as TextWriteProperties).Encoding = cboEncoding.Text;
				PageChanged();
			}
		}

		#endregion

		#region Preview Methods

		/// <summary>
		/// Clears the preview box of the current page first, so a null Source leaves it empty
		/// instead of showing stale text.
		/// </summary>
		private void RefreshPreview()
		{
			this.Cursor = Cursors.WaitCursor;

			if(base.PageNumber == 2)
				txtPage2Preview.Text = "";
			else if(base.PageNumber == 3)
				txtPage3Preview.Text = "";

			if(_source != null)
			{
				TextWriteProperties props = base.Properties as TextWriteProperties;
				System.Text.StringBuilder content = new System.Text.StringBuilder();
				System.Data.DataTable tbl = _source as System.Data.DataTable;

				// The header row is written only for delimited files that have headers switched
				// on.
				if(props.FileType == FileTypes.Delimited && props.FirstRowHeaders)
					content.Append(Helper.CSVCreateHeader(tbl, props));

				int n = 0;

				foreach(System.Data.DataRow row in tbl.Rows)
				{
					// A separator goes before each row only once something has been written: with
					// a header and three rows the text is H, R1, R2, R3 joined by CR+LF, and
					// without a header it starts straight with R1; the preview always uses CR+LF,
					// whatever RecordSeparator is chosen.
					if(content.Length > 0)
						content.Append("\r\n");

					content.Append(Helper.FormatRow(row, props));

					// Stops after the 100th row has been appended, so a large table still previews
					// quickly.
					if(++n == 100)
						break;
				}
				
				if(base.PageNumber == 2)
					txtPage2Preview.Text = content.ToString();
				else if(base.PageNumber == 3)
					txtPage3Preview.Text = content.ToString();
			}

			this.Cursor = Cursors.Default;
		}

		#endregion

		private void chkAppend_CheckedChanged(object sender, System.EventArgs e)
		{
			if(!base.HoldUpdates)
			{
				(base.Properties as TextWriteProperties).Append = chkAppend.Checked;
				PageChanged();
			}
		}

		private void txtDateFormat_TextChanged(object sender, System.EventArgs e)
		{
            if (!base.HoldUpdates)
            {
                (base.Properties as TextWriteProperties).DateFormat = txtDateFormat.Text;
				PageChanged();
			}
		}

		private void txtDateFormat_Enter(object sender, System.EventArgs e)
		{
			txtDateFormat.SelectAll();
		}

		/// <summary>
		/// An empty date format is replaced with the default pattern, which raises TextChanged and
		/// stores that pattern in the properties unless HoldUpdates is set.
		/// </summary>
		private void txtDateFormat_Leave(object sender, System.EventArgs e)
		{
			if(txtDateFormat.Text == "")
				txtDateFormat.Text = "dd/MM/yy HH:mm:ss";
		}

		/// <summary>
		/// Changing a field size only rebuilds the preview; nothing here copies the schema into the
		/// properties.
		/// </summary>
		private void sedSchema_SchemaChanged(object sender, System.EventArgs e)
		{
			if(!base.HoldUpdates)
				PageChanged();
		}

		private void cboRecordSeparator_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!base.HoldUpdates)
			{
				// Matches the display text, so any text that is not the Unix or Mac entry is
				// stored as Windows.
				switch(cboRecordSeparator.Text)
				{
					case "Unix (LF)" :
						(base.Properties as TextWriteProperties).RecordSeparator = RecordSeparators.Unix;
						break;
					case "Mac (CR)" :
						(base.Properties as TextWriteProperties).RecordSeparator = RecordSeparators.Mac;
						break;
					default :
						(base.Properties as TextWriteProperties).RecordSeparator = RecordSeparators.Windows;
						break;
				}
			
				PageChanged();
			}
		}
	}
}
