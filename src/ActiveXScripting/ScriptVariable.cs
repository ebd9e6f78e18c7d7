using System;
using System.Runtime.InteropServices;

namespace Vallerio.DataSlave.ActiveXScripting
{
	///<summary>
	///Represents a container for storing data in a script.
	///</summary>
	///<remarks>
	///This class is used to pass a variable between a DataSlave script and another ActiveX script.
	///</remarks>
	public class ScriptVariable
	{
		#region · Instance Fields ·

		private object _value;

		#endregion

		#region · Constructors ·

		///<summary>
		///Initializes a new instance of the ScriptVariable class.
		///</summary>
		public ScriptVariable()
		{
			_value = null;
		}

		///<summary>
		///Initializes a new instance of the ScriptVariable class.
		///</summary>
		///<param name="value">The value to store in the variable.</param>
		public ScriptVariable(object value)
		{
			// Assigning through the property applies the same number conversion as later
			// assignments.
			Value	=	value;
		}

		#endregion

		#region · Instance Properties ·

		///<summary>
		///The value of the variable.
		///</summary>
		[DispId(0)]
		public object Value
		{
			get
			{
				return _value;
			}
			set
			{
				// Decimal and long are turned into double, since script engines may not handle
				// those types; large values can lose precision, for example a long of 2^53+1
				// becomes 2^53.
				if(value is decimal || value is long)
				{
					_value	=	Convert.ToDouble(value);
				}
				else
				{
					_value	=	value;
				}
			}
		}

		#endregion
	}
}
