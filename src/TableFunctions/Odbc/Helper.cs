/*
 * Static helpers that connect the ODBC table functions to a data source. They list DSNs from the
 * registry, build an ODBC connection string from OdbcProperties, discover tables, views and column
 * schemas, and generate SELECT, UPDATE and INSERT commands with positional ? parameters. Table,
 * view and schema discovery open a separate ADODB connection from the ODBC connection string and
 * read OpenSchema recordsets, while previews, row counts and empty data tables run through
 * System.Data.Odbc commands. The SchemaTable returned by GetTableSchema is what BuildSelectSQL,
 * BuildUpdateSQL and BuildInsertSQL turn into commands, and GetOdbcType picks each parameter's
 * type from the column's .NET type. Several methods swallow exceptions and return an empty array,
 * null or zero instead of throwing; CreateDataTable does not.
 */
namespace Vallerio.DataSlave.TableFunctions.Odbc
{
	using System;
	using System.Runtime.InteropServices;
	using System.Data;
	using System.Data.Odbc;
	using Microsoft.Win32;
	using System.Collections;
	using System.Data.Common;
	using ADODB;
	using System.Text;
	using Vallerio.DataSlave.Schema;

	/// <summary>
	/// A collection of static utility methods for the ODBC addin.
	/// </summary>
	public class Helper
	{
		/// <summary>
		/// Error codes of the ODBC installer API, numbered consecutively from 1 to 22.
		/// </summary>
		internal enum SQLError : int
		{
			ODBC_ERROR_GENERAL_ERR			= 1,
			ODBC_ERROR_INVALID_BUFF_LEN		= 2,
			ODBC_ERROR_INVALID_HWND			= 3,
			ODBC_ERROR_INVALID_STR			= 4,
			ODBC_ERROR_INVALID_REQUEST_TYPE	= 5,
			ODBC_ERROR_COMPONENT_NOT_FOUND	= 6,
			ODBC_ERROR_INVALID_NAME			= 7,
			ODBC_ERROR_INVALID_KEYWORD_VALUE	= 8,
	        ODBC_ERROR_INVALID_DSN			= 9,
	        ODBC_ERROR_INVALID_INF			= 10,
	        ODBC_ERROR_REQUEST_FAILED		= 11,
			ODBC_ERROR_INVALID_PATH			= 12,
			ODBC_ERROR_LOAD_LIB_FAILED		= 13,
			ODBC_ERROR_INVALID_PARAM_SEQUENCE= 14,
			ODBC_ERROR_INVALID_LOG_FILE		= 15,
			ODBC_ERROR_USER_CANCELED		= 16,
			ODBC_ERROR_USAGE_UPDATE_FAILED	= 17,
	        ODBC_ERROR_CREATE_DSN_FAILED    = 18,
	        ODBC_ERROR_WRITING_SYSINFO_FAILED = 19,
	        ODBC_ERROR_REMOVE_DSN_FAILED    = 20,
	        ODBC_ERROR_OUT_OF_MEM           = 21,
	        ODBC_ERROR_OUTPUT_STRING_TRUNCATED = 22
		}

		#region dllimports
	
		/// <summary>
		/// Declared as returning int, so GetDesktopWindowHandle has to wrap the result in an IntPtr
		/// before callers can use it as a window handle.
		/// </summary>
		[DllImport("User32.dll")]
		static extern int GetDesktopWindow();

		/// <summary>
		/// ODBC installer call that shows the Data Source Administrator owned by the given window
		/// and returns the installer's success flag.
		/// </summary>
		[DllImport("ODBCCP32.dll")]
		static extern bool SQLManageDataSources(IntPtr hwnd);
	
		/// <summary>
		/// ODBC installer call that starts the add-data-source dialog; the string is passed
		/// straight through as lpszDS.
		/// </summary>
		[DllImport("ODBCCP32.dll")]
		static extern bool SQLCreateDataSource(IntPtr hwnd, string lpszDS);

		#endregion

		#region constants

		internal const string ADDIN_NAME_BASE	= "ODBC";
		/// <summary>
		/// Registry key whose value names are the DSN names; DsnList reads it under HKLM for system
		/// DSNs and under HKCU for user DSNs.
		/// </summary>
		internal const string ODBC_SOURCES		= @"Software\ODBC\ODBC.INI\ODBC Data Sources";
		/// <summary>
		/// Root of the per-DSN registry keys; the trailing backslash lets a DSN name be appended
		/// directly.
		/// </summary>
		internal const string ODBCREG			= @"Software\ODBC\ODBC.INI\";

		#endregion

		#region utility

		/// <summary>
		/// Private constructor
		/// </summary>
		private Helper()
		{
		}

		/// <summary>
		/// Displays the Windows ODBC Data Source Administrator
		/// </summary>
		/// <param name="hwnd"></param>
		/// <returns></returns>
		public static bool ManageDatasources(IntPtr hwnd)
		{
			// The hwnd becomes the owner of the dialog, for example the handle from
			// GetDesktopWindowHandle.
			return SQLManageDataSources(hwnd);
		}

		/// <summary>
		/// Opens the create data source dialog
		/// </summary>
		/// <param name="hwnd">Handle of the parent window</param>
		/// <param name="szDsn">Reserved</param>
		/// <returns></returns>
		public static bool CreateDatasource(IntPtr hwnd, string szDsn)
		{
			return SQLCreateDataSource(hwnd, szDsn);
		}

		/// <summary>
		/// Gets the handle of the desktop window
		/// </summary>
		/// <returns></returns>
		public static IntPtr GetDesktopWindowHandle()
		{
			// Widens the int handle returned by the import into an IntPtr.
			return new IntPtr(GetDesktopWindow());
		}

		/// <summary>
		/// Gets the names of the registered data sources
		/// </summary>
		/// <param name="global">true for system data sources, false for user data sources</param>
		/// <returns></returns>
		public static string[] DsnList(bool global)
		{
			RegistryKey key = null;
			// System DSNs live under LocalMachine and user DSNs under CurrentUser, both at the
			// same subkey path.
			if (global)
				key = Registry.LocalMachine.OpenSubKey(ODBC_SOURCES);
			else
				key = Registry.CurrentUser.OpenSubKey(ODBC_SOURCES);

			// OpenSubKey returns null when the key does not exist, as on a machine with no DSNs of
			// that kind; that case yields an empty array rather than null.
			if (key == null)
				return new string[0];
			// Each value name under the key is a DSN name, so the names alone form the list.
			return key.GetValueNames();
		}

		/// <summary>
		/// Builds the ODBC connection string
		/// </summary>
		/// <param name="properties"></param>
		/// <returns></returns>
		public static string GetConnectionString(OdbcProperties properties)
		{
		    string connstr;
            // A file DSN needs the filedsn keyword, while system and user DSNs both use dsn.
            if (properties.DsnType == DsnTypes.FileDSN) 
            { 
                connstr = "filedsn=" + properties.DSN;
            }
		    else
		    {
		        connstr = "dsn=" + properties.DSN;
		    }

			// Empty user id and password are left out entirely. For example, DSN "Sales", user
			// "reader" and no password give "dsn=Sales;uid=reader".
			connstr += properties.UserId == "" ? "" : ";uid=" + properties.UserId;        
			connstr += properties.Password == "" ? "" : ";pwd=" + properties.Password;
			return connstr;
		}

        /// <summary>
        /// Gets a list of tables available through the ODBC connection
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static string[] AvailableTables(OdbcConnection connection)
        {
            // Uses an ADODB connection instead of the OdbcConnection argument, which supplies only
            // its connection string and is never opened here.
            ConnectionClass cn = null;
            string[] tables = new string[0];
            try
            {
                cn = new ConnectionClass();
                // Open is called by reflection with the ODBC connection string as its only
                // argument.
                cn.GetType().InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod, null, cn, new object[] { connection.ConnectionString });
                // Four null restrictions apply no filter, so OpenSchema returns every catalog
                // object and the loop picks out the tables by TABLE_TYPE.
                object[] rest = new object[4];
                object o = cn.GetType().InvokeMember("OpenSchema", System.Reflection.BindingFlags.InvokeMethod, null, cn, new object[] { SchemaEnum.adSchemaTables, rest });
                if (o != null)
                {
                    Recordset recordset = (Recordset) o;
                    ArrayList userTables = new ArrayList();
                    while (!recordset.EOF)
                    {
                        // Only rows whose TABLE_TYPE is exactly "TABLE" are kept, so views and
                        // system tables are skipped here.
                        if (recordset.Fields["TABLE_TYPE"].Value.ToString() == "TABLE")
                        {
                            string tableSchema = recordset.Fields["TABLE_SCHEMA"].Value.ToString();
                            string tableName = recordset.Fields["TABLE_NAME"].Value.ToString();
                            // Names are qualified with their schema when there is one: schema
                            // "dbo" and name "Orders" give "dbo.Orders". A DBNull schema prints as
                            // an empty string, so the name stays bare.
                            userTables.Add((tableSchema == string.Empty ? string.Empty : tableSchema + ".") + tableName);
                        }
                        recordset.MoveNext();
                    }
                    recordset.Close();
                    // When nothing matches, the initial empty array is returned; the same happens
                    // on any exception, which is swallowed.
                    if (userTables.Count > 0)
                    {
                        tables = (string[]) userTables.ToArray(typeof(string));
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // State 0 is the ADO closed state, so Close runs only when Open succeeded. A
                // failed Open leaves nothing to close.
                if (cn != null && cn.State != 0)
                    cn.Close();
            }
            return tables;
        }

        /// <summary>
        /// Gets a list of views available through the ODBC connection
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static string[] AvailableViews(OdbcConnection connection)
        {
            // Same discovery as AvailableTables, run on its own ADODB connection, but it keeps
            // rows whose TABLE_TYPE is "VIEW"; names get the same schema qualification and the
            // result is empty on error.
            ConnectionClass cn = null;
            string[] tables = new string[0];
            try
            {
                cn = new ConnectionClass();
                cn.GetType().InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod, null, cn, new object[] { connection.ConnectionString });
                object[] rest = new object[4];
                object o = cn.GetType().InvokeMember("OpenSchema", System.Reflection.BindingFlags.InvokeMethod, null, cn, new object[] { SchemaEnum.adSchemaTables, rest });
                if (o != null)
                {
                    Recordset recordset = (Recordset) o;
                    ArrayList userTables = new ArrayList();
                    while (!recordset.EOF)
                    {
                        if (recordset.Fields["TABLE_TYPE"].Value.ToString() == "VIEW")
                        {
                            string tableSchema = recordset.Fields["TABLE_SCHEMA"].Value.ToString();
                            string tableName = recordset.Fields["TABLE_NAME"].Value.ToString();
                            userTables.Add((tableSchema == string.Empty ? string.Empty : tableSchema + ".") + tableName);
                        }
                        recordset.MoveNext();
                    }
                    recordset.Close();
                    if (userTables.Count > 0)
                    {
                        tables = (string[]) userTables.ToArray(typeof(string));
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (cn != null && cn.State != 0)
                    cn.Close();
            }
            return tables;
        }

		/// <summary>
		/// Builds a select command from the given command value
		/// </summary>
		/// <param name="query"></param>
		/// <param name="queryType"></param>
		/// <param name="connection"></param>
		/// <returns></returns>
		public static OdbcCommand BuildSelectCommand(string query, Vallerio.DataSlave.Common.QueryType queryType, OdbcConnection connection)
		{
			// The returned command is not executed, and its connection is not opened here.
			OdbcCommand cmd = new OdbcCommand();
			cmd.Connection = connection;
            // With QueryType.Sql the text is used verbatim; any other type treats the text as a
            // table or view name.
            if (queryType == Vallerio.DataSlave.Common.QueryType.Sql)
            {
                cmd.CommandText = query;
            }
            else if (query.IndexOf(" ") > -1 || query.IndexOf("-") > -1)
			{
				cmd.CommandText = "SELECT * FROM [" + query + "]";
			}
			else
			{
				cmd.CommandText = "SELECT * FROM " + query;
			}
			return cmd;
		}

		/// <summary>
		/// Gets up to 50 records of the given command for previewing
		/// </summary>
		/// <param name="command"></param>
		/// <returns></returns>
		public static DataTable GetPreviewRecords(OdbcCommand command)
		{
			// The DataSet receives a single table named "preview".
			DataSet ds = new DataSet();
			try
			{
				OdbcDataAdapter adapter = new OdbcDataAdapter(command);
				// FillSchema first gives the preview table the source's column types and keys
				// before any rows are loaded.
				adapter.FillSchema(ds, System.Data.SchemaType.Source, "preview");
				// Loads records starting at 0 and at most 50 of them, so a large source is not
				// read in full.
				adapter.Fill(ds, 0, 50, "preview");
			}
			catch (Exception)
			{
				// Any failure, such as a bad query or an unreachable source, yields null rather
				// than an exception.
				return null;
			}

			if (ds.Tables.Contains("preview"))
				return ds.Tables["preview"];
			return null;
		}

		/// <summary>
		/// Creates an empty data table with the columns of the given select command
		/// </summary>
		/// <param name="selectCmd"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static DataTable CreateDataTable(OdbcCommand selectCmd, string name)
		{
			// A null or empty name falls back to "NewTable".
			if (name == null || name == "")
				name = "NewTable";
			DataTable table = new DataTable(name);
			// Without a command, the caller gets a table with no columns.
			if (selectCmd == null)
				return table;

			// SchemaOnly returns column metadata without rows, and KeyInfo fills IsKey and
			// IsUnique. The command's connection must already be open because ExecuteReader is
			// called directly, and errors here propagate to the caller.
			OdbcDataReader reader = selectCmd.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
			DataTable schema = reader.GetSchemaTable();
			ArrayList keyColumns = new ArrayList();
			foreach (DataRow row in schema.Rows)
			{
				DataColumn column = new DataColumn();
				// Column names go through DataHelper.SafeName, so they may differ from the source
				// names.
				column.ColumnName = Vallerio.DataSlave.Common.DataHelper.SafeName(row["ColumnName"].ToString());
				column.DataType = (Type) row["DataType"];
				if (column.DataType == typeof(string))
					column.MaxLength = (int) row["ColumnSize"];
				column.AllowDBNull = (bool) row["AllowDBNull"];
				column.ReadOnly = (bool) row["IsReadOnly"];
				column.Unique = (bool) row["IsUnique"];
				column.AutoIncrement = (bool) row["IsAutoIncrement"];
				// Key columns are collected in schema order and become the composite primary key
				// after the loop.
				if ((bool) row["IsKey"])
					keyColumns.Add(column);
				table.Columns.Add(column);
			}
			// The primary key is set only after every column has been added, since each key column
			// must already belong to the table.
			table.PrimaryKey = (DataColumn[]) keyColumns.ToArray(typeof(DataColumn));
			reader.Close();
			return table;
		}

		/// <summary>
		/// Counts the rows in a resultset for the given command
		/// </summary>
		/// <param name="selectCmd"></param>
		/// <returns></returns>
		public static int CountRows(OdbcCommand selectCmd)
		{
			//cannot count if connection is null
			if (selectCmd == null || selectCmd.Connection == null)
				return 0;
			// The count stays 0 on every path that cannot or does not run a count query, including
			// a swallowed exception.
			int fromIndex = 0, rowCount = 0;

			//default query string is a select *
			string defaultQuery = selectCmd.CommandText;
			// Blank text, text not starting with SELECT, or text without " from " cannot be
			// rewritten, so the count stays 0.
			if (defaultQuery.Trim() == "")
				rowCount = 0;
			//cannot change from original statement if there is no select command
			//this means the user has defined a stored procedure call or something
			else if (!defaultQuery.Trim().ToLower().StartsWith("select"))
				rowCount = 0;
			//cannot change from original statement if there is no from index
			else if ((fromIndex = defaultQuery.Trim().ToLower().IndexOf(" from ")) == -1)
				rowCount = 0;
			else
			{
				//set to a count query for this row count operation
				string query = selectCmd.CommandText;
				// Replaces everything before the FROM clause with a count. "select id, name from
				// Orders where x=1" becomes "SELECT Count(*) AS DATASLAVEROWCOUNT from Orders
				// where x=1". fromIndex comes from the lowercased trimmed text but is applied to
				// the trimmed original, which has the same length, so the offsets line up.
				selectCmd.CommandText = "SELECT Count(*) AS DATASLAVEROWCOUNT " + defaultQuery.Trim().Substring(fromIndex);

				//connection state
				bool closeOnExit = false;
				// The command object is changed in place, so the finally block has to restore
				// CommandText even when execution fails.
				try
				{
					//open connection
					if(selectCmd.Connection.State == ConnectionState.Closed)
					{
                        // Opens the connection only when it was closed and remembers that it did,
                        // so a connection the caller left open stays open.
                        selectCmd.Connection.Open();
                        closeOnExit = true;
                    }
					//execute result
					OdbcDataReader reader = selectCmd.ExecuteReader();
                    // HasRows guards against a driver that returns an empty result set.
                    if (reader.HasRows)
                    {
                        reader.Read();
                        // GetInt32 requires the driver to return the count as a 32-bit integer;
                        // any other type throws and is swallowed, leaving 0.
                        rowCount = reader.GetInt32(0);
                    }
                    reader.Close();
				}
				catch (Exception)
				{}
				finally
				{
					//make sure we close connection if we opened it, no side effects
					if (closeOnExit)
						selectCmd.Connection.Close();
		
					//revert back to original
					selectCmd.CommandText = query;
				}
			}

			//return
			return rowCount;
		}

        /// <summary>
        /// Gets the schema for the given table or view name
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static SchemaTable GetTableSchema(IDbConnection connection, string tableName)
        {
            // Stays null when schema reading fails, which is how callers can tell failure from a
            // table with no columns.
            SchemaTable table = null;
            ConnectionClass cn = null;
            try
            {
                cn = new ConnectionClass();
                // Schema reading uses an ADODB connection opened from the same connection string;
                // the IDbConnection itself is not opened.
                cn.GetType().InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod, null, cn, new object[] {connection.ConnectionString});

                string tableRestrictionKeyName = tableName;

                //if there is a compound table name (Northwind.dbo.Products) parts = [Northwind][dbo][Products]
                string[] tableParts = tableName.Split('.');
            
                string database = null;
                // For a dotted name the first part goes into the second restriction slot and the
                // second part becomes the table name: "dbo.Products" restricts on dbo and
                // Products.
                if (tableParts.Length > 1)
                {
                    database = tableParts[0];
                    tableRestrictionKeyName = tableParts[1];
                }

                // The adSchemaColumns restrictions are catalog, schema, table and column, so only
                // the schema and table positions are filled.
                object[] rest = new object[] {null, database, tableRestrictionKeyName, null};
                object o = cn.GetType().InvokeMember("OpenSchema", System.Reflection.BindingFlags.InvokeMethod, null, cn, new object[] { SchemaEnum.adSchemaColumns, rest});
                if (o != null)
                {
                    Recordset recordset = (Recordset) o;
                    // The SchemaTable keeps the full name as passed in, dots included, which is
                    // what the Build*SQL methods later emit.
                    table = new SchemaTable(tableName);
                    while(!recordset.EOF)
                    {
                        SchemaColumn column = new SchemaColumn(recordset.Fields["COLUMN_NAME"].Value.ToString());
                        // DATA_TYPE holds the numeric ADO type code; Enum.Parse accepts its string
                        // form and maps it to DataTypeEnum.
                        DataTypeEnum type = (DataTypeEnum)Enum.Parse(typeof(DataTypeEnum), recordset.Fields["DATA_TYPE"].Value.ToString(), true);
                        Type dotNetType = null;
                        switch (type)
                        {
                            case DataTypeEnum.adBoolean:
                                dotNetType = typeof(bool);
                                break;
                            case DataTypeEnum.adTinyInt:
                                dotNetType = typeof(sbyte);
                                break;
                            case DataTypeEnum.adSmallInt:
                                dotNetType = typeof(Int16);
                                break;
                            case DataTypeEnum.adInteger:
                                dotNetType = typeof(Int32);
                                break;
                            case DataTypeEnum.adBigInt:
                                dotNetType = typeof(Int64);
                                break;
                            // Unsigned ADO types map to the next wider signed .NET type so every
                            // value fits; for example unsigned tiny int becomes Int16, and
                            // unsigned big int becomes decimal.
                            case DataTypeEnum.adUnsignedTinyInt:
                                dotNetType = typeof(Int16);
                                break;
                            case DataTypeEnum.adUnsignedSmallInt:
                                dotNetType = typeof(Int32);
                                break;
                            case DataTypeEnum.adUnsignedInt:
                                dotNetType = typeof(Int64);
                                break;
                            case DataTypeEnum.adUnsignedBigInt:
                                dotNetType = typeof(decimal);
                                break;
                            case DataTypeEnum.adSingle:
                                dotNetType = typeof(float);
                                break;
                            case DataTypeEnum.adDouble:
                                dotNetType = typeof(double);
                                break;
                            case DataTypeEnum.adCurrency:	
                                dotNetType = typeof(decimal);
                                break;
                            case DataTypeEnum.adDecimal:
                                dotNetType = typeof(decimal);
                                break;
                            case DataTypeEnum.adNumeric:
                                dotNetType = typeof(decimal);
                                break;
                            case DataTypeEnum.adDate:
                                dotNetType = typeof(DateTime);
                                break;
                            case DataTypeEnum.adDBDate:
                                dotNetType = typeof(DateTime);
                                break;
                            case DataTypeEnum.adDBTime:
                                dotNetType = typeof(DateTime);
                                break;
                            case DataTypeEnum.adDBTimeStamp:
                                dotNetType = typeof(DateTime);
                                break;
                            case DataTypeEnum.adFileTime:
                                dotNetType = typeof(DateTime);
                                break;
                            case DataTypeEnum.adGUID:
                                dotNetType = typeof(Guid);
                                break;
                            case DataTypeEnum.adError:
                                dotNetType = typeof(System.Exception);
                                break;
                            case DataTypeEnum.adIUnknown:
                                dotNetType = typeof(Object);
                                break;
                            case DataTypeEnum.adIDispatch:
                                dotNetType = typeof(Object);
                                break;
                            case DataTypeEnum.adVariant:
                                dotNetType = typeof(Object);
                                break;
                            case DataTypeEnum.adPropVariant:
                                dotNetType = typeof(Object);
                                break;
                            case DataTypeEnum.adBinary:
                                dotNetType = typeof(byte[]);
                                break;
                            case DataTypeEnum.adLongVarBinary:
                                dotNetType = typeof(byte[]);
                                break;
                            case DataTypeEnum.adChar:
                                dotNetType = typeof(string);
                                break;
                            case DataTypeEnum.adVarChar:
                                dotNetType = typeof(string);
                                break;
                            case DataTypeEnum.adWChar:
                                dotNetType = typeof(string);
                                break;
                            case DataTypeEnum.adVarWChar:
                                dotNetType = typeof(string);
                                break;
                            case DataTypeEnum.adBSTR:
                                dotNetType = typeof(string);
                                break;
                            case DataTypeEnum.adLongVarChar:
                                dotNetType = typeof(string);
                                break;
                            case DataTypeEnum.adLongVarWChar:
                                dotNetType = typeof(string);
                                break;
                            default:
                                dotNetType = null;
                                break;
                        }

                        // Columns with an unmapped ADO type are left out of the schema, so
                        // generated statements never name them.
                        if (dotNetType != null)
                        {
                            column.DataType = dotNetType;
                            // String columns take their length from CHARACTER_MAXIMUM_LENGTH; a
                            // value that does not parse throws, and the whole call then returns
                            // null.
                            if(dotNetType == typeof(string))
                                column.Length = int.Parse(recordset.Fields["CHARACTER_MAXIMUM_LENGTH"].Value.ToString());
                            table.Columns.Add(column);
                        }

                        recordset.MoveNext();
                    }
                    recordset.Close();
                }
                // Primary key restrictions are catalog, schema and table, matching the column
                // lookup above.
                object[] restPK = new object[] {null, database, tableRestrictionKeyName};
                o = cn.GetType().InvokeMember("OpenSchema", System.Reflection.BindingFlags.InvokeMethod, null, cn, new object[] { SchemaEnum.adSchemaPrimaryKeys, restPK});
                if (o != null)
                {
                    Recordset recordset = (Recordset) o;
                    while(!recordset.EOF)
                    {
                        string name = recordset.Fields["COLUMN_NAME"].Value.ToString();
                        // Keys are marked only on columns that survived the type mapping; other
                        // key columns are ignored.
                        if (table.Columns.Contains(name))
                        {
                            table.Columns[name].IsKey = true;
                        }
                        recordset.MoveNext();
                    }
                    recordset.Close();
                }
            }
            catch (Exception)
            {
                // Any failure discards the partly built table so callers never see half a schema.
                table = null;
            }
            finally
            {
                // State 0 is the ADO closed state, so only a connection that actually opened is
                // closed.
                if (cn != null && cn.State != 0)
                    cn.Close();
            }
            // Null when the connection could not be opened or the schema could not be read.
            return table;
        }

		/// <summary>
		/// Builds a select command for the given table
		/// </summary>
		/// <param name="table"></param>
		/// <param name="allRows"></param>
		/// <param name="connection"></param>
		/// <param name="bracketNames"></param>
		/// <returns></returns>
		public static OdbcCommand BuildSelectSQL(SchemaTable table, bool allRows, OdbcConnection connection, bool bracketNames)
		{
			// The command is returned unexecuted, with one parameter per key column when a WHERE
			// clause is emitted.
			OdbcCommand cmd = new OdbcCommand();
			cmd.Connection = connection;
			StringBuilder sb = new StringBuilder();

			sb.Append("SELECT ");
			// With no columns in the schema, the statement selects * instead of an empty column
			// list.
			if (table.Columns.Count == 0)
			{
				if (sb.ToString() == "SELECT ")
					sb.Append("*");
			}
			else 
			{
				//append column names
				for (int i=1; i <= table.Columns.Count; i++)
				{
					// Loops run from 1 to Count so that "i < Count" can decide whether a comma
					// follows; element i-1 is the current column.
					if (bracketNames)
						sb.Append("[" + table.Columns[i-1].Name + "]");
					else
						sb.Append(table.Columns[i-1].Name);
					if (i < table.Columns.Count) 
						sb.Append(", ");
				}
			}
	
			//append tablename
			if (bracketNames)
				sb.Append(" FROM " + Vallerio.DataSlave.Common.DataHelper.BracketName(table.TableName));
			else
				sb.Append(" FROM " + table.TableName);

			//append key column names
			if (table.KeyColumns.Count > 0 && !allRows)
			{
				// Without allRows and with key columns, rows are filtered by key. Columns Id and
				// Name with key Id and brackets give "SELECT [Id], [Name] FROM <table> WHERE [Id]
				// = ?".
				sb.Append(" WHERE ");  
				for (int i=1; i <= table.KeyColumns.Count; i++)
				{
					if (bracketNames)
						sb.Append("[" + table.KeyColumns[i-1].Name + "] = ?");
					else
						sb.Append(table.KeyColumns[i-1].Name + " = ?");
					if (i < table.KeyColumns.Count) 
						sb.Append(" AND ");
				}
			}

			//set sql command
			cmd.CommandText = sb.ToString();

			//add params
			if (table.KeyColumns.Count > 0 && !allRows)
			{
				// ODBC binds ? markers by position, not by the "@" names, so the parameters are
				// added in KeyColumns order to match the WHERE clause.
				foreach (SchemaColumn column in table.KeyColumns)
				{
					cmd.Parameters.Add("@" + column.Name, GetOdbcType(column));
				}
			}

			//return
			return cmd;
		}   
	
		/// <summary>
		/// Builds a command object for update operations on the table
		/// </summary>
		/// <param name="table"></param>
		/// <param name="connection"></param>
		/// <param name="bracketNames"></param>
		/// <returns></returns>
		public static OdbcCommand BuildUpdateSQL(SchemaTable table, OdbcConnection connection, bool bracketNames)
		{
			// The command is returned unexecuted; its parameter order has to match the ? markers,
			// SET values first and key values after.
			OdbcCommand cmd = new OdbcCommand();
			cmd.Connection = connection;
			StringBuilder sb = new StringBuilder();
			if (bracketNames)
				sb.Append("UPDATE " + Vallerio.DataSlave.Common.DataHelper.BracketName(table.TableName) + " SET ");
			else
				sb.Append("UPDATE " + table.TableName + " SET ");
			
			bool firstColumn = true;
			// Key columns are kept out of SET so a row's key is only used to find it, not changed.
			// Columns Id (key), Name and Price give "UPDATE t SET Name = ?, Price = ? WHERE Id =
			// ?".
			for (int i = 1; i <= table.Columns.Count; i++)
			{	
				if (!table.Columns[i-1].IsKey)
				{
					if (!firstColumn)
						sb.Append(", ");
					firstColumn = false;
					if (bracketNames)
					{
						sb.Append("[" + table.Columns[i-1].Name + "] = ?");
					}
					else
					{
						sb.Append(table.Columns[i-1].Name + " = ?");
					}
				}
			}
	
			//append key column names
			if (table.KeyColumns.Count > 0)
			{
				sb.Append(" WHERE ");  
				for (int i = 1; i <= table.KeyColumns.Count; i++)
				{
					if (bracketNames)
					{
						sb.Append("[" + table.KeyColumns[i-1].Name + "] = ?");
					}
					else
					{
						sb.Append(table.KeyColumns[i-1].Name + " = ?");
					}
					if (i < table.KeyColumns.Count) 
						sb.Append(" AND ");
				}
			}
	
			//set sql command
			cmd.CommandText = sb.ToString();
	
			//add params
			for (int i = 1; i <= table.Columns.Count; i++)
			{	
				if (!table.Columns[i-1].IsKey)
				{
					cmd.Parameters.Add("@" + table.Columns[i-1].Name, GetOdbcType(table.Columns[i-1]));
				}
			}
			
			// Key parameters come last, in KeyColumns order, matching the WHERE markers.
			foreach (SchemaColumn column in table.KeyColumns)
			{
				cmd.Parameters.Add("@" + column.Name, GetOdbcType(column));
			}
				
			//return
			return cmd;
		}

		/// <summary>
		/// Builds the ODBC insert command for the given table, using ? as params
		/// </summary>
		/// <param name="table"></param>
		/// <param name="connection"></param>
		/// <param name="bracketNames"></param>
		/// <returns></returns>
		public static OdbcCommand BuildInsertSQL(SchemaTable table, OdbcConnection connection, bool bracketNames)
		{
			OdbcCommand cmd = new OdbcCommand();
			cmd.Connection = connection;
			StringBuilder sb = new StringBuilder();
			if (bracketNames)
				sb.Append("INSERT INTO " + Vallerio.DataSlave.Common.DataHelper.BracketName(table.TableName) + " (");
			else
				sb.Append("INSERT INTO " + table.TableName + " (");
	
			// Every column is inserted, key columns included. Columns Id and Name give "INSERT
			// INTO t (Id, Name) VALUES (?, ?)".
			for (int i=1; i<=table.Columns.Count; i++)
			{
				if (bracketNames)
				{
					sb.Append("[" + table.Columns[i-1].Name + "]");
				}
				else
				{
					sb.Append(table.Columns[i-1].Name);
				}
				if (i < table.Columns.Count) 
					sb.Append(", ");
			}
			sb.Append(") VALUES (");
			for (int i=1; i<=table.Columns.Count; i++)
			{
				sb.Append("?");
				if (i < table.Columns.Count) 
					sb.Append(", ");
			}
			sb.Append(")");
			cmd.CommandText = sb.ToString();
	
			// One parameter per column in column order, matching the ? markers positionally.
			foreach (SchemaColumn column in table.Columns)
			{
				cmd.Parameters.Add("@" + column.Name, GetOdbcType(column));
			}
	
			//return
			return cmd;
		}

		/// <summary>
		/// Converts from a schema value to a odbc type value
		/// </summary>
		/// <param name="column"></param>
		/// <returns></returns>
		private static OdbcType GetOdbcType(SchemaColumn column)
		{			
			// Matches on the .NET type's short name. Types with no case, such as SByte, Guid and
			// Object from GetTableSchema, fall back to NVarChar.
			switch (column.DataType.Name)
			{
				case "String":
					return OdbcType.NVarChar;
				case "Boolean":
					return OdbcType.Bit;
				case "DateTime":
					return OdbcType.DateTime;
				case "Double":
					return OdbcType.Double;
				case "Single":
					return OdbcType.Real;
				case "Decimal":
					return OdbcType.Decimal;
				case "Int16":
					return OdbcType.SmallInt;
				case "Int32":
					return OdbcType.Int;
				case "Int64":
					return OdbcType.BigInt;
				// Binary columns, mapped to byte[] by GetTableSchema, are bound as Image.
				case "Byte[]":
					return OdbcType.Image;
				default:
					return OdbcType.NVarChar;
			}
		}

		#endregion
	}
}
