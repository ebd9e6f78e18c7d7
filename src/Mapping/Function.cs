using System;
using System.Drawing;
using System.Xml;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;

namespace Vallerio.DataSlave.Mapping
{
	/// <summary>
	/// A step of a map: takes its Inputs' values, does its work in Execute and sets its Outputs'
	/// values. Add-ins derive from TableFunction (steps on tables) or ColumnFunction (steps on the
	/// values of a row).
	/// </summary>
	public abstract class Function : MapObject
	{
		// Private variables
		private string _name;
		private string _errorDescription = string.Empty;
		private Point _location;
		private bool _pinned;
		private int _iconIndex = (int)Icons.Functions;
		private Properties _properties;
		private MapObjects<FunctionInput> _inputs;
		private MapObjects<FunctionOutput> _outputs;
		private string _inputPrefix;
		private string _inputDescription;
		private string _outputPrefix;
		private string _outputDescription;

		// Construction
		/// <summary>
		/// A new function is named after its add-in.
		/// </summary>
		protected Function()
		{
			this._name = this is IAddIn ? ((IAddIn)this).AddInName : this.GetType().Name;
			this._inputs = new MapObjects<FunctionInput>(this);
			this._outputs = new MapObjects<FunctionOutput>(this);
		}

		// Public properties
		public string Name
		{
			get { return this._name; }
			set
			{
				this._name = value;
				if (this.NameChanged != null)
					this.NameChanged(this, EventArgs.Empty);
				this.OnChanged();
			}
		}

		public Point Location
		{
			get { return this._location; }
			set
			{
				this._location = value;
				if (this.LocationChanged != null)
					this.LocationChanged(this, EventArgs.Empty);
				if (this.Owner != null)
					this.Owner.OnChanged();
			}
		}

		public bool Pinned
		{
			get { return this._pinned; }
			set
			{
				this._pinned = value;
				this.OnChanged();
			}
		}

		public int IconIndex { get { return this._iconIndex; } set { this._iconIndex = value; } }

		/// <summary>
		/// Why the last execution failed; empty when it did not.
		/// </summary>
		public string ErrorDescription { get { return this._errorDescription; } set { this._errorDescription = value; } }

		public virtual bool HasProperties { get { return this._properties != null; } }
		public virtual bool CanRename { get { return true; } }
		public virtual string HelpKeyword { get { return string.Empty; } }

		/// <summary>
		/// The map that holds the function.
		/// </summary>
		public Map Parent { get { return this.Owner as Map; } }

		public MapObjects<FunctionInput> Inputs { get { return this._inputs; } }
		public MapObjects<FunctionOutput> Outputs { get { return this._outputs; } }

		/// <summary>
		/// The settings the function's property page edits; a change to them is a change to the function.
		/// </summary>
		public Properties Properties
		{
			get { return this._properties; }
			set
			{
				if (this._properties != null)
					this._properties.Changed -= new EventHandler(this.Properties_Changed);
				this._properties = value;
				if (this._properties != null)
					this._properties.Changed += new EventHandler(this.Properties_Changed);
				this.OnChanged();
			}
		}

		// Events
		public event EventHandler NameChanged;
		public event EventHandler LocationChanged;

		private void Properties_Changed(object sender, EventArgs e)
		{
			this.OnChanged();
		}

		// Public methods
		/// <summary>
		/// Shows the function's property page; true (and Changed raised) when the user accepted it.
		/// </summary>
		public bool DisplayPropertyPage()
		{
			if (!this.ShowPropertyPage())
				return false;
			this.OnChanged();
			return true;
		}

		/// <summary>
		/// Does the function's work; false with ErrorDescription set when it fails. Every add-in
		/// overrides it.
		/// </summary>
		public virtual bool Execute(OutputStream output)
		{
			this._errorDescription = "Execute has not been implemented.";
			return false;
		}

		// Protected methods
		protected virtual bool ShowPropertyPage()
		{
			return false;
		}

		/// <summary>
		/// Gives the function an input named prefix plus a number, and a new one each time the last
		/// is linked.
		/// </summary>
		protected void AllowMultipleInputs(string prefix, string description)
		{
			this._inputPrefix = prefix;
			this._inputDescription = description;
			this._inputs.Add(new FunctionInput(prefix + (this._inputs.Count + 1), description));
		}

		/// <summary>
		/// Gives the function an output named prefix plus a number, and a new one each time the last
		/// is linked.
		/// </summary>
		protected void AllowMultipleOutputs(string prefix, string description)
		{
			this._outputPrefix = prefix;
			this._outputDescription = description;
			this._outputs.Add(new FunctionOutput(prefix + (this._outputs.Count + 1), description));
		}

		internal void AddFreeParameters()
		{
			if (this._inputPrefix != null && this._inputs[this._inputs.Count - 1].IsLinked)
				this._inputs.Add(new FunctionInput(this._inputPrefix + (this._inputs.Count + 1), this._inputDescription));
			if (this._outputPrefix != null && this._outputs[this._outputs.Count - 1].IsLinked)
				this._outputs.Add(new FunctionOutput(this._outputPrefix + (this._outputs.Count + 1), this._outputDescription));
		}

		// Xml routines
		/// <summary>
		/// Writes the name, Guid, place, pin, the Properties and the Guids of the parameters.
		/// </summary>
		public virtual void SaveToXmlNode(XmlNode node)
		{
			XmlElement element = (XmlElement)node;
			element.SetAttribute("Name", this._name);
			element.SetAttribute("Guid", this.Guid.ToString());
			element.SetAttribute("X", this._location.X.ToString());
			element.SetAttribute("Y", this._location.Y.ToString());
			if (this._pinned)
				element.SetAttribute("Pinned", true.ToString());
			if (this._properties != null)
				this._properties.SaveToXmlNode(node.AppendChild(node.OwnerDocument.CreateElement("Properties")));
			foreach (FunctionInput input in this._inputs)
				((XmlElement)node.AppendChild(node.OwnerDocument.CreateElement("Input"))).SetAttribute("Guid", input.Guid.ToString());
			foreach (FunctionOutput output in this._outputs)
				((XmlElement)node.AppendChild(node.OwnerDocument.CreateElement("Output"))).SetAttribute("Guid", output.Guid.ToString());
		}

		/// <summary>
		/// Reads what SaveToXmlNode wrote into a newly created function, adding the extra inputs and
		/// outputs a function with multiple ones had.
		/// </summary>
		public virtual void LoadFromXmlNode(XmlNode node)
		{
			XmlElement element = (XmlElement)node;
			this._name = element.GetAttribute("Name");
			this.Guid = new Guid(element.GetAttribute("Guid"));
			this._location = new Point(int.Parse(element.GetAttribute("X")), int.Parse(element.GetAttribute("Y")));
			this._pinned = element.HasAttribute("Pinned");
			XmlNode properties = node.SelectSingleNode("Properties");
			if (properties != null && this._properties != null)
				this._properties.LoadFromXmlNode(properties);

			int index = 0;
			foreach (XmlElement input in node.SelectNodes("Input"))
			{
				if (index == this._inputs.Count)
					this._inputs.Add(new FunctionInput(this._inputPrefix + (index + 1), this._inputDescription));
				this._inputs[index++].Guid = new Guid(input.GetAttribute("Guid"));
			}
			index = 0;
			foreach (XmlElement output in node.SelectNodes("Output"))
			{
				if (index == this._outputs.Count)
					this._outputs.Add(new FunctionOutput(this._outputPrefix + (index + 1), this._outputDescription));
				this._outputs[index++].Guid = new Guid(output.GetAttribute("Guid"));
			}
		}
	}

	/// <summary>
	/// A function that works on the values of one row, inside the column map of a transform or
	/// validate step.
	/// </summary>
	public abstract class ColumnFunction : Function
	{
		protected void OnPropertiesChanged()
		{
			this.OnChanged();
		}
	}

	/// <summary>
	/// A column function that makes new values from its inputs.
	/// </summary>
	public abstract class TransformFunction : ColumnFunction
	{
	}

	/// <summary>
	/// A column function that decides whether its input values are valid: its first output is true
	/// or false, and InvalidReason says why a value failed.
	/// </summary>
	public abstract class ValidateFunction : ColumnFunction
	{
		// Private variables
		private string _invalidReason = string.Empty;

		// Public properties
		public string InvalidReason { get { return this._invalidReason; } set { this._invalidReason = value; } }

		/// <summary>
		/// Starts a validation: the values are valid until the overriding function finds otherwise.
		/// </summary>
		public override bool Execute(OutputStream output)
		{
			this.Outputs[0].Value = true;
			this._invalidReason = string.Empty;
			return true;
		}
	}

	/// <summary>
	/// A command of the Tools menu.
	/// </summary>
	public abstract class Tool
	{
		public abstract string Name { get; }
		public abstract string Description { get; }
		public abstract int IconIndex { get; }
		public abstract void Execute();
	}
}
