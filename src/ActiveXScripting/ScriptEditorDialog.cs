using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Vallerio.DataSlave.UI;

namespace Vallerio.DataSlave.ActiveXScripting
{
	/// <summary>
	/// Dialog for editing scripts
	/// </summary>
	public class ScriptEditorDialog : DataSlaveForm
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Created in InitializeComponent. Code and Objects only forward to it.
		/// </summary>
		public ScriptEditor ScriptEditor;

		/// <summary>
		/// Constructor
		/// </summary>
		public ScriptEditorDialog()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
		}

		/// <summary>
		/// Dispose of resources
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

		#region COMPONENT DESIGNER CODE

		/// <summary>
		/// Required method for Windows Form Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ScriptEditor = new ScriptEditor();
			this.SuspendLayout();
			// 
			// ScriptEditor
			// 
			this.ScriptEditor.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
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
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ScriptEditor});
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(328, 280);
			this.Name = "ScriptEditorDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Script Editor";
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Get or set current code
		/// </summary>
		public ScriptCode Code
		{
			get
			{
				return ScriptEditor.Code;
			}
			// The same object is passed through, so it must not be null, and the editor writes
			// later edits into it.
			set
			{
				ScriptEditor.Code = value;
			}
		}

		/// <summary>
		/// Get the list of semi-private objects
		/// </summary>
		public ScriptObjects Objects
		{
			get
			{
				return ScriptEditor.Objects;
			}
		}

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
