/*
 * Writes the rows of an input DataTable into a Visual DataFlex table through the Helper class, as
 * an export step with one input and an add-in identity. The static constructor loads the step's
 * icons once, and each instance copies the cached index and increments Helper.InstanceCount, which
 * Dispose or the finalizer decrements again. Execute checks the properties and loads the
 * destination schema through GetSchema. It then opens the table, optionally starts a transaction
 * and clears old rows, and updates or inserts each input row before closing the table and writing
 * a summary line. ShowPropertyPage edits a copy of the properties, and the copy is kept only when
 * the dialog returns OK.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Data;

using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.VisualDataFlex
{
	public class DataFlexWrite : ExportTableFunction, IAddIn, IDisposable
	{
        /// <summary>
        /// Image list index shared by every instance; set once by the static constructor and copied
        /// into IconIndex by each constructor.
        /// </summary>
        private static int _iconIndex;
        
        /// <summary>
		/// Status of the class instance
		/// </summary>
        private bool disposed = false;

		/// <summary>
		/// Runs once before the first instance is created; the resource name ends in "_xp.ico" when
		/// IconCache.IsXPorLater is true and ".ico" otherwise, and the same resource is loaded at
		/// three sizes.
		/// </summary>
		static DataFlexWrite()
        {
            // compute filename of icon resource in this assembly
            string resIcon = "Vallerio.DataSlave.TableFunctions.VisualDataFlex.dataflex_write" + (IconCache.IsXPorLater ? "_xp.ico" : ".ico");

            // grab (rescale) icons from this assembly
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            Icon I16 = new Icon(thisAssembly.GetManifestResourceStream(resIcon), 16, 16);
            Icon I32 = new Icon(thisAssembly.GetManifestResourceStream(resIcon), 32, 32);
            Icon I48 = new Icon(thisAssembly.GetManifestResourceStream(resIcon), 48, 48);

            // register icons with UI services and save imagelist index for reference by TableFunction instances
            _iconIndex = IconCache.AddIcons(I16, I32, I48);
        }

        #region IAddIn Members
        /// <summary>
        /// Creates a new Guid object on each read, but always with the same fixed value.
        /// </summary>
        public Guid AddInGuid
        {
            get
            {
                return new Guid("{85071DC5-8848-4c43-BEBB-C04A478F2857}");
            }
        }

        public string AddInName
        {
            get
            {
                return "Write Visual DataFlex";
            }
        }

        public string AddInDescription
        {
            get
            {
                return "Writes records to a Visual DataFlex data source.";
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
                return v.Major.ToString() + "." + v.Minor.ToString();
            }
        }
        #endregion

        # region Dispose
        /// <summary>
        /// Declared with new, so it hides the base Dispose. A call through an ExportTableFunction
        /// reference runs the base method, while a call through IDisposable reaches this one
        /// because the class lists the interface itself.
        /// </summary>
        public new void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing argument is not used; both the explicit and the finalizer paths only
        /// adjust the shared instance counter.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // check to see if Dispose has already been called
            if (!this.disposed)
            {
                // update flexdata library references
                Helper.InstanceCount--;
            }
            this.disposed = true;
        }

        #endregion Dispose

        public override string HelpKeyword
        {
            get
            {
                return "Using_DB\\UD_Write_DataFlex.htm";
            }
        }

        /// <summary>
        /// Each constructed instance increments Helper.InstanceCount once, and Dispose or the
        /// finalizer undoes this.
        /// </summary>
        public DataFlexWrite()
        {
            this.Properties = new DataFlexWriteProperties();

            // Default parameter settings
            this.Inputs.Add(new FunctionInput("Records To Write", "Records to be written to the configured Visual DataFlex Database.", true));

            this.IconIndex = _iconIndex;

            // update flexdata library references
            Helper.InstanceCount++;
        }

        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~DataFlexWrite()
        {
            // Simply call Dispose(false).
            this.Dispose(false);
        }

        /// <summary>
        /// Passes the current input to the wizard, or null if it is missing or not a DataTable. The
        /// wizard works on a clone, so Cancel leaves this.Properties unchanged, and the method
        /// returns true only on OK.
        /// </summary>
        protected override bool ShowPropertyPage()
        {
            bool ret = false;

            DataTable dt = null;
            if (this.Inputs[0].Value != null)
            {
                dt = this.Inputs[0].Value as DataTable;
            }
            DataFlexWritePropertiesWizard flexWriteProps =
                new DataFlexWritePropertiesWizard(dt);
            flexWriteProps.Text = this.Name + " Properties";
            flexWriteProps.Properties = this.Properties.Clone();

            if (flexWriteProps.ShowDialog() == DialogResult.OK)
            {
                // The as cast leaves Properties null if the wizard holds an object of another
                // type.
                this.Properties = flexWriteProps.Properties as Properties;
                ret = true;
            }
            // A form shown with ShowDialog is not disposed when it closes, so it is released here.
            flexWriteProps.Dispose();
            return ret;
        }

        /// <summary>
        /// Returns false on a failed check or an exception and true otherwise. The counters feed
        /// the summary that the finally block always writes.
        /// </summary>
        public override bool Execute(OutputStream output)
        {
            bool ret = true;
            int insertCount = 0;
            int updateCount = 0;
            int deleteCount = 0;

            // A tableHandle of 0 means no table was opened. An orderHandle of -1 means no lookup
            // index, in which case every row takes the insert path.
            int tableHandle = 0,
                orderHandle = -1;
            bool beganTransaction = false;

            DataFlexWriteProperties myFlexProps = (DataFlexWriteProperties)this.Properties;

            try
            {
                // Validate settings
                if (myFlexProps.FileList == "")
                {
                    this.ErrorDescription = "No FileList specified";
                    return false;
                }
                if (myFlexProps.Table == "")
                {
                    this.ErrorDescription = "No destination Table specified";
                    return false;
                }
                if (this.Inputs.Count < 1)
                {
                    this.ErrorDescription = "Inputs/Outputs are invalid";
                    return false;
                }
                if (this.Inputs[0].Value == null)
                {
                    this.ErrorDescription = "No input records to write";
                    return false;
                }

                // Get input table and define schema
                DataTable inputTable = this.Inputs[0].Value as DataTable;
                SchemaTable inputSchema = DataHelper.CreateSchema(inputTable);

                // Get destination table and define schema
                SchemaTable destinationSchema = this.GetSchema();
                if (destinationSchema == null)
                {
                    this.ErrorDescription = "Unable to open destination Table";
                    return false;
                }

                // Define output schema that contains columns common to input and output
                SchemaTable outputSchema = new SchemaTable(inputSchema.Columns.MatchingColumns(destinationSchema.Columns, false));
                if (outputSchema.Columns.Count == 0)
                {
                    this.ErrorDescription = "No work to do. Source Columns do not map to destination Columns";
                    // Treated as success: the message is recorded but true is returned, and the
                    // finally block still reports zero records.
                    return true;
                }
                outputSchema.TableName = myFlexProps.Table;

                // Attempt to find lookup Index that corresponds to destination Primary Keys if available.
                if (outputSchema.KeyColumns.Count > 0)
                {
                    orderHandle = Helper.GetMatchingIndex(myFlexProps.FileList,
                        myFlexProps.Table, outputSchema.KeyColumns, destinationSchema);
                }

                // Open DataFlex Table
                tableHandle = Helper.OpenTable(myFlexProps.FileList, myFlexProps.Table);
                if (tableHandle == 0)
                {
                    this.ErrorDescription = "Unable to open destination Table";
                    return false;
                }

                // Begin transaction
                if (myFlexProps.RollbackOnError)
                {
                    beganTransaction = Helper.TransactionStart();
                }

                // Delete existing records
                // If this is a "Continous Batch Cycle", then don't delete anything!
                if (myFlexProps.RemoveExistingRows && this.Parent.BatchCycle == 1)
                {
                    deleteCount = Helper.DeleteAllRecords(tableHandle);
                }

                // Begin updating progress counter
                this.BeginProcessing(inputTable.Rows.Count);


                // Iterate through all records in input Table.
                bool recordFound;
                // StopProcessing is checked before each row. Breaking out still reaches the commit
                // below, so rows already saved are kept.
                foreach (DataRow sourceRow in inputTable.Rows)
                {
                    if (this.StopProcessing)
                    {
                        break;
                    }

                    recordFound = false;
                    // Without a lookup index no search is done and the row is treated as new.
                    if (orderHandle > -1)
                    {
                        // Fill Table output record so that Table write can find if record exists.
                        recordFound = Helper.FindRecord(tableHandle, orderHandle, destinationSchema, sourceRow);
                    }
                    // The counters rise only when SaveRecord reports success, but UpdateProcessing
                    // is called for every row that reaches a save.
                    if (recordFound)
                    {
                        // Update record
                        
                        // Read record to obtain a lock
                        Helper.ReRead();

                        // Set record content
                        Helper.FillRecord(tableHandle, outputSchema.Columns, sourceRow, destinationSchema);

                        // Save changes
                        if (Helper.SaveRecord(tableHandle))
                        {
                            updateCount++;
                        }

                        if (!beganTransaction)
                        {
                            Helper.TransactionCommit();
                        }
                        this.UpdateProcessing();
                    }
                    else
                    {
                        // Insert record

                        // Clear record content
                        Helper.ClearRecord(tableHandle);

                        // Set record content
                        Helper.FillRecord(tableHandle, outputSchema.Columns, sourceRow, destinationSchema);

                        // Save new record
                        if (Helper.SaveRecord(tableHandle))
                        {
                            insertCount++;
                        }
                        this.UpdateProcessing();
                    }
                }
                // Commit transaction
                if (beganTransaction)
                {
                    Helper.TransactionCommit();
                }
            }
            catch (Exception e)
            {
                ret = false;
                this.ErrorDescription = e.Message;

                // Rollback transaction
                if (beganTransaction)
                {
                    Helper.TransactionRollback();
                    this.ResetObjectsProcessed(); // nothing should work
                    updateCount = 0;
                    insertCount = 0;
                    deleteCount = 0;
                }
            }
            finally
            {
                // Also called with handle 0 when an early return happened before the table was
                // opened.
                Helper.CloseTable(tableHandle);

                this.EndProcessing();

                // Send exit notifiction messages to output
                if (output != null)
                {
                    // With ObjectsProcessed 10, 0 deleted, 4 updated and 6 inserted, this writes
                    // "10 records Written. (0 deleted, 4 updated, 6 inserted)".
                    output.WriteLine(this.ObjectsProcessed.ToString() 
                        + " records Written. (" 
                        + deleteCount.ToString()
                        + " deleted, " 
                        + updateCount.ToString()
                        + " updated, " 
                        + insertCount.ToString()
                        + " inserted)"
                    );
                }
            }
            return ret;
        }

        /// <summary>
        /// Any exception from Helper.GetTableSchema is swallowed and null is returned; Execute
        /// treats null as a table that could not be opened.
        /// </summary>
        public override SchemaTable GetSchema()
        {
            SchemaTable ret = null;
            DataFlexWriteProperties myFlexProps = (DataFlexWriteProperties)this.Properties;
            try
            {
                ret = Helper.GetTableSchema(myFlexProps.FileList, myFlexProps.Table);
            }
            catch (Exception)
            {
            }
            return ret;
        }
	}
}
