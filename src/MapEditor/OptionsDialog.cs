/*
 * Shows the editor's options on tabbed pages and writes each change into a caller-supplied
 * UserSettings object as soon as a control changes. The caller assigns UserSettings before showing
 * the dialog; its setter fills the controls, and every change event then writes the control's
 * value back through _userSettings. The reference folder follows a separate path: it is read from
 * Runtime.MachineSettings in the constructor, gates the OK button through a directory-existence
 * check, and is saved only in OnClosed after OK. The logging checkbox enables or disables its five
 * dependent controls.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Crownwood.DotNetMagic.Common;

using Vallerio;
using Vallerio.DataSlave;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.UI;

namespace Vallerio.DataSlave.MapEditor
{
	/// <summary>
	/// Options dialog. Most edits are written straight into the UserSettings object as they happen.
	/// Only the reference folder, which belongs to the machine settings, is held back until the
	/// dialog closes with OK.
	/// </summary>
	public class OptionsDialog : DataSlaveForm
	{
		/// <summary>
		/// Every change handler writes into this object, and the UserSettings setter reads from it
		/// to fill the controls.
		/// </summary>
		private UserSettings _userSettings;
		private Button butHelp;
		private Button butOK;
		private Button butCancel;
		private HelpProvider helpMain;
		private TabControl tabControl1;
		private TabPage pageStartup;
		private RadioButton optStartupStartPage;
		private RadioButton optStartupNothing;
		private RadioButton optStartupLastMap;
		private RadioButton optStartupNewMap;
		private TabPage pageFunctions;
		private CheckBox chkAutoShowProperties;
		private CheckBox chkPinnedByDefault;
		private RadioButton optExportDefaultExecute;
		private RadioButton optExportDefaultPrompt;
		private RadioButton optExportDefaultManual;
		private TabPage pageGeneral;
		private TextBox txtCompanyName;
		private Label lblCompanyName;
		private TextBox txtUserName;
		private Label lblUserName;
		private Label lblIdentityDescription;
		private TabPage pageFolder;
		private Button butReferenceFolder;
		private TextBox txtReferenceFolder;
		private Label lblReferenceFolder;
		private FolderBrowserDialog dirBrowser;
		private TabPage pageTheme;
		private Label lblThemeDescription;
		private RadioButton optOffice2007Blue;
		private RadioButton optOffice2007Silver;
		private RadioButton optOffice2007Black;
		private RadioButton optIDE2005;
		private RadioButton optOffice2003;
		private RadioButton optPlain;
		private TabPage pageLogging;
		private Button butBrowseLogFile;
		private TextBox txtLogFile;
		private CheckBox chkLogToFile;
		private CheckBox chkAppendLogFile;
		private SaveFileDialog sfdSaveAs;
		private CheckBox chkAutoExecute;
		private CheckBox chkAutoSizeData;
		private GroupBox grpIdentity;
		private GroupBox grpDefaultExportExecution;
		private GroupBox grpStartup;
		private CheckBox chkCheckForUpdates;
		private CheckBox chkUseMapFilename;
		private CheckBox chkAddTimestamp;

		public OptionsDialog()
		{
			// This must run first, because the lines below use controls that InitializeComponent
			// creates.
			InitializeComponent();

			// Assigning Text fires txtReferenceFolder_TextChanged. If the stored folder does not
			// exist, OK starts disabled.
			txtReferenceFolder.Text = Runtime.MachineSettings.ReferenceFolder;
			// When machine settings cannot be written, the folder is shown but cannot be changed.
			// OnClosed also skips saving it.
			if (!Runtime.MachineSettings.IsWritable)
			{
				butReferenceFolder.Enabled = false;
				txtReferenceFolder.ReadOnly = true;
			}

			// The Help button and the F1 help provider share one flag and one help file path. The
			// path is also built again in butHelp_Click, so keep the two in step.
			butHelp.Visible = Preferences.HelpEnabled;
            if (Preferences.HelpEnabled)
			{
				helpMain.HelpNamespace = Runtime.ApplicationFolder + @"\DS_User_Guide.chm";
				// With these settings, F1 anywhere in the dialog opens the Options.htm topic of
				// the help file set above.
				helpMain.SetHelpKeyword(this,"Options.htm");

				helpMain.SetHelpNavigator(this,System.Windows.Forms.HelpNavigator.Topic);
			}
		}

		/// <summary>
		/// Builds the six tab pages and connects each control's change event to its handler below.
		/// OK and Cancel carry DialogResult values, so clicking either closes the modal dialog with
		/// that result. AcceptButton and CancelButton map Enter and Esc to them. The logging
		/// sub-controls start disabled.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsDialog));
			this.butHelp = new System.Windows.Forms.Button();
			this.butOK = new System.Windows.Forms.Button();
			this.butCancel = new System.Windows.Forms.Button();
			this.helpMain = new System.Windows.Forms.HelpProvider();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.pageGeneral = new System.Windows.Forms.TabPage();
			this.chkAutoSizeData = new System.Windows.Forms.CheckBox();
			this.grpIdentity = new System.Windows.Forms.GroupBox();
			this.lblIdentityDescription = new System.Windows.Forms.Label();
			this.txtCompanyName = new System.Windows.Forms.TextBox();
			this.lblUserName = new System.Windows.Forms.Label();
			this.lblCompanyName = new System.Windows.Forms.Label();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.pageStartup = new System.Windows.Forms.TabPage();
			this.chkCheckForUpdates = new System.Windows.Forms.CheckBox();
			this.grpStartup = new System.Windows.Forms.GroupBox();
			this.optStartupStartPage = new System.Windows.Forms.RadioButton();
			this.optStartupNewMap = new System.Windows.Forms.RadioButton();
			this.optStartupNothing = new System.Windows.Forms.RadioButton();
			this.optStartupLastMap = new System.Windows.Forms.RadioButton();
			this.pageFunctions = new System.Windows.Forms.TabPage();
			this.grpDefaultExportExecution = new System.Windows.Forms.GroupBox();
			this.optExportDefaultManual = new System.Windows.Forms.RadioButton();
			this.optExportDefaultPrompt = new System.Windows.Forms.RadioButton();
			this.optExportDefaultExecute = new System.Windows.Forms.RadioButton();
			this.chkAutoExecute = new System.Windows.Forms.CheckBox();
			this.chkPinnedByDefault = new System.Windows.Forms.CheckBox();
			this.chkAutoShowProperties = new System.Windows.Forms.CheckBox();
			this.pageFolder = new System.Windows.Forms.TabPage();
			this.butReferenceFolder = new System.Windows.Forms.Button();
			this.txtReferenceFolder = new System.Windows.Forms.TextBox();
			this.lblReferenceFolder = new System.Windows.Forms.Label();
			this.pageTheme = new System.Windows.Forms.TabPage();
			this.optOffice2007Blue = new System.Windows.Forms.RadioButton();
			this.optOffice2007Silver = new System.Windows.Forms.RadioButton();
			this.optOffice2007Black = new System.Windows.Forms.RadioButton();
			this.optIDE2005 = new System.Windows.Forms.RadioButton();
			this.optOffice2003 = new System.Windows.Forms.RadioButton();
			this.optPlain = new System.Windows.Forms.RadioButton();
			this.lblThemeDescription = new System.Windows.Forms.Label();
			this.pageLogging = new System.Windows.Forms.TabPage();
			this.chkUseMapFilename = new System.Windows.Forms.CheckBox();
			this.chkAddTimestamp = new System.Windows.Forms.CheckBox();
			this.chkAppendLogFile = new System.Windows.Forms.CheckBox();
			this.butBrowseLogFile = new System.Windows.Forms.Button();
			this.txtLogFile = new System.Windows.Forms.TextBox();
			this.chkLogToFile = new System.Windows.Forms.CheckBox();
			this.dirBrowser = new System.Windows.Forms.FolderBrowserDialog();
			this.sfdSaveAs = new System.Windows.Forms.SaveFileDialog();
			this.tabControl1.SuspendLayout();
			this.pageGeneral.SuspendLayout();
			this.grpIdentity.SuspendLayout();
			this.pageStartup.SuspendLayout();
			this.grpStartup.SuspendLayout();
			this.pageFunctions.SuspendLayout();
			this.grpDefaultExportExecution.SuspendLayout();
			this.pageFolder.SuspendLayout();
			this.pageTheme.SuspendLayout();
			this.pageLogging.SuspendLayout();
			this.SuspendLayout();
			// 
			// butHelp
			// 
			this.butHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butHelp.Location = new System.Drawing.Point(143, 235);
			this.butHelp.Name = "butHelp";
			this.butHelp.Size = new System.Drawing.Size(75, 23);
			this.butHelp.TabIndex = 1;
			this.butHelp.Text = "&Help";
			this.butHelp.Click += new System.EventHandler(this.butHelp_Click);
			// 
			// butOK
			// 
			this.butOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.butOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butOK.Location = new System.Drawing.Point(224, 235);
			this.butOK.Name = "butOK";
			this.butOK.Size = new System.Drawing.Size(75, 23);
			this.butOK.TabIndex = 2;
			this.butOK.Text = "&OK";
			// 
			// butCancel
			// 
			this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.butCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butCancel.Location = new System.Drawing.Point(305, 235);
			this.butCancel.Name = "butCancel";
			this.butCancel.Size = new System.Drawing.Size(75, 23);
			this.butCancel.TabIndex = 3;
			this.butCancel.Text = "&Cancel";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.pageGeneral);
			this.tabControl1.Controls.Add(this.pageStartup);
			this.tabControl1.Controls.Add(this.pageFunctions);
			this.tabControl1.Controls.Add(this.pageFolder);
			this.tabControl1.Controls.Add(this.pageTheme);
			this.tabControl1.Controls.Add(this.pageLogging);
			this.tabControl1.Location = new System.Drawing.Point(3, 1);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(381, 224);
			this.tabControl1.TabIndex = 0;
			// 
			// pageGeneral
			// 
			this.pageGeneral.Controls.Add(this.chkAutoSizeData);
			this.pageGeneral.Controls.Add(this.grpIdentity);
			this.pageGeneral.Location = new System.Drawing.Point(4, 24);
			this.pageGeneral.Name = "pageGeneral";
			this.pageGeneral.Size = new System.Drawing.Size(373, 196);
			this.pageGeneral.TabIndex = 2;
			this.pageGeneral.Text = "General";
			this.pageGeneral.UseVisualStyleBackColor = true;
			// 
			// chkAutoSizeData
			// 
			this.chkAutoSizeData.AutoSize = true;
			this.chkAutoSizeData.Location = new System.Drawing.Point(11, 131);
			this.chkAutoSizeData.Name = "chkAutoSizeData";
			this.chkAutoSizeData.Size = new System.Drawing.Size(146, 19);
			this.chkAutoSizeData.TabIndex = 6;
			this.chkAutoSizeData.Text = "Auto-size data tables?";
			this.chkAutoSizeData.UseVisualStyleBackColor = true;
			this.chkAutoSizeData.CheckedChanged += new System.EventHandler(this.chkAutoSizeData_CheckedChanged);
			// 
			// grpIdentity
			// 
			this.grpIdentity.BackColor = System.Drawing.Color.Transparent;
			this.grpIdentity.Controls.Add(this.lblIdentityDescription);
			this.grpIdentity.Controls.Add(this.txtCompanyName);
			this.grpIdentity.Controls.Add(this.lblUserName);
			this.grpIdentity.Controls.Add(this.lblCompanyName);
			this.grpIdentity.Controls.Add(this.txtUserName);
			this.grpIdentity.Location = new System.Drawing.Point(11, 3);
			this.grpIdentity.Name = "grpIdentity";
			this.grpIdentity.Size = new System.Drawing.Size(350, 122);
			this.grpIdentity.TabIndex = 5;
			this.grpIdentity.TabStop = false;
			this.grpIdentity.Text = "Identity";
			// 
			// lblIdentityDescription
			// 
			this.lblIdentityDescription.Location = new System.Drawing.Point(12, 17);
			this.lblIdentityDescription.Name = "lblIdentityDescription";
			this.lblIdentityDescription.Size = new System.Drawing.Size(332, 34);
			this.lblIdentityDescription.TabIndex = 0;
			this.lblIdentityDescription.Text = "Enter the name of a user and company that will be saved against new maps by defa" +
				"ult.";
			// 
			// txtCompanyName
			// 
			this.txtCompanyName.Location = new System.Drawing.Point(96, 86);
			this.txtCompanyName.Name = "txtCompanyName";
			this.txtCompanyName.Size = new System.Drawing.Size(248, 21);
			this.txtCompanyName.TabIndex = 4;
			this.txtCompanyName.TextChanged += new System.EventHandler(this.txtCompanyName_TextChanged);
			this.txtCompanyName.Enter += new System.EventHandler(this.txtGeneric_Entered);
			// 
			// lblUserName
			// 
			this.lblUserName.AutoSize = true;
			this.lblUserName.Location = new System.Drawing.Point(12, 62);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(33, 15);
			this.lblUserName.TabIndex = 1;
			this.lblUserName.Text = "User";
			// 
			// lblCompanyName
			// 
			this.lblCompanyName.AutoSize = true;
			this.lblCompanyName.Location = new System.Drawing.Point(12, 89);
			this.lblCompanyName.Name = "lblCompanyName";
			this.lblCompanyName.Size = new System.Drawing.Size(59, 15);
			this.lblCompanyName.TabIndex = 3;
			this.lblCompanyName.Text = "Company";
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new System.Drawing.Point(96, 59);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new System.Drawing.Size(248, 21);
			this.txtUserName.TabIndex = 2;
			this.txtUserName.TextChanged += new System.EventHandler(this.txtUserName_TextChanged);
			this.txtUserName.Enter += new System.EventHandler(this.txtGeneric_Entered);
			// 
			// pageStartup
			// 
			this.pageStartup.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.pageStartup.Controls.Add(this.chkCheckForUpdates);
			this.pageStartup.Controls.Add(this.grpStartup);
			this.pageStartup.Location = new System.Drawing.Point(4, 22);
			this.pageStartup.Name = "pageStartup";
			this.pageStartup.Size = new System.Drawing.Size(373, 198);
			this.pageStartup.TabIndex = 0;
			this.pageStartup.Text = "Startup";
			this.pageStartup.UseVisualStyleBackColor = true;
			// 
			// chkCheckForUpdates
			// 
			this.chkCheckForUpdates.AutoSize = true;
			this.chkCheckForUpdates.BackColor = System.Drawing.Color.Transparent;
			this.chkCheckForUpdates.Location = new System.Drawing.Point(8, 137);
			this.chkCheckForUpdates.Name = "chkCheckForUpdates";
			this.chkCheckForUpdates.Size = new System.Drawing.Size(159, 19);
			this.chkCheckForUpdates.TabIndex = 8;
			this.chkCheckForUpdates.Text = "Check Web for updates?";
			this.chkCheckForUpdates.UseVisualStyleBackColor = false;
			this.chkCheckForUpdates.CheckedChanged += new System.EventHandler(this.chkCheckForUpdates_CheckedChanged);
			// 
			// grpStartup
			// 
			this.grpStartup.BackColor = System.Drawing.Color.Transparent;
			this.grpStartup.Controls.Add(this.optStartupStartPage);
			this.grpStartup.Controls.Add(this.optStartupNewMap);
			this.grpStartup.Controls.Add(this.optStartupNothing);
			this.grpStartup.Controls.Add(this.optStartupLastMap);
			this.grpStartup.Location = new System.Drawing.Point(8, 3);
			this.grpStartup.Name = "grpStartup";
			this.grpStartup.Size = new System.Drawing.Size(352, 128);
			this.grpStartup.TabIndex = 1;
			this.grpStartup.TabStop = false;
			this.grpStartup.Text = "On start-up take the following action";
			// 
			// optStartupStartPage
			// 
			this.optStartupStartPage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optStartupStartPage.Location = new System.Drawing.Point(8, 19);
			this.optStartupStartPage.Name = "optStartupStartPage";
			this.optStartupStartPage.Size = new System.Drawing.Size(192, 24);
			this.optStartupStartPage.TabIndex = 0;
			this.optStartupStartPage.Text = "Show the start page";
			this.optStartupStartPage.CheckedChanged += new System.EventHandler(this.optStartupStartPage_CheckedChanged);
			// 
			// optStartupNewMap
			// 
			this.optStartupNewMap.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optStartupNewMap.Location = new System.Drawing.Point(8, 43);
			this.optStartupNewMap.Name = "optStartupNewMap";
			this.optStartupNewMap.Size = new System.Drawing.Size(192, 24);
			this.optStartupNewMap.TabIndex = 1;
			this.optStartupNewMap.Text = "Open a new map";
			this.optStartupNewMap.CheckedChanged += new System.EventHandler(this.optStartupNewMap_CheckedChanged);
			// 
			// optStartupNothing
			// 
			this.optStartupNothing.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optStartupNothing.Location = new System.Drawing.Point(8, 91);
			this.optStartupNothing.Name = "optStartupNothing";
			this.optStartupNothing.Size = new System.Drawing.Size(192, 24);
			this.optStartupNothing.TabIndex = 3;
			this.optStartupNothing.Text = "Take no action";
			this.optStartupNothing.CheckedChanged += new System.EventHandler(this.optStartupNothing_CheckedChanged);
			// 
			// optStartupLastMap
			// 
			this.optStartupLastMap.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optStartupLastMap.Location = new System.Drawing.Point(8, 67);
			this.optStartupLastMap.Name = "optStartupLastMap";
			this.optStartupLastMap.Size = new System.Drawing.Size(192, 24);
			this.optStartupLastMap.TabIndex = 2;
			this.optStartupLastMap.Text = "Open the last map worked on";
			this.optStartupLastMap.CheckedChanged += new System.EventHandler(this.optStartupLastMap_CheckedChanged);
			// 
			// pageFunctions
			// 
			this.pageFunctions.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.pageFunctions.Controls.Add(this.grpDefaultExportExecution);
			this.pageFunctions.Controls.Add(this.chkAutoExecute);
			this.pageFunctions.Controls.Add(this.chkPinnedByDefault);
			this.pageFunctions.Controls.Add(this.chkAutoShowProperties);
			this.pageFunctions.Location = new System.Drawing.Point(4, 22);
			this.pageFunctions.Name = "pageFunctions";
			this.pageFunctions.Size = new System.Drawing.Size(373, 198);
			this.pageFunctions.TabIndex = 1;
			this.pageFunctions.Text = "Functions";
			this.pageFunctions.UseVisualStyleBackColor = true;
			// 
			// grpDefaultExportExecution
			// 
			this.grpDefaultExportExecution.BackColor = System.Drawing.Color.Transparent;
			this.grpDefaultExportExecution.Controls.Add(this.optExportDefaultManual);
			this.grpDefaultExportExecution.Controls.Add(this.optExportDefaultPrompt);
			this.grpDefaultExportExecution.Controls.Add(this.optExportDefaultExecute);
			this.grpDefaultExportExecution.Location = new System.Drawing.Point(8, 88);
			this.grpDefaultExportExecution.Name = "grpDefaultExportExecution";
			this.grpDefaultExportExecution.Size = new System.Drawing.Size(350, 100);
			this.grpDefaultExportExecution.TabIndex = 4;
			this.grpDefaultExportExecution.TabStop = false;
			this.grpDefaultExportExecution.Text = "Export function default execution mode?";
			// 
			// optExportDefaultManual
			// 
			this.optExportDefaultManual.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optExportDefaultManual.Location = new System.Drawing.Point(6, 67);
			this.optExportDefaultManual.Name = "optExportDefaultManual";
			this.optExportDefaultManual.Size = new System.Drawing.Size(72, 24);
			this.optExportDefaultManual.TabIndex = 2;
			this.optExportDefaultManual.Text = "Manual";
			this.optExportDefaultManual.CheckedChanged += new System.EventHandler(this.optExportDefaultManual_CheckedChanged);
			// 
			// optExportDefaultPrompt
			// 
			this.optExportDefaultPrompt.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optExportDefaultPrompt.Location = new System.Drawing.Point(6, 43);
			this.optExportDefaultPrompt.Name = "optExportDefaultPrompt";
			this.optExportDefaultPrompt.Size = new System.Drawing.Size(72, 24);
			this.optExportDefaultPrompt.TabIndex = 1;
			this.optExportDefaultPrompt.Text = "Prompt";
			this.optExportDefaultPrompt.CheckedChanged += new System.EventHandler(this.optExportDefaultPrompt_CheckedChanged);
			// 
			// optExportDefaultExecute
			// 
			this.optExportDefaultExecute.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optExportDefaultExecute.Location = new System.Drawing.Point(6, 19);
			this.optExportDefaultExecute.Name = "optExportDefaultExecute";
			this.optExportDefaultExecute.Size = new System.Drawing.Size(72, 24);
			this.optExportDefaultExecute.TabIndex = 0;
			this.optExportDefaultExecute.Text = "Execute";
			this.optExportDefaultExecute.CheckedChanged += new System.EventHandler(this.optExportDefaultExecute_CheckedChanged);
			// 
			// chkAutoExecute
			// 
			this.chkAutoExecute.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.chkAutoExecute.BackColor = System.Drawing.Color.Transparent;
			this.chkAutoExecute.Location = new System.Drawing.Point(8, 57);
			this.chkAutoExecute.Name = "chkAutoExecute";
			this.chkAutoExecute.Size = new System.Drawing.Size(321, 24);
			this.chkAutoExecute.TabIndex = 3;
			this.chkAutoExecute.Text = "Automatically execute function after a property change?";
			this.chkAutoExecute.UseVisualStyleBackColor = false;
			this.chkAutoExecute.CheckedChanged += new System.EventHandler(this.chkAutoExecute_CheckedChanged);
			// 
			// chkPinnedByDefault
			// 
			this.chkPinnedByDefault.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.chkPinnedByDefault.BackColor = System.Drawing.Color.Transparent;
			this.chkPinnedByDefault.Location = new System.Drawing.Point(8, 32);
			this.chkPinnedByDefault.Name = "chkPinnedByDefault";
			this.chkPinnedByDefault.Size = new System.Drawing.Size(232, 24);
			this.chkPinnedByDefault.TabIndex = 1;
			this.chkPinnedByDefault.Text = "New functions are pinned by default?";
			this.chkPinnedByDefault.UseVisualStyleBackColor = false;
			this.chkPinnedByDefault.CheckedChanged += new System.EventHandler(this.chkPinnedByDefault_CheckedChanged);
			// 
			// chkAutoShowProperties
			// 
			this.chkAutoShowProperties.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.chkAutoShowProperties.BackColor = System.Drawing.Color.Transparent;
			this.chkAutoShowProperties.Location = new System.Drawing.Point(8, 8);
			this.chkAutoShowProperties.Name = "chkAutoShowProperties";
			this.chkAutoShowProperties.Size = new System.Drawing.Size(335, 24);
			this.chkAutoShowProperties.TabIndex = 0;
			this.chkAutoShowProperties.Text = "Automatically show the property pages for new functions?";
			this.chkAutoShowProperties.UseVisualStyleBackColor = false;
			this.chkAutoShowProperties.CheckedChanged += new System.EventHandler(this.chkAutoShowProperties_CheckedChanged);
			// 
			// pageFolder
			// 
			this.pageFolder.Controls.Add(this.butReferenceFolder);
			this.pageFolder.Controls.Add(this.txtReferenceFolder);
			this.pageFolder.Controls.Add(this.lblReferenceFolder);
			this.pageFolder.Location = new System.Drawing.Point(4, 22);
			this.pageFolder.Name = "pageFolder";
			this.pageFolder.Size = new System.Drawing.Size(373, 198);
			this.pageFolder.TabIndex = 3;
			this.pageFolder.Text = "Folders";
			this.pageFolder.UseVisualStyleBackColor = true;
			// 
			// butReferenceFolder
			// 
			this.butReferenceFolder.Location = new System.Drawing.Point(337, 31);
			this.butReferenceFolder.Name = "butReferenceFolder";
			this.butReferenceFolder.Size = new System.Drawing.Size(26, 21);
			this.butReferenceFolder.TabIndex = 3;
			this.butReferenceFolder.Text = "...";
			this.butReferenceFolder.UseVisualStyleBackColor = true;
			this.butReferenceFolder.Click += new System.EventHandler(this.butReferenceFolder_Click);
			// 
			// txtReferenceFolder
			// 
			this.txtReferenceFolder.Location = new System.Drawing.Point(15, 31);
			this.txtReferenceFolder.Name = "txtReferenceFolder";
			this.txtReferenceFolder.Size = new System.Drawing.Size(316, 21);
			this.txtReferenceFolder.TabIndex = 2;
			this.txtReferenceFolder.TextChanged += new System.EventHandler(this.txtReferenceFolder_TextChanged);
			this.txtReferenceFolder.Enter += new System.EventHandler(this.txtGeneric_Entered);
			// 
			// lblReferenceFolder
			// 
			this.lblReferenceFolder.Location = new System.Drawing.Point(12, 11);
			this.lblReferenceFolder.Name = "lblReferenceFolder";
			this.lblReferenceFolder.Size = new System.Drawing.Size(332, 20);
			this.lblReferenceFolder.TabIndex = 1;
			this.lblReferenceFolder.Text = "Folder that contains system reference data:";
			// 
			// pageTheme
			// 
			this.pageTheme.Controls.Add(this.optOffice2007Blue);
			this.pageTheme.Controls.Add(this.optOffice2007Silver);
			this.pageTheme.Controls.Add(this.optOffice2007Black);
			this.pageTheme.Controls.Add(this.optIDE2005);
			this.pageTheme.Controls.Add(this.optOffice2003);
			this.pageTheme.Controls.Add(this.optPlain);
			this.pageTheme.Controls.Add(this.lblThemeDescription);
			this.pageTheme.Location = new System.Drawing.Point(4, 22);
			this.pageTheme.Name = "pageTheme";
			this.pageTheme.Size = new System.Drawing.Size(373, 198);
			this.pageTheme.TabIndex = 4;
			this.pageTheme.Text = "Theme";
			this.pageTheme.UseVisualStyleBackColor = true;
			// 
			// optOffice2007Blue
			// 
			this.optOffice2007Blue.AutoSize = true;
			this.optOffice2007Blue.Location = new System.Drawing.Point(27, 147);
			this.optOffice2007Blue.Name = "optOffice2007Blue";
			this.optOffice2007Blue.Size = new System.Drawing.Size(144, 19);
			this.optOffice2007Blue.TabIndex = 8;
			this.optOffice2007Blue.TabStop = true;
			this.optOffice2007Blue.Text = "MS Office 2007 - Blue";
			this.optOffice2007Blue.UseVisualStyleBackColor = true;
			this.optOffice2007Blue.CheckedChanged += new System.EventHandler(this.optOffice2007Blue_CheckedChanged);
			// 
			// optOffice2007Silver
			// 
			this.optOffice2007Silver.AutoSize = true;
			this.optOffice2007Silver.Location = new System.Drawing.Point(27, 124);
			this.optOffice2007Silver.Name = "optOffice2007Silver";
			this.optOffice2007Silver.Size = new System.Drawing.Size(149, 19);
			this.optOffice2007Silver.TabIndex = 7;
			this.optOffice2007Silver.TabStop = true;
			this.optOffice2007Silver.Text = "MS Office 2007 - Silver";
			this.optOffice2007Silver.UseVisualStyleBackColor = true;
			this.optOffice2007Silver.CheckedChanged += new System.EventHandler(this.optOffice2007Silver_CheckedChanged);
			// 
			// optOffice2007Black
			// 
			this.optOffice2007Black.AutoSize = true;
			this.optOffice2007Black.Location = new System.Drawing.Point(27, 101);
			this.optOffice2007Black.Name = "optOffice2007Black";
			this.optOffice2007Black.Size = new System.Drawing.Size(149, 19);
			this.optOffice2007Black.TabIndex = 6;
			this.optOffice2007Black.TabStop = true;
			this.optOffice2007Black.Text = "MS Office 2007 - Black";
			this.optOffice2007Black.UseVisualStyleBackColor = true;
			this.optOffice2007Black.CheckedChanged += new System.EventHandler(this.optOffice2007Black_CheckedChanged);
			// 
			// optIDE2005
			// 
			this.optIDE2005.AutoSize = true;
			this.optIDE2005.Location = new System.Drawing.Point(27, 78);
			this.optIDE2005.Name = "optIDE2005";
			this.optIDE2005.Size = new System.Drawing.Size(76, 19);
			this.optIDE2005.TabIndex = 5;
			this.optIDE2005.TabStop = true;
			this.optIDE2005.Text = "IDE 2005";
			this.optIDE2005.UseVisualStyleBackColor = true;
			this.optIDE2005.CheckedChanged += new System.EventHandler(this.optIDE2005_CheckedChanged);
			// 
			// optOffice2003
			// 
			this.optOffice2003.AutoSize = true;
			this.optOffice2003.Location = new System.Drawing.Point(27, 55);
			this.optOffice2003.Name = "optOffice2003";
			this.optOffice2003.Size = new System.Drawing.Size(109, 19);
			this.optOffice2003.TabIndex = 4;
			this.optOffice2003.TabStop = true;
			this.optOffice2003.Text = "MS Office 2003";
			this.optOffice2003.UseVisualStyleBackColor = true;
			this.optOffice2003.CheckedChanged += new System.EventHandler(this.optOffice2003_CheckedChanged);
			// 
			// optPlain
			// 
			this.optPlain.AutoSize = true;
			this.optPlain.Location = new System.Drawing.Point(27, 32);
			this.optPlain.Name = "optPlain";
			this.optPlain.Size = new System.Drawing.Size(53, 19);
			this.optPlain.TabIndex = 3;
			this.optPlain.TabStop = true;
			this.optPlain.Text = "Plain";
			this.optPlain.UseVisualStyleBackColor = true;
			this.optPlain.CheckedChanged += new System.EventHandler(this.optPlain_CheckedChanged);
			// 
			// lblThemeDescription
			// 
			this.lblThemeDescription.Location = new System.Drawing.Point(12, 11);
			this.lblThemeDescription.Name = "lblThemeDescription";
			this.lblThemeDescription.Size = new System.Drawing.Size(332, 20);
			this.lblThemeDescription.TabIndex = 2;
			this.lblThemeDescription.Text = "Select a theme for the application:";
			// 
			// pageLogging
			// 
			this.pageLogging.Controls.Add(this.chkUseMapFilename);
			this.pageLogging.Controls.Add(this.chkAddTimestamp);
			this.pageLogging.Controls.Add(this.chkAppendLogFile);
			this.pageLogging.Controls.Add(this.butBrowseLogFile);
			this.pageLogging.Controls.Add(this.txtLogFile);
			this.pageLogging.Controls.Add(this.chkLogToFile);
			this.pageLogging.Location = new System.Drawing.Point(4, 24);
			this.pageLogging.Name = "pageLogging";
			this.pageLogging.Padding = new System.Windows.Forms.Padding(3);
			this.pageLogging.Size = new System.Drawing.Size(373, 196);
			this.pageLogging.TabIndex = 5;
			this.pageLogging.Text = "Logging";
			this.pageLogging.UseVisualStyleBackColor = true;
			// 
			// chkUseMapFilename
			// 
			this.chkUseMapFilename.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.chkUseMapFilename.Enabled = false;
			this.chkUseMapFilename.Location = new System.Drawing.Point(24, 125);
			this.chkUseMapFilename.Name = "chkUseMapFilename";
			this.chkUseMapFilename.Size = new System.Drawing.Size(339, 24);
			this.chkUseMapFilename.TabIndex = 8;
			this.chkUseMapFilename.Text = "Replace log filename with map filename?";
			this.chkUseMapFilename.CheckedChanged += new System.EventHandler(this.chkUseMapFilename_CheckedChanged);
			// 
			// chkAddTimestamp
			// 
			this.chkAddTimestamp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.chkAddTimestamp.Enabled = false;
			this.chkAddTimestamp.Location = new System.Drawing.Point(24, 95);
			this.chkAddTimestamp.Name = "chkAddTimestamp";
			this.chkAddTimestamp.Size = new System.Drawing.Size(248, 24);
			this.chkAddTimestamp.TabIndex = 7;
			this.chkAddTimestamp.Text = "Add timestamp to log filename?";
			this.chkAddTimestamp.CheckedChanged += new System.EventHandler(this.chkAddTimestamp_CheckedChanged);
			// 
			// chkAppendLogFile
			// 
			this.chkAppendLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.chkAppendLogFile.Enabled = false;
			this.chkAppendLogFile.Location = new System.Drawing.Point(24, 65);
			this.chkAppendLogFile.Name = "chkAppendLogFile";
			this.chkAppendLogFile.Size = new System.Drawing.Size(248, 24);
			this.chkAppendLogFile.TabIndex = 6;
			this.chkAppendLogFile.Text = "Append output to end of existing log file?";
			this.chkAppendLogFile.CheckedChanged += new System.EventHandler(this.chkAppendLogFile_CheckedChanged);
			// 
			// butBrowseLogFile
			// 
			this.butBrowseLogFile.Enabled = false;
			this.butBrowseLogFile.Location = new System.Drawing.Point(339, 38);
			this.butBrowseLogFile.Name = "butBrowseLogFile";
			this.butBrowseLogFile.Size = new System.Drawing.Size(26, 21);
			this.butBrowseLogFile.TabIndex = 5;
			this.butBrowseLogFile.Text = "...";
			this.butBrowseLogFile.UseVisualStyleBackColor = true;
			this.butBrowseLogFile.Click += new System.EventHandler(this.butBrowseLogFile_Click);
			// 
			// txtLogFile
			// 
			this.txtLogFile.Enabled = false;
			this.txtLogFile.Location = new System.Drawing.Point(24, 38);
			this.txtLogFile.Name = "txtLogFile";
			this.txtLogFile.Size = new System.Drawing.Size(309, 21);
			this.txtLogFile.TabIndex = 4;
			this.txtLogFile.TextChanged += new System.EventHandler(this.txtLogFile_TextChanged);
			// 
			// chkLogToFile
			// 
			this.chkLogToFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.chkLogToFile.Location = new System.Drawing.Point(8, 8);
			this.chkLogToFile.Name = "chkLogToFile";
			this.chkLogToFile.Size = new System.Drawing.Size(344, 24);
			this.chkLogToFile.TabIndex = 1;
			this.chkLogToFile.Text = "Log execution output to disk?";
			this.chkLogToFile.CheckedChanged += new System.EventHandler(this.chkLogToFile_CheckedChanged);
			// 
			// OptionsDialog
			// 
			this.AcceptButton = this.butOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.butCancel;
			this.ClientSize = new System.Drawing.Size(386, 270);
			this.ControlBox = false;
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.butHelp);
			this.Controls.Add(this.butOK);
			this.Controls.Add(this.butCancel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "OptionsDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.tabControl1.ResumeLayout(false);
			this.pageGeneral.ResumeLayout(false);
			this.pageGeneral.PerformLayout();
			this.grpIdentity.ResumeLayout(false);
			this.grpIdentity.PerformLayout();
			this.pageStartup.ResumeLayout(false);
			this.pageStartup.PerformLayout();
			this.grpStartup.ResumeLayout(false);
			this.pageFunctions.ResumeLayout(false);
			this.grpDefaultExportExecution.ResumeLayout(false);
			this.pageFolder.ResumeLayout(false);
			this.pageFolder.PerformLayout();
			this.pageTheme.ResumeLayout(false);
			this.pageTheme.PerformLayout();
			this.pageLogging.ResumeLayout(false);
			this.pageLogging.PerformLayout();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Set this before the dialog is shown. Every change handler writes through _userSettings,
		/// so a handler that fires while it is null would throw.
		/// </summary>
		public UserSettings UserSettings
		{
			// Returns null until the setter has run.
			get {return _userSettings;}
			set
			{
				// This must be assigned before the controls are filled. Setting Checked or Text
				// below fires the change handlers, which write the same values back into this
				// object.
				_userSettings = value;

				// A value with no matching case leaves every option in the group unchecked, and
				// the stored value stays as it is.
				switch (_userSettings.StartupAction)
				{
					case UserSettings.StartupActions.NewMap:
						optStartupNewMap.Checked = true;
						break;
					case UserSettings.StartupActions.OpenLastMap:
						optStartupLastMap.Checked = true;
						break;
					case UserSettings.StartupActions.Nothing:
						optStartupNothing.Checked = true;
						break;
					case UserSettings.StartupActions.ShowStartPage:
						optStartupStartPage.Checked = true;
						break;
				}

				// Each of these assignments fires a handler only when the value differs from the
				// control's current state.
				chkAutoShowProperties.Checked = _userSettings.AutoShowProperties;
				chkPinnedByDefault.Checked    = _userSettings.PinnedByDefault;
				chkAutoExecute.Checked        = _userSettings.AutoExecute;

				switch (_userSettings.ExportDefaultMode)
				{
					case ExecutionModes.AutoExecute:
						optExportDefaultExecute.Checked = true;
						break;
					case ExecutionModes.PromptExecute:
						optExportDefaultPrompt.Checked = true;
						break;
					case ExecutionModes.ManualExecute:
						optExportDefaultManual.Checked = true;
						break;
				}

				txtUserName.Text    = _userSettings.UserName;
				txtCompanyName.Text = _userSettings.CompanyName;

				chkAutoSizeData.Checked = _userSettings.AutoSizeData;
				chkCheckForUpdates.Checked = _userSettings.CheckForUpdates;

				switch (_userSettings.Theme)
				{
					case VisualStyle.Plain:
						optPlain.Checked = true;
						break;
					case VisualStyle.Office2003:
						optOffice2003.Checked = true;
						break;
					case VisualStyle.IDE2005:
						optIDE2005.Checked = true;
						break;
					case VisualStyle.Office2007Black:
						optOffice2007Black.Checked = true;
						break;
					case VisualStyle.Office2007Silver:
						optOffice2007Silver.Checked = true;
						break;
					case VisualStyle.Office2007Blue:
						optOffice2007Blue.Checked = true;
						break;
				}

				// This is set before the other logging fields, so its handler enables or disables
				// their controls first. If the box is already unchecked and LogToDisk is false, no
				// event fires, and the designer's disabled state remains.
				chkLogToFile.Checked     = _userSettings.LogToDisk;
				txtLogFile.Text          = _userSettings.LogFile;
				chkAppendLogFile.Checked = _userSettings.LogAppend;
				chkAddTimestamp.Checked  = _userSettings.LogAddTimestamp;
				chkUseMapFilename.Checked= _userSettings.LogUseMapFilename;
			}
		}

		/// <summary>
		/// Uses the same file and topic as the F1 provider. The button is visible only when
		/// Preferences.HelpEnabled is true.
		/// </summary>
		private void butHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this,Runtime.ApplicationFolder+ @"\DS_User_Guide.chm",System.Windows.Forms.HelpNavigator.Topic,"Options.htm");
		}

		/// <summary>
		/// The Checked test matters here. Choosing another option also raises this event as the
		/// option unchecks, and without the test that event would overwrite the new StartupAction
		/// with NewMap.
		/// </summary>
		private void optStartupNewMap_CheckedChanged(object sender, System.EventArgs e)
		{
			if (optStartupNewMap.Checked)
				_userSettings.StartupAction = UserSettings.StartupActions.NewMap;
		}

		private void optStartupLastMap_CheckedChanged(object sender, System.EventArgs e)
		{
			if (optStartupLastMap.Checked)
				_userSettings.StartupAction = UserSettings.StartupActions.OpenLastMap;
		}

		private void optStartupNothing_CheckedChanged(object sender, System.EventArgs e)
		{
			if (optStartupNothing.Checked)
				_userSettings.StartupAction = UserSettings.StartupActions.Nothing;
		}

		private void optStartupStartPage_CheckedChanged(object sender, System.EventArgs e)
		{
			if (optStartupStartPage.Checked)
				_userSettings.StartupAction = UserSettings.StartupActions.ShowStartPage;
		}

		/// <summary>
		/// Both checking and unchecking are stored, so the setting always matches the box.
		/// </summary>
		private void chkAutoExecute_CheckedChanged(object sender, System.EventArgs e)
		{
			_userSettings.AutoExecute = chkAutoExecute.Checked;
		}

		private void chkAutoShowProperties_CheckedChanged(object sender, System.EventArgs e)
		{
			_userSettings.AutoShowProperties = chkAutoShowProperties.Checked;
		}

		private void chkPinnedByDefault_CheckedChanged(object sender, System.EventArgs e)
		{
			_userSettings.PinnedByDefault = chkPinnedByDefault.Checked;
		}

		private void optExportDefaultExecute_CheckedChanged(object sender, System.EventArgs e)
		{
			_userSettings.ExportDefaultMode = ExecutionModes.AutoExecute;
		}

		private void optExportDefaultPrompt_CheckedChanged(object sender, System.EventArgs e)
		{
			_userSettings.ExportDefaultMode = ExecutionModes.PromptExecute;
		}

		private void optExportDefaultManual_CheckedChanged(object sender, System.EventArgs e)
		{
			_userSettings.ExportDefaultMode = ExecutionModes.ManualExecute;
		}

		/// <summary>
		/// This writes on every keystroke. Pressing Cancel afterwards does not restore the earlier
		/// name.
		/// </summary>
		private void txtUserName_TextChanged(object sender, System.EventArgs e)
		{
			_userSettings.UserName = txtUserName.Text;
		}

		private void txtCompanyName_TextChanged(object sender, System.EventArgs e)
		{
			_userSettings.CompanyName = txtCompanyName.Text;
		}

		/// <summary>
		/// This runs on every keystroke. OK stays disabled while the text is not an existing
		/// directory, including while a path is only partly typed.
		/// </summary>
		private void txtReferenceFolder_TextChanged(object sender, System.EventArgs e)
		{
			// Directory.Exists returns false for empty text and for malformed paths instead of
			// throwing. For example, clearing the box disables OK.
			butOK.Enabled = Directory.Exists(txtReferenceFolder.Text);
		}

		/// <summary>
		/// This handler is only wired to TextBox Enter events. Selecting all lets typed input
		/// replace the whole value.
		/// </summary>
		private void txtGeneric_Entered(object sender, EventArgs e)
		{
			TextBox txtBox = sender as TextBox;
			txtBox.SelectAll();
		}

		/// <summary>
		/// Only the reference folder is saved here, and only on OK with writable machine settings.
		/// Cancel does not roll back the user settings already written by the handlers.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			// DialogResult is OK only when the dialog was closed through butOK, which is also the
			// AcceptButton.
			if (this.DialogResult == DialogResult.OK && Runtime.MachineSettings.IsWritable)
			{
				Runtime.MachineSettings.ReferenceFolder = txtReferenceFolder.Text;
				// Save runs after the assignment, so the new folder is what gets persisted.
				Runtime.MachineSettings.Save();
			}

			base.OnClosed (e);
		}

		private void butReferenceFolder_Click(object sender, System.EventArgs e)
		{
			// The browser opens at the current text. Cancelling leaves the text, and so the OK
			// state, unchanged.
			dirBrowser.SelectedPath = txtReferenceFolder.Text;
			if (dirBrowser.ShowDialog() == DialogResult.OK)
			{
				txtReferenceFolder.Text = dirBrowser.SelectedPath;
			}
		}

		/// <summary>
		/// As with the startup options, the Checked test stops the option being unchecked from
		/// overwriting the newly chosen theme.
		/// </summary>
		private void optPlain_CheckedChanged(object sender, System.EventArgs e)
		{
			if (optPlain.Checked)
				_userSettings.Theme = VisualStyle.Plain;
		}

		private void optOffice2003_CheckedChanged(object sender, System.EventArgs e)
		{
			if (optOffice2003.Checked)
				_userSettings.Theme = VisualStyle.Office2003;
		}

		private void optIDE2005_CheckedChanged(object sender, System.EventArgs e)
		{
			if (optIDE2005.Checked)
				_userSettings.Theme = VisualStyle.IDE2005;
		}

		private void optOffice2007Black_CheckedChanged(object sender, System.EventArgs e)
		{
			if (optOffice2007Black.Checked)
				_userSettings.Theme = VisualStyle.Office2007Black;
		}

		private void optOffice2007Silver_CheckedChanged(object sender, System.EventArgs e)
		{
			if (optOffice2007Silver.Checked)
				_userSettings.Theme = VisualStyle.Office2007Silver;
		}

		private void optOffice2007Blue_CheckedChanged(object sender, System.EventArgs e)
		{
			if (optOffice2007Blue.Checked)
				_userSettings.Theme = VisualStyle.Office2007Blue;
		}

		/// <summary>
		/// The log sub-controls start disabled in the designer, which matches an unchecked box.
		/// This keeps them in step whenever the box changes, including when the UserSettings setter
		/// loads them.
		/// </summary>
		private void chkLogToFile_CheckedChanged(object sender, System.EventArgs e)
		{
			// The chained assignment gives all five dependent controls the same Enabled state as
			// the box. For example, unchecking disables the path box, the browse button and the
			// three option boxes together.
			txtLogFile.Enabled = butBrowseLogFile.Enabled = chkAppendLogFile.Enabled = chkAddTimestamp.Enabled = chkUseMapFilename.Enabled = chkLogToFile.Checked;

			// Their stored values are kept while the controls are disabled, so they return when
			// the box is checked again.
			_userSettings.LogToDisk = chkLogToFile.Checked;
		}

		/// <summary>
		/// This also runs when butBrowseLogFile_Click assigns a chosen path, so typed and browsed
		/// paths reach the setting the same way.
		/// </summary>
		private void txtLogFile_TextChanged(object sender, System.EventArgs e)
		{
			_userSettings.LogFile = txtLogFile.Text;
		}

		private void butBrowseLogFile_Click(object sender, System.EventArgs e)
		{
			// When the user types a name with no extension, DefaultExt appends ".log".
			sfdSaveAs.DefaultExt = "log";
			// This seeds the dialog from the setting. That matches the text box, because
			// txtLogFile_TextChanged keeps the two equal.
			sfdSaveAs.FileName   = _userSettings.LogFile;
			// The Log Files filter is listed first, so it is the one selected by default.
			sfdSaveAs.Filter     = "Log Files (*.log)|*.log|Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
			sfdSaveAs.Title      = "Please select where to save log output:";

			// Passing this as owner keeps the save dialog modal over the options dialog.
			if (sfdSaveAs.ShowDialog(this) == DialogResult.OK)
			{
				// Assigning Text fires txtLogFile_TextChanged, which stores the chosen path.
				txtLogFile.Text = sfdSaveAs.FileName;
			}
		}

		/// <summary>
		/// This stays editable only while chkLogToFile is checked, but the value is stored either
		/// way.
		/// </summary>
		private void chkAppendLogFile_CheckedChanged(object sender, System.EventArgs e)
		{
			_userSettings.LogAppend = chkAppendLogFile.Checked;
		}

		/// <summary>
		/// Like the other two log options, this writes straight into the settings on each change.
		/// </summary>
		private void chkAddTimestamp_CheckedChanged(object sender, System.EventArgs e)
		{
			_userSettings.LogAddTimestamp = chkAddTimestamp.Checked;
		}

		/// <summary>
		/// This is stored independently of the timestamp option; the two are separate settings.
		/// </summary>
		private void chkUseMapFilename_CheckedChanged(object sender, System.EventArgs e)
		{
			_userSettings.LogUseMapFilename = chkUseMapFilename.Checked;
		}
		
		/// <summary>
		/// The value is loaded from AutoSizeData in the UserSettings setter and written back here
		/// on each change.
		/// </summary>
		private void chkAutoSizeData_CheckedChanged(object sender, EventArgs e)
		{
			_userSettings.AutoSizeData = chkAutoSizeData.Checked;
		}
		
		/// <summary>
		/// Unchecking stores false immediately. Cancel does not restore the earlier value.
		/// </summary>
		private void chkCheckForUpdates_CheckedChanged(object sender, EventArgs e)
		{
			_userSettings.CheckForUpdates = chkCheckForUpdates.Checked;
		}
	}
}
