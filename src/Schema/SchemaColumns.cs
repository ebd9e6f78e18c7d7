using System;
using System.Collections.ObjectModel;
using System.Xml;

namespace Vallerio.DataSlave.Schema
{
	/// <summary>
	/// The columns of a schema, in order. Names are matched ignoring case, as databases do.
	/// </summary>
	public class SchemaColumns : Collection<SchemaColumn>
	{
		// Public indexers
		/// <summary>
		/// Null when no column has the name.
		/// </summary>
		public SchemaColumn this[string name]
		{
			get
			{
				foreach (SchemaColumn column in this)
				{
					if (string.Compare(column.Name, name, true) == 0)
						return column;
				}
				return null;
			}
		}

		// Public properties
		public string[] Names
		{
			get
			{
				string[] names = new string[this.Count];
				for (int i = 0; i < this.Count; i++)
					names[i] = this[i].Name;
				return names;
			}
		}

		// Public methods
		public bool Contains(string name)
		{
			return this[name] != null;
		}

		/// <summary>
		/// True when both hold the same column names in the same order, and with compareTypes also
		/// the same data types.
		/// </summary>
		public bool AreIdentical(SchemaColumns columns, bool compareTypes = false)
		{
			if (columns.Count != this.Count)
				return false;
			for (int i = 0; i < this.Count; i++)
			{
				if (string.Compare(this[i].Name, columns[i].Name, true) != 0 || (compareTypes && this[i].DataType != columns[i].DataType))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Copies of this collection's columns whose names are also in the given columns (with
		/// compareTypes, only where the data types agree too). Ordinals are positions in the result.
		/// </summary>
		public SchemaColumnCollection MatchingColumns(SchemaColumns columns, bool compareTypes)
		{
			SchemaColumnCollection matching = new SchemaColumnCollection();
			foreach (SchemaColumn column in this)
			{
				SchemaColumn other = columns[column.Name];
				if (other != null && (!compareTypes || other.DataType == column.DataType))
					matching.Add(column.Clone());
			}
			return matching;
		}

		/// <summary>
		/// The key columns as a view: the columns keep their place (Ordinal) in this collection.
		/// </summary>
		internal SchemaColumns KeyColumns()
		{
			SchemaColumns keys = new SchemaColumns();
			foreach (SchemaColumn column in this)
			{
				if (column.IsKey)
					keys.Items.Add(column);
			}
			return keys;
		}

		internal SchemaColumns Clone()
		{
			SchemaColumns columns = new SchemaColumns();
			foreach (SchemaColumn column in this)
				columns.Add(column.Clone());
			return columns;
		}

		// Collection overrides
		protected override void InsertItem(int index, SchemaColumn item)
		{
			base.InsertItem(index, item);
			item.Parent = this;
		}

		protected override void SetItem(int index, SchemaColumn item)
		{
			base.SetItem(index, item);
			item.Parent = this;
		}

		// Xml routines
		public void SaveToXmlNode(XmlNode node)
		{
			foreach (SchemaColumn column in this)
			{
				XmlElement element = node.OwnerDocument.CreateElement("Column");
				element.SetAttribute("Name", column.Name);
				element.SetAttribute("DataType", column.DataType.FullName);
				element.SetAttribute("Length", column.Length.ToString());
				if (column.IsKey)
					element.SetAttribute("IsKey", true.ToString());
				node.AppendChild(element);
			}
		}

		/// <summary>
		/// Replaces the columns with those saved by SaveToXmlNode.
		/// </summary>
		public void LoadFromXmlNode(XmlNode node)
		{
			this.Clear();
			foreach (XmlElement element in node.SelectNodes("Column"))
			{
				this.Add(new SchemaColumn(element.GetAttribute("Name"), Type.GetType(element.GetAttribute("DataType")),
					int.Parse(element.GetAttribute("Length")), element.HasAttribute("IsKey")));
			}
		}
	}

	/// <summary>
	/// The other name the connectors use for a collection of schema columns.
	/// </summary>
	public class SchemaColumnCollection : SchemaColumns
	{
	}

	/// <summary>
	/// A column of a schema. Length is the maximum text length, -1 for no limit.
	/// </summary>
	public class SchemaColumn
	{
		// Private variables
		private string _name;
		private Type _dataType;
		private int _length;
		private bool _isKey;
		private SchemaColumns _parent;

		// Construction
		public SchemaColumn() : this(string.Empty)
		{
		}

		public SchemaColumn(string name) : this(name, typeof(string))
		{
		}

		public SchemaColumn(string name, Type dataType) : this(name, dataType, -1)
		{
		}

		public SchemaColumn(string name, Type dataType, int length) : this(name, dataType, length, false)
		{
		}

		public SchemaColumn(string name, Type dataType, int length, bool isKey)
		{
			this._name = name;
			this._dataType = dataType;
			this._length = length;
			this._isKey = isKey;
		}

		// Public properties
		public string Name { get { return this._name; } set { this._name = value; } }
		public Type DataType { get { return this._dataType; } set { this._dataType = value; } }
		public int Length { get { return this._length; } set { this._length = value; } }
		public bool IsKey { get { return this._isKey; } set { this._isKey = value; } }

		/// <summary>
		/// The column's position, counted from 1, in the collection that holds it; -1 when it is in none.
		/// </summary>
		public int Ordinal
		{
			get { return this._parent == null ? -1 : this._parent.IndexOf(this) + 1; }
		}

		internal SchemaColumns Parent { set { this._parent = value; } }

		public SchemaColumn Clone()
		{
			return new SchemaColumn(this._name, this._dataType, this._length, this._isKey);
		}
	}
}
