/*
 * Enumerates four views for a group's items, pairing icon size (large or small) with whether text
 * is shown; values run 0 to 3.
 */
using System.ComponentModel;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Summary description for ListBarGroupView.
	/// </summary>
	[Description("Enumeration specifying the view to use for the items within a group.")]
	public enum ListBarGroupView
	{
		[Description("The ListBar will display using large icons, with the text underneath.")]
		LargeIcons = 0,
		[Description("The ListBar will display using small icons, with text to the left.")]
		SmallIcons = 1,
		/// <summary>
		/// Values 2 and 3 are the text-less counterparts of 0 and 1, so an odd value always means
		/// small icons.
		/// </summary>
		[Description("The ListBar will display large icons with no text.")]
		LargeIconsOnly = 2,
		[Description("The ListBar will display small icons with no text.")]
		SmallIconsOnly = 3
    }
}
