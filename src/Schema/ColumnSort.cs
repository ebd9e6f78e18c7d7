using System.Collections.Generic;

namespace Vallerio.DataSlave.Schema
{
	/// <summary>
	/// The sort columns of a table, most significant first.
	/// </summary>
	public class ColumnSortCollection : List<ColumnSort>
	{
		public ColumnSortCollection Clone()
		{
			ColumnSortCollection sorts = new ColumnSortCollection();
			foreach (ColumnSort sort in this)
			{
				ColumnSort copy = new ColumnSort(sort.ColumnName);
				copy.Direction = sort.Direction;
				sorts.Add(copy);
			}
			return sorts;
		}
	}

	/// <summary>
	/// A column to sort by and its direction.
	/// </summary>
	public class ColumnSort
	{
		// Private variables
		private string _columnName;
		private SortDirections _direction;

		// Construction
		public ColumnSort() : this(string.Empty)
		{
		}

		public ColumnSort(string columnName)
		{
			this._columnName = columnName;
		}

		// Public properties
		public string ColumnName { get { return this._columnName; } set { this._columnName = value; } }
		public SortDirections Direction { get { return this._direction; } set { this._direction = value; } }
	}
}
