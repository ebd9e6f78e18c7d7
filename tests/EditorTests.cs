/*
 * Tests the editor window: its palette lists one item per table-function add-in; a map built in
 * it, saved, reopened and run writes sorted rows to a text file; and, with auto-execute off, rows
 * typed into a table's grid after its property page reach the run. Test parallelization is turned
 * off for the assembly because the tests share the runtime, its settings and the files under
 * TestHome.Folder.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Vallerio.DataSlave.MapEditor;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.TableFunctions.CustomTable;
using Vallerio.DataSlave.TableFunctions.Sort;
using Vallerio.DataSlave.TableFunctions.TextFile;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Controls.Mapping;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataSlave.Tests
{
	public class EditorTests
	{
		[Fact]
		public void StartCreatesTheWindowWithThePaletteOfLoadedAddIns()
		{
			TestHome.Use();
			using (EditorDialog editor = Program.CreateEditor(null))
			{
				SkinnedListBar palette = TestHome.Find<SkinnedListBar>(editor);
				string[] items = palette.Groups.Cast<ListBarGroup>().SelectMany(g => g.Items.Cast<ListBarItem>()).Select(i => i.Caption).ToArray();
				Assert.Contains("Merge", items);
				// The palette count must equal the number of table-function add-ins, so none is
				// missing or shown twice.
				Assert.Equal(Vallerio.DataSlave.Runtime.AddIns.Cast<Vallerio.DataSlave.Extensibility.AddIn>().Count(a => typeof(Vallerio.DataSlave.Mapping.TableFunction).IsAssignableFrom(a.Type)), items.Length);
			}
		}
	
		[Fact]
		public void AMapMadeInTheWindowIsSavedOpenedAgainAndRunWithItsMessagesShown()
		{
			TestHome.Use();
			string output = Path.Combine(TestHome.Folder, "window.txt"), mapFile = Path.Combine(TestHome.Folder, "window.dsmap");
			// The output is deleted first, so the file read at the end can only come from this
			// run.
			File.Delete(output);
			using (EditorDialog editor = Program.CreateEditor(null))
			{
				editor.Show();
				CustomTable custom = (CustomTable)editor.AddFunction(typeof(CustomTable));
				DataTable rows = new DataTable();
				rows.Columns.Add("Name", typeof(string));
				rows.Rows.Add("Turing"); rows.Rows.Add("Hopper"); rows.Rows.Add("Lovelace");
				custom.Outputs[0].Value = rows;
				Sort sort = (Sort)editor.AddFunction(typeof(Sort));
				((SortProperties)sort.Properties).ColumnSorting.Add(new ColumnSort("Name"));
				TextWrite write = (TextWrite)editor.AddFunction(typeof(TextWrite));
				write.Properties = new TextWriteProperties { Filename = output };
				// The functions are linked in the map the window shows: custom table into sort,
				// and sort into the text writer.
				TestHome.Find<MapEdit>(editor).Map.Link(custom.Outputs[0], sort.Inputs[0]);
				TestHome.Find<MapEdit>(editor).Map.Link(sort.Outputs[0], write.Inputs[0]);
				// A title ending in "* - " and the product name marks unsaved changes.
				Assert.EndsWith("* - " + EditorDialog.ProductName, editor.Text);
				Assert.True(editor.SaveMap(mapFile));

				// NewMap clears the window, so the run below uses only what was saved to the file.
				editor.NewMap();
				editor.OpenMap(mapFile);
				Assert.StartsWith("window.dsmap - ", editor.Text);
				// The output box's text is the assertion message, so a failed run shows its log.
				Assert.True(editor.ExecuteMap(), TestHome.Field(editor, "_outputBox").ToString());
				Assert.Contains("Executing", TestHome.Field(editor, "_outputBox").ToString());
			}
			// Sorting by Name writes the three names in alphabetical order, each in quotes.
			Assert.Equal(new[] { "\"Hopper\"", "\"Lovelace\"", "\"Turing\"" }, File.ReadAllLines(output));
		}

		[Fact]
		public void WithoutAutoExecuteRowsTypedAfterAPropertyPageLandInItsNewColumns()
		{
			TestHome.Use();
			using (EditorDialog editor = Program.CreateEditor(null))
			{
				editor.Show();
				((UserSettings)TestHome.Field(editor, "_userSettings")).AutoExecute = false;
				Sort sort = (Sort)editor.AddFunction(typeof(Sort));
				CustomTable custom = (CustomTable)editor.AddFunction(typeof(CustomTable));
				TestHome.Find<MapEdit>(editor).Map.Link(custom.Outputs[0], sort.Inputs[0]);
				// The wizard adds a column, names it Town by editing the name cell of list item 1,
				// the column just added after the existing one, and moves on.
				TestHome.WhenShown<CustomTablePropertiesWizard>(w =>
				{
					SchemaEditor2 columns = TestHome.Find<SchemaEditor2>(w);
					foreach (ToolStripItem add in TestHome.Find<ToolStrip>(columns).Items) if (add.ToolTipText == "Add a new column") add.PerformClick();
					EditableListView list = TestHome.Find<EditableListView>(columns);
					list.StartEditing(columns.Controls.Find("txtName", true)[0], list.Items[1], 0);
					columns.Controls.Find("txtName", true)[0].Text = "Town";
					list.EndEditing(true);
					TestHome.Next(w);
				});
				((ToolStripMenuItem)editor.MainMenuStrip.Items[1]).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "&Properties...").PerformClick();

				// Rows are added through the grid's currency manager, as typing into the grid
				// would add them.
				DataGrid grid = TestHome.Find<DataGrid>(TestHome.Find<TableFunctionView>(editor));
				CurrencyManager rows = (CurrencyManager)grid.BindingContext[grid.DataSource, grid.DataMember];
				rows.AddNew();
				((DataRowView)rows.Current).Row.ItemArray = new object[] { "Ann", "Leeds" };
				// EndCurrentEdit commits the new row to the bound table before the map runs.
				rows.EndCurrentEdit();
				Assert.True(editor.ExecuteMap(), TestHome.Field(editor, "_outputBox").ToString());
				// Both cells reach the sorted output, so the new Town column was part of the table
				// the grid was bound to.
				Assert.Equal("Ann|Leeds", string.Join("|", ((DataTable)sort.Outputs[0].Value).Rows[0].ItemArray));
			}
		}
	}
}
