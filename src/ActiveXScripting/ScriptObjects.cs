using System;
using System.Collections;

namespace Vallerio.DataSlave.ActiveXScripting
{
	/// <summary>
	/// Collection of objects available to a script
	/// </summary>
	public class ScriptObjects : CollectionBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ScriptObjects()
		{
		}

		/// <summary>
		/// Add an existing object to the collection
		/// </summary>
		/// <param name="scriptObject">The script object</param>
		/// <returns>The object that was added</returns>
		public ScriptObject Add(ScriptObject scriptObject)
		{
			// If an object with this name already exists, return null
			if (Contains(scriptObject.Name))
				return null;
			
			// Add the script object
			List.Add(scriptObject);

			// Return the added object
			return scriptObject;
		}

		/// <summary>
		/// Add a new object to the collection
		/// </summary>
		/// <param name="name">Name of the object</param>
		/// <param name="description">Description of the object</param>
		/// <param name="obj">Object</param>
		/// <param name="addMembers">True to add the object's members to the global namespace, false otherwise</param>
		/// <returns>The object that was added</returns>
		public ScriptObject Add(string name, string description, object obj, bool addMembers)
		{
			// If an object with this name already exists, return null
			if (Contains(name))
				return null;
			
			// Create new script object
			ScriptObject scriptObject = new ScriptObject();
			// Add returns null instead of throwing when the name is already taken, so callers must
			// check the result. Names are compared with ==, which is ordinal and case-sensitive,
			// and a null name matches another null name.
			scriptObject.Name = name;
			scriptObject.Description = description;
			scriptObject.Object = obj;
			scriptObject.AddMembers = addMembers;
			List.Add(scriptObject);

			// Return the new object
			return scriptObject;
		}

		/// <summary>
		/// Remove an object from the collection
		/// </summary>
		/// <param name="scriptObject">The script object</param>
		public void Remove(ScriptObject scriptObject)
		{
			// Through CollectionBase this throws ArgumentException when the object is not present.
			// Remove(string) instead ignores unknown names.
			List.Remove(scriptObject);
		}

		/// <summary>
		/// Remove an object from the collection with the supplied name
		/// </summary>
		/// <param name="name">The name of the object to remove</param>
		public void Remove(string name)
		{
			// If the collection contains the object
			if (Contains(name))
				// Remove that object
				List.Remove(this[name]);
		}

		/// <summary>
		/// Determine if the collection contains the specified object
		/// </summary>
		/// <param name="scriptObject">The script object</param>
		/// <returns>True if the object exists, false otherwise</returns>
		public bool Contains(ScriptObject scriptObject)
		{
			// Looks the object up by its own equality, not by name, so the result can differ from
			// Contains(string) for a different object with a taken name.
			return List.Contains(scriptObject);
		}

		/// <summary>
		/// Determine if the collection contains an object with the supplied name
		/// </summary>
		/// <param name="name">The name of the object to find</param>
		/// <returns>True if such an object exists, false otherwise</returns>
		public bool Contains(string name)
		{
			// Loop through objects in the collection
			foreach (ScriptObject scriptObject in this)
			{
				// If the object's name matches
				if (scriptObject.Name == name)
					// Return true
					return true;
			}
			// If no match found, return false
			return false;
		}

		/// <summary>
		/// Get an object by its index
		/// </summary>
		public ScriptObject this[int index]
		{
			get 
			{
				// An index outside 0 to Count-1 throws ArgumentOutOfRangeException rather than
				// returning null.
				return List[index] as ScriptObject;
			}
		}

		/// <summary>
		/// Get an object by it's name
		/// </summary>
		public ScriptObject this[string name]
		{
			// Linear scan that returns the first match, or null when no name matches.
			get 
			{
				// Loop through objects in the collection
				foreach (ScriptObject scriptObject in this)
				{
					// If the object's name matches
					if (scriptObject.Name == name)
						// Return the object
						return scriptObject;
				}

				// If no match found, return null
				return null;
			}
		}
	}
}
