/*
 * Edits a TextReadProperties object held in the wizard's Properties across three panels that share
 * one screen area, with DisplayPage choosing the visible panel from PageNumber. Each control's
 * change handler writes its value into the properties only when HoldUpdates is false, then calls
 * PageChanged. On page 2 PageChanged rebuilds the schema from the file before previewing, and on
 * page 3 it only refreshes the preview. The preview runs a TextRead batch of 50 records. On page 3
 * a fixed-width file is shown as a ruler of raw lines, and clicking the ruler rebuilds the schema.
 * The _newFilename and _lastFilename fields carry a filename change from page 1 to page 2, where
 * they decide whether format auto-detection is offered.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Xml.Serialization;

using Vallerio.DataSlave;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Wizard;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.MapBuilder;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.TextFile
{
	/// <summary>
	/// This is a three-page wizard for text-file reading. It covers file location, then format,
	/// then schema. Every control writes straight into a TextReadProperties object, and the
	/// previews are rebuilt from that object.
	/// </summary>
	public class TextReadPropertiesWizard : Vallerio.DataSlave.UI.Wizard.WizardDialog
	{
		/// <summary>
		/// Set by txtFilename_TextChanged and cleared when page 1 is displayed. Page 2 reads it,
		/// together with LastPageNumber being 1, to decide whether to offer auto-detection.
		/// </summary>
		bool _newFilename;
		/// <summary>
		/// Empty until page 1 has been shown. An empty value makes page 2 auto-detect without
		/// asking.
		/// </summary>
		string _lastFilename;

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
		private System.Windows.Forms.OpenFileDialog ofdBrowse;
		private System.Windows.Forms.DataGrid grdPage2Preview;
		private System.Windows.Forms.Panel pnlPage3;
		private System.Windows.Forms.DataGrid grdPage3Preview;
		private SchemaEditor2 sedSchema;
		private System.Windows.Forms.Label lblEncoding;
		private System.Windows.Forms.ComboBox cboEncoding;
		private System.Windows.Forms.CheckBox chkMultipleFiles;
		private CheckBox chkVerticalRecords;
		private CheckBox chkIncludeFilename;
		private CheckBox chkArchiveAfterRead;
		private Label lblArchiveFolder;
		private TextBox txtArchiveFolder;
		private Button butBrowseArchiveFolder;
		private FolderBrowserDialog fbdBrowse;
		private ComboBox cboRecordSeparator;
		private Label lblRecordSeparator;
		private ColumnBox cbColumns;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Builds the controls, starts with a fresh TextReadProperties, and fills the encoding list
		/// with every encoding the runtime reports.
		/// </summary>
		public TextReadPropertiesWizard()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.Properties = new TextReadProperties();
			_newFilename = false;
			_lastFilename = string.Empty;

			// This can drop to 2 in ValidatePage when the schema page is skipped.
			this.TotalPages = 3;
			
			// The help file and default topic are set only when help is enabled. DisplayPage still
			// sets a per-page keyword on every page change.
			if (Preferences.HelpEnabled)
			{
				helpWizard.HelpNamespace	= Runtime.ApplicationFolder + "\\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this,						"Reference.htm");
				helpWizard.SetHelpNavigator(this,					HelpNavigator.Topic);
			}

			//Get all available encodings
			foreach (System.Text.EncodingInfo encoding in System.Text.Encoding.GetEncodings())
			{
				// The combo holds display names, and cboEncoding_SelectedIndexChanged stores the
				// selected display name as the Encoding property.
				this.cboEncoding.Items.Add(encoding.DisplayName);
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
			Vallerio.DataSlave.Schema.SchemaTable schemaTable1 = new Vallerio.DataSlave.Schema.SchemaTable();
			this.lblFilename = new System.Windows.Forms.Label();
			this.txtFilename = new System.Windows.Forms.TextBox();
			this.butBrowseTextFile = new System.Windows.Forms.Button();
			this.pnlPage1 = new System.Windows.Forms.Panel();
			this.butBrowseArchiveFolder = new System.Windows.Forms.Button();
			this.txtArchiveFolder = new System.Windows.Forms.TextBox();
			this.lblArchiveFolder = new System.Windows.Forms.Label();
			this.chkArchiveAfterRead = new System.Windows.Forms.CheckBox();
			this.chkIncludeFilename = new System.Windows.Forms.CheckBox();
			this.chkVerticalRecords = new System.Windows.Forms.CheckBox();
			this.chkMultipleFiles = new System.Windows.Forms.CheckBox();
			this.cboEncoding = new System.Windows.Forms.ComboBox();
			this.lblEncoding = new System.Windows.Forms.Label();
			this.pnlPage2 = new System.Windows.Forms.Panel();
			this.cboRecordSeparator = new System.Windows.Forms.ComboBox();
			this.lblRecordSeparator = new System.Windows.Forms.Label();
			this.cboTextQualifier = new System.Windows.Forms.ComboBox();
			this.lblTextQualifier = new System.Windows.Forms.Label();
			this.cboFieldDelimiter = new System.Windows.Forms.ComboBox();
			this.lblFieldDelimiter = new System.Windows.Forms.Label();
			this.chkFieldNames = new System.Windows.Forms.CheckBox();
			this.optFixed = new System.Windows.Forms.RadioButton();
			this.optDelimited = new System.Windows.Forms.RadioButton();
			this.grdPage2Preview = new System.Windows.Forms.DataGrid();
			this.ofdBrowse = new System.Windows.Forms.OpenFileDialog();
			this.pnlPage3 = new System.Windows.Forms.Panel();
			this.sedSchema = new Vallerio.DataSlave.UI.Controls.SchemaEditor2();
			this.grdPage3Preview = new System.Windows.Forms.DataGrid();
			this.fbdBrowse = new System.Windows.Forms.FolderBrowserDialog();
			this.cbColumns = new Vallerio.DataSlave.MapBuilder.ColumnBox();
			this.pnlPage1.SuspendLayout();
			this.pnlPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grdPage2Preview)).BeginInit();
			this.pnlPage3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grdPage3Preview)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlHeader
			// 
			this.pnlHeader.Size = new System.Drawing.Size(532, 68);
			// 
			// pnlFooter
			// 
			this.pnlFooter.BackColor = System.Drawing.Color.Transparent;
			this.pnlFooter.Location = new System.Drawing.Point(0, 336);
			this.pnlFooter.Size = new System.Drawing.Size(516, 48);
			// 
			// lblFilename
			// 
			this.lblFilename.Location = new System.Drawing.Point(8, 8);
			this.lblFilename.Name = "lblFilename";
			this.lblFilename.Size = new System.Drawing.Size(422, 17);
			this.lblFilename.TabIndex = 0;
			this.lblFilename.Text = "Text File to read records from";
			// 
			// txtFilename
			// 
			this.txtFilename.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.txtFilename.Location = new System.Drawing.Point(8, 24);
			this.txtFilename.Name = "txtFilename";
			this.txtFilename.Size = new System.Drawing.Size(473, 21);
			this.txtFilename.TabIndex = 1;
			this.txtFilename.Text = "";
			this.txtFilename.TextChanged += new System.EventHandler(this.txtFilename_TextChanged);
			this.txtFilename.Enter += new System.EventHandler(this.txtFilename_Enter);
			// 
			// butBrowseTextFile
			// 
			this.butBrowseTextFile.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.butBrowseTextFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butBrowseTextFile.Location = new System.Drawing.Point(481, 24);
			this.butBrowseTextFile.Name = "butBrowseTextFile";
			this.butBrowseTextFile.Size = new System.Drawing.Size(28, 21);
			this.butBrowseTextFile.TabIndex = 2;
			this.butBrowseTextFile.Text = "...";
			this.butBrowseTextFile.Click += new System.EventHandler(this.butBrowseTextFile_Click);
			// 
			// pnlPage1
			// 
			this.pnlPage1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.pnlPage1.Controls.AddRange(new System.Windows.Forms.Control[] {
																																						 this.butBrowseArchiveFolder,
																																						 this.txtArchiveFolder,
																																						 this.lblArchiveFolder,
																																						 this.chkArchiveAfterRead,
																																						 this.chkIncludeFilename,
																																						 this.chkVerticalRecords,
																																						 this.chkMultipleFiles,
																																						 this.txtFilename,
																																						 this.cboEncoding,
																																						 this.lblEncoding,
																																						 this.butBrowseTextFile,
																																						 this.lblFilename});
			this.pnlPage1.Location = new System.Drawing.Point(0, 71);
			this.pnlPage1.Name = "pnlPage1";
			this.pnlPage1.Size = new System.Drawing.Size(517, 263);
			this.pnlPage1.TabIndex = 16;
			// 
			// butBrowseArchiveFolder
			// 
			this.butBrowseArchiveFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.butBrowseArchiveFolder.Enabled = false;
			this.butBrowseArchiveFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butBrowseArchiveFolder.Location = new System.Drawing.Point(481, 216);
			this.butBrowseArchiveFolder.Name = "butBrowseArchiveFolder";
			this.butBrowseArchiveFolder.Size = new System.Drawing.Size(28, 21);
			this.butBrowseArchiveFolder.TabIndex = 10;
			this.butBrowseArchiveFolder.Text = "...";
			this.butBrowseArchiveFolder.Click += new System.EventHandler(this.butBrowseArchiveFolder_Click);
			// 
			// txtArchiveFolder
			// 
			this.txtArchiveFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtArchiveFolder.Enabled = false;
			this.txtArchiveFolder.Location = new System.Drawing.Point(120, 216);
			this.txtArchiveFolder.Name = "txtArchiveFolder";
			this.txtArchiveFolder.Size = new System.Drawing.Size(361, 21);
			this.txtArchiveFolder.TabIndex = 9;
			this.txtArchiveFolder.Text = "";
			this.txtArchiveFolder.TextChanged += new System.EventHandler(this.txtArchiveFolder_TextChanged);
			// 
			// lblArchiveFolder
			// 
			this.lblArchiveFolder.Enabled = false;
			this.lblArchiveFolder.Location = new System.Drawing.Point(24, 216);
			this.lblArchiveFolder.Name = "lblArchiveFolder";
			this.lblArchiveFolder.Size = new System.Drawing.Size(96, 16);
			this.lblArchiveFolder.TabIndex = 8;
			this.lblArchiveFolder.Text = "Archive Folder";
			// 
			// chkArchiveAfterRead
			// 
			this.chkArchiveAfterRead.Location = new System.Drawing.Point(8, 192);
			this.chkArchiveAfterRead.Name = "chkArchiveAfterRead";
			this.chkArchiveAfterRead.Size = new System.Drawing.Size(488, 24);
			this.chkArchiveAfterRead.TabIndex = 7;
			this.chkArchiveAfterRead.Text = "Archive files after they have been read? (skipped when in Trial Mode)";
			this.chkArchiveAfterRead.CheckedChanged += new System.EventHandler(this.chkArchiveAfterRead_CheckedChanged);
			// 
			// chkIncludeFilename
			// 
			this.chkIncludeFilename.Location = new System.Drawing.Point(8, 160);
			this.chkIncludeFilename.Name = "chkIncludeFilename";
			this.chkIncludeFilename.Size = new System.Drawing.Size(488, 24);
			this.chkIncludeFilename.TabIndex = 6;
			this.chkIncludeFilename.Text = "Include filename in the output as a new column?";
			this.chkIncludeFilename.CheckedChanged += new System.EventHandler(this.chkIncludeFilename_CheckedChanged);
			// 
			// chkVerticalRecords
			// 
			this.chkVerticalRecords.Enabled = false;
			this.chkVerticalRecords.Location = new System.Drawing.Point(24, 128);
			this.chkVerticalRecords.Name = "chkVerticalRecords";
			this.chkVerticalRecords.Size = new System.Drawing.Size(472, 24);
			this.chkVerticalRecords.TabIndex = 0;
			this.chkVerticalRecords.Text = "Each file contains a single record, where each row represents a column";
			this.chkVerticalRecords.CheckedChanged += new System.EventHandler(this.chkVerticalRecords_CheckedChanged);
			// 
			// chkMultipleFiles
			// 
			this.chkMultipleFiles.Location = new System.Drawing.Point(8, 104);
			this.chkMultipleFiles.Name = "chkMultipleFiles";
			this.chkMultipleFiles.Size = new System.Drawing.Size(488, 24);
			this.chkMultipleFiles.TabIndex = 4;
			this.chkMultipleFiles.Text = "Read all similiar files within folder and append as one operation?";
			this.chkMultipleFiles.CheckedChanged += new System.EventHandler(this.chkMultipleFiles_CheckedChanged);
			// 
			// cboEncoding
			// 
			this.cboEncoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboEncoding.Location = new System.Drawing.Point(8, 72);
			this.cboEncoding.Name = "cboEncoding";
			this.cboEncoding.Size = new System.Drawing.Size(473, 23);
			this.cboEncoding.TabIndex = 3;
			this.cboEncoding.SelectedIndexChanged += new System.EventHandler(this.cboEncoding_SelectedIndexChanged);
			// 
			// lblEncoding
			// 
			this.lblEncoding.Location = new System.Drawing.Point(8, 56);
			this.lblEncoding.Name = "lblEncoding";
			this.lblEncoding.Size = new System.Drawing.Size(100, 16);
			this.lblEncoding.TabIndex = 2;
			this.lblEncoding.Text = "Encoding";
			// 
			// pnlPage2
			// 
			this.pnlPage2.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.pnlPage2.Controls.AddRange(new System.Windows.Forms.Control[] {
																																						 this.cboRecordSeparator,
																																						 this.lblRecordSeparator,
																																						 this.cboTextQualifier,
																																						 this.lblTextQualifier,
																																						 this.cboFieldDelimiter,
																																						 this.lblFieldDelimiter,
																																						 this.chkFieldNames,
																																						 this.optFixed,
																																						 this.optDelimited,
																																						 this.grdPage2Preview});
			this.pnlPage2.Location = new System.Drawing.Point(0, 71);
			this.pnlPage2.Name = "pnlPage2";
			this.pnlPage2.Size = new System.Drawing.Size(517, 263);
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
			this.cboRecordSeparator.Size = new System.Drawing.Size(129, 23);
			this.cboRecordSeparator.TabIndex = 7;
			this.cboRecordSeparator.SelectedIndexChanged += new System.EventHandler(this.cboRecordSeparator_SelectedIndexChanged);
			// 
			// lblRecordSeparator
			// 
			this.lblRecordSeparator.Location = new System.Drawing.Point(9, 127);
			this.lblRecordSeparator.Name = "lblRecordSeparator";
			this.lblRecordSeparator.Size = new System.Drawing.Size(106, 18);
			this.lblRecordSeparator.TabIndex = 3;
			this.lblRecordSeparator.Text = "Record Separator";
			// 
			// cboTextQualifier
			// 
			this.cboTextQualifier.Items.AddRange(new object[] {
																														"\"",
																														"\'",
																														"{none}"});
			this.cboTextQualifier.Location = new System.Drawing.Point(134, 64);
			this.cboTextQualifier.Name = "cboTextQualifier";
			this.cboTextQualifier.Size = new System.Drawing.Size(131, 23);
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
			this.cboFieldDelimiter.Location = new System.Drawing.Point(134, 34);
			this.cboFieldDelimiter.Name = "cboFieldDelimiter";
			this.cboFieldDelimiter.Size = new System.Drawing.Size(131, 23);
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
			this.chkFieldNames.Location = new System.Drawing.Point(278, 35);
			this.chkFieldNames.Name = "chkFieldNames";
			this.chkFieldNames.Size = new System.Drawing.Size(218, 24);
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
			// grdPage2Preview
			// 
			this.grdPage2Preview.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.grdPage2Preview.CaptionText = "Preview";
			this.grdPage2Preview.CaptionVisible = false;
			this.grdPage2Preview.DataMember = "";
			this.grdPage2Preview.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.grdPage2Preview.Location = new System.Drawing.Point(8, 154);
			this.grdPage2Preview.Name = "grdPage2Preview";
			this.grdPage2Preview.ReadOnly = true;
			this.grdPage2Preview.Size = new System.Drawing.Size(509, 101);
			this.grdPage2Preview.TabIndex = 8;
			// 
			// pnlPage3
			// 
			this.pnlPage3.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.pnlPage3.Controls.AddRange(new System.Windows.Forms.Control[] {
																																						 this.cbColumns,
																																						 this.sedSchema,
																																						 this.grdPage3Preview});
			this.pnlPage3.Location = new System.Drawing.Point(0, 71);
			this.pnlPage3.Name = "pnlPage3";
			this.pnlPage3.Size = new System.Drawing.Size(517, 263);
			this.pnlPage3.TabIndex = 18;
			// 
			// sedSchema
			// 
			this.sedSchema.AllowAdd = true;
			this.sedSchema.AllowKeyEdit = true;
			this.sedSchema.AllowMove = true;
			this.sedSchema.AllowNameEdit = true;
			this.sedSchema.AllowRemove = true;
			this.sedSchema.AllowSizeEdit = true;
			this.sedSchema.AllowTypeEdit = true;
			this.sedSchema.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.sedSchema.Location = new System.Drawing.Point(8, 1);
			this.sedSchema.Name = "sedSchema";
			schemaTable1.TableName = "";
			this.sedSchema.Schema = schemaTable1;
			this.sedSchema.Size = new System.Drawing.Size(508, 141);
			this.sedSchema.TabIndex = 15;
			this.sedSchema.SchemaChanged += new System.EventHandler(this.sedSchema_SchemaChanged);
			// 
			// grdPage3Preview
			// 
			this.grdPage3Preview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grdPage3Preview.CaptionText = "Preview";
			this.grdPage3Preview.CaptionVisible = false;
			this.grdPage3Preview.DataMember = "";
			this.grdPage3Preview.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.grdPage3Preview.Location = new System.Drawing.Point(8, 148);
			this.grdPage3Preview.Name = "grdPage3Preview";
			this.grdPage3Preview.ReadOnly = true;
			this.grdPage3Preview.Size = new System.Drawing.Size(508, 107);
			this.grdPage3Preview.TabIndex = 14;
			// 
			// cbColumns
			// 
			this.cbColumns.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cbColumns.AutoScroll = true;
			this.cbColumns.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.cbColumns.Columns = new int[] {
																					 1,
																					 1};
			this.cbColumns.HighlightColor = System.Drawing.SystemColors.Highlight;
			this.cbColumns.Location = new System.Drawing.Point(8, 148);
			this.cbColumns.Name = "cbColumns";
			this.cbColumns.Size = new System.Drawing.Size(506, 107);
			this.cbColumns.TabIndex = 16;
			this.cbColumns.Click += new System.EventHandler(this.cbColumns_Click);
			// 
			// TextReadPropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(516, 384);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.pnlPage3,
																																	this.pnlPage2,
																																	this.pnlPage1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(524, 418);
			this.Name = "TextReadPropertiesWizard";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.Controls.SetChildIndex(this.pnlPage2, 0);
			this.Controls.SetChildIndex(this.pnlPage3, 0);
			this.pnlPage1.ResumeLayout(false);
			this.pnlPage1.PerformLayout();
			this.pnlPage2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grdPage2Preview)).EndInit();
			this.pnlPage3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grdPage3Preview)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Each page loads its controls from the current properties and then refreshes any preview.
		/// Page 2 may first replace the properties by auto-detection.
		/// </summary>
		protected override void DisplayPage()
		{
			// Properties must hold a TextReadProperties. The as cast gives null for any other
			// type, and the first property read below would then throw a NullReferenceException.
			TextReadProperties sourceProperties = this.Properties as TextReadProperties;

			switch (this.PageNumber)
			{
				case 1:
					// All three panels have the same location and size, so each case shows exactly
					// one and hides the other two.
					pnlPage1.Visible = true;
					pnlPage2.Visible = false;
					pnlPage3.Visible = false;
					this.PageTitle = "File Location";
					this.PageDescription = "Specify or browse to the location of the Text File.";

					txtFilename.Text = sourceProperties.Filename;

					//Select the stored encoding
					string encodingName = Helper.GetEncodingName(sourceProperties.Encoding);
					// If the stored encoding is not among the listed names, the first listed
					// encoding is selected instead.
					if (cboEncoding.Items.IndexOf(encodingName) > -1)
						cboEncoding.SelectedIndex = cboEncoding.Items.IndexOf(encodingName);
					else
						cboEncoding.SelectedIndex = 0;

					// When the value changes, chkMultipleFiles_CheckedChanged enables or disables
					// chkVerticalRecords even while updates are held. This keeps the vertical
					// option available only when MultipleFiles is stored as true.
					chkMultipleFiles.Checked	= sourceProperties.MultipleFiles;
					chkVerticalRecords.Checked	= sourceProperties.VerticalRecords;
					chkIncludeFilename.Checked	= sourceProperties.IncludeFilename;
					// The archive handler enables the folder label, box and browse button to match
					// the stored ArchiveAfterRead value.
					chkArchiveAfterRead.Checked	= sourceProperties.ArchiveAfterRead;
					txtArchiveFolder.Text		= sourceProperties.ArchiveFolder;

					// Setting txtFilename.Text above can raise TextChanged and set the flag. It is
					// cleared here so that merely showing page 1 does not count as a new filename.
					_newFilename = false;
					// This holds the filename as shown on entry to page 1. Page 2 uses it to
					// decide whether to prompt before auto-detecting.
					_lastFilename = txtFilename.Text;

					helpWizard.SetHelpKeyword(this,					"Using_DB\\UD_Read_Text_File_Def.htm");
					break;
				case 2:
					pnlPage1.Visible = false;
					pnlPage2.Visible = true;
					pnlPage3.Visible = false;
					this.PageTitle = "File Format";
					this.PageDescription = "Specify the format of records contained within the Text File.";
					// Repaints the new page before the possibly slow auto-detection and preview
					// read.
					this.Refresh();

					//Offer to auto-detect the format when the filename has changed
					if (_newFilename && this.LastPageNumber == 1)
					{
						bool autoDetect = false;
						// If there was no earlier filename, there is no stored schema to lose, so
						// detection runs without asking.
						if (_lastFilename == string.Empty)
							autoDetect = true;
						else
							autoDetect = MessageBox.Show(this, "You have changed the filename property. Would you like to auto-detect the file format? This will reset the currently stored schema.", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;

						if (autoDetect)
						{
							this.Cursor = Cursors.WaitCursor;
							this.Properties = Helper.AutoDetect(sourceProperties);
							// AutoDetect hands back the properties object that is now stored, so
							// the local reference is taken again from this.Properties. Otherwise
							// the settings below would be read from the pre-detection object.
							sourceProperties = this.Properties as TextReadProperties;
							this.Cursor = Cursors.Default;
						}
					}

					//Show Preview
					RefreshPreview();

					//Set file type
					if (sourceProperties.FileType == FileTypes.Delimited)
						optDelimited.Checked = true;
					else
						optFixed.Checked = true;

					//Set field delimiter
					switch (sourceProperties.FieldDelimiter)
					{
						// Tab and space are invisible in the combo, so they are shown as the {tab}
						// and {space} entries. cboFieldDelimiter_TextChanged maps them back, and
						// any other text is used literally as the delimiter.
						case "\t":		cboFieldDelimiter.SelectedIndex = cboFieldDelimiter.Items.IndexOf("{tab}");		break;
						case " ":		cboFieldDelimiter.SelectedIndex = cboFieldDelimiter.Items.IndexOf("{space}");	break;
						// The text is set directly because the combo is editable, so a delimiter
						// that is not in the list, such as a pipe, still appears as typed.
						default:		cboFieldDelimiter.Text = sourceProperties.FieldDelimiter;						break;
					}

					//Set text qualifier
					if (sourceProperties.TextQualifier == "")
						cboTextQualifier.SelectedIndex = cboTextQualifier.Items.IndexOf("{none}");
					else
						cboTextQualifier.Text = sourceProperties.TextQualifier;

					//Set record separator
					switch (sourceProperties.RecordSeparator)
					{
						case RecordSeparators.Unix:	cboRecordSeparator.SelectedIndex = cboRecordSeparator.Items.IndexOf("Unix (LF)");			break;
						case RecordSeparators.Mac:	cboRecordSeparator.SelectedIndex = cboRecordSeparator.Items.IndexOf("Mac (CR)");			break;
						// Any value other than Unix or Mac is shown as Windows. The change handler
						// likewise defaults to Windows for unmatched text.
						default:					cboRecordSeparator.SelectedIndex = cboRecordSeparator.Items.IndexOf("Windows (CR+LF)");	break;
					}

					// Like the assignments above, this raises the control's change handler when
					// the value differs. Unless HoldUpdates is set, that handler stores the same
					// value back and reruns PageChanged.
					chkFieldNames.Checked = sourceProperties.FirstRowHeaders;

					helpWizard.SetHelpKeyword(this,					"Using_DB\\UD_Read_Text_Format.htm");
					break;
				case 3:
					pnlPage1.Visible = false;
					pnlPage2.Visible = false;
					pnlPage3.Visible = true;
					this.PageTitle = "File Schema";
					this.PageDescription = "Specify names, data type and length of each field within a record.";

					// On page 2, PageChanged replaces this schema from the file after every format
					// change. Edits made here are kept only as long as page 2's settings are not
					// changed again.
					sedSchema.Schema = sourceProperties.Schema;
					RefreshPreview();

					//Set what may be edited in the schema
					if (sourceProperties.FileType == FileTypes.Fixed)
					{
						sedSchema.AllowAdd		= true;
						sedSchema.AllowRemove	= true;
						sedSchema.AllowMove		= true;
						sedSchema.AllowKeyEdit	= true;
						sedSchema.AllowNameEdit	= true;
						sedSchema.AllowSizeEdit	= true;
						// Type editing is the one permission turned off for fixed width. Columns
						// built from the ruler in cbColumns_Click are all strings.
						sedSchema.AllowTypeEdit	= false;
					}
					else
					{
						// In delimited files the field count comes from the file itself, so fields
						// cannot be added, removed or reordered here.
						sedSchema.AllowAdd		= false;
						sedSchema.AllowRemove	= false;
						sedSchema.AllowMove		= false;
						sedSchema.AllowKeyEdit	= true;
						sedSchema.AllowNameEdit	= true;
						sedSchema.AllowSizeEdit	= true;
						sedSchema.AllowTypeEdit	= true;
					}

					helpWizard.SetHelpKeyword(this,					"Using_DB\\UD_Read_Text_Schema.htm");
					break;
			}
		}

		/// <summary>
		/// Both option handlers call this even when updates are held, so the enabled state always
		/// follows the checked radio button.
		/// </summary>
		private void RefreshState()
		{
			// Delimiter, qualifier and header settings apply only to delimited files, so they are
			// disabled for fixed width.
			lblFieldDelimiter.Enabled	= optDelimited.Checked;
			cboFieldDelimiter.Enabled	= optDelimited.Checked;
			lblTextQualifier.Enabled	= optDelimited.Checked;
			cboTextQualifier.Enabled	= optDelimited.Checked;
			chkFieldNames.Enabled		= optDelimited.Checked;
		}

		/// <summary>
		/// Returning false keeps the user on the current page. The message box explains why, and
		/// focus moves to the offending field.
		/// </summary>
		protected override bool ValidatePage()
		{
			switch (this.PageNumber)
			{
				// The file is checked first, then the archive folder, and only then is TotalPages
				// set from the stored MultipleFiles and VerticalRecords flags. With both flags
				// set, the schema page is dropped and the wizard has two pages.
				case 1:
					// An empty name gets its own message before the existence check.
					if (txtFilename.Text == "")
					{
						MessageBox.Show(this, "Invalid Filename. You must select a valid Text File.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						txtFilename.Focus();
						return false;
					}
					else if (File.Exists(txtFilename.Text) == false)
					{
						MessageBox.Show(this, "Invalid Filename. File not found.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						txtFilename.Focus();
						return false;
					}
					//validate archive folder
					if (chkArchiveAfterRead.Checked && !Directory.Exists(txtArchiveFolder.Text))
					{
						MessageBox.Show(this, "Invalid Archive Folder. Folder not found.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						txtArchiveFolder.Focus();
						return false;
					}
					//set total pages
					if ((this.Properties as TextReadProperties).MultipleFiles && (this.Properties as TextReadProperties).VerticalRecords)
						this.TotalPages = 2;
					else
						this.TotalPages = 3;
					break;
				// Pages 2 and 3 have no checks and always allow the user to move on.
				case 2:
					break;
				case 3:
					break;
			}
			return true;
		}

		/// <summary>
		/// Opens the user guide at the current page's topic. Any page number other than 1 to 3
		/// falls back to the general reference topic, which is also the constructor's default
		/// keyword.
		/// </summary>
		protected override void ShowHelp()
		{
			switch (this.PageNumber)
			{
				case 1: Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Read_Text_File_Def.htm");
					break;
				case 2: Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Read_Text_Format.htm");
					break;
				case 3: Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Read_Text_Schema.htm");
					break;
				default: Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Reference.htm");
					break;					
			}
		}

		/// <summary>
		/// Every setting handler calls this as well as the base class. Page 2 regenerates the
		/// schema for the current file type, which discards earlier schema edits, and then
		/// previews. Page 3 only previews and keeps the user's schema. Page 1 does nothing beyond
		/// the base handling.
		/// </summary>
		protected override void PageChanged()
		{
			// The base handling runs first, then the page-specific refresh.
			base.PageChanged ();

			if (this.PageNumber == 2)
			{
				this.Cursor = Cursors.WaitCursor;
				TextReadProperties sourceProperties = (this.Properties as TextReadProperties);
				
				//Setup Schema
				if (sourceProperties.FileType == FileTypes.Delimited)
					(this.Properties as TextReadProperties).Schema = Helper.GetSchemaDelimited(sourceProperties);
				else
					(this.Properties as TextReadProperties).Schema = Helper.GetSchemaFixed(sourceProperties);

				//Show Preview
				RefreshPreview();
				this.Cursor = Cursors.Default;
			}
			else if (this.PageNumber == 3)
			{
				this.Cursor = Cursors.WaitCursor;
				RefreshPreview();
				this.Cursor = Cursors.Default;
			     
			}
		}

		/// <summary>
		/// Flags the filename as new, stores it and resets the multi-file options. Unchecking a box
		/// that was checked runs that box's own handler, which clears the stored flag and triggers
		/// a further PageChanged.
		/// </summary>
		private void txtFilename_TextChanged(object sender, System.EventArgs e)
		{
			if (this.HoldUpdates == false)
			{
				_newFilename = true;
				
				//Update properties
				(this.Properties as TextReadProperties).Filename = this.txtFilename.Text;
				
				// Every setting change re-runs PageChanged, so the preview reflects the edit
				// straight away.
				this.PageChanged();

				//make sure these are not checked by default
				chkVerticalRecords.Checked = false;
				chkMultipleFiles.Checked = false;
			}
		}

		/// <summary>
		/// Selecting the whole path on entry means typing replaces it instead of appending to it.
		/// </summary>
		private void txtFilename_Enter(object sender, System.EventArgs e)
		{
			this.txtFilename.SelectAll();
		}

		private void butBrowseTextFile_Click(object sender, System.EventArgs e)
		{
			//Load Filter
			this.ofdBrowse.Filter = "Text Files (*.txt;*.csv;*.tab;*.log)|*.txt;*.csv;*.tab;*.log|All Files (*.*)|*.*";

			//Check for last folder browsed for specific type of browse
			if (Helper.LastLoadFolder != string.Empty)
				this.ofdBrowse.InitialDirectory = Helper.LastLoadFolder;
			
			//Browse
			if (this.ofdBrowse.ShowDialog(this) == DialogResult.OK)
			{
				// Assigning the text runs txtFilename_TextChanged, so a browsed file is stored and
				// flagged as new exactly like a typed one.
				this.txtFilename.Text			= this.ofdBrowse.FileName;
				// Helper.LastLoadFolder is shared state that seeds InitialDirectory the next time
				// a file is browsed for.
				Helper.LastLoadFolder			= Path.GetDirectoryName(this.ofdBrowse.FileName);
			}
			this.txtFilename.Focus();
		}

		private void optDelimited_CheckedChanged(object sender, System.EventArgs e)
		{
			// The handler acts only for the button being checked. This stops the unchecked
			// partner's event from overwriting FileType.
			if (this.HoldUpdates == false && optDelimited.Checked == true)
			{
				(this.Properties as TextReadProperties).FileType = FileTypes.Delimited;
				this.PageChanged();
			}
			// This runs outside the HoldUpdates check, so the enabled state is also correct when
			// DisplayPage sets the option.
			this.RefreshState();
		}

		private void optFixed_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.HoldUpdates == false && optFixed.Checked == true)
			{
				(this.Properties as TextReadProperties).FileType = FileTypes.Fixed;
				this.PageChanged();
			}
			this.RefreshState();
		}

		private void chkFieldNames_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.HoldUpdates == false)
			{
				(this.Properties as TextReadProperties).FirstRowHeaders = chkFieldNames.Checked;
				this.PageChanged();
			}
		}

		private void cboFieldDelimiter_TextChanged(object sender, System.EventArgs e)
		{
			if (this.HoldUpdates == false)
			{
				// TextChanged fires both on list selection and on each keystroke, so every edit
				// updates FieldDelimiter and reruns the preview.
				switch (cboFieldDelimiter.Text)
				{
					case "{tab}":		(this.Properties as TextReadProperties).FieldDelimiter = "\t";	break;
					case "{space}":		(this.Properties as TextReadProperties).FieldDelimiter = " ";	break;
					default:			(this.Properties as TextReadProperties).FieldDelimiter = cboFieldDelimiter.Text;	break;
				}
				this.PageChanged();
			}
		}

		private void cboTextQualifier_TextChanged(object sender, System.EventArgs e)
		{
			if (this.HoldUpdates == false)
			{
				switch (cboTextQualifier.Text)
				{
					// An empty qualifier is the same value that DisplayPage shows as {none}, so
					// the mapping round-trips.
					case "{none}":		(this.Properties as TextReadProperties).TextQualifier = "";	break;
					default:			(this.Properties as TextReadProperties).TextQualifier = cboTextQualifier.Text;	break;
				}
				this.PageChanged();
			}
		}

		private void cboEncoding_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.HoldUpdates == false)
			{
				(this.Properties as TextReadProperties).Encoding = this.cboEncoding.Text;
				this.PageChanged();
			}
		}

		/// <summary>
		/// Clears the current grid's binding, and on page 3 with fixed width switches to the ruler
		/// and returns early. Otherwise it runs a full TextRead start, execute and end cycle and
		/// binds the first output to the page's grid.
		/// </summary>
		private void RefreshPreview()
		{
			this.Cursor = Cursors.WaitCursor;

			//Setup
			TextReadProperties sourceProperties = this.Properties as TextReadProperties;
			if (this.PageNumber == 2)
				this.grdPage2Preview.DataSource = null;
			else if (this.PageNumber == 3)
			{
				this.grdPage3Preview.DataSource = null;

				//Toggle what is being shown
				if (sourceProperties.FileType == FileTypes.Fixed)
				{
					this.cbColumns.Visible = true;
					this.grdPage3Preview.Visible = false;
					
					RefreshColumns();
					// The early return skips the cursor reset at the end of this method.
					// RefreshColumns restores the default cursor itself.
					return;
				}
				else
				{
					this.grdPage3Preview.Visible = true;
					this.cbColumns.Visible = false;
				}
			}
			
			//Setup execution environment
			BatchImportTableFunction readTable = new TextRead();
			// The reader works on a clone, so running the preview cannot alter the properties the
			// wizard is editing.
			readTable.Properties = sourceProperties.Clone();

			//Call BatchExecute to do the actual work
			readTable.BatchStart(null);
			// The preview is limited to 50 records.
			readTable.BatchExecute(50, null);
			readTable.BatchEnd(null);

			//Pass DataTable to DataGrid
			if (this.PageNumber == 2)
			{
				// The first output of the read holds the preview rows. It is bound directly, and
				// the application grid style is applied after binding.
				this.grdPage2Preview.DataSource = readTable.Outputs[0].Value;
				GridHelper.ApplyApplicationStyle(this.grdPage2Preview);
			}
			else if (this.PageNumber == 3)
			{
				this.grdPage3Preview.DataSource = readTable.Outputs[0].Value;
				GridHelper.ApplyApplicationStyle(this.grdPage3Preview);
			}

			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Fills the fixed-width ruler with up to 50 raw lines of the file, and places a column
		/// mark at the start of each schema field.
		/// </summary>
		private void RefreshColumns()
		{
			this.Cursor = Cursors.WaitCursor;

			//Determine the starting _columns
			int start = 1;
			int count = 0;
			// This turns the schema's field lengths into 1-based ruler start positions. For
			// example, lengths 10, 5 and 8 give {1, 11, 16}.
			int[] Columns = new int[this.sedSchema.Schema.Columns.Count];
			foreach (SchemaColumn column in this.sedSchema.Schema.Columns)
			{
				// The mark is recorded before the length is added, so the first field always
				// starts at 1 and the last field's length adds no mark.
				Columns[count++] = start;
				start += column.Length;
			}


			//Setup execution environment
			BatchImportTableFunction readTable = new TextRead();
			// This is a separate properties object with a single string column "Line", so every
			// raw line comes back whole for the ruler. The user's schema and format settings are
			// left untouched.
			TextReadProperties lineProperties = new TextReadProperties();
			// Only the filename is copied from the edited properties. Encoding, record separator
			// and the other settings keep the TextReadProperties defaults for this raw read.
			lineProperties.Filename = (this.Properties as TextReadProperties).Filename;
			lineProperties.FileType = FileTypes.Fixed;
			lineProperties.Schema.Columns.Add(new SchemaColumn("Line",typeof(string)));
			readTable.Properties = lineProperties;

			//Call BatchExecute to do the actual work
			readTable.BatchStart(null);
			// Only the first 50 records are read, which keeps the ruler display quick.
			readTable.BatchExecute(50, null);
			readTable.BatchEnd(null);

			// When the output is null, the ruler text is cleared and the column marks are left as
			// they were.
			DataTable dataTable = (DataTable)readTable.Outputs[0].Value;

			//Get the string value
			if (dataTable != null)
			{
				// AppendLine ends each row with a newline, so each record shows on its own ruler
				// line.
				StringBuilder line = new StringBuilder();
				foreach (DataRow row in dataTable.Rows)
				{
					line.AppendLine(row[0].ToString());
				}
				//Display value
				this.cbColumns.Text = line.ToString();
				//Display _columns
				this.cbColumns.Columns = Columns;
			}
			else
				this.cbColumns.Text = "";


			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Schema edits on page 3 rerun PageChanged, which there only refreshes the preview from
		/// the edited schema.
		/// </summary>
		private void sedSchema_SchemaChanged(object sender, System.EventArgs e)
		{
			if (this.HoldUpdates == false)
				this.PageChanged();
		}

		/// <summary>
		/// Unchecking multiple files disables the vertical box but leaves both its checked state
		/// and the stored VerticalRecords value unchanged.
		/// </summary>
		private void chkMultipleFiles_CheckedChanged(object sender, System.EventArgs e)
		{
			//Toggle
			this.chkVerticalRecords.Enabled = this.chkMultipleFiles.Checked;
			
			//Update
			if (this.HoldUpdates == false)
			{
				(this.Properties as TextReadProperties).MultipleFiles = this.chkMultipleFiles.Checked;
				this.PageChanged();
			}
		}

		private void chkVerticalRecords_CheckedChanged(object sender, System.EventArgs e)
		{
			//Update
			if (this.HoldUpdates == false)
			{
				(this.Properties as TextReadProperties).VerticalRecords = this.chkVerticalRecords.Checked;
				this.PageChanged();
			}
		}

		private void chkIncludeFilename_CheckedChanged(object sender, System.EventArgs e)
		{
			//Update
			if (this.HoldUpdates == false)
			{
				(this.Properties as TextReadProperties).IncludeFilename = this.chkIncludeFilename.Checked;
				this.PageChanged();
			}
		}

		private void chkArchiveAfterRead_CheckedChanged(object sender, System.EventArgs e)
		{
			//Toggle Archive Folder
			lblArchiveFolder.Enabled = this.chkArchiveAfterRead.Checked;
			txtArchiveFolder.Enabled = this.chkArchiveAfterRead.Checked;
			// The browse button follows the archive label's enabled state, which tracks the
			// checkbox.
			butBrowseArchiveFolder.Enabled = lblArchiveFolder.Enabled;

			//Update
			if (this.HoldUpdates == false)
			{
				(this.Properties as TextReadProperties).ArchiveAfterRead = this.chkArchiveAfterRead.Checked;
				this.PageChanged();
			}
		}

		/// <summary>
		/// Each keystroke stores the folder. Whether the folder exists is checked only by
		/// ValidatePage on page 1.
		/// </summary>
		private void txtArchiveFolder_TextChanged(object sender, System.EventArgs e)
		{
			//Update
			if (this.HoldUpdates == false)
			{
				(this.Properties as TextReadProperties).ArchiveFolder = this.txtArchiveFolder.Text;
				this.PageChanged();
			}
		}

		/// <summary>
		/// Cancelling leaves the folder text alone. Choosing a folder sets the text box, whose
		/// TextChanged handler then stores it.
		/// </summary>
		private void butBrowseArchiveFolder_Click(object sender, System.EventArgs e)
		{
			this.fbdBrowse.Description = "Please select a folder where archived files will be moved to after they have been read.";

			//Browse
			if (this.fbdBrowse.ShowDialog(this) == DialogResult.OK)
				this.txtArchiveFolder.Text = fbdBrowse.SelectedPath;
			this.txtArchiveFolder.Focus();
		}

		/// <summary>
		/// The mapping goes by the displayed text, the same strings DisplayPage selects. Anything
		/// unmatched becomes Windows.
		/// </summary>
		private void cboRecordSeparator_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//Update
			if (this.HoldUpdates == false)
			{
				switch (cboRecordSeparator.Text)
				{
					case "Unix (LF)":		(this.Properties as TextReadProperties).RecordSeparator = RecordSeparators.Unix;	break;
					case "Mac (CR)":		(this.Properties as TextReadProperties).RecordSeparator = RecordSeparators.Mac;	break;
					default:				(this.Properties as TextReadProperties).RecordSeparator = RecordSeparators.Windows;	break;
				}
				this.PageChanged();
			}
		}

		/// <summary>
		/// Rebuilds the schema from the ruler marks, which replaces any names the user gave. For
		/// example, marks {1, 11, 16} give Column1 of 10, Column2 of 5 and a final Column3 of
		/// length -1. An empty mark list gives just Column1 of length -1.
		/// </summary>
		private void cbColumns_Click(object sender, System.EventArgs e)
		{
			SchemaTable newSchema = new SchemaTable();
			
			//Create a new schema
			int count = 1;
			int start = 0;
			int end = 0;

			int[] columns = cbColumns.Columns;
			// With no marks the loop is skipped, but the trailing column is still added, so the
			// new schema always has at least one column.
			if (columns.Length > 0)
			{
				// The loop stops one short because the last mark has no following mark to measure
				// against. That column is added after the loop instead.
				for(int i = 0; i < columns.Length - 1; i++)
				{
					// Ruler positions are 1-based start columns, and each width is the gap to the
					// next mark. For example, marks {1, 11, 16} give widths 10 and 5.
					start = columns[i] - 1;
					end = columns[i + 1] - 1;
					newSchema.Columns.Add(new SchemaColumn("Column" + count++, typeof(string), end - start));
				}
			}
			//Add remaining column
			newSchema.Columns.Add(new SchemaColumn("Column" + count++, typeof(string), -1));

			//Set schema
			this.sedSchema.Schema = newSchema;
			
			(this.Properties as TextReadProperties).Schema = newSchema;
			// Both the editor and the properties are assigned newSchema. PageChanged on page 3
			// then redraws the ruler with marks taken from it.
			this.PageChanged();
		}
	}
}
