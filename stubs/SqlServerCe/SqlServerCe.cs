// Stands in for SQL Server Compact 3.5's client System.Data.SqlServerCe (native, Windows only), as used by the
// MSSqlCe add-ins, wizards, Helper and DDL manager. Each .sdf file is a SQLite database (Stubs.SqliteEngine):
// "Data Source" is its path. SqlCeEngine.CreateDatabase makes the file and keeps a hash of the password given
// ("Password", "Pwd" or "ssce:database password") in the file's header (application_id); Open refuses a missing
// file or a different password.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;
using Stubs.SqliteEngine;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeConnection : EngineConnection<SqlCeTransaction, SqlCeCommand>
	{
		public SqlCeConnection() { }
		public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }

		internal string Password => Setting("Password", "Pwd", "ssce:database password");

		/// <summary>The password hash kept in a database file; 0 is "made without SqlCeEngine", which any password opens.</summary>
		internal static int Hash(string password)
		{
			int hash = 17;
			foreach (char c in password) hash = hash * 31 + c;
			return hash | 1;
		}

		protected override string Locate()
		{
			if (!File.Exists(DataSource)) throw Error("The database file cannot be found. Check the path to the database. [ Data Source = " + DataSource + " ]");
			return DataSource;
		}

		protected override void Opened()
		{
			using (SqliteCommand cmd = new SqliteCommand("PRAGMA application_id", Inner))
			{
				int stored = Convert.ToInt32(cmd.ExecuteScalar());
				if (stored == 0 || stored == Hash(Password)) return;
			}
			Close();
			throw Error("The specified password does not match the database password. [ Data Source = " + DataSource + " ]");
		}

		protected internal override Exception Error(string message, Exception inner = null) => new SqlCeException(message, inner);
	}

	public sealed class SqlCeEngine : IDisposable
	{
		public SqlCeEngine(string connectionString) { LocalConnectionString = connectionString; }

		public string LocalConnectionString { get; }

		public void CreateDatabase()
		{
			SqlCeConnection cn = new SqlCeConnection(LocalConnectionString);
			if (File.Exists(cn.DataSource)) throw new SqlCeException("The database file already exists. [ Data Source = " + cn.DataSource + " ]", null);
			using (SqliteConnection file = EngineConnection.OpenFile(cn.DataSource))
			using (SqliteCommand cmd = new SqliteCommand("PRAGMA application_id = " + SqlCeConnection.Hash(cn.Password), file))
				cmd.ExecuteNonQuery();
		}

		public void Dispose() { }
	}

	public sealed class SqlCeCommand : EngineCommand<SqlCeDataReader, SqlCeParameterCollection, SqlCeParameter>
	{
		public SqlCeCommand() { }
		public SqlCeCommand(string commandText, SqlCeConnection connection) : base(commandText, connection) { }
	}

	public sealed class SqlCeDataReader : EngineReader { }

	public sealed class SqlCeTransaction : EngineTransaction { }

	public sealed class SqlCeParameter : EngineParameter
	{
		public SqlCeParameter() { }
	}

	public sealed class SqlCeParameterCollection : EngineParameters<SqlCeParameter>
	{
	}

	public sealed class SqlCeException : DbException
	{
		internal SqlCeException(string message, Exception inner) : base(message, inner) { }
	}
}
