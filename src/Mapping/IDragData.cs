using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.Mapping
{
	/// <summary>
	/// Marks a map object that can be dragged onto a link target in the designer.
	/// </summary>
	public interface IDragData
	{
	}

	/// <summary>
	/// Icon slots the designer shows in place of a map object's own icon.
	/// </summary>
	public enum IconIndex
	{
		AppWarn = Icons.Warning
	}
}
