using System.Windows.Forms;
using Crownwood.DotNetMagic.Forms;

namespace Vallerio.DataSlave.UI
{
	/// <summary>
	/// Standard form for all DataSlave application windows.
	/// </summary>
	public class DataSlaveForm : DotNetMagicForm
	{
		/// <summary>
		/// Every application window takes its style and background colour from the shared Theme.
		/// </summary>
		public DataSlaveForm()
		{
			Style = Theme.Style;
			BackColor = Theme.Window;
		}
	}
}
