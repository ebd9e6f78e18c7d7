/*
 * Runs a four-page wizard that fills a DataFlexReadProperties object: page 1 takes the file list
 * path, page 2 lists the tables found from it, page 3 picks the index used as primary key and
 * shows the resulting schema, and page 4 previews records. DisplayPage loads each page from the
 * properties, and the control event handlers write user edits back and call PageChanged.
 * _holdUpdates is raised while DisplayPage fills controls so the handlers do not echo the loaded
 * values back. Choosing a different table clears the saved key index.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Vallerio.DataSlave;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Wizard;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.VisualDataFlex
{
  public class DataFlexReadPropertiesWizard : WizardDialog
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel pnlPage1;
    private System.Windows.Forms.TextBox txtFileList;
    private System.Windows.Forms.Label lblFileList;
    private System.Windows.Forms.Button butBrowseFileList;
    private System.Windows.Forms.OpenFileDialog ofdBrowse;
    private System.Windows.Forms.Panel pnlPage2;
    private Vallerio.DataSlave.UI.Controls.DatabaseView dbvDatabase;
    private System.Windows.Forms.Panel pnlPage4;
    private System.Windows.Forms.DataGrid grdPreview;
    private System.Windows.Forms.Panel pnlPage3;
    private System.Windows.Forms.Label lblMessage;
    private System.Windows.Forms.ComboBox cboPrimaryKeyIndex;
    private SchemaEditor2 sedSchema;
    /// <summary>
    /// While true, the handlers for the text box, the table view and the index combo ignore their
    /// events.
    /// </summary>
    private bool _holdUpdates = false;

    public DataFlexReadPropertiesWizard()
    {
      //
      // Required for Windows Form Designer support.
      //
      InitializeComponent();

      //
      // Initialize Properties.
      //
      base.Properties = new DataFlexReadProperties();
      // Replaces the label text set by InitializeComponent, which has already run.
      this.lblMessage.Text = "Please select an index to be used as the Primary Key for the table. Note that index 0 (Recnum) is not a good choice, but may be selected if required.";

      //
      // Number of pages in this wizard.
      //
      base.TotalPages = 4;

      //
      // F1-Help
      //
      if (Preferences.HelpEnabled)
      {
        this.helpWizard.HelpNamespace = Runtime.ApplicationFolder + @"\DS_User_Guide.chm";
        this.helpWizard.SetHelpKeyword(this, "Reference.htm");
        this.helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
      }
    }

    /// <summary>
    /// Shows only the panel for the current page, sets its title and help topic, and fills its
    /// controls from the shared properties object.
    /// </summary>
    protected override void DisplayPage()
    {
      DataFlexReadProperties properties = base.Properties as DataFlexReadProperties;

      switch (base.PageNumber)
      {
        case 1: //** Connection
          this.pnlPage1.Visible = true;
          this.pnlPage2.Visible = false;
          this.pnlPage3.Visible = false;
          this.pnlPage4.Visible = false;
          base.PageTitle = "Connection";
          base.PageDescription = "Details neccessary in order to connect with a DataFlex Database.";

          this.Refresh();
          // Held so that assigning the text box does not run txtFileList_TextChanged and call
          // PageChanged.
          _holdUpdates = true;
          this.txtFileList.Text = properties.FileList;
          _holdUpdates = false;

          this.helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Read_DataFlex_Sel.htm");
          break;
        case 2: //** Database
          this.pnlPage2.Visible = true;
          this.pnlPage1.Visible = false;
          this.pnlPage3.Visible = false;
          this.pnlPage4.Visible = false;
          base.PageTitle = "Record Source";
          base.PageDescription = "Provides information on which records should be returned.";

          this.Refresh();
          this.Refresh();
          _holdUpdates = true;

          try
          {
            this.Cursor = Cursors.WaitCursor;

            // Make special identifier for the previously selected table
            DatabaseItem selectedTable = new DatabaseItem(QueryType.Table, properties.Table);

            // Find all tables in the specified database
            this.dbvDatabase.CaptionViews = "Tables";
            this.dbvDatabase.Clear(); ;
            // The table list is rebuilt from the file list each time this page is shown, so it
            // follows any path change made on page 1.
            this.dbvDatabase.AddRange(QueryType.Table, Helper.GetAvailableTables(properties.FileList));
            this.dbvDatabase.ExpandAll();

            // Select the correct table
            this.dbvDatabase.SelectItem(selectedTable);

            // If no table has been selected, select the first in the list.
            if (dbvDatabase.SelectedItem == null)
            {
              // The hold is lifted first so that, if SelectFirstItem raises SelectionChanged, the
              // handler stores that table's name in Table and calls PageChanged, which clears the
              // key index.
              _holdUpdates = false;
              this.dbvDatabase.SelectFirstItem();
            } 
          }
          catch (Exception)
          {
            // If connection problem occured, do nothing
          }
          finally
          {
            // Runs whether or not listing the tables failed; a failure is swallowed, and the Next
            // button is then enabled only if a table ended up selected.
            this.Cursor = Cursors.Default;
          }

          //
          // Check if a table has been chosen.
          //
          base.NextButtonEnabled = (dbvDatabase.SelectedItem != null);
          _holdUpdates = false;

          this.helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Read_DataFlex_Table.htm");

          this.dbvDatabase.Focus();
          break;
        case 3: //** Primary Key
          this.pnlPage3.Visible = true;
          this.pnlPage1.Visible = false;
          this.pnlPage2.Visible = false;
          this.pnlPage4.Visible = false;
          base.PageTitle = "Primary Key";
          base.PageDescription = "Identify columns that make up the primary key.";

          this.Refresh();

          // The combo holds a leading no-key entry plus one entry per index, so combo position is
          // always PrimaryKeyIndex + 1: with 3 indexes the items are the no-key entry, then Index
          // 0 to Index 2, and a saved index of 1 selects position 2 while -1 selects position 0.
          int indexCount = Helper.GetTableIndexCount(properties.FileList, properties.Table);

          this.cboPrimaryKeyIndex.Items.Clear();
          this.cboPrimaryKeyIndex.Items.Add("(do not use a primary key for this table)");

          for (int i = 0; i < indexCount; i++)
          {
            this.cboPrimaryKeyIndex.Items.Add("Index " + i.ToString());
          }

          _holdUpdates = true;
          // A saved index beyond the table's current index count falls back to no key.
          if (properties.PrimaryKeyIndex >= indexCount)
          {
            properties.PrimaryKeyIndex = -1;
          }
          this.cboPrimaryKeyIndex.SelectedIndex = properties.PrimaryKeyIndex + 1;

          // Loads the schema shown on this page using the key index now in effect.
          this.RefreshPrimaryKey();
          _holdUpdates = false;

          this.helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Read_DataFlex_Primary_Key.htm");
          break;
        case 4: //** Preview
          this.pnlPage4.Visible = true;
          this.pnlPage1.Visible = false;
          this.pnlPage2.Visible = false;
          this.pnlPage3.Visible = false;
          base.PageTitle = "Preview";
          base.PageDescription = "Previews the first 50 records that will be returned.";

          this.Refresh();
          this.Cursor = Cursors.WaitCursor;
          // The preview is fetched each time page 4 is shown, using the file list and table chosen
          // on the earlier pages.
          this.grdPreview.DataSource = Helper.GetPreviewRecords(properties.FileList, properties.Table);
          GridHelper.ApplyApplicationStyle(this.grdPreview);
          this.Cursor = Cursors.Default;

          this.helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Read_DataFlex_Preview.htm");
          break;
      }
    }

    /// <summary>
    /// Asks Helper for the table schema with the chosen key index applied and hands it to the
    /// read-only schema editor; it runs when page 3 opens and after each combo change.
    /// </summary>
    private void RefreshPrimaryKey()
    {
      DataFlexReadProperties properties = base.Properties as DataFlexReadProperties;

      this.sedSchema.Schema = Helper.GetTableSchema(properties.FileList, properties.Table, properties.PrimaryKeyIndex);
    }

    /// <summary>
    /// Page 1 requires the typed path to name an existing file and warns if it does not; page 2
    /// requires a selected table; every other page passes.
    /// </summary>
    protected override bool ValidatePage()
    {
      switch (PageNumber)
      {
        case 1: //** Connection

          if (!File.Exists(this.txtFileList.Text))
          {
            MessageBox.Show(this, "Invalid File List. You must select an existing DataFlex Database File List.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false; 
          }

          break;
        case 2: //** Source
          if (dbvDatabase.SelectedItem == null)
          {
            return false;
          }
          break;
      }
      return true;
    }

    /// <summary>
    /// Opens the user guide at the topic for the current page, or at the general DataFlex read
    /// topic for any other page number.
    /// </summary>
    protected override void ShowHelp()
    {
      switch (base.PageNumber)
      {
        case 1:
          Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Read_DataFlex_Sel.htm"); //** Connection
          break;
        case 2:
          Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Read_DataFlex_Table.htm"); //** Source
          break;
        case 3:
          Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Read_DataFlex_Primary_Key.htm");
          break;
        case 4:
          Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Read_DataFlex_Preview.htm"); //** Preview
          break;
        default:
          Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Read_DataFlex.htm");
          break;
      }
    }

    //** Some changes to a page caused the entire wizard to become incomplete
    protected override void PageChanged()
    {
      base.PageChanged();

      // Only a change made on page 2, which is a table change, clears the key index, because an
      // index number refers to the indexes of the previously chosen table.
      if (PageNumber == 2)
      {
        DataFlexReadProperties properties = base.Properties as DataFlexReadProperties;
        properties.PrimaryKeyIndex = -1;
      }

    }

    private void butBrowseFileList_Click(object sender, System.EventArgs e)
    {
      this.ofdBrowse.Filter = "DataFlex Database File List (*.cfg;)|*.cfg";

      // Helper.LastLoadFolder is shared state: the dialog starts in the folder last used, and the
      // folder is updated after each accepted choice.
      if (Helper.LastLoadFolder != string.Empty)
      {
        this.ofdBrowse.InitialDirectory = Helper.LastLoadFolder;
      }

      if (this.ofdBrowse.ShowDialog(this) == DialogResult.OK)
      {
        // Outside DisplayPage the hold is off, so this runs txtFileList_TextChanged and stores the
        // path in FileList.
        this.txtFileList.Text = this.ofdBrowse.FileName;
        Helper.LastLoadFolder = Path.GetDirectoryName(this.ofdBrowse.FileName);
      }

      this.txtFileList.Focus();
    }

    /// <summary>
    /// Selects the whole text on entry so that typing replaces the existing path.
    /// </summary>
    private void Textbox_Enter(object sender, System.EventArgs e)
    {
      ((TextBox)sender).SelectAll();
    }

    private void txtFileList_TextChanged(object sender, System.EventArgs e)
    {
      if (!_holdUpdates)
      {
        DataFlexReadProperties properties = base.Properties as DataFlexReadProperties;
        // Each keystroke updates FileList; the path is checked for existence only in ValidatePage
        // when leaving page 1.
        properties.FileList = txtFileList.Text;

        this.PageChanged();
      }
    }

    private void dbvDatabase_SelectionChanged(object sender, System.EventArgs e)
    {
      if (!_holdUpdates)
      {
        // A cleared selection is ignored, so Table keeps the last chosen name.
        if (this.dbvDatabase.SelectedItem != null)
        {
          DataFlexReadProperties properties = base.Properties as DataFlexReadProperties;
          properties.Table = this.dbvDatabase.SelectedItem.Name;

          this.PageChanged();
        }
      }
    }

    private void cboPrimaryKeyIndex_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if (!_holdUpdates)
      {
        DataFlexReadProperties properties = base.Properties as DataFlexReadProperties;
        // Combo position 0, the no-key entry, maps back to -1; position 3 maps to index 2.
        properties.PrimaryKeyIndex = this.cboPrimaryKeyIndex.SelectedIndex - 1;

        this.RefreshPrimaryKey();
        this.PageChanged();
      }
    }
    #region InitializeComponent
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // Only a managed dispose releases the components container; the base cleanup runs in both
      // cases.
      if( disposing )
      {
        if (components != null) 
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
      this.pnlPage1 = new System.Windows.Forms.Panel();
      this.txtFileList = new System.Windows.Forms.TextBox();
      this.lblFileList = new System.Windows.Forms.Label();
      this.butBrowseFileList = new System.Windows.Forms.Button();
      this.ofdBrowse = new System.Windows.Forms.OpenFileDialog();
      this.pnlPage2 = new System.Windows.Forms.Panel();
      this.dbvDatabase = new Vallerio.DataSlave.UI.Controls.DatabaseView();
      this.pnlPage4 = new System.Windows.Forms.Panel();
      this.grdPreview = new System.Windows.Forms.DataGrid();
      this.pnlPage3 = new System.Windows.Forms.Panel();
      this.sedSchema = new Vallerio.DataSlave.UI.Controls.SchemaEditor2();
      this.cboPrimaryKeyIndex = new System.Windows.Forms.ComboBox();
      this.lblMessage = new System.Windows.Forms.Label();
      this.pnlPage1.SuspendLayout();
      this.pnlPage2.SuspendLayout();
      this.pnlPage4.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.grdPreview)).BeginInit();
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
      // pnlPage1
      // 
      this.pnlPage1.Controls.Add(this.txtFileList);
      this.pnlPage1.Controls.Add(this.lblFileList);
      this.pnlPage1.Controls.Add(this.butBrowseFileList);
      this.pnlPage1.Location = new System.Drawing.Point(0, 72);
      this.pnlPage1.Name = "pnlPage1";
      this.pnlPage1.Size = new System.Drawing.Size(520, 256);
      this.pnlPage1.TabIndex = 18;
      // 
      // txtFileList
      // 
      this.txtFileList.Location = new System.Drawing.Point(8, 24);
      this.txtFileList.Name = "txtFileList";
      this.txtFileList.Size = new System.Drawing.Size(480, 21);
      this.txtFileList.TabIndex = 14;
      this.txtFileList.Enter += new System.EventHandler(this.Textbox_Enter);
      this.txtFileList.TextChanged += new System.EventHandler(this.txtFileList_TextChanged);
      // 
      // lblFileList
      // 
      this.lblFileList.Location = new System.Drawing.Point(8, 8);
      this.lblFileList.Name = "lblFileList";
      this.lblFileList.Size = new System.Drawing.Size(178, 19);
      this.lblFileList.TabIndex = 13;
      this.lblFileList.Text = "DataFlex Database File List";
      // 
      // butBrowseFileList
      // 
      this.butBrowseFileList.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.butBrowseFileList.Location = new System.Drawing.Point(488, 24);
      this.butBrowseFileList.Name = "butBrowseFileList";
      this.butBrowseFileList.Size = new System.Drawing.Size(24, 20);
      this.butBrowseFileList.TabIndex = 15;
      this.butBrowseFileList.Text = "...";
      this.butBrowseFileList.Click += new System.EventHandler(this.butBrowseFileList_Click);
      // 
      // pnlPage2
      // 
      this.pnlPage2.Controls.Add(this.dbvDatabase);
      this.pnlPage2.Location = new System.Drawing.Point(0, 72);
      this.pnlPage2.Name = "pnlPage2";
      this.pnlPage2.Size = new System.Drawing.Size(520, 264);
      this.pnlPage2.TabIndex = 19;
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
      // 
      // pnlPage4
      // 
      this.pnlPage4.Controls.Add(this.grdPreview);
      this.pnlPage4.Location = new System.Drawing.Point(0, 72);
      this.pnlPage4.Name = "pnlPage4";
      this.pnlPage4.Size = new System.Drawing.Size(520, 264);
      this.pnlPage4.TabIndex = 20;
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
      // pnlPage3
      // 
      this.pnlPage3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
      | System.Windows.Forms.AnchorStyles.Left) 
      | System.Windows.Forms.AnchorStyles.Right)));
      this.pnlPage3.Controls.Add(this.sedSchema);
      this.pnlPage3.Controls.Add(this.cboPrimaryKeyIndex);
      this.pnlPage3.Controls.Add(this.lblMessage);
      this.pnlPage3.Location = new System.Drawing.Point(0, 72);
      this.pnlPage3.Name = "pnlPage3";
      this.pnlPage3.Size = new System.Drawing.Size(517, 263);
      this.pnlPage3.TabIndex = 21;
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
      this.sedSchema.Location = new System.Drawing.Point(12, 79);
      this.sedSchema.Name = "sedSchema";
      schemaTable1.TableName = "";
      this.sedSchema.Schema = schemaTable1;
      this.sedSchema.Size = new System.Drawing.Size(494, 174);
      this.sedSchema.TabIndex = 2;
      // 
      // cboPrimaryKeyIndex
      // 
      this.cboPrimaryKeyIndex.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboPrimaryKeyIndex.FormattingEnabled = true;
      this.cboPrimaryKeyIndex.Location = new System.Drawing.Point(12, 50);
      this.cboPrimaryKeyIndex.Name = "cboPrimaryKeyIndex";
      this.cboPrimaryKeyIndex.Size = new System.Drawing.Size(495, 23);
      this.cboPrimaryKeyIndex.TabIndex = 1;
      this.cboPrimaryKeyIndex.SelectedIndexChanged += new System.EventHandler(this.cboPrimaryKeyIndex_SelectedIndexChanged);
      // 
      // lblMessage
      // 
      this.lblMessage.Location = new System.Drawing.Point(12, 8);
      this.lblMessage.Name = "lblMessage";
      this.lblMessage.Size = new System.Drawing.Size(493, 40);
      this.lblMessage.TabIndex = 0;
      this.lblMessage.Text = "Please select an index to be used as the Primary Key for the table. Note that ind" +
          "ex 0 (RECORD_NUMBER) is not a good choice, but may be selected if required.";
      // 
      // DataFlexReadPropertiesWizard
      // 
      this.ClientSize = new System.Drawing.Size(518, 386);
      this.Controls.Add(this.pnlPage1);
      this.Controls.Add(this.pnlPage3);
      this.Controls.Add(this.pnlPage4);
      this.Controls.Add(this.pnlPage2);
      this.Name = "DataFlexReadPropertiesWizard";
      this.Controls.SetChildIndex(this.pnlHeader, 0);
      this.Controls.SetChildIndex(this.pnlFooter, 0);
      this.Controls.SetChildIndex(this.pnlPage2, 0);
      this.Controls.SetChildIndex(this.pnlPage4, 0);
      this.Controls.SetChildIndex(this.pnlPage3, 0);
      this.Controls.SetChildIndex(this.pnlPage1, 0);
      this.pnlPage1.ResumeLayout(false);
      this.pnlPage1.PerformLayout();
      this.pnlPage2.ResumeLayout(false);
      this.pnlPage4.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.grdPreview)).EndInit();
      this.pnlPage3.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
    #endregion
  }
}
