/*
 * Adds a statement box above the preview of the column-function dialog. Subclasses fill in
 * InitializeStatement, RefreshStatement and StatementClick. When StatementClick accepts a clicked
 * item, the statement is redrawn, OK is enabled and the function is tested again. Every Properties
 * assignment also redraws the statement.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Dialogs
{
	/// <summary>
	/// Summary description for ColumnFunctionStatementDialog.
	/// </summary>
	public class ColumnFunctionStatementDialog : Vallerio.DataSlave.UI.Dialogs.ColumnFunctionDialog
	{
		protected Vallerio.DataSlave.UI.Controls.StatementBox stmStatement;
        private System.ComponentModel.IContainer components;

		public ColumnFunctionStatementDialog()
		{
			InitializeComponent();

			// This runs from the constructor, so an override executes before the constructor body
			// of any further subclass.
			InitializeStatement();
			if (Preferences.HelpEnabled)
			{
				InitializeHelp("Reference.htm");
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.stmStatement = new Vallerio.DataSlave.UI.Controls.StatementBox();
			this.SuspendLayout();
			// 
			// butHelp
			// 
			this.butHelp.Location = new System.Drawing.Point(187, 216);
			this.butHelp.TabIndex = 3;
			// 
			// butOK
			// 
			this.butOK.Location = new System.Drawing.Point(268, 216);
			this.butOK.TabIndex = 4;
			// 
			// butCancel
			// 
			this.butCancel.Location = new System.Drawing.Point(349, 216);
			this.butCancel.TabIndex = 5;
			// 
			// preview
			// 
			this.preview.Location = new System.Drawing.Point(8, 96);
			this.preview.Size = new System.Drawing.Size(416, 104);
			this.preview.TabIndex = 1;
			// 
			// butTest
			// 
			this.butTest.TabIndex = 2;
			// 
			// stmStatement
			// 
			this.stmStatement.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.stmStatement.Location = new System.Drawing.Point(8, 8);
			this.stmStatement.Name = "stmStatement";
			this.stmStatement.Size = new System.Drawing.Size(416, 80);
			this.stmStatement.TabIndex = 0;
			this.stmStatement.ItemClick += new Vallerio.DataSlave.UI.Controls.StatementItemEventHandler(this.stmStatement_ItemClick);
			// 
			// ColumnFunctionStatementDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(432, 246);
			this.Controls.Add(this.stmStatement);
			this.Name = "ColumnFunctionStatementDialog";
			this.Text = "ColumnFunctionStatementDialog";
			this.Controls.SetChildIndex(this.butHelp, 0);
			this.Controls.SetChildIndex(this.butOK, 0);
			this.Controls.SetChildIndex(this.butCancel, 0);
			this.Controls.SetChildIndex(this.stmStatement, 0);
			this.Controls.SetChildIndex(this.butTest, 0);
			this.Controls.SetChildIndex(this.preview, 0);
			this.ResumeLayout(false);

		}
		#endregion

		#region Properties
		public Vallerio.DataSlave.UI.Controls.StatementBox Statement
		{
			get { return stmStatement; }
		}
		#endregion

        #region Events
        /// <summary>
        /// The redraw happens after base.OnPropertiesChanged, so PropertiesChanged subscribers run
        /// first.
        /// </summary>
        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            RefreshStatement();
        }

        protected virtual void InitializeStatement()
        {
        }

        protected virtual void RefreshStatement()
        {
        }

        /// <summary>
        /// Overrides return true when the click changed the properties; the default ignores every
        /// click.
        /// </summary>
        protected virtual bool StatementClick(Controls.StatementItem item)
        {
            return false;
        }

        private void stmStatement_ItemClick(object sender, Controls.StatementItemEventArgs e)
        {
            // This is the only place here that enables OK, which the designer leaves disabled.
            if (StatementClick(e.Item))
            {
                RefreshStatement();
                butOK.Enabled = true;
                TestFunction();
            }

        }
        #endregion
	}
}
