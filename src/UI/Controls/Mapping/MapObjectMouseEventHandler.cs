namespace Vallerio.DataSlave.UI.Controls.Mapping
{
	/// <summary>
	/// Defines a delegate used for all MapObject Mouse events.
	/// </summary>
	public delegate void MapObjectMouseEventHandler(object sender, MapObjectMouseEventArgs e);
}
