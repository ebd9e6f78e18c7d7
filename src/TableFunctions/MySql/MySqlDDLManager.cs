using System;
using System.Data;
using System.Text;
using System.Windows.Forms;

using MySql.Data.MySqlClient;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.UI.Dialogs;

namespace Vallerio.DataSlave.TableFunctions.MySql
{
	/// <summary>
	/// Creates databases and tables on a MySQL server and describes its tables. The statements are
	/// shown in the SQL dialog first, where the user may edit or cancel them; failures return false
	/// and leave the message in LastError.
	/// </summary>
	public class MySqlDDLManager
	{
		private string _lastError = string.Empty;

		public string LastError
		{
			get { return _lastError; }
		}

		public bool CreateDatabase(MySqlConnection connection, string databaseName)
		{
			return Run(connection, "CREATE DATABASE " + Helper.QuoteName(databaseName));
		}

		/// <summary>
		/// CREATE TABLE with the columns of the schema, their nullability and its primary key.
		/// </summary>
		public bool CreateTable(MySqlConnection connection, DataTable schema, string tableName)
		{
			StringBuilder sb = new StringBuilder("CREATE TABLE " + Helper.QuoteName(tableName) + Environment.NewLine + "(");
			foreach (DataColumn column in schema.Columns)
				sb.Append(Environment.NewLine + "   " + Helper.QuoteName(column.ColumnName) + " " + SqlType(column, Array.IndexOf(schema.PrimaryKey, column) >= 0) + (column.AllowDBNull ? " NULL," : " NOT NULL,"));
			if (schema.PrimaryKey.Length > 0)
				sb.Append(Environment.NewLine + "   PRIMARY KEY (" + string.Join(", ", Array.ConvertAll(schema.PrimaryKey, c => Helper.QuoteName(c.ColumnName))) + "),");
			return Run(connection, sb.ToString(0, sb.Length - 1) + Environment.NewLine + ")");
		}

		public bool DeleteTable(MySqlConnection connection, string tableName)
		{
			return Run(connection, "DROP TABLE " + Helper.QuoteName(tableName));
		}

		/// <summary>
		/// The table's columns and keys, or null when it cannot be read.
		/// </summary>
		public SchemaTable GetTableSchema(MySqlConnection connection, string tableName)
		{
			DataTable table = Helper.GetPreviewRecords(Helper.BuildSelectCommand(tableName, QueryType.Preview, connection));
			return table == null ? null : DataHelper.CreateSchema(table);
		}

		/// <summary>
		/// A text column without a length (or longer than 255) is TEXT, unless it is a key, which
		/// MySQL needs of limited length.
		/// </summary>
		private static string SqlType(DataColumn column, bool key)
		{
			switch (Type.GetTypeCode(column.DataType))
			{
				case TypeCode.String: return column.MaxLength > 0 && column.MaxLength <= 255 ? "VARCHAR(" + column.MaxLength + ")" : key ? "VARCHAR(255)" : "TEXT";
				case TypeCode.Boolean: return "TINYINT(1)";
				case TypeCode.DateTime: return "DATETIME";
				case TypeCode.Double: return "DOUBLE";
				case TypeCode.Single: return "FLOAT";
				case TypeCode.Decimal: return "DECIMAL(28,8)";
				case TypeCode.SByte: return "TINYINT";
				case TypeCode.Byte: return "TINYINT UNSIGNED";
				case TypeCode.Int16: return "SMALLINT";
				case TypeCode.UInt16: return "SMALLINT UNSIGNED";
				case TypeCode.Int32: return "INT";
				case TypeCode.UInt32: return "INT UNSIGNED";
				case TypeCode.Int64: return "BIGINT";
				case TypeCode.UInt64: return "BIGINT UNSIGNED";
				default: return column.DataType == typeof(byte[]) ? "LONGBLOB" : column.DataType == typeof(Guid) ? "CHAR(36)" : column.DataType == typeof(TimeSpan) ? "TIME" : "VARCHAR(255)";
			}
		}

		/// <summary>
		/// Shows the statement and runs it as the user leaves it; false when cancelled or failed.
		/// </summary>
		private bool Run(MySqlConnection connection, string sql)
		{
			using (SQLDialog dlgSQL = new SQLDialog(sql))
			{
				if (dlgSQL.ShowDialog() == DialogResult.Cancel)
					return false;
				sql = dlgSQL.SQL;
			}
			try
			{
				connection.Open();
				new MySqlCommand(sql, connection).ExecuteNonQuery();
				return true;
			}
			catch (Exception ex)
			{
				_lastError = ex.Message;
				return false;
			}
			finally
			{
				connection.Close();
			}
		}
	}
}
