/*
 * Two table functions move records between a SQL Server Compact database file and the pipeline's
 * DataTables. Each is driven by a properties object that saves itself as child XML elements and
 * raises OnChanged only when a setter receives a different value. The reader opens a connection
 * and data reader on its first BatchExecute call and keeps them in fields, so each later call
 * returns the next slice of rows on its single output until BatchEnd closes them; Execute runs one
 * unlimited batch through that same path. The writer takes a DataTable from its single input and
 * matches its columns against the destination table. Inside one transaction it updates rows whose
 * key values already exist and inserts the rest, optionally deleting all rows first on batch cycle
 * 1. Both show a wizard on a clone of their properties and adopt the edited copy only when the
 * dialog returns OK.
 */
using System;
using System.IO;
using System.Data;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Data.Common;
using System.Data.SqlServerCe;

using Vallerio.DataSlave.Extensibility;
using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.MSSqlCe
{
	/// <summary>
	/// Provides basic properties used throughout this assembly
	/// </summary>
	public abstract class MSSqlCeProperties : Properties
	{
		/// <summary>
		/// Both start as empty strings; SaveToXmlNode writes nothing for an empty value, so a saved
		/// default loads back as empty.
		/// </summary>
		private string _database = "";
		private string _databasePassword = "";

		protected MSSqlCeProperties()
		{
		}

		/// <summary>
		/// The name of the database
		///		A path to file can be be a .sdf
		/// </summary>
		public string Database
		{
			get { return _database; }
			set
			{
				// Returning early on an equal value keeps OnChanged from firing on no-op
				// assignments, such as Clone copying default values into a fresh object.
				if (_database == value) return;
				_database = value;
				OnChanged();
			}
		}

		public string DatabasePassword
		{
			get { return _databasePassword; }
			set
			{
				if (_databasePassword == value) return;
				_databasePassword = value;
				OnChanged();
			}
		}

		#region Load/Save
		/// <summary>
		/// Saves the current state of this object to an XmlNode
		/// </summary>
		public override void SaveToXmlNode(XmlNode node)
		{
			XmlNode parameter;

			// An element is written only for a non-empty value, so on load an absent element
			// leaves the field at its current value.
			if (!string.IsNullOrEmpty(_database))
			{
				// The database path is saved under the element name Filename, while
				// LoadFromXmlNode also accepts Database.
				parameter = node.OwnerDocument.CreateElement("Filename");
				parameter.AppendChild(node.OwnerDocument.CreateTextNode(_database));
				node.AppendChild(parameter);
			}

			if (string.IsNullOrEmpty(_databasePassword) == false)
			{
				parameter = node.OwnerDocument.CreateElement("DatabasePassword");
				parameter.AppendChild(node.OwnerDocument.CreateTextNode(_databasePassword));
				node.AppendChild(parameter);
			}
		}

		public override void LoadFromXmlNode(XmlNode node)
		{
			XmlNode parameter;

			// Filename is tried first and Database only when Filename is missing; if both are
			// absent _database keeps its current value.
			parameter = node.SelectSingleNode("Filename");
			if (parameter == null)
				parameter = node.SelectSingleNode("Database");
			if (parameter != null)
				_database = parameter.FirstChild.Value;

			parameter = node.SelectSingleNode("DatabasePassword");
			if (parameter != null)
				_databasePassword = parameter.FirstChild.Value;
		}
		#endregion

	}

	/***********************************************************************/
	/// <summary>
	/// Provides the behaviour of properties used in the SqlCeRead table function
	/// </summary>
	public class MSSqlCeReadProperties : MSSqlCeProperties
	{
		/// <summary>
		/// Defaults to Sql; SaveToXmlNode omits the QueryType element for this value, so a missing
		/// element on load keeps the default.
		/// </summary>
		private QueryType _queryType = QueryType.Sql;
		private string _query = "";

		public MSSqlCeReadProperties()
		{
		}

		public QueryType QueryType
		{
			get { return _queryType; }
			set
			{
				if (_queryType == value) return;
				_queryType = value;
				OnChanged();
			}
		}

		public string Query
		{
			get { return _query; }
			set
			{
				if (_query == value) return;
				_query = value;
				OnChanged();
			}
		}

		#region Load/Save
		/// <summary>
		/// Saves the current state of this object to an XmlNode
		/// </summary>
		public override void SaveToXmlNode(XmlNode node)
		{
			base.SaveToXmlNode(node);

			XmlNode parameter;

			// Only a non-default query type is written, as the enum member name from Enum.GetName,
			// which LoadFromXmlNode parses back case-insensitively.
			if (_queryType != QueryType.Sql)
			{
				parameter = node.OwnerDocument.CreateElement("QueryType");
				parameter.AppendChild(node.OwnerDocument.CreateTextNode(Enum.GetName(typeof(QueryType), _queryType)));
				node.AppendChild(parameter);
			}

			if (_query != null && _query != "")
			{
				parameter = node.OwnerDocument.CreateElement("Query");
				parameter.AppendChild(node.OwnerDocument.CreateTextNode(_query));
				node.AppendChild(parameter);
			}
		}

		public override void LoadFromXmlNode(XmlNode node)
		{
			XmlNode parameter;

			base.LoadFromXmlNode(node);

			parameter = node.SelectSingleNode("QueryType");
			if (parameter != null)
			{
				try
				{
					// A name that fails to parse is swallowed and _queryType keeps its previous
					// value, so an unknown stored type does not fail the load.
					_queryType = (QueryType)Enum.Parse(typeof(QueryType), parameter.FirstChild.Value, true);
				}
				catch (Exception)
				{
				}
			}

			parameter = node.SelectSingleNode("Query");
			if (parameter != null)
			{
				_query = parameter.FirstChild.Value;
			}
		}

		public override Properties Clone()
		{
			// Base values are copied through the Database and DatabasePassword properties because
			// their fields are private to MSSqlCeProperties.
			MSSqlCeReadProperties p = new MSSqlCeReadProperties();
			p.Database = Database;
			p.DatabasePassword = DatabasePassword;

			p.QueryType = _queryType;
			p.Query = _query;

			return p;
		}
		#endregion

	}

	/***********************************************************************/
	/// <summary>
	/// Provides the behaviour of properties used in the SqlCeWrite table function
	/// </summary>
	public class MSSqlCeWriteProperties : MSSqlCeProperties
	{
		private string _table = "";
		/// <summary>
		/// Defaults are false here and true for _rollbackOnError; the XML records only the
		/// non-default value of each flag.
		/// </summary>
		private bool _removeExistingRows = false;
		private bool _rollbackOnError = true;

		public MSSqlCeWriteProperties()
		{
		}

		public string Table
		{
			get { return _table; }
			set
			{
				if (_table == value) return;
				_table = value;
				OnChanged();
			}
		}

		public bool RemoveExistingRows
		{
			get { return _removeExistingRows; }
			set
			{
				if (_removeExistingRows == value) return;
				_removeExistingRows = value;
				OnChanged();
			}
		}

		public bool RollbackOnError
		{
			get { return _rollbackOnError; }
			set
			{
				if (_rollbackOnError == value) return;
				_rollbackOnError = value;
				OnChanged();
			}
		}

		#region Load/Save
		public override void SaveToXmlNode(XmlNode node)
		{
			base.SaveToXmlNode(node);
			XmlNode parameter;
			if (_table != null && _table != "")
			{
				parameter = node.OwnerDocument.CreateElement("Table");
				parameter.AppendChild(node.OwnerDocument.CreateTextNode(_table));
				node.AppendChild(parameter);
			}

			// Each flag is written only when it differs from its default, with the text True or
			// False.
			if (_removeExistingRows)
			{
				parameter = node.OwnerDocument.CreateElement("RemoveExistingRows");
				parameter.AppendChild(node.OwnerDocument.CreateTextNode("True"));
				node.AppendChild(parameter);
			}

			if (_rollbackOnError == false)
			{
				parameter = node.OwnerDocument.CreateElement("RollbackOnError");
				parameter.AppendChild(node.OwnerDocument.CreateTextNode("False"));
				node.AppendChild(parameter);
			}
		}

		public override void LoadFromXmlNode(XmlNode node)
		{
			base.LoadFromXmlNode(node);

			XmlNode parameter;

			parameter = node.SelectSingleNode("Table");
			if (parameter != null)
				_table = parameter.FirstChild.Value;

			// Presence alone sets the flag to true; the element's text is not read.
			parameter = node.SelectSingleNode("RemoveExistingRows");
			if (parameter != null)
				_removeExistingRows = true;

			// Presence alone turns rollback off, whatever the element's text.
			parameter = node.SelectSingleNode("RollbackOnError");
			if (parameter != null)
				_rollbackOnError = false;
		}

		public override Properties Clone()
		{
			MSSqlCeWriteProperties p = new MSSqlCeWriteProperties();
			p.Database = Database;
			p.DatabasePassword = DatabasePassword;

			p.Table = _table;
			p.RemoveExistingRows = _removeExistingRows;
			p.RollbackOnError = RollbackOnError;

			return p;
		}
		#endregion
	}

	/***********************************************************************/
	/// <summary>
	/// Provides the behaviour of the SqlCeRead table function
	/// </summary>
	public sealed class MSSqlCeRead : BatchImportTableFunction, IAddIn
	{
		#region Resources
		/// <summary>
		/// Stays 0 unless the static constructor finds the icon resources and stores the index
		/// IconCache returns; instances copy it into IconIndex.
		/// </summary>
		static readonly int InternalIconIndex = 0;

		static MSSqlCeRead()
		{
			// The resource name ends in _xp.ico when IconCache reports XP or later and in .ico
			// otherwise.
			string icon = "Vallerio.DataSlave.TableFunctions.MSSqlCe.mssqlce_read" + (IconCache.IsXPorLater ? "_xp.ico" : ".ico");
			// Three streams are opened on the same resource so that each Icon constructor below
			// reads from a stream of its own.
			System.IO.Stream stream16 = Assembly.GetExecutingAssembly().GetManifestResourceStream(icon);
			System.IO.Stream stream32 = Assembly.GetExecutingAssembly().GetManifestResourceStream(icon);
			System.IO.Stream stream48 = Assembly.GetExecutingAssembly().GetManifestResourceStream(icon);
			// If the resource is missing, nothing is registered and InternalIconIndex remains 0.
			if (stream16 == null ||
				stream32 == null ||
				stream48 == null) return;

			Icon icon16 = new Icon(stream16, 16, 16);
			Icon icon32 = new Icon(stream32, 32, 32);
			Icon icon48 = new Icon(stream48, 48, 48);

			InternalIconIndex = IconCache.AddIcons(icon16, icon32, icon48);
		}
		#endregion

		#region IAddIn
		/// <summary>
		/// Gets the globally unique identifier, whenever this Add-In is installed.
		/// </summary>
		public Guid AddInGuid
		{
			get { return new Guid("{4C3873EB-0C86-4A02-8F9F-9A40AE4C4D27}"); }
		}

		/// <summary>
		/// Gets the name of the Add-In, whenever it is installed.
		/// </summary>
		public string AddInName
		{
			get { return "Read MS SQL Server Compact 3.5"; }
		}

		/// <summary>
		/// Gets the descripton of the Add-In, whenever it is installed.
		/// </summary>
		public string AddInDescription
		{
			get { return "Reads records from a MS SQL Server Compact 3.5 data source."; }
		}

		/// <summary>
		/// Gets the author of the Add-In, whenever it is installed.
		/// </summary>
		public string AddInAuthor
		{
			get { return "Vallerio Software Ltd."; }
		}

		/// <summary>
		/// Gets the version of the Add-In, whenever it is installed.
		/// </summary>
		public string AddInVersion
		{
			get
			{
				Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
				// Reports only the major and minor parts of the assembly version, e.g. 2.1 for an
				// assembly versioned 2.1.4.0.
				return v.Major + "." + v.Minor;
			}
		}
		#endregion

		public override string HelpKeyword { get { return @"Using_DB\UD_Read_SQL.htm"; } }

		public MSSqlCeRead()
		{
			// Each instance gets fresh default properties and one output, which BatchExecute fills
			// with its DataTable.
			Properties = new MSSqlCeReadProperties();
			Outputs.Add(new FunctionOutput("Records Read", "Records successfully read from the configured MS SQL Server Compact 3.5 data source."));
			IconIndex = InternalIconIndex;
		}

		// ----------------------------------------------------
		// User Interface Members
		// ----------------------------------------------------
		#region UI
		protected override bool ShowPropertyPage()
		{
			bool modified = false;
			using (MSSqlCeReadPropertiesWizard form =
					   new MSSqlCeReadPropertiesWizard())
			{
				form.Text = Name + " Properties";
				// The wizard edits a clone, so cancelling leaves the current properties untouched;
				// only OK adopts the copy and returns true.
				form.Properties = Properties.Clone();

				if (form.ShowDialog() == DialogResult.OK)
				{
					Properties = form.Properties as Properties;
					modified = true;
				}
			}

			return modified;
		}
		#endregion

		/// <summary>
		/// Batch size 0 means no row limit, so BatchExecute reads until the reader is exhausted or
		/// a stop is requested, and BatchEnd then closes the reader and connection.
		/// </summary>
		public override bool Execute(OutputStream output)
        {
            BatchStart(output);
            bool ret = BatchExecute(0, output);
            BatchEnd(output);
            return ret;
        }

		// ----------------------------------------------------
		// Execution Members
		// ----------------------------------------------------
		#region Exceute

		DataTable _tableSchema;
		/// <summary>
		/// These fields carry the open connection, command and reader between BatchExecute calls; a
		/// null _reader means no read is in progress yet.
		/// </summary>
		SqlCeCommand _cmdSelect = null;
		SqlCeDataReader _reader = null;
		SqlCeConnection _connection = null;

        public override bool BatchExecute(int batchSize, OutputStream output)
		{
            bool ret = true;

			MSSqlCeReadProperties properties = Properties as MSSqlCeReadProperties;
			if (properties == null)
			{
				ErrorDescription = "No properties found.";
				return false;
			}

			try
			{
				if (properties.Database == string.Empty)
				{
					ErrorDescription = "No database specified";
					return false;
				}

				// The result is placed in Outputs[0], so at least one output must exist.
				if (Outputs.Count < 1)
				{
					ErrorDescription = "Inputs/Outputs are invalid";
					return false;
				}

				// Build if not already in progress
				if (_reader == null)
				{
                    // Runs only on the first call of a batched run; later calls reuse the open
                    // reader and continue from the row where the previous batch stopped.
                    _connection = new SqlCeConnection(Helper.GetConnectionString(properties));
					_connection.Open();

					_cmdSelect = Helper.BuildSelectCommand(properties.Query, properties.QueryType, _connection);
					// The schema table is built once and cloned for every batch, so each call
					// returns a new, empty DataTable with the same columns.
					_tableSchema = Helper.CreateDataTable(_cmdSelect, "RecordsRead");

					_reader = _cmdSelect.ExecuteReader();

					// BeginProcessing runs once per run, so ObjectsProcessed keeps counting across
					// batches.
					this.BeginProcessing();
				}

				DataTable data = _tableSchema.Clone();
				// One buffer sized to the reader's field count is reused for every row.
				object[] rowData = new object[_reader.FieldCount];

				// BeginLoadData defers constraint checking until EndLoadData, which is where any
				// violation surfaces.
				data.BeginLoadData();
				this.OnExecutionStarted();
				// The loop ends when the batch holds batchSize rows (0 means unlimited), when
				// StopProcessing is set, or when the reader runs out; with batchSize 500 a call
				// yields at most 500 rows.
				while ((batchSize == 0 || data.Rows.Count < batchSize) &&
                        !StopProcessing)
				{
					if (!_reader.Read())
					{
						// Tells the caller no further batches are needed; the reader stays open
						// until BatchEnd.
						BatchDataExhausted = true;
						break;
					}

					_reader.GetValues(rowData);
					// Passing true marks each loaded row Unchanged rather than Added.
					data.LoadDataRow(rowData, true);
					
					this.UpdateProcessing();
				}

				try
				{
					data.EndLoadData();
				}
				catch (ConstraintException)
				{
					if (output != null)
					{
						foreach (DataRow row in data.Rows)
						{
							if (row.HasErrors)
								output.WriteLine(DataHelper.FormatRowError(row));
						}
					}
				}
				catch (Exception e)
				{
					// Any other EndLoadData failure is reported only as a one-line warning, and
					// the batch still counts as successful.
					if (output != null)
						output.WriteLine("Warning: " + e.Message.Replace("\r\n", " "));
				}

                Outputs[0].Value = data;
			}
			catch (Exception e)
			{
				ret = false;
				// Line breaks are replaced by spaces so the error description stays on one line.
				ErrorDescription = e.Message.Replace("\r\n", " ");
			}
			finally
			{
                // The finally block also runs on the early validation returns, so BatchRecordsRead
                // and the count line are produced even then.
                BatchRecordsRead = this.ObjectsProcessed;

                if (output != null)
                {
                    // ObjectsProcessed is cumulative, so a batched read derives this batch's count
                    // with a modulus: with batchSize 100, after 250 rows it prints 50, and after
                    // 300 rows the remainder 0 is shown as a full batch of 100.
                    if (batchSize == 0)
                        output.WriteLine(this.ObjectsProcessed + " records read.");
                    else
                        output.WriteLine(((this.ObjectsProcessed % batchSize) == 0 ? batchSize : (this.ObjectsProcessed % batchSize)) + " records read.");
                }
			}
			
			return ret;
		}

        /// <summary>
        /// Closes the reader before the connection and clears all three fields, so the next
        /// BatchExecute opens a new connection; it returns the count stored by the last
        /// BatchExecute.
        /// </summary>
        public override int BatchEnd(OutputStream output)
        {
            base.BatchEnd(output);

            this.EndProcessing();

			if (_reader != null)
			{
				_reader.Close();
				_reader = null;
			}

			_cmdSelect = null;

			if (_connection != null)
			{
				_connection.Close();
				_connection = null;
			}

            return BatchRecordsRead;
        }
		#endregion

	}

	/***********************************************************************/
	/// <summary>
	/// Provides the behaviour of the SqlCeWrite table function
	/// </summary>
	public sealed class MSSqlWrite : ExportTableFunction, IAddIn
	{
		#region Resources
		/// <summary>
		/// Registered the same way as the reader's icon, from the mssqlce_write resources.
		/// </summary>
		static readonly int InternalIconIndex = 0;

		static MSSqlWrite()
		{
			string icon = "Vallerio.DataSlave.TableFunctions.MSSqlCe.mssqlce_write" + (IconCache.IsXPorLater ? "_xp.ico" : ".ico");
			System.IO.Stream stream16 = Assembly.GetExecutingAssembly().GetManifestResourceStream(icon);
			System.IO.Stream stream32 = Assembly.GetExecutingAssembly().GetManifestResourceStream(icon);
			System.IO.Stream stream48 = Assembly.GetExecutingAssembly().GetManifestResourceStream(icon);
			if (stream16 == null ||
				stream32 == null ||
				stream48 == null) return;

			Icon icon16 = new Icon(stream16, 16, 16);
			Icon icon32 = new Icon(stream32, 32, 32);
			Icon icon48 = new Icon(stream48, 48, 48);

			InternalIconIndex = IconCache.AddIcons(icon16, icon32, icon48);
		}
		#endregion

		#region IAddIn
		/// <summary>
		/// Gets the globally unique identifier, whenever this Add-In is installed.
		/// </summary>
		public Guid AddInGuid
		{
			get { return new Guid("{34D15541-2C89-4467-BE43-8249D47F1CBD}"); }
		}

		/// <summary>
		/// Gets the name of the Add-In, whenever it is installed.
		/// </summary>
		public string AddInName
		{
			get { return "Write MS SQL Server Compact 3.5"; }
		}

		/// <summary>
		/// Gets the descripton of the Add-In, whenever it is installed.
		/// </summary>
		public string AddInDescription
		{
			get { return "Writes records to a MS SQL Server Compact 3.5 data source."; }
		}

		/// <summary>
		/// Gets the author of the Add-In, whenever it is installed.
		/// </summary>
		public string AddInAuthor
		{
			get { return "Vallerio Software Ltd."; }
		}

		/// <summary>
		/// Gets the version of the Add-In, whenever it is installed.
		/// </summary>
		public string AddInVersion
		{
			get
			{
				Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
				return v.Major + "." + v.Minor;
			}
		}
		#endregion

		public override string HelpKeyword { get { return @"Using_DB\UD_Write_SQL.htm"; } }

		public MSSqlWrite()
		{
			Properties = new MSSqlCeWriteProperties();
			// The single input holds the DataTable that Execute writes; ShowPropertyPage also
			// passes it to the wizard when it is one.
			Inputs.Add(new FunctionInput("Records To Write", "Records to be written to the configured MS SQL Server Compact 3.5 Database.", true));
			IconIndex = InternalIconIndex;
		}

		// ----------------------------------------------------
		// User Interface Members
		// ----------------------------------------------------
		#region UI
		protected override bool ShowPropertyPage()
		{
			bool modified = false;
			DataTable input = null;
			// The as cast yields null when the input is not a DataTable, and the wizard then opens
			// without input data.
			if (Inputs[0].Value != null) input = Inputs[0].Value as DataTable;
			using (MSSqlCeWritePropertiesWizard form =
					   new MSSqlCeWritePropertiesWizard(input))
			{
				form.Text = Name + " Properties";
				form.Properties = Properties.Clone();

				if (form.ShowDialog() == DialogResult.OK)
				{
					Properties = form.Properties as Properties;
					modified = true;
				}
			}

			return modified;
		}
		#endregion

		// ----------------------------------------------------
		// Execution Members
		// ----------------------------------------------------
		#region Exceute

		public override bool Execute(OutputStream output)
		{
			// Counters for the summary line; all three are reset to 0 when the transaction is
			// rolled back.
			bool ret = true;
			int iInsert = 0;
			int iUpdate = 0;
			int iDelete = 0;

			MSSqlCeWriteProperties properties = this.Properties as MSSqlCeWriteProperties;
			if (properties == null)
			{
				ErrorDescription = "No properties found.";
				return false;
			}

			// Declared outside the try so the catch can roll back or commit and the finally can
			// close the connection.
			SqlCeConnection cnn = null; SqlCeTransaction trans = null;
			try
			{
				if (properties.Database == string.Empty)
				{
					ErrorDescription = "No database specified";
					return false;
				}

				if (properties.Database == string.Empty)
				{
					ErrorDescription = "No database specified";
					return false;
				}

				if (properties.Table == "")
				{
					ErrorDescription = "No destination Table specified";
					return false;
				}

				if (Inputs.Count < 1)
				{
					ErrorDescription = "Inputs/Outputs are invalid";
					return false;
				}

				if (Inputs[0].Value == null)
				{
					ErrorDescription = "No input records to write";
					return false;
				}

				// Get the data to write
				DataTable sourceData = this.Inputs[0].Value as DataTable;
				if (sourceData == null)
				{
					ErrorDescription = "Unable to open source Table";
					return false;
				}

				// The source schema is derived from the input table itself.
				SchemaTable srcSchema = DataHelper.CreateSchema(sourceData);

				// Make sure the specified table exists in the database
				SchemaTable destSchema = GetSchema();
				// GetSchema opens its own connection and returns null on any failure, which is
				// reported here as a destination that cannot be opened.
				if (destSchema == null)
				{
					ErrorDescription = "Unable to open destination Table";
					return false;
				}

				// Find the matching columns
				SchemaTable tableSchema = new SchemaTable(srcSchema.Columns.MatchingColumns(destSchema.Columns, false));
				// Only columns present in both source and destination are written; with none in
				// common the method returns true without touching the database.
				if (tableSchema.Columns.Count == 0)
				{
					ErrorDescription = "No work to do. Source Columns do not map to destination Columns";
					return true;
				}

				// Gives the matched schema the destination table name, so the commands built from
				// it target that table.
				tableSchema.TableName = properties.Table;

				// Preserve the key columns, if we have any
				if (tableSchema.KeyColumns.Count == 0 &&
					destSchema.KeyColumns.Count > 0)
				{
					// When the source carries no key columns, the destination's keys are marked on
					// the matching columns, so existing rows can be found and updated instead of
					// inserted again.
					foreach (SchemaColumn column in destSchema.KeyColumns)
					{
						if (tableSchema.Columns.Contains(column.Name))
							tableSchema.Columns[column.Name].IsKey = true;
					}
				}

				// Now its time to apply the changes

				cnn = new SqlCeConnection(Helper.GetConnectionString(properties));
				cnn.Open();

                // All deletes, updates and inserts of this call share this one transaction.
                trans = cnn.BeginTransaction();

				// Existing rows are deleted only on batch cycle 1, so a batched run clears the
				// table once and later batches add to it.
				if (properties.RemoveExistingRows && this.Parent.BatchCycle == 1)
				{
					// The table name goes through DataHelper.BracketName before it is concatenated
					// into the statement.
					SqlCeCommand cmd = new SqlCeCommand("DELETE FROM " + DataHelper.BracketName(properties.Table), cnn);
					cmd.Transaction = trans;
					iDelete = cmd.ExecuteNonQuery();
				}

				// Build the commands we'll need
				SqlCeCommand cmdSelectSql = Helper.BuildSelectSQL(tableSchema, false, cnn);
				// Each command is enlisted in the transaction explicitly before it runs on this
				// connection.
				cmdSelectSql.Transaction = trans;

				SqlCeCommand cmdInsertSql = Helper.BuildInsertSQL(tableSchema, cnn);
				cmdInsertSql.Transaction = trans;

				SqlCeCommand cmdUpdateSql = Helper.BuildUpdateSQL(tableSchema, cnn);
				cmdUpdateSql.Transaction = trans;

				this.BeginProcessing(sourceData.Rows.Count);

				foreach (DataRow sourceRow in sourceData.Rows)
				{
					// A stop request ends the loop, but the rows written so far are still
					// committed below.
					if (this.StopProcessing) break;

					bool fExists = false;
					// Check if the record exists
					if (tableSchema.KeyColumns.Count > 0)
					{
						foreach (SchemaColumn col in tableSchema.KeyColumns)
						{
							// Parameters are found by the name @Param plus the column's Ordinal,
							// so the Helper builders must use that naming; a key column with
							// ordinal 2 binds @Param2.
							cmdSelectSql.Parameters["@Param" + col.Ordinal].Value = sourceRow[col.Name];
						}

						// A non-null scalar means a row with these key values exists; with no key
						// columns, every row is inserted.
						object existingValue = cmdSelectSql.ExecuteScalar();
						if (existingValue != null)
							fExists = true;
					}

					// Execute the Insert/Update commands
					if (fExists)
					{
						// Updates bind every matched column, keys included, using the same ordinal
						// naming.
						foreach (SchemaColumn col in tableSchema.Columns)
						{
							cmdUpdateSql.Parameters["@Param" + col.Ordinal].Value = sourceRow[col.Name];
						}

						cmdUpdateSql.ExecuteNonQuery();
						iUpdate++;
						this.UpdateProcessing();
					}
					else
					{
						foreach (SchemaColumn col in tableSchema.Columns)
						{
							cmdInsertSql.Parameters["@Param" + col.Ordinal].Value = sourceRow[col.Name];
						}

						cmdInsertSql.ExecuteNonQuery();
						iInsert++;
						this.UpdateProcessing();
					}
				}

                // Reached only after every row succeeds; an exception goes to the catch, which
                // chooses between rollback and commit.
                trans.Commit();
			}
			catch (Exception e)
			{
				ret = false;
				ErrorDescription = e.Message;

                if (trans != null)
                {
                    // With RollbackOnError, everything this call did is undone, including the
                    // initial delete, and the counters are zeroed so the summary reports 0.
                    // Otherwise the rows written before the failure are committed.
                    if (properties.RollbackOnError)
                    {
                        trans.Rollback();
                        this.ResetObjectsProcessed();
                        iUpdate = 0;
                        iInsert = 0;
                        iDelete = 0;
                    }
                    else
                    {
                        trans.Commit();
                    }
                }
			}
			finally
			{
				// Only an open connection is closed; the summary line is written after success,
				// failure and early returns alike.
				if (cnn != null && cnn.State == ConnectionState.Open)
					cnn.Close();
				this.EndProcessing();

				if (output != null)
					output.WriteLine(this.ObjectsProcessed + " records Written. (" + iDelete + " deleted, " + iUpdate + " updated, " + iInsert + " inserted)");
			}

			return ret;
		}

		/// <summary>
		/// Describes the destination table from the rows Helper.GetPreviewRecords returns for a
		/// select built from the table name. Any exception yields null, and the connection is
		/// closed in finally once it has been obtained.
		/// </summary>
		public override SchemaTable GetSchema()
		{
			MSSqlCeWriteProperties properties = this.Properties as MSSqlCeWriteProperties;
			if (properties == null)
				return null;

			SchemaTable schema = null;
			SqlCeConnection cnn = null;
			try
			{
				cnn = Helper.GetConnection(properties);
				// The table name is passed as the query text, with QueryType.Sql.
				SqlCeCommand cmd = Helper.BuildSelectCommand(properties.Table, Common.QueryType.Sql, cnn);

				DataTable rows = Helper.GetPreviewRecords(cmd);
				schema = DataHelper.CreateSchema(rows);
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				if (cnn != null)
					cnn.Close();
			}

			return schema;
		}

		#endregion

	}
}
