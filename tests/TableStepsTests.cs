/*
 * Exercises the custom table, sort, merge, deduplication and text write functions, largely by
 * driving their wizards and the editor's data pane as a user would. Click and Edit work the
 * controls found by text or name, Table builds two-column inputs, and Rows formats output rows for
 * comparison. Each test first calls TestHome.Use, which gives it its own settings folder and
 * initializes the runtime before any function is built.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Vallerio.DataSlave.MapEditor;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.CustomTable;
using Vallerio.DataSlave.TableFunctions.Deduplication;
using Vallerio.DataSlave.TableFunctions.Merge;
using Vallerio.DataSlave.TableFunctions.Sort;
using Vallerio.DataSlave.TableFunctions.TextFile;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Controls.Mapping;
using Xunit;

namespace DataSlave.Tests
{
	public class TableStepsTests
	{
		/// <summary>
		/// Searches depth first, matching buttons by text and tool strip items by text or tooltip.
		/// </summary>
		static void Click(Control parent, string text)
		{
			foreach (Control c in parent.Controls)
			{
				if (c is Button && c.Text == text) { ((Button)c).PerformClick(); return; }
				if (c is ToolStrip) foreach (ToolStripItem i in ((ToolStrip)c).Items) if (i.Text == text || i.ToolTipText == text) { i.PerformClick(); return; }
				Click(c, text);
			}
		}

		/// <summary>Edits a cell of an in-place list as the user does: the editor over the cell, a value, done.</summary>
		static void Edit(Control owner, int row, int cell, string editor, string value)
		{
			// Uses the first in-place list found under owner, and the editor control by name
			// anywhere below it. Indexing [0] throws if no control has that name.
			EditableListView list = TestHome.Find<EditableListView>(owner);
			Control box = owner.Controls.Find(editor, true)[0];
			list.StartEditing(box, list.Items[row], cell);
			// For a combo box, selecting the item whose text equals value is all that is done,
			// with no EndEditing call. First throws if no item matches. A text box gets the value
			// and editing ends with true.
			if (box is ComboBox) ((ComboBox)box).SelectedItem = ((ComboBox)box).Items.Cast<object>().First(o => o.ToString() == value);
			else { box.Text = value; list.EndEditing(true); }
		}

		/// <summary>
		/// The first column's name varies, so the same builder serves "Last Name" and "Name"
		/// inputs, with an int Age second.
		/// </summary>
		static DataTable Table(string name, params object[][] rows)
		{
			DataTable table = new DataTable();
			table.Columns.Add(name, typeof(string));
			table.Columns.Add("Age", typeof(int));
			foreach (object[] row in rows) table.Rows.Add(row);
			return table;
		}

		static T Add<T>(Map map, T function) where T : Function { map.Functions.Add(function); return function; }

		static string[] Rows(object table, string format)
		{
			// The row's values are the format arguments, so {0} is the first column, {1} the
			// second, and so on.
			return ((DataTable)table).Rows.Cast<DataRow>().Select(r => string.Format(format, r.ItemArray)).ToArray();
		}

		[Fact]
		public void CustomTableDefinedInTheWizardKeepsTheTypedRowsWhenTheMapIsSavedAndOpened()
		{
			TestHome.Use();
			Map map = new Map();
			// The edits below reach row 2 after only two adds, so the schema list holds three rows
			// by then.
			CustomTable custom = Add(map, new CustomTable());
			TestHome.WhenShown<CustomTablePropertiesWizard>(w =>
			{
				SchemaEditor2 editor = TestHome.Find<SchemaEditor2>(w);
				Click(editor, "Add a new column");
				Click(editor, "Add a new column");
				Edit(editor, 0, 0, "txtName", "Last Name");
				Edit(editor, 1, 0, "txtName", "Born");
				Edit(editor, 1, 1, "cboType", "DateTime");
				Edit(editor, 2, 0, "txtName", "Age");
				Edit(editor, 2, 1, "cboType", "Int32");
				Click(w, "Finish");
			});
			Assert.True(custom.DisplayPropertyPage());

			DataTable typed = (DataTable)custom.Outputs[0].Value;
			Assert.Equal(new[] { typeof(string), typeof(DateTime), typeof(int) }, typed.Columns.Cast<DataColumn>().Select(c => c.DataType));
			for (int i = 1; i <= 5; i++)
				typed.Rows.Add("Name " + i, new DateTime(1980 + i, i, 10 + i), i == 3 ? (object)DBNull.Value : 20 + i);
			string file = Path.Combine(TestHome.Folder, "custom.xml");
			map.Save(file);

			Map opened = Map.Load(file);
			Assert.True(opened.Execute(new OutputStream()));
			DataTable loaded = (DataTable)opened.Functions[0].Outputs[0].Value;
			Assert.Equal(typed.Columns.Cast<DataColumn>().Select(c => c.ColumnName + c.DataType), loaded.Columns.Cast<DataColumn>().Select(c => c.ColumnName + c.DataType));
			// {1:d} compares dates only, in short date form.
			Assert.Equal(Rows(typed, "{0}|{1:d}|{2}"), Rows(loaded, "{0}|{1:d}|{2}"));
		}

		[Fact]
		public void RowsTypedInTheDataPaneAreSortedByTwoColumnsOneDescendingAndWritten()
		{
			TestHome.Use();
			string file = Path.Combine(TestHome.Folder, "sorted.txt");
			using (EditorDialog editor = Program.CreateEditor(null))
			{
				editor.Show();
				MapEdit mapEdit = TestHome.Find<MapEdit>(editor);
				Sort sort = new Sort();
				mapEdit.AddFunction(sort, new System.Drawing.Point(200, 10));
				TextWrite write = new TextWrite { Properties = new TextWriteProperties { Filename = file } };
				mapEdit.AddFunction(write, new System.Drawing.Point(400, 10));
				CustomTable custom = new CustomTable();
				custom.Outputs[0].Value = Table("Last Name");
				mapEdit.AddFunction(custom, new System.Drawing.Point(10, 10));
				mapEdit.Map.Link(custom.Outputs[0], sort.Inputs[0]);
				mapEdit.Map.Link(sort.Outputs[0], write.Inputs[0]);
				// Adds a row through the grid's CurrencyManager as typing would. EndCurrentEdit
				// commits it into the bound table; without it the new row stays pending.
				Action<string, int> type = (name, age) =>
				{
					DataGrid grid = TestHome.Find<DataGrid>(TestHome.Find<TableFunctionView>(editor));
					CurrencyManager rows = (CurrencyManager)grid.BindingContext[grid.DataSource, grid.DataMember];
					rows.AddNew();
					((DataRowView)rows.Current).Row.ItemArray = new object[] { name, age };
					rows.EndCurrentEdit();
				};
				// Rows are typed both before and after a run, so the final output shows that rows
				// added after an execution are also sorted and written.
				type("Smith", 30); type("Brown", 25); type("Smith", 41);
				editor.ExecuteMap();
				type("Adams", 50); type("Brown", 60);

				TestHome.WhenShown<SortPropertiesWizard>(w =>
				{
					ColumnSortEditor columns = TestHome.Find<ColumnSortEditor>(w);
					Click(columns, "Add new column to the sort order.");
					Click(columns, "Add new column to the sort order.");
					// The second sort column is set to descending. Names sort ascending and ages
					// within a name descend, so Brown 60 precedes Brown 25.
					Edit(columns, 1, 1, "cboDirection", "Descending");
					Click(w, "Finish");
				});
				Assert.True(sort.DisplayPropertyPage());
				Assert.True(editor.ExecuteMap(), TestHome.Field(editor, "_outputBox").ToString());
			}
			// The text writer quotes string values and leaves numbers bare.
			Assert.Equal(new[] { "\"Adams\",50", "\"Brown\",60", "\"Brown\",25", "\"Smith\",41", "\"Smith\",30" }, File.ReadAllLines(file));
		}

		[Fact]
		public void MergeUpdatesTheRowWithTheSameKeyAndAppendsTheOthers()
		{
			TestHome.Use();
			Map map = new Map();
			DataTable first = Table("Name", new object[] { "Ann", 30 }, new object[] { "Bob", 40 });
			first.PrimaryKey = new[] { first.Columns["Name"] };
			Add(map, new CustomTable()).Outputs[0].Value = first;
			// The second input updates Bob to 41 and appends Cid. Ann's null Age leaves her 30 in
			// place in the result.
			Add(map, new CustomTable()).Outputs[0].Value = Table("Name", new object[] { "Bob", 41 }, new object[] { "Ann", DBNull.Value }, new object[] { "Cid", 50 });
			Merge merge = Add(map, new Merge());
			map.Link(map.Functions[0].Outputs[0], merge.Inputs[0]);
			map.Link(map.Functions[1].Outputs[0], merge.Inputs[1]);

			Assert.True(map.Execute(new OutputStream()));

			Assert.Equal(new[] { "Ann 30", "Bob 41", "Cid 50" }, Rows(merge.Outputs[0].Value, "{0} {1}"));
		}

		[Fact]
		public void DeduplicationSplitsRowsByTheScoreAndAForcedDispositionOverridesIt()
		{
			TestHome.Use();
			Map map = new Map();
			Add(map, new CustomTable()).Outputs[0].Value = Table("Name", new object[] { "John Smith", 1 }, new object[] { "Jon Smith", 2 }, new object[] { "Mary Jones", 3 }, new object[] { "Peter Brown", 4 });
			Add(map, new CustomTable()).Outputs[0].Value = Table("Name", new object[] { "John Smith", 9 }, new object[] { "Mary Jonas", 9 });
			Deduplication dedup = Add(map, new Deduplication());
			Assert.Equal("Source", dedup.Inputs[0].Name);
			map.Link(map.Functions[0].Outputs[0], dedup.Inputs[0]);
			map.Link(map.Functions[1].Outputs[0], dedup.Inputs[1]);
			// Execute fails while the deduplication has no properties set.
			Assert.False(map.Execute(new OutputStream()));

			// Name against Name (the first choices), with a score of 89: "Jon Smith" scores 88, "Mary Jones" 90.
			TestHome.WhenShown<DeduplicationPropertiesWizard>(w =>
			{
				Click(w, "Next >>");
				w.Controls.Find("txtMatchScore", true)[0].Text = "89";
				Click(w, "Finish");
			});
			Assert.True(dedup.DisplayPropertyPage());
			Assert.True(map.Execute(new OutputStream()));
			// Output 0 holds the unique rows. Jon Smith scores 88, below 89, so it is unique
			// alongside Peter Brown.
			Assert.Equal(new[] { "Jon Smith", "Peter Brown" }, Rows(dedup.Outputs[0].Value, "{0}"));
			// Output 1 holds the duplicates, with the match description first and the name second.
			Assert.Equal(new[] { "Match: John Smith (Score 100)|John Smith", "Match: Mary Jonas (Score 90)|Mary Jones" }, Rows(dedup.Outputs[1].Value, "{0}|{1}"));

			// In the data pane the user marks "Peter Brown" a duplicate and "John Smith" unique.
			using (Form window = new Form())
			{
				TableFunctionView view = new TableFunctionView();
				window.Controls.Add(view);
				window.Show();
				view.ShowFunction(dedup, false);
				TableFunctionViewPage page = TestHome.Find<TableFunctionViewPage>(view);
				DataGrid grid = TestHome.Find<DataGrid>(page);
				// Grid rows 3 and 0 are Peter Brown and John Smith. Row 3 is unselected first so
				// that "Unique" applies to row 0 alone.
				grid.Select(3);
				Click(page, "Duplicate");
				grid.UnSelect(3);
				grid.Select(0);
				Click(page, "Unique");
			}
			string file = Path.Combine(TestHome.Folder, "dedup.xml");
			map.Save(file);
			Map opened = Map.Load(file);
			Assert.True(opened.Execute(new OutputStream()));
			// The forced dispositions survive saving and reopening and override the score: John
			// Smith is now unique and Peter Brown a duplicate.
			Assert.Equal(new[] { "John Smith", "Jon Smith" }, Rows(opened.Functions[2].Outputs[0].Value, "{0}"));
			Assert.Equal(new[] { "Mary Jones", "Peter Brown" }, Rows(opened.Functions[2].Outputs[1].Value, "{1}"));

			// Age against Age as well: every pair must match, so "Mary Jones" (age 3 against 9) is unique now.
			((DeduplicationProperties)opened.Functions[2].Properties).Columns.Add(new Vallerio.DataSlave.Common.ItemPair("Age", "Age"));
			Assert.True(opened.Execute(new OutputStream()));
			Assert.Equal(new[] { "John Smith", "Jon Smith", "Mary Jones" }, Rows(opened.Functions[2].Outputs[0].Value, "{0}"));
		}

		[Fact]
		public void ADispositionIsFoundAgainForARowWithAGuidATimeWithMillisecondsAndBytes()
		{
			TestHome.Use();
			DataTable rows = new DataTable();
			rows.Columns.Add("Id", typeof(Guid));
			rows.Columns.Add("Seen", typeof(DateTime));
			rows.Columns.Add("Photo", typeof(byte[]));
			rows.Rows.Add(Guid.NewGuid(), new DateTime(2020, 5, 6, 7, 8, 9, 250), new byte[] { 1, 200 });
			rows.Rows.Add(Guid.NewGuid(), new DateTime(2020, 5, 6, 7, 8, 9, 750), new byte[] { 1, 201 });
			DispositionManager dispositions = new Deduplication().DispositionManager;
			dispositions.SetSchema(rows);
			// A second call for the same row replaces the first, so the stored disposition is 1.
			dispositions.SetDisposition(rows.Rows[0], 2);
			dispositions.SetDisposition(rows.Rows[0], 1);
			Assert.Equal(1, dispositions.GetDisposition(rows.Rows[0]));
			// A row that was never given a disposition reads as 0.
			Assert.Equal(0, dispositions.GetDisposition(rows.Rows[1]));
		}
	}
}
