/*
 * Edits a DeduplicationProperties object on two stacked panels, showing one at a time. DisplayPage
 * copies the stored values into the controls for the current page. The control event handlers
 * write each change straight back to Properties and then call PageChanged. The score slider and
 * score text box are kept in step through the _holdUpdates guard, with _previousMatch as the
 * fallback for out-of-range input. TestWords previews the current settings by scoring the two test
 * texts with a fresh TextMatcher.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.Deduplication {
    /// <summary>
    /// Two-page wizard that edits a DeduplicationProperties instance: page 1 pairs source and
    /// reference columns, page 2 sets the match score and the initials, empty-value and
    /// first-duplicate options.
    /// </summary>
    public class DeduplicationPropertiesWizard : UI.Wizard.WizardDialog {

        #region Constructor

        /// <summary>
        /// Either schema may be null. The wizard always starts from a new DeduplicationProperties,
        /// so the pages show its defaults unless Properties is replaced after construction.
        /// </summary>
        public DeduplicationPropertiesWizard(SchemaTable sourceSchema, SchemaTable referenceSchema) {
            // This must run first, because every later line in the constructor uses controls that
            // InitializeComponent creates.
            this.InitializeComponent();
            this.Properties = new DeduplicationProperties();
            // Two pages match the two cases handled in DisplayPage, ValidatePage and ShowHelp.
            this.TotalPages = 2;

            // These headers overwrite the designer's "Item1" and "Item2", so they only take effect
            // because they come after InitializeComponent.
            this.ipeColumns.Item1Header = "Source Column";
            this.ipeColumns.Item2Header = "Reference Column";

            // With no source schema the column editor gets no selections. With no reference
            // schema, only source column names are offered.
            if (sourceSchema != null) {
                if (referenceSchema == null) {
                    this.ipeColumns.SetSelections(sourceSchema.Columns.Names);
                } else {
                    this.ipeColumns.SetSelections(sourceSchema.Columns.Names, referenceSchema.Columns.Names);
                }
            }

            // The score is a whole percentage from 0 to 100. It is compared against the matcher's
            // 0..1 result after that is scaled by 100.
            this.tbrMatchScore.Minimum = 0;
            this.tbrMatchScore.Maximum = 100;
            // The arrow keys move the slider by SmallChange (1), and Page Up and Page Down move it
            // by LargeChange (10).
            this.tbrMatchScore.SmallChange = 1;
            this.tbrMatchScore.LargeChange = 10;
            this.tbrMatchScore.TickFrequency = this.tbrMatchScore.LargeChange;
            this.tbrMatchScore.TickStyle = TickStyle.None;
            // The F1 help file is wired up only when help is enabled. ShowHelp below opens the
            // same file whatever the preference says.
            if (Preferences.HelpEnabled) {
                this.helpWizard.HelpNamespace = Runtime.ApplicationFolder + @"\DS_User_Guide.chm";
                this.helpWizard.SetHelpKeyword(this, "Reference.htm");
                this.helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
            }
        }

        #endregion


        #region Overrides

        /// <summary>
        /// Each page copies the stored properties into its controls, so moving back and forth shows
        /// the saved values rather than stale control state.
        /// </summary>
        protected override void DisplayPage() {
            // The cast holds because the constructor stores a DeduplicationProperties in
            // Properties.
            DeduplicationProperties properties = (DeduplicationProperties)this.Properties;
            switch (this.PageNumber) {
                case 1:
                    this.pnlPage1.Visible = true;
                    this.pnlPage2.Visible = false;

                    this.PageTitle = "Columns";
                    this.PageDescription = "Specify the columns to be compared.";
                    // Refresh repaints the new title and panel before the editor is loaded.
                    this.Refresh();
                    // The editor is loaded from the stored Columns, which is the same collection
                    // ValidatePage counts.
                    this.ipeColumns.Items = properties.Columns;
                    // An empty column list still gets one blank row to fill in. ValidatePage still
                    // blocks leaving page 1 while Columns is empty.
                    if (properties.Columns.Count == 0) {
                        this.ipeColumns.AddRow();
                    }

                    this.helpWizard.SetHelpKeyword(this, @"Using_DB\UD_De-Duplicate_Columns.htm");
                    break;

                case 2:
                    this.pnlPage2.Visible = true;
                    this.pnlPage1.Visible = false;

                    this.PageTitle = "Matching";
                    this.PageDescription = "Specify the matching criteria.";
                    this.Refresh();
                    
                    // Assigning these values fires the Scroll, TextChanged and CheckedChanged
                    // handlers. They write the same values back and rerun the test.
                    this.tbrMatchScore.Value = properties.MatchScore;
                    this.txtMatchScore.Text = properties.MatchScore.ToString();
                    this.chkInitials.Checked = properties.OptimizeForInitials;
                    this.chkMatchNulls.Checked = properties.MatchNulls;

                    this.chkRetainFirstDuplicate.Checked = properties.RetainFirstDuplicate;

                    // The test texts are cleared on every visit to page 2, so the label is reset
                    // to match the empty inputs.
                    this.txtTestWord1.Text = string.Empty;
                    this.txtTestWord2.Text = string.Empty;
                    this.lblTestResult.Text = "Unique : 0";

                    // This is the value to fall back to if the first score typed on this page is
                    // outside 0..100.
                    this._previousMatch = properties.MatchScore;

                    // The F1 keyword is switched per page and matches the topic that ShowHelp
                    // opens for page 2.
                    this.helpWizard.SetHelpKeyword(this, @"Using_DB\UD_De-Duplicate_Matching.htm");
                    break;
            }
        }

        /// <summary>
        /// Only page 1 has a rule, at least one column pair. Page 2 always passes because its
        /// controls cannot hold a score outside 0..100.
        /// </summary>
        protected override bool ValidatePage() {
            DeduplicationProperties properties = (DeduplicationProperties)this.Properties;
            switch (this.PageNumber) {
                case 1:
                    if (properties.Columns.Count == 0) {
                        MessageBox.Show(this, "You must compare at least one column.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
					// Any page other than 1 falls through to return true.
					break;
            }

            return true;
        }

        /// <summary>
        /// Pages 1 and 2 open the same topics that DisplayPage sets as F1 keywords. Any other page
        /// number opens the general de-duplicate topic.
        /// </summary>
        protected override void ShowHelp() {
            switch (this.PageNumber) {
                case 1:
                    System.Windows.Forms.Help.ShowHelp(this, 
                        Runtime.ApplicationFolder + @"\DS_User_Guide.chm", 
                        System.Windows.Forms.HelpNavigator.Topic, 
                        @"Using_DB\UD_De-Duplicate_Columns.htm");
                    break;

                case 2:
                    System.Windows.Forms.Help.ShowHelp(this, 
                        Runtime.ApplicationFolder + @"\DS_User_Guide.chm", 
                        System.Windows.Forms.HelpNavigator.Topic, 
                        @"Using_DB\UD_De-Duplicate_Matching.htm");
                    break;

                default:
                    System.Windows.Forms.Help.ShowHelp(this,
                        Runtime.ApplicationFolder + @"\DS_User_Guide.chm",
                        HelpNavigator.Topic,
                        @"Using_DB\UD_De-Duplicate.htm");
                    break;
            }
        }

        /// <summary>
        /// This override only forwards to the base class.
        /// </summary>
        protected override void PageChanged() {
            base.PageChanged();
        }

        #endregion


        #region Events

        /// <summary>
        /// Column edits are not copied into Properties here. This handler only tells the base
        /// wizard that the page changed.
        /// </summary>
        private void ipeColumns_ItemsChanged(object sender, EventArgs e) {
            this.PageChanged();
        }

        /// <summary>
        /// The guard stops the text box's TextChanged, raised by setting its Text here, from
        /// writing the score back into the slider.
        /// </summary>
        private void tbrMatchScore_Scroll(object sender, EventArgs e) {
            if (!this._holdUpdates) {
                this._holdUpdates = true;
                // The slider's range is 0..100, so its value can be stored without the range check
                // that the text box needs.
                int value = this.tbrMatchScore.Value;
                ((DeduplicationProperties)this.Properties).MatchScore = value;
                this.txtMatchScore.Text = value.ToString();
                this._previousMatch = value;
                // PageChanged runs after MatchScore is updated, so the base class sees the new
                // score.
                this.PageChanged();
                // The guard is released before TestWords, because TestWords only reads state and
                // raises no events of its own.
                this._holdUpdates = false;
                this.TestWords();
            }
        }

        /// <summary>
        /// Text that does not parse, including an empty box, counts as 0. So clearing the box sets
        /// the score to 0 rather than leaving the old value.
        /// </summary>
        private void txtScore_TextChanged(object sender, EventArgs e) {
            if (!this._holdUpdates) {
                this._holdUpdates = true;

                // TryParse sets value to 0 when parsing fails, so "" or "abc" gives 0. The score
                // box has a MaxLength of 5, so "99999" still parses and is then rejected by the
                // range check.
                int value = 0;
                int.TryParse(this.txtMatchScore.Text, out value);
                // Anything outside 0..100 is rejected by putting back the last accepted score. That
                // assignment re-enters this handler, and the held guard makes it a no-op.
                if (value >= 0 && value <= 100) {
                    ((DeduplicationProperties)this.Properties).MatchScore = value;
                    // With the guard held, tbrMatchScore_Scroll would do nothing even if it were
                    // raised here.
                    this.tbrMatchScore.Value = value;
                    this._previousMatch = value;
                    this.PageChanged();
                } else {
                    // For example, typing "150" one key at a time accepts 1, then 15, and then
                    // turns "150" back into "15".
                    this.txtMatchScore.Text = this._previousMatch.ToString();
                }

                // The guard is released on both branches, so the next real edit is handled.
                this._holdUpdates = false;
                this.TestWords();
            }
        }

        /// <summary>
        /// Only digits and control keys such as backspace get through. Setting KeyChar to 0
        /// swallows the key. Pasted text is not filtered here.
        /// </summary>
        private void txtScore_KeyPress(object sender, KeyPressEventArgs e) {
            // For example, "5" passes, "a" and "-" are dropped, and backspace passes as a control
            // character.
            if (!Char.IsControl(e.KeyChar)) {
                if (!Char.IsDigit(e.KeyChar)) {
                    e.KeyChar = (char)0;
                }
            }
        }

        private void butTest_Click(object sender, EventArgs e) {
            this.TestWords();
        }

        /// <summary>
        /// Each keystroke in either test box rescores both texts.
        /// </summary>
        private void txtTestWord1_TextChanged(object sender, EventArgs e) {
            this.TestWords();
        }

        private void txtTestWord2_TextChanged(object sender, EventArgs e) {
            this.TestWords();
        }

        /// <summary>
        /// The initials option changes how TextMatcher scores single letters, so the preview is
        /// refreshed.
        /// </summary>
        private void chkInitials_CheckedChanged(object sender, EventArgs e) {
            ((DeduplicationProperties)this.Properties).OptimizeForInitials = this.chkInitials.Checked;
            this.PageChanged();
            this.TestWords();
        }

        /// <summary>
        /// MatchNulls decides the empty-text case in TestWords, so the preview is rerun.
        /// </summary>
        private void chkMatchNulls_CheckedChanged(object sender, EventArgs e) {
            ((DeduplicationProperties)this.Properties).MatchNulls = this.chkMatchNulls.Checked;
            this.PageChanged();
            this.TestWords();
        }

        /// <summary>
        /// Scores the two test texts and shows whether they count as duplicates.
        /// </summary>
        private void TestWords() {
            DeduplicationProperties properties = (DeduplicationProperties)this.Properties; 
            // A new matcher on each call keeps TextMatcher's per-call working fields from being
            // shared between runs.
            TextMatcher matcher = new TextMatcher();
            // Trimming makes text that is only spaces count as empty in the MatchNulls check
            // below.
            string value1 = this.txtTestWord1.Text.Trim();
            string value2 = this.txtTestWord2.Text.Trim();

            matcher.InitialsOptimisation = properties.OptimizeForInitials;

            // An empty side counts as a full match only when MatchNulls is on. Otherwise the texts
            // are scored, and an empty side scores 0 from Match.
            if (string.IsNullOrEmpty(value1) || string.IsNullOrEmpty(value2)) {
                if (properties.MatchNulls) {
                    // The empty-side case reports 100 without calling Match.
                    this.lblTestResult.Text = "Duplicate : " + 100.ToString();
                    this.lblTestResult.ForeColor = Color.Red;
                    return;
                }
            }

            // Match returns 0..1. For example, "John Smith" against "Jon Smith" gives (0.75 + 1) /
            // 2 = 0.875, shown as 88.
            float match = matcher.Match(value1, value2);
            // For example, 0.875 becomes 87.5, and Convert.ToInt32 shows it as 88 because 88 is
            // the even neighbour.
            match *= 100;
            // Convert.ToInt32 rounds halves to even, so 82.5 becomes 82. A score equal to the
            // threshold counts as a duplicate.
            if (Convert.ToInt32(match) < properties.MatchScore) {
                // The same rounded value is used both for the comparison and for the label, so the
                // label and its colour always agree.
                this.lblTestResult.Text = "Unique : " + Convert.ToInt32(match).ToString(); 
                this.lblTestResult.ForeColor = Color.Green;
            } else {
                this.lblTestResult.Text = "Duplicate : " + Convert.ToInt32(match).ToString(); 
                this.lblTestResult.ForeColor = Color.Red;
            }
        }

        /// <summary>
        /// Retaining the first duplicate does not affect scoring, so this handler does not rerun
        /// TestWords.
        /// </summary>
        private void chkRetainFirstDuplicate_CheckedChanged(object sender, EventArgs e) {
            ((DeduplicationProperties)this.Properties).RetainFirstDuplicate = this.chkRetainFirstDuplicate.Checked;
            this.PageChanged();
        }

        #endregion


        #region Method

        /// <summary>
        /// Whether to ignore updates to prevent cascading events, since we have
        /// a slider tied to text.
        /// </summary>
        private bool _holdUpdates = false;
        
        /// <summary>
        /// Holds a reference to the previous match, where user entered an
        /// invalid number.
        /// </summary>
        private int _previousMatch = 0;

        #endregion

        #region Designer code

        /// <summary>
        /// When disposing is true, the components container is released if it exists. The base Form
        /// disposes its child controls.
        /// </summary>
        protected override void Dispose(bool disposing) 
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Both page panels sit at (0, 72) with size 518×264 and overlap completely. The
        /// SetChildIndex calls bring them in front of the header and footer, and DisplayPage's
        /// Visible switching decides which one shows.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlPage1 = new System.Windows.Forms.Panel();
            this.ipeColumns = new Vallerio.DataSlave.UI.Controls.ItemPairEditor();
            this.lblDescription = new System.Windows.Forms.Label();
            this.pnlPage2 = new System.Windows.Forms.Panel();
            this.chkRetainFirstDuplicate = new System.Windows.Forms.CheckBox();
            this.chkMatchNulls = new System.Windows.Forms.CheckBox();
            this.chkInitials = new System.Windows.Forms.CheckBox();
            this.grpTest = new System.Windows.Forms.GroupBox();
            this.lblTestResult = new System.Windows.Forms.Label();
            this.txtTestWord2 = new System.Windows.Forms.TextBox();
            this.txtTestWord1 = new System.Windows.Forms.TextBox();
            this.lblTestWord2 = new System.Windows.Forms.Label();
            this.lblTestWord1 = new System.Windows.Forms.Label();
            this.lblMatchScoreDescription = new System.Windows.Forms.Label();
            this.lblMatchScore = new System.Windows.Forms.Label();
            this.txtMatchScore = new System.Windows.Forms.TextBox();
            this.lblIdentical = new System.Windows.Forms.Label();
            this.lblDifferent = new System.Windows.Forms.Label();
            this.tbrMatchScore = new System.Windows.Forms.TrackBar();
            this.pnlPage1.SuspendLayout();
            this.pnlPage2.SuspendLayout();
            this.grpTest.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbrMatchScore)).BeginInit();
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
            this.pnlPage1.Controls.Add(this.ipeColumns);
            this.pnlPage1.Controls.Add(this.lblDescription);
            this.pnlPage1.Location = new System.Drawing.Point(0, 72);
            this.pnlPage1.Name = "pnlPage1";
            this.pnlPage1.Size = new System.Drawing.Size(518, 264);
            this.pnlPage1.TabIndex = 15;
            // 
            // ipeColumns
            // 
            this.ipeColumns.CanEditItem1 = true;
            this.ipeColumns.CanEditItem2 = true;
            this.ipeColumns.CanModify = true;
            this.ipeColumns.CanReorder = true;
            this.ipeColumns.Item1Header = "Item1";
            this.ipeColumns.Item2Header = "Item2";
            this.ipeColumns.Location = new System.Drawing.Point(12, 49);
            this.ipeColumns.Name = "ipeColumns";
            this.ipeColumns.ShowToolbar = true;
            this.ipeColumns.Size = new System.Drawing.Size(493, 201);
            this.ipeColumns.TabIndex = 0;
            this.ipeColumns.ItemsChanged += new System.EventHandler(this.ipeColumns_ItemsChanged);
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(12, 10);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(493, 36);
            this.lblDescription.TabIndex = 16;
            this.lblDescription.Text = "Select the columns to be compared in descending order. Note that selecting multip" +
                "le columns adverserly affects performance.";
            // 
            // pnlPage2
            // 
            this.pnlPage2.Controls.Add(this.chkRetainFirstDuplicate);
            this.pnlPage2.Controls.Add(this.chkMatchNulls);
            this.pnlPage2.Controls.Add(this.chkInitials);
            this.pnlPage2.Controls.Add(this.grpTest);
            this.pnlPage2.Controls.Add(this.lblMatchScoreDescription);
            this.pnlPage2.Controls.Add(this.lblMatchScore);
            this.pnlPage2.Controls.Add(this.txtMatchScore);
            this.pnlPage2.Controls.Add(this.lblIdentical);
            this.pnlPage2.Controls.Add(this.lblDifferent);
            this.pnlPage2.Controls.Add(this.tbrMatchScore);
            this.pnlPage2.Location = new System.Drawing.Point(0, 72);
            this.pnlPage2.Name = "pnlPage2";
            this.pnlPage2.Size = new System.Drawing.Size(518, 264);
            this.pnlPage2.TabIndex = 16;
            // 
            // chkRetainFirstDuplicate
            // 
            this.chkRetainFirstDuplicate.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkRetainFirstDuplicate.Location = new System.Drawing.Point(290, 108);
            this.chkRetainFirstDuplicate.Name = "chkRetainFirstDuplicate";
            this.chkRetainFirstDuplicate.Size = new System.Drawing.Size(212, 20);
            this.chkRetainFirstDuplicate.TabIndex = 38;
            this.chkRetainFirstDuplicate.Text = "Retain First Match?";
            this.chkRetainFirstDuplicate.UseVisualStyleBackColor = true;
            this.chkRetainFirstDuplicate.CheckedChanged += new System.EventHandler(this.chkRetainFirstDuplicate_CheckedChanged);
            // 
            // chkMatchNulls
            // 
            this.chkMatchNulls.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkMatchNulls.Location = new System.Drawing.Point(12, 134);
            this.chkMatchNulls.Name = "chkMatchNulls";
            this.chkMatchNulls.Size = new System.Drawing.Size(212, 20);
            this.chkMatchNulls.TabIndex = 37;
            this.chkMatchNulls.Text = "Match Nulls?";
            this.chkMatchNulls.UseVisualStyleBackColor = true;
            this.chkMatchNulls.CheckedChanged += new System.EventHandler(this.chkMatchNulls_CheckedChanged);
            // 
            // chkInitials
            // 
            this.chkInitials.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkInitials.Location = new System.Drawing.Point(12, 108);
            this.chkInitials.Name = "chkInitials";
            this.chkInitials.Size = new System.Drawing.Size(212, 20);
            this.chkInitials.TabIndex = 36;
            this.chkInitials.Text = "Optimize for Initials?";
            this.chkInitials.UseVisualStyleBackColor = true;
            this.chkInitials.CheckedChanged += new System.EventHandler(this.chkInitials_CheckedChanged);
            // 
            // grpTest
            // 
            this.grpTest.Controls.Add(this.lblTestResult);
            this.grpTest.Controls.Add(this.txtTestWord2);
            this.grpTest.Controls.Add(this.txtTestWord1);
            this.grpTest.Controls.Add(this.lblTestWord2);
            this.grpTest.Controls.Add(this.lblTestWord1);
            this.grpTest.Location = new System.Drawing.Point(15, 160);
            this.grpTest.Name = "grpTest";
            this.grpTest.Size = new System.Drawing.Size(487, 90);
            this.grpTest.TabIndex = 35;
            this.grpTest.TabStop = false;
            this.grpTest.Text = "Test Score";
            // 
            // lblTestResult
            // 
            this.lblTestResult.ForeColor = System.Drawing.Color.Green;
            this.lblTestResult.Location = new System.Drawing.Point(75, 69);
            this.lblTestResult.Name = "lblTestResult";
            this.lblTestResult.Size = new System.Drawing.Size(397, 19);
            this.lblTestResult.TabIndex = 39;
            this.lblTestResult.Text = "Unique : 0";
            // 
            // txtTestWord2
            // 
            this.txtTestWord2.Location = new System.Drawing.Point(75, 44);
            this.txtTestWord2.Name = "txtTestWord2";
            this.txtTestWord2.Size = new System.Drawing.Size(397, 21);
            this.txtTestWord2.TabIndex = 37;
            this.txtTestWord2.TextChanged += new System.EventHandler(this.txtTestWord2_TextChanged);
            // 
            // txtTestWord1
            // 
            this.txtTestWord1.Location = new System.Drawing.Point(75, 20);
            this.txtTestWord1.Name = "txtTestWord1";
            this.txtTestWord1.Size = new System.Drawing.Size(397, 21);
            this.txtTestWord1.TabIndex = 36;
            this.txtTestWord1.TextChanged += new System.EventHandler(this.txtTestWord1_TextChanged);
            // 
            // lblTestWord2
            // 
            this.lblTestWord2.AutoSize = true;
            this.lblTestWord2.Location = new System.Drawing.Point(17, 47);
            this.lblTestWord2.Name = "lblTestWord2";
            this.lblTestWord2.Size = new System.Drawing.Size(52, 15);
            this.lblTestWord2.TabIndex = 38;
            this.lblTestWord2.Text = "Words 2";
            // 
            // lblTestWord1
            // 
            this.lblTestWord1.AutoSize = true;
            this.lblTestWord1.Location = new System.Drawing.Point(17, 23);
            this.lblTestWord1.Name = "lblTestWord1";
            this.lblTestWord1.Size = new System.Drawing.Size(52, 15);
            this.lblTestWord1.TabIndex = 35;
            this.lblTestWord1.Text = "Words 1";
            // 
            // lblMatchScoreDescription
            // 
            this.lblMatchScoreDescription.Location = new System.Drawing.Point(12, 10);
            this.lblMatchScoreDescription.Name = "lblMatchScoreDescription";
            this.lblMatchScoreDescription.Size = new System.Drawing.Size(493, 23);
            this.lblMatchScoreDescription.TabIndex = 28;
            this.lblMatchScoreDescription.Text = "Please indicate the score two words must attain in order to be considered a match.";
            // 
            // lblMatchScore
            // 
            this.lblMatchScore.AutoSize = true;
            this.lblMatchScore.Location = new System.Drawing.Point(12, 84);
            this.lblMatchScore.Name = "lblMatchScore";
            this.lblMatchScore.Size = new System.Drawing.Size(192, 15);
            this.lblMatchScore.TabIndex = 27;
            this.lblMatchScore.Text = "Score needed to match two words";
            // 
            // txtMatchScore
            // 
            this.txtMatchScore.Location = new System.Drawing.Point(210, 81);
            this.txtMatchScore.MaxLength = 5;
            this.txtMatchScore.Name = "txtMatchScore";
            this.txtMatchScore.Size = new System.Drawing.Size(100, 21);
            this.txtMatchScore.TabIndex = 26;
            this.txtMatchScore.TextChanged += new System.EventHandler(this.txtScore_TextChanged);
            this.txtMatchScore.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtScore_KeyPress);
            // 
            // lblIdentical
            // 
            this.lblIdentical.AutoSize = true;
            this.lblIdentical.Location = new System.Drawing.Point(449, 58);
            this.lblIdentical.Name = "lblIdentical";
            this.lblIdentical.Size = new System.Drawing.Size(53, 15);
            this.lblIdentical.TabIndex = 25;
            this.lblIdentical.Text = "Identical";
            // 
            // lblDifferent
            // 
            this.lblDifferent.AutoSize = true;
            this.lblDifferent.Location = new System.Drawing.Point(12, 58);
            this.lblDifferent.Name = "lblDifferent";
            this.lblDifferent.Size = new System.Drawing.Size(53, 15);
            this.lblDifferent.TabIndex = 24;
            this.lblDifferent.Text = "Different";
            // 
            // tbrMatchScore
            // 
            this.tbrMatchScore.Location = new System.Drawing.Point(12, 36);
            this.tbrMatchScore.Name = "tbrMatchScore";
            this.tbrMatchScore.Size = new System.Drawing.Size(493, 45);
            this.tbrMatchScore.TabIndex = 23;
            this.tbrMatchScore.TickFrequency = 10;
            this.tbrMatchScore.Scroll += new System.EventHandler(this.tbrMatchScore_Scroll);
            // 
            // DeduplicationPropertiesWizard
            // 
            this.ClientSize = new System.Drawing.Size(518, 386);
            this.Controls.Add(this.pnlPage2);
            this.Controls.Add(this.pnlPage1);
            this.Name = "DeduplicationPropertiesWizard";
            this.Controls.SetChildIndex(this.pnlHeader, 0);
            this.Controls.SetChildIndex(this.pnlFooter, 0);
            this.Controls.SetChildIndex(this.pnlPage1, 0);
            this.Controls.SetChildIndex(this.pnlPage2, 0);
            this.pnlPage1.ResumeLayout(false);
            this.pnlPage2.ResumeLayout(false);
            this.pnlPage2.PerformLayout();
            this.grpTest.ResumeLayout(false);
            this.grpTest.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbrMatchScore)).EndInit();
            this.ResumeLayout(false);

        }

        private IContainer components;

        private Panel pnlPage1;
        private Label lblDescription;
        private Vallerio.DataSlave.UI.Controls.ItemPairEditor ipeColumns;
        private Panel pnlPage2;
        private Label lblMatchScoreDescription;
        private Label lblMatchScore;
        /// <summary>
        /// This box has a MaxLength of 5. Its range is enforced only by txtScore_TextChanged, and
        /// its keys are filtered by txtScore_KeyPress.
        /// </summary>
        private TextBox txtMatchScore;
        private Label lblIdentical;
        private Label lblDifferent;
        /// <summary>
        /// The designer sets no Minimum or Maximum here. The constructor sets the 0..100 range that
        /// the handlers rely on.
        /// </summary>
        private TrackBar tbrMatchScore;
        private GroupBox grpTest;
        private Label lblTestResult;
        private TextBox txtTestWord2;
        private TextBox txtTestWord1;
        private Label lblTestWord2;
        private Label lblTestWord1;
        private CheckBox chkInitials;
        private CheckBox chkMatchNulls;
        private CheckBox chkRetainFirstDuplicate;
        #endregion

	}
}
