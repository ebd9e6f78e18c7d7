#region Using Directives
#endregion
namespace Vallerio.DataSlave.Common
{
	#region Master List of Icons for BaseSlaveControls
	//This enumerator list is designed to correspond 
	//EXACTLY with ColumnListEnums.cs in Vallerio.DataSlave.BaseSlaveControls
	//Be sure to edit ALL copies of these enums in the event changes
	//need to occur.
	public enum Icons
	{
		/// <summary>
		/// Values are explicit because they must match the other copy of this list entry for entry,
		/// so never renumber or reorder; add new icons only at the end.
		/// </summary>
		Empty =				0,
		DataSlave =			1,
		New =				2,
		Open =				3,
		Save =				4,
		SaveAs =			5,
		Exit =				6,
		Undo =				7,
		Redo = 				8,		
		Cut =				9,
		Copy =              10,
		Paste =             11,        
		Delete =            12,
		FunctionView =      13,
		OutputView =        14,
		DataView =          15,
		VariableView =      16,
		ExecuteFunction =   17,
		ExecuteCascading =  18,
		ExecuteAll =        19,
		StopExecution =     20,
		MapProperties =     21,
		FunctionRename =    22,
		FunctionProperties =         23,
		Help =              24,
		HelpWeb =           25,
		Functions =         26,
		Table =             27,
		Tables =            28,
		Column =            29,
		ColumnInput =		30,
		ColumnOutput = 		31,
		Key =				32,
		TablePassed =		33,
		TableFailed =		34,
		TableTransformed =	35,
		TableSearch =		36,
		RowFirst =			37,
		RowPrevious =		38,
		RowNext =			39,
		RowLast =			40,
		View =				41,
		Pass =				42,
		Pass2 =				43,
		Fail =				44,
		Warning =			45,
		Edit =				46,
		Add =				47,
		Unknown =			48,
		ArrowRight =		49,
		ArrowUp =			50,
		ArrowDown =		51,
		ArrowLeft =		52,
		AutoMap =		53,
		/// <summary>
		/// The later members drop the column alignment, but their numbering stays contiguous from
		/// the entries above.
		/// </summary>
		View2 = 54,
		StoredProcedure =55,
		SQLStatement = 56,
		Resize = 57,
		Pinned = 58,
		UnPinned = 59,
		/// <summary>
		/// RunAuto, RunPrompt and RunManual follow the order of ExecutionModes, so keep both lists
		/// in step.
		/// </summary>
		RunAuto = 60,
		RunPrompt = 61,
		RunManual = 62,
	}
	#endregion
	/// <summary>
	/// Values are explicit, so stored or compared numbers keep their meaning if members move.
	/// </summary>
	public enum QueryType
	{
		Table = 0,
		View = 1,
		SQL = 2,
		StoredProcedure = 3,
		// Names the connectors use for their own choices.
		Custom = 4,
		Default = 5,
		TableNames = 6,
		Preview = 7,
		Query = 8,
		Sql = SQL, // the same typed-SQL choice under the name some connectors use
		QueryText = 10,
		TableOrView = 12,
		Text = 13
	}
}
