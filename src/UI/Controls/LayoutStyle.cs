namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Summary description for LayoutStyle.
	/// </summary>
	public enum LayoutStyle
	{
		/// <summary>
		/// Explicit values; GridLayout is zero and so the default for an unset field.
		/// </summary>
		GridLayout		= 0,
		FlowLayout		= 1
	}
}
