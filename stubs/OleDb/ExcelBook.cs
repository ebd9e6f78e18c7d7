// Part of the System.Data.OleDb stand-in (OleDb.cs): what the ACE/Jet Excel driver did, read only, handed on
// to ExcelDataReader. Tables are the sheets, named "Sheet1$"; a range is "Sheet1$A1:C10". HDR=Yes takes the
// first row as column names, HDR=No names the columns F1, F2, ... The SELECT forms run are
// SELECT * FROM [Sheet1$] and SELECT * FROM [Sheet1$A1:C10] (or a list of column names instead of *).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace Stubs.OleDb
{
	internal sealed class ExcelBook
	{
		static readonly Regex SelectSql = new Regex(@"^\s*SELECT\s+(?<columns>.+?)\s+FROM\s+(?<source>\[[^\]]+\]|`[^`]+`|\S+)\s*;?\s*$",
			RegexOptions.IgnoreCase | RegexOptions.Singleline);
		static readonly Regex Cells = new Regex(@"^([A-Z]+)(\d+)(?::([A-Z]+)(\d+))?$", RegexOptions.IgnoreCase);

		readonly Dictionary<string, List<object[]>> _sheets = new Dictionary<string, List<object[]>>(StringComparer.OrdinalIgnoreCase);
		readonly bool _header;
		internal readonly List<string> SheetNames = new List<string>();

		internal ExcelBook(string file, bool header)
		{
			_header = header;
			using (var stream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (var reader = ExcelReaderFactory.CreateReader(stream))
				do
				{
					var rows = new List<object[]>();
					while (reader.Read())
					{
						var row = new object[reader.FieldCount];
						for (int i = 0; i < row.Length; i++) row[i] = reader.GetValue(i);
						rows.Add(row);
					}
					_sheets[reader.Name] = rows;
					SheetNames.Add(reader.Name);
				} while (reader.NextResult());
		}

		internal DataTable Select(string sql)
		{
			Match m = SelectSql.Match(sql ?? "");
			if (!m.Success) throw new NotSupportedException("Only SELECT * FROM [Sheet$] or [Sheet$A1:C10] can be run on an Excel workbook.");
			string source = m.Groups["source"].Value.Trim('[', ']', '`');
			int dollar = source.LastIndexOf('$');
			if (dollar < 0) throw new NotSupportedException("Named range '" + source + "': only sheets (Sheet$) and cell ranges (Sheet$A1:C10) can be read.");
			string sheet = source.Substring(0, dollar).Trim('\''), range = source.Substring(dollar + 1).Trim('\'');
			if (!_sheets.TryGetValue(sheet, out List<object[]> rows)) throw new ArgumentException("The workbook has no sheet '" + sheet + "'.");
			Func<int, int, object> cell = (r, c) => r < rows.Count && c < rows[r].Length ? rows[r][c] : null;

			int r0 = int.MaxValue, c0 = int.MaxValue, r1 = -1, c1 = -1;
			if (range != "")
			{
				Match a = Cells.Match(range);
				if (!a.Success) throw new ArgumentException("'" + range + "' is not a cell range like A1:C10.");
				c0 = Column(a.Groups[1].Value);
				r0 = int.Parse(a.Groups[2].Value) - 1;
				c1 = a.Groups[3].Success ? Column(a.Groups[3].Value) : c0;
				r1 = Math.Min(rows.Count - 1, a.Groups[4].Success ? int.Parse(a.Groups[4].Value) - 1 : r0);
			}
			else
			{
				// The used area: from the first to the last non-empty row and column.
				for (int r = 0; r < rows.Count; r++)
					for (int c = 0; c < rows[r].Length; c++)
						if (rows[r][c] != null) { r0 = Math.Min(r0, r); r1 = r; c0 = Math.Min(c0, c); c1 = Math.Max(c1, c); }
				if (r1 < 0) r0 = c0 = 0;
			}

			var table = new DataTable(source);
			int first = _header ? r0 + 1 : r0;
			for (int c = c0; c <= c1; c++)
			{
				string name = _header ? Convert.ToString(cell(r0, c), CultureInfo.InvariantCulture) : null;
				if (string.IsNullOrEmpty(name)) name = "F" + (c - c0 + 1);
				string unique = name;
				for (int n = 1; table.Columns.Contains(unique); n++) unique = name + n;
				// A column whose values are all of one type keeps it; mixed columns are text.
				Type type = null;
				for (int r = first; r <= r1; r++)
				{
					object v = cell(r, c);
					if (v != null) type = type == null || type == v.GetType() ? v.GetType() : typeof(string);
				}
				table.Columns.Add(unique, type ?? typeof(string));
			}
			for (int r = first; r <= r1; r++)
			{
				DataRow row = table.NewRow();
				for (int c = c0; c <= c1; c++)
				{
					object v = cell(r, c);
					row[c - c0] = v == null ? DBNull.Value : table.Columns[c - c0].DataType == typeof(string) ? Convert.ToString(v, CultureInfo.InvariantCulture) : v;
				}
				table.Rows.Add(row);
			}

			string columns = m.Groups["columns"].Value.Trim();
			if (columns == "*") return table;
			var names = columns.Split(',');
			for (int i = 0; i < names.Length; i++) names[i] = names[i].Trim().Trim('[', ']', '`');
			return new DataView(table).ToTable(source, false, names);
		}

		static int Column(string letters)
		{
			int n = 0;
			foreach (char ch in letters.ToUpperInvariant()) n = n * 26 + ch - 'A' + 1;
			return n - 1;
		}
	}
}
