using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.Common
{
	/// <summary>
	/// Conversions between DataTables and schemas, and other table helpers.
	/// </summary>
	public static class DataHelper
	{
		// Schemas and tables
		/// <summary>
		/// An empty table with the schema's columns, text lengths and primary key.
		/// </summary>
		public static DataTable CreateTable(SchemaTable schema, string tableName)
		{
			DataTable table = new DataTable(tableName);
			UpdateTableWithSchema(table, schema);
			return table;
		}

		/// <summary>
		/// The schema of a table; primary key columns are marked IsKey.
		/// </summary>
		public static SchemaTable CreateSchema(DataTable table)
		{
			SchemaTable schema = new SchemaTable(table.TableName);
			foreach (DataColumn column in table.Columns)
				schema.Columns.Add(new SchemaColumn(column.ColumnName, column.DataType, column.MaxLength, Array.IndexOf(table.PrimaryKey, column) >= 0));
			return schema;
		}

		/// <summary>
		/// Makes the table's columns follow the schema: columns not in the schema are dropped, missing
		/// ones added, all put in schema order, and the keys become the primary key. A column whose
		/// type changed keeps the values that convert; the others become null.
		/// </summary>
		public static void UpdateTableWithSchema(DataTable table, SchemaTable schema)
		{
			table.PrimaryKey = new DataColumn[0];
			for (int i = table.Columns.Count - 1; i >= 0; i--)
			{
				if (!schema.Columns.Contains(table.Columns[i].ColumnName))
					table.Columns.RemoveAt(i);
			}

			ArrayList keys = new ArrayList();
			for (int i = 0; i < schema.Columns.Count; i++)
			{
				SchemaColumn schemaColumn = schema.Columns[i];
				DataColumn column = table.Columns[schemaColumn.Name];
				if (column != null && column.DataType != schemaColumn.DataType)
				{
					DataColumn old = column;
					column = table.Columns.Add(Guid.NewGuid().ToString(), schemaColumn.DataType);
					foreach (DataRow row in table.Rows)
					{
						try
						{
							row[column] = Convert.ChangeType(row[old], schemaColumn.DataType);
						}
						catch
						{
						}
					}
					table.Columns.Remove(old);
					column.ColumnName = schemaColumn.Name;
				}
				else if (column == null)
					column = table.Columns.Add(schemaColumn.Name, schemaColumn.DataType);

				if (column.DataType == typeof(string))
					column.MaxLength = schemaColumn.Length > 0 ? schemaColumn.Length : -1;
				column.SetOrdinal(i);
				if (schemaColumn.IsKey)
					keys.Add(column);
			}
			table.PrimaryKey = (DataColumn[])keys.ToArray(typeof(DataColumn));
		}

		/// <summary>
		/// A new column with the same name, type and text length, for another table.
		/// </summary>
		public static DataColumn CopyColumn(DataColumn column)
		{
			DataColumn copy = new DataColumn(column.ColumnName, column.DataType);
			copy.MaxLength = column.MaxLength;
			return copy;
		}

		// Names
		/// <summary>
		/// True when the name holds only letters, digits and underscores, so it needs no brackets.
		/// </summary>
		public static bool IsSafeName(string name)
		{
			return Regex.IsMatch(name, @"^\w+$");
		}
	}
}
