// Shared part of the stand-ins for the SQL Server (System.Data.SqlClient), SQL Server Compact
// (System.Data.SqlServerCe) and Oracle (Oracle.DataAccess.Client) clients: ADO.NET connection, command,
// reader, parameter and transaction bases that hand the real work on to SQLite through Mono.Data.Sqlite.
// Each client only says which SQLite file a connection string names (Locate) and what its errors look like.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs.SqliteEngine
{
	public abstract class EngineConnection : DbConnection
	{
		internal SqliteConnection Inner;
		private string _connectionString = "";
		private static readonly Regex SelectTop = new Regex(@"^\s*SELECT\s+TOP\s+\(?(\d+)\)?\s+(.*?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		public override string ConnectionString { get { return _connectionString; } set { _connectionString = value ?? ""; } }
		public override string DataSource => Setting("Data Source", "Server");
		public override string Database => Setting("Initial Catalog", "Database");
		/// <summary>
		/// ServerVersion gives the SQLite library's version, whereas the real clients report the
		/// version of the database server they are connected to.
		/// </summary>
		public override string ServerVersion => SqliteConnection.SQLiteVersion;
		public override ConnectionState State => Inner == null ? ConnectionState.Closed : Inner.State;

		/// <summary>The value of the first of the keys the connection string carries, or "".</summary>
		protected internal string Setting(params string[] keys)
		{
			DbConnectionStringBuilder b = new DbConnectionStringBuilder();
			b.ConnectionString = _connectionString;
			object value;
			foreach (string key in keys)
				if (b.TryGetValue(key, out value)) return value.ToString();
			return "";
		}

		/// <summary>The folder an environment variable names, or DataSlave\name under the local application data.</summary>
		protected static string Folder(string variable, string name)
		{
			string folder = Environment.GetEnvironmentVariable(variable);
			return String.IsNullOrEmpty(folder) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DataSlave", name) : folder;
		}

		/// <summary>The SQLite file the connection string names; throws the client's error when there is none.</summary>
		protected abstract string Locate();
		protected virtual void Opened() { }
		/// <summary>SQLite's journal mode for the client's files.</summary>
		protected virtual string JournalMode => "Delete";
		protected internal abstract Exception Error(string message, Exception inner = null);

		/// <summary>The one rewrite made: a leading SELECT TOP n ... becomes SELECT ... LIMIT n.</summary>
		protected internal virtual string Translate(string sql)
		{
			Match m = SelectTop.Match(sql ?? "");
			return m.Success ? "SELECT " + m.Groups[2].Value + " LIMIT " + m.Groups[1].Value : sql;
		}

		internal static SqliteConnection OpenFile(string file, string journalMode = "Delete")
		{
			SqliteConnection c = new SqliteConnection("Data Source=" + file + ";Journal Mode=" + journalMode);
			c.Open();
			return c;
		}

		public override void Open()
		{
			if (State == ConnectionState.Open) throw new InvalidOperationException("The connection is already open.");
			string file = Locate();
			try { Inner = OpenFile(file, JournalMode); }
			catch (SqliteException e) { throw Error(e.Message, e); }
			Opened();
		}

		public override void Close() { if (Inner != null) Inner.Close(); }
		/// <summary>
		/// This always throws NotSupportedException, whereas SqlConnection switches to the named
		/// database.
		/// </summary>
		public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
		public override DataTable GetSchema() => GetSchema("MetaDataCollections");
		public override DataTable GetSchema(string collectionName) => GetSchema(collectionName, null);
		/// <summary>SQLite's own lists, "Tables" (TABLE_NAME) without SQLite's system tables, "Views" (TABLE_NAME), "Columns", ...</summary>
		public override DataTable GetSchema(string collectionName, string[] restrictionValues)
		{
			DataTable table = Open(Inner).GetSchema(collectionName, restrictionValues);
			if (table.Columns.Contains("TABLE_TYPE"))
				foreach (DataRow row in table.Select("TABLE_TYPE = 'SYSTEM_TABLE'")) table.Rows.Remove(row);
			return table;
		}

		internal static SqliteConnection Open(SqliteConnection c)
		{
			if (c == null || c.State != ConnectionState.Open) throw new InvalidOperationException("The connection is not open.");
			return c;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) Close();
			base.Dispose(disposing);
		}
	}

	public abstract class EngineConnection<T, C> : EngineConnection where T : EngineTransaction, new() where C : DbCommand, new()
	{
		public new T BeginTransaction()
		{
			T t = new T();
			t.Inner = Open(Inner).BeginTransaction();
			t.Owner = this;
			return t;
		}

		public new C CreateCommand()
		{
			C c = new C();
			c.Connection = this;
			return c;
		}

		/// <summary>
		/// The requested isolation level is ignored and the SQLite transaction starts at its
		/// default, whereas the real clients apply the level asked for.
		/// </summary>
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => BeginTransaction();
		protected override DbCommand CreateDbCommand() => CreateCommand();
	}

	public abstract class EngineTransaction : DbTransaction
	{
		internal SqliteTransaction Inner;
		internal DbConnection Owner;

		protected override DbConnection DbConnection => Owner;
		public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
		public override void Commit() { Inner.Commit(); }
		public override void Rollback() { Inner.Rollback(); }

		protected override void Dispose(bool disposing)
		{
			if (disposing) Inner.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>A command keeps its text and parameters and builds a SQLite command for each run.</summary>
	public abstract class EngineCommand<R, PC, P> : DbCommand where R : EngineReader, new() where PC : EngineParameters<P>, new() where P : EngineParameter, new()
	{
		private SqliteCommand _last;
		private string _commandText = "";

		protected EngineCommand() { }
		protected EngineCommand(string commandText, DbConnection connection) { CommandText = commandText; DbConnection = connection; }

		public override string CommandText { get { return _commandText; } set { _commandText = value ?? ""; } }
		public override int CommandTimeout { get; set; } = 30;
		/// <summary>
		/// CommandType is stored but never read, so a stored procedure's name runs as plain SQL
		/// text, whereas the real clients call the procedure.
		/// </summary>
		public override CommandType CommandType { get; set; } = CommandType.Text;
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		protected override DbConnection DbConnection { get; set; }
		protected override DbTransaction DbTransaction { get; set; }
		public new PC Parameters { get; } = new PC();
		protected override DbParameterCollection DbParameterCollection => Parameters;

		public new P CreateParameter() => new P();
		protected override DbParameter CreateDbParameter() => CreateParameter();
		/// <summary>
		/// This does nothing, whereas SqlCommand.Prepare prepares the statement on the server.
		/// </summary>
		public override void Prepare() { }
		public override void Cancel() { if (_last != null) _last.Cancel(); }

		public override int ExecuteNonQuery() => Run(c => c.ExecuteNonQuery());
		public override object ExecuteScalar() => Run(c => c.ExecuteScalar());
		public new R ExecuteReader() => ExecuteReader(CommandBehavior.Default);
		public new R ExecuteReader(CommandBehavior behavior) => (R)ExecuteDbDataReader(behavior);
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => new R { Inner = Run(c => c.ExecuteReader(behavior)) };

		private V Run<V>(Func<SqliteCommand, V> execute)
		{
			EngineConnection cn = DbConnection as EngineConnection;
			if (cn == null) throw new InvalidOperationException("The command has no connection.");
			EngineTransaction tr = DbTransaction as EngineTransaction;
			if (_last != null) _last.Dispose();
			// A command with no Transaction still runs while its connection has a transaction
			// open; in that case SqlCommand throws InvalidOperationException.
			_last = new SqliteCommand(cn.Translate(CommandText), EngineConnection.Open(cn.Inner), tr == null ? null : tr.Inner);
			_last.CommandTimeout = CommandTimeout;
			foreach (P p in Parameters)
				_last.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value ?? DBNull.Value));
			try { return execute(_last); }
			catch (SqliteException e) { throw cn.Error(e.Message, e); }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _last != null) _last.Dispose();
			base.Dispose(disposing);
		}
	}

	public abstract class EngineReader : DbDataReader
	{
		internal DbDataReader Inner;

		public override int Depth => Inner.Depth;
		public override int FieldCount => Inner.FieldCount;
		public override bool HasRows => Inner.HasRows;
		public override bool IsClosed => Inner.IsClosed;
		public override int RecordsAffected => Inner.RecordsAffected;
		public override object this[int ordinal] => Inner[ordinal];
		public override object this[string name] => Inner[name];
		public override void Close() { Inner.Close(); }
		public override bool Read() => Inner.Read();
		public override bool NextResult() => Inner.NextResult();
		public override DataTable GetSchemaTable() => Inner.GetSchemaTable();
		public override IEnumerator GetEnumerator() => Inner.GetEnumerator();
		public override string GetName(int ordinal) => Inner.GetName(ordinal);
		public override int GetOrdinal(string name) => Inner.GetOrdinal(name);
		public override string GetDataTypeName(int ordinal) => Inner.GetDataTypeName(ordinal);
		public override Type GetFieldType(int ordinal) => Inner.GetFieldType(ordinal);
		public override object GetValue(int ordinal) => Inner.GetValue(ordinal);
		public override int GetValues(object[] values) => Inner.GetValues(values);
		public override bool IsDBNull(int ordinal) => Inner.IsDBNull(ordinal);
		public override bool GetBoolean(int ordinal) => Inner.GetBoolean(ordinal);
		public override byte GetByte(int ordinal) => Inner.GetByte(ordinal);
		public override long GetBytes(int ordinal, long offset, byte[] buffer, int bufferOffset, int length) => Inner.GetBytes(ordinal, offset, buffer, bufferOffset, length);
		public override char GetChar(int ordinal) => Inner.GetChar(ordinal);
		public override long GetChars(int ordinal, long offset, char[] buffer, int bufferOffset, int length) => Inner.GetChars(ordinal, offset, buffer, bufferOffset, length);
		public override DateTime GetDateTime(int ordinal) => Inner.GetDateTime(ordinal);
		public override decimal GetDecimal(int ordinal) => Inner.GetDecimal(ordinal);
		public override double GetDouble(int ordinal) => Inner.GetDouble(ordinal);
		public override float GetFloat(int ordinal) => Inner.GetFloat(ordinal);
		public override Guid GetGuid(int ordinal) => Inner.GetGuid(ordinal);
		public override short GetInt16(int ordinal) => Inner.GetInt16(ordinal);
		public override int GetInt32(int ordinal) => Inner.GetInt32(ordinal);
		public override long GetInt64(int ordinal) => Inner.GetInt64(ordinal);
		public override string GetString(int ordinal) => Inner.GetString(ordinal);
	}

	/// <summary>Parameters are plain values; the client's type (SqlDbType, OracleDbType) is kept but SQLite types by value.</summary>
	public abstract class EngineParameter : DbParameter
	{
		public override DbType DbType { get; set; } = DbType.String;
		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; } = "";
		public override int Size { get; set; }
		public override string SourceColumn { get; set; } = "";
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
		public override object Value { get; set; }
		public override void ResetDbType() { DbType = DbType.String; }
	}

	public abstract class EngineParameters<P> : DbParameterCollection where P : EngineParameter, new()
	{
		private readonly List<P> _list = new List<P>();

		public P Add(P parameter) { _list.Add(parameter); return parameter; }
		public P AddWithValue(string parameterName, object value) => Add(new P { ParameterName = parameterName, Value = value });

		public override int Count => _list.Count;
		public override object SyncRoot => _list;
		public override int Add(object value) { _list.Add((P)value); return _list.Count - 1; }
		public override void AddRange(Array values) { foreach (object v in values) Add(v); }
		public override void Clear() { _list.Clear(); }
		public override bool Contains(object value) => IndexOf(value) >= 0;
		public override bool Contains(string parameterName) => IndexOf(parameterName) >= 0;
		public override void CopyTo(Array array, int index) { ((ICollection)_list).CopyTo(array, index); }
		public override IEnumerator GetEnumerator() => _list.GetEnumerator();
		public override int IndexOf(object value) => _list.IndexOf(value as P);
		public override int IndexOf(string parameterName) => _list.FindIndex(p => String.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
		public override void Insert(int index, object value) { _list.Insert(index, (P)value); }
		public override void Remove(object value) { _list.Remove((P)value); }
		public override void RemoveAt(int index) { _list.RemoveAt(index); }
		public override void RemoveAt(string parameterName) { _list.RemoveAt(Find(parameterName)); }
		protected override DbParameter GetParameter(int index) => _list[index];
		protected override DbParameter GetParameter(string parameterName) => _list[Find(parameterName)];
		protected override void SetParameter(int index, DbParameter value) { _list[index] = (P)value; }
		protected override void SetParameter(string parameterName, DbParameter value) { _list[Find(parameterName)] = (P)value; }

		private int Find(string parameterName)
		{
			int i = IndexOf(parameterName);
			if (i < 0) throw new IndexOutOfRangeException("No parameter named '" + parameterName + "'.");
			return i;
		}
	}
}
