namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Summary description for ListBarLabelEditEvent.
	/// </summary>
	public delegate void ListBarLabelEditEventHandler(object sender, ListBarLabelEditEventArgs e);
}
