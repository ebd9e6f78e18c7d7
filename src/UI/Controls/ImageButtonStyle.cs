namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Summary description for ImageButtonStyle.
	/// </summary>
	public enum ImageButtonStyle
	{
		/// <summary>
		/// Explicit values fix the numbering, so renumbering would change stored or compared
		/// values.
		/// </summary>
		StandardButton	= 0,
		ToggleButton	= 1,
		LatchButton		= 2
	}
}
