// Stands in for the ADODB COM library ("Microsoft ActiveX Data Objects 2.8 Library"), which has no Linux build.
// Only what the project calls: Connection/ConnectionClass (Open, OpenSchema, State, Close, ConnectionString),
// Recordset (EOF, MoveNext, Fields[name].Value, Close), SchemaEnum and DataTypeEnum. The work is handed on to
// the OLE DB stand-in (Stubs.OleDb.OleDbConnection); a connection string without Provider= is ODBC (MSDASQL),
// as in ADO.
using System;
using System.Data;
using System.Data.Common;
using Stubs.OleDb;

namespace ADODB
{
	public interface _Connection
	{
		string ConnectionString { get; set; }
	}

	public class Connection : _Connection
	{
		internal OleDbConnection Db;

		public string ConnectionString { get; set; } = "";

		/// <summary>0 when closed, 1 when open (ADO's ObjectStateEnum).</summary>
		public int State => Db != null && Db.State == ConnectionState.Open ? 1 : 0;

		// The ODBC Helper calls Open (one argument) and OpenSchema (two) through Type.InvokeMember.
		public void Open(string connectionString) { Open(connectionString, "", "", 0); }

		public void Open(string connectionString, string userId, string password, int options)
		{
			if (!string.IsNullOrEmpty(connectionString)) ConnectionString = connectionString;
			var b = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
			var db = new OleDbConnection((b.ContainsKey("Provider") ? "" : "Provider=MSDASQL;") + ConnectionString);
			db.Open();
			Db = db;
		}

		/// <summary>The schema rowset as a Recordset; restrictions is an object[] (catalog, schema, table, ...).</summary>
		public Recordset OpenSchema(SchemaEnum schema, object restrictions)
		{
			if (Db == null) throw new InvalidOperationException("Operation is not allowed when the object is closed.");
			Guid rowset = schema == SchemaEnum.adSchemaTables ? OleDbSchemaGuid.Tables
				: schema == SchemaEnum.adSchemaColumns ? OleDbSchemaGuid.Columns : OleDbSchemaGuid.Primary_Keys;
			return new Recordset(Db.GetOleDbSchemaTable(rowset, restrictions as object[]));
		}

		public void Close()
		{
			Db?.Close();
			Db = null;
		}
	}

	public class ConnectionClass : Connection { }

	public class Recordset
	{
		readonly DataTable _rows;
		int _at;

		internal Recordset(DataTable rows) { _rows = rows; }

		public bool EOF => _at >= _rows.Rows.Count;
		public Fields Fields => new Fields(_rows.Rows[_at]);
		public void MoveNext() { _at++; }
		public void Close() { }
	}

	public class Fields
	{
		readonly DataRow _row;
		internal Fields(DataRow row) { _row = row; }
		public Field this[object index] => new Field(index is int i ? _row[i] : _row[index.ToString()]);
	}

	public class Field
	{
		internal Field(object value) { Value = value; }
		public object Value { get; }
	}

	public enum SchemaEnum { adSchemaColumns = 4, adSchemaTables = 20, adSchemaPrimaryKeys = 28 }

	// ADO's numbers, the same as the OLE DB type codes in DATA_TYPE.
	public enum DataTypeEnum
	{
		adSmallInt = 2, adInteger = 3, adSingle = 4, adDouble = 5, adCurrency = 6, adDate = 7, adBSTR = 8, adIDispatch = 9,
		adError = 10, adBoolean = 11, adVariant = 12, adIUnknown = 13, adDecimal = 14, adTinyInt = 16, adUnsignedTinyInt = 17,
		adUnsignedSmallInt = 18, adUnsignedInt = 19, adBigInt = 20, adUnsignedBigInt = 21, adFileTime = 64, adGUID = 72,
		adBinary = 128, adChar = 129, adWChar = 130, adNumeric = 131, adDBDate = 133, adDBTime = 134, adDBTimeStamp = 135,
		adPropVariant = 138, adVarChar = 200, adLongVarChar = 201, adVarWChar = 202, adLongVarWChar = 203, adLongVarBinary = 205
	}
}
