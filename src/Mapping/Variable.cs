/*
 * Holds named variables, each with a description and a Value object, and passes change
 * notifications upward. A change to a Value raises its Variable's Changed event, and the
 * collection attaches one shared handler to each added variable so that the change also raises the
 * collection's OnChanged. The string indexer matches names case-insensitively and adds a variable
 * when none matches, while Exists and Remove compare names exactly. Both types save to and load
 * from XML, with one Variable element per item.
 */
using System;
using System.Xml;
using Vallerio.DataSlave.Common;
using System.Collections.Generic;

namespace Vallerio.DataSlave.Mapping
{
	/// <summary>
	/// A collection of variables.
	/// </summary>
	public class Variables : CollectionWithEvents
	{
		#region Private variables...
		/// <summary>
		/// A single handler instance is kept so that Remove detaches exactly the delegate Add
		/// attached.
		/// </summary>
		private EventHandler changeDelegate;
		#endregion

		#region Initialisation...
		public Variables() : base()
		{
			this.changeDelegate = new EventHandler(value_Changed);
		}
		#endregion

		#region Public indexers...
		/// <summary>
		/// Names are not checked, so duplicates can be added.
		/// </summary>
		public Variable Add(Variable value)
		{
			value.Changed += this.changeDelegate;
			this.List.Add(value);
			return value;
		}

		public void Remove(string name)
		{
			foreach (Variable variable in this)
			{
				if (variable.Name == name)
				{
					// Remove it...
					variable.Changed -= this.changeDelegate;
					this.List.Remove(variable);
					// Stopping after the first match also avoids changing the list while it is
					// still being enumerated.
					break;
				}
			}

			return;
		}
		
		public bool Exists(string name)
		{
			foreach (Variable variable in this)
			{
				if (variable.Name == name)
					return true;
			}

			return false;
		}

		public Variable this[int index]
		{
			get
			{
				return this.List[index] as Variable;
			}
		}
		
		public Variable this[string name]
		{
			get
			{
				foreach (Variable variable in this)
				{
					if (variable.Name.ToLower() == name.ToLower())
						return variable;
				}

				// Reading an unknown name adds a new variable with that name, so this getter never
				// returns null but can grow the collection.
				return this.Add(new Variable(name));
			}
		}
		#endregion
		
		#region Event delegates...
		private void value_Changed(object sender, EventArgs e)
		{
			// Notify observers...
			this.OnChanged();
		}
		#endregion

		#region Xml routines..
		public virtual void SaveToXmlNode(XmlNode node)
		{
			XmlNode childNode;

			foreach (Variable variable in this)
			{
				// Write the item...
				childNode = node.OwnerDocument.CreateElement("Variable");
				variable.SaveToXmlNode(childNode);

				node.AppendChild(childNode);
			}
			
			return;
		}

		/// <summary>
		/// Loaded variables are appended to the existing items; nothing is cleared first.
		/// </summary>
		public virtual void LoadFromXmlNode(XmlNode node)
		{
			XmlNodeList variables = node.SelectNodes("Variable");
			Variable variable;

			foreach (XmlNode childNode in variables)
			{
				// Read the information...
				variable = new Variable();

				variable.LoadFromXmlNode(childNode);
				this.Add(variable);
			}
			
			return;
		}
		#endregion
	}
	
	/// <summary>
	/// A class that encapsulates a variable in the context of a map session.
	/// </summary>
	public class Variable
	{
		#region Private variables...
		private string name = string.Empty;
		private string description = string.Empty;
		/// <summary>
		/// Created in each constructor and never replaced, so the single Changed subscription stays
		/// attached for the variable's lifetime.
		/// </summary>
		private Value value;
		#endregion

		#region Initialisation...
		public Variable()
		{
			this.value = new Value();
			this.value.Changed += new EventHandler(value_Changed);
		}

		public Variable(string name)
		{
			this.name = name;
			this.value = new Value();
			this.value.Changed += new EventHandler(value_Changed);
		}
		
		private void value_Changed(object sender, EventArgs e)
		{
			// Notify observers...
			this.OnChanged();
		}
		#endregion
		
		#region Public properties...
		public string Name
		{
			get
			{
				return this.name;
			}
			set 
			{
				// Changed is raised only when the value actually differs.
				if (this.name != value)
				{
					this.name = value;
					this.OnChanged();
				}
			}
		}

		public string Description
		{
			get
			{
				return this.description;
			}
			set 
			{
				if (this.description != value)
				{
					this.description = value;
					this.OnChanged();
				}
			}
		}
		
		public Value Value
		{
			get
			{
				return this.value;
			}
		}
		#endregion
		
		#region Event delegates...
		public event EventHandler Changed;

		public virtual void OnChanged()
		{
			// Notify observers...
			if (this.Changed != null)
				this.Changed(this, new EventArgs());
		}
		#endregion
		
		#region Xml routines..
		public virtual void SaveToXmlNode(XmlNode node)
		{
			// Save the name...
			if (Name != null && Name != string.Empty)
			{
				XmlNode element = node.OwnerDocument.CreateElement("Name");
				element.AppendChild(node.OwnerDocument.CreateTextNode(this.Name));
				node.AppendChild(element);
			}

			// Save the description...
			if (Description != null && Description != string.Empty)
			{
				XmlNode element = node.OwnerDocument.CreateElement("Description");
				element.AppendChild(node.OwnerDocument.CreateTextNode(this.Description));
				node.AppendChild(element);
			}

			// Save the value...
			XmlNode valueNode = node.OwnerDocument.CreateElement("Value");
			this.value.SaveToXmlNode(valueNode);
			node.AppendChild(valueNode);
			
			return;
		}

		/// <summary>
		/// Fields are assigned directly, so loading raises no Changed event; a missing element
		/// leaves the current value as it is.
		/// </summary>
		public virtual void LoadFromXmlNode(XmlNode node)
		{
			// Load the name...
			XmlNode element = node.SelectSingleNode("Name");
			if (element != null)
				this.name = element.FirstChild.Value;

			// Load the description...
			element = node.SelectSingleNode("Description");
			if (element != null)
				this.description = element.FirstChild.Value;

			// Load the value...
			XmlNode valueNode = node.SelectSingleNode("Value");
			if (valueNode != null)
				this.value.LoadFromXmlNode(valueNode);
			
			return;
		}
		#endregion
	}
}
