/*
 * Reads rows from an OLE DB source into DataTables, either in one go or in batches. The first
 * BatchExecute call opens a connection, builds the select command, captures an empty schema table
 * and opens a reader; later calls continue from the same reader until the data runs out. Each
 * batch fills a fresh copy of the schema table and puts it in the first output. BatchEnd closes
 * the reader, command and connection, so the next run starts over.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using static Vallerio.DataSlave.Runtime;

namespace Vallerio.DataSlave.TableFunctions.OleDb
{
	public class OleDbRead : BatchImportTableFunction, IAddIn
	{
        private static int _iconIndex;
		private System.Data.DataTable _tableSchema = null;
		private OleDbCommand _cmdSelect;
		private OleDbDataReader _reader;
        private OleDbConnection _connection;

        /// <summary>
        /// The icon is loaded from an embedded resource at 16, 32 and 48 pixels once per type, and
        /// every instance shares the resulting cache index.
        /// </summary>
        static OleDbRead()
        {
            string resourceName = "Vallerio.DataSlave.TableFunctions.OleDb.oledb_read" + (IconCache.IsXPorLater ? "_xp.ico" : ".ico");
            Icon iconSmall = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName), 16, 16);
            Icon largeIcon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName), 32, 32);
            Icon xlargeIcon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName), 48, 48);
            _iconIndex = IconCache.AddIcons(iconSmall, largeIcon, xlargeIcon);
        }

		#region IAddIn Members

		// identity members
		public Guid AddInGuid { get {return new Guid("{F7A4E2AA-600A-48b4-8ED1-C5F98BDC9894}");}}
		public string AddInName { get {return "Read OLE DB";}}
		public string AddInDescription { get {return "Reads records from an OLE DB data source.";}}
		public string AddInAuthor { get {return "Vallerio Software Ltd.";}}
		public string AddInVersion
		{
			get
			{
				Version v = Assembly.GetExecutingAssembly().GetName().Version;
				return v.Major + "." + v.Minor;
			}
		}
		public override string HelpKeyword {get{return "Using_DB\\UD_Read_OLEDB.htm";}}

		#endregion

		public OleDbRead()
		{
			this.Properties = new OleDbReadProperties();
			this.Outputs.Add(new FunctionOutput("Records Read", "Records successfully read from the configured OLE DB data source."));
		    this.IconIndex = _iconIndex;
        }

		protected override bool ShowPropertyPage()
		{
			bool bResult = false;
			
			OleDbReadPropertiesWizard dlgWiz = new OleDbReadPropertiesWizard();
			dlgWiz.Text = this.Name + " Properties";
			// The wizard edits a clone, so the live properties change only when the user clicks
			// OK.
			dlgWiz.Properties = Properties.Clone();
			
			if(dlgWiz.ShowDialog() == DialogResult.OK)
			{
				this.Properties = dlgWiz.Properties as Properties;
				bResult = true;
			}
			
			dlgWiz.Dispose();
			return bResult;
		}

		public override bool Execute(OutputStream output)
		{
            BatchStart(output);
			// A batch size of zero takes every row in a single batch.
			bool bRetVal = BatchExecute(0, output);
            BatchEnd(output);
            return bRetVal;
		}

		public override bool BatchExecute(int batchSize, OutputStream output)
		{
			bool bRetVal = true;
			OleDbReadProperties props = this.Properties as OleDbReadProperties;

			try
			{
				if(props.ConnectionString == string.Empty)
				{
					ErrorDescription = "No connection string specified";
					return false;
				}
				if(Outputs.Count < 1)
				{
					ErrorDescription = "Inputs/Outputs are invalid";
					return false;
				}
				// A null reader marks the first batch; the connection, command, schema and reader
				// created here stay in fields across later batches until BatchEnd.
				if(_reader == null)
				{
					//// Create OLE DB Connection
					_connection = new OleDbConnection(props.ConnectionString);
					_connection.Open();

					//// Build select command
					_cmdSelect = Helper.BuildSelectCommand(props.Query, props.QueryType, _connection);
					_tableSchema = DataHelper.CreateDataTable(_cmdSelect, "RecordsRead");

					//// Create the reader
					this._reader = _cmdSelect.ExecuteReader(CommandBehavior.SequentialAccess);

					//// Prepare counters
					BeginProcessing(0);
				}

				// Clone copies the columns and constraints but no rows, giving each batch an empty
				// table of the same shape.
				DataTable resultTable = _tableSchema.Clone();
				object[] buffer = new object[_reader.FieldCount];

				// BeginLoadData turns off constraint checks while rows load; they are checked
				// again in EndLoadData.
				resultTable.BeginLoadData();
				OnExecutionStarted(0);

				// The loop stops when the batch is full, the reader runs out of rows or
				// StopProcessing is set.
				while((batchSize == 0 || resultTable.Rows.Count < batchSize) && !StopProcessing)
				{
					if(!_reader.Read())
					{
						BatchDataExhausted = true;
						break;
					}

					// GetValues fills the buffer in column order, so each row is read in a single
					// call, which suits the SequentialAccess reader.
					_reader.GetValues(buffer);
					resultTable.LoadDataRow(buffer, true);

					UpdateProcessing();
				}

				try
				{
					resultTable.EndLoadData();
				}
				catch(ConstraintException)
				{
					// report each row that broke a constraint
					if (output != null)
					{
						foreach (DataRow row in resultTable.Rows)
						{
							if (row.HasErrors)
								output.WriteLine(DataHelper.FormatRowError(row));
						}
					}
				}
				catch(Exception ex)
				{
					// some other issue - warn the user
                    if (output != null)
					    output.WriteLine("Warning: " + ex.Message.Replace("\r\n", " "));
				}

				// The table is published even when constraint errors were reported, so rows with
				// errors still reach the output.
				Outputs[0].Value = resultTable;

				return bRetVal;
				
			}
			catch(Exception e)
			{
				bRetVal = false;
				ErrorDescription = e.Message.Replace("\r\n", " ");
				return bRetVal;
			}
            finally
            {
                BatchRecordsRead = ObjectsProcessed;
                if (output != null)
                {
                    if (batchSize == 0)
                        output.WriteLine(ObjectsProcessed + " records read.");
                    else
                        output.WriteLine((ObjectsProcessed % batchSize == 0 ? batchSize : ObjectsProcessed % batchSize) + " records read.");
                }
            }
		}

		public override int BatchEnd(OutputStream output)
		{
			base.BatchEnd(output);

            EndProcessing();
			//// Tidy up
            if (_reader != null)
            {
                _reader.Close();
                _reader = null;
            }
            if (_cmdSelect != null)
            {
                // The command is cancelled after the reader is closed, and the connection is
                // closed last.
                _cmdSelect.Cancel();
                _cmdSelect = null;
            }

            if (_connection != null)
            {
                _connection.Close();
                _connection = null;
            }

			return BatchRecordsRead;
		}
	}
}
