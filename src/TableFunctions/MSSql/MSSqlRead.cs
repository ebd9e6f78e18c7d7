/*
 * Reads the rows of a SQL Server query or table into DataTables, either all at once or in batches
 * of a set size. On its first BatchExecute call, MSSqlRead opens a connection, builds the select
 * command and an empty schema table, and starts a data reader. It keeps these objects in fields,
 * so later calls carry on from the same reader, and BatchEnd closes them and clears the fields.
 * Execute runs one unbounded batch between BatchStart and BatchEnd. MSSqlReadProperties adds the
 * query type and query text to the connection settings, saves and loads them as XML, and copies
 * them for the property wizard.
 */
namespace Vallerio.DataSlave.TableFunctions.MSSql {
    using System;
    using System.Xml;
    using System.Drawing;
    using System.Data;
    using System.Reflection;
    using System.Windows.Forms;
    using Vallerio.DataSlave.Mapping;
    using static Vallerio.DataSlave.Runtime;
    using Vallerio.DataSlave.Common;
    using Vallerio.DataSlave.Extensibility;

    public class MSSqlRead : BatchImportTableFunction, IAddIn {
        /// <summary>
        /// Set once by the static constructor, then copied into each instance's IconIndex by the
        /// instance constructor.
        /// </summary>
        private static int _iconIndex = 0;

        /// <summary>
        /// Chooses the icon resource with the "_xp" suffix when the icon cache reports XP or later,
        /// loads it at 16, 32 and 48 pixels, and registers the three sizes together under one
        /// index.
        /// </summary>
        static MSSqlRead() {
            string strIconName = "Vallerio.DataSlave.TableFunctions.MSSql.mssql_read" + (Runtime.IconCache.IsXPorLater ? "_xp" : "") + ".ico";

            Icon iconSmall = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(strIconName), 16, 16);
            Icon iconMedium = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(strIconName), 
                32, 32);
            Icon iconLarge = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(strIconName), 48, 48);

            _iconIndex = Runtime.IconCache.AddIcons(iconSmall, iconMedium, iconLarge);
        }

        public Guid AddInGuid {
            get { return new Guid("{32AF9415-25B5-493a-AEBF-CC4971DF578C}"); }
        }

        public string AddInName {
            get { return "Read MS SQL Server"; }
        }

        public string AddInDescription {
            get { return "Reads records from a MS SQL Server data source."; }
        }

        private DataTable _tableSchema;
        private SqlCommand _cmdSelect;
        private SqlDataReader _reader;
        private SqlConnection _connection;

        public string AddInAuthor {
            get { return "Vallerio Software Ltd."; }
        }

        public string AddInVersion {
            get {
                Version ver = Assembly.GetExecutingAssembly().GetName().Version;
                return ver.Major + "." + ver.Minor;
            }
        }

        public override string HelpKeyword {
            get { return "Using_DB\\UD_Read_SQL.htm"; }
        }

		public MSSqlRead() {
			
			// Exactly one output is added here, which BatchExecute checks for and fills through
			// Outputs[0].
			Properties = new MSSqlReadProperties();
            Outputs.Add(new FunctionOutput("Records Read", "Records successfully read from the configured MS SQL Server data source."));
            IconIndex = _iconIndex;
		}


		/// <summary>
		/// The wizard edits a clone, so cancelling leaves Properties untouched. The edited copy is
		/// adopted and true is returned only on OK, and the dialog is disposed either way.
		/// </summary>
		protected override bool ShowPropertyPage() {
			bool retVal = false;
			MSSqlReadPropertiesWizard propsWiz = new MSSqlReadPropertiesWizard();
            propsWiz.Text = Name + " Properties";
			propsWiz.Properties = Properties.Clone();
			if(propsWiz.ShowDialog() == DialogResult.OK) {
				Properties = propsWiz.Properties as Vallerio.DataSlave.Mapping.Properties;
				retVal = true;
			}
			propsWiz.Dispose();
			return retVal;
		}

		public override bool Execute(OutputStream output) {
            BatchStart(output);
            // A batch size of 0 turns off the row limit in the loop, so the whole result set goes
            // into one table.
            bool res = BatchExecute(0, output);
            BatchEnd(output);
            return res;
		}

        public override bool BatchExecute(int batchSize, OutputStream output) {

            bool success = true;

            try {

                MSSqlReadProperties props = Properties as MSSqlReadProperties;

                #region Parameter Validation
                // These early returns happen before any connection is opened, and the finally
                // block still runs, so a count line is written even on a validation failure.
                if (props.Server == String.Empty) {
                    ErrorDescription = "No server specified";
                    return false;
                }
                if (props.Database == String.Empty) {
                    ErrorDescription = "No database specified";
                    return false;
                }
                if (Outputs.Count < 1) {
                    ErrorDescription = "Inputs/Outputs are invalid";
                    return false;
                }
                #endregion

                // A null reader marks the first call of a run. Later calls skip this block and go
                // on reading after the last row already returned.
                if (_reader == null) {
                    _connection = new SqlConnection(Helper.GetConnectionString(props));
                    _connection.Open();

                    _cmdSelect = Helper.BuildSelectCommand(props.Query, props.QueryType, _connection, props.Timeout);

                    _tableSchema = Helper.CreateDataTable(_cmdSelect, "RecordsRead");

                    _reader = _cmdSelect.ExecuteReader();

                    BeginProcessing(0);
                }

                // Clone copies only the columns, so each batch gets a fresh, empty table with the
                // query's schema.
                DataTable tableSource = _tableSchema.Clone();

                // One buffer sized to the reader's field count is reused for every row.
                // LoadDataRow with true accepts each row as it is added.
                object[] valuesArr = new Object[_reader.FieldCount];

                tableSource.BeginLoadData();        // This is done outside the loop to avoid constraint checking at each insert

                #region Main Loop
                OnExecutionStarted(0);
                while (!StopProcessing) {
                    // With a batch size of 100, the loop stops once the table holds 100 rows and
                    // leaves the reader open for the next call.
                    if (batchSize != 0 && tableSource.Rows.Count >= batchSize) break;

                    if (!_reader.Read()) {
                        // Tells the batching caller that no further batches will produce rows.
                        BatchDataExhausted = true;
                        break;
                    }

                    _reader.GetValues(valuesArr);
                    tableSource.LoadDataRow(valuesArr, true);

                    UpdateProcessing();
                }

                try {
                    // Constraint checks resume here. A ConstraintException writes each row that
                    // has errors to the output, and any other exception becomes a warning line. In
                    // both cases the table is still assigned to the output and success stays true.
                    tableSource.EndLoadData();
                } 
                catch(ConstraintException) {
                    if(output != null) {
                        foreach(DataRow currRow in tableSource.Rows) {
                            if(currRow.HasErrors) {
                                output.WriteLine(Vallerio.DataSlave.Common.DataHelper.FormatRowError(currRow));
                            }
                        }
                    }
                }
				catch (Exception exGeneral) {
                    if(output != null) output.WriteLine("Warning: " + exGeneral.Message.Replace("\r\n", " "));
                }

                // Iteration complete - set the source table as the output
                Outputs[0].Value = tableSource;
                #endregion

            } catch (Exception ex) {
                // Any failure while connecting, querying or reading ends up here. Line breaks in
                // the message are replaced with spaces so the description fits on one line.
                success = false;
                ErrorDescription = ex.Message.Replace("\r\n", " ");
            } finally {
                // ObjectsProcessed is the value reported as records read. For batched runs the
                // remainder gives the rows of the current batch: with a batch size of 100, 250
                // gives 50, while 300 gives a remainder of 0 and so reports 100.
                BatchRecordsRead = ObjectsProcessed;
                if (output != null) {
                    if(batchSize == 0)
                        output.WriteLine(ObjectsProcessed + " records read.");
                    else
                        output.WriteLine((ObjectsProcessed % batchSize == 0 ? batchSize : ObjectsProcessed % batchSize) + " records read.");
                }
            }

            return success;
        }

        /// <summary>
        /// Releases the reader, then the command, then the connection, and nulls each one so the
        /// next BatchExecute opens everything again. It returns the BatchRecordsRead value last set
        /// in BatchExecute's finally block.
        /// </summary>
        public override int BatchEnd(OutputStream output) {
            base.BatchEnd(output);

            EndProcessing();

            if (_reader != null) {
                _reader.Close();
                _reader = null;
            }

            if (_cmdSelect != null) {
                _cmdSelect.Cancel();
                _cmdSelect = null;
            }

            if (_connection != null) {
                _connection.Close();
                _connection = null;
            }

            return BatchRecordsRead;
        }

	}
    /// <summary>
    /// The query type defaults to TableNames and the query to an empty string. Both setters raise
    /// OnChanged only when the value actually differs.
    /// </summary>
    public class MSSqlReadProperties : Vallerio.DataSlave.TableFunctions.MSSql.MSSqlProperties {

        private QueryType _queryType;
        private string _query;


        public MSSqlReadProperties() : base() {
            _queryType = Common.QueryType.TableNames;
            _query = "";
        }

        public Vallerio.DataSlave.Common.QueryType QueryType {
            get { return _queryType; }
            set { 
                if(_queryType != value) {
                    _queryType = value; 
                    OnChanged();
                }
            }
        }

        public string Query {
            get { return _query; }
            set { 
                if(_query != value) {
                    _query = value; 
                    OnChanged();
                }
            }
        }

        public override void SaveToXmlNode(XmlNode node) {
            base.SaveToXmlNode (node);
            // Values left at their defaults are not written, so a missing element on load leaves
            // the constructor default in place and the round trip holds.
            if (QueryType != Common.QueryType.TableNames) {
                XmlNode child = node.OwnerDocument.CreateElement("QueryType");
                child.AppendChild(node.OwnerDocument.CreateTextNode(Enum.GetName(typeof(Vallerio.DataSlave.Common.QueryType), _queryType)));
                node.AppendChild(child);
            }
            if(_query != null && _query != "") {
                XmlNode child = node.OwnerDocument.CreateElement("Query");
                child.AppendChild(node.OwnerDocument.CreateTextNode(_query));
                node.AppendChild(child);
            }
        }

        public override void LoadFromXmlNode(XmlNode node) {
            base.LoadFromXmlNode (node);

            // Read the query type
            XmlNode child = node.SelectSingleNode("QueryType");
            if (child != null) {
                try {
                    // The name is parsed case-insensitively, and a value that does not parse is
                    // ignored, keeping the current query type.
                    _queryType = (Vallerio.DataSlave.Common.QueryType)Enum.Parse(typeof(Vallerio.DataSlave.Common.QueryType), child.FirstChild.Value, true);
                } catch { }
            }

            // Read the query
            child = node.SelectSingleNode("Query");
            if (child != null) {
                _query = child.FirstChild.Value;
            }
        }

        /// <summary>
        /// Every connection setting and both query fields are copied by hand, so any setting added
        /// to these classes has to be added here, or the property wizard will drop it.
        /// </summary>
        public override Vallerio.DataSlave.Mapping.Properties Clone() {
            MSSqlReadProperties pClone = new MSSqlReadProperties();
            pClone.Server = Server;
            pClone.Username = Username;
            pClone.Password = Password;
            pClone.IntegratedSecurity = IntegratedSecurity;
            pClone.Database = Database;
            pClone.QueryType = _queryType;
            pClone.Query = _query;
            pClone.Timeout = Timeout;
            pClone.CommandTimeout = CommandTimeout;
            return pClone;
        }

    }
}
