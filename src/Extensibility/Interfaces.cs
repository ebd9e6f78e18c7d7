#region Using Directives
using System;
#endregion
namespace Vallerio.DataSlave.Extensibility
{
	#region IAddIn
	/// <summary>
	/// Add-ins are told apart by AddInGuid, which should stay the same across versions of one
	/// add-in.
	/// </summary>
	public interface IAddIn
	{
		Guid AddInGuid{get;}

		#region Addin Unique Informational Properties
		string AddInName{get;} //FRIENDLY NAME THAT APPEARS IN REFERENCES
		string AddInDescription{get;} //INFO ABOUT THE ADDIN
		string AddInAuthor{get;} //WHO CREATED THIS RUNTIME
		string AddInVersion{get;} //WHAT VERSION IS THIS
		#endregion
	}
	#endregion

	/// <summary>
	/// Uses LoadAddInEventArgs for details of the add-in being loaded.
	/// </summary>
	public delegate void LoadAddInEventHandler(object sender, LoadAddInEventArgs e);
}
