/*
 * Runs a configured Oracle query and hands the rows out in batches, as a DataTable on the
 * function's single output. The first BatchExecute call opens the connection, builds the command,
 * derives an empty schema table and opens a data reader. Later calls reuse that reader and fill a
 * fresh copy of the schema until the batch size is reached or the rows run out. BatchEnd must
 * follow to close the reader, cancel the command and close the connection. Execute wraps start,
 * one unlimited batch and end into a single pass.
 */
using System;
using System.Data;
using System.Reflection;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.Oracle
{
	/// <summary>
	/// Oracle Read Table Function.
	/// </summary>
	public class OracleRead : BatchImportTableFunction, IAddIn
	{
		/// <summary>
		/// The icon cache slot set once by the static constructor; it stays 0 if loading the icons
		/// fails.
		/// </summary>
		private static int _iconIndex;

		/// <summary>
		/// These four fields carry the open query across BatchExecute calls and are released and
		/// nulled in BatchEnd.
		/// </summary>
		private DataTable _tableSchema;
		private global::Oracle.DataAccess.Client.OracleCommand _cmdSelect;
		private global::Oracle.DataAccess.Client.OracleDataReader _reader;
		private global::Oracle.DataAccess.Client.OracleConnection _connection;
		
		static OracleRead()
		{
			try
			{
				// Chooses the resource with the _xp suffix when the icon cache reports XP or
				// later. All three sizes are read from that same resource, and any failure is
				// swallowed so the type still loads.
				string path = "Vallerio.DataSlave.TableFunctions.Oracle.oracle_read" + (Runtime.IconCache.IsXPorLater ? "_xp.ico" : ".ico");

				// Register the icon in the Icon Cache
				System.Drawing.Icon icon16 = new System.Drawing.Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(path), 16, 16);
				System.Drawing.Icon icon32 = new System.Drawing.Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(path), 32, 32);
				System.Drawing.Icon icon48 = new System.Drawing.Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(path), 48, 48);
				_iconIndex = Runtime.IconCache.AddIcons(icon16, icon32, icon48);
			}
			catch (Exception){}
		}

		#region Properties

		public Guid AddInGuid
		{
			get { return new Guid("{A8D1198B-47F3-4907-ADEF-FED5CF33BE0A}"); }
		}

		public string AddInName
		{
			get { return "Read Oracle"; }
		}

		public string AddInDescription
		{
			get { return "Reads records from a Oracle data source."; }
		}
		
		public string AddInAuthor
		{
			get { return "Vallerio Software Ltd."; }
		}
		
		public string AddInVersion
		{
			get { Version vers = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version; return vers.Major + "." + vers.Minor; }
		}

		public override string HelpKeyword
		{
			get { return "Using_DB\\UD_Read_Oracle.htm"; }
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Creating a factory instance forces the Oracle client assembly to load as soon as the
		/// function is constructed.
		/// </summary>
		public OracleRead()
		{	
			// Touch Oracle factory
			new global::Oracle.DataAccess.Client.OracleClientFactory();

			// Default properties
			this.Properties = new OracleReadProperties();

			// Output
			this.Outputs.Add(new FunctionOutput("Records Read", "Records successfully read from the configured Oracle data source."));
			
			this.IconIndex = _iconIndex;
		}
		
		#endregion

		#region Method Overrides

		protected override bool ShowPropertyPage()
		{
			bool retVal = false;
			OracleReadPropertiesWizard dlg = new OracleReadPropertiesWizard();
			dlg.Text = this.Name + " Properties";
			// The dialog edits a clone, so cancelling leaves the current settings untouched.
			dlg.Properties = this.Properties.Clone();
			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.Properties = dlg.Properties as Properties;
				retVal = true;
			}
			dlg.Dispose();
			return retVal;
		}
		
		public override bool Execute(OutputStream output)
		{
			this.BatchStart(output);			
			// A batch size of 0 means no row limit, so the whole result is read in this one call.
			bool retVal = this.BatchExecute(0, output);
			this.BatchEnd(output);
			return retVal;
		}

		public override bool BatchExecute(int batchSize, OutputStream output)
		{
			bool retVal = true;

			OracleReadProperties properties = this.Properties as OracleReadProperties;

			try
			{
				// Verify properties
				if (properties.Server == string.Empty)
				{
					this.ErrorDescription = "No server specified";
					return false;
				}

				if (this.Outputs.Count < 1)
				{
					this.ErrorDescription = "Inputs/Outputs are invalid";
					return false;
				}

				// A null reader marks the first call of a run; BatchEnd sets it back to null, so
				// the next run reconnects and re-executes the query.
				if (_reader == null)
				{
					// Create connection
					_connection = new global::Oracle.DataAccess.Client.OracleConnection(Helper.GetConnectionString(properties));
					_connection.Open();
				
					// Create select command
					_cmdSelect = Helper.BuildSelectCommand(properties.Query, properties.QueryType, _connection);

					// Create table object
					_tableSchema = Helper.CreateDataTable(_cmdSelect, "RecordsRead");

					// Create a data reader
					_reader = _cmdSelect.ExecuteReader();

					this.BeginProcessing(0);
				}

				// Each batch gets its own empty table with the schema's columns, so tables already
				// handed out for earlier batches are not modified.
				DataTable datatable = _tableSchema.Clone();
				int fieldCount = _reader.FieldCount;
				object[] values = new object[fieldCount];

				// Dont maintain any constraints while loading data
				datatable.BeginLoadData();

				// Notify read process start			
				this.OnExecutionStarted(0);

				// The loop stops at batchSize rows, when StopProcessing is set, or when Read
				// returns false, which also sets BatchDataExhausted.
				while ((batchSize == 0 || (datatable.Rows.Count < batchSize)) && !this.StopProcessing)
				{
					// Read next record
					if (_reader.Read() == false)
					{
						this.BatchDataExhausted = true;
						break;
					}

					// Load from reader
					_reader.GetValues(values);

					// Create row
					datatable.LoadDataRow(values, true);

					// Processed
					this.UpdateProcessing();
				}

				// Constraint failures from EndLoadData are reported as warnings for each row that
				// has errors, not as a failed batch, and the table is still assigned to the
				// output.
				try
				{
					datatable.EndLoadData();
				}
				catch (ConstraintException)
				{
					if (output != null)
					{
						// Let's see if the exception was caused by errors
						foreach (DataRow row in datatable.Rows)
						{
							if (row.HasErrors)
								output.WriteLine(DataHelper.FormatRowError(row));
						}
					}
				}
				catch (Exception ex)
				{
					if (output != null)
						output.WriteLine("Warning: " + ex.Message.Replace("\r\n", " "));
				}

				// We are done, lets assign the value
				this.Outputs[0].Value = datatable;
			}
			catch (Exception ex)
			{
				retVal = false;
				this.ErrorDescription = ex.Message.Replace("\r\n", " ");
			}
			finally
			{
				// The modulo turns the running count into this batch's size: with batchSize 100, a
				// count of 250 prints 50, and a count of 300 prints 100 rather than 0.
				this.BatchRecordsRead = this.ObjectsProcessed;

				if (output != null)
				{
					if(batchSize == 0)
						output.WriteLine(this.ObjectsProcessed + " records read.");
					else
						output.WriteLine((this.ObjectsProcessed % batchSize == 0 ? batchSize : this.ObjectsProcessed % batchSize) + " records read.");
				}
			}			

			return retVal;
		}

		/// <summary>
		/// Releases the reader, then the command, then the connection, nulling each one so that a
		/// later BatchExecute starts a new run. It returns the count recorded by the last batch.
		/// </summary>
		public override int BatchEnd(OutputStream output)
		{
			base.BatchEnd(output);

			this.EndProcessing();

			// Cleanup
			if (_reader != null)
			{
				_reader.Close();
				_reader = null;
			}

			if (_cmdSelect != null)
			{
				try
				{
					try{_cmdSelect.Cancel();} catch{}
				}
				finally
				{
					_cmdSelect = null;
				}
			}

			if (_connection != null)
			{
				_connection.Close();
				_connection = null;
			}

			return this.BatchRecordsRead;
		}

		#endregion
    }
}
