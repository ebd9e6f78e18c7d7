/*
 * Declares the mapping event handler signatures; each takes a sender plus its own event data for
 * map execution, link queries, function execution, or map loading and saving.
 */
#region Using Directives
using System;
#endregion
namespace Vallerio.DataSlave.Mapping
{
	#region Delegate Events
    
	public delegate void MapExecutionEventHandler(object sender, MapExecutionEventArgs e);

	public delegate void LinkQueryEventHandler(object sender,
		LinkQueryEventArgs e);
    
	public delegate void FunctionExecutionEventHandler(object sender,
		FunctionExecutionEventArgs e);
    
	public delegate void MapLoadSaveEventHandler(object sender,
		MapLoadSaveEventArgs e);
	#endregion
}
