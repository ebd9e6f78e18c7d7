using System;

namespace Vallerio.DataSlave.UI.Controls.Mapping
{
	/// <summary>
	/// Delegate used for the MapObject control events
	/// </summary>
	public delegate void MapObjectEventHandler(object sender, MapObjectEventArgs e);
}
