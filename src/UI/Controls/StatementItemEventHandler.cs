namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Summary description for StatementItemEventHandler.
	/// </summary>
	public delegate void StatementItemEventHandler(object sender, StatementItemEventArgs e);
}
