namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.NameSplit
{
    partial class NameWordEditor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NameWordEditor));
            this.tsMenu = new System.Windows.Forms.ToolStrip();
            this.butTitles = new System.Windows.Forms.ToolStripButton();
            this.butLastNamePrefixes = new System.Windows.Forms.ToolStripButton();
            this.butPostNominalLetters = new System.Windows.Forms.ToolStripButton();
            this.sepEdit = new System.Windows.Forms.ToolStripSeparator();
            this.lstWords = new System.Windows.Forms.ListBox();
            this.tsMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsMenu
            // 
            this.tsMenu.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.butTitles,
            this.butLastNamePrefixes,
            this.butPostNominalLetters,
            this.sepEdit});
            this.tsMenu.Location = new System.Drawing.Point(0, 0);
            this.tsMenu.Name = "tsMenu";
            this.tsMenu.Size = new System.Drawing.Size(351, 25);
            this.tsMenu.TabIndex = 0;
            this.tsMenu.Text = "toolStrip1";
            // 
            // butTitles
            // 
            this.butTitles.Checked = true;
            this.butTitles.CheckOnClick = true;
            this.butTitles.CheckState = System.Windows.Forms.CheckState.Checked;
            this.butTitles.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.butTitles.Image = ((System.Drawing.Image)(resources.GetObject("butTitles.Image")));
            this.butTitles.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butTitles.Name = "butTitles";
            this.butTitles.Size = new System.Drawing.Size(36, 22);
            this.butTitles.Text = "Titles";
            this.butTitles.ToolTipText = "Displays the available titles";
            this.butTitles.CheckedChanged += new System.EventHandler(this.butTitles_CheckedChanged);
            // 
            // butLastNamePrefixes
            // 
            this.butLastNamePrefixes.CheckOnClick = true;
            this.butLastNamePrefixes.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.butLastNamePrefixes.Image = ((System.Drawing.Image)(resources.GetObject("butLastNamePrefixes.Image")));
            this.butLastNamePrefixes.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butLastNamePrefixes.Name = "butLastNamePrefixes";
            this.butLastNamePrefixes.Size = new System.Drawing.Size(113, 22);
            this.butLastNamePrefixes.Text = "Family Name Prefixes";
            this.butLastNamePrefixes.ToolTipText = "Displays the available family name prefixes";
            this.butLastNamePrefixes.CheckedChanged += new System.EventHandler(this.butLastNamePrefixes_CheckedChanged);
            // 
            // butPostNominalLetters
            // 
            this.butPostNominalLetters.CheckOnClick = true;
            this.butPostNominalLetters.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.butPostNominalLetters.Image = ((System.Drawing.Image)(resources.GetObject("butPostNominalLetters.Image")));
            this.butPostNominalLetters.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butPostNominalLetters.Name = "butPostNominalLetters";
            this.butPostNominalLetters.Size = new System.Drawing.Size(112, 22);
            this.butPostNominalLetters.Text = " Post Nominal Letters";
            this.butPostNominalLetters.ToolTipText = "Displays the available post nominal letters";
            this.butPostNominalLetters.CheckedChanged += new System.EventHandler(this.butPostNominalLetters_CheckedChanged);
            // 
            // sepEdit
            // 
            this.sepEdit.Name = "sepEdit";
            this.sepEdit.Size = new System.Drawing.Size(6, 25);
            // 
            // lstWords
            // 
            this.lstWords.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstWords.FormattingEnabled = true;
            this.lstWords.Location = new System.Drawing.Point(0, 25);
            this.lstWords.Name = "lstWords";
            this.lstWords.Size = new System.Drawing.Size(351, 238);
            this.lstWords.TabIndex = 1;
            this.lstWords.DoubleClick += new System.EventHandler(this.lstWords_DoubleClick);
            this.lstWords.SelectedIndexChanged += new System.EventHandler(this.lstWords_SelectedIndexChanged);
            this.lstWords.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstWords_KeyDown);
            // 
            // NameWordEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lstWords);
            this.Controls.Add(this.tsMenu);
            this.MinimumSize = new System.Drawing.Size(350, 270);
            this.Name = "NameWordEditor";
            this.Size = new System.Drawing.Size(351, 273);
            this.tsMenu.ResumeLayout(false);
            this.tsMenu.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip tsMenu;
        private System.Windows.Forms.ToolStripButton butTitles;
        private System.Windows.Forms.ToolStripButton butLastNamePrefixes;
        private System.Windows.Forms.ToolStripButton butPostNominalLetters;
        private System.Windows.Forms.ToolStripSeparator sepEdit;
        private System.Windows.Forms.ListBox lstWords;
    }
}
