// Stands in for System.Data.OleDb (OleDbConnection, OleDbCommand, OleDbDataReader, OleDbParameter,
// OleDbParameterCollection, OleDbSchemaGuid): under Mono 6.8 `new OleDbConnection()`
// throws and its finalizer then ends the process. The Provider in the connection string picks the engine:
// Microsoft.ACE.OLEDB / Microsoft.Jet.OLEDB / Microsoft.SQLSERVER.CE.OLEDB -> the SQLite file at Data Source (Mono.Data.Sqlite), or, with
// Extended Properties "Excel ...", the workbook read through ExcelDataReader (ExcelBook.cs, read only);
// MSDASQL -> System.Data.Odbc. Any other provider throws on Open. OleDbType is System.Data's own enum.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Stubs.SqliteEngine;

namespace Stubs.OleDb
{
	public sealed class OleDbConnection : DbConnection
	{
		string _cs = "";
		ConnectionState _state;
		internal DbConnection Inner;	// SQLite or ODBC
		internal ExcelBook Book;		// Excel workbook

		public OleDbConnection() { }
		public OleDbConnection(string connectionString) { ConnectionString = connectionString; }

		public override string ConnectionString { get { return _cs; } set { _cs = value ?? ""; } }
		public override string Database => "";
		public override string DataSource => Get(new DbConnectionStringBuilder { ConnectionString = _cs }, "Data Source");
		/// <summary>
		/// Always empty here; System.Data.OleDb returns the provider's version string.
		/// </summary>
		public override string ServerVersion => "";
		public override ConnectionState State => _state;
		public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
		protected override DbTransaction BeginDbTransaction(IsolationLevel level) => Engine().BeginTransaction(level);
		protected override DbCommand CreateDbCommand() => new OleDbCommand(null, this);
		/// <summary>
		/// Gives the SQLite or ODBC connection's own collections, not the OLE DB ones, and throws
		/// for an Excel workbook.
		/// </summary>
		public override DataTable GetSchema(string collectionName) => Engine().GetSchema(collectionName);

		static string Get(DbConnectionStringBuilder b, string key) => b.TryGetValue(key, out object v) ? v.ToString() : "";
		static bool IsJet(string provider) => provider.StartsWith("Microsoft.ACE.OLEDB", StringComparison.OrdinalIgnoreCase)
			|| provider.StartsWith("Microsoft.Jet.OLEDB", StringComparison.OrdinalIgnoreCase)
			|| provider.StartsWith("Microsoft.SQLSERVER.CE.OLEDB", StringComparison.OrdinalIgnoreCase);
		static bool IsExcel(string extended) => extended.IndexOf("Excel", StringComparison.OrdinalIgnoreCase) >= 0;

		public override void Open()
		{
			if (_state == ConnectionState.Open) throw new InvalidOperationException("The connection is already open.");
			var b = new DbConnectionStringBuilder { ConnectionString = _cs };
			string provider = Get(b, "Provider"), file = Get(b, "Data Source"), ext = Get(b, "Extended Properties");
			if (provider.StartsWith("MSDASQL", StringComparison.OrdinalIgnoreCase))
			{
				// The ODBC string is either inline (DSN=...;UID=...) or in Extended Properties; ODBC rules keep {braces}.
				b = new DbConnectionStringBuilder(true) { ConnectionString = _cs };
				b.Remove("Provider");
				Inner = new OdbcConnection(ext != "" ? ext : b.ConnectionString);
			}
			else if (IsJet(provider))
			{
				// A missing file throws FileNotFoundException here, where System.Data.OleDb
				// reports it as an OleDbException.
				if (!File.Exists(file)) throw new FileNotFoundException("Could not find file '" + file + "'.", file);
				if (IsExcel(ext)) Book = new ExcelBook(file, !Regex.IsMatch(ext, @"HDR\s*=\s*(No|False|0)\b", RegexOptions.IgnoreCase));
				else Inner = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file }.ConnectionString);
			}
			else throw new InvalidOperationException("The '" + provider + "' provider is not supported here (only Microsoft.ACE.OLEDB, Microsoft.Jet.OLEDB, Microsoft.SQLSERVER.CE.OLEDB and MSDASQL).");
			Inner?.Open();
			_state = ConnectionState.Open;
		}

		public override void Close()
		{
			Inner?.Dispose();
			Inner = null;
			Book = null;
			_state = ConnectionState.Closed;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) Close();
			base.Dispose(disposing);
		}

		/// <summary>The open SQLite or ODBC connection that commands run on.</summary>
		internal DbConnection Engine()
		{
			if (_state != ConnectionState.Open) throw new InvalidOperationException("The connection is not open.");
			return Inner ?? throw new NotSupportedException("An Excel workbook is read only here; only SELECT can be run.");
		}

		internal string Quote(string name) => Inner is OdbcConnection odbc
			? new OdbcCommandBuilder().QuoteIdentifier(name, odbc) : "[" + name.Replace("]", "]]") + "]";

		/// <summary>ADOX Catalog.Create: a new empty Access-type database, here an empty SQLite file.</summary>
		internal static void CreateDatabase(string connectionString)
		{
			var b = new DbConnectionStringBuilder { ConnectionString = connectionString };
			string file = Get(b, "Data Source");
			if (!IsJet(Get(b, "Provider")) || IsExcel(Get(b, "Extended Properties")))
				throw new NotSupportedException("Only an Access database file (Microsoft.ACE.OLEDB / Microsoft.Jet.OLEDB) can be created.");
			if (File.Exists(file)) throw new IOException("Database '" + file + "' already exists.");
			SqliteConnection.CreateFile(file);
		}

		/// <summary>The schema rowsets Tables, Views, Procedures, Columns and Primary_Keys, with OLE DB's column names.
		/// Restrictions: catalog, schema, table, then table type (Tables) or column name (Columns).</summary>
		public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
		{
			// Restriction 0, the catalog, is never checked here, unlike System.Data.OleDb.
			Func<int, string> r = i => restrictions != null && i < restrictions.Length && restrictions[i] != null
				&& restrictions[i] != DBNull.Value ? restrictions[i].ToString() : null;
			Func<string, string, bool> ok = (want, have) => want == null || string.Equals(want, have, StringComparison.OrdinalIgnoreCase);
			var result = new DataTable("SchemaTable");
			if (schema == OleDbSchemaGuid.Procedures)
			{
				Columns(result, "PROCEDURE_CATALOG", "PROCEDURE_SCHEMA", "PROCEDURE_NAME");
				// Procedures is always empty here except over ODBC.
				if (Inner is OdbcConnection odbc)
					using (var p = OdbcCatalog(odbc, "SQLPROCEDURES", Catalog(odbc), r(1), r(2)))
						while (p.Read()) result.Rows.Add(null, p["PROCEDURE_SCHEM"], p["PROCEDURE_NAME"]);
				return result;
			}
			bool tables = schema == OleDbSchemaGuid.Tables || schema == OleDbSchemaGuid.Views, keys = schema == OleDbSchemaGuid.Primary_Keys;
			// Only these five rowsets exist, each with just the columns added here;
			// System.Data.OleDb returns the provider's full rowsets, such as Columns with its
			// precision, scale and default columns.
			if (tables) Columns(result, "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE");
			else if (keys) Columns(result, "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "COLUMN_NAME", "ORDINAL", "PK_NAME");
			else if (schema == OleDbSchemaGuid.Columns)
				Columns(result, "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "COLUMN_NAME", "ORDINAL_POSITION", "IS_NULLABLE", "DATA_TYPE", "CHARACTER_MAXIMUM_LENGTH");
			else throw new ArgumentException("The schema rowset " + schema + " is not supported.");
			string type = schema == OleDbSchemaGuid.Views ? "VIEW" : schema == OleDbSchemaGuid.Tables ? r(3) : null;
			foreach (string[] t in TableList())
			{
				if (!ok(r(1), t[0]) || !ok(r(2), t[1]) || !ok(type, t[2])) continue;
				if (tables) { result.Rows.Add(null, t[0], t[1], t[2]); continue; }
				int ordinal = 0;
				foreach (DataRow c in ColumnsOf(t[0], t[1]).Rows)
				{
					string name = (string)c["ColumnName"];
					Type dataType = (Type)c["DataType"];
					ordinal++;
					// PK_NAME is always PrimaryKey here, whatever the key is called;
					// System.Data.OleDb gives the key's own name.
					if (keys && true.Equals(c["IsKey"])) result.Rows.Add(null, t[0], t[1], name, ordinal, "PrimaryKey");
					if (!keys && ok(r(3), name))
						result.Rows.Add(null, t[0], t[1], name, ordinal, !false.Equals(c["AllowDBNull"]), TypeCode(dataType),
							dataType == typeof(string) ? c["ColumnSize"] : DBNull.Value);
				}
			}
			return result;
		}

		static void Columns(DataTable t, params string[] names)
		{
			foreach (string n in names)
				t.Columns.Add(n, n == "ORDINAL" || n == "ORDINAL_POSITION" || n == "DATA_TYPE" || n == "CHARACTER_MAXIMUM_LENGTH" ? typeof(int)
					: n == "IS_NULLABLE" ? typeof(bool) : typeof(string));
		}

		/// <summary>Schema, name and type ("TABLE", "VIEW") of each table.</summary>
		List<string[]> TableList()
		{
			var list = new List<string[]>();
			if (Book == null) Engine();
			if (Book != null)
				foreach (string sheet in Book.SheetNames) list.Add(new[] { null, sheet + "$", "TABLE" });
			else if (Inner is OdbcConnection odbc)
				using (var t = OdbcCatalog(odbc, "SQLTABLES", Catalog(odbc), null, null, null))
					while (t.Read()) list.Add(new[] { t["TABLE_SCHEM"] as string, (string)t["TABLE_NAME"], (string)t["TABLE_TYPE"] });
			else
				using (var cmd = Inner.CreateCommand())
				{
					cmd.CommandText = "SELECT name, upper(type) FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%'";
					using (var rd = cmd.ExecuteReader())
						while (rd.Read()) list.Add(new[] { null, rd.GetString(0), rd.GetString(1) });
				}
			return list;
		}

		/// <summary>The current database, so that a server's other databases are not listed; null when the driver has none.</summary>
		static string Catalog(OdbcConnection odbc) => odbc.Database == "" ? null : odbc.Database;

		/// <summary>An ODBC catalog function (SQLTables, SQLProcedures) as a reader. Mono's OdbcConnection.GetSchema
		/// lacks its metadata resource, so this calls the internal method that GetSchema itself uses.</summary>
		static DbDataReader OdbcCatalog(OdbcConnection odbc, string function, params object[] arguments)
		{
			MethodInfo m = typeof(OdbcCommand).GetMethod("ExecuteReaderFromSQLMethod", BindingFlags.NonPublic | BindingFlags.Instance);
			return (DbDataReader)m.Invoke(odbc.CreateCommand(), new[] { arguments, Enum.Parse(m.GetParameters()[1].ParameterType, function) });
		}

		/// <summary>The reader's schema table (ColumnName, DataType, ColumnSize, AllowDBNull, IsKey) of one table.</summary>
		DataTable ColumnsOf(string schema, string table)
		{
			using (var cmd = new OleDbCommand("SELECT * FROM " + (schema != null ? Quote(schema) + "." : "") + Quote(table), this))
			using (var rd = cmd.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
				return rd.GetSchemaTable();
		}

		static readonly Type[] NetTypes = { typeof(bool), typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int),
			typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal), typeof(DateTime), typeof(Guid),
			typeof(byte[]), typeof(string) };
		static readonly OleDbType[] DbTypes = { OleDbType.Boolean, OleDbType.TinyInt, OleDbType.UnsignedTinyInt, OleDbType.SmallInt,
			OleDbType.UnsignedSmallInt, OleDbType.Integer, OleDbType.UnsignedInt, OleDbType.BigInt, OleDbType.UnsignedBigInt,
			OleDbType.Single, OleDbType.Double, OleDbType.Numeric, OleDbType.Date, OleDbType.Guid, OleDbType.Binary, OleDbType.WChar };

		/// <summary>The OLE DB type code (also ADO's DataTypeEnum number) for a .NET column type.</summary>
		internal static int TypeCode(Type type)
		{
			int i = Array.IndexOf(NetTypes, type);
			return (int)(i < 0 ? OleDbType.Variant : DbTypes[i]);
		}
	}

	public static class OleDbSchemaGuid
	{
		public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
		public static readonly Guid Views = new Guid("c8b5222d-5cf3-11ce-ade5-00aa0044773d");
		public static readonly Guid Procedures = new Guid("c8b52224-5cf3-11ce-ade5-00aa0044773d");
		public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
		public static readonly Guid Primary_Keys = new Guid("c8b522c5-5cf3-11ce-ade5-00aa0044773d");
	}

	public sealed class OleDbCommand : DbCommand
	{
		static readonly Regex SelectTop = new Regex(@"^\s*SELECT\s+TOP\s+(\d+)\s+(.*?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		OleDbConnection _connection;
		DbCommand _running;
		readonly OleDbParameterCollection _parameters = new OleDbParameterCollection();

		public OleDbCommand() { }
		public OleDbCommand(string commandText, OleDbConnection connection) { CommandText = commandText; _connection = connection; }

		public override string CommandText { get; set; } = "";
		public override int CommandTimeout { get; set; } = 30;
		public override CommandType CommandType { get; set; } = CommandType.Text;
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		public new OleDbConnection Connection { get { return _connection; } set { _connection = value; } }
		protected override DbConnection DbConnection { get { return _connection; } set { _connection = (OleDbConnection)value; } }
		public new OleDbParameterCollection Parameters => _parameters;
		protected override DbParameterCollection DbParameterCollection => _parameters;
		protected override DbTransaction DbTransaction { get; set; }
		protected override DbParameter CreateDbParameter() => new OleDbParameter();
		/// <summary>
		/// Does nothing here.
		/// </summary>
		public override void Prepare() { }
		public override void Cancel() { _running?.Cancel(); }

		public new OleDbDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);
		public new OleDbDataReader ExecuteReader(CommandBehavior behavior) => (OleDbDataReader)ExecuteDbDataReader(behavior);
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			if (_connection?.Book != null)
			{
				DataTable rows = _connection.Book.Select(CommandText);
				return new OleDbDataReader(((behavior & CommandBehavior.SchemaOnly) != 0 ? rows.Clone() : rows).CreateDataReader());
			}
			return new OleDbDataReader(Engine().ExecuteReader(behavior));
		}

		public override int ExecuteNonQuery() => Engine().ExecuteNonQuery();

		public override object ExecuteScalar()
		{
			using (var reader = ExecuteDbDataReader(CommandBehavior.Default))
				return reader.Read() ? reader.GetValue(0) : null;
		}

		/// <summary>The same command on the engine's own connection. Parameters go across in order with their
		/// names, so both `?` markers (bound by position) and named markers work.</summary>
		DbCommand Engine()
		{
			if (_connection == null) throw new InvalidOperationException("The command has no Connection.");
			var run = _connection.Engine().CreateCommand();
			// Access's SELECT TOP n ... is SQLite's SELECT ... LIMIT n.
			Match top = run is SqliteCommand ? SelectTop.Match(CommandText ?? "") : Match.Empty;
			run.CommandText = top.Success ? "SELECT " + top.Groups[2].Value + " LIMIT " + top.Groups[1].Value : CommandText;
			run.CommandTimeout = CommandTimeout;
			run.Transaction = DbTransaction;
			foreach (OleDbParameter p in _parameters)
			{
				var q = run.CreateParameter();
				// Only name and value reach the engine; OleDbType is never used, so the engine
				// types the value itself, whereas System.Data.OleDb binds with the OleDbType.
				q.ParameterName = p.ParameterName;
				q.Value = p.Value ?? DBNull.Value;
				run.Parameters.Add(q);
			}
			return _running = run;
		}
	}

	public sealed class OleDbParameter : EngineParameter
	{
		public OleDbType OleDbType { get; set; } = OleDbType.VarWChar;
	}

	public sealed class OleDbParameterCollection : EngineParameters<OleDbParameter>
	{
		public OleDbParameter Add(string name, OleDbType type) => Add(new OleDbParameter { ParameterName = name, OleDbType = type });
	}

	/// <summary>Hands every call on to the engine's reader (SQLite, ODBC, or a DataTableReader for Excel).</summary>
	public sealed class OleDbDataReader : EngineReader
	{
		internal OleDbDataReader(DbDataReader reader) { Inner = reader; }
	}

}
