/*
 * Stores an integer disposition for each data row, keyed on the schema's key columns or on all
 * columns when there are no keys. Entries live in an in-memory DataTable whose columns copy that
 * schema plus an int _Disposition column. Lookups build a DataTable.Select format string once per
 * schema, fill it with the row's escaped values, and then compare byte-array columns by hand. A
 * row with no entry reads as 0, the same value as Disposition.Default, and setting 0 on an
 * existing entry removes it. The schema and entries round-trip through Schema and RowDispositions
 * XML elements.
 */
using System;
using System.Text;
using System.Data;
using System.Globalization;
using System.Xml;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.Mapping
{
	/// <summary>
	/// A class that holds a disposition in the State engine.
	/// </summary>
	public class Disposition
	{
		#region Private variables...
		private int _iconIndex;
		private string _name;
		private string _description;
		private int _value;
		#endregion
		
        #region Initialisation...
        public Disposition(int value, int iconIndex, string name, string description)
        {
            _value = value;
            _iconIndex = iconIndex;
            this._name = name;
            this._description = description;
        }
        #endregion

        #region Public properties...
        public int Value
        {
            get
            {
                return this._value;
            }
        }

        public int IconIndex
        {
            get
            {
                return this._iconIndex;
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }
        }

        public string Description
        {
            get
            {
                return this._description;
            }
        }

        /// <summary>
        /// Each read builds a new instance; its value 0 is what GetDisposition returns for rows
        /// with no stored entry.
        /// </summary>
        public static Disposition Default
        {
            get
            {
                return new Disposition(0, 0, "Default",
                    "The function determines the outcome for the record/s");
            }
        }

		#endregion

	}


	/// <summary>
	/// A class that holds row dispositions in a schema for a table.
	/// </summary>
	public class DispositionManager
	{
		#region Private constants...
		private const string TABLE_NAME = "Dispositions";
		/// <summary>
		/// This column is appended after the schema columns, so in every stored row the disposition
		/// is the last value.
		/// </summary>
		private const string COLUMN_NAME = "_Disposition";
		#endregion

		#region Private variables...
		private DataTable _dispositions;
		private SchemaColumns _schema;
		/// <summary>
		/// Cached Select format string with {n} placeholders; an empty string means it is not built
		/// yet, and it is reset whenever the schema changes.
		/// </summary>
		private string _filter;
		#endregion
		
		#region Initialisation...
		public DispositionManager()
		{
			this._dispositions = new DataTable(TABLE_NAME);
            this._schema = new SchemaColumns();
            this._filter = string.Empty;
		}
		#endregion
		
		#region Private methods...
		/// <summary>
		/// Returns early when the new schema is identical to the current one, so existing entries
		/// survive reapplying the same schema. Otherwise it drops all entries and the cached
		/// filter, then rebuilds the table from the schema plus the disposition column.
		/// </summary>
		private void SetSchema(SchemaColumns schema)
		{
			if (schema.AreIdentical(this._schema, true))
				return;

            this.Clear();
            this._schema = schema;
			this._filter = string.Empty;

			this._dispositions = DataHelper.CreateTable(new SchemaTable(this._schema), TABLE_NAME);
			this._dispositions.Columns.Add(COLUMN_NAME, typeof(int));
			this._dispositions.AcceptChanges();
		}
		
		/// <summary>
		/// Returns the stored entry whose schema columns equal the row's values, or null when there
		/// is no schema, the row is null, nothing matches, or any step throws (for example, a
		/// schema column missing from the row).
		/// </summary>
		private DataRow Find(DataRow row)
		{
            if (this._schema.Count == 0 || row == null)
				return null;

			try
			{
                // See if we have already built the filter...
                if (this._filter == string.Empty)
                {
                    StringBuilder filter = new StringBuilder();
                    int columnIndex = 0;

                    foreach (SchemaColumn column in this._schema)
                    {
                        if (columnIndex > 0)
                            filter.Append(" AND ");

                        // Byte-array columns cannot be compared in a Select expression, so they
                        // contribute the literal "true" and are checked afterwards by
                        // BinaryKeysMatch.
                        if (column.DataType != typeof(byte[]))
                            filter.Append("[" + column.Name + "] = ");

                        // Example: a schema of Id int, Name string and When DateTime yields "[Id]
                        // = {0} AND [Name] = '{1}' AND [When] = #{2}#".
                        if (column.DataType == typeof(DateTime))
                            filter.Append("#{" + columnIndex.ToString() + "}#");
                        else if (column.DataType == typeof(string) || column.DataType == typeof(Guid))
                            filter.Append("'{" + columnIndex.ToString() + "}'");
                        else if (column.DataType == typeof(byte[]))
                            filter.Append("true");
                        else
                            filter.Append("{" + columnIndex.ToString() + "}");

                        columnIndex++;
                    }

                    this._filter = filter.ToString();
                }

				// Build the values from the row...
				string sql = this._filter;
				int index = 0;
                object[] values = new object[this._schema.Count];

				foreach (SchemaColumn column in this._schema)
				{
					// Build the filter bit...
					if (row[column.Name] == DBNull.Value)
					{
						/* The SQL is: 
						 * 
						 * expr [Not] Is Null 
						 * 
						 * So, we go from = 'x' (or = #x#, or = x) for a TSQL rule to: 
						 * 
						 * is null
						 * 
						 * which is right for SQL. */
						sql = sql.Replace("= '{" + index.ToString() + "}'", "is null");
						sql = sql.Replace("= #{" + index.ToString() + "}#", "is null");
						sql = sql.Replace("= {" + index.ToString() + "}", "is null");
						
						values[index++] = DBNull.Value;
					}
					else
					{
						/* Look for the particular types supported
						 * Dates and Strings are special cases. */
						if (row[column.Name] is DateTime)
						{
							// Dates use a culture-independent format with seven fractional digits,
							// which is full tick precision, so the #...# literal can match the
							// stored value exactly.
							values[index++] = ((DateTime) row[column.Name]).ToString("dd MMM yyyy HH:mm:ss.fffffff", CultureInfo.InvariantCulture).Replace("'", "''");
						}
						else
						{
							// Single quotes are doubled so that a string value cannot close the
							// '...' literal early.
							values[index++] = row[column.Name].ToString().Replace("'", "''");
						}
					}
				}

				// Because binary columns were reduced to "true", Select can return several
				// candidates; the first one whose byte arrays also match is chosen.
				DataRow[] foundRows = this._dispositions.Select(string.Format(sql, values));
				
				foreach (DataRow foundRow in foundRows)
				{
					if (this.BinaryKeysMatch(foundRow, row))
						return foundRow;
				}

				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Compares only byte-array columns, byte by byte. Two nulls (DBNull casts to null here)
		/// count as equal, one null counts as a mismatch, and a schema with no binary columns
		/// always matches.
		/// </summary>
		private bool BinaryKeysMatch(DataRow stored, DataRow row)
		{
			foreach (SchemaColumn column in this._schema)
			{
				if (column.DataType != typeof(byte[]))
					continue;

				byte[] a = stored[column.Name] as byte[];
				byte[] b = row[column.Name] as byte[];
				if (a == null || b == null)
				{
					if (a != b)
						return false;
					continue;
				}
				if (a.Length != b.Length)
					return false;
				for (int i = 0; i < a.Length; i++)
				{
					if (a[i] != b[i])
						return false;
				}
			}
			return true;
		}
		#endregion

		#region Public methods...
        public void Clear()
        {
            // Removes all entries but keeps the schema and the cached filter.
            this._dispositions.Clear();
        }

        public void Clear(DataRow row)
        {
            DataRow dispositionRow = this.Find(row);
            if (dispositionRow != null)
            {
                try
                {
                    // AcceptChanges commits the deletion so the row leaves the table instead of
                    // remaining marked Deleted; any failure is ignored.
                    dispositionRow.Delete();
                    this._dispositions.AcceptChanges();
                }
                catch (Exception)
                {
                }
            }
        }

		/// <summary>
		/// Returns 0 both when no entry exists and when the stored value cannot be read as an int.
		/// </summary>
		public int GetDisposition(DataRow row)
		{
			// Find it...
			DataRow dispositionRow = this.Find(row);

			// Default
			if (dispositionRow == null)
				return 0;

			// Return the disposition...
			try
			{
				return (int) dispositionRow[COLUMN_NAME];
			}
			catch (Exception)
			{
				return 0;
			}
		}

		public void SetDisposition(DataRow row, int disposition)
		{
			// Find it...
			DataRow dispositionRow = this.Find(row);

			try
			{
				if (dispositionRow == null)
				{
					// Add a new one for this row value...
					int index = 0;
                    // Values follow the schema order, with the disposition in the extra final
                    // slot, matching the column layout that SetSchema builds.
                    object[] values = new object[this._schema.Count + 1];

					foreach (SchemaColumn column in this._schema)
					{
						values[index++] = row[column.Name];
					}
					values[this._schema.Count] = disposition;

					this._dispositions.Rows.Add(values);
					this._dispositions.AcceptChanges();
				}
				else
				{
					// Zero on an existing entry removes it; Clear(row) runs Find again to locate
					// it.
					if (disposition == 0)
						// Clear it...
						this.Clear(row);
					else
					{
						// Update it...
						dispositionRow[COLUMN_NAME] = disposition;
						this._dispositions.AcceptChanges();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Derives the schema from the table's columns through DataHelper, then applies the
		/// key-or-all-columns choice.
		/// </summary>
		public void SetSchema(DataTable table)
		{
			this.SetSchema(DataHelper.CreateSchema(table));
		}
		
		public void SetSchema(SchemaTable schema)
		{
			// Tables without key columns are matched on every column value.
			if (schema.KeyColumns.Count > 0)
				this.SetSchema(schema.KeyColumns);
			else
				this.SetSchema(schema.Columns);
		}
		
		/// <summary>
		/// Writes the Schema element only when it has content. Each entry becomes a RowDisposition
		/// element with one child per non-null column, named after the column and holding the
		/// value's ToString text; omitted nulls are read back as DBNull.
		/// </summary>
		public void SaveToXmlNode(XmlNode node)
		{
			// Save the schema...
			XmlNode schemaNode = node.OwnerDocument.CreateElement("Schema");
			this._schema.SaveToXmlNode(schemaNode);
			if (schemaNode.HasChildNodes)
				node.AppendChild(schemaNode);

			// Save the row dispositions...
			XmlNode dispositionsNode = node.OwnerDocument.CreateElement("RowDispositions");
            foreach (DataRow row in this._dispositions.Rows)
            {
                XmlNode rowNode = node.OwnerDocument.CreateElement("RowDisposition");

                foreach (DataColumn column in this._dispositions.Columns)
                {
                    if (row[column.ColumnName] != DBNull.Value)
                    {
                        XmlNode columnNode = node.OwnerDocument.CreateElement(column.ColumnName);
                        columnNode.AppendChild(node.OwnerDocument.CreateTextNode(row[column.ColumnName].ToString()));
                        rowNode.AppendChild(columnNode);
                    }
                }
                dispositionsNode.AppendChild(rowNode);
            }
			if (dispositionsNode.HasChildNodes)
				node.AppendChild(dispositionsNode);
		}

		public void LoadFromXmlNode(XmlNode node)
		{
			// Load the schema...
			XmlNode schemaNode = node.SelectSingleNode("Schema");
			// The schema is applied first so the table has the right columns before rows are
			// added. If the schema is identical to the current one, existing entries are kept and
			// the loaded rows are appended to them.
			if (schemaNode != null)
			{
                SchemaColumns columns = new SchemaColumns();
                columns.LoadFromXmlNode(schemaNode);
                this.SetSchema(columns);
			}

			// Load the dispositions...
			XmlNode dispositionsNode = node.SelectSingleNode("RowDispositions");
			if (dispositionsNode != null)
			{
				XmlNodeList dispositions = dispositionsNode.SelectNodes("RowDisposition");

				foreach (XmlNode dispositionNode in dispositions)
				{
					try
					{
						DataRow row = this._dispositions.NewRow();
						
						foreach (DataColumn column in this._dispositions.Columns)
						{
							XmlNode dispositionValue = dispositionNode.SelectSingleNode(column.ColumnName);
							if (dispositionValue == null)
								row[column.ColumnName] = DBNull.Value;
							else
							{
								object columnValue = DBNull.Value;
								try 
								{
									// Text is converted to the column's type; if conversion fails,
									// the value is stored as DBNull.
									columnValue = Convert.ChangeType(dispositionValue.FirstChild.Value, column.DataType);
								} 
								catch {}
								row[column.ColumnName] = columnValue;
							}
						}
						
						// A row that cannot be built or added is skipped silently, and the
						// remaining rows still load.
						this._dispositions.Rows.Add(row);
					}
					catch (Exception)
					{
					}
				}
			}
		}
		#endregion
	}
}
