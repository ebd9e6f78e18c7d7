/*
 * Enumerates the ListBar drawing styles with explicit values 0 to 2, and each member carries a
 * Description attribute that property grids can show.
 */
using System.ComponentModel;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Summary description for ListBarDrawStyle.
	/// </summary>
	[Description("Enumeration specifying the ListBar control drawing style.")]
	public enum ListBarDrawStyle
	{
		/// <summary>
		/// Zero is the enum's default value, so an unset field of this type means this style.
		/// </summary>
		[Description("The ListBar will draw using the style of the original Office releases.")]
		ListBarDrawStyleNormal = 0,
		[Description("The ListBar will draw using the Office XP style.")]
		ListBarDrawStyleOfficeXP = 1,
		[Description("The ListBar will draw using the Office 2003 style (not implemented yet).")]
		ListBarDrawStyleOffice2003 = 2
	}
}
