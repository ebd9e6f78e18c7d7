using System;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Delegate used for the ItemClicked event
	/// </summary>
	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);
}
