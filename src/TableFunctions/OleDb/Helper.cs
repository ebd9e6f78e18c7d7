/*
 * Builds an OleDbCommand on the given connection, using SQL text unchanged or turning a table or
 * view name into a SELECT * query.
 */
using System;
using System.Data.OleDb;

using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.TableFunctions.OleDb
{
	public class Helper
	{
        internal const string ADDIN_NAME_BASE = "OLE DB";

		private Helper() {}

        public static OleDbCommand BuildSelectCommand(string query, QueryType queryType, OleDbConnection connection)
        {
			OleDbCommand cmdSelect = new OleDbCommand();

			cmdSelect.Connection = connection;

			if(queryType != QueryType.SQL)
			{
                // A name with a space or hyphen is bracketed, so Order Details becomes SELECT *
                // FROM [Order Details].
                if (query.IndexOf(" ") > -1 || query.IndexOf("-") > -1)
					cmdSelect.CommandText = "SELECT * FROM [" + query + "]";
				else
					cmdSelect.CommandText = "SELECT * FROM " + query;
			}
			else
                cmdSelect.CommandText = query;

            return cmdSelect;
        }
    }
}
