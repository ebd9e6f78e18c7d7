/*
 * Writes the rows of the single input DataTable into a configured Oracle table inside one
 * transaction, updating rows whose key already exists and inserting the rest. Execute compares the
 * input columns with the destination schema from GetSchema and fills parameterised select, insert
 * and update commands, built by Helper, for each row. ShowPropertyPage hands Properties.Clone() to
 * OracleWritePropertiesWizard and stores the wizard's result only when the dialog returns OK. The
 * static constructor loads the icon set once, and every instance takes its cache index.
 */
using System;
using System.Data;
using System.Reflection;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Drawing;
using Oracle.DataAccess.Client;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.Common;
using static Vallerio.DataSlave.Runtime;

namespace Vallerio.DataSlave.TableFunctions.Oracle
{
	/// <summary>
	/// Table Function that will write all input records to an Oracle database Table.
	/// </summary>
	public class OracleWrite : ExportTableFunction, IAddIn
	{
		#region Fields (static)

        /// <summary>
        /// Remains 0 when loading the icons throws, as the static constructor ignores the
        /// exception.
        /// </summary>
        static int _iconIndex = 0;

		#endregion

		#region Constructors (static)

		static OracleWrite()
		{
			try
			{
				// Picks the _xp icon variant when IconCache reports XP or later, then reads that
				// resource at 16, 32 and 48 pixels into one cache entry.
				string resource = "Vallerio.DataSlave.TableFunctions.Oracle.oracle_write" + (IconCache.IsXPorLater ? "_xp.ico" : ".ico");
				Icon icon16 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource), 16, 16);
				Icon icon32 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource), 32, 32);
				Icon icon48 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource), 48, 48);
				_iconIndex = IconCache.AddIcons(icon16, icon32, icon48);
			}
			catch (Exception)
			{
			}
		}

		#endregion

		#region Constructors (instance)

		/// <summary>
		/// Initializes the <see cref="OracleWrite"/> class.
		/// </summary>
		public OracleWrite()
		{
			global::Oracle.DataAccess.Client.OracleClientFactory factory;
			factory = new global::Oracle.DataAccess.Client.OracleClientFactory();
			Properties = new OracleWriteProperties();
			// Execute and ShowPropertyPage read this input as Inputs[0].
			Inputs.Add(new FunctionInput("Records To Write", "Records to be written to the configured Oracle Database.", true));
			IconIndex = _iconIndex;
		}

		#endregion
        
		#region Properties (override)

		public override string HelpKeyword { get { return "Using_DB\\UD_Write_Oracle.htm"; } }

		#endregion

		#region Properties (add-in)

		/// <summary>
		/// Gets the GUID which identifies this add-in. Do not change this value.
		/// </summary>
		public Guid AddInGuid { get { return new Guid("{40C41B6C-D319-416e-9675-28FE6DC0DE7C}"); } }

		/// <summary>
		/// Gets the short name of the add-in.
		/// </summary>
		public string AddInName { get { return "Write Oracle"; } }

		/// <summary>
		/// Gets a brief description of the add-ins functionality.
		/// </summary>
		public string AddInDescription { get { return "Writes records to a Oracle data source."; } }

		/// <summary>
		/// The add-in author.
		/// </summary>
		public string AddInAuthor { get { return "Vallerio Software Ltd."; } }

		/// <summary>
		/// The add-in version number, made of the major and minor version
		/// numbers of this assembly.
		/// </summary>
		public string AddInVersion
		{
			get
			{
				Version version = Assembly.GetExecutingAssembly().GetName().Version;
				return version.Major + "." + version.Minor;
			}
		}

		#endregion

		#region Methods (overriden)

		protected override bool ShowPropertyPage()
		{
			bool showResult = false;
			System.Data.DataTable schemaTable = null;
			// The input's DataTable is passed to the wizard; schemaTable stays null when the input
			// has no value.
			if (Inputs[0].Value != null)
			{
				schemaTable = Inputs[0].Value as System.Data.DataTable;
			}

			using (OracleWritePropertiesWizard wizard = new OracleWritePropertiesWizard(schemaTable))
			{
				wizard.Text = base.Name + " Properties";

                // The wizard edits Properties.Clone(), and only on OK is its result assigned back
                // to this.Properties.
                wizard.Properties = Properties.Clone();

				if(wizard.ShowDialog() == DialogResult.OK)
				{
					this.Properties = wizard.Properties as Properties;
                    showResult = true;
				}
			}

			return showResult;
		}

		/// <summary>
		/// Executes the table function.
		/// </summary>
		public override bool Execute(OutputStream output)
		{
			bool success = true;
			int inserted = 0;
			int updated = 0;
			int deleted = 0;

			OracleWriteProperties props = Properties as OracleWriteProperties;
			OracleConnection cn = null;
			OracleTransaction tr = null;

			try
			{
				// Each guard sets ErrorDescription and returns false before any connection is
				// opened; the finally block still ends processing and writes the summary line.
				if(props.Server == string.Empty)
				{
					ErrorDescription = "No server specified";
					return false;
				}
				if(props.Table == "")
				{
					ErrorDescription = "No destination Table specified";
					return false;
				}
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

				DataTable data = Inputs[0].Value as DataTable;
				SchemaTable sourceSchema = DataHelper.CreateSchema(data);
				SchemaTable destSchema = GetSchema();
                
				if(destSchema == null)
				{
					ErrorDescription = "Unable to open destination Table";
					return false;
				}
				// The write schema holds the source columns matched against the destination
				// columns; when none match, Execute returns true with an explanatory
				// ErrorDescription and writes nothing.
				SchemaTable writeSchema = new SchemaTable(sourceSchema.Columns.MatchingColumns(destSchema.Columns, false));

				if(writeSchema.Columns.Count == 0)
				{
					ErrorDescription = "No work to do. Source Columns do not map to destination Columns";
					return true;
				}

				writeSchema.TableName = props.Table;

				// Because of the querying abilities we always need to have the table
				// key columns so that we can search for the records
				if(writeSchema.KeyColumns.Count == 0 && destSchema.KeyColumns.Count > 0)
				{
					// Only destination keys present in the write schema can be flagged; if none
					// are, every row takes the insert path.
					foreach(SchemaColumn col in destSchema.KeyColumns)
					{
						if(writeSchema.Columns.Contains(col.Name))
						{
							writeSchema.Columns[col.Name].IsKey = true;
						}
					}
				}

				cn = new OracleConnection(Helper.GetConnectionString(props));
				cn.Open();
				tr = cn.BeginTransaction();

				// The table is emptied only on the first batch cycle, so later cycles of the same
				// run add to or update what earlier cycles wrote.
				if(props.RemoveExistingRows && Parent.BatchCycle == 1)
				{
					OracleCommand cmdDelete = new OracleCommand("DELETE FROM " + props.Table, cn);
					deleted = cmdDelete.ExecuteNonQuery();
				}

				OracleCommand cmdSelect = Helper.BuildSelectSQL(writeSchema, false, cn);
				OracleCommand cmdInsert = Helper.BuildInsertSQL(writeSchema, cn);
				OracleCommand cmdUpdate = Helper.BuildUpdateSQL(writeSchema, cn);

				base.BeginProcessing(data.Rows.Count);

				foreach(DataRow row in data.Rows)
				{
					if(StopProcessing)
						break;

					bool keyed = false;

					if(writeSchema.KeyColumns.Count > 0)
					{
						foreach(SchemaColumn col in writeSchema.KeyColumns)
						{
							// Parameters are named "Param" plus the column ordinal, e.g. Param2
							// for the column with Ordinal 2, so these names must match the ones
							// Helper gives when building the commands.
							cmdSelect.Parameters["Param" + col.Ordinal].Value = row[col.Name];
						}

						// Any non-null scalar counts as an existing row, which is then updated
						// instead of inserted; a schema with no key columns always inserts.
						object exists = cmdSelect.ExecuteScalar();
						if(exists != null)
							keyed = true;
					}

					if(keyed)
					{
						foreach(SchemaColumn col in writeSchema.Columns)
						{
							cmdUpdate.Parameters["Param" + col.Ordinal].Value = row[col.Name];
						}

						cmdUpdate.ExecuteNonQuery();
						updated++;
					}
					else
					{
						foreach(SchemaColumn col in writeSchema.Columns)
						{
							cmdInsert.Parameters["Param" + col.Ordinal].Value = row[col.Name];
						}

						cmdInsert.ExecuteNonQuery();
						inserted++;
					}
					base.UpdateProcessing();
				}
				tr.Commit();
			}
			catch(Exception ex)
			{
				success = false;
				ErrorDescription = ex.Message;

				// tr is null when the failure came before BeginTransaction, e.g. in cn.Open, so
				// nothing is committed or rolled back.
				if(tr != null)
				{
					// With RollbackOnError the transaction is rolled back and the counters and
					// processed count reset to zero; otherwise rows written before the failure are
					// committed.
					if(props.RollbackOnError)
					{
						tr.Rollback();
						base.ResetObjectsProcessed();
						updated = inserted = deleted = 0;
					}
					else
					{
						tr.Commit();
					}
				}
			}
			finally
			{
				if(cn != null && cn.State == ConnectionState.Open)
				{
					cn.Close();
				}

				base.EndProcessing();

				// The summary uses the counters as they stand after any reset, so a rolled-back
				// run reports 0 deleted, 0 updated and 0 inserted.
				if(output != null)
					output.WriteLine(base.ObjectsProcessed + " records Written. (" + deleted + " deleted, " + updated + " updated, " + inserted + " inserted)");
			}

			return success;
		}
        
		/// <summary>
		/// Obtains the schema for this AddIn instance.
		/// </summary>
		/// <returns>The schema of the items this AddIn will return/write.</returns>
		public override SchemaTable GetSchema()
		{
            // Derives the destination schema by running the preview query on the configured table
            // and building the schema from the returned DataTable; any error leaves the result
            // null, which Execute reports as unable to open the destination table.
            OracleWriteProperties props = Properties as OracleWriteProperties;
		    SchemaTable outputSchema = null;
		    OracleConnection cn = null;
		    try
		    {
                cn = new OracleConnection(Helper.GetConnectionString(props));
                OracleCommand cmdSelect = Helper.BuildSelectCommand(props.Table, QueryType.Table, cn);
                DataTable dt = Helper.GetPreviewRecords(cmdSelect);
                outputSchema = DataHelper.CreateSchema(dt);
            }
		    catch (Exception)
		    {
		        //fail silently 
		    }
		    finally
		    {
		        if (cn != null)
		        {
                    cn.Close();
		        }
		        
		    }
		    return outputSchema;
		}
		#endregion	
	}
}
