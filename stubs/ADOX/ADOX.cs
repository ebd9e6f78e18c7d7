// Stands in for the ADOX COM library ("Microsoft ADO Ext. 2.8 for DDL and Security"), which has no Linux build.
// Only what the project calls (ADOXDDLHelper, the MS Access Helper and write wizard, OdbcDDLManager).
// The catalog is read through the OLE DB stand-in's schema rowsets (Stubs.OleDb); Tables.Append and Delete run
// CREATE TABLE / DROP TABLE there, and Catalog.Create makes a new empty Access-type (SQLite) database file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Stubs.OleDb;

namespace ADOX
{
	public class Catalog
	{
		Tables _tables;

		/// <summary>An open ADODB.Connection, or a connection string.</summary>
		public object ActiveConnection { get; set; }

		public object Create(string connectString)
		{
			OleDbConnection.CreateDatabase(connectString);
			return ActiveConnection = connectString;
		}

		internal OleDbConnection Db
		{
			get
			{
				if (ActiveConnection is string text)
				{
					var connection = new ADODB.ConnectionClass();
					connection.Open(text);
					ActiveConnection = connection;
				}
				return (ActiveConnection as ADODB.Connection)?.Db ?? throw new InvalidOperationException("The catalog has no open ActiveConnection.");
			}
		}

		public Tables Tables
		{
			get
			{
				if (_tables != null) return _tables;
				_tables = new Tables { Catalog = this };
				foreach (DataRow r in Db.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null).Rows)
					_tables.List.Add(new Table { Name = (string)r["TABLE_NAME"], Type = (string)r["TABLE_TYPE"], ParentCatalog = this, Stored = true });
				return _tables;
			}
		}

		public Views Views
		{
			get
			{
				var views = new Views();
				foreach (Table t in Tables)
					if (t.Type == "VIEW") views.List.Add(new View { Name = t.Name });
				return views;
			}
		}

		public Procedures Procedures
		{
			get
			{
				var procedures = new Procedures();
				foreach (DataRow r in Db.GetOleDbSchemaTable(OleDbSchemaGuid.Procedures, null).Rows)
					procedures.List.Add(new Procedure { Name = (string)r["PROCEDURE_NAME"] });
				return procedures;
			}
		}
	}

	public class CatalogClass : Catalog { }

	public abstract class Named
	{
		public string Name { get; set; }
	}

	public class Items<T> : IEnumerable where T : Named
	{
		internal readonly List<T> List = new List<T>();

		public int Count => List.Count;

		/// <summary>
		/// A name that is not found throws ArgumentException in this stub; ADOX raises a
		/// COMException instead.
		/// </summary>
		public T this[object index] => index is int i ? List[i]
			: List.Find(x => string.Equals(x.Name, index.ToString(), StringComparison.OrdinalIgnoreCase))
				?? throw new ArgumentException("Item '" + index + "' cannot be found in the collection.");

		public IEnumerator GetEnumerator() => List.GetEnumerator();
	}

	public class Table : Named
	{
		Columns _columns;
		Keys _keys;
		internal bool Stored;

		/// <summary>"TABLE" or "VIEW".</summary>
		public string Type { get; internal set; } = "TABLE";
		public Catalog ParentCatalog { get; set; }
		public Columns Columns { get { Read(); return _columns; } }
		public Keys Keys { get { Read(); return _keys; } }

		// A stored table's columns and primary key come from the Columns and Primary_Keys rowsets.
		void Read()
		{
			if (_columns != null) return;
			_columns = new Columns();
			_keys = new Keys();
			if (!Stored) return;
			object[] where = { null, null, Name };
			foreach (DataRow r in ParentCatalog.Db.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, where).Rows)
				_columns.List.Add(new Column { Name = (string)r["COLUMN_NAME"], Type = (DataTypeEnum)(int)r["DATA_TYPE"],
					DefinedSize = r["CHARACTER_MAXIMUM_LENGTH"] as int? ?? 0 });
			// Only the primary key is read back, always named PrimaryKey, and Precision and
			// NumericScale stay zero; ADOX also lists foreign and unique keys, reports the key's
			// own name and fills those two properties.
			var key = new Key { Name = "PrimaryKey" };
			foreach (DataRow r in ParentCatalog.Db.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys, where).Rows)
				key.Columns.List.Add(_columns[r["COLUMN_NAME"]]);
			if (key.Columns.Count > 0) _keys.List.Add(key);
		}

		internal string Sql(OleDbConnection db)
		{
			var sql = new StringBuilder("CREATE TABLE " + db.Quote(Name) + " (");
			foreach (Column c in Columns)
				sql.Append(db.Quote(c.Name)).Append(' ').Append(c.SqlType())
					.Append(false.Equals(c.Properties["Nullable"].Value) ? " NOT NULL, " : ", ");
			foreach (Key k in Keys)
			{
				sql.Append("CONSTRAINT ").Append(db.Quote(k.Name)).Append(" PRIMARY KEY (");
				foreach (Column c in k.Columns) sql.Append(db.Quote(c.Name)).Append(", ");
				sql.Length -= 2;
				sql.Append("), ");
			}
			sql.Length -= 2;
			return sql.Append(")").ToString();
		}
	}

	public class TableClass : Table { }

	public class Column : Named
	{
		public DataTypeEnum Type { get; set; } = DataTypeEnum.adVarWChar;
		public int DefinedSize { get; set; }
		public int Precision { get; set; }
		public byte NumericScale { get; set; }
		public Properties Properties { get; } = new Properties();

		/// <summary>The column type in SQLite's terms, as Mono.Data.Sqlite reads it back.</summary>
		internal string SqlType()
		{
			switch (Type)
			{
				case DataTypeEnum.adBoolean: return "BIT";
				case DataTypeEnum.adTinyInt: case DataTypeEnum.adUnsignedTinyInt: return "TINYINT";
				case DataTypeEnum.adSmallInt: return "SMALLINT";
				case DataTypeEnum.adInteger: case DataTypeEnum.adUnsignedSmallInt: return "INT";
				case DataTypeEnum.adBigInt: case DataTypeEnum.adUnsignedInt: return "BIGINT";
				case DataTypeEnum.adSingle: return "REAL";
				case DataTypeEnum.adDouble: return "DOUBLE";
				case DataTypeEnum.adCurrency: return "CURRENCY";
				case DataTypeEnum.adDecimal: case DataTypeEnum.adNumeric: case DataTypeEnum.adUnsignedBigInt:
					return "DECIMAL(" + (Precision > 0 ? Precision : 18) + "," + NumericScale + ")";
				case DataTypeEnum.adDate: case DataTypeEnum.adDBDate: case DataTypeEnum.adDBTime:
				case DataTypeEnum.adDBTimeStamp: case DataTypeEnum.adFileTime: return "DATETIME";
				case DataTypeEnum.adGUID: return "GUID";
				case DataTypeEnum.adBinary: case DataTypeEnum.adVarBinary: case DataTypeEnum.adLongVarBinary: return "BLOB";
				case DataTypeEnum.adChar: case DataTypeEnum.adWChar: case DataTypeEnum.adVarChar: case DataTypeEnum.adVarWChar:
					return "VARCHAR(" + (DefinedSize > 0 ? DefinedSize : 255) + ")";
				case DataTypeEnum.adBSTR: case DataTypeEnum.adLongVarChar: case DataTypeEnum.adLongVarWChar: return "MEMO";
				default: return "";	// variant, error, IUnknown, IDispatch: no declared type, values kept as given
			}
		}
	}

	public class Key : Named
	{
		public KeyTypeEnum Type { get; set; } = KeyTypeEnum.adKeyPrimary;
		public Columns Columns { get; } = new Columns();
	}

	public class KeyClass : Key { }

	public class View : Named { }

	public class Procedure : Named { }

	public class Properties
	{
		readonly Dictionary<string, Property> _items = new Dictionary<string, Property>(StringComparer.OrdinalIgnoreCase);

		public Property this[object index]
		{
			get
			{
				if (!_items.TryGetValue(index.ToString(), out Property p)) _items[index.ToString()] = p = new Property();
				return p;
			}
		}
	}

	public class Property
	{
		public object Value { get; set; }
	}

	public class Columns : Items<Column>
	{
		public void Append(object item, DataTypeEnum type = DataTypeEnum.adVarWChar, int definedSize = 0)
		{
			List.Add(item as Column ?? new Column { Name = item.ToString(), Type = type, DefinedSize = definedSize });
		}
	}

	public class Keys : Items<Key>
	{
		/// <summary>
		/// This stub needs a Key object and ignores the column, related table and related column
		/// arguments; ADOX also takes a key name and builds the key from those arguments.
		/// </summary>
		public void Append(object item, KeyTypeEnum type, object column, string relatedTable, string relatedColumn)
		{
			var key = (Key)item;
			key.Type = type;
			List.Add(key);
		}
	}

	public class Tables : Items<Table>
	{
		internal Catalog Catalog;

		public void Append(object item)
		{
			var table = (Table)item;
			using (var cmd = new OleDbCommand(table.Sql(Catalog.Db), Catalog.Db)) cmd.ExecuteNonQuery();
			table.ParentCatalog = Catalog;
			List.Add(table);
		}

		public void Delete(object item)
		{
			Table table = this[item];
			using (var cmd = new OleDbCommand((table.Type == "VIEW" ? "DROP VIEW " : "DROP TABLE ") + Catalog.Db.Quote(table.Name), Catalog.Db))
				cmd.ExecuteNonQuery();
			List.Remove(table);
		}
	}

	public class Views : Items<View> { }

	public class Procedures : Items<Procedure> { }

	/// <summary>
	/// Only the primary type exists here; ADOX also defines foreign and unique keys.
	/// </summary>
	public enum KeyTypeEnum { adKeyPrimary = 1 }

	// ADO's numbers, the same as the OLE DB type codes in DATA_TYPE.
	public enum DataTypeEnum
	{
		adSmallInt = 2, adInteger = 3, adSingle = 4, adDouble = 5, adCurrency = 6, adDate = 7, adBSTR = 8, adIDispatch = 9,
		adError = 10, adBoolean = 11, adVariant = 12, adIUnknown = 13, adDecimal = 14, adTinyInt = 16, adUnsignedTinyInt = 17,
		adUnsignedSmallInt = 18, adUnsignedInt = 19, adBigInt = 20, adUnsignedBigInt = 21, adFileTime = 64, adGUID = 72,
		adBinary = 128, adChar = 129, adWChar = 130, adNumeric = 131, adDBDate = 133, adDBTime = 134, adDBTimeStamp = 135,
		adPropVariant = 138, adVarChar = 200, adLongVarChar = 201, adVarWChar = 202, adLongVarWChar = 203, adVarBinary = 204,
		adLongVarBinary = 205
	}
}
