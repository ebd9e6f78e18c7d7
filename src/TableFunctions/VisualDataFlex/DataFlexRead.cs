/*
 * Reads records from a Visual DataFlex table into DataTables, either all at once or in batches,
 * and passes each table to the single output. Execute calls BatchStart, then one BatchExecute with
 * no row limit, then BatchEnd. A batched caller must keep the same order and call BatchExecute
 * repeatedly until BatchDataExhausted is set. The open handle, record number, row total and schema
 * stay in fields between batches: the first BatchExecute opens the table, and BatchEnd closes it.
 * Each constructor raises Helper's shared instance counter, and Dispose or the finalizer lowers it
 * once.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.VisualDataFlex
{
    public class DataFlexRead : BatchImportTableFunction, IAddIn, IDisposable
    {
        /// <summary>
        /// Set once by the static constructor and shared by every instance.
        /// </summary>
        private static int _iconIndex;
        /// <summary>
        /// Zero means no table is open. BatchExecute opens one only then, and BatchEnd sets it back
        /// to zero after closing.
        /// </summary>
        private int _hFile = 0;
        private int _rowsTotal = 0;
        /// <summary>
        /// Carried across batches so that each batch continues from the record where the previous
        /// one stopped.
        /// </summary>
        private int _recordNumber;
        private SchemaTable _tableSchema;

        static DataFlexRead()
        {
            // create the icon for use in the tree view, tool bar, etc.
            string icon = "Vallerio.DataSlave.TableFunctions.VisualDataFlex.dataflex_read" + (Runtime.IconCache.IsXPorLater ? "_xp.ico" : ".ico");
            // All three sizes come from the same embedded resource and are registered together
            // under one cache index.
            Icon small = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(icon), 16, 16);
            Icon normal = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(icon), 32, 32);
            Icon large = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(icon), 48, 48);
            _iconIndex = Runtime.IconCache.AddIcons(small, normal, large);
        }

        public Guid AddInGuid { get { return new Guid("{CFFCF181-02D3-4dd7-B2FC-C3C0A9D977D8}"); } }

        public string AddInName { get { return "Read Visual DataFlex"; } }

        public string AddInDescription { get { return "Reads records from a Visual DataFlex data source."; } }

        public string AddInAuthor { get { return "Vallerio Software Ltd."; } }

        public string AddInVersion { get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString(); } }

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The flag keeps the instance counter from being lowered twice when Dispose is called
            // more than once.
            if (!disposed)
            {
                Helper.InstanceCount--;
                disposed = true;
            }
        }

        public override string HelpKeyword { get { return @"Using_DB\UD_Read_DataFlex.htm"; } }

        public DataFlexRead()
        {
            this.Properties = new DataFlexReadProperties();
            this.Outputs.Add(new FunctionOutput("Records Read", "Records successfully read from the configured Visual DataFlex data source."));
            this.IconIndex = DataFlexRead._iconIndex;
            Helper.InstanceCount++;
        }

        //In case, someone forgot to call Dispose
        ~DataFlexRead()
        {
            Dispose(false);
        }

        protected override bool ShowPropertyPage()
        {
            bool res = false;
            DataFlexReadPropertiesWizard propertiesWizard = new DataFlexReadPropertiesWizard();
            propertiesWizard.Text = this.Name + " Properties";
            // The wizard edits a clone, so cancelling leaves the current properties unchanged;
            // only OK replaces them.
            propertiesWizard.Properties = this.Properties.Clone();
            if (propertiesWizard.ShowDialog() == DialogResult.OK)
            {
                this.Properties = propertiesWizard.Properties as Properties;
                res = true;
            }
            propertiesWizard.Dispose();
            return res;
        }

        public override Boolean Execute(OutputStream output)
        {
            BatchStart(output);
            // A batch size of 0 removes the per-batch row limit, so this single call reads the
            // whole table.
            Boolean res = BatchExecute(0, output);
            BatchEnd(output);
            return res;
        }

        public override void  BatchStart(OutputStream output)
        {
            base.BatchStart(output);
            this._rowsTotal = 0;
        }

        public override Boolean BatchExecute(int batchSize, OutputStream output)
        {
            bool success = true;
            DataFlexReadProperties props = Properties as DataFlexReadProperties;
            try
            {
                // get properties
                if (props.FileList == "")
                {
                    // Fails before any table is opened, so BatchEnd then closes a handle that is
                    // still zero.
                    this.ErrorDescription = "No FileList specified";
                    return false;
                }
                // check inputs/outputs
                if (Outputs.Count < 1)
                {
                    this.ErrorDescription = "Inputs/Outputs are invalid";
                    return false;
                }
                // open the file
                if (_hFile == 0)
                {
                    // Runs only on the first batch after BatchStart, and the record count fixes
                    // the total that later batches stop at.
                    _tableSchema = Helper.GetTableSchema(props.FileList, props.Table, props.PrimaryKeyIndex);
                    _recordNumber = 0;
                    _hFile = Helper.OpenTable(props.FileList, props.Table);
                    this._rowsTotal = Helper.GetRecordCount(_hFile);
                    this.BeginProcessing(this._rowsTotal);
                }
                // create a table to hold the data
                DataTable dataTable = DataHelper.CreateTable(_tableSchema, props.Table);
                dataTable.BeginLoadData();
                OnExecutionStarted(_rowsTotal);
                // read the data into the data table
                while ((batchSize == 0 || dataTable.Rows.Count < batchSize) && (this.ObjectsProcessed < _rowsTotal) && (this.StopProcessing == false))
                {
                    // Incremented before the read, so reading starts at record 1 because the
                    // number starts at 0.
                    _recordNumber++;
                    object[] record = Helper.ReadRecord(_hFile, ref _recordNumber, _tableSchema);
                    // A null record ends the data early, even if fewer records were read than the
                    // count reported.
                    if (record == null)
                    {
                        this.BatchDataExhausted = true;
                        break;
                    }
                    dataTable.LoadDataRow(record, true);
                    this.UpdateProcessing();
                }
                // ReadRecord takes the record number by ref and can move it past gaps, so this
                // compares the records actually read, not the number reached, with the record count.
                if (this.ObjectsProcessed >= _rowsTotal)
                {
                    this.BatchDataExhausted = true;
                }
                // Finalize the data table to check for errors
                try
                {
                    // Constraints are checked only here. A constraint failure still passes the
                    // table on, and rows with errors are written to the output.
                    dataTable.EndLoadData();
                }
                catch (ConstraintException)
                {
                    if (output != null)
                    {
                        foreach (DataRow row in dataTable.Rows)
                        {
                            if (row.HasErrors)
                                output.WriteLine(DataHelper.FormatRowError(row));
                        }
                    }
                }
                catch (Exception e)
                {
                    if (output != null)
                        output.WriteLine("Warning: " + e.Message.Replace("\r\n", " "));
                }
                // pass the data table to the outputs
                this.Outputs[0].Value = dataTable;
            }
            catch (Exception e)
            {
                success = false;
                this.ErrorDescription = e.Message.Replace("\r\n", " ");
            }
            finally
            {
                // Set even when an error ends the batch; it is the running total, not this batch's
                // count.
                this.BatchRecordsRead = this.ObjectsProcessed;
                if (output != null)
                    if (batchSize == 0)
                        output.WriteLine(this.ObjectsProcessed.ToString() + " records read.");
                    else
                        output.WriteLine((this.ObjectsProcessed % batchSize == 0 ? batchSize : this.ObjectsProcessed % batchSize).ToString() + " records read.");
            }
            return success;
        }

        public override Int32 BatchEnd(OutputStream output)
        {
            base.BatchEnd(output);
            this.EndProcessing();
            // The handle is reset after closing so that a later run opens the table again.
            Helper.CloseTable(_hFile);
            _hFile = 0;
            return BatchRecordsRead;
        }
    }
}
