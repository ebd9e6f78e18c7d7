/*
 * Runs a four-page wizard that edits the DotNetScriptProperties held in Properties: page 1 holds
 * the compile settings, page 2 the source editor, page 3 the compile result, and page 4 the entry
 * point and settings object. DisplayPage loads each page's controls from Properties with
 * _holdUpdates raised, so change events fired by that loading write nothing back. Outside loading,
 * each control handler copies its value into Properties and calls PageChanged. OnSwitchPages skips
 * the editor page when the source lives in external files. Page 3 builds and compiles the Script
 * kept in _script, and page 4 reads that same object, so page 4 relies on page 3 having been shown
 * first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Vallerio.DataSlave;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Dialogs;
using Vallerio.DataSlave.UI.Wizard;
using Vallerio.TextEditor;

namespace Vallerio.DataSlave.DotNetScript
{
    /// <summary>
    /// The wizard edits Properties in place, so every handler below changes the same shared
    /// DotNetScriptProperties object rather than a copy.
    /// </summary>
    public class DotNetScriptWizard : WizardDialog
    {
        /// <summary>
        /// Return type the entry point must have. It is passed to FindEntryPoints and drawn by
        /// RefreshRequiredSignature, where an empty value means void in C# and Sub in VB.Net.
        /// </summary>
        private string _signatureReturn = string.Empty;
        /// <summary>
        /// Parameter type names of the required entry point, in order. The empty default gives a
        /// signature with no parameters.
        /// </summary>
        private string[] _signatureParameters = new string[0];
        /// <summary>
        /// Source put into SourceCode when C# is chosen, but only if DefaultVB is also non-empty.
        /// </summary>
        private string _defaultCS = "";
        /// <summary>
        /// Source put into SourceCode when VB.Net is chosen, but only if DefaultCS is also
        /// non-empty.
        /// </summary>
        private string _defaultVB = "";
        /// <summary>
        /// True while DisplayPage or Compile is setting controls. Handlers check it so that loading
        /// values does not store them straight back and mark the page as changed.
        /// </summary>
        private bool _holdUpdates = false;
        private TextEditorControl txtScript;
        /// <summary>
        /// Built from the properties each time page 3 is shown and then compiled. Page 4 reads its
        /// properties and entry points, so it is null until page 3 has run.
        /// </summary>
        private Script _script;

        public DotNetScriptWizard() : base()
        {
            // Designer setup must run first because it creates pnlEditor, cboLanguage and the page
            // panels that the lines below use.
            InitializeComponent();

            //Assign Properties
            Properties = new DotNetScriptProperties();

            //Setup Wizard
            TotalPages = 4;

            //Setup Help File
            if (Preferences.HelpEnabled) 
            {
                // The help file is looked up beside the application, and the keyword set here is
                // replaced per page in DisplayPage.
                helpWizard.HelpNamespace = Runtime.ApplicationFolder + @"\DS_User_Guide.chm";
                helpWizard.SetHelpKeyword(this, "Reference.htm");
                helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
            }

            //Populate Combos
            cboLanguage.Items.AddRange(new string[] {"C#", "VB.Net"});

            // The editor is created in code and docked to fill the editor panel on page 2.
            txtScript = new TextEditorControl();
            pnlEditor.Controls.Add(txtScript);

            txtScript.Dock = DockStyle.Fill;
            txtScript.Name = "txtScript";
            txtScript.TabIndex = 0;

            // With these options tabs become spaces at an indent of three, line numbers, folding
            // and bracket matching are shown, and the rulers, icon bar and whitespace markers are
            // hidden.
            txtScript.TextEditorProperties.AllowCaretBeyondEOL = false;
            txtScript.TextEditorProperties.AutoInsertCurlyBracket = true;
            txtScript.TextEditorProperties.BracketMatchingStyle = TextEditor.Document.BracketMatchingStyle.Before;
            txtScript.TextEditorProperties.ConvertTabsToSpaces = true;
            txtScript.TextEditorProperties.DocumentSelectionMode = TextEditor.Document.DocumentSelectionMode.Normal;
            txtScript.TextEditorProperties.EnableFolding = true;
            txtScript.TextEditorProperties.HideMouseCursor = true;
            txtScript.TextEditorProperties.IndentStyle = TextEditor.Document.IndentStyle.Auto;
            txtScript.TextEditorProperties.IsIconBarVisible = false;
            txtScript.TextEditorProperties.LineViewerStyle = TextEditor.Document.LineViewerStyle.None;
            txtScript.TextEditorProperties.MouseWheelScrollDown = true;
            txtScript.TextEditorProperties.MouseWheelTextZoom = false;
            txtScript.TextEditorProperties.ShowEOLMarker = false;
            txtScript.TextEditorProperties.ShowHorizontalRuler = false;
            txtScript.TextEditorProperties.ShowInvalidLines = false;
            txtScript.TextEditorProperties.ShowLineNumbers = true;
            txtScript.TextEditorProperties.ShowMatchingBracket = true;
            txtScript.TextEditorProperties.ShowSpaces = false;
            txtScript.TextEditorProperties.ShowTabs = false;
            txtScript.TextEditorProperties.ShowVerticalRuler = false;
            txtScript.TextEditorProperties.TabIndent = 3;
            txtScript.TextEditorProperties.UseAntiAliasedFont = false;
            txtScript.TextEditorProperties.VerticalRulerRow = 1;

            // Every editor change is copied to SourceCode unless updates are being held.
            txtScript.Document.DocumentChanged += new TextEditor.Document.DocumentEventHandler(Document_DocumentChanged);
        }

        #region Public Members
        /// <summary>
        /// Read by cboLanguage_SelectedIndexChanged only when the user changes the language, not
        /// when page 1 loads.
        /// </summary>
        public string DefaultCS
        {
            get { return _defaultCS; }
            set { _defaultCS = value; }
        }

        public string DefaultVB
        {
            get { return _defaultVB; }
            set { _defaultVB = value; }
        }

        /// <summary>
        /// Set this before page 4 is shown, because it feeds both the signature label and the entry
        /// point search there.
        /// </summary>
        public string SignatureReturn
        {
            get { return _signatureReturn; }
            set { _signatureReturn = value; }
        }

        /// <summary>
        /// The array reference is stored as given, and each element is trimmed only when the
        /// signature text is built.
        /// </summary>
        public string[] SignatureParameters
        {
            get { return _signatureParameters; }
            set { _signatureParameters = value; }
        }
        #endregion

        #region Internal and Protected Members

        /// <summary>
        /// Makes only the panel for PageNumber visible, sets the title and help topic, and loads
        /// that page from the shared properties. Every branch raises _holdUpdates before touching
        /// controls and lowers it at the end.
        /// </summary>
        protected override void DisplayPage()
        {
            //Setup Page
            DotNetScriptProperties properties = Properties as DotNetScriptProperties;

            // A page number outside 1 to 4 matches no case, so nothing changes on screen.
            switch (PageNumber)
            {
                case 1:
                    // Setup Page
                    pnlPage1.Visible = true;
                    pnlPage2.Visible = false;
                    pnlPage3.Visible = false;
                    pnlPage4.Visible = false;
                    PageTitle = "Compilation";
                    PageDescription = "Settings that affect how the source code is compiled.";
                    // The repaint happens before loading, so the new panel and title are visible
                    // while the values are filled in.
                    Refresh();

                    // Load Settings
                    _holdUpdates = true;
                    NextButtonEnabled = true;
                    // A stored language not in the list falls back to the first entry, "C#".
                    if (cboLanguage.Items.Contains(properties.Language))
                    {
                        cboLanguage.SelectedItem = properties.Language;
                    }
                    else
                    {
                        cboLanguage.SelectedItem = cboLanguage.Items[0];
                    }
                    chkSuppressWarnings.Checked = properties.SuppressWarnings;
                    lstReferences.Items.Clear();
                    // The list is rebuilt from the stored array each time page 1 is shown, so it
                    // matches References after edits made elsewhere.
                    lstReferences.Items.AddRange(properties.References);
                    // While updates are held, the radio handlers only run RefreshState, so the
                    // source-file buttons end up matching the stored choice.
                    if (properties.EmbeddedSource) { optSourceCode.Checked = true; }
                    else { optSourceFiles.Checked = true; }
                    lstSourceFiles.Items.Clear();
                    lstSourceFiles.Items.AddRange(properties.SourceFiles);
                    _holdUpdates = false;
                    helpWizard.SetHelpKeyword(this, @"Using_DB\UD_NET_Compilation.htm");
                    break;

                case 2:
                    // Setup Page
                    pnlPage2.Visible = true;
                    pnlPage1.Visible = false;
                    pnlPage3.Visible = false;
                    pnlPage4.Visible = false;
                    PageTitle = "Source Code";
                    PageDescription = "Source code to be compiled and executed.";
                    Refresh();

                    // Load Settings
                    _holdUpdates = true;
                    NextButtonEnabled = true;
                    // Any language other than "C#" gets the VB.Net highlighting.
                    if (properties.Language == "C#") { txtScript.SetHighlighting("C#"); }
                    else { txtScript.SetHighlighting("VBNET"); }
                    // Setting Text raises DocumentChanged, but the held flag stops it being copied
                    // back into SourceCode.
                    txtScript.Text = properties.SourceCode;
                    _holdUpdates = false;
                    helpWizard.SetHelpKeyword(this, @"Using_DB\UD_NET_Code.htm");
                    break;

                case 3:
                    // Setup Page
                    pnlPage3.Visible = true;
                    pnlPage1.Visible = false;
                    pnlPage2.Visible = false;
                    pnlPage4.Visible = false;
                    PageTitle = "Compilation Result";
                    PageDescription = "Details results of source code compilation.";
                    Refresh();

                    // Compile
                    _holdUpdates = true;
                    // A new Script is built from the current properties every time this page is
                    // shown, so page 4 always works with the latest compiled result.
                    _script = properties.CreateScript();
                    // If no assembly was produced, Next stays disabled and the user has to go back
                    // to fix the source or settings.
                    NextButtonEnabled = Compile();
                    _holdUpdates = false;
                    helpWizard.SetHelpKeyword(this, @"Using_DB\UD_NET_Comp_Result.htm");
                    break;

                case 4:
                    // Setup Page
                    pnlPage4.Visible = true;
                    pnlPage1.Visible = false;
                    pnlPage2.Visible = false;
                    pnlPage3.Visible = false;
                    PageTitle = "Execution";
                    PageDescription = "Settings that affect how the source code is executed.";
                    Refresh();

                    // Load Settings
                    _holdUpdates = true;
                    // The settings grid is enabled only when the script exposes a "Settings"
                    // property of type object.
                    if (_script.FindProperty("Settings", "object", false))
                    {
                        lblSettings.Enabled = true;
                        grdSettings.Enabled = true;

                        // Get Defaults
                        object settings = null;
                        // The settings object is read from the compiled script first so its type
                        // is known when the saved value is loaded.
                        settings = _script.PropertyGet("Settings");

                        // Load Saved
                        if (properties.Settings != string.Empty)
                        {
                            // A saved value that cannot be loaded into the settings type is
                            // ignored and the defaults from the script are shown instead.
                            try { settings = Script.Load(settings.GetType(), properties.Settings); }
                            catch { }
                        }

                        // Set Settings
                        grdSettings.SelectedObject = settings;
                    }
                    else
                    {
                        lblSettings.Enabled = false;
                        grdSettings.Enabled = false;
                    }

                    // Setup Entry Point
                    RefreshRequiredSignature();
                    // Only methods matching the required return type and parameters are offered as
                    // entry points.
                    string[] entryPoints = _script.FindEntryPoints(_signatureReturn, _signatureParameters);
                    cboEntryPoint.Items.Clear();
                    cboEntryPoint.Items.AddRange(entryPoints);
                    if (cboEntryPoint.Items.Contains(properties.EntryPoint))
                    {
                        // Restoring the saved choice while updates are held leaves EntryPoint and
                        // the page-changed state untouched.
                        cboEntryPoint.SelectedIndex = cboEntryPoint.Items.IndexOf(properties.EntryPoint);
                    }
                    else if (cboEntryPoint.Items.Count > 0)
                    {
                        // The saved entry point is not among the candidates, so the guard is
                        // dropped before selecting the first one; the resulting
                        // SelectedIndexChanged then stores that method into EntryPoint and marks
                        // the page changed.
                        _holdUpdates = false;
                        cboEntryPoint.SelectedIndex = 0;
                    }

                    //Enable Navigation
                    NextButtonEnabled = (cboEntryPoint.SelectedItem != null);
                    // The guard is lowered here in every branch, including the one that already
                    // lowered it above.
                    _holdUpdates = false;
                    helpWizard.SetHelpKeyword(this, @"Using_DB\UD_NET_Execute.htm");
                    break;
            }
        }

        #region Help Events
        /// <summary>
        /// Opens the help topic for the current page, using the same topic names that DisplayPage
        /// sets as keywords. Any other page number opens the general topic.
        /// </summary>
        protected override void ShowHelp()
        {
            switch (PageNumber)
            {
                case 1:
                    System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_NET_Compilation.htm");
                    break;
                case 2:
                    System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_NET_Code.htm");
                    break;
                case 3:
                    System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_NET_Comp_Result.htm");
                    break;
                case 4:
                    System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_NET_Execute.htm");
                    break;
                default:
                    System.Windows.Forms.Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_NET.htm");
                    break;
            }
        }
        #endregion

        #region Page 1
        /// <summary>
        /// Stores the chosen language and may swap in default source, so it must stay silent during
        /// page 1 loading, which the held flag ensures.
        /// </summary>
        private void cboLanguage_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!_holdUpdates)
            {
                //Setup/Change default code for library
                DotNetScriptProperties properties = (DotNetScriptProperties)Properties;
                // Default code replaces the current source only when both language defaults are
                // set; otherwise changing language keeps the code the user already wrote.
                if (_defaultCS != string.Empty && _defaultVB != string.Empty)
                {
                    // For example, with both defaults set, choosing "VB.Net" replaces SourceCode
                    // with DefaultVB and drops any code edited on page 2.
                    if (cboLanguage.SelectedItem.ToString() == "C#") { properties.SourceCode = _defaultCS; }
                    else { properties.SourceCode = _defaultVB; }
                }

                //Save Language
                properties.Language = cboLanguage.SelectedItem.ToString();
                // The language is saved before PageChanged, so anything reacting to the change
                // sees the new value.
                PageChanged();
            }
        }

        private void chkSuppressWarnings_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!_holdUpdates)
            {
                DotNetScriptProperties properties = Properties as DotNetScriptProperties;
                // Only the flag is stored here. Its effect on compilation comes through the Script
                // built on page 3.
                properties.SuppressWarnings = chkSuppressWarnings.Checked;
                PageChanged();
            }
        }

        private void butAddReferenceText_Click(object sender, System.EventArgs e)
        {
            // Lets the user type an assembly name rather than browse, prefilled with "System.dll".
            // Cancelling leaves the list and References unchanged.
            InputBox input = new InputBox();
            input.Text = "Add Assembly Reference";
            input.Message = "Please type the name of an assembly to reference :-";
            input.Value = "System.dll";
            if (input.ShowDialog(this) == DialogResult.OK)
            {
                // Names are not checked against the list, so adding the same name twice stores it
                // twice.
                lstReferences.Items.Add(input.Value);
                UpdateReferences();
            }
            // The dialog is disposed whether it was accepted or cancelled.
            input.Dispose();
            lstReferences.Focus();
        }

        private void butAddReferenceFile_Click(object sender, System.EventArgs e)
        {
            // The shared file dialog gets its title and filter reset here, because the source-file
            // browse button also changes them.
            ofdBrowser.Title = "Add Referenced Assembly";
            ofdBrowser.Filter = ".Net Assemblies (*.dll)|*.dll";
            if (ofdBrowser.ShowDialog(this) == DialogResult.OK)
            {
                // The full path from the dialog is stored, not just the file name.
                lstReferences.Items.Add(ofdBrowser.FileName);
                UpdateReferences();
            }
            lstReferences.Focus();
        }

        private void butRemoveReference_Click(object sender, System.EventArgs e)
        {
            // Nothing happens when no reference is selected.
            if (lstReferences.SelectedIndices.Count > 0)
            {
                // Only the first selected reference is removed.
                lstReferences.Items.RemoveAt(lstReferences.SelectedIndices[0]);
                UpdateReferences();
                // Once the selected item is removed, the selection is gone and RefreshState
                // disables the remove button.
                RefreshState();
            }
        }

        /// <summary>
        /// Rebuilds the full reference array from the list box, so the list box order and content
        /// are what get stored.
        /// </summary>
        private void UpdateReferences()
        {
            // An empty list gives a zero-length array, not null, so References is never set to
            // null from here.
            string[] refs = new string[lstReferences.Items.Count];
            for(int index = 0; index < lstReferences.Items.Count; index++)
            {
                refs[index] = lstReferences.Items[index].ToString();
            }
            DotNetScriptProperties properties = Properties as DotNetScriptProperties;
            properties.References = refs;
            PageChanged();
        }

        /// <summary>
        /// Recomputes which page 1 buttons are enabled. Reference removal follows the reference
        /// selection, and every source-file control follows the external-files radio button.
        /// </summary>
        private void RefreshState()
        {
            butRemoveReference.Enabled = lstReferences.SelectedIndices.Count > 0;
            butAddSource.Enabled = optSourceFiles.Checked;
            butAddSourceFile.Enabled = optSourceFiles.Checked;
            // For example, with external files chosen and nothing selected, SelectedIndex is -1,
            // so the add buttons are enabled but remove is not.
            butRemoveSourceFile.Enabled = optSourceFiles.Checked && lstSourceFiles.SelectedIndex > -1;
            lstSourceFiles.Enabled = optSourceFiles.Checked;
        }

        private void optSourceCode_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!_holdUpdates)
            {
                DotNetScriptProperties properties = Properties as DotNetScriptProperties;
                // Only the embedded option writes EmbeddedSource; the files option is its opposite
                // in the same radio group, so it just refreshes the buttons.
                properties.EmbeddedSource = optSourceCode.Checked;
                PageChanged();
            }
            // State refresh runs even while updates are held, so the source buttons follow the
            // radio selection when page 1 is loaded.
            RefreshState();
        }

        /// <summary>
        /// The stored flag is written only by the embedded-source handler, so this one just updates
        /// the buttons.
        /// </summary>
        private void optSourceFiles_CheckedChanged(object sender, System.EventArgs e)
        {
            RefreshState();
        }

        private void butAddSource_Click(object sender, System.EventArgs e)
        {
            // The typed name is prefilled with "source.cs" whichever language is selected.
            InputBox input = new InputBox();
            input.Text = "Add Source File";
            input.Message = "Please type the name of the source file :-";
            input.Value = "source.cs";
            if (input.ShowDialog(this) == DialogResult.OK)
            {
                lstSourceFiles.Items.Add(input.Value);
                UpdateSourceFiles();
            }
            input.Dispose();
            lstSourceFiles.Focus();
        }

        private void butAddSourceFile_Click(object sender, System.EventArgs e)
        {
            ofdBrowser.Title = "Add Source File";
            // The file filter follows the language currently shown in the combo, not the stored
            // properties.
            if (cboLanguage.SelectedItem.ToString() == "C#") { ofdBrowser.Filter = "C# Source Files (*.cs)|*.cs|All Files (*.*)|*.*"; }
            else { ofdBrowser.Filter = "VB.Net Source Files (*.vb)|*.vb|All Files (*.*)|*.*"; }
            if (ofdBrowser.ShowDialog(this) == DialogResult.OK)
            {
                // As with references, the full path is stored and duplicates are not checked.
                lstSourceFiles.Items.Add(ofdBrowser.FileName);
                UpdateSourceFiles();
            }
            lstSourceFiles.Focus();
        }

        private void butRemoveSourceFile_Click(object sender, System.EventArgs e)
        {
            // A SelectedIndex of -1 means nothing is selected, so nothing is removed.
            if (lstSourceFiles.SelectedIndex > -1)
            {
                lstSourceFiles.Items.RemoveAt(lstSourceFiles.SelectedIndex);
                UpdateSourceFiles();
                RefreshState();
            }
        }

        /// <summary>
        /// Rebuilds the full source file array from the list box in display order.
        /// </summary>
        private void UpdateSourceFiles()
        {
            // The stored array always mirrors the list box, and an empty list stores a zero-length
            // array.
            string[] sourceFiles = new string[lstSourceFiles.Items.Count];
            for (int index = 0; index < lstSourceFiles.Items.Count; index++)
            {
                sourceFiles[index] = lstSourceFiles.Items[index].ToString();
            }
            DotNetScriptProperties properties = Properties as DotNetScriptProperties;
            properties.SourceFiles = sourceFiles;
            PageChanged();
        }

        private void lstReferences_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            RefreshState();
        }

        private void lstSourceFiles_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            RefreshState();
        }

        /// <summary>
        /// Changes only the target page. Just the two moves into page 2 are rewritten, and all
        /// other moves pass through unchanged. The choice uses the stored EmbeddedSource, not the
        /// radio button directly.
        /// </summary>
        protected override void OnSwitchPages(WizardSwitchPageEventArgs args)
        {
            DotNetScriptProperties properties = Properties as DotNetScriptProperties;
            // For example, with external files, Next on page 1 asks for page 2 and is sent to 3,
            // and Back on page 3 asks for 2 and is sent to 1.
            bool embedded = properties.EmbeddedSource;

            // Switch pages from compilation to source if embedded is checked
            if (args.CurrentPage == 1 && args.NextPage == 2)
            {
                // With external source files the source page is skipped, so Next from page 1 goes
                // straight to the compilation result on page 3.
                if (embedded) { args.NextPage = 2; }
                else { args.NextPage = 3; }
            }

            // Switch pages from compilation result to source if embedded is checked
            if (args.CurrentPage == 3 && args.NextPage == 2)
            {
                // Going back from the result page skips the editor when the source is in external
                // files, returning to the compilation settings on page 1.
                if (embedded) { args.NextPage = 2; }
                else { args.NextPage = 1; }
            }
        }

        #endregion

        #region Page 2
        /// <summary>
        /// Each edit copies the whole editor text into SourceCode and marks the page changed.
        /// </summary>
        private void Document_DocumentChanged(object sender, TextEditor.Document.DocumentEventArgs e)
        {
            if (!_holdUpdates)
            {
                DotNetScriptProperties properties = Properties as DotNetScriptProperties;
                properties.SourceCode = txtScript.Text;
                PageChanged();
            }
        }

        #endregion

        #region Page 3
        /// <summary>
        /// Compiles _script and shows the outcome on page 3. It needs _script to be set first,
        /// which DisplayPage does just before calling it.
        /// </summary>
        public bool Compile()
        {
            //Clear Existing Information
            lblMessage.Text = "Compiling Source Code...";
            lvwErrors.Items.Clear();
            // The wait cursor and repaint let the "Compiling" message show before the compile call
            // blocks the UI thread.
            Cursor = Cursors.WaitCursor;
            Refresh();

            try
            {
                // On success any warnings are not listed, because the error list is filled only
                // from ScriptCompilationException.
                _script.Compile();
                lblMessage.Text = "Source Code compiled successfully.";
            }
            catch (ScriptCompilationException scex)
            {
                lblMessage.Text = scex.Message;
                int count = 0;
                foreach (string error in scex.Errors)
                {
                    string[] parts = error.Split('|');
                    // Each compiler message is a '|'-separated record read as kind, number,
                    // description, file, line, column; a first field of "Warning" picks the
                    // warning icon. The file column is shown only when the script has no embedded
                    // source.
                    AddError(parts[0] == "Warning", ++count, parts[1], parts[2], (_script.SourceCode == string.Empty ? parts[3] : string.Empty), parts[4], parts[5]);
                }
            }
            catch(Exception ex)
            {
                // Any other failure becomes a single error row that carries the exception message
                // in the Description column.
                lblMessage.Text = "Compilation failed due to unexpected error.";
                AddError(false, 1, string.Empty, ex.Message, string.Empty, string.Empty, string.Empty);
            }

            Cursor = Cursors.Default;
            // Next on the result page depends on whether an assembly was produced, not on whether
            // Compile threw; warnings alone still allow moving on.
            return _script.AssemblyGenerated;
        }

        /// <summary>
        /// Adds one row to the error list. The first column shows only the icon, and the sub-items
        /// fill Number, Description, File, Line and Column in the order of the column headers.
        /// </summary>
        private void AddError(bool isWarning, int order, string number, string description, string file, string line, string column)
        {
            // Prepare Item
            ListViewItem lvi = new ListViewItem();
            // Index 0 is the warning icon and 1 the error icon, matching the key order set in the
            // image list.
            lvi.ImageIndex = (isWarning ? 0 : 1);
            lvi.Text = string.Empty;
            lvi.SubItems.Add(number);
            lvi.SubItems.Add(description);
            lvi.SubItems.Add(file);
            lvi.SubItems.Add(line);
            lvi.SubItems.Add(column);

            // Rows appear in the order they are added, which is the order of scex.Errors.
            lvwErrors.Items.Add(lvi);
        }

        #endregion

        #region Page 4
        /// <summary>
        /// Builds the text of the method signature the entry point must match, in the stored
        /// language, and shows it on page 4. It is display only; the matching itself is done by
        /// FindEntryPoints.
        /// </summary>
        private void RefreshRequiredSignature()
        {
            StringBuilder results = new StringBuilder();
            int count = 0;

            // Any stored language other than "C#" takes the VB.Net branch.
            if ((Properties as DotNetScriptProperties).Language == "C#")
            {
                results.Append("public ");
                results.Append("static ");
                // For C# an empty return type is written as "void"; e.g. a return of "int" with
                // parameters {"string", "int"} gives "public static int MyMethod(string param1,
                // int param2)".
                if (_signatureReturn == string.Empty) { results.Append(_signatureReturn.Trim() + "void "); }
                else { results.Append(_signatureReturn.Trim() + " "); }
                results.Append("MyMethod(");
                foreach (string parameter in _signatureParameters)
                {
                    // The counter both numbers the parameters from 1 and places a comma before
                    // every one after the first.
                    if (++count > 1) { results.Append(", "); }
                    results.Append(parameter.Trim() + " param" + count.ToString());
                }
                results.Append(")");
            }
            else
            {
                // For example, a return of "Integer" and parameters {"String"} give "Public Shared
                // Function MyMethod(Param1 As String) As Integer".
                results.Append("Public ");
                results.Append("Shared ");
                // VB.Net uses Sub when there is no return type and Function otherwise, with the
                // return type appended after the parameter list.
                if (_signatureReturn == string.Empty) { results.Append("Sub "); }
                else { results.Append("Function "); }
                results.Append("MyMethod(");
                foreach (string parameter in _signatureParameters)
                {
                    if (++count > 1) { results.Append(", "); }
                    results.Append("Param" + count.ToString() + " As " + parameter.Trim());
                }
                results.Append(")");
                if(_signatureReturn != string.Empty) { results.Append(" As " + _signatureReturn.Trim()); }
            }
            // The label uses AutoEllipsis, so a long signature is cut off on screen rather than
            // wrapped beyond its height.
            lblEntryPointSignature.Text = results.ToString();
        }

        private void cboEntryPoint_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Next is enabled whenever an entry point is selected, even while updates are held.
            NextButtonEnabled = (cboEntryPoint.SelectedItem != null);
            if (!_holdUpdates)
            {
                // No selection is stored as an empty entry point rather than null.
                if (cboEntryPoint.SelectedItem == null) { (Properties as DotNetScriptProperties).EntryPoint = string.Empty; }
                else { (Properties as DotNetScriptProperties).EntryPoint = cboEntryPoint.SelectedItem.ToString(); }
                PageChanged();
            }
        }

        /// <summary>
        /// Saves the whole settings object through Script.Save after any single property edit. Page
        /// 4 later reads this string back with Script.Load, using the type of the script's own
        /// Settings object.
        /// </summary>
        private void grdSettings_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
        {
            if (!_holdUpdates)
            {
                (Properties as DotNetScriptProperties).Settings = Script.Save(grdSettings.SelectedObject);
                PageChanged();
            }
        }

        #endregion

        #endregion

        #region My Generated Code

        /// <summary>
        /// Holds designer-created components such as ilsIcons, and is disposed along with the form.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Owned components are released only on an explicit dispose, then the base dialog cleans
        /// up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Shared by both browse buttons, each of which sets its own title and filter before
        /// showing it.
        /// </summary>
        private OpenFileDialog ofdBrowser;
        private Panel pnlPage2;
        private Panel pnlEditor;
        private Panel pnlPage3;
        private Panel pnlPage1;
        private Button butRemoveReference;
        private Button butAddReferenceFile;
        private GroupBox grpSource;
        private Button butRemoveSourceFile;
        private Button butAddSourceFile;
        private ListBox lstSourceFiles;
        private RadioButton optSourceCode;
        private RadioButton optSourceFiles;
        private Label lblReferences;
        private ComboBox cboLanguage;
        private Label lblLanguage;
        private CheckBox chkSuppressWarnings;
        private Panel pnlPage4;
        private Label lblEntryPointSignature;
        private Label lblExpectedSignature;
        private ComboBox cboEntryPoint;
        private Label lblEntryPoint;
        private Label lblMessage;
        private ListView lvwErrors;
        private ColumnHeader colOrder;
        private ColumnHeader colErrorNumber;
        private ColumnHeader colDescription;
        private ColumnHeader colFile;
        private ColumnHeader colLine;
        private ColumnHeader colColumn;
        /// <summary>
        /// Image 0 is the warning icon and image 1 the error icon, which AddError relies on.
        /// </summary>
        private ImageList ilsIcons;

        /// <summary>
        /// Designer layout: all four page panels sit at the same position under the header and are
        /// stacked, and DisplayPage shows one at a time. The source-file controls and remove
        /// buttons start disabled until RefreshState runs.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DotNetScriptWizard));
            this.ofdBrowser = new System.Windows.Forms.OpenFileDialog();
            this.pnlPage2 = new System.Windows.Forms.Panel();
            this.pnlEditor = new System.Windows.Forms.Panel();
            this.pnlPage3 = new System.Windows.Forms.Panel();
            this.lblMessage = new System.Windows.Forms.Label();
            this.lvwErrors = new System.Windows.Forms.ListView();
            this.colOrder = new System.Windows.Forms.ColumnHeader();
            this.colErrorNumber = new System.Windows.Forms.ColumnHeader();
            this.colDescription = new System.Windows.Forms.ColumnHeader();
            this.colFile = new System.Windows.Forms.ColumnHeader();
            this.colLine = new System.Windows.Forms.ColumnHeader();
            this.colColumn = new System.Windows.Forms.ColumnHeader();
            this.ilsIcons = new System.Windows.Forms.ImageList(this.components);
            this.pnlPage1 = new System.Windows.Forms.Panel();
            this.butAddReferenceText = new System.Windows.Forms.Button();
            this.lstReferences = new System.Windows.Forms.ListBox();
            this.butRemoveReference = new System.Windows.Forms.Button();
            this.butAddReferenceFile = new System.Windows.Forms.Button();
            this.grpSource = new System.Windows.Forms.GroupBox();
            this.butAddSource = new System.Windows.Forms.Button();
            this.butRemoveSourceFile = new System.Windows.Forms.Button();
            this.butAddSourceFile = new System.Windows.Forms.Button();
            this.lstSourceFiles = new System.Windows.Forms.ListBox();
            this.optSourceCode = new System.Windows.Forms.RadioButton();
            this.optSourceFiles = new System.Windows.Forms.RadioButton();
            this.lblReferences = new System.Windows.Forms.Label();
            this.cboLanguage = new System.Windows.Forms.ComboBox();
            this.lblLanguage = new System.Windows.Forms.Label();
            this.chkSuppressWarnings = new System.Windows.Forms.CheckBox();
            this.pnlPage4 = new System.Windows.Forms.Panel();
            this.lblSettings = new System.Windows.Forms.Label();
            this.grdSettings = new System.Windows.Forms.PropertyGrid();
            this.lblEntryPointSignature = new System.Windows.Forms.Label();
            this.lblExpectedSignature = new System.Windows.Forms.Label();
            this.cboEntryPoint = new System.Windows.Forms.ComboBox();
            this.lblEntryPoint = new System.Windows.Forms.Label();
            this.pnlPage2.SuspendLayout();
            this.pnlPage3.SuspendLayout();
            this.pnlPage1.SuspendLayout();
            this.grpSource.SuspendLayout();
            this.pnlPage4.SuspendLayout();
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
            // pnlPage2
            // 
            this.pnlPage2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlPage2.Controls.Add(this.pnlEditor);
            this.pnlPage2.Location = new System.Drawing.Point(0, 72);
            this.pnlPage2.Name = "pnlPage2";
            this.pnlPage2.Size = new System.Drawing.Size(516, 260);
            this.pnlPage2.TabIndex = 15;
            // 
            // pnlEditor
            // 
            this.pnlEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlEditor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlEditor.Location = new System.Drawing.Point(13, 8);
            this.pnlEditor.Name = "pnlEditor";
            this.pnlEditor.Size = new System.Drawing.Size(493, 246);
            this.pnlEditor.TabIndex = 0;
            // 
            // pnlPage3
            // 
            this.pnlPage3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlPage3.Controls.Add(this.lblMessage);
            this.pnlPage3.Controls.Add(this.lvwErrors);
            this.pnlPage3.Location = new System.Drawing.Point(0, 72);
            this.pnlPage3.Name = "pnlPage3";
            this.pnlPage3.Size = new System.Drawing.Size(518, 260);
            this.pnlPage3.TabIndex = 16;
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.Location = new System.Drawing.Point(12, 11);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(72, 15);
            this.lblMessage.TabIndex = 3;
            this.lblMessage.Text = "Compiling...";
            // 
            // lvwErrors
            // 
            this.lvwErrors.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvwErrors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colOrder,
            this.colErrorNumber,
            this.colDescription,
            this.colFile,
            this.colLine,
            this.colColumn});
            this.lvwErrors.FullRowSelect = true;
            this.lvwErrors.GridLines = true;
            this.lvwErrors.Location = new System.Drawing.Point(13, 30);
            this.lvwErrors.Name = "lvwErrors";
            this.lvwErrors.ShowItemToolTips = true;
            this.lvwErrors.Size = new System.Drawing.Size(494, 219);
            this.lvwErrors.SmallImageList = this.ilsIcons;
            this.lvwErrors.TabIndex = 2;
            this.lvwErrors.UseCompatibleStateImageBehavior = false;
            this.lvwErrors.View = System.Windows.Forms.View.Details;
            // 
            // colOrder
            // 
            this.colOrder.Text = "";
            this.colOrder.Width = 26;
            // 
            // colErrorNumber
            // 
            this.colErrorNumber.Text = "Number";
            this.colErrorNumber.Width = 80;
            // 
            // colDescription
            // 
            this.colDescription.Text = "Description";
            this.colDescription.Width = 375;
            // 
            // colFile
            // 
            this.colFile.Text = "File";
            this.colFile.Width = 177;
            // 
            // colLine
            // 
            this.colLine.Text = "Line";
            this.colLine.Width = 80;
            // 
            // colColumn
            // 
            this.colColumn.Text = "Column";
            this.colColumn.Width = 80;
            // 
            // ilsIcons
            // 
            this.ilsIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilsIcons.ImageStream")));
            this.ilsIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.ilsIcons.Images.SetKeyName(0, "warning.png");
            this.ilsIcons.Images.SetKeyName(1, "error.png");
            // 
            // pnlPage1
            // 
            this.pnlPage1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlPage1.Controls.Add(this.butAddReferenceText);
            this.pnlPage1.Controls.Add(this.lstReferences);
            this.pnlPage1.Controls.Add(this.butRemoveReference);
            this.pnlPage1.Controls.Add(this.butAddReferenceFile);
            this.pnlPage1.Controls.Add(this.grpSource);
            this.pnlPage1.Controls.Add(this.lblReferences);
            this.pnlPage1.Controls.Add(this.cboLanguage);
            this.pnlPage1.Controls.Add(this.lblLanguage);
            this.pnlPage1.Controls.Add(this.chkSuppressWarnings);
            this.pnlPage1.Location = new System.Drawing.Point(0, 72);
            this.pnlPage1.Name = "pnlPage1";
            this.pnlPage1.Size = new System.Drawing.Size(516, 260);
            this.pnlPage1.TabIndex = 0;
            // 
            // butAddReferenceText
            // 
            this.butAddReferenceText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.butAddReferenceText.Image = ((System.Drawing.Image)(resources.GetObject("butAddReferenceText.Image")));
            this.butAddReferenceText.Location = new System.Drawing.Point(426, 48);
            this.butAddReferenceText.Name = "butAddReferenceText";
            this.butAddReferenceText.Size = new System.Drawing.Size(26, 26);
            this.butAddReferenceText.TabIndex = 5;
            this.butAddReferenceText.UseVisualStyleBackColor = true;
            this.butAddReferenceText.Click += new System.EventHandler(this.butAddReferenceText_Click);
            // 
            // lstReferences
            // 
            this.lstReferences.FormattingEnabled = true;
            this.lstReferences.ItemHeight = 15;
            this.lstReferences.Location = new System.Drawing.Point(12, 78);
            this.lstReferences.Name = "lstReferences";
            this.lstReferences.Size = new System.Drawing.Size(494, 49);
            this.lstReferences.TabIndex = 4;
            this.lstReferences.SelectedIndexChanged += new System.EventHandler(this.lstReferences_SelectedIndexChanged);
            // 
            // butRemoveReference
            // 
            this.butRemoveReference.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.butRemoveReference.Enabled = false;
            this.butRemoveReference.Image = ((System.Drawing.Image)(resources.GetObject("butRemoveReference.Image")));
            this.butRemoveReference.Location = new System.Drawing.Point(480, 48);
            this.butRemoveReference.Name = "butRemoveReference";
            this.butRemoveReference.Size = new System.Drawing.Size(26, 26);
            this.butRemoveReference.TabIndex = 7;
            this.butRemoveReference.UseVisualStyleBackColor = true;
            this.butRemoveReference.Click += new System.EventHandler(this.butRemoveReference_Click);
            // 
            // butAddReferenceFile
            // 
            this.butAddReferenceFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.butAddReferenceFile.Image = ((System.Drawing.Image)(resources.GetObject("butAddReferenceFile.Image")));
            this.butAddReferenceFile.Location = new System.Drawing.Point(453, 48);
            this.butAddReferenceFile.Name = "butAddReferenceFile";
            this.butAddReferenceFile.Size = new System.Drawing.Size(26, 26);
            this.butAddReferenceFile.TabIndex = 6;
            this.butAddReferenceFile.UseVisualStyleBackColor = true;
            this.butAddReferenceFile.Click += new System.EventHandler(this.butAddReferenceFile_Click);
            // 
            // grpSource
            // 
            this.grpSource.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSource.Controls.Add(this.butAddSource);
            this.grpSource.Controls.Add(this.butRemoveSourceFile);
            this.grpSource.Controls.Add(this.butAddSourceFile);
            this.grpSource.Controls.Add(this.lstSourceFiles);
            this.grpSource.Controls.Add(this.optSourceCode);
            this.grpSource.Controls.Add(this.optSourceFiles);
            this.grpSource.Location = new System.Drawing.Point(16, 130);
            this.grpSource.Name = "grpSource";
            this.grpSource.Size = new System.Drawing.Size(490, 124);
            this.grpSource.TabIndex = 8;
            this.grpSource.TabStop = false;
            this.grpSource.Text = "Source Code";
            // 
            // butAddSource
            // 
            this.butAddSource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.butAddSource.Enabled = false;
            this.butAddSource.Image = ((System.Drawing.Image)(resources.GetObject("butAddSource.Image")));
            this.butAddSource.Location = new System.Drawing.Point(403, 37);
            this.butAddSource.Name = "butAddSource";
            this.butAddSource.Size = new System.Drawing.Size(26, 26);
            this.butAddSource.TabIndex = 3;
            this.butAddSource.UseVisualStyleBackColor = true;
            this.butAddSource.Click += new System.EventHandler(this.butAddSource_Click);
            // 
            // butRemoveSourceFile
            // 
            this.butRemoveSourceFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.butRemoveSourceFile.Enabled = false;
            this.butRemoveSourceFile.Image = ((System.Drawing.Image)(resources.GetObject("butRemoveSourceFile.Image")));
            this.butRemoveSourceFile.Location = new System.Drawing.Point(457, 37);
            this.butRemoveSourceFile.Name = "butRemoveSourceFile";
            this.butRemoveSourceFile.Size = new System.Drawing.Size(26, 26);
            this.butRemoveSourceFile.TabIndex = 5;
            this.butRemoveSourceFile.UseVisualStyleBackColor = true;
            this.butRemoveSourceFile.Click += new System.EventHandler(this.butRemoveSourceFile_Click);
            // 
            // butAddSourceFile
            // 
            this.butAddSourceFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.butAddSourceFile.Enabled = false;
            this.butAddSourceFile.Image = ((System.Drawing.Image)(resources.GetObject("butAddSourceFile.Image")));
            this.butAddSourceFile.Location = new System.Drawing.Point(430, 37);
            this.butAddSourceFile.Name = "butAddSourceFile";
            this.butAddSourceFile.Size = new System.Drawing.Size(26, 26);
            this.butAddSourceFile.TabIndex = 4;
            this.butAddSourceFile.UseVisualStyleBackColor = true;
            this.butAddSourceFile.Click += new System.EventHandler(this.butAddSourceFile_Click);
            // 
            // lstSourceFiles
            // 
            this.lstSourceFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lstSourceFiles.Enabled = false;
            this.lstSourceFiles.FormattingEnabled = true;
            this.lstSourceFiles.ItemHeight = 15;
            this.lstSourceFiles.Location = new System.Drawing.Point(33, 64);
            this.lstSourceFiles.Name = "lstSourceFiles";
            this.lstSourceFiles.Size = new System.Drawing.Size(451, 49);
            this.lstSourceFiles.TabIndex = 2;
            this.lstSourceFiles.SelectedIndexChanged += new System.EventHandler(this.lstSourceFiles_SelectedIndexChanged);
            // 
            // optSourceCode
            // 
            this.optSourceCode.AutoSize = true;
            this.optSourceCode.Checked = true;
            this.optSourceCode.Location = new System.Drawing.Point(12, 19);
            this.optSourceCode.Name = "optSourceCode";
            this.optSourceCode.Size = new System.Drawing.Size(160, 19);
            this.optSourceCode.TabIndex = 0;
            this.optSourceCode.TabStop = true;
            this.optSourceCode.Text = "Embedded Source Code";
            this.optSourceCode.UseVisualStyleBackColor = true;
            this.optSourceCode.CheckedChanged += new System.EventHandler(this.optSourceCode_CheckedChanged);
            // 
            // optSourceFiles
            // 
            this.optSourceFiles.AutoSize = true;
            this.optSourceFiles.Location = new System.Drawing.Point(12, 40);
            this.optSourceFiles.Name = "optSourceFiles";
            this.optSourceFiles.Size = new System.Drawing.Size(173, 19);
            this.optSourceFiles.TabIndex = 1;
            this.optSourceFiles.Text = "External Source Code Files";
            this.optSourceFiles.UseVisualStyleBackColor = true;
            this.optSourceFiles.CheckedChanged += new System.EventHandler(this.optSourceFiles_CheckedChanged);
            // 
            // lblReferences
            // 
            this.lblReferences.AutoSize = true;
            this.lblReferences.Location = new System.Drawing.Point(9, 59);
            this.lblReferences.Name = "lblReferences";
            this.lblReferences.Size = new System.Drawing.Size(137, 15);
            this.lblReferences.TabIndex = 3;
            this.lblReferences.Text = "Referenced Assemblies";
            // 
            // cboLanguage
            // 
            this.cboLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cboLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboLanguage.FormattingEnabled = true;
            this.cboLanguage.Location = new System.Drawing.Point(12, 25);
            this.cboLanguage.Name = "cboLanguage";
            this.cboLanguage.Size = new System.Drawing.Size(193, 23);
            this.cboLanguage.TabIndex = 1;
            this.cboLanguage.SelectedIndexChanged += new System.EventHandler(this.cboLanguage_SelectedIndexChanged);
            // 
            // lblLanguage
            // 
            this.lblLanguage.AutoSize = true;
            this.lblLanguage.Location = new System.Drawing.Point(9, 8);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.Size = new System.Drawing.Size(63, 15);
            this.lblLanguage.TabIndex = 0;
            this.lblLanguage.Text = "Language";
            // 
            // chkSuppressWarnings
            // 
            this.chkSuppressWarnings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkSuppressWarnings.AutoSize = true;
            this.chkSuppressWarnings.Location = new System.Drawing.Point(227, 27);
            this.chkSuppressWarnings.Name = "chkSuppressWarnings";
            this.chkSuppressWarnings.Size = new System.Drawing.Size(193, 19);
            this.chkSuppressWarnings.TabIndex = 2;
            this.chkSuppressWarnings.Text = "Suppress Compiler Warnings?";
            this.chkSuppressWarnings.UseVisualStyleBackColor = true;
            this.chkSuppressWarnings.CheckedChanged += new System.EventHandler(this.chkSuppressWarnings_CheckedChanged);
            // 
            // pnlPage4
            // 
            this.pnlPage4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlPage4.Controls.Add(this.lblSettings);
            this.pnlPage4.Controls.Add(this.grdSettings);
            this.pnlPage4.Controls.Add(this.lblEntryPointSignature);
            this.pnlPage4.Controls.Add(this.lblExpectedSignature);
            this.pnlPage4.Controls.Add(this.cboEntryPoint);
            this.pnlPage4.Controls.Add(this.lblEntryPoint);
            this.pnlPage4.Location = new System.Drawing.Point(0, 72);
            this.pnlPage4.Name = "pnlPage4";
            this.pnlPage4.Size = new System.Drawing.Size(516, 260);
            this.pnlPage4.TabIndex = 18;
            // 
            // lblSettings
            // 
            this.lblSettings.AutoSize = true;
            this.lblSettings.Location = new System.Drawing.Point(15, 112);
            this.lblSettings.Name = "lblSettings";
            this.lblSettings.Size = new System.Drawing.Size(51, 15);
            this.lblSettings.TabIndex = 5;
            this.lblSettings.Text = "Settings";
            // 
            // grdSettings
            // 
            this.grdSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grdSettings.HelpVisible = false;
            this.grdSettings.Location = new System.Drawing.Point(18, 133);
            this.grdSettings.Name = "grdSettings";
            this.grdSettings.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
            this.grdSettings.Size = new System.Drawing.Size(483, 116);
            this.grdSettings.TabIndex = 4;
            this.grdSettings.ToolbarVisible = false;
            this.grdSettings.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.grdSettings_PropertyValueChanged);
            // 
            // lblEntryPointSignature
            // 
            this.lblEntryPointSignature.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblEntryPointSignature.AutoEllipsis = true;
            this.lblEntryPointSignature.ForeColor = System.Drawing.Color.Blue;
            this.lblEntryPointSignature.Location = new System.Drawing.Point(27, 26);
            this.lblEntryPointSignature.Name = "lblEntryPointSignature";
            this.lblEntryPointSignature.Size = new System.Drawing.Size(473, 33);
            this.lblEntryPointSignature.TabIndex = 3;
            this.lblEntryPointSignature.Text = "public static void method(string a)";
            this.lblEntryPointSignature.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblExpectedSignature
            // 
            this.lblExpectedSignature.AutoSize = true;
            this.lblExpectedSignature.Location = new System.Drawing.Point(15, 9);
            this.lblExpectedSignature.Name = "lblExpectedSignature";
            this.lblExpectedSignature.Size = new System.Drawing.Size(219, 15);
            this.lblExpectedSignature.TabIndex = 2;
            this.lblExpectedSignature.Text = "Expected entry point method signature:";
            // 
            // cboEntryPoint
            // 
            this.cboEntryPoint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cboEntryPoint.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboEntryPoint.FormattingEnabled = true;
            this.cboEntryPoint.Location = new System.Drawing.Point(18, 80);
            this.cboEntryPoint.Name = "cboEntryPoint";
            this.cboEntryPoint.Size = new System.Drawing.Size(483, 23);
            this.cboEntryPoint.TabIndex = 1;
            this.cboEntryPoint.SelectedIndexChanged += new System.EventHandler(this.cboEntryPoint_SelectedIndexChanged);
            // 
            // lblEntryPoint
            // 
            this.lblEntryPoint.AutoSize = true;
            this.lblEntryPoint.Location = new System.Drawing.Point(15, 62);
            this.lblEntryPoint.Name = "lblEntryPoint";
            this.lblEntryPoint.Size = new System.Drawing.Size(65, 15);
            this.lblEntryPoint.TabIndex = 0;
            this.lblEntryPoint.Text = "Entry Point";
            // 
            // DotNetScriptWizard
            // 
            this.ClientSize = new System.Drawing.Size(518, 386);
            this.Controls.Add(this.pnlPage4);
            this.Controls.Add(this.pnlPage1);
            this.Controls.Add(this.pnlPage3);
            this.Controls.Add(this.pnlPage2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.KeyPreview = false;
            this.MinimumSize = new System.Drawing.Size(526, 420);
            this.Name = "DotNetScriptWizard";
            this.Controls.SetChildIndex(this.pnlHeader, 0);
            this.Controls.SetChildIndex(this.pnlFooter, 0);
            this.Controls.SetChildIndex(this.pnlPage2, 0);
            this.Controls.SetChildIndex(this.pnlPage3, 0);
            this.Controls.SetChildIndex(this.pnlPage1, 0);
            this.Controls.SetChildIndex(this.pnlPage4, 0);
            this.pnlPage2.ResumeLayout(false);
            this.pnlPage3.ResumeLayout(false);
            this.pnlPage3.PerformLayout();
            this.pnlPage1.ResumeLayout(false);
            this.pnlPage1.PerformLayout();
            this.grpSource.ResumeLayout(false);
            this.grpSource.PerformLayout();
            this.pnlPage4.ResumeLayout(false);
            this.pnlPage4.PerformLayout();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Its order is the order stored in References by UpdateReferences.
        /// </summary>
        private ListBox lstReferences;
        private Button butAddReferenceText;
        private Button butAddSource;
        /// <summary>
        /// Enabled on page 4 only when the compiled script exposes a Settings property of type
        /// object.
        /// </summary>
        private Label lblSettings;
        private PropertyGrid grdSettings;

        #endregion
    }
}
