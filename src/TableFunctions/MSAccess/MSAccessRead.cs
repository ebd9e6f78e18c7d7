/*
 * Reads records from an Access database into DataTables, either all at once or in batches of a
 * fixed size. The first BatchExecute call opens the connection, builds the SELECT command,
 * captures the result schema and opens a reader; later calls keep reading from that same reader. A
 * non-null reader marks a read in progress, and BatchEnd closes the reader, command and connection
 * and clears them so the next run starts fresh. Execute wraps one unbounded batch between
 * BatchStart and BatchEnd.
 */
using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Data.OleDb;



using Vallerio.DataSlave.TableFunctions.MSAccess;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.MSAccess
{
	public class MSAccessRead : BatchImportTableFunction, IAddIn
	{
		/// <summary>
		/// Set once by the static constructor and shared by every instance.
		/// </summary>
		private static int _iconIndex;
		private DataTable _tableSchema;
        private OleDbCommand _cmdSelect;
        private OleDbDataReader _reader;
        private OleDbConnection _connection;
        
		/// <summary>
		/// Loads the embedded icon at 16, 32 and 48 pixels, choosing the "_xp" resource when the
		/// icon cache reports XP or later.
		/// </summary>
		static MSAccessRead()
		{
			string iconLocation = "Vallerio.DataSlave.TableFunctions.MSAccess.msaccess_read" + ((Runtime.IconCache.IsXPorLater)?"_xp.ico":".ico");
			Icon normal = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconLocation),16,16);
			Icon big = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconLocation),32,32);
			Icon huge = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconLocation),48,48);

			_iconIndex = Runtime.IconCache.AddIcons(normal,big,huge);
		}

		public MSAccessRead()
		{
			Properties = new MSAccessReadProperties();
			// BatchExecute publishes each batch's rows through this single output, Outputs[0].
			Outputs.Add(new FunctionOutput("Records Read","Records successfully read from the configured MS Access Database."));
			IconIndex = _iconIndex;
		}
		#region IAddIn Members
		public Guid AddInGuid
		{
			get
			{
				return new Guid("{9242BFDC-0280-4a82-A75D-E81D9F325926}");
			}
		}
		
		public string AddInName
		{
			get
			{
				return "Read MS Access";
			}
		}
		
		public string AddInDescription
		{
			get
			{
				return "Reads records from a Microsoft Access Database.";
			}
		}
		
		public string AddInAuthor 
		{ 
			get
			{
				return "Vallerio Software Ltd.";
			}
		}

		public string AddInVersion 
		{ 
			get
			{
				// Reports only major and minor, so assembly version 2.1.x.x reads "2.1".
				Version v = Assembly.GetExecutingAssembly().GetName().Version;
				return v.Major + "." + v.Minor;
			}
		}
		#endregion

        public override string HelpKeyword
        {
            get
            {
                return "Using_DB\\UD_Read_MS_Access.htm";
            }
        }

		protected override bool ShowPropertyPage()
		{
			bool result = false;
			MSAccessReadPropertiesWizard propertyForm = new MSAccessReadPropertiesWizard();
			propertyForm.Text = Name + " Properties";

			// The dialog edits a clone, so Cancel leaves the current settings untouched; they are
			// replaced only on OK.
			propertyForm.Properties = this.Properties.Clone();
			if(propertyForm.ShowDialog() == DialogResult.OK)
			{
				this.Properties = propertyForm.Properties as Properties;
				result = true;
			}
			propertyForm.Dispose();
			return result;
		}
		
		public override bool Execute(OutputStream output)
		{
			BatchStart(output);
			// A batch size of 0 removes the row limit, so this reads everything in one call.
			bool result = BatchExecute(0, output);
			BatchEnd(output);

			return result;
		}


		/// <summary>
		/// Returns false with ErrorDescription set on validation or any exception; early returns
		/// still run the finally block, which reports the count.
		/// </summary>
		public override bool BatchExecute(int batchSize, OutputStream output)
		{
			bool result = true;
			MSAccessReadProperties properties = Properties as MSAccessReadProperties;

			try
            {
				if(properties.Database == "")
				{
					ErrorDescription = "No database specified";
					return false;
				}

				if(Outputs.Count < 1)
				{
					ErrorDescription = "Inputs/Outputs are invalid";
					return false;
				}
				// Opens resources only on the first batch after start or after BatchEnd cleared
				// the reader.
				if(_reader == null)
				{
					_connection = Helper.GetConnection(properties.Database, 
						properties.Username, 
						properties.Password,
						properties.SystemDatabase, 
						properties.DatabasePassword);

					_connection.Open();
					_cmdSelect = Helper.BuildSelectCommand(properties.Query, properties.QueryType, _connection);
					// The schema is captured once; every batch clones it, getting identical
					// columns and no rows.
					_tableSchema = DataHelper.CreateDataTable(_cmdSelect, "RecordsRead");
					_reader = _cmdSelect.ExecuteReader();
					BeginProcessing(0);
				}

				DataTable outputTable = _tableSchema.Clone();
                
				// One buffer serves every row, since LoadDataRow copies its values into the new
				// row.
				object[] rowValues = new object[_reader.FieldCount];

				outputTable.BeginLoadData();
				OnExecutionStarted(0);

				// With batchSize 100 the loop stops after 100 rows and leaves the reader open for
				// the next call; with 0 it runs until the reader is exhausted or StopProcessing is
				// set.
				while((batchSize == 0 || outputTable.Rows.Count < batchSize) && !StopProcessing)
				{
					if(!_reader.Read())
					{
						BatchDataExhausted = true;
						break;
					}

                    _reader.GetValues(rowValues);
					outputTable.LoadDataRow( rowValues, true );

					UpdateProcessing();
				}
				
				// Constraint violations found when loading ends do not fail the batch: row errors
				// are written out and the table is still published.
				try
				{
					outputTable.EndLoadData();
				}
				catch(ConstraintException)
				{
					if(output != null)
					{
                        foreach(DataRow dataRow in outputTable.Rows)
						{
							if(dataRow.HasErrors)
							{
								output.WriteLine( DataHelper.FormatRowError(dataRow) );
							}
						}
					}
				}
				catch(Exception ex)
				{
					if(output != null)
					{
                        output.WriteLine("Warning: " + ex.Message.Replace("\r\n"," "));
					}
				}

				// Published even when the batch ended early or had row errors.
				Outputs[0].Value = outputTable;
				
			}
			catch(Exception ex)
			{
				result = false;
				ErrorDescription = ex.Message.Replace("\r\n"," ");
			}
			finally
			{
				BatchRecordsRead = ObjectsProcessed;
				if(output != null)
				{
					if(batchSize == 0)
					{
                        output.WriteLine(ObjectsProcessed + " records read.");
					}
					else
					{
						// ObjectsProcessed counts across batches, so with batchSize 100 a total of
						// 250 prints 50 for the final batch.
						output.WriteLine((ObjectsProcessed % batchSize == 0 ? 
							batchSize : ObjectsProcessed % batchSize) + 
							" records read.");
					}
				}				
			}

			return result;
		}

		public override int BatchEnd( OutputStream output )
		{
			// Closing order is reader, then command, then connection; nulling each lets the next
			// BatchExecute reopen them.
			base.BatchEnd (output);
			EndProcessing();

			if(_reader != null)
			{
				_reader.Close();
				_reader = null;
			}
			if(_cmdSelect != null)
			{
				_cmdSelect.Cancel();
				_cmdSelect = null;
			}
			if(_connection != null)
			{
				_connection.Close();
				_connection = null;
			}
			// Reports the count set by the last batch's finally block.
			return BatchRecordsRead;
		}
	}
}
