/*
 * Exposes a source table number, its dispositions and their manager.
 */
#region Using Directives
#endregion
namespace Vallerio.DataSlave.Mapping
{
	public interface IRowDisposition
	{
		DispositionManager DispositionManager{get;}
		int SourceTable{get;}
		Disposition[] Dispositions { get;}
	}
}
