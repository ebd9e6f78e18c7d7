/*
 * Writes the rows of its single input table into a destination table over OLE DB. Execute matches
 * the source columns against the destination schema from GetSchema and chooses key columns. It can
 * delete existing rows on the first batch cycle, then runs a keyed lookup for each row to choose
 * between an update and an insert. With RollbackOnError all statements share one transaction,
 * committed at the end or rolled back on the first exception. The counts are written to the output
 * stream whether or not the run succeeds.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;
using static Vallerio.DataSlave.Runtime;

namespace Vallerio.DataSlave.TableFunctions.OleDb
{
	/// <summary>
	/// Writes its input rows to a table through an OLE DB connection: a row whose key is found is
	/// updated, any other row is inserted.
	/// </summary>
	public class OleDbWrite : ExportTableFunction, IAddIn
	{
		/// <summary>
		/// Position of this function's icon set in IconCache. The static constructor fills it once,
		/// and every instance copies it.
		/// </summary>
		private static int _iconIndex;

		static OleDbWrite()
		{
			// The resource name selects the _xp variant when IconCache reports XP or later. The
			// same resource is loaded three times, once for each size.
			string name = "Vallerio.DataSlave.TableFunctions.OleDb.oledb_write" + (IconCache.IsXPorLater ? "_xp.ico" : ".ico");
			Icon icon16 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(name), 16, 16);
			Icon icon32 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(name), 32, 32);
			Icon icon48 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(name), 48, 48);
			_iconIndex = IconCache.AddIcons(icon16, icon32, icon48);
		}

		public OleDbWrite()
		{
			Properties = new OleDbWriteProperties();
			Inputs.Add(new FunctionInput("Records To Write", "Records to be written to the configured OLE DB data source.", true));
			IconIndex = _iconIndex;
		}

		#region IAddIn Members

		public Guid AddInGuid { get { return new Guid("{3C0F5B52-8E1A-4D47-9B6E-2A4F7D13C8E5}"); } }
		public string AddInName { get { return "Write OLE DB"; } }
		public string AddInDescription { get { return "Writes records to an OLE DB data source."; } }
		public string AddInAuthor { get { return "Vallerio Software Ltd."; } }
		public string AddInVersion
		{
			get
			{
				Version v = Assembly.GetExecutingAssembly().GetName().Version;
				return v.Major + "." + v.Minor;
			}
		}
		public override string HelpKeyword { get { return "Using_DB\\UD_Write_OLEDB.htm"; } }

		#endregion

		/// <summary>
		/// The wizard edits a clone with the input's columns as the source schema, so cancelling
		/// leaves the current properties untouched.
		/// </summary>
		protected override bool ShowPropertyPage()
		{
			bool result = false;
			// If the input value is null or not a DataTable, the wizard receives null.
			OleDbWritePropertiesWizard wizard = new OleDbWritePropertiesWizard(Inputs[0].Value as DataTable);
			wizard.Text = Name + " Properties";
			wizard.Properties = Properties.Clone();
			if(wizard.ShowDialog() == DialogResult.OK)
			{
				Properties = wizard.Properties as Properties;
				result = true;
			}
			wizard.Dispose();
			return result;
		}

		public override bool Execute(OutputStream output)
		{
			bool success = true;
			// These counters feed the final log line. They are set back to zero when the
			// transaction is rolled back.
			int inserted = 0, updated = 0, deleted = 0;
			OleDbWriteProperties properties = Properties as OleDbWriteProperties;
			OleDbConnection connection = null;
			DbTransaction transaction = null;

			try
			{
				// Each early return still runs the finally block, which closes nothing and logs
				// zero counts.
				if(properties.ConnectionString == "")
				{
					ErrorDescription = "No connection string specified";
					return false;
				}
				if(properties.Table == "")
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
				DataTable sourceData = Inputs[0].Value as DataTable;
				SchemaTable destinationSchema = GetSchema();
				if(destinationSchema == null)
				{
					ErrorDescription = "Unable to open destination Table";
					return false;
				}

				// Only the columns both tables have are written; without source keys the
				// destination's keys are used.
				SchemaTable schema = new SchemaTable(DataHelper.CreateSchema(sourceData).Columns.MatchingColumns(destinationSchema.Columns, false));
				if(schema.Columns.Count == 0)
				{
					ErrorDescription = "No work to do. Source Columns do not map to destination Columns";
					// Returns true: no matching columns counts as success with nothing written,
					// even though ErrorDescription is set.
					return true;
				}
				schema.TableName = properties.Table;
				// Source keys take priority. Only when none survive the match are destination keys
				// copied, and only those among the matched columns.
				if(schema.KeyColumns.Count == 0)
				{
					foreach(SchemaColumn column in destinationSchema.KeyColumns)
					{
						if(schema.Columns.Contains(column.Name))
							schema.Columns[column.Name].IsKey = true;
					}
				}

				connection = new OleDbConnection(properties.ConnectionString);
				connection.Open();
				// Without this, transaction stays null and each statement commits on its own, so
				// rows written before a failure remain.
				if(properties.RollbackOnError)
					transaction = connection.BeginTransaction();

				// Names are bracketed only when one of them needs it, as not every provider
				// accepts brackets.
				bool bracketNames = !DataHelper.IsSafeName(properties.Table);
				foreach(SchemaColumn column in schema.Columns)
					bracketNames |= !DataHelper.IsSafeName(column.Name);

				// Existing rows are removed only on the first batch cycle, so later cycles add to
				// what the first one wrote.
				if(properties.RemoveExistingRows && Parent.BatchCycle == 1)
				{
					OleDbCommand remove = new OleDbCommand("DELETE FROM " + (bracketNames ? DataHelper.BracketName(properties.Table) : properties.Table), connection);
					remove.Transaction = transaction;
					deleted = remove.ExecuteNonQuery();
				}

				OleDbCommand selectCommand = DataHelper.BuildSelectSQL(schema, false, connection, bracketNames);
				OleDbCommand insertCommand = DataHelper.BuildInsertSQL(schema, connection, bracketNames);
				OleDbCommand updateCommand = DataHelper.BuildUpdateSQL(schema, connection, bracketNames);
				// OLE DB refuses to run a command on a connection with a pending transaction
				// unless the command is enlisted in it. With no transaction this assigns null.
				selectCommand.Transaction = insertCommand.Transaction = updateCommand.Transaction = transaction;

				BeginProcessing(sourceData.Rows.Count);
				foreach(DataRow row in sourceData.Rows)
				{
					if(StopProcessing)
						break;

					bool rowExists = false;
					// With no key column, rowExists stays false and every row is inserted.
					if(schema.KeyColumns.Count > 0)
					{
						foreach(SchemaColumn column in schema.KeyColumns)
							selectCommand.Parameters["@" + DataHelper.SafeName(column.Name, false)].Value = row[column.Name];
						// Any returned first value means the key was found; a null result means no
						// match.
						rowExists = selectCommand.ExecuteScalar() != null;
					}

					OleDbCommand command = rowExists ? updateCommand : insertCommand;
					foreach(SchemaColumn column in schema.Columns)
						command.Parameters["@" + DataHelper.SafeName(column.Name, false)].Value = row[column.Name];
					command.ExecuteNonQuery();
					if(rowExists)
						updated++;
					else
						inserted++;
					UpdateProcessing();
				}

				if(transaction != null)
					transaction.Commit();
			}
			catch(Exception e)
			{
				success = false;
				ErrorDescription = e.Message;
				// Rolled back work is not counted, so the log reports nothing written.
				if(transaction != null)
				{
					transaction.Rollback();
					ResetObjectsProcessed();
					inserted = updated = deleted = 0;
				}
			}
			finally
			{
				// Runs on every path, including early returns and failures, so the connection is
				// never left open.
				if(connection != null && connection.State == ConnectionState.Open)
					connection.Close();
				EndProcessing();
				if(output != null)
					output.WriteLine(ObjectsProcessed + " records Written. (" + deleted + " deleted, " + updated + " updated, " + inserted + " inserted)");
			}
			return success;
		}

		/// <summary>
		/// The destination table's columns and keys, or null when it can't be read.
		/// </summary>
		public override SchemaTable GetSchema()
		{
			OleDbWriteProperties properties = Properties as OleDbWriteProperties;
			// Builds a new connection from the current properties on each call, separate from the
			// one Execute opens.
			return new OleDbDDLManager().GetTableSchema(new OleDbConnection(properties.ConnectionString), properties.Table);
		}
	}
}
