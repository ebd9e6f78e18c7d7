/*
 * Declares delegates for group and item notifications and for mapping a row to an icon index, and
 * an enum of start and end colors for a button's up, hot and down states.
 */
namespace Vallerio.DataSlave.UI.Controls
{
	public delegate void GroupClickedEventHandler(object sender, GroupClickedEventArgs e);
	public delegate void BeforeGroupChangedEventHandler(object sender, BeforeGroupChangedEventArgs e);
	public delegate void BeforeItemClickedEventHandler(object sender, BeforeItemClickedEventArgs e);
	public delegate int DelegateGetIconIndexForRow(int row);

	/// <summary>
	/// Part colors of Button
	/// </summary>
	public enum ButtonPartColor
	{
		buttonUpStartColor=0,
		buttonUpEndColor,
		buttonHotStartColor,
		buttonHotEndColor,
		buttonDownStartColor,
		buttonDownEndColor,
	}
}
