using System;

namespace Vallerio.DataSlave.Scripting
{
	/// <summary>
	/// Thrown when script execution errors occured.
  /// <seealso live="skip">DataSlave.Datautation.Scripting.ScriptEngine</seealso>
	/// </summary>
	public class ScriptErrorException : Exception
	{
    // Used by the public high level exceptions:
    private int _number;
    /// <summary>
    /// The raw values are kept separately so callers can read them without parsing the message.
    /// </summary>
    private string _description;
    private int _line;
    private int _column;
    
		/// <summary>
		/// The message embeds the position, e.g. description "Type mismatch", line 3, column 0
		/// gives "Error whilst executing Script: Type mismatch (line 3, column 0)".
		/// </summary>
		public ScriptErrorException(int number, string description, int line, int column) : base ("Error whilst executing Script: " + description + " (line " + line + ", column " + column + ")")
		{
      _number = number;
      _description = description; 
      _line = line;
      _column = column;
		}
    
    public int Number
    {
      get { return _number; }
    }
    
    public string Description
    {
      get { return _description; }
    }

    public int Line
    {
      get { return _line; }
    }
    
    public int Column
    {
      get { return _column; }
    }
    
	}
  
	/// <summary>
	/// Thrown when a time out occurs whilst executing a script.
  /// <seealso live="skip">DataSlave.Datautation.Scripting.ScriptEngine</seealso>
	/// </summary>
	public class ScriptTimeoutException : Exception
	{
    
		/// <summary>
		/// Carries no details; only the fixed message identifies the cause.
		/// </summary>
		public ScriptTimeoutException() : base ("Timeout whilst executing Script.")
		{
		}

	}

}
