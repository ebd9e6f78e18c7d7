/*
 * Hosts a ScriptEditor in a resizable dialog centred on its parent. Code and Objects are passed
 * straight to that control, so reading Code after editing returns the same ScriptCode instance the
 * editor has been updating.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Vallerio.DataSlave.Scripting
{
	/// <summary>
	/// Summary description for ScriptEditorDialog.
	/// </summary>
	public class ScriptEditorDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// A public field, so callers can reach the editor's engine and ScriptChanged event
		/// directly.
		/// </summary>
		public ScriptEditor ScriptEditor;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ScriptEditorDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.ScriptEditor = new ScriptEditor();
			this.SuspendLayout();
			// 
			// ScriptEditor
			// 
			this.ScriptEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.ScriptEditor.Location = new System.Drawing.Point(8, 8);
			this.ScriptEditor.Name = "ScriptEditor";
			this.ScriptEditor.Size = new System.Drawing.Size(536, 280);
			this.ScriptEditor.TabIndex = 0;
			this.ScriptEditor.ScriptChanged += new System.EventHandler(this.ScriptEditor_ScriptChanged);
			// 
			// ScriptEditorDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(552, 334);
			this.Controls.Add(this.ScriptEditor);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(328, 280);
			this.Name = "ScriptEditorDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Script Editor";
			this.ResumeLayout(false);

		}
		#endregion

		#region Properties
		/// <summary>
		/// Setting it runs the editor's Code setter, which loads the text and selects the language.
		/// </summary>
		public ScriptCode Code
		{
			get { return ScriptEditor.Code; }
			set { ScriptEditor.Code = value; }
		}

		public ScriptObjects Objects
		{
			get { return ScriptEditor.Objects; }
		}
		#endregion

		private void txtScript_Enter(object sender, System.EventArgs e)
		{
		}

		private void txtScript_Leave(object sender, System.EventArgs e)
		{
		}

		private void ScriptEditor_ScriptChanged(object sender, System.EventArgs e)
		{
		}
	}
}
