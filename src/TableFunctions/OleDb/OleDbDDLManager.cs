/*
 * Runs schema operations against an OLE DB data source and reads back its tables, views, stored
 * procedures and column layouts. Each method opens its own OleDbConnection from the caller's
 * connection string rather than using the caller's connection object, and closes it before
 * returning. The create and delete methods first show the generated SQL in an editable dialog and
 * run whatever text the user confirms. Failures are caught rather than thrown: most methods put
 * the message in _lastError and return false, an empty array or null.
 */
using System;
using System.Data;
using System.Data.OleDb;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.UI.Dialogs;

namespace Vallerio.DataSlave.TableFunctions.OleDb
{
	public class OleDbDDLManager : DDLManager
	{
		public OleDbDDLManager()
		{
		}

		/// <summary>
		/// Cancelling the dialog returns false before any connection is opened, so nothing is run
		/// against the data source.
		/// </summary>
		public override bool CreateDatabase(IDbConnection connection)
		{
			OleDbConnection conn = new OleDbConnection(connection.ConnectionString);

			string sql = "CREATE DATABASE MyDatabase";
			SQLDialog dlg = new SQLDialog(sql);
			if(dlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)return false;
			// The edited dialog text replaces the default statement, so the user can change the
			// database name before it runs.
			sql = dlg.SQL;
			dlg.Dispose();

			try
			{
				conn.Open();
				OleDbCommand cmd = new OleDbCommand(sql, conn);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch(Exception e)
			{
				_lastError = e.Message;
				return false;
			}
			finally
			{
				// The state check avoids closing a connection that failed to open.
				if(conn.State == ConnectionState.Open)
					conn.Close();
			}
		}

		public override bool CreateTable(IDbConnection connection, DataTable schema, string tableName)
		{
			bool retVal = false;
			OleDbConnection conn = new OleDbConnection(connection.ConnectionString);

			// The CREATE TABLE text comes from the schema table and the table name, and the user
			// can edit it in the dialog before it runs.
			string sql = DataHelper.BuildCreateTableSQL(schema, tableName);
			SQLDialog dlg = new SQLDialog(sql);
			if(dlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)return false;
			sql = dlg.SQL;
			dlg.Dispose();

			try
			{
				conn.Open();
				OleDbCommand cmd = new OleDbCommand(sql, conn);
				cmd.ExecuteNonQuery();
				retVal = true;
			}
			catch(Exception e)
			{
				_lastError = e.Message;
				retVal = false;
			}
			finally
			{
				if(conn.State == ConnectionState.Open)
					conn.Close();
			}
			// The result is kept in retVal rather than returned inside the try block, so the
			// connection is closed in finally before the value goes back.
			return retVal;
		}

		public override bool DeleteTable(IDbConnection connection, string tableName)
		{
			OleDbConnection conn = new OleDbConnection(connection.ConnectionString);

			// The DROP statement also passes through the editable dialog, and a cancel returns
			// false with no change made.
			string sql = DataHelper.BuildDeleteTableSQL(tableName);
			SQLDialog dlg = new SQLDialog(sql);
			if(dlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)return false;
			sql = dlg.SQL;
			dlg.Dispose();

			try
			{
				conn.Open();
				OleDbCommand cmd = new OleDbCommand(sql, conn);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch(Exception)
			{
				// This catch returns false without recording the exception message.
				return false;
			}
			finally
			{
				if(conn.State == ConnectionState.Open)
					conn.Close();
			}
		}

		public override string[] GetTables(IDbConnection connection)
		{
			string[] tables = new string[0];
			OleDbConnection conn = null;
			// _lastError is cleared first, so after the call it holds only this call's failure or
			// stays empty.
			_lastError = "";

			try
			{
				conn = new OleDbConnection(connection.ConnectionString);
				// If this call throws, tables keeps its empty initial value, so callers get an
				// empty array rather than null.
				tables = DataHelper.AvailableTables(conn);
			}
			catch(Exception e)
			{
				_lastError = e.Message;
			}
			finally
			{
				if(conn != null)
					conn.Close();
			}
			return tables;
		}

        public override string[] GetViews(IDbConnection connection)
        {
            string[] views = new string[0];
            OleDbConnection conn = null;
            _lastError = "";

            try
            {
                conn = new OleDbConnection(connection.ConnectionString);
                views = DataHelper.AvailableViews(conn);
            }
            catch (Exception e)
            {
                _lastError = e.Message;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
            return views;
        }

        public override string[] GetStoredProcedures(IDbConnection connection)
        {
            string[] sprocs = new string[0];
            OleDbConnection conn = null;
            _lastError = "";

            try
            {
                conn = new OleDbConnection(connection.ConnectionString);
                sprocs = DataHelper.AvailableStoredProcedures(conn);
            }
            catch (Exception e)
            {
                _lastError = e.Message;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
            return sprocs;
        }

        /// <summary>
        /// Builds a SchemaTable from the provider's column metadata. Only columns whose OLE DB type
        /// appears in the switch below are added, and primary key columns are then marked with
        /// IsKey. Any exception is discarded, and whatever schemaTable holds at that point is
        /// returned, which is null if the failure came before the columns were read.
        /// </summary>
        public override SchemaTable GetTableSchema(IDbConnection connection, string tableName)
        {
            OleDbConnection conn = null;
            SchemaTable schemaTable = null;

            try
            {
                conn = new OleDbConnection(connection.ConnectionString);
                conn.Open();
                string schema = null;
                // A qualified name is split on its dots, so dbo.Orders gives schema dbo and table
                // Orders; any part after the second dot is ignored.
                if (tableName.IndexOf('.') >= 0)
                {
                    String[] strings = tableName.Split('.');
                    schema = strings[0];
                    tableName = strings[1];
                }

                // The restriction array is catalog, schema, table, column; a null entry places no
                // restriction on that part.
                DataTable columns = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, schema, tableName, null });

                if (columns != null && columns.Rows.Count > 0)
                {
                    schemaTable = new SchemaTable(tableName);
                    foreach (DataRow row in columns.Rows)
                    {
                        SchemaColumn schemaColumn = new SchemaColumn(row["COLUMN_NAME"].ToString());
                        // DATA_TYPE holds the numeric OLE DB type code, and Enum.Parse accepts
                        // that numeric text, so 3 gives OleDbType.Integer.
                        OleDbType oleDbType = (OleDbType)Enum.Parse(typeof(OleDbType), row["DATA_TYPE"].ToString(), true);
                        Type columnType = null;

                        switch (oleDbType)
                        {
                            case OleDbType.Integer:
                            case OleDbType.UnsignedInt:
                                columnType = typeof(Int32);
                                break;
                            case OleDbType.SmallInt:
                            case OleDbType.UnsignedSmallInt:
                                columnType = typeof(Int16);
                                break;
                            case OleDbType.BigInt:
                            case OleDbType.UnsignedBigInt:
                                columnType = typeof(Int64);
                                break;
                            case OleDbType.Boolean:
                                columnType = typeof(bool);
                                break;
                            case OleDbType.BSTR:
                            case OleDbType.Char:
                            case OleDbType.Guid:
                            case OleDbType.LongVarChar:
                            case OleDbType.LongVarWChar:
                            case OleDbType.VarChar:
                            case OleDbType.VarWChar:
                            case OleDbType.WChar:
                                columnType = typeof(string);
                                break;
                            case OleDbType.Currency:
                            case OleDbType.Decimal:
                            case OleDbType.Numeric:
                            case OleDbType.VarNumeric:
                                columnType = typeof(decimal);
                                break;
                            case OleDbType.Date:
                            case OleDbType.DBDate:
                            case OleDbType.DBTime:
                            case OleDbType.DBTimeStamp:
                            case OleDbType.Filetime:
                                columnType = typeof(DateTime);
                                break;
                            case OleDbType.Double:
                                columnType = typeof(Double);
                                break;
                            case OleDbType.Single:
                                columnType = typeof(Single);
                                break;
                            case OleDbType.TinyInt:
                            case OleDbType.UnsignedTinyInt:
                                columnType = typeof(Byte);
                                break;
                            // LongVarBinary is mapped to Byte[] here, like VarBinary and Binary.
                            case OleDbType.LongVarBinary:
                            case OleDbType.VarBinary:
                            case OleDbType.Binary:
                                columnType = typeof(Byte[]);
                                break;
                        }

                        // A type not handled by the switch leaves columnType null, and that column
                        // is left out of the schema.
                        if (columnType != null)
                        {
                            schemaColumn.DataType = columnType;
                            // String columns take their length from CHARACTER_MAXIMUM_LENGTH;
                            // an empty or non-numeric value leaves the length unset.
                            int maxLength;
                            if (columnType == typeof(string) && int.TryParse(row["CHARACTER_MAXIMUM_LENGTH"].ToString(), out maxLength))
                                schemaColumn.Length = maxLength;
                            schemaTable.Columns.Add(schemaColumn);
                        }
                    }
                }

                // Primary key metadata uses the same schema and table restrictions as the column
                // lookup, and each key column found among the columns read is flagged as a key.
                DataTable dtPKeys = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys, new object[] { null, schema, tableName });
                if (dtPKeys != null && dtPKeys.Rows.Count > 0)
                {
                    foreach (DataRow row in dtPKeys.Rows)
                    {
                        string key = row["COLUMN_NAME"].ToString();
                        if (schemaTable.Columns.Contains(key))
                            schemaTable.Columns[key].IsKey = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();
            }
            return schemaTable;
        }
    }
}
