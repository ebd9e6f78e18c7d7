using System;
using System.Drawing;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.Mapping
{
	/// <summary>
	/// A value that enters or leaves a function or a map, and the end of a link.
	/// </summary>
	public abstract class Parameter : MapObject
	{
		// Private variables
		private string _name;
		private string _description;
		private int _iconIndex;
		private object _value;
		private Point _location;
		private int _links;

		// Construction
		/// <summary>
		/// An iconIndex below 0 shows the default icon for the kind of parameter.
		/// </summary>
		protected Parameter(string name, string description, int iconIndex)
		{
			this._name = name;
			this._description = description;
			this._iconIndex = iconIndex;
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

		public string Description { get { return this._description; } }

		public int IconIndex
		{
			get
			{
				if (this._iconIndex >= 0)
					return this._iconIndex;
				return (int)(this is MapInput ? Icons.ColumnInput : this is MapOutput ? Icons.ColumnOutput : this.Parent is TableFunction ? Icons.Table : Icons.Column);
			}
			set
			{
				this._iconIndex = value;
				if (this.IconIndexChanged != null)
					this.IconIndexChanged(this, EventArgs.Empty);
			}
		}

		public object Value
		{
			get { return this._value; }
			set
			{
				this._value = value;
				if (this.ValueChanged != null)
					this.ValueChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Where a map parameter sits in the designer.
		/// </summary>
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

		/// <summary>
		/// The function or map that holds the parameter.
		/// </summary>
		public MapObject Parent { get { return this.Owner; } }

		public bool IsLinked { get { return this._links > 0; } }

		/// <summary>
		/// Whether another link may end here.
		/// </summary>
		public virtual bool CanLink { get { return true; } }

		// Events
		public event EventHandler NameChanged;
		public event EventHandler IconIndexChanged;
		public event EventHandler CanLinkChanged;
		public event EventHandler ValueChanged;
		public event EventHandler LocationChanged;

		// Internal methods
		/// <summary>
		/// Counts a link added (1) or removed (-1) at this parameter.
		/// </summary>
		internal void AddLink(int count)
		{
			bool canLink = this.CanLink;
			this._links += count;
			if (canLink != this.CanLink && this.CanLinkChanged != null)
				this.CanLinkChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// A parameter links start from; it may feed any number of links.
	/// </summary>
	public abstract class SourceParameter : Parameter
	{
		protected SourceParameter(string name, string description, int iconIndex) : base(name, description, iconIndex)
		{
		}
	}

	/// <summary>
	/// A parameter links end at; it takes one link.
	/// </summary>
	public abstract class TargetParameter : Parameter
	{
		protected TargetParameter(string name, string description, int iconIndex) : base(name, description, iconIndex)
		{
		}

		public override bool CanLink { get { return !this.IsLinked; } }
	}

	/// <summary>
	/// A value a function takes.
	/// </summary>
	public class FunctionInput : TargetParameter
	{
		// Private variables
		private bool _required;

		// Construction
		public FunctionInput(string name, string description) : this(name, description, false)
		{
		}

		public FunctionInput(string name, string description, bool required) : this(name, description, required, -1)
		{
		}

		public FunctionInput(string name, string description, bool required, int iconIndex) : base(name, description, iconIndex)
		{
			this._required = required;
		}

		// Public properties
		public bool Required { get { return this._required; } }
	}

	/// <summary>
	/// A value a function gives.
	/// </summary>
	public class FunctionOutput : SourceParameter
	{
		public FunctionOutput(string name, string description) : this(name, description, -1)
		{
		}

		public FunctionOutput(string name, string description, int iconIndex) : base(name, description, iconIndex)
		{
		}
	}

	/// <summary>
	/// A value that enters a map, such as a column of the row a column map works on.
	/// </summary>
	public class MapInput : SourceParameter, IDragData
	{
		public MapInput(string name) : base(name, name, -1)
		{
		}
	}

	/// <summary>
	/// A value that leaves a map, such as a column of the row a column map builds.
	/// </summary>
	public class MapOutput : TargetParameter
	{
		public MapOutput(string name) : base(name, name, -1)
		{
		}
	}
}
