/*
 * Exercises the Access read and write steps, their property wizards and the Office tools menu.
 * Each test builds a map or opens a wizard in memory, runs it, and checks the rows, errors and
 * dialog state it leaves. The static helpers Table, Run, Write, Read and Click are also imported
 * by the Excel tests, so their signatures are relied on there. Each database is a new file under
 * TestHome.Folder, so tests never share one. The registry is redirected once per run before
 * anything reads it, and the tools test registers programs into it.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Stubs.OleDb;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.MapEditor;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.MSAccess;
using Vallerio.DataSlave.Tools;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Dialogs;
using Vallerio.DataSlave.UI.Wizard;
using Xunit;

namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Declared here so [ModuleInitializer] compiles on this target; the compiler recognises the
	/// attribute by its full name, so an empty class in this namespace is enough.
	/// </summary>
	class ModuleInitializerAttribute : Attribute { }
}

namespace DataSlave.Tests
{
	public class MSAccessTests
	{
		/// <summary>Mono's registry is kept in a folder of this test run's own, set before its first use.</summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void UseOwnRegistry()
		{
			// Deleting any folder left by an earlier run gives each run an empty registry, so the
			// tools test first sees Access and Excel as not installed.
			string folder = Path.Combine(TestHome.Folder, "registry");
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
			// This must happen before anything in the process touches the registry, which a module
			// initializer guarantees and a test constructor would not.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", folder);
		}

		/// <summary>A source step giving the rows it holds.</summary>
		internal static DataTable Table(string columns, params object[][] rows)
		{
			DataTable table = new DataTable();
			// A trailing '#' makes an int column and is stripped; any other name is a string
			// column, so "Id#,Name" gives Id:int and Name:string.
			foreach (string column in columns.Split(','))
				table.Columns.Add(column.TrimEnd('#'), column.EndsWith("#") ? typeof(int) : typeof(string));
			// Values are taken by position, so each row array must follow the column order given
			// in columns.
			foreach (object[] row in rows)
				table.Rows.Add(row);
			return table;
		}

		/// <summary>Runs the map; its error, or "".</summary>
		internal static string Run(Map map)
		{
			// The log goes to a fresh OutputStream that nothing reads; success is judged only by
			// ErrorDescription, with null turned into "" so callers can assert equality with "".
			map.Execute(new OutputStream());
			return map.ErrorDescription ?? "";
		}

		/// <summary>Runs a map writing the rows with the step; the map's error, or "".</summary>
		internal static string Write(ExportTableFunction write, DataTable rows)
		{
			// A new map per call, holding the source step and then the write step.
			Map map = new Map();
			TestSource source = new TestSource(rows);
			map.Functions.Add(source);
			map.Functions.Add(write);
			// Output 0 of the source is linked to input 0 of the write, which is how the rows
			// reach the write step.
			map.Link(source.Outputs[0], write.Inputs[0]);
			return Run(map);
		}

		/// <summary>Runs a map of the read step; its rows as "a|b|c".</summary>
		internal static string[] Read(Function read)
		{
			Map map = new Map();
			map.Functions.Add(read);
			// The run must succeed before the output is read; the rows are then the DataTable left
			// on the step's first output.
			Assert.Equal("", Run(map));
			// Each row's ItemArray is joined with '|', so Id 1 and Name Ann give "1|Ann".
			return ((DataTable)read.Outputs[0].Value).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
		}

		/// <summary>
		/// The control is cast to Button, so every name passed in from a wizard must be a button.
		/// </summary>
		internal static void Click(Control button) { ((Button)button).PerformClick(); }

		static string NewFile(string extension)
		{
			// TestHome.Use prepares the folder first; a new GUID as the file name keeps each
			// test's file apart.
			TestHome.Use();
			return Path.Combine(TestHome.Folder, Guid.NewGuid() + extension);
		}

		/// <summary>A new database made through ADOX, with table People (Id key, Name) made by the DDL manager.</summary>
		static string Database()
		{
			// The file does not exist yet; ADOX creates the empty database from the connection
			// string Helper builds with four empty arguments.
			string file = NewFile(".accdb");
			// Nothing else creates the file, so the DDL manager below needs this step first.
			new ADOX.CatalogClass().Create(Helper.GetConnection(file, "", "", "", "").ConnectionString);
			DataTable people = Table("Id#,Name");
			people.PrimaryKey = new[] { people.Columns[0] };
			MSAccessDDLManager ddl = new MSAccessDDLManager();
			// The primary key set on the DataTable is what makes Id a key column in the created
			// table; on failure the assertion shows the manager's LastError.
			Assert.True(ddl.CreateTable(Helper.GetConnection(file, "", "", "", ""), people, "People"), ddl.LastError);
			return file;
		}

		[Fact]
		public void MapWritesRowsIntoANewDatabaseUpdatesThemByKeyAndReadsThemBackByTableAndSql()
		{
			string file = Database();
			// Each column is checked as name:type:iskey, so Id must come back as an Int32 key and
			// Name as a non-key String.
			var schema = new MSAccessDDLManager().GetTableSchema(Helper.GetConnection(file, "", "", "", ""), "People");
			Assert.Equal(new[] { "Id:Int32:True", "Name:String:False" }, schema.Columns.Cast<Vallerio.DataSlave.Schema.SchemaColumn>().Select(c => c.Name + ":" + c.DataType.Name + ":" + c.IsKey));

			// Two writes run in turn. The first inserts 1 Ann and 2 Bob. The second repeats key 2
			// with Bea and adds 3 Cid, so row 2 must end as Bea with no duplicate, which shows the
			// write updates by key.
			foreach (DataTable rows in new[] { Table("Id#,Name", new object[] { 1, "Ann" }, new object[] { 2, "Bob" }), Table("Id#,Name", new object[] { 2, "Bea" }, new object[] { 3, "Cid" }) })
				Assert.Equal("", Write(new MSAccessWrite { Properties = new MSAccessWriteProperties { Database = file, Table = "People" } }, rows));

			// The same read step is reused. Query first names a table and returns every column.
			MSAccessRead read = new MSAccessRead();
			read.Properties = new MSAccessReadProperties { Database = file, Query = "People" };
			Assert.Equal(new[] { "1|Ann", "2|Bea", "3|Cid" }, Read(read));
			// With QueryType.SQL the query is a SELECT, and only Name for Id 2 and 3 comes back.
			read.Properties = new MSAccessReadProperties { Database = file, QueryType = QueryType.SQL, Query = "SELECT Name FROM People WHERE Id > 1" };
			Assert.Equal(new[] { "Bea", "Cid" }, Read(read));
		}

		[Fact]
		public void WriteWizardCreatesTheDatabaseAndATableMatchingTheSource()
		{
			// The .mdb file is not created here; the wizard's Create button makes it at the path
			// typed into its save dialog.
			string file = NewFile(".mdb");
			DataTable source = Table("Id#,Name");
			source.PrimaryKey = new[] { source.Columns[0] };
			// The source has Id as key, so the table the wizard creates can match it column for
			// column.
			using (MSAccessWritePropertiesWizard wizard = new MSAccessWritePropertiesWizard(source))
			{
				// The first lambda drives the pages by control name. The later ones handle, in
				// their order, the save dialog, the name prompt (which gets People) and one more
				// form, which is just closed.
				Assert.Equal(DialogResult.OK, TestHome.Drive(wizard, find =>
				{
					Click(find("butCreate"));
					Click(find("butNext"));
					Click(find("butCreateTable"));
					Assert.Equal("People", find("cboTable").Text);
					Assert.Equal("All source columns map to destination columns", find("lblMatches").Text);
					Assert.False(find("lblWarning").Visible);
					Click(find("butNext"));
				}, saveAs =>
				{
					// The save dialog is read from the wizard's private sfdSaveAs field.
					FileDialog dialog = (FileDialog)TestHome.Field(wizard, "sfdSaveAs");
					// FileDialog's private fileNameComboBox and openSaveButton are reached by
					// reflection, so this depends on the WinForms implementation having those
					// field names.
					Func<string, object> field = name => typeof(FileDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
					((ComboBox)field("fileNameComboBox")).Text = file;
					((Button)field("openSaveButton")).PerformClick();
				}, name =>
				{
					((NameDialog)name).ObjectName = "People";
					((NameDialog)name).AcceptButton.PerformClick();
				}, created => created.Close()));
				// After OK, the properties must hold the typed file and the table named in the
				// prompt.
				MSAccessWriteProperties p = (MSAccessWriteProperties)wizard.Properties;
				Assert.Equal(file + "|People", p.Database + "|" + p.Table);
			}
		}

		[Fact]
		public void ReadWizardListsTablesAndQueriesAndPreviewsTheChosenOne()
		{
			// People gets Ann and Bob through a write map.
			string file = Database();
			Assert.Equal("", Write(new MSAccessWrite { Properties = new MSAccessWriteProperties { Database = file, Table = "People" } }, Table("Id#,Name", new object[] { 1, "Ann" }, new object[] { 2, "Bob" })));
			using (var conn = Helper.GetConnection(file, "", "", "", ""))
			{
				conn.Open();
				// The view Bs keeps names starting with B, so previewing it must give only Bob.
				new OleDbCommand("CREATE VIEW Bs AS SELECT Name FROM People WHERE Name LIKE 'B%'", conn).ExecuteNonQuery();
			}
			using (MSAccessReadPropertiesWizard wizard = new MSAccessReadPropertiesWizard())
			{
				DataTable preview = null;
				Assert.Equal(DialogResult.OK, TestHome.Drive(wizard, find =>
				{
					find("txtDatabase").Text = file;
					Click(find("butNext"));
					// The database view starts with People, the first table, selected.
					DatabaseView view = (DatabaseView)find("dbvDatabase");
					Assert.Equal("People", view.SelectedItem.Name);
					// Selecting the Bs view item switches the read to that view before the preview
					// page.
					view.SelectItem(new DatabaseItem(QueryType.View, "Bs"));
					Click(find("butNext"));
					// The preview's DataSource is kept before the last Next, so it can be checked
					// after the wizard closes.
					preview = (DataTable)((DataGrid)find("grdPreview")).DataSource;
					Click(find("butNext"));
				}));
				// Single() fails unless the view returned exactly one row.
				Assert.Equal("Bob", preview.Rows.Cast<DataRow>().Single()[0]);
				MSAccessReadProperties p = (MSAccessReadProperties)wizard.Properties;
				Assert.Equal(QueryType.View + "|Bs", p.QueryType + "|" + p.Query);
			}
		}

		/// <summary>The Office stand-in started for the program name; waits for it to show.</summary>
		static Process StandIn(string name)
		{
			// Polls up to 100 times at 100 ms, about ten seconds, then returns null. Each pass
			// scans every /proc folder.
			for (int i = 0; i < 100; i++, Thread.Sleep(100))
				foreach (string folder in Directory.GetDirectories("/proc"))
				{
					string command;
					// A process may end between listing and reading, or its cmdline may be
					// unreadable; any read error just skips that folder.
					try { command = File.ReadAllText(folder + "/cmdline"); }
					catch (Exception) { continue; }
					if (command.Contains("Stubs.exe\0office\0" + name + "\0"))
						return Process.GetProcessById(int.Parse(Path.GetFileName(folder)));
				}
			return null;
		}

		/// <summary>The tools read the registry once: reads it again, and the add-ins the editor lists.</summary>
		static Type[] Tools()
		{
			// Running the static constructors again makes both tools read the registry again, so a
			// registration made after they first loaded is seen.
			typeof(MSAccessTool).TypeInitializer.Invoke(null, null);
			typeof(MSExcelTool).TypeInitializer.Invoke(null, null);
			TestHome.Use();
			// The types of the add-ins the runtime lists, so a test can check that a tool is
			// offered.
			return Vallerio.DataSlave.Runtime.AddIns.Cast<Vallerio.DataSlave.Extensibility.AddIn>().Select(a => a.Type).ToArray();
		}

		[Fact]
		public void OfficeToolsStartTheStandInsOnceRegisteredAndReportThemMissingBefore()
		{
			// The tool is listed even before registration, but constructing it fails. Activator
			// wraps the constructor's exception in TargetInvocationException, so the message is
			// read from InnerException.
			Assert.Contains(typeof(MSAccessTool), Tools());
			Assert.Equal("MS Access is not installed.", Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(typeof(MSAccessTool))).InnerException.Message);
			Assert.Equal("MS Excel is not installed.", Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(typeof(MSExcelTool))).InnerException.Message);

			string folder = Environment.CurrentDirectory;
			// The working folder becomes the test binaries folder so that "mono Stubs.exe" finds
			// Stubs.exe there.
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			try
			{
				// Registers the Office programs and waits for that to finish before the tools read
				// the registry again.
				Process.Start("mono", "Stubs.exe office-register").WaitForExit();
				Tools();
				using (EditorDialog editor = Program.CreateEditor(null))
				{
					// The editor's private tools menu; each item's Tag holds the tool type it
					// starts.
					ToolStripItemCollection menu = ((ToolStripMenuItem)TestHome.Field(editor, "_toolsMenu")).DropDownItems;
					foreach (Type tool in new[] { typeof(MSAccessTool), typeof(MSExcelTool) })
					{
						// Clicking the item must start the matching program, which StandIn then
						// looks for by name.
						menu.Cast<ToolStripItem>().Single(i => (Type)i.Tag == tool).PerformClick();
						Process program = StandIn(tool == typeof(MSAccessTool) ? "MS Access" : "MS Excel");
						Assert.NotNull(program);
						// The started program is killed so it does not outlive the test.
						program.Kill();
					}
				}
			}
			finally
			{
				// Restored even on failure, so later tests resolve relative paths as before.
				Environment.CurrentDirectory = folder;
			}
		}
	}
}
