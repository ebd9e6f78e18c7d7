/*
 * Builds the OLE DB connection and SELECT command used to read Access databases, and supplies the
 * Access-specific hooks for ADOX table creation. Helper is a static utility: GetConnection turns
 * the read settings into an unopened connection, and BuildSelectCommand binds a query or table
 * name to it; the caller opens the connection before running the command. MSAccessDDLManager
 * overrides two hooks of ADOXDDLHelper: one maps a .NET column type and length to an ADOX column
 * with Access properties, and one decides which table names are hidden. The two folder properties
 * are static, so every caller in the process shares them.
 */
using System;
using System.IO;
using System.Text;
using System.Data.OleDb;
using System.Windows.Forms;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.UI;
using System.Data.Common;

namespace Vallerio.DataSlave.TableFunctions.MSAccess
{
	/// <summary>
	/// Static-only helper; the private constructor below keeps it from being instantiated.
	/// </summary>
	public class Helper
	{
		/// <summary>
		/// Both folder values start empty and hold whatever was last assigned, for the whole
		/// process.
		/// </summary>
		private static string _lastLoadFolder = string.Empty;
		private static string _lastSaveFolder = string.Empty;
		private Helper(){	}

		public static string LastLoadFolder
		{
			get
			{
				return _lastLoadFolder;
			}
			set
			{
				_lastLoadFolder = value;
			}
		}

		public static string LastSaveFolder
		{
			get
			{
				return _lastSaveFolder;
			}
			set
			{
				_lastSaveFolder = value;
			}
		}

        /// <summary>
        /// Returns an unopened connection. Only arguments equal to "" are left out; a null argument
        /// is not "" and still adds its key with an empty value. For example, database "a.mdb",
        /// password "x" and the rest "" give "Provider=Microsoft.ACE.OLEDB.12.0;Data
        /// Source=a.mdb;Password=x;".
        /// </summary>
        public static OleDbConnection GetConnection(string database, string username, string password,
            string systemDatabase, string databasePassword)
        {
            OleDbConnection connection = new OleDbConnection();
            StringBuilder connectionString = new StringBuilder();

            
            // Both branches append the same ACE provider, so .mdb and .accdb files get identical
            // provider text.
            if (Path.GetExtension(database) == ".accdb")
            {
                connectionString.Append("Provider=Microsoft.ACE.OLEDB.12.0;");
            }
            else
            {
                connectionString.Append("Provider=Microsoft.ACE.OLEDB.12.0;");
            }
            if(database != "")
            {
                connectionString.Append("Data Source=" + database + ";");
            }
            if(username != "")
            {
                connectionString.Append("User Id=" + username + ";");
            }
            if(password != "")
            {
                connectionString.Append("Password=" + password + ";");
            }
            if(systemDatabase != "")
            {
                connectionString.Append("Jet OLEDB:System Database=" + systemDatabase + ";");
            }
            if(databasePassword != "")
            {
                connectionString.Append("Jet OLEDB:Database Password=" + databasePassword + ";");
            }

            connection.ConnectionString = connectionString.ToString();

            return connection;
        }

        /// <summary>
        /// With QueryType.SQL the text runs as written; any other type treats it as a table name,
        /// so "Orders" becomes "SELECT * FROM [Orders]".
        /// </summary>
        public static OleDbCommand BuildSelectCommand(
            string query, QueryType queryType, OleDbConnection connection)
        {
            OleDbCommand command = new OleDbCommand();
            command.Connection = connection;
            if (queryType == QueryType.SQL)
            {
                command.CommandText = query;
            }
            else
            {
                command.CommandText = "SELECT * FROM [" + query + "]";
            }
            return command;
        }
    }

	public class MSAccessDDLManager : Vallerio.DataSlave.Common.ADOXDDLHelper
	{
		public MSAccessDDLManager() : base()
		{
		}

        /// <summary>
        /// Types missing from the chain below keep adIUnknown and are still appended with that
        /// type.
        /// </summary>
        protected override bool AddADOXColumn( ADOX.Table table, string name, Type type, bool allowNull, int maxLength )
		{
			// Set the table field ADOXLDataType based on the base type 
			// of the table field...
			ADOX.DataTypeEnum columnType = ADOX.DataTypeEnum.adIUnknown;
			if( type == typeof(bool) )
				columnType = ADOX.DataTypeEnum.adBoolean;
			else if( type == typeof(sbyte) )
				columnType = ADOX.DataTypeEnum.adTinyInt;
			else if( type == typeof(byte) )
				columnType = ADOX.DataTypeEnum.adUnsignedTinyInt;
			else if( type == typeof(Int16) )
				columnType = ADOX.DataTypeEnum.adSmallInt;
			else if( type == typeof(Int32) )
				columnType = ADOX.DataTypeEnum.adInteger;
			else if( type == typeof(Int64) )
				columnType = ADOX.DataTypeEnum.adBigInt;
			else if( type == typeof(Single) )
				columnType = ADOX.DataTypeEnum.adSingle;
			else if( type == typeof(Double) )
				columnType = ADOX.DataTypeEnum.adDouble;
			else if( type == typeof(Decimal) )
				columnType = ADOX.DataTypeEnum.adNumeric;
			else if( type == typeof(DateTime) )
				columnType = ADOX.DataTypeEnum.adDate;
			else if( type == typeof(Guid) )
				columnType = ADOX.DataTypeEnum.adGUID;
			else if( type == typeof(Exception) )
				columnType = ADOX.DataTypeEnum.adError;
			else if( type == typeof(object) )
				columnType = ADOX.DataTypeEnum.adVariant;
			else if( type == typeof(Byte[]) )
				columnType = ADOX.DataTypeEnum.adVarBinary;
			else if( type == typeof(string) )
			{
				// The 255 limit decides the text kind: maxLength 300 gives adLongVarWChar appended
				// with size 0, 100 gives adVarWChar with size 100, and -1 gives adVarWChar with
				// size 0.
				if(maxLength > 255)
				{
					columnType = ADOX.DataTypeEnum.adLongVarWChar;
				}
				else
				{
					columnType = ADOX.DataTypeEnum.adVarWChar;
				}
			}
			
			// Create the requested column for the table..
			if(type == typeof(string) && maxLength > -1 && maxLength <= 255)
			{
				// If the maximum length property is set, everything will be fine.
				table.Columns.Append( name, columnType, maxLength );
			}
			else
			{
				// If the maximum length is not set in a string field or this
				// is not a string field, just leave the length at its default.
				table.Columns.Append( name, columnType, 0 );
			}

			// Set special options on the columns..
			if( columnType != ADOX.DataTypeEnum.adBoolean )
				table.Columns[name].Properties["Nullable"].Value = allowNull;
			// Lets string columns store empty strings as distinct from null.
			if( type == typeof(string) )
				table.Columns[name].Properties["Jet OLEDB:Allow Zero Length"].Value = true;
			if( table.Columns[name].Type == ADOX.DataTypeEnum.adNumeric )
			{
				// Always set decimal fields to be Decimal(18, 0)
				table.Columns[name].Precision = 18;
				table.Columns[name].NumericScale = 0;
			}

			// Returns true on every path that reaches this line.
			return true;
		}

		/// <summary>
		/// Returns true for names beginning with "~TMP" and for exact matches of the five system
		/// names below; anything else, such as another "MSys" name not in the list, returns false.
		/// </summary>
		protected override bool HideTable( string tableName )
		{
			if(tableName.StartsWith("~TMP"))
			{
				return true;
			}

			switch(tableName)
			{
				case "MSysAccessObjects":
					return true;
				case "MSysACEs":
					return true;
				case "MSysObjects":
					return true;
				case "MSysQueries":
					return true;
				case "MSysRelationships":
					return true;
			}

			return false;
		}
	}
}
