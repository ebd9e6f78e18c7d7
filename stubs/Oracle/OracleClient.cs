// Stands in for Oracle's ODP.NET client Oracle.DataAccess.Client, as used by the Oracle add-ins, wizards, Helper
// and DDL manager. No Oracle server can be had here, so the work is handed on to SQLite (Stubs.SqliteEngine): the
// folder DATASLAVE_ORACLE_FOLDER (default <local application data>/DataSlave/Oracle) holds one SQLite file per data
// source, "Data Source=NAME" being NAME.db there (an empty file will do); a name without a file can't be resolved.
// User Id and Password are not checked. SQLite itself takes ":name" parameters and "double quoted" names;
// parameters are bound by name.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using Stubs.SqliteEngine;

namespace Oracle.DataAccess.Client
{
	public sealed class OracleClientFactory : DbProviderFactory { }

	public sealed class OracleConnection : EngineConnection<OracleTransaction, OracleCommand>
	{
		public OracleConnection() { }
		public OracleConnection(string connectionString) { ConnectionString = connectionString; }

		protected override string Locate()
		{
			string file = Path.Combine(Folder("DATASLAVE_ORACLE_FOLDER", "Oracle"), DataSource + ".db");
			if (DataSource == "" || !File.Exists(file)) throw Error("ORA-12154: TNS:could not resolve the connect identifier specified (no file " + file + ")");
			return file;
		}

		protected internal override Exception Error(string message, Exception inner = null) => new OracleException(message, inner);
	}

	public sealed class OracleCommand : EngineCommand<OracleDataReader, OracleParameterCollection, OracleParameter>
	{
		public OracleCommand() { }
		public OracleCommand(string cmdText) : base(cmdText, null) { }
		public OracleCommand(string cmdText, OracleConnection conn) : base(cmdText, conn) { }
		public bool BindByName { get; set; }

		// A read is loaded whole, so that no open cursor keeps a write on another connection from committing (as a server allows).
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			DataTable rows = new DataTable();
			using (DbDataReader reader = base.ExecuteDbDataReader(behavior)) rows.Load(reader);
			return new OracleDataReader { Inner = rows.CreateDataReader() };
		}
	}

	public sealed class OracleDataReader : EngineReader { }

	public sealed class OracleTransaction : EngineTransaction { }

	public sealed class OracleParameter : EngineParameter
	{
		public OracleParameter() { }
		public OracleParameter(string parameterName, object obj) { ParameterName = parameterName; Value = obj; }
		public OracleParameter(string parameterName, OracleDbType type) { ParameterName = parameterName; OracleDbType = type; }
		public OracleDbType OracleDbType { get; set; } = OracleDbType.Varchar2;
	}

	public sealed class OracleParameterCollection : EngineParameters<OracleParameter>
	{
		public OracleParameter Add(string name, OracleDbType dbType) => Add(new OracleParameter(name, dbType));
		public OracleParameter Add(string name, object val) => Add(new OracleParameter(name, val));
	}

	public sealed class OracleDataAdapter : DbDataAdapter
	{
		public OracleDataAdapter() { }
		public OracleDataAdapter(OracleCommand selectCommand) { SelectCommand = selectCommand; }
		public OracleDataAdapter(string selectCommandText, OracleConnection selectConnection) : this(new OracleCommand(selectCommandText, selectConnection)) { }
	}

	public sealed class OracleException : DbException
	{
		internal OracleException(string message, Exception inner) : base(message, inner) { }
	}

	public enum OracleDbType
	{
		Blob, Byte, Char, Clob, Date, Decimal, Double, Int16, Int32, Int64, NChar, NClob, NVarchar2, Raw, Single, TimeStamp, Varchar2
	}
}
