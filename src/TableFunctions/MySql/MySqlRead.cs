/*
 * Reads rows from a MySQL source in batches and publishes each batch as a DataTable on the single
 * "Records Read" output. The first BatchExecute call opens the connection, builds the select
 * command, captures an empty schema table and starts the reader. Those four fields keep the cursor
 * open across later calls, and each call clones the schema and fills it with up to batchSize rows.
 * BatchEnd closes the reader, command and connection and nulls them, so the next run starts from
 * scratch. Execute wraps BatchStart, one unbounded batch and BatchEnd.
 */
using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.UI.Controls;

using MySql.Data.MySqlClient;

namespace Vallerio.DataSlave.TableFunctions.MySql
{
	public class MySqlRead : BatchImportTableFunction , IAddIn
	{
		private static int _iconIndex;

		/// <summary>
		/// Shared between BatchExecute calls: a non-null _reader means setup is done, and BatchEnd
		/// releases and clears all four.
		/// </summary>
		private DataTable _tableSchema;
		private MySqlCommand _cmdSelect;
		private MySqlDataReader _reader;
		private MySqlConnection _connection;

		/// <summary>
		/// Picks the XP icon resource variant when available, loads three sizes and registers them.
		/// Any failure is swallowed, leaving _iconIndex at its default 0, which every instance then
		/// uses.
		/// </summary>
		static MySqlRead()
		{ 
			try
			{
				string iconName = "Vallerio.DataSlave.TableFunctions.MySql.mysql_read" + (Vallerio.DataSlave.Runtime.IconCache.IsXPorLater ? "_xp.ico" : ".ico");
				Icon theSmallIcon = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(iconName), 16, 16);
				Icon theMidIcon = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(iconName), 32, 32);
				Icon theLargeIcon = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(iconName), 48, 48);

				_iconIndex = Vallerio.DataSlave.Runtime.IconCache.AddIcons(theSmallIcon, theMidIcon, theLargeIcon);
			}
			catch (Exception){ }
		}

		public Guid AddInGuid
		{
			get
			{
				return new Guid("{FA10A722-0050-406e-8D80-0A457EBEEAE9}");
			}
		}

		public string AddInName
		{
			get
			{
				return "Read MySQL";
			}
		}

		public string AddInDescription
		{
			get
			{
				return "Reads records from a MySQL data source.";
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
				Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
				return version.Major + "." + version.Minor;
			}
		}

		public MySqlRead() 
		{
			this.Properties = new MySqlReadProperties();

			Outputs.Add(new FunctionOutput("Records Read", "Records successfully read from the configured MySQL data source."));

			this.IconIndex = _iconIndex;
		}

		/// <summary>
		/// The dialog edits a clone, so Cancel leaves the current properties untouched; the method
		/// returns true only when OK was pressed.
		/// </summary>
		protected override bool ShowPropertyPage()
		{
			bool changed = false;

			MySqlReadPropertiesWizard form = new MySqlReadPropertiesWizard();
			form.Text = this.Name + " Properties";
            form.Properties = this.Properties.Clone();
			if (form.ShowDialog() == DialogResult.OK)
			{
				this.Properties = form.Properties as Properties;
				changed = true;
			}
			form.Dispose();
			return changed;
		}

		public override string HelpKeyword
		{
            get { return "Using_DB\\UD_Read_MySQL.htm"; }
		}

		public override bool Execute(OutputStream output)
		{
			this.BatchStart(output);
			// A batch size of 0 removes the row limit, so this single call reads until the data
			// runs out or a stop is requested.
			bool ret = this.BatchExecute(0, output);
			this.BatchEnd(output);
			return ret;
		}

		public override bool BatchExecute(int batchSize, OutputStream output)
		{
			bool ret = true;
			MySqlReadProperties dp = this.Properties as MySqlReadProperties;
			try
			{
				// Validation runs on every call, before any connection is opened; the early
				// returns still pass through the finally block below.
				if (dp.Server == String.Empty)
				{
					this.ErrorDescription = "No server specified";
					return false;
				}
				if (dp.Database == String.Empty)
				{
					this.ErrorDescription = "No database specified";
					return false;
				}
				if (this.Outputs.Count < 1)
				{
					this.ErrorDescription = "Inputs/Outputs are invalid";
					return false;
				}

				// Setup reader, if necessary.
				if (null == _reader)
				{
					// Create connection.
					_connection = new MySqlConnection(Helper.GetConnectionString(dp));
					_connection.Open();

                    // Build command object.
                    _cmdSelect = Helper.BuildSelectCommand(dp.Query, dp.QueryType, _connection);

					// Table schema is executed once to discover filtered columns
					_tableSchema = Helper.CreateDataTable(_cmdSelect, "RecordsRead");

					// Execute reader.
					_reader = _cmdSelect.ExecuteReader();

					// Update progression.
					this.BeginProcessing(0);
				}

				// Clone schema.
                DataTable tableRead = _tableSchema.Clone();

				// Process batch.
				Object[] rowValues = new Object[_reader.FieldCount];
				tableRead.BeginLoadData();
				this.OnExecutionStarted(0);
				// With batchSize 500 the loop stops at 500 rows and leaves the reader positioned
				// for the next call; with 0 only exhaustion or StopProcessing ends it.
				while ((0 == batchSize || tableRead.Rows.Count < batchSize) && !this.StopProcessing)
				{
					if (!_reader.Read())
					{
						// Tells the batch caller that no further batches will follow.
						this.BatchDataExhausted = true;
						break;
					}

					// The rowValues buffer is reused for every row. Passing true to LoadDataRow
					// accepts changes, so the loaded rows are marked Unchanged.
					_reader.GetValues(rowValues);
                    tableRead.LoadDataRow(rowValues, true);

					this.UpdateProcessing();
				}

				try
				{
					// A constraint failure is not fatal: rows flagged with errors are reported and
					// the table is still published. Any other load error only becomes a warning.
					tableRead.EndLoadData();
				}
				catch (ConstraintException)
				{
					if (null != output)
					{
						foreach (DataRow r in tableRead.Rows)
						{
							if (r.HasErrors)
							{
								output.WriteLine(Vallerio.DataSlave.Common.DataHelper.FormatRowError(r));
							}
						}
					}
				}
				catch (Exception exc)
				{
					if (null != output)
					{
						output.WriteLine("Warning: " + exc.Message.Replace("\r\n", " "));
					}
				}

				// Set output value.
				this.Outputs[0].Value = tableRead;
			}
			catch (Exception exc)
			{
				// Line breaks are flattened so the error fits on one line.
				ret = false;
				this.ErrorDescription = exc.Message.Replace("\r\n", " ");
			}
			finally
			{
				// Update records read.
				this.BatchRecordsRead = this.ObjectsProcessed;

				// The printed count is ObjectsProcessed modulo batchSize, and a zero remainder is
				// shown as a full batch. For batchSize 100, 250 prints 50 and 300 prints 100.
				if (null != output)
				{
					if (0 == batchSize)
					{
						output.WriteLine(this.ObjectsProcessed + " records read.");
					}
					else
					{
                        output.WriteLine(((this.ObjectsProcessed % batchSize == 0) ? batchSize : (this.ObjectsProcessed % batchSize)) + " records read.");
					}
				}
			}

			return ret;
		}

		public override int BatchEnd(OutputStream output)
		{
			// Resources are released in reverse order of creation: reader, then command, then
			// connection.
			base.BatchEnd (output);

			// End processing.
			this.EndProcessing();

			if (null != _reader)
			{
				_reader.Close();
				_reader = null;
			}

			if (null != _cmdSelect)
			{
				try
				{
					// Errors from Cancel are ignored, so the field is still cleared and the
					// connection below is still closed.
					_cmdSelect.Cancel();
				}
				catch(Exception){}
				finally
				{
					_cmdSelect = null;
				}
			}

			// Close connection.
			if (null != _connection)
			{
				_connection.Close();
				_connection = null;
			}

			// Returns the count stored by the last BatchExecute.
			return this.BatchRecordsRead;
		}
	}
}
