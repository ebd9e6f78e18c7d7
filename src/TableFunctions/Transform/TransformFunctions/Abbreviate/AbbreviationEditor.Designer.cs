namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.Abbreviate
{
    partial class AbbreviationEditor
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
            this.tsMenu = new System.Windows.Forms.ToolStrip();
            this.tvwAbbreviations = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // tsMenu
            // 
            this.tsMenu.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsMenu.Location = new System.Drawing.Point(0, 0);
            this.tsMenu.Name = "tsMenu";
            this.tsMenu.Size = new System.Drawing.Size(345, 25);
            this.tsMenu.TabIndex = 0;
            this.tsMenu.TabStop = true;
            // 
            // tvwAbbreviations
            // 
            this.tvwAbbreviations.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvwAbbreviations.HideSelection = false;
            this.tvwAbbreviations.Indent = 15;
            this.tvwAbbreviations.Location = new System.Drawing.Point(0, 25);
            this.tvwAbbreviations.Name = "tvwAbbreviations";
            this.tvwAbbreviations.ShowLines = false;
            this.tvwAbbreviations.ShowRootLines = false;
            this.tvwAbbreviations.Size = new System.Drawing.Size(345, 202);
            this.tvwAbbreviations.TabIndex = 0;
            this.tvwAbbreviations.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvwAbbreviations_NodeMouseDoubleClick);
            this.tvwAbbreviations.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvwAbbreviations_AfterCheck);
            this.tvwAbbreviations.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwAbbreviations_AfterSelect);
            this.tvwAbbreviations.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tvwAbbreviations_KeyDown);
            // 
            // AbbreviationEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tvwAbbreviations);
            this.Controls.Add(this.tsMenu);
            this.Name = "AbbreviationEditor";
            this.Size = new System.Drawing.Size(345, 227);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip tsMenu;
        private System.Windows.Forms.TreeView tvwAbbreviations;
    }
}
