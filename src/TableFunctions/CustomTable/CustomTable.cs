/*
 * An import table function that keeps a table of hand-entered records in its one output, with the
 * column layout held in CustomTableProperties.Schema. Users edit it through a property wizard, and
 * the accepted schema is applied to the output table. Loading from XML rebuilds a column-less
 * table from the stored schema. Execute swaps the output for a fresh copy of the current rows, so
 * the stored data is the result.
 */
using System;
using System.Drawing;
using System.Data;
using System.Xml;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;

using Vallerio.DataSlave.Common;
using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.CustomTable
{
	public class CustomTable : ImportTableFunction, IAddIn
	{
		/// <summary>
		/// Shared by every instance and set once by the static constructor from the icon cache.
		/// </summary>
		static int _iconIndex;
		
		static CustomTable() 
		{
			// One of two embedded icon resources is chosen by IconCache.IsXPorLater, and the same
			// resource stream is then opened once per icon size.
			string resource = "Vallerio.DataSlave.TableFunctions.CustomTable." + (IconCache.IsXPorLater ? "custom_table_xp.ico" : "custom_table.ico");
			Icon iconSmall = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource), 16, 16);
			Icon iconMedium = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource), 32, 32);
			Icon iconLarge = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource), 48, 48);
			_iconIndex = Vallerio.DataSlave.Runtime.IconCache.AddIcons(iconSmall, iconMedium, iconLarge);
		}

		public CustomTable()
		{
			base.Properties = new CustomTableProperties();

			// Execute, ShowPropertyPage and LoadFromXmlNode all work on this first output, which
			// starts as an empty table.
			Outputs.Add(new FunctionOutput("Custom Records", "Records manually created."));
			Outputs[0].Value = new DataTable();
			
			IconIndex = _iconIndex;
			SaveData = true;
		}

		#region IAddIn member
		public Guid AddInGuid
		{
			get
			{
				return new Guid("{AD84FF02-6D10-4242-AE78-483FE5386C57}");
			}
		}

		public string AddInName
		{
			get
			{
				return "Custom Table";
			}
		}

		public string AddInDescription
		{
			get
			{
				return "Allows creation of a custom table, disconnected from any backend database.";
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
				return version.Major + "." + version.Minor;
			}
		}
		#endregion

		public override string HelpKeyword
		{
			get
			{
				return @"Using_DB\UD_Custom.htm";
			}
		}

		public override bool Execute(OutputStream output)
		{
			base.BeginProcessing(1);
			
			// When the output is not a DataTable, it is left untouched and the method still
			// reports progress and returns true.
			if (Outputs[0].Value is DataTable)
			{
				DataTable table = Outputs[0].Value as DataTable;
				// Clone copies the columns but no rows. The rows are re-added from their
				// ItemArray, and AcceptChanges leaves every copied row in the Unchanged state.
				DataTable newTable = table.Clone();

				foreach (DataRow row in table.Rows) 
					newTable.Rows.Add(row.ItemArray);
				newTable.AcceptChanges();

				Outputs[0].Value = newTable;
			}

			base.UpdateProcessing();
			Thread.Sleep(100);
			base.EndProcessing();

			return true;
		}

		protected override bool ShowPropertyPage()
		{
			bool accepted = false;
			bool defaultSchema = true;

			// defaultSchema stays true unless the output table already holds at least one row;
			// with 0 rows, the wizard opens with true.
			if (Outputs[0].Value != null && 
				Outputs[0].Value is DataTable &&
				(Outputs[0].Value as DataTable).Rows.Count > 0) 
				defaultSchema = false;

			CustomTablePropertiesWizard propertyPage = new CustomTablePropertiesWizard(defaultSchema);
			propertyPage.Text = Name + " Properties";
			// The wizard edits a clone, so cancelling leaves the current Properties as they were.
			propertyPage.Properties = Properties.Clone();

			if (propertyPage.ShowDialog() == DialogResult.OK)
			{
				Properties = propertyPage.Properties as Properties;
	
				DataTable oldTable = Outputs[0].Value as DataTable;
				// Only an empty table is replaced before the schema is applied. A table with rows
				// keeps them and is updated in place.
				if (oldTable.Rows.Count == 0)
				{
					Outputs[0].Value = new DataTable();
				}
				Common.DataHelper.UpdateTableWithSchema(Outputs[0].Value as DataTable, 
					(Properties as CustomTableProperties).Schema);
				
				accepted = true;
			}
			// Disposal runs whether the dialog was accepted or cancelled.
			propertyPage.Dispose();

			return accepted;
		}

		public override void Reset()
		{
		}

		public override void LoadFromXmlNode(XmlNode node)
		{
			base.LoadFromXmlNode(node);

			CustomTableProperties props = Properties as CustomTableProperties;
			if (Outputs[0].Value != null)
			{
				DataTable oldTable = Outputs[0].Value as DataTable;
				
				// The table is rebuilt only when the loaded output has no columns and the schema
				// has some. For example, 0 columns against 3 schema columns gives a new table
				// shaped by the schema, while a table with any columns is kept as loaded.
				if (oldTable.Columns.Count == 0 && 
					props.Schema.Columns.Count > 0)
				{
					Outputs[0].Value = new DataTable();
					
					Vallerio.DataSlave.Common.DataHelper.UpdateTableWithSchema(
						Outputs[0].Value as DataTable, props.Schema);
				}
			}
		}
	}
}
