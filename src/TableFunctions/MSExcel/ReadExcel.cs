/*
 * Reads rows from an Excel workbook over OleDb and puts them on the single output as DataTables,
 * either all at once through Execute or in batches. On its first call BatchExecute opens the
 * connection, builds the select command and the table shape, and starts the reader. It keeps these
 * in fields so that later calls continue from the reader's current row. BatchEnd closes the reader
 * and connection and clears the fields, so the next run opens the workbook again. The static
 * constructor loads the icon once, and every instance shares its index.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using static Vallerio.DataSlave.Runtime;

namespace Vallerio.DataSlave.TableFunctions.MSExcel
{
	/// <summary>
	/// Reads a worksheet, a cell range, a named range or an SQL statement of an Excel workbook in
	/// batches and puts each batch on the first output as a DataTable.
	/// </summary>
	public class ReadExcel : BatchImportTableFunction, IAddIn
	{
		/// <summary>
		/// Index into the icon cache, set once by the static constructor and copied to each
		/// instance.
		/// </summary>
		private static int _iconIndex;
		/// <summary>
		/// Empty table whose columns match the select command; each batch clones it.
		/// </summary>
		private DataTable _tableSchema;
		private OleDbCommand _cmdSelect;
		/// <summary>
		/// Null means no read is in progress, which tells BatchExecute to open the workbook.
		/// </summary>
		private OleDbDataReader _reader;
		private OleDbConnection _connection;

		static ReadExcel()
		{
			// Picks the XP-style icon resource when IconCache reports XP or later.
			string name = "Vallerio.DataSlave.TableFunctions.MSExcel.msexcel_read" + (IconCache.IsXPorLater ? "_xp.ico" : ".ico");
			Icon icon16 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(name), 16, 16);
			Icon icon32 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(name), 32, 32);
			Icon icon48 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(name), 48, 48);
			// The three sizes of the same resource are registered together under one index.
			_iconIndex = IconCache.AddIcons(icon16, icon32, icon48);
		}

		public ReadExcel()
		{
			Properties = new ReadExcelProperties();
			// This is Outputs[0], which BatchExecute sets to each batch's table.
			Outputs.Add(new FunctionOutput("Records Read", "Records successfully read from the configured MS Excel Workbook."));
			IconIndex = _iconIndex;
		}

		#region IAddIn Members
		public Guid AddInGuid { get { return new Guid("{6B2D8E41-5A37-4F0C-A9D2-0E7C3B15F964}"); } }
		public string AddInName { get { return "Read MS Excel"; } }
		public string AddInDescription { get { return "Reads records from a Microsoft Excel Workbook."; } }
		public string AddInAuthor { get { return "Vallerio Software Ltd."; } }
		public string AddInVersion
		{
			get
			{
				Version v = Assembly.GetExecutingAssembly().GetName().Version;
				// Only major and minor are reported, so version 2.1.x.x gives "2.1".
				return v.Major + "." + v.Minor;
			}
		}
		#endregion

		public override string HelpKeyword { get { return "Using_DB\\UD_MSExcel_Read.htm"; } }

		/// <summary>
		/// The wizard edits a copy, so Cancel leaves the current settings unchanged.
		/// </summary>
		protected override bool ShowPropertyPage()
		{
			bool result = false;
			ReadExcelPropertiesWizard wizard = new ReadExcelPropertiesWizard();
			wizard.Text = Name + " Properties";
			wizard.Properties = Properties.Clone();
			if (wizard.ShowDialog() == DialogResult.OK)
			{
				Properties = wizard.Properties as Properties;
				result = true;
			}
			wizard.Dispose();
			return result;
		}

		public override bool Execute(OutputStream output)
		{
			BatchStart(output);
			// A batch size of 0 reads every row in this one call.
			bool result = BatchExecute(0, output);
			BatchEnd(output);
			return result;
		}

		/// <summary>
		/// Opens the workbook on the first batch and reads up to batchSize rows (0: all) from the
		/// same reader on each call, until BatchEnd.
		/// </summary>
		public override bool BatchExecute(int batchSize, OutputStream output)
		{
			bool result = true;
			ReadExcelProperties properties = Properties as ReadExcelProperties;
			try
			{
				// Checked on every call, before any connection is opened, so BatchEnd may later
				// run with nothing open.
				if (properties.Workbook == "")
				{
					ErrorDescription = "No workbook specified";
					return false;
				}
				if (_reader == null)
				{
					_connection = Helper.GetConnection(properties);
					_connection.Open();
					_cmdSelect = Helper.BuildSelectCommand(properties, _connection);
					_tableSchema = DataHelper.CreateDataTable(_cmdSelect, "RecordsRead");
					_reader = _cmdSelect.ExecuteReader();
					// The progress count starts only when the reader opens, so ObjectsProcessed
					// keeps growing across batches.
					BeginProcessing(0);
				}

				// Clone copies the columns but no rows, so each batch's table holds only its own
				// rows.
				DataTable outputTable = _tableSchema.Clone();
				// One buffer sized to the reader's columns is refilled for every row.
				object[] values = new object[_reader.FieldCount];
				outputTable.BeginLoadData();
				OnExecutionStarted(0);
				while ((batchSize == 0 || outputTable.Rows.Count < batchSize) && !StopProcessing)
				{
					if (!_reader.Read())
					{
						// The rows read so far in this batch are still put on the output below.
						BatchDataExhausted = true;
						break;
					}
					_reader.GetValues(values);
					// With true, each loaded row is accepted and left Unchanged.
					outputTable.LoadDataRow(values, true);
					UpdateProcessing();
				}
				outputTable.EndLoadData();
				Outputs[0].Value = outputTable;
			}
			catch (Exception ex)
			{
				result = false;
				// Line breaks are removed so the message fits on one line.
				ErrorDescription = ex.Message.Replace("\r\n", " ");
			}
			finally
			{
				// Runs on failure too, so BatchRecordsRead always holds the total rows read over
				// all batches.
				BatchRecordsRead = ObjectsProcessed;
				// Prints this batch's count. For example, batch size 100 with 250 rows read in
				// total gives 250 % 100 = 50, a total of 200 gives 100, and batch size 0 prints
				// the total.
				if (output != null)
					output.WriteLine((batchSize == 0 || ObjectsProcessed % batchSize == 0 ? (batchSize == 0 ? ObjectsProcessed : batchSize) : ObjectsProcessed % batchSize) + " records read.");
			}
			return result;
		}

		public override int BatchEnd(OutputStream output)
		{
			base.BatchEnd(output);
			EndProcessing();
			// The null checks cover runs where BatchExecute returned before opening anything.
			if (_reader != null)
				_reader.Close();
			if (_connection != null)
				_connection.Close();
			// Clearing the reader makes the next BatchExecute reopen the workbook.
			_reader = null;
			_cmdSelect = null;
			_connection = null;
			return BatchRecordsRead;
		}
	}
}
