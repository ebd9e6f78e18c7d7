using System;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Delegate used for the SelectionChanged events
	/// </summary>
	public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
