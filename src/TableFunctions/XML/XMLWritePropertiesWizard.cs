/*
 * A one-page WinForms wizard that edits an XMLWriteProperties instance supplied by the caller.
 * DisplayPage copies the properties into the controls. Each control's change handler, when
 * HoldUpdates is false, writes its value back into Properties and calls PageChanged. ValidatePage
 * accepts the page unless the filename box is empty. Leave handlers put the default text back into
 * an emptied date-format or element-name box, which then goes through the same change handlers.
 * The constructor fills the encoding list from the platform's encodings before any page is shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Wizard;

namespace Vallerio.DataSlave.TableFunctions.XML
{
	/// <summary>
	/// Summary description for XMLWritePropertiesWizard.
	/// </summary>
	public class XMLWritePropertiesWizard : WizardDialog
	{
        #region Class Members

        private System.Windows.Forms.TextBox txtFilename;
        private System.Windows.Forms.Label lblFilename;
        private System.Windows.Forms.Button butBrowseTextFile;
        private System.Windows.Forms.Panel pnlPage1;
		private System.Windows.Forms.CheckBox chkAppend;
		private System.Windows.Forms.SaveFileDialog sfdBrowse;
		private System.Windows.Forms.ComboBox cboEncoding;
		private System.Windows.Forms.Label lblEncoding;
		private System.Windows.Forms.TextBox txtDateFormat;
		private System.Windows.Forms.Label lblDateFormat;
		private System.Windows.Forms.TextBox txtDocumentElement;
		private System.Windows.Forms.Label lblDocumentElement;
		private System.Windows.Forms.TextBox txtElementName;
		private System.Windows.Forms.Label lblElementName;
		private System.Windows.Forms.CheckBox chkFormatted;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Holds whatever the caller assigns through Source; XMLWrite passes its first input's
        /// value.
        /// </summary>
        private object _source;

        #endregion

        #region Constructors

        public XMLWritePropertiesWizard()
		{
			// Must run first, because the steps below use cboEncoding, which InitializeComponent
			// creates.
			InitializeComponent();

            // Starts with default properties; callers replace them with their own clone before
            // showing the dialog.
            Properties = new XMLWriteProperties();

            // With a single page, PageNumber is 1 in DisplayPage, ValidatePage and ShowHelp.
            TotalPages = 1;

            // The help file is attached only when help is enabled in preferences; ShowHelp opens
            // the help file whatever this setting is.
            if (Preferences.HelpEnabled)
            {
                helpWizard.HelpNamespace = Runtime.ApplicationFolder + "\\DS_User_Guide.chm";
                helpWizard.SetHelpKeyword(this, "Reference.htm");
                helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
            }

            // populate the encoding list
            foreach (System.Text.EncodingInfo ei in System.Text.Encoding.GetEncodings())
            {
                // Lists display names, so whatever the combo selects is stored as a display name
                // and must be resolved through Helper later.
                cboEncoding.Items.Add(ei.DisplayName);
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released only on an explicit Dispose, when disposing is true;
			// base.Dispose still runs in both cases.
			if ( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #endregion


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblFilename = new System.Windows.Forms.Label();
			this.txtFilename = new System.Windows.Forms.TextBox();
			this.butBrowseTextFile = new System.Windows.Forms.Button();
			this.pnlPage1 = new System.Windows.Forms.Panel();
			this.chkFormatted = new System.Windows.Forms.CheckBox();
			this.txtElementName = new System.Windows.Forms.TextBox();
			this.lblElementName = new System.Windows.Forms.Label();
			this.txtDocumentElement = new System.Windows.Forms.TextBox();
			this.lblDocumentElement = new System.Windows.Forms.Label();
			this.txtDateFormat = new System.Windows.Forms.TextBox();
			this.lblDateFormat = new System.Windows.Forms.Label();
			this.chkAppend = new System.Windows.Forms.CheckBox();
			this.cboEncoding = new System.Windows.Forms.ComboBox();
			this.lblEncoding = new System.Windows.Forms.Label();
			this.sfdBrowse = new System.Windows.Forms.SaveFileDialog();
			this.pnlPage1.SuspendLayout();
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
			this.lblFilename.Text = "XML File to write records to";
			// 
			// txtFilename
			// 
			this.txtFilename.Location = new System.Drawing.Point(8, 26);
			this.txtFilename.Name = "txtFilename";
			this.txtFilename.Size = new System.Drawing.Size(472, 21);
			this.txtFilename.TabIndex = 1;
			this.txtFilename.TextChanged += new System.EventHandler(this.txtFilename_TextChanged);
			this.txtFilename.Enter += new System.EventHandler(this.txtFilename_Enter);
			// 
			// butBrowseTextFile
			// 
			this.butBrowseTextFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butBrowseTextFile.Location = new System.Drawing.Point(480, 26);
			this.butBrowseTextFile.Name = "butBrowseTextFile";
			this.butBrowseTextFile.Size = new System.Drawing.Size(28, 21);
			this.butBrowseTextFile.TabIndex = 2;
			this.butBrowseTextFile.Text = "...";
			this.butBrowseTextFile.Click += new System.EventHandler(this.butBrowseTextFile_Click);
			// 
			// pnlPage1
			// 
			this.pnlPage1.Controls.Add(this.chkFormatted);
			this.pnlPage1.Controls.Add(this.txtElementName);
			this.pnlPage1.Controls.Add(this.lblElementName);
			this.pnlPage1.Controls.Add(this.txtDocumentElement);
			this.pnlPage1.Controls.Add(this.lblDocumentElement);
			this.pnlPage1.Controls.Add(this.txtDateFormat);
			this.pnlPage1.Controls.Add(this.lblDateFormat);
			this.pnlPage1.Controls.Add(this.chkAppend);
			this.pnlPage1.Controls.Add(this.butBrowseTextFile);
			this.pnlPage1.Controls.Add(this.lblFilename);
			this.pnlPage1.Controls.Add(this.txtFilename);
			this.pnlPage1.Controls.Add(this.cboEncoding);
			this.pnlPage1.Controls.Add(this.lblEncoding);
			this.pnlPage1.Location = new System.Drawing.Point(0, 72);
			this.pnlPage1.Name = "pnlPage1";
			this.pnlPage1.Size = new System.Drawing.Size(518, 264);
			this.pnlPage1.TabIndex = 0;
			// 
			// chkFormatted
			// 
			this.chkFormatted.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkFormatted.Location = new System.Drawing.Point(341, 56);
			this.chkFormatted.Name = "chkFormatted";
			this.chkFormatted.Size = new System.Drawing.Size(139, 24);
			this.chkFormatted.TabIndex = 4;
			this.chkFormatted.Text = "Format Output?";
			this.chkFormatted.CheckedChanged += new System.EventHandler(this.chkFormatted_CheckedChanged);
			// 
			// txtElementName
			// 
			this.txtElementName.Location = new System.Drawing.Point(262, 211);
			this.txtElementName.Name = "txtElementName";
			this.txtElementName.Size = new System.Drawing.Size(246, 21);
			this.txtElementName.TabIndex = 12;
			this.txtElementName.TextChanged += new System.EventHandler(this.txtElementName_TextChanged);
			this.txtElementName.Leave += new System.EventHandler(this.txtElementName_Leave);
			this.txtElementName.Enter += new System.EventHandler(this.txtElement_Enter);
			// 
			// lblElementName
			// 
			this.lblElementName.AutoSize = true;
			this.lblElementName.Location = new System.Drawing.Point(259, 193);
			this.lblElementName.Name = "lblElementName";
			this.lblElementName.Size = new System.Drawing.Size(90, 15);
			this.lblElementName.TabIndex = 11;
			this.lblElementName.Text = "Element Name";
			// 
			// txtDocumentElement
			// 
			this.txtDocumentElement.Location = new System.Drawing.Point(11, 211);
			this.txtDocumentElement.Name = "txtDocumentElement";
			this.txtDocumentElement.Size = new System.Drawing.Size(245, 21);
			this.txtDocumentElement.TabIndex = 10;
			this.txtDocumentElement.TextChanged += new System.EventHandler(this.txtDocumentElement_TextChanged);
			this.txtDocumentElement.Leave += new System.EventHandler(this.txtDocumentElement_Leave);
			this.txtDocumentElement.Enter += new System.EventHandler(this.txtDocumentElement_Enter);
			// 
			// lblDocumentElement
			// 
			this.lblDocumentElement.AutoSize = true;
			this.lblDocumentElement.Location = new System.Drawing.Point(11, 193);
			this.lblDocumentElement.Name = "lblDocumentElement";
			this.lblDocumentElement.Size = new System.Drawing.Size(150, 15);
			this.lblDocumentElement.TabIndex = 9;
			this.lblDocumentElement.Text = "Document Element Name";
			// 
			// txtDateFormat
			// 
			this.txtDateFormat.Location = new System.Drawing.Point(8, 157);
			this.txtDateFormat.Name = "txtDateFormat";
			this.txtDateFormat.Size = new System.Drawing.Size(248, 21);
			this.txtDateFormat.TabIndex = 8;
			this.txtDateFormat.TextChanged += new System.EventHandler(this.txtDateFormat_TextChanged);
			this.txtDateFormat.Leave += new System.EventHandler(this.txtDateFormat_Leave);
			this.txtDateFormat.Enter += new System.EventHandler(this.txtDateFormat_Enter);
			// 
			// lblDateFormat
			// 
			this.lblDateFormat.AutoSize = true;
			this.lblDateFormat.Location = new System.Drawing.Point(8, 139);
			this.lblDateFormat.Name = "lblDateFormat";
			this.lblDateFormat.Size = new System.Drawing.Size(75, 15);
			this.lblDateFormat.TabIndex = 7;
			this.lblDateFormat.Text = "Date Format";
			// 
			// chkAppend
			// 
			this.chkAppend.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkAppend.Location = new System.Drawing.Point(8, 56);
			this.chkAppend.Name = "chkAppend";
			this.chkAppend.Size = new System.Drawing.Size(424, 24);
			this.chkAppend.TabIndex = 3;
			this.chkAppend.Text = "Append new records to end of file (if already exists)";
			this.chkAppend.CheckedChanged += new System.EventHandler(this.chkAppend_CheckedChanged);
			// 
			// cboEncoding
			// 
			this.cboEncoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboEncoding.Location = new System.Drawing.Point(8, 104);
			this.cboEncoding.Name = "cboEncoding";
			this.cboEncoding.Size = new System.Drawing.Size(500, 23);
			this.cboEncoding.TabIndex = 6;
			this.cboEncoding.SelectedIndexChanged += new System.EventHandler(this.cboEncoding_SelectedIndexChanged);
			// 
			// lblEncoding
			// 
			this.lblEncoding.Location = new System.Drawing.Point(8, 88);
			this.lblEncoding.Name = "lblEncoding";
			this.lblEncoding.Size = new System.Drawing.Size(100, 16);
			this.lblEncoding.TabIndex = 5;
			this.lblEncoding.Text = "Encoding";
			// 
			// XMLWritePropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.pnlPage1);
			this.Name = "XMLWritePropertiesWizard";
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.pnlPage1.ResumeLayout(false);
			this.pnlPage1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

        #region Properties

        public object Source
        {
            get { return _source; }
            set { _source = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the stored properties into the controls. The control change handlers check
        /// HoldUpdates, so the handlers are expected not to write back while this runs.
        /// </summary>
        protected override void DisplayPage()
        {
            // Properties is expected to hold an XMLWriteProperties instance; any other type makes
            // this null, and the reads below then throw.
            XMLWriteProperties properties = (Properties as XMLWriteProperties);

            // Only page 1 has a case, so any other page number shows nothing.
            switch (PageNumber)
            {
                case 1:
                    {
                        // make the panel visible
                        pnlPage1.Visible = true;

                        // set the page description
                        PageTitle = "File Location";
                        PageDescription = "Specify or browse to the location of the XML File.";

                        txtFilename.Text = properties.Filename;
                        chkAppend.Checked = properties.Append;
						// The stored encoding may be a short name such as "UTF-8", so it is mapped
						// to its display name before the lookup; when nothing matches, the first
						// listed encoding is selected.
						if (this.cboEncoding.Items.IndexOf(Helper.GetEncodingName(properties.Encoding))>-1)
						{
							// IndexOf finds a match only when a list item equals the mapped name
							// exactly.
							this.cboEncoding.SelectedIndex = this.cboEncoding.Items.IndexOf(Helper.GetEncodingName(properties.Encoding));
						}
						else
						{
							// Index 0 is the first encoding returned by Encoding.GetEncodings; on
							// an empty list this assignment would throw
							// ArgumentOutOfRangeException.
							this.cboEncoding.SelectedIndex = 0;
						}
                        this.txtDateFormat.Text = properties.DateFormat;
                        this.chkFormatted.Checked = properties.Formatted;
                        this.txtDocumentElement.Text = properties.DocumentElementName;
                        this.txtElementName.Text = properties.ElementName;
 
                        // Switches the context help from the general "Reference.htm" topic set in
                        // the constructor to this page's topic.
                        helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Write_XML_File.htm");
  
                    }
                    break;

            }

        }

        protected override bool ValidatePage()
        {
            switch (PageNumber)
            {
                case 1:
                    {
                        // Only an empty filename is rejected here; the path itself is checked when
                        // the file is written.
                        if (txtFilename.Text == "")
                        {
                            MessageBox.Show(this, "Invalid Filename. You must select a valid Text File.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            // Focus is moved to the filename box, and returning false keeps the
                            // wizard on this page.
                            txtFilename.Focus();
                            return false;
                        }
                    }
                    break;

            }

            return true;
        }

        protected override void ShowHelp()
        {
            switch (PageNumber)
            {
                case 1:
                    {
                        // Page 1 opens the Write XML File topic; the default branch opens the
                        // general reference topic.
                        Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Write_XML_File.htm");
                    }
                    break;
                default:
                    {
                        Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Reference.htm");
                    }
                    break;

            }

        }



        protected override void PageChanged()
        {
            // The change handlers call this after every edit; here it only passes the call on to
            // the base wizard.
            base.PageChanged();
        }

        #endregion

        #region Events

        private void txtFilename_TextChanged(object sender, System.EventArgs e)
        {
            // HoldUpdates keeps programmatic loads from marking the properties as changed.
            if (!HoldUpdates)
            {
                (Properties as XMLWriteProperties).Filename = txtFilename.Text;
                PageChanged();
            }
        }

        private void txtFilename_Enter(object sender, System.EventArgs e)
        {
            txtFilename.SelectAll();
        }

        private void butBrowseTextFile_Click(object sender, System.EventArgs e)
        {
            this.sfdBrowse.Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*";
            // FilterIndex is one-based, so 1 preselects the "XML Files (*.xml)" filter.
            sfdBrowse.FilterIndex = 1;

            // When no folder has been remembered yet, the dialog keeps its own starting directory.
            if (Helper.LastSaveFolder != string.Empty)
            {
                sfdBrowse.InitialDirectory = Helper.LastSaveFolder;
            }

            if (sfdBrowse.ShowDialog(this) == DialogResult.OK)
            {
                // Setting Text raises TextChanged, which stores the chosen path in Properties.
                txtFilename.Text = sfdBrowse.FileName;
                // Remembers the folder for the next browse in any wizard that shares Helper,
                // because the value is static.
                Helper.LastSaveFolder = System.IO.Path.GetDirectoryName(sfdBrowse.FileName);
            }
            txtFilename.Focus();
        }

		private void cboEncoding_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!HoldUpdates)
			{
				(Properties as XMLWriteProperties).Encoding = this.cboEncoding.Text;
				// After any selection change, the stored encoding is the list's display name
				// rather than the default short name "UTF-8".
				PageChanged();
			}
		}

		private void chkAppend_CheckedChanged(object sender, System.EventArgs e)
		{
			if(!HoldUpdates)
			{
				(Properties as XMLWriteProperties).Append = this.chkAppend.Checked;
				PageChanged();
			}
		}


		private void txtDateFormat_TextChanged(object sender, System.EventArgs e)
		{
			if(!HoldUpdates)
			{
				(Properties as XMLWriteProperties).DateFormat = this.txtDateFormat.Text;
				PageChanged();
			}
		}

		private void txtDateFormat_Enter(object sender, System.EventArgs e)
		{
			this.txtDateFormat.SelectAll();
		}

		/// <summary>
		/// An empty date format is replaced on leaving the box, and the TextChanged handler then
		/// stores the default in the properties.
		/// </summary>
		private void txtDateFormat_Leave(object sender, System.EventArgs e)
		{
			if(this.txtDateFormat.Text == "")
			{
				// This literal must stay equal to XMLWriteProperties.DEFAULT_DATE_FORMAT;
				// otherwise SaveToXmlNode would save the restored text as a non-default format.
				this.txtDateFormat.Text = "dd MMM yyyy HH:mm:ss";
			}
		}

		private void chkFormatted_CheckedChanged(object sender, System.EventArgs e)
		{
			if(!HoldUpdates)
			{
				(Properties as XMLWriteProperties).Formatted = this.chkFormatted.Checked;		
				// Like the other handlers, calls PageChanged only after the properties have been
				// updated.
				PageChanged();
			}
		}

		private void txtDocumentElement_Enter(object sender, System.EventArgs e)
		{
			this.txtDocumentElement.SelectAll();
		}

		private void txtDocumentElement_TextChanged(object sender, System.EventArgs e)
		{
			if(!HoldUpdates)
			{
				(Properties as XMLWriteProperties).DocumentElementName = this.txtDocumentElement.Text;
				PageChanged();
			}
		}

		private void txtElement_Enter(object sender, System.EventArgs e)
		{
			this.txtElementName.SelectAll();
		}

		private void txtElementName_TextChanged(object sender, System.EventArgs e)
		{
			if(!HoldUpdates)
			{
				(Properties as XMLWriteProperties).ElementName = this.txtElementName.Text;
				PageChanged();
			}
		}

		/// <summary>
		/// An empty root name would make the writer fail, so the default is put back when focus
		/// leaves the box.
		/// </summary>
		private void txtDocumentElement_Leave(object sender, System.EventArgs e)
		{
			if(this.txtDocumentElement.Text == "")
			{
				// Setting Text raises TextChanged, which stores the default name in Properties.
				this.txtDocumentElement.Text = XMLWriteProperties.DEFAULT_DOCUMENT_ELEMENT_NAME;
			}
		}

		/// <summary>
		/// An empty record element name is likewise replaced with the default.
		/// </summary>
		private void txtElementName_Leave(object sender, System.EventArgs e)
		{
			if(this.txtElementName.Text == "")
			{
				// The assignment goes through txtElementName_TextChanged, which writes "Record"
				// into Properties.
				this.txtElementName.Text = XMLWriteProperties.DEFAULT_ELEMENT_NAME;
			}
		}

		#endregion

	
	}
}
