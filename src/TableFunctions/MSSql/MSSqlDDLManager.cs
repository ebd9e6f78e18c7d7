using System;
using System.Data;
using System.Windows.Forms;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.UI.Dialogs;

namespace Vallerio.DataSlave.TableFunctions.MSSql
{
	/// <summary>
	/// Creates and describes the databases and tables of a SQL Server. The statements that create
	/// are shown in the SQL dialog first, where the user may edit or cancel them.
	/// </summary>
	public class MSSqlDDLManager : DDLManager
	{
		public override bool CreateDatabase(IDbConnection connection)
		{
			return CreateDatabase(connection, connection.Database);
		}

		public bool CreateDatabase(IDbConnection connection, string databaseName)
		{
			return Run(connection, "CREATE DATABASE [" + databaseName.Replace("]", "]]") + "]", true);
		}

		public override bool CreateTable(IDbConnection connection, DataTable schema, string tableName)
		{
			return Run(connection, DataHelper.BuildCreateTableSQL(schema, tableName), true);
		}

		public override bool DeleteTable(IDbConnection connection, string tableName)
		{
			return Run(connection, DataHelper.BuildDeleteTableSQL(tableName), false);
		}

		public override string[] GetTables(IDbConnection connection)
		{
			return Helper.AvailableTables((SqlConnection)connection);
		}

		public override string[] GetViews(IDbConnection connection)
		{
			return Helper.AvailableViews((SqlConnection)connection);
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
			return Use(connection, () => DataHelper.CreateSchema(Helper.CreateDataTable(Helper.BuildSelectCommand(tableName, QueryType.Table, (SqlConnection)connection, 30), tableName)), null);
		}

		private bool Run(IDbConnection connection, string sql, bool confirm)
		{
			if (confirm)
			{
				using (SQLDialog dlgSQL = new SQLDialog(sql))
				{
					if (dlgSQL.ShowDialog() != DialogResult.OK)
						return false;
					sql = dlgSQL.SQL;
				}
			}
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
