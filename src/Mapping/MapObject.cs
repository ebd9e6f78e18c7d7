using System;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.Mapping
{
	/// <summary>
	/// Anything a map holds: functions, parameters, links, and maps themselves. A change to an
	/// object is passed up to the object that owns it, so a map hears of every change inside it.
	/// </summary>
	public abstract class MapObject
	{
		// Private variables
		private Guid _guid = Guid.NewGuid();
		private MapObject _owner;

		// Public properties
		public Guid Guid { get { return this._guid; } internal set { this._guid = value; } }

		/// <summary>
		/// The collection owner that holds this object: a function for its parameters, the map for
		/// its functions, links and map parameters.
		/// </summary>
		internal MapObject Owner { get { return this._owner; } set { this._owner = value; } }

		// Events
		public event EventHandler Changed;

		public virtual void OnChanged()
		{
			if (this.Changed != null)
				this.Changed(this, EventArgs.Empty);
			if (this._owner != null)
				this._owner.OnChanged();
		}
	}

	/// <summary>
	/// A list of map objects, found by position or by Guid, that sets each added object's owner.
	/// </summary>
	public class MapObjects<T> : CollectionWithEvents where T : MapObject
	{
		// Private variables
		private MapObject _owner;

		// Construction
		public MapObjects(MapObject owner)
		{
			this._owner = owner;
		}

		// Public indexers
		public T this[int index] { get { return (T)this.List[index]; } }

		/// <summary>
		/// Null when no object has the Guid.
		/// </summary>
		public T this[Guid guid]
		{
			get
			{
				foreach (T item in this.List)
				{
					if (item.Guid == guid)
						return item;
				}
				return null;
			}
		}

		// Public methods
		public T Add(T value)
		{
			this.List.Add(value);
			return value;
		}

		public void Remove(T value)
		{
			this.List.Remove(value);
		}

		// Collection overrides
		protected override void OnInsert(int index, object value)
		{
			((MapObject)value).Owner = this._owner;
		}

		protected override void OnChanged()
		{
			base.OnChanged();
			this._owner.OnChanged();
		}
	}
}
