/*
 * Writes the DataTable from the single input into one table of an ODBC data source, updating rows
 * whose key values already exist and inserting the rest. The properties wizard edits a clone of
 * the settings, and the clone replaces them only when the dialog returns OK. Execute checks the
 * settings and the input, then calls GetSchema to read the destination table. It keeps only the
 * source columns that also exist there, optionally deletes existing rows, and then runs a select
 * per row to choose between update and insert. All of this runs inside one transaction when
 * rollback is enabled.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.TableFunctions.Odbc
{
	/// <summary>
	/// Registers as an add-in and acts as an export step that has one input.
	/// </summary>
	public class OdbcWrite : Vallerio.DataSlave.Mapping.ExportTableFunction, Vallerio.DataSlave.Extensibility.IAddIn
	{
		//---------------------------------------------------------------
		// Private Members
		//---------------------------------------------------------------

		private static int _iconIndex;

		//---------------------------------------------------------------
		// Constructors
		//---------------------------------------------------------------
		static OdbcWrite()
		{
			// Picks the "_xp.ico" resource on XP or later and ".ico" otherwise; the same stream
			// name is read three times, once per icon size.
			string name = "Vallerio.DataSlave.TableFunctions.Odbc.odbc_write" + (Runtime.IconCache.IsXPorLater ? "_xp.ico":".ico");
			Icon icon16 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(name), 16, 16);
			Icon icon32 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(name), 32, 32);
			Icon icon48 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(name), 48, 48);
			_iconIndex = Runtime.IconCache.AddIcons(icon16, icon32, icon48);
		}

		public OdbcWrite() : base()
		{
			this.Properties = new OdbcWriteProperties();
			// Inputs[0] is the slot that ShowPropertyPage and Execute read the records from.
			this.Inputs.Add(new Vallerio.DataSlave.Mapping.FunctionInput("Records To Write", "Records to be written to the configured ODBC Database.", true));
			IconIndex = _iconIndex;
		}

		//---------------------------------------------------------------
		// Vallerio.DataSlave.Extensibility.IAddIn Properties
		//---------------------------------------------------------------

		public Guid AddInGuid
		{ 
			get
			{ 
				return new Guid("{767725EA-E2D3-48bd-BD76-64F358A4EB6B}");
			}
		}
		public string AddInName
		{ 
			get
			{ 
				return "Write ODBC"; 
			}
		}
		public string AddInDescription
		{ 
			get
			{ 
				return "Writes records to an ODBC Database."; 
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
				Version v = Assembly.GetExecutingAssembly().GetName().Version;
				return v.Major.ToString()+"."+v.Minor.ToString();
			}
		}
		public override string HelpKeyword
		{
			get
			{ 
				return @"Using_DB\UD_Write_ODBC.htm"; 
			}
		}

		//---------------------------------------------------------------
		// Vallerio.DataSlave.Mapping.Function Methods
		//---------------------------------------------------------------

		protected override bool ShowPropertyPage()
		{
			bool result = false;
			DataTable schemaTable = null;

			// The input may not be connected yet when the page opens, so the wizard can receive a
			// null schema.
			if(Inputs[0].Value != null)
			{
				schemaTable = Inputs[0].Value as DataTable;
			}

			OdbcWritePropertiesWizard propertiesWizard = new OdbcWritePropertiesWizard(schemaTable);
			propertiesWizard.Text = this.Name+" Properties";
			// The wizard works on a clone, so cancelling leaves the current settings untouched.
			propertiesWizard.Properties = this.Properties.Clone();
			if(propertiesWizard.ShowDialog() == DialogResult.OK)
			{
				this.Properties = propertiesWizard.Properties as Vallerio.DataSlave.Mapping.Properties;
				result = true;
			}
			propertiesWizard.Dispose();

			return result;
		}

		public override bool Execute(Vallerio.DataSlave.Mapping.OutputStream output)
		{
			bool success = true;
			int inserted = 0;
			int updated = 0;
			int deleted = 0;

			OdbcWriteProperties properties = this.Properties as OdbcWriteProperties;
			OdbcConnection connection = null;
			OdbcTransaction transaction = null;

			try
			{
				//check config
				if(properties.DSN == string.Empty)
				{
					ErrorDescription = "No data source name (DSN) specified";
					return false;
				}
				if(properties.Table == "")
				{
					ErrorDescription = "No destination Table specified";
					return false;
				}

				//check inputs
				if(Inputs.Count < 1)
				{
					ErrorDescription = "Inputs/Outputs are invalid";
					return false;
				}
				if(Inputs[0].Value == null)
				{
					ErrorDescription = "No input records to write";
					return false;
				}
				DataTable sourceData = Inputs[0].Value as DataTable;
				// The source columns are described from the actual DataTable so they can be
				// matched by name against the destination.
				Vallerio.DataSlave.Schema.SchemaTable sourceSchema = Vallerio.DataSlave.Common.DataHelper.CreateSchema(sourceData);

				//open output schema
				Vallerio.DataSlave.Schema.SchemaTable destinationSchema = GetSchema();
				if(destinationSchema == null)
				{
					ErrorDescription = "Unable to open destination Table";
					return false;
				}

				//filter source schema to match dest schema
				Vallerio.DataSlave.Schema.SchemaTable schema = new Vallerio.DataSlave.Schema.SchemaTable(sourceSchema.Columns.MatchingColumns(destinationSchema.Columns, false));
				// No overlapping columns is treated as success with nothing written, not as a
				// failure.
				if(schema.Columns.Count == 0)
				{
					ErrorDescription = "No work to do. Source Columns do not map to destination Columns";
					return true;
				}
				schema.TableName = properties.Table;
				// If the source carries no key information, the destination's keys are borrowed
				// for the columns present in both; a destination keyed on Id with Id in the source
				// makes Id the match key.
				if(schema.KeyColumns.Count == 0 && destinationSchema.KeyColumns.Count > 0)
				{
					foreach(Vallerio.DataSlave.Schema.SchemaColumn column in destinationSchema.KeyColumns)
					{
						if(schema.Columns.Contains(column.Name))
						{
							schema.Columns[column.Name].IsKey = true;
						}
					}
				}

				//open connection
				connection = new OdbcConnection(Helper.GetConnectionString(properties));
				connection.Open();

				//set transaction if rollback specified
				try
				{
					// If the driver cannot begin a transaction, the error is swallowed and writing
					// continues without one.
					if(properties.RollbackOnError)
					{
						transaction = connection.BeginTransaction();
					}
				}
				catch(Exception){}

				//delete existing records if specified
				if(properties.RemoveExistingRows && this.Parent.BatchCycle == 1)
				{
					// Table names that fail IsSafeName are wrapped by BracketName before being put
					// into the SQL text.
					string sql = "DELETE FROM " + (DataHelper.IsSafeName(properties.Table) ? properties.Table : DataHelper.BracketName(properties.Table));
					OdbcCommand command = new OdbcCommand(sql, connection);
					if(transaction != null)
					{
						command.Transaction = transaction;
					}
					deleted = command.ExecuteNonQuery();
					
				}

				//build commands
				bool useParameters = false;
				// Any column name failing IsSafeName, or the BracketColumnNames option, switches
				// all three generated commands to the useParameters form.
				foreach(Vallerio.DataSlave.Schema.SchemaColumn column in schema.Columns)
				{
					if(!DataHelper.IsSafeName(column.Name))
					{
						useParameters = true;
						break;
					}
				}
				if(properties.BracketColumnNames)
				{
					useParameters = true;
				}
				// Each command is built once and reused for every row with new parameter values,
				// so each one needs the transaction attached here.
				OdbcCommand selectCommand	= Helper.BuildSelectSQL(schema, false, connection, useParameters);
				if(transaction != null)
				{
					selectCommand.Transaction = transaction;
				}
				OdbcCommand insertCommand	= Helper.BuildInsertSQL(schema, connection, useParameters);
				if(transaction != null)
				{
					insertCommand.Transaction = transaction;
				}
				OdbcCommand updateCommand	= Helper.BuildUpdateSQL(schema, connection, useParameters);
				if(transaction != null)
				{
					updateCommand.Transaction = transaction;
				}

				//loop through all records
				BeginProcessing(sourceData.Rows.Count);
				foreach(DataRow row in sourceData.Rows)
				{
					//exit if aborting
					if(StopProcessing)
					{
						// A stop request leaves the loop, but the rows already written are still
						// committed below.
						break;
					}

					//does row exist?
					bool rowExists = false;
					// Without key columns no lookup is possible, so every row is inserted.
					if(schema.KeyColumns.Count > 0)
					{
						foreach(Vallerio.DataSlave.Schema.SchemaColumn column in schema.KeyColumns)
						{
							// Parameters are looked up as "@" plus the column name, so the Helper
							// builders must create them under exactly those names.
							selectCommand.Parameters["@"+column.Name].Value	= row[column.Name];
						}
						object result = selectCommand.ExecuteScalar();
						// Any non-null scalar from the key lookup counts as a match.
						if(result != null)
						{
							rowExists = true;
						}
					}

					if(rowExists)
					{
						//update
						foreach(Vallerio.DataSlave.Schema.SchemaColumn column in schema.Columns)
						{
							updateCommand.Parameters["@"+column.Name].Value	= row[column.Name];
						}
						updateCommand.ExecuteNonQuery();
						updated++;
						UpdateProcessing();
					}
					else
					{
						//insert
						foreach(Vallerio.DataSlave.Schema.SchemaColumn column in schema.Columns)
						{
							insertCommand.Parameters["@"+column.Name].Value = row[column.Name];
						}
						insertCommand.ExecuteNonQuery();
						inserted++;
						UpdateProcessing();
					}
				}

				//commit changes
				if(transaction != null)
				{
					transaction.Commit();
				}
			}
			catch(Exception e)
			{
				success = false;
				ErrorDescription = e.Message;

				if(transaction != null)
				{
					if(properties.RollbackOnError)
					{
						// After a rollback nothing is kept, so the counters are reset and the log
						// line reports zero changes.
						transaction.Rollback();
						ResetObjectsProcessed();
						updated = 0;
						inserted = 0;
						deleted = 0;
					}
					else
					{
						transaction.Commit();
					}
				}

			}
			finally
			{
				//close connection
				if(connection != null && connection.State == ConnectionState.Open)
				{
					// The connection is closed whether the write succeeded, failed or was stopped.
					connection.Close();
				}

				EndProcessing();

				//output log
				if(output != null)
				{
					// Written to the log in every case, for example "5 records Written. (0
					// deleted, 2 updated, 3 inserted)".
					output.WriteLine(ObjectsProcessed + " records Written. (" + deleted + " deleted, " + updated + " updated, " + inserted + " inserted)");
				}
			}

			return success;
		}

		public override Vallerio.DataSlave.Schema.SchemaTable GetSchema()
		{
			OdbcWriteProperties properties = this.Properties as OdbcWriteProperties;
			Vallerio.DataSlave.Schema.SchemaTable schema = null;
			
			OdbcConnection connection = null;
			try
			{
				connection = new OdbcConnection(Helper.GetConnectionString(properties));
				schema = Helper.GetTableSchema(connection, properties.Table);
			}
			catch(Exception){}

			return schema;
		}

	}
}
