/*
 * Exercises the ODBC read and write functions and their property wizards against a live database
 * reached through a named system DSN. Sql sets up and inspects tables directly through the driver.
 * Login fills any OdbcProperties with the DSN and the shared test account, so maps and wizards
 * connect the same way. Tests either build maps in code or drive the wizards through
 * TestHome.Drive, finding controls by name, and then check the table contents or the properties
 * the wizard leaves behind. Each test drops and recreates its own tables first, so no test depends
 * on another's leftovers.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.Odbc;
using Xunit;

namespace DataSlave.Tests
{
	/// <summary>Through the system DSN "dataslave_test" that setup.sh makes for the local MariaDB.</summary>
	public class OdbcTests
	{
		/// <summary>
		/// Sql, Login and Connect all use this name, and the wizard tests expect it to appear in
		/// the wizard's DSN list.
		/// </summary>
		const string Dsn = "dataslave_test";

		/// <summary>Runs the statements through the DSN; the rows of the last as "a|b|c".</summary>
		static string[] Sql(params string[] statements)
		{
			// A new connection per call, disposed on return, so the statements share one session
			// and nothing stays open between tests.
			using (OdbcConnection cn = new OdbcConnection("dsn=" + Dsn + ";uid=dataslave;pwd=dataslave"))
			{
				cn.Open();
				// Every statement but the last runs for its side effect; the last is always
				// treated as a query, which is why setup-only calls end with a dummy SELECT 1. An
				// empty array makes Last throw.
				foreach (string sql in statements.Take(statements.Length - 1))
					new OdbcCommand(sql, cn).ExecuteNonQuery();
				DataTable rows = new DataTable();
				new OdbcDataAdapter(statements.Last(), cn).Fill(rows);
				// DBNull joins as an empty string, so a row whose third column is null reads as
				// "1|Ann|".
				return rows.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
			}
		}

		/// <summary>
		/// Generic so the caller gets back its own read or write properties type and can assign it
		/// straight to Properties; dsn is overridden to point at a source that does not exist.
		/// </summary>
		static T Login<T>(T p, string dsn = Dsn) where T : OdbcProperties
		{
			p.DSN = dsn;
			p.UserId = p.Password = "dataslave";
			return p;
		}

		/// <summary>Runs the read from its map saved and opened again.</summary>
		static string[] Read(OdbcReadProperties p)
		{
			// The properties go through a temp file so the test proves they survive Map.Save and
			// Map.Load, not only that they work in memory.
			Map saved = new Map();
			saved.Functions.Add(new OdbcRead()).Properties = p;
			string file = System.IO.Path.GetTempFileName();
			saved.Save(file);
			Map map = Map.Load(file);
			// ErrorDescription is the assertion message, so a failed run shows the map's own
			// error.
			Assert.True(map.Execute(new OutputStream()), map.ErrorDescription);
			// The read is the only function, so after Execute its first output holds the result
			// table.
			return ((DataTable)map.Functions[0].Outputs[0].Value).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
		}

		[Fact]
		public void ReadsATableInTwoBatchesAndWritesItInsertingAndUpdatingByKey()
		{
			// The destination already has id 2 with a note, so the write must update that row
			// rather than insert it, and must leave the column the source lacks untouched.
			Sql("DROP TABLE IF EXISTS odbc_src", "CREATE TABLE odbc_src (id INT PRIMARY KEY, name VARCHAR(20))",
				"INSERT INTO odbc_src VALUES (1, 'Ann'), (2, 'Bob'), (3, 'Cid')", "DROP TABLE IF EXISTS odbc_dst",
				"CREATE TABLE odbc_dst (id INT PRIMARY KEY, name VARCHAR(20), note VARCHAR(20))", "INSERT INTO odbc_dst VALUES (2, 'Old', 'kept')", "SELECT 1");
			// With BatchSize 2, three source rows and the read as BatchMaster, the run is expected
			// to take two cycles: rows 1–2, then row 3.
			Map map = new Map { BatchSize = 2 };
			OdbcRead read = new OdbcRead { BatchMaster = true };
			OdbcWrite write = new OdbcWrite();
			map.Functions.Add(read).Properties = Login(new OdbcReadProperties { QueryType = QueryType.Table, Query = "odbc_src" });
			map.Functions.Add(write).Properties = Login(new OdbcWriteProperties { Table = "odbc_dst" });
			map.Link(read.Outputs[0], write.Inputs[0]);
			Assert.True(map.Execute(new OutputStream()), map.ErrorDescription);
			Assert.Equal(2, map.BatchCycle);
			// Rows 1 and 3 are inserted with an empty note, and row 2 gets the new name but keeps
			// its note, showing that the write updates by primary key.
			Assert.Equal(new[] { "1|Ann|", "2|Bob|kept", "3|Cid|" }, Sql("SELECT * FROM odbc_dst ORDER BY id"));
		}

		[Fact]
		public void AMissingDsnReportsTheDriverManagersError()
		{
			Map map = new Map();
			// The DSN does not exist, so opening fails; Execute must return false rather than
			// throw.
			map.Functions.Add(new OdbcRead()).Properties = Login(new OdbcReadProperties { Query = "odbc_src" }, "no_such_dsn");
			Assert.False(map.Execute(new OutputStream()));
			Assert.Contains("Data source name not found", map.ErrorDescription);
		}

		/// <summary>Page 1 of both wizards: the DSN from the list (listed in the test run's own registry as setup.sh lists it), and the login.</summary>
		static void Connect(Func<string, Control> find)
		{
			// CreateSubKey opens the key when it already exists, so repeated calls overwrite the
			// same value.
			Registry.LocalMachine.CreateSubKey(@"Software\ODBC\ODBC.INI\ODBC Data Sources").SetValue(Dsn, "MariaDB Unicode");
			((Button)find("butRefresh")).PerformClick();
			ComboBox dsns = (ComboBox)find("cboSystemDSN");
			// IndexOf returns -1 when the DSN is not listed, which clears the selection.
			dsns.SelectedIndex = dsns.Items.IndexOf(Dsn);
			find("txtUserId").Text = find("txtPassword").Text = "dataslave";
			((Button)find("butNext")).PerformClick();
		}

		[Fact]
		public void ReadWizardListsTheDsnAndTablesAndPreviewsATypedQueryTheReadThenRuns()
		{
			Sql("DROP TABLE IF EXISTS odbc_wiz", "CREATE TABLE odbc_wiz (id INT PRIMARY KEY, name VARCHAR(20))", "INSERT INTO odbc_wiz VALUES (1, 'Ann'), (2, 'Bob')", "SELECT 1");
			using (OdbcReadPropertiesWizard wizard = new OdbcReadPropertiesWizard())
			{
				DataTable preview = null;
				// Drive shows the wizard and runs the callback with a lookup by control name; the
				// dialog must end with OK after the last Next.
				Assert.Equal(DialogResult.OK, TestHome.Drive(wizard, find =>
				{
					Connect(find);
					// dbvDatabase is a container, so the tree and the SQL text box are found
					// inside it by type.
					TreeView tree = TestHome.Find<TreeView>(find("dbvDatabase"));
					// The table list is the children of the first root node.
					Assert.Contains("odbc_wiz", tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
					// The last root node is selected before text is typed, which is how the test
					// makes the read a typed query; the Read below confirms the properties now
					// hold it.
					tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Last();
					TestHome.Find<TextBox>(find("dbvDatabase")).Text = "SELECT name FROM odbc_wiz WHERE id > 1";
					// A clone goes to Read so the map gets its own copy of the wizard's
					// properties; only id 2 passes the filter.
					Assert.Equal(new[] { "Bob" }, Read((OdbcReadProperties)((OdbcReadProperties)wizard.Properties).Clone()));
					((Button)find("butNext")).PerformClick();
					// The grid's table is captured while the preview page is showing, before the
					// final Next closes the wizard.
					preview = (DataTable)((DataGrid)find("grdPreview")).DataSource;
					((Button)find("butNext")).PerformClick();
				}));
				Assert.Equal("Bob", preview.Rows.Cast<DataRow>().Single()[0]);
			}
		}

		[Fact]
		public void BothWizardsOpenedOnASavedStepKeepItsLoginWhenTheDsnsAreListedAgain()
		{
			Registry.LocalMachine.CreateSubKey(@"Software\ODBC\ODBC.INI\ODBC Data Sources").SetValue(Dsn, "MariaDB Unicode");
			OdbcReadPropertiesWizard read = new OdbcReadPropertiesWizard { Properties = Login(new OdbcReadProperties()) };
			// An empty source table is enough because only the login page is exercised.
			OdbcWritePropertiesWizard write = new OdbcWritePropertiesWizard(new DataTable()) { Properties = Login(new OdbcWriteProperties()) };
			foreach (Vallerio.DataSlave.UI.Wizard.WizardDialog wizard in new Vallerio.DataSlave.UI.Wizard.WizardDialog[] { read, write })
				using (wizard)
				{
					// The result is not checked because the wizard is closed from inside rather
					// than finished.
					TestHome.Drive(wizard, find =>
					{
						// The login comes from the preset properties when the wizard opens on
						// them.
						Assert.Equal("dataslave", find("txtUserId").Text);
						((Button)find("butRefresh")).PerformClick();
						// Refresh repopulates the DSN list; the selected DSN and the typed
						// password must both survive it.
						Assert.Equal(Dsn, find("cboSystemDSN").Text);
						Assert.Equal("dataslave", find("txtPassword").Text);
						wizard.Close();
					});
					// The password is still in the properties after Close.
					Assert.Equal("dataslave", ((OdbcProperties)wizard.Properties).Password);
				}
		}

		[Fact]
		public void WriteWizardListsTheTablesAndMatchesTheSourceColumns()
		{
			Sql("DROP TABLE IF EXISTS odbc_wiz_dst", "CREATE TABLE odbc_wiz_dst (id INT PRIMARY KEY, name VARCHAR(20))", "SELECT 1");
			DataTable source = new DataTable();
			source.Columns.Add("id", typeof(int));
			source.Columns.Add("name");
			// The source's column names equal the table's, which is what the matches label reports
			// on.
			using (OdbcWritePropertiesWizard wizard = new OdbcWritePropertiesWizard(source))
			{
				string matches = null;
				Assert.Equal(DialogResult.OK, TestHome.Drive(wizard, find =>
				{
					Connect(find);
					ComboBox tables = (ComboBox)find("cboTable");
					tables.SelectedIndex = tables.Items.IndexOf("odbc_wiz_dst");
					// The label is read before Next, while the table page is still showing.
					matches = find("lblMatches").Text;
					((Button)find("butNext")).PerformClick();
				}));
				Assert.Equal("All source columns map to destination columns", matches);
				Assert.Equal("odbc_wiz_dst", ((OdbcWriteProperties)wizard.Properties).Table);
			}
		}
	}
}
