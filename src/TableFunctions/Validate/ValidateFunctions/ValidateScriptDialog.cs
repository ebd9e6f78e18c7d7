/*
 * Provides a dialog for writing a validation script and trying it on preview values. The script
 * and its objects live in the editor control, which Code and Objects pass through, and each script
 * edit enables OK. TestFunction gathers one preview value per function input, runs the script's
 * Validate function, stores the boolean in Output1 and shows a pass or fail icon with a label.
 */
namespace Vallerio.DataSlave.TableFunctions.Validate.ValidateFunctions
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Vallerio.DataSlave.ActiveXScripting;
    using Vallerio.DataSlave.Common;
    using Vallerio.DataSlave.Mapping;
    using static Vallerio.DataSlave.Runtime;
    using Vallerio.DataSlave.UI;
    using Vallerio.DataSlave.UI.Controls;
    using Vallerio.DataSlave.UI.Dialogs;

    public class ValidateScriptDialog : ColumnFunctionDialog
    {
        private System.ComponentModel.IContainer components;
        private ScriptEditor ScriptEditor;
        private Label lblPreviewResult;
        /// <summary>
        /// Shows the Pass or Fail icon from the 32x32 cache; its index starts at -1, so nothing
        /// shows before the first successful test.
        /// </summary>
        private ImageListImage iliPreviewResult;

        public ValidateScriptDialog()
        {
            this.InitializeComponent();


            // Must follow InitializeComponent, which sets this image list to null.
            this.iliPreviewResult.ImageList = IconCache.ImageList32x32;

            // The help page is attached only when help is enabled in preferences.
            if (Preferences.HelpEnabled)
                this.InitializeHelp("Reference\\Validate\\Val_Script.htm");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            Vallerio.DataSlave.ActiveXScripting.ScriptCode scriptCode1 = new Vallerio.DataSlave.ActiveXScripting.ScriptCode();
            this.ScriptEditor = new ScriptEditor();
            this.lblPreviewResult = new System.Windows.Forms.Label();
            this.iliPreviewResult = new Vallerio.DataSlave.UI.Controls.ImageListImage();
            this.SuspendLayout();
            // 
            // butHelp
            // 
            this.butHelp.Location = new System.Drawing.Point(335, 370);
            this.butHelp.Size = new System.Drawing.Size(90, 25);
            this.butHelp.TabIndex = 5;
            this.butHelp.Text = "Help";
            // 
            // butOK
            // 
            this.butOK.Location = new System.Drawing.Point(434, 370);
            this.butOK.Size = new System.Drawing.Size(90, 25);
            this.butOK.TabIndex = 6;
            this.butOK.Text = "OK";
            // 
            // butCancel
            // 
            this.butCancel.Location = new System.Drawing.Point(530, 370);
            this.butCancel.Size = new System.Drawing.Size(90, 25);
            this.butCancel.TabIndex = 7;
            this.butCancel.Text = "Cancel";
            // 
            // preview
            // 
            this.preview.Location = new System.Drawing.Point(10, 266);
            this.preview.Size = new System.Drawing.Size(613, 87);
            this.preview.TabIndex = 1;
            // 
            // butTest
            // 
            this.butTest.Location = new System.Drawing.Point(10, 370);
            this.butTest.Size = new System.Drawing.Size(90, 25);
            this.butTest.TabIndex = 2;
            // 
            // ScriptEditor
            // 
            this.ScriptEditor.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            scriptCode1.Code = "";
            scriptCode1.Language = "VBScript";
            this.ScriptEditor.Code = scriptCode1;
            this.ScriptEditor.Location = new System.Drawing.Point(10, 9);
            this.ScriptEditor.Name = "ScriptEditor";
            this.ScriptEditor.Size = new System.Drawing.Size(613, 251);
            this.ScriptEditor.TabIndex = 0;
            this.ScriptEditor.ScriptChanged += new System.EventHandler(this.ScriptEditor_ScriptChanged);
            // 
            // lblPreviewResult
            // 
            this.lblPreviewResult.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPreviewResult.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblPreviewResult.Location = new System.Drawing.Point(144, 373);
            this.lblPreviewResult.Name = "lblPreviewResult";
            this.lblPreviewResult.Size = new System.Drawing.Size(188, 16);
            this.lblPreviewResult.TabIndex = 4;
            this.lblPreviewResult.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // iliPreviewResult
            // 
            this.iliPreviewResult.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.iliPreviewResult.ImageIndex = -1;
            this.iliPreviewResult.ImageList = null;
            this.iliPreviewResult.Location = new System.Drawing.Point(107, 360);
            this.iliPreviewResult.Name = "iliPreviewResult";
            this.iliPreviewResult.Size = new System.Drawing.Size(32, 32);
            this.iliPreviewResult.TabIndex = 3;
            this.iliPreviewResult.Text = "iliPreviewResult";
            // 
            // ValidateScriptDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(632, 402);
            this.Controls.Add(this.ScriptEditor);
            this.Controls.Add(this.iliPreviewResult);
            this.Controls.Add(this.lblPreviewResult);
            this.MinimumSize = new System.Drawing.Size(560, 360);
            this.Name = "ValidateScriptDialog";
            this.Text = "Script";
            this.Controls.SetChildIndex(this.butCancel, 0);
            this.Controls.SetChildIndex(this.butOK, 0);
            this.Controls.SetChildIndex(this.butHelp, 0);
            this.Controls.SetChildIndex(this.butTest, 0);
            this.Controls.SetChildIndex(this.preview, 0);
            this.Controls.SetChildIndex(this.lblPreviewResult, 0);
            this.Controls.SetChildIndex(this.iliPreviewResult, 0);
            this.Controls.SetChildIndex(this.ScriptEditor, 0);
            this.ResumeLayout(false);

        }
        #endregion

        #region Properties

        /// <summary>
        /// Both accessors go through the editor, which the designer starts on empty VBScript code.
        /// </summary>
        public ScriptCode Code
        {
            get { return this.ScriptEditor.Code; }
            set { this.ScriptEditor.Code = value; }
        }

        public ScriptObjects Objects
        {
            get { return this.ScriptEditor.Objects; }
        }
        #endregion

        #region Event Handlers
        private void ScriptEditor_ScriptChanged(object sender, EventArgs e)
        {
            // Only a script edit enables OK here.
            this.butOK.Enabled = true;
        }
        #endregion

        public override bool TestFunction()
        {
            bool retval = false;
            // Sized by the input count; with zero inputs Validate runs with no arguments.
            object[] vargs = new object[this.Function.Inputs.Count];

            // Preview input names are one-based: array index 0 reads "Input1".
            for (int i = 0; i < this.Function.Inputs.Count; i++)
                vargs[i] = this.preview.GetInputValue("Input" + (i+1));

            try
            {
                // The script must define a function named Validate taking one argument per input,
                // in Input1..InputN order. Its result goes through Convert.ToBoolean, so a result
                // that cannot convert throws here.
                object ret = this.ScriptEditor.ScriptEngine.Run("Validate", ref vargs);
                retval = Convert.ToBoolean(ret);

                // Reached only after conversion succeeds, so Output1 keeps its old value when the
                // run throws.
                this.preview.UpdateOutputValue("Output1", retval);

                if (retval == true)
                {
                    this.iliPreviewResult.ImageIndex = (int)Icons.Pass;
                    this.lblPreviewResult.Text = "Column is Valid";
                }
                else
                {
                    this.iliPreviewResult.ImageIndex = (int)Icons.Fail;
                    this.lblPreviewResult.Text = "Column is Invalid";
                }
            }
            catch (Exception e)
            {
                // A failed run leaves the previous icon and label showing and returns false.
                MessageBox.Show(this, e.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
			// False covers both an invalid result and a run that threw.
			return retval;
        }
    }
}
