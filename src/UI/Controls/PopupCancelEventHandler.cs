using System;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Delegate used for the PopupCancel event
	/// </summary>
	public delegate void PopupCancelEventHandler( object sender, EventArgs e );
}
