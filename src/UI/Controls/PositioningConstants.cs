namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Summary description for PositioningConstants.
	/// </summary>
	public enum PositioningConstants : int
	{
		/// <summary>
		/// Matches ImagePosition value for value; changing one order breaks casts between them.
		/// </summary>
		Top				= 0,
		Left			= 1,
		Bottom			= 2,
		Right			= 3,
	}
}
