using System;
using System.Drawing;
using System.Windows.Forms;
using Vallerio.DataSlave.TableFunctions.Transform.Dialogs;
using Vallerio.DataSlave.UI;

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.Abbreviate
{
	/// <summary>
	/// Window of the abbreviation tool: the AbbreviationEditor with OK and Cancel.
	/// </summary>
	public class AbbreviationEditorDialog : DataSlaveForm
	{
		public AbbreviationEditorDialog()
		{
			AbbreviationEditor editor = new AbbreviationEditor();
			editor.Dock = DockStyle.Fill;
			NameWordDialog.AddButtons(this, editor);
			this.Text = "Abbreviation Editor";
			this.ClientSize = new Size(420, 340);
		}
	}

	/// <summary>
	/// Asks for a group name. OK is enabled only for a name that is not empty and not one of
	/// GroupNames (case ignored).
	/// </summary>
	public class AbbreviationGroupDialog : DataSlaveForm
	{
		private TextBox _groupName = new TextBox();
		private Button _ok;
		private string[] _groupNames = new string[0];

		public AbbreviationGroupDialog()
		{
			Label label = new Label();
			label.Text = "&Group Name";
			this.Text = "Abbreviation Group";
			this.ClientSize = new Size(300, 90);
			this._groupName.Name = "txtGroupName";
			this._groupName.TextChanged += delegate { this.RefreshButtonState(); };
			this._ok = NameWordDialog.AddButtons(this, label, this._groupName);
			this._ok.Enabled = false;
		}

		private void RefreshButtonState()
		{
			this._ok.Enabled = this.GroupName != string.Empty && Array.FindIndex(this._groupNames, name => string.Equals(name, this.GroupName, StringComparison.OrdinalIgnoreCase)) < 0;
		}

		public string GroupName
		{
			get { return this._groupName.Text.Trim(); }
			set { this._groupName.Text = value; }
		}

		public string[] GroupNames
		{
			set
			{
				this._groupNames = value;
				this.RefreshButtonState();
			}
		}
	}
}
