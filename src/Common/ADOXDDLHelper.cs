/*
 * Implements the schema operations of DDLManager on top of ADOX catalogs, leaving only the mapping
 * of a .NET column type to an ADOX column to subclasses. Each public method opens its own ADODB
 * connection from the given connection's string, binds a new Catalog to it, does one lookup or
 * change, and closes the connection in a finally block. No method throws: failures are caught, the
 * message is stored in _lastError, and a false, null or empty result is returned. _lastError is
 * cleared on entry, so it only describes the most recent call. Subclasses can also override
 * GetSystemType and HideTable.
 */
using System;
using System.Data;
using System.Collections;
using ADOX; //Add reference to "Microsoft ADO Ext. 2.8 For DDL and Security"
using ADODB; //Add reference to "Microsoft ActiveX Data Objects 2.8 Library"
using System.Reflection;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.Common
{
	/// <summary>
	/// Provides abstract ADOX-based implementation of DDLManager.
	/// </summary>
	public abstract class ADOXDDLHelper: DDLManager
	{
		#region Implementation of abstract methods
		/// <summary>
		/// Subclasses turn the .NET type into an ADOX type and append the column to the table.
		/// CreateTable reads the appended column's Type back when building the primary key, so the
		/// column must be on table.Columns under the same name. maxLength comes from
		/// DataColumn.MaxLength, which is -1 when no limit was set.
		/// </summary>
		protected abstract bool AddADOXColumn(ADOX.Table table, string name, Type type, bool allowNull, int maxLength);
		#endregion

		#region DDLTable Members
		/// <summary>
		/// Returns true only if an ADODB connection opens with the given string; the passed
		/// IDbConnection itself is never opened.
		/// </summary>
		public override bool TestConnection(System.Data.IDbConnection connection)
		{
			bool blnResult = false;
			ADODB.Connection Conn = null;
			_lastError="";
			try
			{
				Conn = new ADODB.ConnectionClass();
				// Empty user id and password, so any credentials must be in the connection string;
				// option 0 opens synchronously.
				Conn.Open(connection.ConnectionString,"","",0);
				blnResult = true;
			}
			catch(Exception ex)
			{
				_lastError=ex.Message;
			}
			finally
			{
				// State 0 is the closed state, so Close runs only when Open succeeded, and a
				// failed Open does not raise a second error here.
				if ((Conn!=null) && (Conn.State != 0))
				{
					Conn.Close();
				}
			}
			return blnResult;
		}

		/// <summary>
		/// Catalog.Create builds a new database from the connection string instead of opening an
		/// existing one, so no ADODB connection is needed.
		/// </summary>
		public override bool CreateDatabase(IDbConnection connection)
		{
			bool blnResult = false;
			_lastError="";
			try
			{
				ADOX.Catalog catalog = new CatalogClass();
				catalog.Create(connection.ConnectionString);
				blnResult = true;
			}
			catch(Exception ex)
			{
				_lastError=ex.Message;
			}
			return blnResult;
		}

		/// <summary>
		/// Scans every table in the catalog and compares names with C# ==, which is case-sensitive
		/// and ordinal; the loop stops at the first match.
		/// </summary>
		public override bool TableExists(System.Data.IDbConnection connection, string tableName)
		{
			bool blnResult = false;
			ADOX.Table tabTemp;
			ADODB.Connection Conn = null;
			_lastError="";
			try
			{
				Conn = new ADODB.ConnectionClass();
				Conn.Open(connection.ConnectionString,"","",0);
				ADOX.Catalog catalog = new CatalogClass();
				catalog.ActiveConnection=Conn;
				IEnumerator objEnumerator = catalog.Tables.GetEnumerator();
				while (objEnumerator.MoveNext())
				{
					tabTemp = (ADOX.Table)objEnumerator.Current;
					if (tabTemp.Name == tableName)
					{
						blnResult = true;
						break;
					}
				}
			}
			catch(Exception ex)
			{
				_lastError=ex.Message;
			}
			finally
			{
				if ((Conn!=null) && (Conn.State != 0))
				{
					Conn.Close();
				}
			}
			return blnResult;
		}

		/// <summary>
		/// Same scan as TableExists but over catalog.Views. Any error, including a provider that
		/// cannot list views, gives false with the message in _lastError.
		/// </summary>
		public override bool ViewExists(System.Data.IDbConnection connection, string viewName)
		{
			bool blnResult = false;
			ADOX.View viewTemp;
			ADODB.Connection Conn = null;
			_lastError="";
			try
			{	
				Conn = new ADODB.ConnectionClass();
				Conn.Open(connection.ConnectionString,"","",0);
				ADOX.Catalog catalog = new CatalogClass();
				catalog.ActiveConnection=Conn;
				IEnumerator objEnumerator = catalog.Views.GetEnumerator();
				while (objEnumerator.MoveNext())
				{
					viewTemp = (ADOX.View)objEnumerator.Current;
					if (viewTemp.Name == viewName)
					{
						blnResult = true;
						break;
					}
				}
			}
			catch(Exception ex)
			{
				_lastError=ex.Message;
			}
			finally
			{
				if ((Conn!=null) && (Conn.State != 0))
				{
					Conn.Close();
				}
			}
			return blnResult;
		}

		/// <summary>
		/// Same scan as TableExists but over catalog.Procedures.
		/// </summary>
		public override bool ProcedureExists(System.Data.IDbConnection connection, string procedureName)
		{
			bool blnResult = false;
			ADOX.Procedure procTemp;
			ADODB.Connection Conn = null;
			_lastError="";
			try
			{
				Conn = new ADODB.ConnectionClass();
				Conn.Open(connection.ConnectionString,"","",0);
				ADOX.Catalog catalog = new CatalogClass();
				catalog.ActiveConnection=Conn;
				IEnumerator objEnumerator = catalog.Procedures.GetEnumerator();
				while (objEnumerator.MoveNext())
				{
					procTemp = (ADOX.Procedure)objEnumerator.Current;
					if (procTemp.Name == procedureName)
					{
						blnResult = true;
						break;
					}
				}
			}
			catch(Exception ex)
			{
				_lastError=ex.Message;
			}
			finally
			{
				if ((Conn!=null) && (Conn.State != 0))
				{
					Conn.Close();
				}
			}
			return blnResult;
		}
		
		/// <summary>
		/// Builds the whole table definition in memory first; nothing reaches the database until
		/// catalog.Tables.Append at the end. If that append fails, the table is not created and
		/// false is returned.
		/// </summary>
		public override bool CreateTable(IDbConnection connection, DataTable schema, string tableName)
		{
			bool blnResult = false;
			ADODB.Connection Conn = null;
			_lastError="";
			try
			{
				Conn = new ADODB.ConnectionClass();
				Conn.Open(connection.ConnectionString,"","",0);
				ADOX.Catalog catalog = new CatalogClass();
				catalog.ActiveConnection=Conn;
				ADOX.Table table = new TableClass();
				// Linking the table to the catalog before adding columns lets the column work in
				// AddADOXColumn use the provider this connection belongs to.
				table.ParentCatalog=catalog;
				table.Name=tableName;
				foreach(DataColumn column in schema.Columns)
				{
					AddADOXColumn(table,column);
				}
				// A schema with no PrimaryKey columns creates a table with no key.
				if (schema.PrimaryKey.Length>0)
				{
					ADOX.Key primaryKey = new KeyClass();
					primaryKey.Name="PrimaryKey";
					primaryKey.Type = ADOX.KeyTypeEnum.adKeyPrimary;
					foreach (DataColumn columnKey in schema.PrimaryKey)
					{
						// The key column's type is read from the ADOX column appended above, not
						// from the DataColumn. Every key column must therefore also be in
						// schema.Columns; if it is not, the indexer throws and the call returns
						// false.
						ADOX.DataTypeEnum columnType = table.Columns[columnKey.ColumnName].Type;
						primaryKey.Columns.Append(columnKey.ColumnName,columnType,0);
					}
					if(primaryKey.Columns.Count>0)
					{
						table.Keys.Append(primaryKey,ADOX.KeyTypeEnum.adKeyPrimary,Type.Missing,"","");
					}
				}
				catalog.Tables.Append(table);	
				blnResult = true;
			}
			catch(Exception ex)
			{
				_lastError=ex.Message;
			}
			finally
			{
				if ((Conn!=null) && (Conn.State != 0))
				{
					Conn.Close();
				}
			}
			return blnResult;
		}
		
		/// <summary>
		/// Unpacks a DataColumn into the arguments of the abstract overload.
		/// </summary>
		private bool AddADOXColumn(ADOX.Table table, DataColumn column)
		{
			return AddADOXColumn(
				table,
				column.ColumnName,
				column.DataType,
				column.AllowDBNull,
				column.MaxLength
			);
		}

		/// <summary>
		/// Tables.Delete throws when the name is not in the catalog, so a missing table gives false
		/// with the provider's message.
		/// </summary>
		public override bool DeleteTable(IDbConnection connection, string tableName)
		{
			bool blnResult = false;
			ADODB.Connection Conn = null;
			_lastError="";
			try
			{
				Conn = new ADODB.ConnectionClass();
				Conn.Open(connection.ConnectionString,"","",0);
				ADOX.Catalog catalog = new CatalogClass();
				catalog.ActiveConnection=Conn;
				catalog.Tables.Delete(tableName);
				blnResult = true;
			}
			catch(Exception ex)
			{
				_lastError=ex.Message;
			}
			finally
			{
				if ((Conn!=null) && (Conn.State != 0))
				{
					Conn.Close();
				}
			}
			return blnResult;
		}

		/// <summary>
		/// Keeps only entries whose ADOX Type is "TABLE", which drops views and the other types the
		/// catalog lists, then lets HideTable drop more names. Returns an empty array, never null,
		/// when nothing matches or an error occurs.
		/// </summary>
		public override string[] GetTables(IDbConnection connection)
		{
			string[] arrayResult = new string[0];
			ADODB.Connection Conn = null;
			_lastError="";
			try
			{
				Conn = new ADODB.ConnectionClass();
				Conn.Open(connection.ConnectionString,"","",0);
				ADOX.Catalog catalog = new CatalogClass();
				catalog.ActiveConnection=Conn;
				ArrayList tables = new ArrayList();
				foreach (ADOX.Table table in catalog.Tables)
				{
					if (table.Type=="TABLE" && !(HideTable(table.Name)))
					{
						tables.Add(table.Name);
					}
				}
				if (tables.Count>0)
				{
					arrayResult = (string[])tables.ToArray(typeof(string));
				}
			}
			catch(Exception ex)
			{
				_lastError=ex.Message;
			}
			finally
			{
				if ((Conn!=null) && (Conn.State != 0))
				{
					Conn.Close();
				}
			}
			return arrayResult;
		}

		/// <summary>
		/// Declared outside the try so the fallback in the catch can reuse the catalog and the
		/// list.
		/// </summary>
		public override string[] GetViews(IDbConnection connection)
		{
			string[] arrayResult = new string[0];
			ADODB.Connection Conn = null;
			ADOX.Catalog catalog = null;
			ArrayList views = new ArrayList();
			_lastError="";
			try
			{
				Conn = new ADODB.ConnectionClass();
				Conn.Open(connection.ConnectionString,"","",0);
				catalog = new CatalogClass();
				catalog.ActiveConnection=Conn;
				foreach (ADOX.View view in catalog.Views)
				{
					views.Add(view.Name);
				}
				if (views.Count>0)
				{
					arrayResult = (string[])views.ToArray(typeof(string));
				}
			}
			catch(Exception ex)
			{
				// If listing Views throws, names added before the failure stay in the list and the
				// fallback appends to them.
				_lastError=ex.Message;
                //Fall back on the tables of type VIEW
				try
				{
					// catalog is still null when the connection failed to open; then there is
					// nothing to fall back on and the empty array is returned.
					if (catalog!=null)
					{
						foreach (ADOX.Table table in catalog.Tables)
						{
							if (table.Type=="VIEW" && !(HideTable(table.Name)))
							{
								views.Add(table.Name);
							}
						}
						// When the fallback succeeds, _lastError still holds the first message
						// although names are returned.
						if (views.Count>0)
						{
							arrayResult = (string[])views.ToArray(typeof(string));
						}
					}
				}
				catch(Exception ex2)
				{
					// A second failure replaces the first message.
					_lastError=ex2.Message;
				}
			}
			finally
			{
				if ((Conn!=null) && (Conn.State != 0))
				{
					Conn.Close();
				}
			}
			return arrayResult;
		}

		/// <summary>
		/// Unlike GetTables and GetViews, the result starts as null, so callers get null, not an
		/// empty array, when there are no procedures or an error occurs.
		/// </summary>
		public override string[] GetStoredProcedures(IDbConnection connection)
		{
			string[] arrayResult = null;
			ADODB.Connection Conn = null;
			_lastError="";
			try
			{
				Conn = new ADODB.ConnectionClass();
				Conn.Open(connection.ConnectionString,"","",0);
				ADOX.Catalog catalog = new CatalogClass();
				catalog.ActiveConnection=Conn;
				ArrayList procs = new ArrayList();
				foreach (ADOX.Procedure proc in catalog.Procedures)
				{
					procs.Add(proc.Name);
				}
				if (procs.Count>0)
				{
					arrayResult = (string[])procs.ToArray(typeof(string));
				}
			}
			catch(Exception ex)
			{
				_lastError=ex.Message;
			}
			finally
			{
				if ((Conn!=null) && (Conn.State != 0))
				{
					Conn.Close();
				}
			}
			return arrayResult;
		}

		/// <summary>
		/// Returns null when the table is missing or an error occurs. Otherwise returns a
		/// SchemaTable with one SchemaColumn per ADOX column, in catalog order.
		/// </summary>
		public override SchemaTable GetTableSchema(IDbConnection connection, string tableName)
		{
			SchemaTable resultSchema = null;
			ADODB.Connection Conn = null;
			_lastError="";
			try
			{
				Conn = new ADODB.ConnectionClass();
				Conn.Open(connection.ConnectionString,"","",0);
				ADOX.Catalog catalog = new CatalogClass();
				catalog.ActiveConnection=Conn;
				//Check if Table exists. Cheaper than loading all tables to Arraylist through GetTables.
				bool blnTableExists=false;
				foreach (ADOX.Table table in catalog.Tables)
				{
					if (table.Name==tableName)
					{
						blnTableExists=true;
						break;
					}
				}
				if (blnTableExists)
				{
					// The name indexer throws for a name that is not there, which is why existence
					// is checked first.
					ADOX.Table tabTable = catalog.Tables[tableName];
					resultSchema = new SchemaTable();
					foreach(ADOX.Column tabColumn in tabTable.Columns)
					{
						string columnName = tabColumn.Name;
						Type columnType = GetSystemType(tabColumn.Type);
						// DefinedSize is the provider's declared size, for example the character
						// limit of a text column.
						int columnSize = tabColumn.DefinedSize;
						resultSchema.Columns.Add(new SchemaColumn(columnName,columnType,columnSize));
					}
					//Populate Keys from the first primary key
					foreach (ADOX.Key tabKey in tabTable.Keys)
					{
						if (tabKey.Type==ADOX.KeyTypeEnum.adKeyPrimary)
						{
							foreach (ADOX.Column tabColumn in tabKey.Columns)
							{
								// Lookup by name relies on every key column also being in
								// tabTable.Columns, which were all added just above.
								resultSchema.Columns[tabColumn.Name].IsKey=true;
							}
							// Stops after the first primary key, so any later key marked primary
							// is ignored.
							break; 
						}
					}
				}
			}
			catch(Exception ex)
			{
				_lastError=ex.Message;
			}
			finally
			{
				if ((Conn!=null) && (Conn.State != 0))
				{
					Conn.Close();
				}
			}
			return resultSchema;
		}
		#endregion

		#region Protected and private methods
		/// <summary>
		/// Maps an ADOX column type to the .NET type used in SchemaColumn. Any type not listed
		/// falls through to Object.
		/// </summary>
		protected virtual Type GetSystemType(ADOX.DataTypeEnum type)
		{
			if (type==ADOX.DataTypeEnum.adBoolean)				//Boolean
			{
				return(typeof(System.Boolean));
			}
			if (type==ADOX.DataTypeEnum.adTinyInt)				//TINYINT
			{
				return(typeof(SByte));
			}
			if (type==ADOX.DataTypeEnum.adSmallInt)				//SMALLINT
			{
				return(typeof(System.Int16));
			}
			if (type==ADOX.DataTypeEnum.adInteger)				//INTEGER
			{
				return(typeof(System.Int32));
			}
			if (type==ADOX.DataTypeEnum.adBigInt)				//BIGINT
			{
				return(typeof(System.Int64));
			}
			// Unsigned types map to the next wider signed type so the whole range fits, e.g. an
			// unsigned tinyint of 255 exceeds SByte's maximum of 127 but fits Int16.
			if (type==ADOX.DataTypeEnum.adUnsignedTinyInt)		//UNSIGNEDTINYINT
			{
				return(typeof(System.Int16));
			}
			if (type==ADOX.DataTypeEnum.adUnsignedSmallInt)		//UNSIGNEDSMALLINT
			{
				return(typeof(System.Int32));
			}
			if (type==ADOX.DataTypeEnum.adUnsignedInt)			//UNSIGNEDINT
			{
				return(typeof(System.Int64));
			}
			// Int64 cannot hold values above 9223372036854775807, so unsigned bigint uses Decimal.
			if (type==ADOX.DataTypeEnum.adUnsignedBigInt)		//UNSIGNEDBIGINT
			{
				return(typeof(Decimal));
			}
			if (type==ADOX.DataTypeEnum.adSingle)				//Single
			{
				return(typeof(Single));
			}
			//FLOAT
			if (type==ADOX.DataTypeEnum.adDouble)				//Double
			{
				return(typeof(Double));
			}
			if (type==ADOX.DataTypeEnum.adCurrency)				//Currency
			{
				return(typeof(Decimal));
			}
			//DECIMAL
			if (type==ADOX.DataTypeEnum.adDecimal)				//Decimal
			{
				return(typeof(Decimal));
			}
			if (type==ADOX.DataTypeEnum.adNumeric)				//Numeric
			{
				return(typeof(Decimal));
			}
			if (type==ADOX.DataTypeEnum.adDate)					//Date
			{
				return(typeof(DateTime));
			}
			//DATETIME
			if (type==(ADOX.DataTypeEnum.adDBDate))				//DBDate
			{
				return(typeof(DateTime));
			}
			if (type==(ADOX.DataTypeEnum.adDBTime))				//DBTime
			{
				return(typeof(DateTime));
			}
			if (type==ADOX.DataTypeEnum.adDBTimeStamp)			//DBTimeStamp
			{
				return(typeof(DateTime));
			}
			if (type==ADOX.DataTypeEnum.adFileTime)				//FileTime
			{
				return(typeof(DateTime));
			}
			if (type==ADOX.DataTypeEnum.adGUID)					//GUID
			{
				return(typeof(System.Guid));
			}
			if (type==ADOX.DataTypeEnum.adError)				//Error. Could also be System.SByte, but I see no point in doing so.
			{
				return(typeof(System.Exception));
			}
			if (type==ADOX.DataTypeEnum.adPropVariant)			//Variant
			{
				return(typeof(System.Object));
			}
			if (type==ADOX.DataTypeEnum.adVariant)				//Variant
			{
				return(typeof(System.Object));
			}
			if (type==ADOX.DataTypeEnum.adIUnknown)				//IUnknown
			{
				return(typeof(System.Object));
			}
			if (type==ADOX.DataTypeEnum.adIDispatch)			//IDispatch
			{
				return(typeof(System.Object));
			}
			if (type==ADOX.DataTypeEnum.adBinary)				//Binary
			{
				return(typeof(System.Byte[]));
			}
			if (type==ADOX.DataTypeEnum.adChar)					//Char
			{
				return(typeof(System.String));
			}
			if (type==ADOX.DataTypeEnum.adVarChar)				//VarChar
			{
				return(typeof(System.String));
			}
			if (type==ADOX.DataTypeEnum.adWChar)				//WChar
			{
				return(typeof(System.String));
			}
			if (type==ADOX.DataTypeEnum.adVarWChar)				//VarWChar
			{
				return(typeof(System.String));
			}
			if (type==ADOX.DataTypeEnum.adLongVarChar)			//LongVarChar
			{
				return(typeof(System.String));
			}
			if (type==ADOX.DataTypeEnum.adLongVarWChar)			//LongVarWChar
			{
				return(typeof(System.String));
			}	
			if (type==ADOX.DataTypeEnum.adBSTR)					//BSTR
			{
				return(typeof(System.String));
			}
			if (type==ADOX.DataTypeEnum.adLongVarBinary)		//LongVarBinary
			{
				return(typeof(System.Byte[]));
			}
			return typeof(System.Object);
		}

		/// <summary>
		/// Hook for subclasses to leave names out of GetTables and the GetViews fallback; the
		/// default hides nothing.
		/// </summary>
		protected virtual bool HideTable(string tableName)
		{
			return false;
		}
		#endregion
		
	}
}
