/*
 * Holds the named objects made available to a script, in a list that refuses duplicate names. Both
 * Add overloads check the name first and return null instead of adding. Lookups by name scan the
 * list in order, using case-sensitive string equality.
 */
using System;
using System.Collections;

namespace Vallerio.DataSlave.Scripting
{
	/// <summary>
	/// Summary description for ScriptObjects.
	/// </summary>
	public class ScriptObjects : CollectionBase 
	{
		public ScriptObjects() {}

		public ScriptObject Add(ScriptObject scriptObject)
		{
			// A duplicate name returns null rather than throwing, so callers must check the
			// result; a null argument fails when its Name is read.
			if (Contains(scriptObject.Name))
				return null;

			List.Add(scriptObject);
			return scriptObject;
		}

		public ScriptObject Add(string name, string description, object obj, bool addMembers)
		{
			if (Contains(name))
				return null;

			ScriptObject scriptObject = new ScriptObject();
			scriptObject.Name = name;
			scriptObject.Description = description;
			scriptObject.Object = obj;
			scriptObject.AddMembers = addMembers;
			List.Add(scriptObject);
			return scriptObject;
		}

		public void Remove(ScriptObject scriptObject)
		{
			List.Remove(scriptObject);
		}

		public void Remove(string name)
		{
			// Looking the item up through the name indexer removes only the first match.
			if (Contains(name))
				List.Remove(this[name]);
		}

		public bool Contains(ScriptObject scriptObject)
		{
			return List.Contains(scriptObject);
		}

		public bool Contains(string name)
		{
			foreach (ScriptObject item in this)
				if (item.Name == name)
					return true;

			return false;
		}

		public ScriptObject this[int index]
		{
			get { return List[index] as ScriptObject; }
		}

		public ScriptObject this[string name]
		{
			// Returns the first item with exactly that name, or null if there is none.
			get { foreach (ScriptObject item in this) if (item.Name == name) return item; return null; }
		}

	}
}
