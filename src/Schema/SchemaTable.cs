using System.Xml;

namespace Vallerio.DataSlave.Schema
{
	/// <summary>
	/// The layout of a table: its name and columns.
	/// </summary>
	public class SchemaTable
	{
		// Private variables
		private string _tableName;
		private SchemaColumns _columns;

		// Construction
		public SchemaTable() : this(string.Empty)
		{
		}

		public SchemaTable(string tableName)
		{
			this._tableName = tableName;
			this._columns = new SchemaColumns();
		}

		/// <summary>
		/// The table takes the given collection itself as its columns.
		/// </summary>
		public SchemaTable(SchemaColumns columns)
		{
			this._tableName = string.Empty;
			this._columns = columns;
		}

		// Public properties
		public string TableName { get { return this._tableName; } set { this._tableName = value; } }
		public SchemaColumns Columns { get { return this._columns; } }

		/// <summary>
		/// A new list on each call; its columns keep their Ordinal within Columns.
		/// </summary>
		public SchemaColumns KeyColumns { get { return this._columns.KeyColumns(); } }

		// Public methods
		public SchemaTable Clone()
		{
			SchemaTable table = new SchemaTable(this._columns.Clone());
			table._tableName = this._tableName;
			return table;
		}

		public void Save(string fileName)
		{
			XmlDocument document = new XmlDocument();
			this.SaveToXmlNode(document.AppendChild(document.CreateElement("Schema")));
			document.Save(fileName);
		}

		public void Load(string fileName)
		{
			XmlDocument document = new XmlDocument();
			document.Load(fileName);
			this.LoadFromXmlNode(document.DocumentElement);
		}

		// Xml routines
		public void SaveToXmlNode(XmlNode node)
		{
			if (this._tableName != string.Empty)
				((XmlElement)node).SetAttribute("TableName", this._tableName);
			this._columns.SaveToXmlNode(node);
		}

		public void LoadFromXmlNode(XmlNode node)
		{
			this._tableName = ((XmlElement)node).GetAttribute("TableName");
			this._columns.LoadFromXmlNode(node);
		}
	}
}
