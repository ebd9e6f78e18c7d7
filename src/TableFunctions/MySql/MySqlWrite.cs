/*
 * Writes the rows of an input DataTable into a configured MySQL table as an add-in table function.
 * The static constructor loads the embedded icons once into a shared cache, and each instance gets
 * write properties and one input. ShowPropertyPage lets a wizard edit a clone of the properties
 * and keeps the result only on OK. Execute checks the settings, reads the destination schema
 * through GetSchema and keeps only the columns that match the input. Inside a single transaction
 * it may delete existing rows, then looks up each row by key to decide between an update and an
 * insert. On failure it rolls back or commits according to RollbackOnError, and it closes the
 * connection and reports counts on every exit.
 */
using MySql.Data.MySqlClient;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;
using SchemaColumn = Vallerio.DataSlave.Schema.SchemaColumn;

using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Vallerio.DataSlave.TableFunctions.MySql {
	public class MySqlWrite : ExportTableFunction, IAddIn {
		#region Constructors
		/// <summary>
		/// Shared by all instances. It stays 0 if icon loading throws, because the exception is
		/// swallowed.
		/// </summary>
		static private int _iconIndex;

		static MySqlWrite() {
			try {
				// The resource name takes the "_xp" variant when IconCache reports XP or later.
				string iconFile = "Vallerio.DataSlave.TableFunctions.MySql.mysql_write" + (Vallerio.DataSlave.Runtime.IconCache.IsXPorLater ? "_xp.ico" : ".ico");
				Icon icon16 = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(iconFile), 16, 16);
				Icon icon32 = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(iconFile), 32, 32);
				Icon icon48 = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(iconFile), 48, 48);
				_iconIndex = Vallerio.DataSlave.Runtime.IconCache.AddIcons(icon16, icon32, icon48);
			} catch (Exception) {
			}
		}

		public MySqlWrite() {
			Properties = new MySqlWriteProperties();
			Inputs.Add(new FunctionInput("Records To Write", "Records to be written to the configured MySQL Database.", true));
			IconIndex = _iconIndex;
		}
		#endregion

		#region Properties
		public Guid AddInGuid {
			get {
				return new Guid("{4F73C955-896F-4e2e-9F2B-6FE0601095FD}");
			}
		}

		public string AddInName {
			get {
				return "Write MySQL";
			}
		}

		public string AddInDescription {
			get {
				return "Writes records to a MySQL data source.";
			}
		}

		public string AddInAuthor {
			get {
				return "Vallerio Software Ltd.";
			}
		}

		public string AddInVersion {
			get {
				Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
				return ver.Major + "." + ver.Minor;
			}
		}

		public override string HelpKeyword {
			get {
				return "Using_DB\\UD_Write_MySQL.htm";
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Show the Function Properties Dialog
		/// </summary>
		protected override bool ShowPropertyPage() {
			bool returnFlag = false;
			DataTable preview = null;

			// Get a preview from the input (if it exists)
			if (Inputs[0].Value != null) {
				// The "as" cast gives null for a value that is not a DataTable, in which case the
				// wizard gets no preview.
				preview = Inputs[0].Value as DataTable;
			}
			MySqlWritePropertiesWizard propsForm = new MySqlWritePropertiesWizard(preview);
			propsForm.Text = Name + " Properties";
			// The wizard edits a clone, so cancelling leaves the current Properties untouched.
			propsForm.Properties = Properties.Clone();
			if (propsForm.ShowDialog() == DialogResult.OK) {
				Properties = propsForm.Properties as MySqlWriteProperties;
				returnFlag = true;
			}
			// The form is disposed on both the OK and the cancel path, after its Properties have
			// been read.
			propsForm.Dispose();
			return returnFlag;
		}

		public override bool Execute(OutputStream output) {
			bool returnFlag = true;
			int inserted = 0, updated = 0, removed = 0;
			MySqlWriteProperties props = Properties as MySqlWriteProperties;
			MySqlConnection conn = null;
			MySqlTransaction trans = null;

			try {
				// Validate Parameters
				if (props.Server == String.Empty) {
					ErrorDescription = "No server specified";
					return false;
				}
				if (props.Database == String.Empty) {
					ErrorDescription = "No database specified";
					return false;
				}
				if (props.Table == "") {
					ErrorDescription = "No destination Table specified";
					return false;
				}
				if (Inputs.Count < 1) {
					ErrorDescription = "Inputs/Outputs are invalid";
					return false;
				}
				if (Inputs[0].Value == null) {
					ErrorDescription = "No input records to write";
					return false;
				}
				DataTable Records = Inputs[0].Value as DataTable;
				SchemaTable inSchema = DataHelper.CreateSchema(Records);
				SchemaTable outSchema = this.GetSchema();
				if (outSchema == null) {
					ErrorDescription = "Unable to open destination Table";
					return false;
				}
				// The working schema holds only the input columns that MatchingColumns finds among
				// the destination columns.
				SchemaTable schema = new SchemaTable(inSchema.Columns.MatchingColumns(outSchema.Columns, false));
				// Returns true, which is success, even though ErrorDescription is set, so a run
				// with nothing to map is not treated as a failure.
				if (schema.Columns.Count == 0) {
					ErrorDescription = "No work to do. Source Columns do not map to destination Columns";
					return true;
				}
				schema.TableName = props.Table;
				// When the input carries no key columns, the destination's key columns that are
				// also in the working schema are marked as keys, so row lookups use them.
				if (schema.KeyColumns.Count == 0 && outSchema.KeyColumns.Count > 0) {
					foreach (SchemaColumn col in outSchema.KeyColumns) {
						if (schema.Columns.Contains(col.Name))
							schema.Columns[col.Name].IsKey = true;
					}
				}
				// Open Connection
				conn = new MySqlConnection(Helper.GetConnectionString(props));
				conn.Open();
				// The delete, every update and every insert run on this one transaction, so a
				// single Commit or Rollback covers the whole run.
				trans = conn.BeginTransaction();

				// Delete Existing Rows
				if (props.RemoveExistingRows && Parent.BatchCycle == 1) {
					MySqlCommand deleteCmd = new MySqlCommand("DELETE FROM " + props.Table, conn);
					deleteCmd.Transaction = trans;
					removed = deleteCmd.ExecuteNonQuery();
				}

				// Create Insert, Select and Update Commands
				MySqlCommand selectCmd = Helper.BuildSelectSQL(schema, false, conn);
				selectCmd.Transaction = trans;
				MySqlCommand insertCmd = Helper.BuildInsertSQL(schema, conn);
				insertCmd.Transaction = trans;
				MySqlCommand updateCmd = Helper.BuildUpdateSQL(schema, conn);
				updateCmd.Transaction = trans;

				// Process Rows
				BeginProcessing(Records.Rows.Count);
				foreach (DataRow row in Records.Rows) {
					// A stop request leaves the loop and reaches Commit, so the rows processed so
					// far are kept.
					if (StopProcessing) break;
					bool update = false;
					// search if this records' primary columns are in destination Table
					if (schema.KeyColumns.Count > 0) {
						foreach (SchemaColumn col in schema.KeyColumns) {
							selectCmd.Parameters["?Param" + col.Ordinal].Value = row[col.Name];
						}
						// A non-null scalar means a row with these key values already exists, so
						// the row is updated. Without key columns, every row is inserted.
						object existingValue = selectCmd.ExecuteScalar();
						if (existingValue != null)
							update = true;
					}
					if (update) {
						foreach (SchemaColumn col in schema.Columns) {
							updateCmd.Parameters["?Param" + col.Ordinal].Value = row[col.Name];
						}
						updateCmd.ExecuteNonQuery();
						updated++;
						UpdateProcessing();
					} else {
						foreach (SchemaColumn col in schema.Columns) {
							insertCmd.Parameters["?Param" + col.Ordinal].Value = row[col.Name];
						}
						insertCmd.ExecuteNonQuery();
						inserted++;
						UpdateProcessing();
					}
				}
				trans.Commit();
			} catch (Exception ex) {
				returnFlag = false;
				ErrorDescription = ex.Message;
				if (trans != null) {
					// With rollback on, nothing is kept and the counters are reset, so the summary
					// reports zeros. With it off, the rows written before the error are committed.
					if (props.RollbackOnError) {
						trans.Rollback();
						ResetObjectsProcessed();
						updated = 0;
						inserted = 0;
						removed = 0;
					} else {
						trans.Commit();
					}
				}
			} finally {
				// Runs on success, on failure and on the early validation returns.
				if (conn != null && conn.State == ConnectionState.Open)
					conn.Close();
				EndProcessing();
				// ObjectsProcessed is the base-class progress count that UpdateProcessing advances
				// once per written row.
				if (output != null)
					output.WriteLine(ObjectsProcessed + " records Written. (" + removed + " deleted, " + updated + " updated, " + inserted + " inserted)");
			}
			return returnFlag;
		}

		/// <summary>
		/// Reads the table's columns from a preview query. Any exception is swallowed and null is
		/// returned, which Execute reports as "Unable to open destination Table".
		/// </summary>
		public override SchemaTable GetSchema() {
			MySqlWriteProperties props = Properties as MySqlWriteProperties;
			SchemaTable schema = null;
			MySqlConnection conn = null;
			try {
				conn = new MySqlConnection(Helper.GetConnectionString(props));
				MySqlCommand mySqlCmd = Helper.BuildSelectCommand(props.Table, QueryType.Preview, conn);
				DataTable data = Helper.GetPreviewRecords(mySqlCmd);
				schema = DataHelper.CreateSchema(data);
			} catch (Exception) {
			} finally {
				if (conn != null) {
					conn.Close();
				}
			}
			return schema;
		}
		#endregion
	}
}
