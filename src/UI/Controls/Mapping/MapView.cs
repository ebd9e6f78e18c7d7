namespace Vallerio.DataSlave.UI.Controls.Mapping
{
	/// <summary>
	/// Specifies the view of the <see cref="MapEdit"/>.
	/// </summary>
	public enum MapView
	{
		/// <summary>
		/// Normal view
		/// <seealso cref="Vallerio.DataSlave.UI.Controls.Mapping.MapEdit.View"/>
		/// </summary>
		Normal, 
		/// <summary>
		/// Preview view
		/// <seealso cref="Vallerio.DataSlave.UI.Controls.Mapping.MapEdit.View"/>
		/// </summary>
		Preview
	}
}
