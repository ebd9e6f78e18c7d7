using System;

namespace Vallerio.DataSlave.UI.Controls.Mapping
{
	/// <summary>
	/// Delegate used for the Move event
	/// </summary>
	public delegate void MoveEventHandler(object sender, MoveEventArgs me);
}
