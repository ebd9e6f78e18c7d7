using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using OleDbType = System.Data.OleDb.OleDbType;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.Common
{
	/// <summary>
	/// Conversions between DataTables and schemas, and other table helpers.
	/// </summary>
	public static class DataHelper
	{
		// Schemas and tables
		/// <summary>
		/// An empty table with the schema's columns, text lengths and primary key.
		/// </summary>
		public static DataTable CreateTable(SchemaTable schema, string tableName)
		{
			DataTable table = new DataTable(tableName);
			UpdateTableWithSchema(table, schema);
			return table;
		}

		/// <summary>
		/// The schema of a table; primary key columns are marked IsKey.
		/// </summary>
		public static SchemaTable CreateSchema(DataTable table)
		{
			SchemaTable schema = new SchemaTable(table.TableName);
			foreach (DataColumn column in table.Columns)
				schema.Columns.Add(new SchemaColumn(column.ColumnName, column.DataType, column.MaxLength, Array.IndexOf(table.PrimaryKey, column) >= 0));
			return schema;
		}

		/// <summary>
		/// Makes the table's columns follow the schema: columns not in the schema are dropped, missing
		/// ones added, all put in schema order, and the keys become the primary key. A column whose
		/// type changed keeps the values that convert; the others become null.
		/// </summary>
		public static void UpdateTableWithSchema(DataTable table, SchemaTable schema)
		{
			table.PrimaryKey = new DataColumn[0];
			for (int i = table.Columns.Count - 1; i >= 0; i--)
			{
				if (!schema.Columns.Contains(table.Columns[i].ColumnName))
					table.Columns.RemoveAt(i);
			}

			ArrayList keys = new ArrayList();
			for (int i = 0; i < schema.Columns.Count; i++)
			{
				SchemaColumn schemaColumn = schema.Columns[i];
				DataColumn column = table.Columns[schemaColumn.Name];
				if (column != null && column.DataType != schemaColumn.DataType)
				{
					DataColumn old = column;
					column = table.Columns.Add(Guid.NewGuid().ToString(), schemaColumn.DataType);
					foreach (DataRow row in table.Rows)
					{
						try
						{
							row[column] = Convert.ChangeType(row[old], schemaColumn.DataType);
						}
						catch
						{
						}
					}
					table.Columns.Remove(old);
					column.ColumnName = schemaColumn.Name;
				}
				else if (column == null)
					column = table.Columns.Add(schemaColumn.Name, schemaColumn.DataType);

				if (column.DataType == typeof(string))
					column.MaxLength = schemaColumn.Length > 0 ? schemaColumn.Length : -1;
				column.SetOrdinal(i);
				if (schemaColumn.IsKey)
					keys.Add(column);
			}
			table.PrimaryKey = (DataColumn[])keys.ToArray(typeof(DataColumn));
		}

		/// <summary>
		/// An empty table with copies of the source's columns (no key), after the leading columns given.
		/// </summary>
		public static DataTable CreateTable(DataTable source, string tableName, params DataColumn[] leadingColumns)
		{
			DataTable table = new DataTable(tableName);
			table.Columns.AddRange(leadingColumns);
			foreach (DataColumn column in source.Columns)
				table.Columns.Add(CopyColumn(column));
			return table;
		}

		/// <summary>
		/// An empty table with the columns, constraints and key of the command's result; an open
		/// connection stays open.
		/// </summary>
		public static DataTable CreateDataTable(IDbCommand command, string name)
		{
			DataTable table = new DataTable(name);
			using (IDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
				table.Load(reader);
			return table;
		}

		/// <summary>
		/// Up to 50 records of the command, with the result's columns and key, or null when the
		/// command fails. The connection is opened if needed and left as it was found.
		/// </summary>
		public static DataTable GetPreviewRecords(IDbCommand command)
		{
			bool opened = false;
			try
			{
				opened = Open(command.Connection);
				DataTable table = CreateDataTable(command, "Preview");
				table.BeginLoadData();
				using (IDataReader reader = command.ExecuteReader())
				{
					object[] values = new object[reader.FieldCount];
					while (table.Rows.Count < 50 && reader.Read())
					{
						reader.GetValues(values);
						table.LoadDataRow(values, true);
					}
				}
				table.EndLoadData();
				return table;
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				if (opened)
					command.Connection.Close();
			}
		}

		/// <summary>
		/// A new column with the same name, type and text length, for another table.
		/// </summary>
		public static DataColumn CopyColumn(DataColumn column)
		{
			DataColumn copy = new DataColumn(column.ColumnName, column.DataType);
			copy.MaxLength = column.MaxLength;
			return copy;
		}

		// Names
		/// <summary>
		/// True when the name holds only letters, digits and underscores, so it needs no brackets.
		/// </summary>
		public static bool IsSafeName(string name)
		{
			return Regex.IsMatch(name, @"^\w+$");
		}

		/// <summary>
		/// The name with each character other than a letter, digit, underscore (or space, when
		/// allowed) replaced by an underscore.
		/// </summary>
		public static string SafeName(string name, bool allowSpaces)
		{
			return Regex.Replace(name, allowSpaces ? @"[^\w ]" : @"\W", "_");
		}

		/// <summary>
		/// SafeName keeping spaces.
		/// </summary>
		public static string SafeName(string name)
		{
			return SafeName(name, true);
		}

		/// <summary>
		/// The name in brackets, each dot-separated part on its own ("dbo.Orders" gives
		/// "[dbo].[Orders]"); a closing bracket in a name is doubled.
		/// </summary>
		public static string BracketName(string name)
		{
			return "[" + name.Replace("]", "]]").Replace(".", "].[") + "]";
		}

		/// <summary>
		/// The row's error and its values, for the log.
		/// </summary>
		public static string FormatRowError(DataRow row)
		{
			StringBuilder sb = new StringBuilder(row.RowError);
			foreach (DataColumn column in row.GetColumnsInError())
				sb.Append(" " + column.ColumnName + ": " + row.GetColumnError(column));
			sb.Append(" (" + string.Join(", ", Array.ConvertAll(row.ItemArray, v => v.ToString())) + ")");
			return sb.ToString();
		}

		// Connections
		/// <summary>
		/// Creating a destination table from the source's schema is available.
		/// </summary>
		public static bool CanCreateDatabaseTable
		{
			get { return true; }
		}

		/// <summary>
		/// Opens and closes the connection; "" when that works, else the error message.
		/// </summary>
		public static string ValidateConnection(IDbConnection connection)
		{
			try
			{
				connection.Open();
				return string.Empty;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			finally
			{
				connection.Close();
			}
		}

		/// <summary>
		/// Runs the command for its columns only; "" when that works, else the error message.
		/// </summary>
		public static string ValidateRecordSource(IDbCommand command)
		{
			bool opened = false;
			try
			{
				opened = Open(command.Connection);
				command.ExecuteReader(CommandBehavior.SchemaOnly).Close();
				return string.Empty;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			finally
			{
				if (opened)
					command.Connection.Close();
			}
		}

		/// <summary>
		/// Opens a closed connection; true when it did.
		/// </summary>
		private static bool Open(IDbConnection connection)
		{
			if (connection.State == ConnectionState.Open)
				return false;
			connection.Open();
			return true;
		}

		/// <summary>
		/// The user tables, as "schema.name" when the database has schemas.
		/// </summary>
		public static string[] AvailableTables(OleDbConnection connection)
		{
			return SchemaNames(connection, OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" }, "TABLE");
		}

		/// <summary>
		/// The views, as "schema.name" when the database has schemas.
		/// </summary>
		public static string[] AvailableViews(OleDbConnection connection)
		{
			return SchemaNames(connection, OleDbSchemaGuid.Views, null, "TABLE");
		}

		/// <summary>
		/// The stored procedures, as "schema.name" when the database has schemas.
		/// </summary>
		public static string[] AvailableStoredProcedures(OleDbConnection connection)
		{
			return SchemaNames(connection, OleDbSchemaGuid.Procedures, null, "PROCEDURE");
		}

		private static string[] SchemaNames(OleDbConnection connection, Guid rowset, object[] restrictions, string prefix)
		{
			bool opened = Open(connection);
			try
			{
				ArrayList names = new ArrayList();
				foreach (DataRow row in connection.GetOleDbSchemaTable(rowset, restrictions).Rows)
				{
					string schema = row[prefix + "_SCHEMA"].ToString();
					names.Add((schema == string.Empty ? string.Empty : schema + ".") + row[prefix + "_NAME"]);
				}
				return (string[])names.ToArray(typeof(string));
			}
			finally
			{
				if (opened)
					connection.Close();
			}
		}

		// SQL
		/// <summary>
		/// SELECT of the table's columns; unless allRows, only the row whose keys match the
		/// parameters "@" + SafeName(key, false).
		/// </summary>
		public static OleDbCommand BuildSelectSQL(SchemaTable table, bool allRows, OleDbConnection connection, bool bracketNames)
		{
			OleDbCommand cmd = new OleDbCommand("SELECT " + (table.Columns.Count == 0 ? "*" : NameList(table.Columns, bracketNames, "", ", "))
				+ " FROM " + Name(table.TableName, bracketNames), connection);
			if (table.KeyColumns.Count > 0 && !allRows)
			{
				cmd.CommandText += " WHERE " + NameList(table.KeyColumns, bracketNames, " = ?", " AND ");
				AddParameters(cmd, table.KeyColumns);
			}
			return cmd;
		}

		/// <summary>
		/// INSERT of all the table's columns, from parameters "@" + SafeName(column, false).
		/// </summary>
		public static OleDbCommand BuildInsertSQL(SchemaTable table, OleDbConnection connection, bool bracketNames)
		{
			OleDbCommand cmd = new OleDbCommand("INSERT INTO " + Name(table.TableName, bracketNames) + " (" + NameList(table.Columns, bracketNames, "", ", ")
				+ ") VALUES (" + string.Join(", ", (string[])ArrayList.Repeat("?", table.Columns.Count).ToArray(typeof(string))) + ")", connection);
			AddParameters(cmd, table.Columns);
			return cmd;
		}

		/// <summary>
		/// UPDATE of the non-key columns of the row whose keys match, from parameters
		/// "@" + SafeName(column, false).
		/// </summary>
		public static OleDbCommand BuildUpdateSQL(SchemaTable table, OleDbConnection connection, bool bracketNames)
		{
			ArrayList values = new ArrayList();
			foreach (SchemaColumn column in table.Columns)
			{
				if (!column.IsKey)
					values.Add(column);
			}
			OleDbCommand cmd = new OleDbCommand("UPDATE " + Name(table.TableName, bracketNames) + " SET " + NameList(values, bracketNames, " = ?", ", "), connection);
			if (table.KeyColumns.Count > 0)
				cmd.CommandText += " WHERE " + NameList(table.KeyColumns, bracketNames, " = ?", " AND ");
			AddParameters(cmd, values);
			AddParameters(cmd, table.KeyColumns);
			return cmd;
		}

		/// <summary>
		/// CREATE TABLE with the table's columns, their nullability and its primary key.
		/// </summary>
		public static string BuildCreateTableSQL(DataTable schema, string tableName)
		{
			StringBuilder sb = new StringBuilder("CREATE TABLE " + BracketName(tableName) + " (");
			foreach (DataColumn column in schema.Columns)
				sb.Append(BracketName(column.ColumnName) + " " + SqlType(column) + (column.AllowDBNull ? "" : " NOT NULL") + ", ");
			if (schema.PrimaryKey.Length > 0)
				sb.Append("PRIMARY KEY (" + string.Join(", ", Array.ConvertAll(schema.PrimaryKey, c => BracketName(c.ColumnName))) + "), ");
			return sb.ToString(0, sb.Length - 2) + ")";
		}

		/// <summary>
		/// DROP TABLE of the table.
		/// </summary>
		public static string BuildDeleteTableSQL(string tableName, bool bracketName = true)
		{
			return "DROP TABLE " + Name(tableName, bracketName);
		}

		private static string Name(string name, bool bracket)
		{
			return bracket ? BracketName(name) : name;
		}

		private static string NameList(IEnumerable columns, bool bracket, string suffix, string separator)
		{
			ArrayList names = new ArrayList();
			foreach (SchemaColumn column in columns)
				names.Add(Name(column.Name, bracket) + suffix);
			return string.Join(separator, (string[])names.ToArray(typeof(string)));
		}

		/// <summary>
		/// One parameter per column, in the order of the ? markers.
		/// </summary>
		private static void AddParameters(OleDbCommand cmd, IEnumerable columns)
		{
			foreach (SchemaColumn column in columns)
				cmd.Parameters.Add("@" + SafeName(column.Name, false), OleDbTypeOf(column.DataType));
		}

		private static OleDbType OleDbTypeOf(Type type)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return OleDbType.Boolean;
				case TypeCode.DateTime: return OleDbType.Date;
				case TypeCode.Double: return OleDbType.Double;
				case TypeCode.Single: return OleDbType.Single;
				case TypeCode.Decimal: return OleDbType.Decimal;
				case TypeCode.Byte: return OleDbType.UnsignedTinyInt;
				case TypeCode.Int16: return OleDbType.SmallInt;
				case TypeCode.Int32: return OleDbType.Integer;
				case TypeCode.Int64: return OleDbType.BigInt;
				default: return type == typeof(byte[]) ? OleDbType.LongVarBinary : type == typeof(Guid) ? OleDbType.Guid : OleDbType.VarWChar;
			}
		}

		private static string SqlType(DataColumn column)
		{
			switch (Type.GetTypeCode(column.DataType))
			{
				case TypeCode.Boolean: return "BIT";
				case TypeCode.DateTime: return "DATETIME";
				case TypeCode.Double: return "FLOAT";
				case TypeCode.Single: return "REAL";
				case TypeCode.Decimal: return "DECIMAL(28,8)";
				case TypeCode.Byte:
				case TypeCode.Int16: return "SMALLINT";
				case TypeCode.Int32: return "INTEGER";
				case TypeCode.Int64: return "BIGINT";
				case TypeCode.String: return column.MaxLength > 0 && column.MaxLength <= 255 ? "VARCHAR(" + column.MaxLength + ")" : "TEXT";
				default: return column.DataType == typeof(byte[]) ? "IMAGE" : "VARCHAR(255)";
			}
		}
	}
}
