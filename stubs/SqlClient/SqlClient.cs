// Stands in for the SQL Server client System.Data.SqlClient, as used by the MSSql add-ins, wizards, Helper and
// DDL manager. No SQL Server can be had here, so the work is handed on to SQLite (Stubs.SqliteEngine):
//   the folder DATASLAVE_SQLSERVER_FOLDER (default <local application data>/DataSlave/SqlServer) holds one
//   sub-folder per server ("Data Source"); a server without a folder can't be reached. Each database
//   ("Initial Catalog") is the SQLite file <server folder>/<database>.mdf; a missing one can't be opened. With no
//   catalog (or "master") the connection opens an empty scratch database. "CREATE DATABASE [name]" makes the file,
//   GetSchema("Databases") lists the files (column database_name). User, password and timeouts are not checked.
// The classes are in Stubs.SqlClient, since System.Data.SqlClient is real in net48; the program picks them with
// global using aliases.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Stubs.SqliteEngine;

namespace Stubs.SqlClient
{
	public sealed class SqlConnection : EngineConnection<SqlTransaction, SqlCommand>
	{
		private static readonly Regex CreateDatabase = new Regex(@"^\s*CREATE\s+DATABASE\s+\[?(.+?)\]?[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		public SqlConnection() { }
		public SqlConnection(string connectionString) { ConnectionString = connectionString; }

		private string ServerFolder => Path.Combine(Folder("DATASLAVE_SQLSERVER_FOLDER", "SqlServer"), DataSource);

		protected override string Locate()
		{
			if (DataSource == "" || !Directory.Exists(ServerFolder))
				throw Error("A network-related or instance-specific error occurred while establishing a connection to SQL Server. The server '" + DataSource + "' was not found or was not accessible (no folder " + ServerFolder + ").");
			if (Database == "" || String.Equals(Database, "master", StringComparison.OrdinalIgnoreCase)) return ":memory:";
			string file = Path.Combine(ServerFolder, Database + ".mdf");
			if (!File.Exists(file)) throw Error("Cannot open database \"" + Database + "\" requested by the login. The login failed.");
			return file;
		}

		/// <summary>A server lets one connection write while another reads.</summary>
		protected override string JournalMode => "Wal";

		protected internal override string Translate(string sql)
		{
			Match m = CreateDatabase.Match(sql ?? "");
			if (!m.Success) return base.Translate(sql);
			string name = m.Groups[1].Value.Replace("]]", "]");
			string file = Path.Combine(ServerFolder, name + ".mdf");
			if (File.Exists(file)) throw Error("Database '" + name + "' already exists. Choose a different database name.");
			SqliteConnection.CreateFile(file);
			return "SELECT 0 WHERE 0";
		}

		public override DataTable GetSchema(string collectionName, string[] restrictionValues)
		{
			if (!String.Equals(collectionName, "Databases", StringComparison.OrdinalIgnoreCase)) return base.GetSchema(collectionName, restrictionValues);
			DataTable table = new DataTable("Databases");
			table.Columns.Add("database_name");
			string[] files = Directory.GetFiles(ServerFolder, "*.mdf");
			Array.Sort(files);
			foreach (string file in files) table.Rows.Add(Path.GetFileNameWithoutExtension(file));
			return table;
		}

		protected internal override Exception Error(string message, Exception inner = null) => new SqlException(message, inner);
	}

	public sealed class SqlCommand : EngineCommand<SqlDataReader, SqlParameterCollection, SqlParameter>
	{
		public SqlCommand() { }
		public SqlCommand(string cmdText, SqlConnection connection) : base(cmdText, connection) { }
	}

	public sealed class SqlDataReader : EngineReader { }

	public sealed class SqlTransaction : EngineTransaction { }

	public sealed class SqlParameter : EngineParameter
	{
		public SqlParameter() { }
	}

	public sealed class SqlParameterCollection : EngineParameters<SqlParameter>
	{
	}

	public sealed class SqlException : DbException
	{
		internal SqlException(string message, Exception inner) : base(message, inner) { }
	}
}
