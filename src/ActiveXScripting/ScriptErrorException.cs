using System;

namespace Vallerio.DataSlave.ActiveXScripting
{
	///<summary>
	///The exception that is thrown when an error occurs in an ActiveX script.
	///</summary>
	public class ScriptErrorException : Exception
	{
		#region · Instance Fields ·
		private	int		_number;
		private string	_description;
		private int		_line;
		private int		_column;

		#endregion

		#region · Constructors ·

		///<summary>
		///Initializes a new instance of the ScriptErrorException class.
		///</summary>
		public ScriptErrorException(int number, string description, int line, int column) : base("Error whilst executing Script: "+description+" (line "+line+", column "+column+")")
		{
			// The raw values are kept as well so callers can read them without parsing the
			// message.
			_number			=	number;
			_description	=	description;
			_line			=	line;
			_column			=	column;
		}

		#endregion

		#region · Instance Properties ·

		///<summary>
		///Gets error number.
		///</summary>
		public int Number
		{
			get
			{
				return _number;
			}
		}

		///<summary>
		///Gets error description.
		///</summary>
		public string Description
		{
			get
			{
				return _description;
			}
		}

		///<summary>
		///Gets error line.
		///</summary>
		public int Line
		{
			get
			{
				return _line;
			}
		}

		///<summary>
		///Gets error column.
		///</summary>
		public int Column
		{
			get
			{
				return _column;
			}
		}
		#endregion
	}
}
