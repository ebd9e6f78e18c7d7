using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Controls.Mapping
{
	/// <summary>
	/// Defines the delegate called when the text is updated.
	/// </summary>
	public delegate void TextEditEventHandler(object sender, TextEditEventArgs e);
}
