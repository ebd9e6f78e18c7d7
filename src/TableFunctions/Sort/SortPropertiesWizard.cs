/*
 * Single-page dialog that edits the column sort order held in SortProperties, using a
 * ColumnSortEditor. Before showing it, the caller fills Columns with the available names and
 * assigns Properties. DisplayPage passes both to the editor, and every ChangesMade event stores a
 * copy of the editor's sorting back into the properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Wizard;
using static Vallerio.DataSlave.Runtime;
using System.Collections.Specialized;


namespace Vallerio.DataSlave.TableFunctions.Sort
{
	public class SortPropertiesWizard : WizardDialog
	{
		private System.Windows.Forms.Panel pnlPage1;
		private System.ComponentModel.IContainer components;
		private Vallerio.DataSlave.UI.Controls.ColumnSortEditor cseEditor;
		/// <summary>
		/// The column names offered to the editor. The list starts empty and is read only by
		/// DisplayPage.
		/// </summary>
		private StringCollection _columns = new StringCollection();

		public SortPropertiesWizard(): base()
		{
			InitializeComponent();
			
			// Next stays disabled until the editor reports a change.
			this.NextButtonEnabled = false;
			// Single-page wizard, so DisplayPage handles only page 1.
			this.TotalPages = 1;

            if (UI.Preferences.HelpEnabled)
            {
                this.helpWizard.HelpNamespace = Runtime.ApplicationFolder + "\\DS_User_Guide.chm";
                this.helpWizard.SetHelpKeyword(this, "Reference.htm");
                this.helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
            }
		}

		/// <summary>
		/// Returns the live collection, so callers add names to it rather than replacing it.
		/// </summary>
		public StringCollection Columns
		{
			get { return _columns; }
		}

		protected override void DisplayPage()
		{
			// A direct cast, so a Properties value of any other type throws InvalidCastException
			// here.
			SortProperties props = (SortProperties)(this.Properties);
			switch (this.PageNumber)
			{
				case 1:
					this.pnlPage1.Visible = true;

					this.PageTitle = "Column Sort Order";
					this.PageDescription = "Specify the columns and the direction that they should be sorted in.";
					// Editor is filled from the columns added by the caller before ShowDialog;
					// they must be added first to appear.
					cseEditor.SetColumns(_columns, props.ColumnSorting);
					break;
				default:
					// Any other page number returns before the help keyword is set.
					return;
			}
			this.helpWizard.SetHelpKeyword(this, "Using_DB\\UD_Sort.htm");
		}

		private void cseEditor_ChangesMade(object sender, EventArgs e)
		{
			SortProperties props = (SortProperties)(this.Properties);
            // Stores a clone so later edits in the editor do not alter the saved properties until
            // the next change event.
            props.ColumnSorting = cseEditor.ColumnSorting.Clone();
			// Notifies the wizard base that page data changed.
			PageChanged();
			this.NextButtonEnabled = true;
		}

		protected override void ShowHelp()
		{
			switch (this.PageNumber)
			{
				case 1:
					// Both branches open the same topic since there is one page.
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Sort.htm");
					break;
				default:
					Help.ShowHelp(this, Runtime.ApplicationFolder + "\\DS_User_Guide.chm", HelpNavigator.Topic, "Using_DB\\UD_Sort.htm");
					break;
			}
		}
		#region Windows Form Designer generated code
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

		/// <summary>
		/// cseEditor is added to the form itself rather than to pnlPage1, which sits inside
		/// pnlHeader. The editor is therefore placed by its own location, 84 pixels down, below the
		/// 68-pixel header, and is brought to the front before the header and footer.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SortPropertiesWizard));
			this.pnlPage1 = new System.Windows.Forms.Panel();
			this.cseEditor = new Vallerio.DataSlave.UI.Controls.ColumnSortEditor();
			this.pnlHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlHeader
			// 
			this.pnlHeader.Controls.Add(this.pnlPage1);
			this.pnlHeader.Size = new System.Drawing.Size(532, 68);
			this.pnlHeader.Controls.SetChildIndex(this.pnlPage1, 0);
			// 
			// pnlFooter
			// 
			this.pnlFooter.Location = new System.Drawing.Point(0, 338);
			this.pnlFooter.Size = new System.Drawing.Size(518, 48);
			// 
			// pnlPage1
			// 
			this.pnlPage1.Location = new System.Drawing.Point(0, 72);
			this.pnlPage1.Name = "pnlPage1";
			this.pnlPage1.Size = new System.Drawing.Size(552, 264);
			this.pnlPage1.TabIndex = 14;
			// 
			// cseEditor
			// 
			this.cseEditor.Location = new System.Drawing.Point(12, 84);
			this.cseEditor.Name = "cseEditor";
			this.cseEditor.Size = new System.Drawing.Size(494, 238);
			this.cseEditor.TabIndex = 14;
			this.cseEditor.ChangesMade += new System.EventHandler(this.cseEditor_ChangesMade);
			// 
			// SortPropertiesWizard
			// 
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.cseEditor);
			this.Name = "SortPropertiesWizard";
			this.Controls.SetChildIndex(this.cseEditor, 0);
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.pnlHeader.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
