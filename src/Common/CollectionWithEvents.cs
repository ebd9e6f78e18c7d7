using System.Collections;

namespace Vallerio.DataSlave.Common
{
	// Delegates
	/// <summary>
	/// Raised after any change to a CollectionWithEvents.
	/// </summary>
	public delegate void CollectionChanged();

	/// <summary>
	/// Raised after an item is inserted or removed; index is the item's position in the list.
	/// </summary>
	public delegate void CollectionChange(int index, object value);

	/// <summary>
	/// Raised after a CollectionWithEvents is cleared.
	/// </summary>
	public delegate void CollectionClear();

	/// <summary>
	/// A CollectionBase that tells observers about inserts, removals and clears.
	/// </summary>
	public class CollectionWithEvents : CollectionBase
	{
		// Events
		public event CollectionChanged Changed;
		public event CollectionChange Inserted;
		public event CollectionChange Removed;
		public event CollectionClear Cleared;

		// Public methods
		public bool Contains(object value)
		{
			return this.List.Contains(value);
		}

		// Event raisers
		/// <summary>
		/// Every insert, removal, replacement and clear ends here, after the specific event.
		/// </summary>
		protected virtual void OnChanged()
		{
			if (this.Changed != null)
				this.Changed();
		}

		protected override void OnInsertComplete(int index, object value)
		{
			if (this.Inserted != null)
				this.Inserted(index, value);
			this.OnChanged();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			if (this.Removed != null)
				this.Removed(index, value);
			this.OnChanged();
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			this.OnChanged();
		}

		protected override void OnClearComplete()
		{
			if (this.Cleared != null)
				this.Cleared();
			this.OnChanged();
		}
	}
}
