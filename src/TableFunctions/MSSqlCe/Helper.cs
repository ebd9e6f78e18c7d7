using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.MSSqlCe
{
	/// <summary>
	/// Connections, commands and lists of the SQL Server Compact steps and wizards. The commands
	/// take their values as parameters named "@Param" plus the column's ordinal.
	/// </summary>
	public static class Helper
	{
		/// <summary>
		/// The folders the wizards last opened and saved a database file in.
		/// </summary>
		public static string LastLoadFolder = string.Empty;
		public static string LastSaveFolder = string.Empty;

		public static string GetConnectionString(MSSqlCeProperties properties)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder["Data Source"] = properties.Database;
			if (properties.DatabasePassword != "")
				builder["SSCE:Database Password"] = properties.DatabasePassword;
			return builder.ConnectionString;
		}

		public static SqlCeConnection GetConnection(MSSqlCeProperties properties)
		{
			return new SqlCeConnection(GetConnectionString(properties));
		}

		/// <summary>
		/// Query runs the query as it is; any other type reads all of the table it names.
		/// </summary>
		public static SqlCeCommand BuildSelectCommand(string query, QueryType type, SqlCeConnection connection)
		{
			return new SqlCeCommand(type == QueryType.Query ? query : "SELECT * FROM " + DataHelper.BracketName(query), connection);
		}

		public static DataTable CreateDataTable(SqlCeCommand command, string name)
		{
			return DataHelper.CreateDataTable(command, name);
		}

		public static DataTable GetPreviewRecords(SqlCeCommand command)
		{
			return DataHelper.GetPreviewRecords(command);
		}

		/// <summary>
		/// SELECT of the table's columns; unless allRows, only the row whose keys match.
		/// </summary>
		public static SqlCeCommand BuildSelectSQL(SchemaTable table, bool allRows, SqlCeConnection connection)
		{
			bool keys = !allRows && table.KeyColumns.Count > 0;
			return Command("SELECT " + List(table.Columns, "{0}", ", ") + " FROM " + DataHelper.BracketName(table.TableName)
				+ (keys ? " WHERE " + List(table.KeyColumns, "{0} = @Param{1}", " AND ") : ""), keys ? table.KeyColumns : new SchemaColumns(), connection);
		}

		public static SqlCeCommand BuildInsertSQL(SchemaTable table, SqlCeConnection connection)
		{
			return Command("INSERT INTO " + DataHelper.BracketName(table.TableName) + " (" + List(table.Columns, "{0}", ", ")
				+ ") VALUES (" + List(table.Columns, "@Param{1}", ", ") + ")", table.Columns, connection);
		}

		/// <summary>
		/// UPDATE of the non-key columns (of the keys, when all are keys) of the row whose keys match.
		/// </summary>
		public static SqlCeCommand BuildUpdateSQL(SchemaTable table, SqlCeConnection connection)
		{
			bool allKeys = table.KeyColumns.Count == table.Columns.Count;
			ArrayList values = new ArrayList();
			foreach (SchemaColumn column in table.Columns)
			{
				if (allKeys || !column.IsKey)
					values.Add(column);
			}
			return Command("UPDATE " + DataHelper.BracketName(table.TableName) + " SET " + List(values, "{0} = @Param{1}", ", ")
				+ " WHERE " + List(table.KeyColumns, "{0} = @Param{1}", " AND "), table.Columns, connection);
		}

		/// <summary>
		/// The sorted table names; a closed connection is opened for it and closed again.
		/// </summary>
		public static string[] AvailableTables(SqlCeConnection connection)
		{
			bool opened = connection.State != ConnectionState.Open;
			if (opened)
				connection.Open();
			try
			{
				return Array.ConvertAll(connection.GetSchema("Tables").Select("", "TABLE_NAME"), row => row["TABLE_NAME"].ToString());
			}
			finally
			{
				if (opened)
					connection.Close();
			}
		}

		private static string List(IEnumerable columns, string format, string separator)
		{
			ArrayList items = new ArrayList();
			foreach (SchemaColumn column in columns)
				items.Add(string.Format(format, DataHelper.BracketName(column.Name), column.Ordinal));
			return string.Join(separator, (string[])items.ToArray(typeof(string)));
		}

		private static SqlCeCommand Command(string sql, SchemaColumns parameters, SqlCeConnection connection)
		{
			SqlCeCommand cmd = new SqlCeCommand(sql, connection);
			foreach (SchemaColumn column in parameters)
				cmd.Parameters.AddWithValue("@Param" + column.Ordinal, DBNull.Value);
			return cmd;
		}
	}
}
