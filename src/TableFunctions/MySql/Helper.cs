using System;
using System.Collections;
using System.Data;

using MySql.Data.MySqlClient;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;
using SchemaColumn = Vallerio.DataSlave.Schema.SchemaColumn;

namespace Vallerio.DataSlave.TableFunctions.MySql
{
	/// <summary>
	/// Connection strings, commands and object lists for the MySQL steps. Values go in as
	/// parameters named "?Param" + column ordinal; names are quoted with back quotes.
	/// </summary>
	public static class Helper
	{
		/// <summary>
		/// The connection string of the settings; the server "(local)" is this machine.
		/// </summary>
		public static string GetConnectionString(MySqlProperties props)
		{
			MySqlConnectionStringBuilder b = new MySqlConnectionStringBuilder();
			b.Server = props.Server == "(local)" ? "localhost" : props.Server;
			b.Port = (uint)props.Port;
			b.Database = props.Database;
			b.UserID = props.Username;
			b.Password = props.Password;
			// Zero dates (0000-00-00) are read as DateTime.MinValue instead of failing the read.
			b.ConvertZeroDateTime = props is MySqlReadProperties && ((MySqlReadProperties)props).AllowZeroDates;
			return b.ConnectionString;
		}

		/// <summary>
		/// The name in back quotes, a back quote in it doubled.
		/// </summary>
		public static string QuoteName(string name)
		{
			return "`" + name.Replace("`", "``") + "`";
		}

		/// <summary>
		/// The query as given for SQL, else all rows of the table or view it names (Preview: the
		/// first 50).
		/// </summary>
		public static MySqlCommand BuildSelectCommand(string query, QueryType type, MySqlConnection connection)
		{
			if (type == QueryType.SQL)
				return new MySqlCommand(query, connection);
			return new MySqlCommand("SELECT * FROM " + QuoteName(query) + (type == QueryType.Preview ? " LIMIT 50" : ""), connection);
		}

		public static DataTable CreateDataTable(MySqlCommand command, string name)
		{
			return DataHelper.CreateDataTable(command, name);
		}

		public static DataTable GetPreviewRecords(MySqlCommand command)
		{
			return DataHelper.GetPreviewRecords(command);
		}

		/// <summary>
		/// SELECT of the table's columns; unless allRows, only the row whose keys match.
		/// </summary>
		public static MySqlCommand BuildSelectSQL(SchemaTable table, bool allRows, MySqlConnection connection)
		{
			MySqlCommand cmd = new MySqlCommand("SELECT " + List(table.Columns, "", ", ", null) + " FROM " + QuoteName(table.TableName), connection);
			if (!allRows && table.KeyColumns.Count > 0)
				cmd.CommandText += " WHERE " + List(table.KeyColumns, " = ", " AND ", cmd);
			return cmd;
		}

		public static MySqlCommand BuildInsertSQL(SchemaTable table, MySqlConnection connection)
		{
			MySqlCommand cmd = new MySqlCommand("", connection);
			cmd.CommandText = "INSERT INTO " + QuoteName(table.TableName) + " (" + List(table.Columns, "", ", ", null) + ") VALUES (" + List(table.Columns, null, ", ", cmd) + ")";
			return cmd;
		}

		/// <summary>
		/// UPDATE of all the columns of the row whose keys match (keys are set to the value they
		/// match).
		/// </summary>
		public static MySqlCommand BuildUpdateSQL(SchemaTable table, MySqlConnection connection)
		{
			MySqlCommand cmd = new MySqlCommand("", connection);
			cmd.CommandText = "UPDATE " + QuoteName(table.TableName) + " SET " + List(table.Columns, " = ", ", ", cmd) + " WHERE " + List(table.KeyColumns, " = ", " AND ", null);
			return cmd;
		}

		/// <summary>
		/// Each column as its name (op ""), name + op + parameter, or parameter (op null); with a
		/// command, the parameters are added to it.
		/// </summary>
		private static string List(SchemaColumns columns, string op, string separator, MySqlCommand cmd)
		{
			ArrayList items = new ArrayList();
			foreach (SchemaColumn column in columns)
			{
				string param = "?Param" + column.Ordinal;
				if (cmd != null)
					cmd.Parameters.AddWithValue(param, null);
				items.Add(op == null ? param : QuoteName(column.Name) + (op == "" ? "" : op + param));
			}
			return string.Join(separator, (string[])items.ToArray(typeof(string)));
		}

		public static string[] AvailableDatabases(MySqlConnection connection)
		{
			return Names(connection, "SHOW DATABASES", null);
		}

		public static string[] AvailableTables(MySqlConnection connection)
		{
			return Names(connection, "SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = ?type ORDER BY 1", "BASE TABLE");
		}

		public static string[] AvailableViews(MySqlConnection connection)
		{
			return Names(connection, "SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = ?type ORDER BY 1", "VIEW");
		}

		/// <summary>
		/// The first column of the query's rows; a closed connection is opened and closed again.
		/// </summary>
		private static string[] Names(MySqlConnection connection, string sql, string type)
		{
			bool opened = connection.State != ConnectionState.Open;
			if (opened)
				connection.Open();
			try
			{
				MySqlCommand cmd = new MySqlCommand(sql, connection);
				cmd.Parameters.AddWithValue("?type", type);
				ArrayList names = new ArrayList();
				using (MySqlDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
						names.Add(reader.GetString(0));
				}
				return (string[])names.ToArray(typeof(string));
			}
			finally
			{
				if (opened)
					connection.Close();
			}
		}
	}
}
