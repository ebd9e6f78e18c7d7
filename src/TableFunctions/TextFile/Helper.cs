using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.TextFile
{
	/// <summary>
	/// Reading, writing and format detection shared by the text file functions and their wizards.
	/// </summary>
	public class Helper
	{
		#region Class Members

		private static string _lastLoadFolder = string.Empty;
		private static string _lastSaveFolder = string.Empty;

		#endregion

		#region Methods

		public static string LastLoadFolder
		{
			get { return _lastLoadFolder; }
			set { _lastLoadFolder = value; }
		}

		public static string LastSaveFolder
		{
			get { return _lastSaveFolder; }
			set { _lastSaveFolder = value; }
		}

		/// <summary>
		/// Matches display names and short names, ignoring case, and returns the display name the
		/// wizards list; an unknown name gives "Unicode (UTF-8)".
		/// </summary>
		public static string GetEncodingName(string name)
		{
			foreach (EncodingInfo ei in Encoding.GetEncodings())
			{
				if (string.Compare(ei.DisplayName, name, true) == 0 || string.Compare(ei.Name, name, true) == 0)
					return ei.DisplayName;
			}
			return "Unicode (UTF-8)";
		}

		/// <summary>
		/// Uses the same matching as GetEncodingName; an unknown name gives UTF-8.
		/// </summary>
		public static Encoding GetEncoding(string name)
		{
			foreach (EncodingInfo ei in Encoding.GetEncodings())
			{
				if (string.Compare(ei.DisplayName, name, true) == 0 || string.Compare(ei.Name, name, true) == 0)
					return ei.GetEncoding();
			}
			return Encoding.GetEncoding("UTF-8");
		}

		public static string GetRecordSeparator(RecordSeparators separator)
		{
			return separator == RecordSeparators.Unix ? "\n" : separator == RecordSeparators.Mac ? "\r" : "\r\n";
		}

		/// <summary>
		/// The header line of a delimited file: the qualified column names, without a record separator.
		/// </summary>
		public static string CSVCreateHeader(DataTable table, TextWriteProperties properties)
		{
			string[] names = new string[table.Columns.Count];
			for (int i = 0; i < names.Length; i++)
				names[i] = Qualify(table.Columns[i].ColumnName, properties.TextQualifier);
			return string.Join(properties.FieldDelimiter, names);
		}

		/// <summary>
		/// One record without its separator. Dates take DateFormat and nulls are empty. Delimited
		/// text values are qualified, with the qualifier doubled inside them; fixed width values
		/// are padded or cut to the schema's lengths.
		/// </summary>
		public static string FormatRow(DataRow row, TextWriteProperties properties)
		{
			StringBuilder record = new StringBuilder();
			for (int i = 0; i < row.Table.Columns.Count; i++)
			{
				object value = row[i];
				string text = value is DateTime ? ((DateTime)value).ToString(properties.DateFormat) : value.ToString();
				if (properties.FileType == FileTypes.Fixed)
				{
					int length = properties.Schema.Columns[i].Length;
					record.Append(length < 0 ? text : text.PadRight(length).Substring(0, length));
				}
				else
				{
					if (i > 0)
						record.Append(properties.FieldDelimiter);
					record.Append(value is string ? Qualify(text, properties.TextQualifier) : text);
				}
			}
			return record.ToString();
		}

		private static string Qualify(string text, string qualifier)
		{
			return qualifier == "" ? text : qualifier + text.Replace(qualifier, qualifier + qualifier) + qualifier;
		}

		/// <summary>
		/// The next record without its separator, or null at the end of the file. In delimited
		/// files a qualified field may hold separators, so lines are joined until its qualifiers pair up.
		/// </summary>
		public static string ReadNextRecord(StreamReader reader, TextReadProperties properties)
		{
			string record = ReadLine(reader, properties);
			string qualifier = properties.TextQualifier;
			while (record != null && properties.FileType == FileTypes.Delimited && qualifier != ""
				&& (record.Length - record.Replace(qualifier, "").Length) / qualifier.Length % 2 == 1)
			{
				string next = ReadLine(reader, properties);
				if (next == null)
					break;
				record += GetRecordSeparator(properties.RecordSeparator) + next;
			}
			return record;
		}

		private static string ReadLine(StreamReader reader, TextReadProperties properties)
		{
			string separator = GetRecordSeparator(properties.RecordSeparator);
			StringBuilder line = new StringBuilder();
			for (int c = reader.Read(); c > -1; c = reader.Read())
			{
				line.Append((char)c);
				if (c == separator[separator.Length - 1] && line.Length >= separator.Length
					&& line.ToString(line.Length - separator.Length, separator.Length) == separator)
					return line.ToString(0, line.Length - separator.Length);
			}
			return line.Length > 0 ? line.ToString() : null;
		}

		/// <summary>
		/// Splits a delimited record into its fields, removing qualifiers; a doubled qualifier
		/// inside a qualified field stands for one.
		/// </summary>
		public static string[] GetFields(string record, TextReadProperties properties)
		{
			string delimiter = properties.FieldDelimiter;
			string qualifier = properties.TextQualifier;
			List<string> fields = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < record.Length; )
			{
				if (At(record, i, qualifier))
				{
					i += qualifier.Length;
					if (quoted && At(record, i, qualifier))
					{
						field.Append(qualifier);
						i += qualifier.Length;
					}
					else
						quoted = !quoted;
				}
				else if (!quoted && At(record, i, delimiter))
				{
					fields.Add(field.ToString());
					field.Length = 0;
					i += delimiter.Length;
				}
				else
					field.Append(record[i++]);
			}
			fields.Add(field.ToString());
			return fields.ToArray();
		}

		private static bool At(string text, int index, string part)
		{
			return part != "" && index + part.Length <= text.Length && string.CompareOrdinal(text, index, part, 0, part.Length) == 0;
		}

		/// <summary>
		/// Up to count non-empty records from the start of the file; none when it does not exist.
		/// </summary>
		private static List<string> ReadSample(TextReadProperties properties, int count)
		{
			List<string> records = new List<string>();
			if (!File.Exists(properties.Filename))
				return records;
			using (StreamReader reader = new StreamReader(properties.Filename, GetEncoding(properties.Encoding), true))
			{
				for (string record = ReadNextRecord(reader, properties); record != null && records.Count < count; record = ReadNextRecord(reader, properties))
				{
					if (record.Length > 0)
						records.Add(record);
				}
			}
			return records;
		}

		/// <summary>
		/// One text column per record of the file, for files that hold one record each, a line per column.
		/// </summary>
		private static SchemaTable GetSchemaVertical(TextReadProperties properties)
		{
			SchemaTable schema = new SchemaTable();
			foreach (string record in ReadSample(properties, int.MaxValue))
				schema.Columns.Add(new SchemaColumn("Column" + (schema.Columns.Count + 1), typeof(string)));
			return schema;
		}

		/// <summary>
		/// Text columns for the most fields found in the first 100 records, named by the header
		/// row when there is one (empty or repeated names become "ColumnN").
		/// </summary>
		public static SchemaTable GetSchemaDelimited(TextReadProperties properties)
		{
			if (properties.MultipleFiles && properties.VerticalRecords)
				return GetSchemaVertical(properties);

			List<string> records = ReadSample(properties, 100);
			string[] names = properties.FirstRowHeaders && records.Count > 0 ? GetFields(records[0], properties) : new string[0];
			int count = names.Length;
			foreach (string record in records)
				count = Math.Max(count, GetFields(record, properties).Length);

			SchemaTable schema = new SchemaTable();
			for (int i = 0; i < count; i++)
			{
				string name = i < names.Length ? names[i].Trim() : "";
				if (name == "" || schema.Columns.Contains(name))
					name = "Column" + (i + 1);
				schema.Columns.Add(new SchemaColumn(name, typeof(string)));
			}
			return schema;
		}

		/// <summary>
		/// Fields of the first 100 lines: a field starts wherever a position that is blank on
		/// every line is followed by one that is not; the last field takes the rest of the line.
		/// </summary>
		public static SchemaTable GetSchemaFixed(TextReadProperties properties)
		{
			if (properties.MultipleFiles && properties.VerticalRecords)
				return GetSchemaVertical(properties);

			List<string> records = ReadSample(properties, 100);
			int width = 0;
			foreach (string record in records)
				width = Math.Max(width, record.Length);
			bool[] blank = new bool[width];
			for (int i = 0; i < width; i++)
			{
				blank[i] = true;
				foreach (string record in records)
					blank[i] &= i >= record.Length || record[i] == ' ';
			}

			SchemaTable schema = new SchemaTable();
			int start = 0;
			for (int i = 1; i < width; i++)
			{
				if (blank[i - 1] && !blank[i])
				{
					schema.Columns.Add(new SchemaColumn("Column" + (schema.Columns.Count + 1), typeof(string), i - start));
					start = i;
				}
			}
			schema.Columns.Add(new SchemaColumn("Column" + (schema.Columns.Count + 1), typeof(string), -1));
			return schema;
		}

		/// <summary>
		/// Returns a copy of the properties with the record separator, qualifier, file type,
		/// delimiter, header row and schema worked out from the start of the file. A delimiter
		/// (comma, semicolon or tab) is taken when it splits the first 20 records into the same number of
		/// fields, the most fields winning; with none the file is fixed width. The first row is a
		/// header when its fields are filled, different and not numbers.
		/// </summary>
		public static object AutoDetect(TextReadProperties properties)
		{
			TextReadProperties detected = (TextReadProperties)properties.Clone();
			char[] buffer = new char[8192];
			string text;
			using (StreamReader reader = new StreamReader(properties.Filename, GetEncoding(properties.Encoding), true))
				text = new string(buffer, 0, reader.Read(buffer, 0, buffer.Length));

			detected.RecordSeparator = text.Contains("\r\n") ? RecordSeparators.Windows : text.Contains("\n") ? RecordSeparators.Unix : text.Contains("\r") ? RecordSeparators.Mac : detected.RecordSeparator;
			detected.TextQualifier = !text.Contains("\"") && (text.StartsWith("'") || text.Contains("\n'") || text.Contains("\r'")) ? "'" : "\"";
			detected.FileType = FileTypes.Delimited;
			List<string> lines = null;
			string found = null;
			int best = 1;
			foreach (string delimiter in new string[] { ",", ";", "\t" })
			{
				detected.FieldDelimiter = delimiter;
				List<string> records = ReadSample(detected, 20);
				int count = records.Count > 0 ? GetFields(records[0], detected).Length : 0;
				foreach (string record in records)
					count = GetFields(record, detected).Length == count ? count : 0;
				if (count > best)
				{
					best = count;
					found = delimiter;
					lines = records;
				}
			}
			detected.FileType = found == null ? FileTypes.Fixed : FileTypes.Delimited;
			detected.FieldDelimiter = found ?? properties.FieldDelimiter;

			detected.FirstRowHeaders = found != null && lines.Count > 1;
			if (detected.FirstRowHeaders)
			{
				string[] fields = GetFields(lines[0], detected);
				double number;
				for (int i = 0; i < fields.Length; i++)
					detected.FirstRowHeaders &= fields[i].Trim() != "" && Array.IndexOf(fields, fields[i]) == i && !double.TryParse(fields[i], out number);
			}

			detected.Schema = detected.FileType == FileTypes.Delimited ? GetSchemaDelimited(detected) : GetSchemaFixed(detected);
			return detected;
		}

		#endregion
	}
}
