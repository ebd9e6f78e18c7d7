using System;
using System.Collections;
using System.Data;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.MSSql
{
	/// <summary>
	/// Connection strings, commands and lists of the SQL Server steps and wizards. The commands
	/// take their values as parameters named "@Param" plus the column's ordinal.
	/// </summary>
	public static class Helper
	{
		public static string GetConnectionString(MSSqlProperties properties)
		{
			System.Data.SqlClient.SqlConnectionStringBuilder builder = new System.Data.SqlClient.SqlConnectionStringBuilder();
			builder.DataSource = properties.Server;
			builder.InitialCatalog = properties.Database;
			builder.IntegratedSecurity = properties.IntegratedSecurity;
			if (!properties.IntegratedSecurity)
			{
				builder.UserID = properties.Username;
				builder.Password = properties.Password;
			}
			builder.ConnectTimeout = properties.Timeout;
			return builder.ConnectionString;
		}

		/// <summary>
		/// Custom runs the query as it is; any other type reads all of the table or view it names.
		/// </summary>
		public static SqlCommand BuildSelectCommand(string query, QueryType type, SqlConnection connection, int timeout)
		{
			SqlCommand cmd = new SqlCommand(type == QueryType.Custom ? query : "SELECT * FROM " + DataHelper.BracketName(query), connection);
			cmd.CommandTimeout = timeout;
			return cmd;
		}

		public static DataTable CreateDataTable(SqlCommand command, string name)
		{
			return DataHelper.CreateDataTable(command, name);
		}

		public static DataTable GetPreviewRecords(SqlCommand command)
		{
			return DataHelper.GetPreviewRecords(command);
		}

		/// <summary>
		/// SELECT of the table's columns; unless allRows, only the row whose keys match.
		/// </summary>
		public static SqlCommand BuildSelectSQL(SchemaTable table, bool allRows, SqlConnection connection)
		{
			bool keys = !allRows && table.KeyColumns.Count > 0;
			return Command("SELECT " + List(table.Columns, "{0}", ", ") + " FROM " + DataHelper.BracketName(table.TableName)
				+ (keys ? " WHERE " + List(table.KeyColumns, "{0} = @Param{1}", " AND ") : ""), keys ? table.KeyColumns : new SchemaColumns(), connection);
		}

		public static SqlCommand BuildInsertSQL(SchemaTable table, SqlConnection connection)
		{
			return Command("INSERT INTO " + DataHelper.BracketName(table.TableName) + " (" + List(table.Columns, "{0}", ", ")
				+ ") VALUES (" + List(table.Columns, "@Param{1}", ", ") + ")", table.Columns, connection);
		}

		/// <summary>
		/// UPDATE of the non-key columns (of the keys, when all are keys) of the row whose keys match.
		/// </summary>
		public static SqlCommand BuildUpdateSQL(SchemaTable table, SqlConnection connection)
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

		public static string[] AvailableDatabases(SqlConnection connection)
		{
			return Names(connection, "Databases", "database_name", "");
		}

		public static string[] AvailableTables(SqlConnection connection)
		{
			return Names(connection, "Tables", "TABLE_NAME", "TABLE_TYPE <> 'VIEW'");
		}

		public static string[] AvailableViews(SqlConnection connection)
		{
			return Names(connection, "Views", "TABLE_NAME", "");
		}

		/// <summary>
		/// The sorted names of a schema collection; a closed connection is opened for it and closed again.
		/// </summary>
		private static string[] Names(SqlConnection connection, string collection, string column, string filter)
		{
			bool opened = connection.State != ConnectionState.Open;
			if (opened)
				connection.Open();
			try
			{
				return Array.ConvertAll(connection.GetSchema(collection).Select(filter, column), row => row[column].ToString());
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

		private static SqlCommand Command(string sql, SchemaColumns parameters, SqlConnection connection)
		{
			SqlCommand cmd = new SqlCommand(sql, connection);
			foreach (SchemaColumn column in parameters)
				cmd.Parameters.AddWithValue("@Param" + column.Ordinal, DBNull.Value);
			return cmd;
		}
	}
}
