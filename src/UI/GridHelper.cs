using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Vallerio.DataSlave.UI.Controls;

namespace Vallerio.DataSlave.UI
{
	/// <summary>
	/// Gives data grids the application's look.
	/// </summary>
	public static class GridHelper
	{
		public static void ApplyApplicationStyle(DataGrid grid)
		{
			ApplyApplicationStyle(grid, 50, true);
		}

		public static void ApplyApplicationStyle(DataGrid grid, int rowsToMeasure)
		{
			ApplyApplicationStyle(grid, rowsToMeasure, false);
		}

		/// <summary>
		/// Colours the grid from the Theme and, for a DataTable or DataView source, gives it a
		/// table style whose first column is a DataGridIconTextColumn. With autoSize each column
		/// is as wide as its caption and its widest value in the first rowsToMeasure rows.
		/// </summary>
		public static void ApplyApplicationStyle(DataGrid grid, int rowsToMeasure, bool autoSize)
		{
			grid.BackgroundColor = Theme.DataGridBackground;
			grid.GridLineColor = Theme.DataGridLines;
			grid.HeaderBackColor = Theme.DataGridHeaderBackground;
			grid.HeaderForeColor = Theme.DataGridHeaderForeground;
			grid.BackColor = Theme.DataGridCellBackground;
			grid.AlternatingBackColor = Theme.DataGridCellBackgroundAlternating;
			grid.ForeColor = Theme.DataGridCellForeground;
			grid.SelectionBackColor = Theme.Highlight;
			grid.SelectionForeColor = Theme.HighlightText;
			grid.FlatMode = Theme.DataGridFlat;
			DataTable table = grid.DataSource as DataTable;
			if (table == null && grid.DataSource is DataView)
				table = ((DataView)grid.DataSource).Table;
			if (table == null)
				return;
			// An existing style keeps its columns, so icon settings made on them survive.
			DataGridTableStyle style = grid.TableStyles.Contains(table.TableName) ? grid.TableStyles[table.TableName] : null;
			// A style made for other columns (a preview whose columns changed) is made again.
			for (int c = 0; style != null && c < table.Columns.Count; c++)
				style = style.GridColumnStyles.Count == table.Columns.Count && style.GridColumnStyles[c].MappingName == table.Columns[c].ColumnName ? style : null;
			if (style == null)
			{
				style = new DataGridTableStyle();
				style.MappingName = table.TableName;
				for (int c = 0; c < table.Columns.Count; c++)
				{
					DataGridTextBoxColumn column = c == 0 ? new DataGridIconTextColumn() : new DataGridTextBoxColumn();
					column.MappingName = table.Columns[c].ColumnName;
					column.HeaderText = table.Columns[c].ColumnName;
					column.NullText = string.Empty;
					style.GridColumnStyles.Add(column);
				}
				grid.TableStyles.Clear();
				grid.TableStyles.Add(style);
			}
			style.BackColor = grid.BackColor;
			style.AlternatingBackColor = grid.AlternatingBackColor;
			style.ForeColor = grid.ForeColor;
			style.GridLineColor = grid.GridLineColor;
			style.HeaderBackColor = grid.HeaderBackColor;
			style.HeaderForeColor = grid.HeaderForeColor;
			style.SelectionBackColor = grid.SelectionBackColor;
			style.SelectionForeColor = grid.SelectionForeColor;
			if (!autoSize)
				return;
			using (Graphics g = grid.CreateGraphics())
			{
				for (int c = 0; c < style.GridColumnStyles.Count; c++)
				{
					DataGridColumnStyle column = style.GridColumnStyles[c];
					float width = g.MeasureString(column.HeaderText, grid.HeaderFont).Width;
					for (int r = 0; r < table.Rows.Count && r < rowsToMeasure; r++)
						width = Math.Max(width, g.MeasureString(Runtime.ValueToString(table.Rows[r][column.MappingName]), grid.Font).Width);
					// Room for the icon of the first column and the cell margins.
					column.Width = (int)width + (c == 0 ? 26 : 8);
				}
			}
		}
	}
}
