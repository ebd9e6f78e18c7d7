/*
 * Gives the two sort orders, with Ascending as value zero.
 */
#region Using Directives
using System;
#endregion
namespace Vallerio.DataSlave.Schema
{
	#region Enum of Options
	public enum SortDirections{Ascending,Descending}
	#endregion
}
