namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Summary description for SubItemEndEditting.
	/// </summary>
	public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);
}
