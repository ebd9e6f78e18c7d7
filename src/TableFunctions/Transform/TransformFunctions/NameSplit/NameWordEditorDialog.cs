using System.Drawing;
using System.Windows.Forms;
using Vallerio.DataSlave.TableFunctions.Transform.Dialogs;
using Vallerio.DataSlave.UI;

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.NameSplit
{
	/// <summary>
	/// Window of the name definitions tool: the NameWordEditor with OK and Cancel.
	/// </summary>
	public class NameWordEditorDialog : DataSlaveForm
	{
		public NameWordEditorDialog()
		{
			NameWordEditor editor = new NameWordEditor();
			editor.Dock = DockStyle.Fill;
			NameWordDialog.AddButtons(this, editor);
			this.Text = "Name Definitions Editor";
			this.ClientSize = new Size(420, 340);
		}
	}
}
