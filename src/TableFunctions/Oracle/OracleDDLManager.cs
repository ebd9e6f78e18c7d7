using System;
using System.Data;
using System.Text;
using Oracle.DataAccess.Client;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.Oracle
{
	/// <summary>
	/// Creates and describes the tables of an Oracle data source. Failures return false (or null)
	/// and leave their message in LastError.
	/// </summary>
	public class OracleDDLManager : DDLManager
	{
		public override bool CreateDatabase(IDbConnection connection)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// CREATE TABLE with the schema's columns in Oracle's types, their nullability and its primary key.
		/// </summary>
		public override bool CreateTable(IDbConnection connection, DataTable schema, string tableName)
		{
			StringBuilder sb = new StringBuilder("CREATE TABLE " + Helper.QuoteName(tableName) + " (");
			foreach (DataColumn column in schema.Columns)
				sb.Append(Helper.QuoteName(column.ColumnName) + " " + OracleType(column) + (column.AllowDBNull ? "" : " NOT NULL") + ", ");
			if (schema.PrimaryKey.Length > 0)
				sb.Append("PRIMARY KEY (" + string.Join(", ", Array.ConvertAll(schema.PrimaryKey, c => Helper.QuoteName(c.ColumnName))) + "), ");
			return Run(connection, sb.ToString(0, sb.Length - 2) + ")");
		}

		public override bool DeleteTable(IDbConnection connection, string tableName)
		{
			return Run(connection, "DROP TABLE " + Helper.QuoteName(tableName));
		}

		public override string[] GetTables(IDbConnection connection)
		{
			return Use(connection, () => Helper.AvailableTables((OracleConnection)connection), new string[0]);
		}

		public override string[] GetViews(IDbConnection connection)
		{
			return Use(connection, () => Helper.AvailableViews((OracleConnection)connection), new string[0]);
		}

		public override string[] GetStoredProcedures(IDbConnection connection)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The table's columns and keys, or null (with LastError) when it can't be read.
		/// </summary>
		public override SchemaTable GetTableSchema(IDbConnection connection, string tableName)
		{
			return Use(connection, () => DataHelper.CreateSchema(Helper.CreateDataTable(Helper.BuildSelectCommand(tableName, QueryType.Table, (OracleConnection)connection), tableName)), null);
		}

		private static string OracleType(DataColumn column)
		{
			switch (Type.GetTypeCode(column.DataType))
			{
				case TypeCode.Boolean:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64: return "INTEGER";
				case TypeCode.Decimal: return "DECIMAL(28,8)";
				case TypeCode.Single:
				case TypeCode.Double: return "FLOAT";
				case TypeCode.DateTime: return "DATE";
				case TypeCode.String: return column.MaxLength > 0 && column.MaxLength <= 4000 ? "VARCHAR2(" + column.MaxLength + ")" : "CLOB";
				default: return column.DataType == typeof(byte[]) ? "BLOB" : "VARCHAR2(255)";
			}
		}

		private bool Run(IDbConnection connection, string sql)
		{
			return Use(connection, () =>
			{
				IDbCommand cmd = connection.CreateCommand();
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
				return true;
			}, false);
		}

		/// <summary>
		/// Does the work on the connection, opening and closing it when it is closed; on failure
		/// keeps the message in LastError and gives the failed value.
		/// </summary>
		private T Use<T>(IDbConnection connection, Func<T> work, T failed)
		{
			bool opened = connection.State != ConnectionState.Open;
			_lastError = "";
			try
			{
				if (opened)
					connection.Open();
				return work();
			}
			catch (Exception ex)
			{
				_lastError = ex.Message;
				return failed;
			}
			finally
			{
				if (opened)
					connection.Close();
			}
		}
	}
}
