using System;
using System.Collections;
using System.Windows.Forms;

namespace Vallerio.DataSlave.Scripting
{
	/// <summary>
	/// A container class used to store information about an object that has been presented to
  /// the scripting engine.  When used in conjunction with the
  /// <see cref="DataSlave.Datautation.Scripting.ScriptEngine">ScriptEngine</see>, This class
  /// allows the host program to make external objects available for the scripting model to use.
  /// The ScriptObject is stored within the
  /// <see cref="DataSlave.Datautation.Scripting.ScriptEngine">ScriptEngine</see> as
  /// part of the
  /// <see cref="DataSlave.Datautation.Scripting.ScriptObjects">ScriptObjects</see>
  /// collection.  When the scripting engine is prepared to execute a script, the engine uses
  /// the COM service to connect to members of the object to the script engine.
	/// </summary>
  public class ScriptObject
  {
		
    // Class member accessed through public properties:
    private object _object;
		/// <summary>
		/// Name is the identifier scripts use to reach the object, so it must be a valid name in
		/// the script language.
		/// </summary>
		private string _name;
		/// <summary>
		/// Description is never read by the engine and left null by both constructors.
		/// </summary>
		private string _description;
    /// <summary>
    /// When true, the object's members are also exposed as globals, so scripts can call them
    /// without the object name prefix.
    /// </summary>
    private bool _addMembers;

		public ScriptObject()
		{
			// A null Object keeps this entry from being added to the engine until it is set.
			_object = null;
			_name = "";
      _addMembers = false;
		}

		/// <summary>
		/// Overloaded New operator.
		/// </summary>
		/// <param name="name">Name of the variable to be assigned/read.</param>
		/// <param name="value">Variable or Object to be made accessible to the script engine.</param>
		public ScriptObject(string name, object value, bool addMembers)
		{
			_object = value;
			_name = name;
      _addMembers = addMembers;
		}

		public object Object
		{
			get { return _object; }
			set { _object = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}
    
    public bool AddMembers
    {
      get { return _addMembers; }
      set { _addMembers = value; }
    }

	}

}
