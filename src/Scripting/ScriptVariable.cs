using System;
using System.Runtime.InteropServices;

namespace Vallerio.DataSlave.Scripting
{

	/// <summary>
	/// A simple, container class used to store the value of a script variable.  The main purpose
  /// of this class is to provide an extra layer of type validation.  Because of the way COM is used
  /// to transport variables between scripting hosts, the range and automation of COM types is restricted.
  /// <seealso live="skip">DataSlave.Datautation.Scripting.ScriptEngine</seealso>
	/// </summary>
	public class ScriptVariable
	{
    
    // Private class members accessed through public properties:
    private object _value;
    
		public ScriptVariable()
		{
      _value = null;
    }
    
		/// <summary>
		/// Overloaded New operator.
		/// </summary>
		public ScriptVariable(object value)
		{
      Value = value;
    }
    
    /// <summary>
    /// DispId 0 makes Value the default member, so scripts can use the wrapper directly as its
    /// value.
    /// </summary>
    [DispId(0)]
    public object Value
    {
      get { return _value; }
      set {
        
        // Converts any value of type Decimal or Int64 to a value of type Double.
        // This is done since these datatypes aren't automatable
        // via COM like the other datatypes.
        if (value is System.Decimal || value is System.Int64)
        {
          // Decimal and Int64 become Double, so very large Int64 values or precise decimals can
          // lose precision, e.g. 9007199254740993 reads back as 9007199254740992.
          _value = Convert.ToDouble(value);
        }
        else _value = value;
      }
    }
    
	}
  
}
