/*
 * Reads contact records from a database through Act6Database and passes them on as a DataTable on
 * the function's single output. Execute runs one unbounded batch by calling BatchStart,
 * BatchExecute with size 0 and BatchEnd in that order. Batch callers can instead call BatchExecute
 * repeatedly between one start and one end, sharing the open database and its contact cursor.
 * BatchStart opens the database and records the total row count, each BatchExecute advances the
 * cursor to fill a table, and BatchEnd closes and drops the database.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Common;
using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.Act6
{
	/// <summary>
	/// Table function that reads contacts from an ACT! 6 database.
	/// </summary>
	public class Act6Read : BatchImportTableFunction, IAddIn
	{
		static int _iconIndex;
		/// <summary>
		/// Runs once per type: loads the embedded icon at three sizes, choosing the resource
		/// variant by IconCache.IsXPorLater, and stores one cache index that every instance reuses.
		/// </summary>
		static Act6Read()
		{
			string resourceName = "Vallerio.DataSlave.TableFunctions.Act6.act6_read" + (IconCache.IsXPorLater ? "_xp.ico" : ".ico");
			Icon icon16 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName), 16, 16);
			Icon icon32 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName), 32, 32);
			Icon icon48 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName), 48, 48);
			_iconIndex = IconCache.AddIcons(icon16, icon32, icon48);
		}

		public Act6Read()
		{
			this.Properties = new Act6ReadProperties();
			this.Outputs.Add(new FunctionOutput("Output1", "Records read from an ACT! 6 database."));
			this.IconIndex = _iconIndex;
			// BatchStart always replaces this instance with a freshly opened one.
			_actDatabase = new Act6Database();
		}

		#region IAddIn Members

		public Guid AddInGuid
		{
			get
			{
				return new Guid("{4D3A905C-2DF4-4d33-B358-1A90CE8E4BA4}");
			}
		}

		public string AddInName
		{
			get
			{
				return "Read ACT! 6";
			}
		}

		public string AddInDescription 
		{
			get 
			{
				return "Reads records from an ACT! 6 database.";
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
				Version version = Assembly.GetExecutingAssembly().GetName().Version;
				return version.Major + "." + version.Minor;
			} 
		}

		public override string HelpKeyword 
		{
			get { return "Using_DB\\UD_Read_ACT6.htm";}
		}

		#endregion

		protected override bool ShowPropertyPage()
		{
			bool result = false;
			Act6ReadPropertiesWizard wizard = new Act6ReadPropertiesWizard();
			wizard.Text = this.Name + " Properties";
			// The wizard edits a clone, so Cancel leaves the current settings untouched; only on
			// OK does the edited copy replace them.
			wizard.Properties = this.Properties.Clone();
			if (wizard.ShowDialog() == DialogResult.OK)
			{				
				this.Properties = wizard.Properties as Properties;
				result = true;
			}
			wizard.Dispose();
			return result;
		}

        public override bool Execute(OutputStream output)
		{
			BatchStart(output);
			// A batch size of 0 means no row limit, so the whole contact set goes into one table.
			bool result = BatchExecute(0, output);
			BatchEnd(output);
			return result;
		}

		#region BatchExecution Support
		int _rowsTotal;
		Act6Database _actDatabase;

		public override void BatchStart(OutputStream output)
		{
			base.BatchStart(output);
			_rowsTotal = 0;
			Act6ReadProperties properties = this.Properties as Act6ReadProperties;
			// BatchEnd drops the database, and BatchExecute reports a null one as failing to open
			_actDatabase = new Act6Database();
			try
			{
				if (_actDatabase.Open(properties.Database, properties.Username, properties.Password))
				{
					// The count returned for the selected group becomes the progress total and is
					// passed again to OnExecutionStarted.
					_rowsTotal = _actDatabase.Contacts.Open(properties.Group);
				}
				else
				{
					_actDatabase = null;
				}
			}
			catch
			{
				_actDatabase = null;
			}
			// Progress is started even after a failed open, with a total of 0.
			BeginProcessing(_rowsTotal);
		}

        public override bool BatchExecute(int batchSize, OutputStream output)
		{
			bool success = true;
			Act6ReadProperties properties = this.Properties as Act6ReadProperties;
			try
			{
				// These early returns happen inside the try, so the finally block still sets
				// BatchRecordsRead and logs a count.
				if (properties.Database == "")
				{
					ErrorDescription = "No database specified";
					return false;
				}

				if (this.Outputs.Count < 1)
				{
					ErrorDescription = "Inputs/Outputs are invalid";
					return false;
				}
				if (_actDatabase == null) 
				{
					throw new Exception("Failed to open database: " + properties.Database);
				}
				// Columns come from FieldIds, and GetValues is given the same ids, so each values
				// array lines up with the columns.
				DataTable resultset = _actDatabase.Contacts.CreateDataTable(properties.FieldIds);
				resultset.BeginLoadData();
				// notify thread processing of the total record count (used to calc progress)
				OnExecutionStarted(_rowsTotal);
				// Stops when the batch is full, when StopProcessing is set, or when the cursor
				// reaches EOF, which also marks the data as exhausted.
				while ((batchSize == 0 || resultset.Rows.Count < batchSize) && !StopProcessing)
				{										
					if (_actDatabase.Contacts.EOF) 
					{
						BatchDataExhausted = true;
						break;
					}
					object[] values = _actDatabase.Contacts.GetValues(properties.FieldIds);
					// A null values array adds no row, but the record still counts toward progress
					// and the cursor still advances.
					if (values != null)
					{
						resultset.LoadDataRow(values, true);
					}
					UpdateProcessing();
					_actDatabase.Contacts.MoveNext();					
				}
				
				// load resultset into output table
				try 
				{
					// Constraint violations raised here are only logged row by row, so the batch
					// still succeeds with whatever rows loaded.
					resultset.EndLoadData();
				} 
				catch(ConstraintException) 
				{
					// report rows containing errors to log
					if (output != null) 
					{
						foreach (DataRow row in resultset.Rows) 
						{
							if (row.HasErrors) 
							{
								output.WriteLine(DataHelper.FormatRowError(row));
							}
						}
					}
				}
				catch(Exception e) 
				{
					// report to log
					if (output != null) 
					{
						output.WriteLine("Warning: " + e.Message.Replace("\r\n", " "));
					}
				}
				// The table is published even after a load warning.
				this.Outputs[0].Value = resultset;
			}
			catch (Exception ex)
			{
				success = false;
				ErrorDescription = ex.Message;
			}
			finally
			{
				this.BatchRecordsRead = ObjectsProcessed;				
				// log output message : `N` records read
				if (output != null) 
				{
					if (batchSize == 0) 
					{
						output.WriteLine(ObjectsProcessed + " records read.");
					} 
					else 
					{
						// Logs this batch's share of the running total: with a batch size of 100,
						// 250 processed logs 50, and 200 processed logs 100 rather than 0.
						output.WriteLine(((ObjectsProcessed % batchSize) == 0 ? batchSize : (ObjectsProcessed % batchSize) ) + " records read.");			
					}
				}
			}
			return success;		
		}

		public override int BatchEnd(OutputStream output)
		{		
			base.BatchEnd(output);
			EndProcessing();
			// close database
			if (_actDatabase != null) 
			{
				_actDatabase.Close();
				_actDatabase = null;
			}
			// Returns the count recorded by the last BatchExecute.
			return BatchRecordsRead;
		}

		#endregion
	}
}
