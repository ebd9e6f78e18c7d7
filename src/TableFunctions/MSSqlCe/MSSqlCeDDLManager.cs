/*
 * Runs schema operations against a SQL Server Compact database: it creates a database or a table,
 * drops a table, lists tables and reads one table's column schema. Each operation builds its own
 * connection from the connection string of the IDbConnection passed in, and closes it in a finally
 * block. The two create methods show their generated SQL in a SQLDialog first, then run whatever
 * text the user leaves there, or return false on Cancel. CreateDatabase, CreateTable and GetTables
 * store an exception's message in _lastError. DeleteTable and GetTableSchema discard the
 * exception. Listing views or stored procedures throws NotSupportedException.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;

using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Dialogs;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.MSSqlCe
{
	public class MSSqlCeDDLManager : DDLManager
	{
		public override bool CreateDatabase(IDbConnection connection)
		{
			// Uses the Database property of the given connection as the name of the database to
			// create.
			return CreateDatabase(connection, connection.Database);
		}

		public bool CreateDatabase(IDbConnection connection, string databaseName)
		{
			// The passed connection object is never opened here; only its connection string is
			// reused for a new SqlCeConnection.
			System.Data.SqlServerCe.SqlCeConnection con = new System.Data.SqlServerCe.SqlCeConnection(connection.ConnectionString);

			// Build the sql statement
			string sql = "CREATE DATABASE " + QuoteName(databaseName);

			// Create and display the SQL statement display dialog
			SQLDialog dlgSQL = new SQLDialog(sql);

			// Cancel returns false before any connection is opened, so nothing is executed.
			if (dlgSQL.ShowDialog() == DialogResult.Cancel)
			{
				return false;
			}

			// The text from the dialog replaces the generated statement, so the SQL that runs may
			// differ from what was built.
			sql = dlgSQL.SQL;

			dlgSQL.Dispose();

			try
			{
				// Open the connection
				con.Open();

				// Create a command to execute this 
				System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sql, con);

				// Execute the command
				cmd.ExecuteNonQuery();

				return true;
			}
			catch (Exception ex)
			{
				// The caller gets false and can read the reason from _lastError.
				_lastError = ex.Message;

				return false;
			}
			finally
			{
				// If Open threw, the state is not Open and no Close is attempted.
				if (con.State == ConnectionState.Open)
				{
					con.Close();
				}
			}
		}

		public override bool CreateTable(IDbConnection connection, DataTable schema, string tableName)
		{
			// Builds a CREATE TABLE statement from the DataTable's columns and primary key, lets
			// the user edit it, then executes it on a new connection.
			System.Data.SqlServerCe.SqlCeConnection con = new System.Data.SqlServerCe.SqlCeConnection(connection.ConnectionString);
			
			string sql = "";

			try
			{
				StringBuilder sb = new StringBuilder();

				sb.Append("CREATE TABLE " + QuoteName(tableName) + Environment.NewLine);
				sb.Append("(" + Environment.NewLine);

				// First figure out the longest column name for alignment purposes
				int maxColumnLength = 0;

				// Padding uses the raw name length, so the +5 below leaves three spaces after the
				// longest bracketed name, e.g. longest "Name" pads to 9, giving "[Name]" three
				// spaces and "[Id]" five.
				foreach (DataColumn column in schema.Columns)
				{
					if (column.ColumnName.Length > maxColumnLength)
					{
						maxColumnLength = column.ColumnName.Length;
					}
				}

				// Add all the columns
				int columnCount = 0;

				foreach (DataColumn column in schema.Columns)
				{
					columnCount++;
					sb.Append("   " + QuoteName(column.ColumnName).PadRight(maxColumnLength+5, ' '));

					// Any DataType name not matched below, such as Byte or Char, keeps this
					// default.
					string sqlType = "NVARCHAR(255)";

					switch (column.DataType.Name)
					{
						case "String":
							// MaxLength is -1 when a column has no limit, which gives NTEXT like a
							// length over 255.
							if (column.MaxLength > 0 && column.MaxLength <= 255)
							{
								// E.g. MaxLength 50 gives NVARCHAR(50); a MaxLength of 0 or 256
								// falls through to NTEXT.
								sqlType = "NVARCHAR(" + column.MaxLength + ")";
							}
							else
							{
								sqlType = "NTEXT";
							}
							break;
						case "Boolean":
							// GetTableSchema maps TINYINT back to byte, not bool, so a Boolean
							// column read back from the database returns as byte.
							sqlType = "TINYINT";
							break;
						case "DateTime":
							sqlType = "DATETIME";
							break;
						case "Double":
							sqlType = "DOUBLE PRECISION";
							break;
						case "Single":
							sqlType = "REAL";
							break;
						case "Decimal":
							// Precision and scale are fixed at 18 and 2 whatever the source values
							// hold.
							sqlType = "DECIMAL(18,2)";
							break;
						case "Int16":
							sqlType = "SMALLINT";
							break;
						case "Int32":
							sqlType = "INT";
							break;
						case "Int64":
							sqlType = "BIGINT";
							break;
						case "Byte[]":
							sqlType = "IMAGE";
							break;
						case "Guid":
							sqlType = "UNIQUEIDENTIFIER";
							break;
					}

					// Pads the type to 16 characters so the NULL/NOT NULL words line up; "DOUBLE
					// PRECISION" is exactly 16 and gets no padding.
					sb.Append(sqlType.PadRight(16, ' '));
					sb.Append(column.AllowDBNull ? " NULL" : " NOT NULL");
					
					if (column.Unique)
					{
						sb.Append(" UNIQUE");
					}

					// Every column line but the last ends in a comma; the last gets one only when
					// a PRIMARY KEY clause follows it.
					if (columnCount == schema.Columns.Count)
					{
						if (schema.PrimaryKey.Length > 0)
						{
							sb.Append(",");
						}
					}
					else
					{
						sb.Append(",");
					}

					sb.Append(Environment.NewLine);
				}

				// Add the primary key
				if (schema.PrimaryKey.Length > 0)
				{
					sb.Append("   PRIMARY KEY (");

					int count = 0;

					foreach (DataColumn column in schema.PrimaryKey)
					{
						// The post-increment puts no separator before the first key column and ",
						// " before each later one.
						if (count++ > 0)
						{
							sb.Append(", ");
						}

						sb.Append(QuoteName(column.ColumnName));
					}

					sb.Append(")");
					sb.Append(Environment.NewLine);
				}

				sb.Append(")" + Environment.NewLine);

				// Return the created statement
				sql = sb.ToString();

				// Create and display the SQL statement display dialog
				SQLDialog dlgSQL = new SQLDialog(sql);

				// Cancel returns false; the finally block still runs but finds the connection
				// unopened.
				if (dlgSQL.ShowDialog() == DialogResult.Cancel)
				{
					return false;
				}

				// Set the sql
				sql = dlgSQL.SQL;

				dlgSQL.Dispose();

				// Open the connection
				con.Open();

				// Create a command to execute this 
				System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sql, con);

				// Execute the command
				cmd.ExecuteNonQuery();

				return true;
			}
			catch (Exception ex)
			{
				_lastError = ex.Message;

				return false;
			}
			finally
			{
				if (con.State == ConnectionState.Open)
				{
					con.Close();
				}
			}
		}

		public override bool DeleteTable(IDbConnection connection, string tableName)
		{
			System.Data.SqlServerCe.SqlCeConnection con = new System.Data.SqlServerCe.SqlCeConnection(connection.ConnectionString);

			// The statement comes from DataHelper before the connection is opened.
			string sql = DataHelper.BuildDeleteTableSQL(tableName, true);
			
			try
			{
				// Open the connection
				con.Open();

				// Delete that table
				System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sql, con);

				// Execute the command
				cmd.ExecuteNonQuery();

				return true;
			}
			catch (Exception)
			{
				// The exception is discarded and _lastError is left unchanged.
				return false;
			}
			finally
			{
				if (con.State == ConnectionState.Open)
				{
					con.Close();
				}
			}
		}

		public override string[] GetTables(IDbConnection connection)
		{
			string[] tables = new string[0];
			System.Data.SqlServerCe.SqlCeConnection con = null;

			// Cleared first so a message from an earlier failed call does not remain after a
			// success.
			_lastError = "";

			try
			{
				con = new System.Data.SqlServerCe.SqlCeConnection(connection.ConnectionString);

				tables = Helper.AvailableTables(con);
			}
			catch (Exception ex)
			{
				_lastError = ex.Message;
			}
			finally
			{
				// Closed whenever the connection was created, whatever its state.
				if (con != null)
				{
					con.Close();
				}
			}
			
			// On failure this is the empty array set at the start.
			return tables;
		}

		public override string[] GetViews(IDbConnection connection)
		{
			throw new NotSupportedException();
		}

		public override string[] GetStoredProcedures(IDbConnection connection)
		{
			throw new NotSupportedException();
		}

		public override SchemaTable GetTableSchema(IDbConnection connection, string tableName)
		{
			OleDbConnection conn = null;

			SchemaTable Table = null;

			try
			{
				// Reads schema through OLE DB rather than SqlCe, prefixing the provider to the
				// same connection string.
				conn = new OleDbConnection("Provider=Microsoft.SQLSERVER.CE.OLEDB.3.5;" + connection.ConnectionString);
				conn.Open();

				string table_schema = null;

				// A dotted name is split into schema and table, e.g. "dbo.Orders" gives
				// table_schema "dbo" and tableName "Orders"; tokens after the second are ignored.
				if (tableName.IndexOf('.') >= 0)
				{
					string[] tokens = tableName.Split('.');
					table_schema = tokens[0];
					tableName = tokens[1];
				}

				// Get the schema for the columns
				DataTable columns = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, table_schema , tableName, null });

				// With no column rows Table stays null, and the method returns null.
				if (columns != null && columns.Rows.Count > 0)
				{
					Table = new SchemaTable(tableName);

					foreach (DataRow row in columns.Rows)
					{
						SchemaColumn Column = new SchemaColumn(row["COLUMN_NAME"].ToString());

						// DATA_TYPE is parsed from its string form; Enum.Parse accepts both a
						// member name and a numeric string.
						OleDbType columnType = (OleDbType) Enum.Parse(typeof(OleDbType), row["DATA_TYPE"].ToString(), true);

						Type dotNetType = null;

						switch (columnType)
						{
							case OleDbType.BigInt:
								dotNetType = typeof(long);
								break;
							case OleDbType.Binary:
								dotNetType = typeof(byte[]);
								break;
							case OleDbType.Boolean:
								dotNetType = typeof(bool);
								break;
							case OleDbType.BSTR:
								dotNetType = typeof(string);
								break;
							case OleDbType.Char:
								dotNetType = typeof(string);
								break;
							case OleDbType.Currency:
								dotNetType = typeof(decimal);
								break;
							case OleDbType.Date:
								dotNetType = typeof(DateTime);
								break;
							case OleDbType.DBDate:
								dotNetType = typeof(DateTime);
								break;
							case OleDbType.DBTime:
								dotNetType = typeof(DateTime);
								break;
							case OleDbType.DBTimeStamp:
								dotNetType = typeof(DateTime);
								break;
							case OleDbType.Decimal:
								dotNetType = typeof(decimal);
								break;
							case OleDbType.Double:
								dotNetType = typeof(double);
								break;
							case OleDbType.Filetime:
								dotNetType = typeof(DateTime);
								break;
							case OleDbType.Guid:
								dotNetType = typeof(Guid);
								break;
							case OleDbType.Integer:
								dotNetType = typeof(int);
								break;
							case OleDbType.LongVarBinary:
								dotNetType = typeof(byte[]);
								break;
							case OleDbType.LongVarChar:
								dotNetType = typeof(string);
								break;
							case OleDbType.LongVarWChar:
								dotNetType = typeof(string);
								break;
							case OleDbType.Numeric:
								dotNetType = typeof(decimal);
								break;
							case OleDbType.Single:
								dotNetType = typeof(float);
								break;
							case OleDbType.SmallInt:
								dotNetType = typeof(Int16);
								break;
							case OleDbType.TinyInt:
								dotNetType = typeof(byte);
								break;
							case OleDbType.UnsignedBigInt:
								dotNetType = typeof(long);
								break;
							case OleDbType.UnsignedInt:
								dotNetType = typeof(int);
								break;
							case OleDbType.UnsignedSmallInt:
								dotNetType = typeof(Int16);
								break;
							case OleDbType.UnsignedTinyInt:
								dotNetType = typeof(byte);
								break;
							case OleDbType.VarBinary:
								dotNetType = typeof(byte[]);
								break;
							case OleDbType.VarChar:
								dotNetType = typeof(string);
								break;
							case OleDbType.VarNumeric:
								dotNetType = typeof(decimal);
								break;
							case OleDbType.VarWChar:
								dotNetType = typeof(string);
								break;
							case OleDbType.WChar:
								dotNetType = typeof(string);
								break;
						}
						
						// Columns whose OLE DB type is not in the switch are left out of the
						// result.
						if (dotNetType != null)
						{
							Column.DataType = dotNetType;

							if (dotNetType == typeof(string))
							{
								// If the length is not a number, Int32.Parse throws, the catch
								// swallows it, and the table built so far is returned.
								Column.Length = Int32.Parse(row["CHARACTER_MAXIMUM_LENGTH"].ToString());
							}

							Table.Columns.Add(Column);
						}
					}
				}

				// Now get the primary keys
				DataTable primaryKeys = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys, new object[] { null, table_schema, tableName });

				if (primaryKeys != null && primaryKeys.Rows.Count > 0)
				{
					foreach (DataRow row in primaryKeys.Rows)
					{
						string columnName = row["COLUMN_NAME"].ToString();

						// A key column is marked only if its column was kept above.
						if (Table != null && Table.Columns.Contains(columnName))
						{
							Table.Columns[columnName].IsKey = true;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				if (conn != null && conn.State == ConnectionState.Open)
				{
					conn.Close();
				}
			}

			// Null when no columns were found or the failure came before the table was created.
			return Table;
		}

		private static string QuoteName(string name)
		{
			// Brackets the name and doubles any "]" inside, e.g. "a]b" becomes "[a]]b]"; null
			// gives "[]".
			return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
		}
	}
}
