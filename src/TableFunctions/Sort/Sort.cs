/*
 * Sorts a single input DataTable by a configured list of columns and publishes the sorted copy as
 * the function's output, as a table-function add-in. The static constructor registers the icons
 * once, and each instance then wires one input, one output and a SortProperties object.
 * ShowPropertyPage lets the user edit a copy of those settings, offering the current input table's
 * column names, and keeps the copy only on OK. Execute turns ColumnSorting into a DataTable sort
 * expression, copies rows in that order into a schema-only clone of the input, reports progress
 * per row and records any exception message in ErrorDescription.
 */
using System;
using System.Data;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Wizard;
using Vallerio.DataSlave.UI.Controls;
using static Vallerio.DataSlave.Runtime;

namespace Vallerio.DataSlave.TableFunctions.Sort
{
	public class Sort : TableFunction, IAddIn
	{
		public Guid AddInGuid { get { return new Guid("{99E789FA-BFF1-4bc9-9374-93C36EF02321}"); } }
		public string AddInName { get { return "Sort"; } }
		public string AddInDescription { get { return "Provides multi-column sorting of tabular data."; } }
		public string AddInAuthor { get { return "Vallerio Software Ltd."; } }
		public string AddInVersion 
		{
			get
			{
				Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
				return v.Major.ToString() + "." + v.Minor.ToString();
			}
		}

		// Icon loaded from resources.
		private static int _iconIndex = 0;
		private static int _outputIconIndex = 0;
		/// <summary>
		/// Runs once before the first instance is built, so the indices used by the instance
		/// constructor are already set; each icon resource is read at 16, 32 and 48 pixels and its
		/// XP variant is chosen when available.
		/// </summary>
		static Sort()
		{
			// Load Icon Resources.
			string iconName = "Vallerio.DataSlave.TableFunctions.Sort.sort" + (IconCache.IsXPorLater ? "_xp.ico" : ".ico");
			Icon icon16 = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(iconName), 16, 16);
			Icon icon32 = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(iconName), 32, 32);
			Icon icon48 = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(iconName), 48, 48);
			_iconIndex = IconCache.AddIcons(icon16, icon32, icon48);

			iconName = "Vallerio.DataSlave.TableFunctions.Sort.sort_output" + (IconCache.IsXPorLater ? "_xp.ico" : ".ico");
			icon16 = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(iconName), 16, 16);
			icon32 = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(iconName), 32, 32);
			icon48 = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(iconName), 48, 48);
			_outputIconIndex = IconCache.AddIcons(icon16, icon32, icon48);
		}		
	
		public Sort() : base()
		{
			this.Properties = new SortProperties();
			this.Inputs.Add(new FunctionInput("Input","Table to be sorted.", true));
            this.Outputs.Add(new FunctionOutput("Output", "Sorted Table.", _outputIconIndex));
            this.IconIndex = _iconIndex;
		}

        public override string HelpKeyword
		{
			get { return "Using_DB\\UD_Sort.htm"; }
		}

		protected override bool ShowPropertyPage()
		{
			bool r = false;
			SortPropertiesWizard ui = new SortPropertiesWizard();
			ui.Text = this.Name + " Properties";
			// The wizard works on a clone so that cancelling leaves the live properties untouched.
			ui.Properties = this.Properties.Clone();
			// Column names are offered only when the first input already holds a DataTable;
			// otherwise the list stays empty.
			if (this.Inputs.Count > 0)
			{
				if (this.Inputs[0].Value is DataTable)
				{
					DataTable table = (DataTable)this.Inputs[0].Value;
					foreach (DataColumn col in table.Columns)
					{
						ui.Columns.Add(col.ColumnName);
					}
				}
			}
			if (ui.ShowDialog() == DialogResult.OK)
			{
				this.Properties = ui.Properties as Properties;
				r = true;
			}
			ui.Dispose();
			return r;
		}

		public override bool Execute(OutputStream output)
		{
			bool ret = true;
			DataTable inTable = null;
            DataTable outTable = null;
			try
			{
				// Fails without throwing when there is no first input, it is not a DataTable, or
				// there is no output slot.
				if (this.Inputs.Count <= 0 || !(this.Inputs[0].Value is DataTable) || this.Outputs.Count < 1)
				{
					this.ErrorDescription = "Inputs/Outputs are invalid";
					ret = false;
				}
				else
				{
					SortProperties props = (SortProperties)this.Properties;
					// Get handle to input and output tables.
					inTable = (DataTable)this.Inputs[0].Value;
                    // DataTable.Clone copies the schema but no rows, so the sorted rows can be
                    // added afresh.
                    outTable = inTable.Clone();

					// Begin progress reporting.
					this.BeginProcessing(inTable.Rows.Count);
					// Build sort string.
					StringBuilder sortString = new StringBuilder();
					foreach (ColumnSort colSort in props.ColumnSorting)
					{
						// Ascending adds nothing after the space, descending adds DESC; for Name
						// ascending then Age descending the result is "Name ,Age DESC".
						sortString.Append((sortString.Length == 0 ? String.Empty : ",") + colSort.ColumnName + " " + (colSort.Direction == SortDirections.Ascending ? "" : "DESC"));
					}
                    // The empty filter selects every row, and the sort string orders them; an
                    // unknown column name throws here and is caught below.
                    DataRow[] rows = inTable.Select("", sortString.ToString());
					foreach (DataRow row in rows)
					{
                        // Copies the values into a new row of the output table rather than moving
                        // the source row.
                        outTable.Rows.Add(row.ItemArray);
						// Update progress bar.
						this.UpdateProcessing();
					}
				}
			}
			catch (Exception e)
			{
				ret = false;
				this.ErrorDescription = e.Message;
			}
			finally
			{
                // Set the output to the sorted results.
                this.Outputs[0].Value = outTable;
				// End progress reporting.
				this.EndProcessing();
				//Write to the output.
				if( output != null && inTable != null )
				{
					// Reports the input row count, not the number of rows actually copied.
					output.WriteLine( inTable.Rows.Count + " rows Sorted." );
				}
			}
			return ret;
		}
	}
}
