using System;

namespace Vallerio.DataSlave.UI.Controls.Mapping
{
	/// <summary>
	/// Delegate used for the Linked event
	/// </summary>
	public delegate void LinkedEventHandler(object sender, LinkedEventArgs e);
}
