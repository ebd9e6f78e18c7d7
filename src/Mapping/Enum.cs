/*
 * Lists the value kinds, edit actions and execution modes that mapping code chooses among;
 * ExecutionModes mirrors the RunAuto, RunPrompt and RunManual icons.
 */
#region Using Directives
using System;
#endregion
namespace Vallerio.DataSlave.Mapping
{
	#region Enumerated Lists
    
	public enum ValueTypes
	{
		String,Int16,Int32,Int64,
		Decimal,Double,Single,Date,
		Time,DateTime,Boolean,Binary,
		Variable,Input,Null,Dynamic
	}

	public enum EditActions{Add,Modify,Remove}

	public enum ExecutionModes{AutoExecute,PromptExecute,ManualExecute}
	#endregion
}
