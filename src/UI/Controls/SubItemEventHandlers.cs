using System;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Delegate used for the SubItemRemoved and SubItemAdded events
	/// </summary>
	public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);
}
