using System;

namespace Vallerio.DataSlave.ActiveXScripting
{
	///<summary>
	///The exception that is thrown when an ActiveX script times out.
	///</summary>
	public class ScriptTimeoutException : Exception
	{
		#region · Constructors ·

		///<summary>
		///Initializes a new instance of the ScriptTimeoutException class.
		///</summary>
		public ScriptTimeoutException() : base("Timeout whilst executing Script.")
		{
		}
		#endregion
	}
}
