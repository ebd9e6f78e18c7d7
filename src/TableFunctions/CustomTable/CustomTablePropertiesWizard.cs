/*
 * One-page wizard that edits the column list of a custom table's schema through a schema editor
 * control, reporting each change to the wizard base through PageChanged.
 */
using System;
using System.Windows.Forms;

using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Wizard;

namespace Vallerio.DataSlave.TableFunctions.CustomTable
{
	/// <summary>
	/// One-page wizard that edits the columns of a CustomTableProperties schema; the rows are typed
	/// in the table itself.
	/// </summary>
	public class CustomTablePropertiesWizard : WizardDialog
	{
		/// <summary>
		/// Set by the caller when the table has no rows yet; it enables the starter column in
		/// DisplayPage.
		/// </summary>
		private bool _defaultSchema;
		private Panel pnlPage1;
		private Vallerio.DataSlave.UI.Controls.SchemaEditor2 sedSchema;

		/// <summary>
		/// With defaultSchema (a table without rows) an empty schema starts with one text column.
		/// </summary>
		public CustomTablePropertiesWizard(bool defaultSchema)
		{
			InitializeComponent();
			_defaultSchema = defaultSchema;
			this.Properties = new CustomTableProperties();
			this.TotalPages = 1;

			if (Preferences.HelpEnabled)
			{
				this.helpWizard.HelpNamespace = Runtime.ApplicationFolder + "\\DS_User_Guide.chm";
				this.helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Custom.htm");
				this.helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
			}
		}

		protected override void DisplayPage()
		{
			SchemaTable schema = ((CustomTableProperties)this.Properties).Schema;
			this.PageTitle = "Columns";
			this.PageDescription = "Define the columns of the table.";
			// The starter column is added only to an empty schema, so reopening a table that
			// already has columns changes nothing.
			if (_defaultSchema && schema.Columns.Count == 0)
				schema.Columns.Add(new SchemaColumn("NewColumn1", typeof(string), 255, false));
			sedSchema.Schema = schema;
		}

		protected override void ShowHelp()
		{
			Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, @"Using_DB\UD_Custom.htm");
		}

		private void sedSchema_SchemaChanged(object sender, EventArgs e)
		{
			PageChanged();
		}

		/// <summary>
		/// The SetChildIndex calls at the end bring the page panel to the front, ahead of the
		/// header and footer.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlPage1 = new System.Windows.Forms.Panel();
			this.sedSchema = new Vallerio.DataSlave.UI.Controls.SchemaEditor2();
			this.pnlPage1.SuspendLayout();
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
			this.pnlPage1.Controls.Add(this.sedSchema);
			this.pnlPage1.Location = new System.Drawing.Point(0, 72);
			this.pnlPage1.Name = "pnlPage1";
			this.pnlPage1.Size = new System.Drawing.Size(518, 264);
			this.pnlPage1.TabIndex = 14;
			// 
			// sedSchema
			// 
			this.sedSchema.Location = new System.Drawing.Point(12, 8);
			this.sedSchema.Name = "sedSchema";
			this.sedSchema.Size = new System.Drawing.Size(494, 248);
			this.sedSchema.TabIndex = 0;
			this.sedSchema.SchemaChanged += new System.EventHandler(this.sedSchema_SchemaChanged);
			// 
			// CustomTablePropertiesWizard
			// 
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.pnlPage1);
			this.Name = "CustomTablePropertiesWizard";
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.pnlPage1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
