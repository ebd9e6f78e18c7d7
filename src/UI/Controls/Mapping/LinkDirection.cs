namespace Vallerio.DataSlave.UI.Controls.Mapping
{
	/// <summary>
	/// Defines the direction of the link. 
	/// </summary>
	public enum LinkDirection
	{
		/// <summary>
		/// No explicit values, so Output is zero and the default.
		/// </summary>
		Output,
		Input
	}
}
