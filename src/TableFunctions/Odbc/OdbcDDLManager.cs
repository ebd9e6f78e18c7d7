using Vallerio.DataSlave.Common;
using ADOX;
using System;

namespace Vallerio.DataSlave.TableFunctions.Odbc
{
	/// <summary>
	/// Blocks ADOX column creation over an ODBC connection; the other DDL steps come from the base
	/// helper.
	/// </summary>
	public class OdbcDDLManager : ADOXDDLHelper
	{
		public OdbcDDLManager()
		{
		}

        // The Microsoft JET ADOX (Docs: "ADO Catalog (ADOX) Reference") libray is not supported for creating tables through an ODBC connection.
		// DDL operations can be performed using a DAO connection, which is currently not supported by the DataSlave data pump
		protected override bool AddADOXColumn(ADOX.Table table, string name, Type type, bool allowNull, int maxLength)
		{
			// Always returns false, so no column is ever added through this manager.
			return false;
		}
	}
}
