namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Summary description for ImagePosition.
	/// </summary>
	public enum ImagePosition
	{
		/// <summary>
		/// Same values as PositioningConstants, so any conversion between them relies on both
		/// orders matching.
		/// </summary>
		Top    = 0,
		Left   = 1,
		Bottom = 2,
		Right  = 3,
	}
}
