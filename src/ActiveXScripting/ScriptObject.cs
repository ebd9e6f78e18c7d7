using System;

namespace Vallerio.DataSlave.ActiveXScripting
{
	///<summary>
	///Represents an object made available to an ActiveX script at runtime.
	///</summary>
	public class ScriptObject
	{
		#region · Instance Fields ·

		private	object	_object;
		private	string	_name;
		private	string	_description;
		private	bool	_addMembers;

		#endregion

		#region · Constructors ·

		///<summary>
		///Initializes a new instance of the ScriptObject class.
		///</summary>
		public ScriptObject()
		{
			// Description is left null here, while Name starts empty.
			_object			=	null;
			_name			=	"";
			_addMembers		=	false;
		}

		///<summary>
		///Initializes a new instance of the ScriptObject class.
		///</summary>
		///<param name="name">Name of the object in the script.</param>
		///<param name="value">The object to make available to the script.</param>
		///<param name="addMembers">Flag indicating whether to add object members to script or not (default).</param>
		public ScriptObject(string name, object value, bool addMembers)
		{
			// The value may be null; PrepareScript then leaves this object out of the script.
			_object			=	value;
			_name			=	name;
			_addMembers		=	addMembers;
		}

		#endregion

		#region · Instance Properties ·

		///<summary>
		///The COM object.
		///</summary>
		public object	Object
		{
			get
			{
				return	_object;
			}
			set
			{
				_object	=	value;
			}
		}

		///<summary>
		///The name of the object that is accessible in the script.
		///</summary>
		public string	Name
		{
			get
			{
				return	_name;
			}
			set
			{
				_name	=	value;
			}
		}

		///<summary>
		///The description of the object.
		///</summary>
		///<remarks>
		///This is normally not used by the ActiveX scripting engine.
		///</remarks>
		public string	Description
		{
			get
			{
				return	_description;
			}
			set
			{
				_description	=	value;
			}
		}

		///<summary>
		///A flag to indicate whether the members of the object are added to the script context.
		///</summary>
		///<remarks>
		///Adding the members means that it is not necessary to qualify the object's methods and properties, and therefore code will run faster.  However, it may not be desirable to add the members of all objects to the script context.
		///</remarks>
		public bool		AddMembers
		{
			get
			{
				return	_addMembers;
			}
			set
			{
				_addMembers	=	value;
			}
		}
		#endregion
	}
}
