using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using Oracle.DataAccess.Client;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.Oracle
{
	/// <summary>
	/// Connection strings, commands and lists of the Oracle steps and wizards. The commands bind
	/// their values by name, as parameters named "Param" plus the column's ordinal.
	/// </summary>
	public static class Helper
	{
		public static string GetConnectionString(OracleProperties properties)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder["Data Source"] = properties.Server;
			builder["User Id"] = properties.Username;
			builder["Password"] = properties.Password;
			return builder.ConnectionString;
		}

		/// <summary>
		/// A table or view reads all of the object it names; any other type runs the query as it is.
		/// </summary>
		public static OracleCommand BuildSelectCommand(string query, QueryType queryType, OracleConnection connection)
		{
			return new OracleCommand(queryType == QueryType.Table || queryType == QueryType.View ? "SELECT * FROM " + QuoteName(query) : query, connection);
		}

		public static DataTable CreateDataTable(OracleCommand command, string name)
		{
			return DataHelper.CreateDataTable(command, name);
		}

		/// <summary>
		/// Up to 50 records with the result's columns and key, or null when the command fails.
		/// </summary>
		public static DataTable GetPreviewRecords(OracleCommand command)
		{
			return DataHelper.GetPreviewRecords(command);
		}

		public static string[] AvailableTables(OracleConnection connection)
		{
			return Names(connection, "Tables");
		}

		public static string[] AvailableViews(OracleConnection connection)
		{
			return Names(connection, "Views");
		}

		/// <summary>
		/// SELECT of the table's columns; unless allRows, only the row whose keys match.
		/// </summary>
		public static OracleCommand BuildSelectSQL(SchemaTable table, bool allRows, OracleConnection connection)
		{
			bool keys = !allRows && table.KeyColumns.Count > 0;
			return Command("SELECT " + List(table.Columns, "{0}", ", ") + " FROM " + QuoteName(table.TableName)
				+ (keys ? " WHERE " + List(table.KeyColumns, "{0} = :Param{1}", " AND ") : ""), keys ? table.KeyColumns : new SchemaColumns(), connection);
		}

		public static OracleCommand BuildInsertSQL(SchemaTable table, OracleConnection connection)
		{
			return Command("INSERT INTO " + QuoteName(table.TableName) + " (" + List(table.Columns, "{0}", ", ")
				+ ") VALUES (" + List(table.Columns, ":Param{1}", ", ") + ")", table.Columns, connection);
		}

		/// <summary>
		/// UPDATE of the non-key columns (of the keys, when all are keys) of the row whose keys match.
		/// </summary>
		public static OracleCommand BuildUpdateSQL(SchemaTable table, OracleConnection connection)
		{
			bool allKeys = table.KeyColumns.Count == table.Columns.Count;
			ArrayList values = new ArrayList();
			foreach (SchemaColumn column in table.Columns)
			{
				if (allKeys || !column.IsKey)
					values.Add(column);
			}
			return Command("UPDATE " + QuoteName(table.TableName) + " SET " + List(values, "{0} = :Param{1}", ", ")
				+ " WHERE " + List(table.KeyColumns, "{0} = :Param{1}", " AND "), table.Columns, connection);
		}

		/// <summary>
		/// The name in double quotes, each dot-separated part on its own ("SCOTT.ORDERS" gives
		/// "SCOTT"."ORDERS"); a double quote in a name is doubled.
		/// </summary>
		public static string QuoteName(string name)
		{
			return "\"" + name.Replace("\"", "\"\"").Replace(".", "\".\"") + "\"";
		}

		/// <summary>
		/// The TABLE_NAME values of a schema collection; a closed connection is opened for it and closed again.
		/// </summary>
		private static string[] Names(OracleConnection connection, string collection)
		{
			bool opened = connection.State != ConnectionState.Open;
			if (opened)
				connection.Open();
			try
			{
				return Array.ConvertAll(connection.GetSchema(collection).Select("", "TABLE_NAME"), row => row["TABLE_NAME"].ToString());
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
				items.Add(string.Format(format, QuoteName(column.Name), column.Ordinal));
			return string.Join(separator, (string[])items.ToArray(typeof(string)));
		}

		private static OracleCommand Command(string sql, SchemaColumns parameters, OracleConnection connection)
		{
			OracleCommand cmd = new OracleCommand(sql, connection);
			cmd.BindByName = true;
			foreach (SchemaColumn column in parameters)
				cmd.Parameters.Add("Param" + column.Ordinal, DBNull.Value);
			return cmd;
		}
	}
}
