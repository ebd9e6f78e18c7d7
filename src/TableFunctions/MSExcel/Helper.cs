using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;

using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.TableFunctions.MSExcel
{
	/// <summary>
	/// Static helpers of the Excel read: the workbook is reached through the Excel driver of the
	/// OLE DB provider, where each worksheet is a table named "Sheet$" and each named range a
	/// table of its own name.
	/// </summary>
	public class Helper
	{
		private static string _lastLoadFolder = string.Empty;
		private Helper() {}

		public static string LastLoadFolder
		{
			get { return _lastLoadFolder; }
			set { _lastLoadFolder = value; }
		}

		/// <summary>
		/// An unopened connection to the workbook; HDR tells the driver whether the first row
		/// holds the column names.
		/// </summary>
		public static OleDbConnection GetConnection(ReadExcelProperties properties)
		{
			return new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + properties.Workbook
				+ ";Extended Properties=\"Excel 12.0;HDR=" + (properties.FirstRowHeaders ? "Yes" : "No") + "\"");
		}

		/// <summary>
		/// The command reading the worksheet (or its cell range), the named range or the SQL
		/// statement.
		/// </summary>
		public static OleDbCommand BuildSelectCommand(ReadExcelProperties properties, OleDbConnection connection)
		{
			string source = properties.QueryType == QueryType.NamedRange ? properties.NamedRange
				: properties.Worksheet + "$" + (properties.IsRange ? properties.Range : "");
			return new OleDbCommand(properties.QueryType == QueryType.SQL ? properties.Query
				: "SELECT * FROM " + DataHelper.BracketName(source), connection);
		}

		/// <summary>
		/// The worksheet names, without the "$".
		/// </summary>
		public static string[] GetWorksheets(ReadExcelProperties properties)
		{
			return Tables(properties, true);
		}

		public static string[] GetNamedRanges(ReadExcelProperties properties)
		{
			return Tables(properties, false);
		}

		/// <summary>
		/// The driver's tables that are worksheets ("Sheet$", quoted when the name has spaces) or
		/// named ranges (no "$"); none when the workbook can't be opened.
		/// </summary>
		private static string[] Tables(ReadExcelProperties properties, bool worksheets)
		{
			ArrayList names = new ArrayList();
			OleDbConnection connection = GetConnection(properties);
			try
			{
				connection.Open();
				foreach (DataRow row in connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null).Rows)
				{
					string name = row["TABLE_NAME"].ToString().Trim('\'');
					if (worksheets && name.EndsWith("$"))
						names.Add(name.TrimEnd('$'));
					else if (!worksheets && name.IndexOf('$') < 0)
						names.Add(name);
				}
			}
			catch (Exception) {}
			finally
			{
				connection.Close();
			}
			return (string[])names.ToArray(typeof(string));
		}

		/// <summary>
		/// Up to 50 records of the record source, or null when it can't be read.
		/// </summary>
		public static DataTable GetPreviewRows(ReadExcelProperties properties)
		{
			return DataHelper.GetPreviewRecords(BuildSelectCommand(properties, GetConnection(properties)));
		}

		/// <summary>
		/// "" when the record source can be read, else the error message.
		/// </summary>
		public static string ValidateQuery(ReadExcelProperties properties)
		{
			return DataHelper.ValidateRecordSource(BuildSelectCommand(properties, GetConnection(properties)));
		}
	}
}
