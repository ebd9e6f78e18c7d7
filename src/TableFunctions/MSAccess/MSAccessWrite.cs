/*
 * Writes the rows of its single input DataTable into one table of a database reached through
 * OleDb, updating rows whose key already exists and inserting the rest. Execute checks the
 * settings, then calls GetSchema to read the destination columns from a preview query. It keeps
 * only the source columns that match those, and borrows the destination keys when the source has
 * none. It then opens one connection, optionally empties the table on the first batch cycle, and
 * for each row runs a parameterised select to choose between update and insert. ShowPropertyPage
 * lets the user edit a clone of the settings.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Data;
using System.Data.OleDb;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;
using static Vallerio.DataSlave.Runtime;

namespace Vallerio.DataSlave.TableFunctions.MSAccess
{
	public class MSAccessWrite : Vallerio.DataSlave.Mapping.ExportTableFunction, IAddIn
	{
		public MSAccessWrite()
			: base()
		{
			Properties = new MSAccessWriteProperties();
			// Declares exactly one input; Execute and ShowPropertyPage both read it as Inputs[0].
			Inputs.Add(new Vallerio.DataSlave.Mapping.FunctionInput("Records To Write", 
				"Records to be written to the configured MS Access Database.", true));
			IconIndex = _iconIndex;
		}

		/// <summary>
		/// Index of this class's icon set in the shared IconCache, set once by the static
		/// constructor and copied to every instance.
		/// </summary>
		static private int _iconIndex;

		/// <summary>
		/// Runs once before the first instance is built, so the icon set is added to IconCache only
		/// once. The same resource is read three times at 16, 32 and 48 pixels, and the _xp suffix
		/// picks the alternate file when IconCache.IsXPorLater is true.
		/// </summary>
		static MSAccessWrite()
		{
			// Load Icon
			string iconResourceName = "Vallerio.DataSlave.TableFunctions.MSAccess.msaccess_write" +
				((IconCache.IsXPorLater) ? "_xp.ico" : ".ico");
			Icon icon16 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconResourceName), 16, 16);
			Icon icon32 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconResourceName), 32, 32);
			Icon icon48 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconResourceName), 48, 48);
			_iconIndex = IconCache.AddIcons(icon16, icon32, icon48);

		}

		#region IAddIn Members

		public Guid AddInGuid
		{
			get
			{
				return new Guid("{E11E90E8-CA64-45f0-816F-5EBED5E1BAB0}");
			}
		}

		public string AddInName 
		{ 
			get 
			{
				return "Write MS Access";
			}
		}
		public string AddInDescription
		{
			get
			{
				return "Writes records to a Microsoft Access Database.";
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
				return  version.Major.ToString() + "." + version.Minor.ToString();
			}
		}

		#endregion

		#region ExportTableFunction Members

		override public string HelpKeyword
		{
			get
			{
				return "Using_DB\\UD_Write_MS_Access.htm";
			}
		}

		protected override bool ShowPropertyPage()
		{
			bool result = false;
			System.Data.DataTable inputTable = null;

			if (Inputs[0].Value != null)
			{
				// The wizard gets null when no input is set or when the input is not a DataTable.
				inputTable = Inputs[0].Value as System.Data.DataTable;
			}
			MSAccessWritePropertiesWizard wiz = new MSAccessWritePropertiesWizard(inputTable);

			wiz.Text = this.Name + " Properties";
			wiz.Properties = this.Properties.Clone();
			if (wiz.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// Only an OK result replaces Properties with the edited copy, so Cancel leaves the
				// current settings untouched.
				this.Properties = wiz.Properties as Properties;
				result = true;
			}
			wiz.Dispose();
			return result;
		}

		public override bool Execute(OutputStream output)
		{
			bool result = true;
			long recordsInserted = 0;
			long recordsUpdated = 0;
			long recordsDeleted = 0;
			MSAccessWriteProperties msProperties = Properties as MSAccessWriteProperties;
			// Declared outside the try so that finally can close it on every exit path.
			OleDbConnection conn = null;

			try
			{
				// Check Properties
				if (msProperties.Database == "")
				{
					this.ErrorDescription = "No database specified";
					// Early returns still pass through finally, which ends processing and writes
					// the zero counts to output.
					return false;
				}

				if (msProperties.Table == "")
				{
					this.ErrorDescription = "No destination Table specified";
					return false;
				}

				// Check Inputs
				if (Inputs.Count < 1)
				{
					this.ErrorDescription = "Inputs/Outputs are invalid";
					return false;
				}

				if (Inputs[0].Value == null)
				{
					this.ErrorDescription = "No input records to write";
					return false;
				}

				System.Data.DataTable recordsToWrite = Inputs[0].Value as System.Data.DataTable;

				// Get columns and keys of source and destination tables
				SchemaTable sourceSchema = DataHelper.CreateSchema(recordsToWrite);
				// GetSchema opens its own connection and returns null on any failure, which is
				// reported here as an unopenable table.
				SchemaTable destSchema = GetSchema();

				if (destSchema == null)
				{
					this.ErrorDescription = "Unable to open destination Table";
					return false;
				}

				// Copy matching columns from destination to source schema
				SchemaTable mergedSchema = new SchemaTable(sourceSchema.Columns.MatchingColumns(
					destSchema.Columns, false));

				// Only columns the source shares with the destination are written. With none in
				// common, the step reports it but still returns success.
				if (mergedSchema.Columns.Count == 0)
				{
					this.ErrorDescription = "No work to do. Source Columns do not map to destination Columns";
					return true;
				}

				// Copy Table name
				mergedSchema.TableName = msProperties.Table;

				// Copy destination key columns to merged schema
				if (mergedSchema.KeyColumns.Count == 0 && destSchema.KeyColumns.Count > 0)
				{
					// Destination keys are used only when the source defines none, and only those
					// present among the merged columns; a key absent from the source is skipped,
					// so matching then uses fewer columns.
					foreach(SchemaColumn keyColumn in destSchema.KeyColumns)
					{
						if (mergedSchema.Columns.Contains(keyColumn.Name))
						{
							mergedSchema.Columns[keyColumn.Name].IsKey = true;
						}
					}
				}

				// Open Target Database
				conn = Vallerio.DataSlave.TableFunctions.MSAccess.Helper.GetConnection(msProperties.Database,
					msProperties.Username, msProperties.Password,
					msProperties.SystemDatabase, msProperties.DatabasePassword);
				// This single connection serves the delete, every select and every write for the
				// whole batch.
				conn.Open();

				// Remove records from the target
				if (msProperties.RemoveExistingRows && this.Parent.BatchCycle == 1)
				{
					// The table name is bracketed with any ] doubled, so A]B becomes [A]]B]. The
					// delete runs only on batch cycle 1, so later cycles of the same run add to
					// what earlier cycles wrote.
					OleDbCommand removeCommand = new OleDbCommand("DELETE FROM [" + msProperties.Table.Replace("]", "]]") + "]", conn);
					recordsDeleted = removeCommand.ExecuteNonQuery();
				}

				// Create Select, Insert and Update commands
				OleDbCommand selectCommand = DataHelper.BuildSelectSQL(mergedSchema, false, conn, true);
				OleDbCommand insertCommand = DataHelper.BuildInsertSQL(mergedSchema, conn, true);
				OleDbCommand updateCommand = DataHelper.BuildUpdateSQL(mergedSchema, conn, true);

				DataTable dataSourceInformation = conn.GetSchema("DataSourceInformation");

				// Write records
				BeginProcessing(recordsToWrite.Rows.Count);

				foreach (System.Data.DataRow record in recordsToWrite.Rows)
				{
					// A stop request ends the loop between rows, and rows already written stay in
					// the table.
					if (StopProcessing)
					{
						break;
					}

					bool update = false;

					// Check keys
					if (mergedSchema.KeyColumns.Count > 0)
					{
						foreach (SchemaColumn keyColumn in mergedSchema.KeyColumns)
						{
							// Parameters are looked up by "@" plus SafeName of the column, so
							// these names must match the ones the DataHelper builders created.
							selectCommand.Parameters["@" + DataHelper.SafeName(keyColumn.Name, false)].Value = record[keyColumn.Name];
						}

						// Any non-null result means a row with these key values exists. With no
						// key columns, every row is inserted.
						object o = selectCommand.ExecuteScalar();

						if (o != null)
						{
							// Record exists. Use update command
							update = true;
						}
					}

					if (update)
					{
						foreach (SchemaColumn column in mergedSchema.Columns)
						{
							// Update and insert both bind every merged column, key columns
							// included.
							updateCommand.Parameters["@" + DataHelper.SafeName(column.Name, false)].Value = record[column.Name];
						}

						updateCommand.ExecuteNonQuery();
						++recordsUpdated;
						UpdateProcessing();
					}
					else
					{
						foreach (SchemaColumn column in mergedSchema.Columns)
						{
							insertCommand.Parameters["@" + DataHelper.SafeName(column.Name, false)].Value = record[column.Name];
						}

						insertCommand.ExecuteNonQuery();
						++recordsInserted;
						UpdateProcessing();
					}
				}

				// Close connection
				conn.Close();
			}
			catch (Exception ex)
			{
				// A failure at open or mid-loop ends the run; rows written before it remain, and
				// the message becomes ErrorDescription.
				result = false;
				ErrorDescription = ex.Message;
			}
			finally
			{
				// Closes the connection when an exception left it open; on success it was already
				// closed above.
				if (conn != null && conn.State == ConnectionState.Open)
				{
					conn.Close();
				}
				EndProcessing();
				if (output != null)
				{
					// The summary is written even after a failure or early return, for example "12
					// records Written. (0 deleted, 5 updated, 7 inserted)".
					output.WriteLine(ObjectsProcessed + " records Written. (" + recordsDeleted.ToString() + " deleted, " +
						recordsUpdated.ToString() + " updated, " +
						recordsInserted.ToString() + " inserted)" );
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the destination table's columns and keys from a preview select on a fresh
		/// connection. Any error yields null instead of an exception, and Execute treats that as an
		/// unopenable table.
		/// </summary>
		public override Vallerio.DataSlave.Schema.SchemaTable GetSchema()
		{
			MSAccessWriteProperties msProperties = Properties as MSAccessWriteProperties;
			SchemaTable result = null;

			OleDbConnection conn = null;

			try
			{
				conn = Vallerio.DataSlave.TableFunctions.MSAccess.Helper.GetConnection(msProperties.Database,
					msProperties.Username, msProperties.Password,
					msProperties.SystemDatabase, msProperties.DatabasePassword);
				conn.Open();

				OleDbCommand selectCommand = Helper.BuildSelectCommand(msProperties.Table, QueryType.Table, 
					conn);

				System.Data.DataTable dataTable = DataHelper.GetPreviewRecords(selectCommand);

				result = DataHelper.CreateSchema(dataTable);

			}
			catch (Exception) {}
			finally
			{
				// Runs whether or not Open succeeded, so a half-built connection is still closed.
				if (conn != null)
				{
					conn.Close();
				}
			}
			return result;
		}

		#endregion
	}

}
