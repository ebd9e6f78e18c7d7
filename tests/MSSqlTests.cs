using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Stubs.SqlClient;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.MSSql;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Dialogs;
using Vallerio.DataSlave.UI.Wizard;
using Xunit;

namespace DataSlave.Tests
{
	/// <summary>Against the SQL Server stand-in: each test has a server folder of its own with the database "shop".</summary>
	public class MSSqlTests
	{
		/// <summary>
		/// The folder is static, so all instances share it, while _server differs for each test and
		/// keeps their databases apart.
		/// </summary>
		private static readonly string Folder = Path.Combine(Path.GetTempPath(), "dataslave-mssql-" + Guid.NewGuid().ToString("N"));
		private readonly string _server = Guid.NewGuid().ToString("N");

		public MSSqlTests()
		{
			TestHome.Use();
			// The variable and the server folder must be in place before the first Sql call,
			// because Locate throws when the server folder is missing.
			Environment.SetEnvironmentVariable("DATASLAVE_SQLSERVER_FOLDER", Folder);
			Directory.CreateDirectory(Path.Combine(Folder, _server));
			// The empty catalog opens a scratch in-memory database, and Translate makes shop.mdf
			// in the server folder in place of running the statement.
			Sql("", "CREATE DATABASE [shop]");
			Sql("shop", "CREATE TABLE src (id INT PRIMARY KEY, name VARCHAR(20) NOT NULL)");
			Sql("shop", "CREATE TABLE dst (id INT PRIMARY KEY, name VARCHAR(20) NOT NULL)");
			Sql("shop", "INSERT INTO src VALUES (1, 'a'), (2, 'b'), (3, 'c')");
		}

		[Fact]
		public void MapReadsTwoBatchesAndInsertsThenUpdatesByKey()
		{
			// Row 1 already exists, so the first batch (ids 1 and 2) updates one row and inserts
			// one; the second batch (id 3) inserts one.
			Sql("shop", "INSERT INTO dst VALUES (1, 'old')");
			List<string> lines = Run(NewMap(Props(new MSSqlWriteProperties(), w => w.Table = "dst")), true);
			Assert.Contains("2 records Written. (0 deleted, 1 updated, 1 inserted)", lines);
			Assert.Contains("1 records Written. (0 deleted, 0 updated, 1 inserted)", lines);
			Assert.Equal("1a 2b 3c", Rows("dst"));
		}

		[Fact]
		public void AFailedRowRollsBackTheRunOrKeepsTheRowsBeforeIt()
		{
			Map map = NewMap(Props(new MSSqlWriteProperties(), w => w.Table = "dst"));
			MSSqlReadProperties read = (MSSqlReadProperties)map.Functions[0].Properties;
			read.QueryType = QueryType.Custom;
			// The query gives id 2 a NULL name, which dst's NOT NULL column rejects after row 1
			// has been written.
			read.Query = "SELECT id, CASE id WHEN 2 THEN NULL ELSE name END AS name FROM src";
			Assert.Contains("NOT NULL", Run(map, false).Last());
			// With rollback on error left at its setting, row 1 is undone too; Rows turns the NULL
			// from group_concat over no rows into "".
			Assert.Equal("", Rows("dst"));
			((MSSqlWriteProperties)map.Functions[1].Properties).RollbackOnError = false;
			Run(map, false);
			Assert.Equal("1a", Rows("dst"));
		}

		[Fact]
		public void AMissingDatabaseIsReportedByBothSteps()
		{
			Map map = NewMap(Props(new MSSqlWriteProperties(), w => w.Table = "dst"));
			((MSSqlReadProperties)map.Functions[0].Properties).Database = "nowhere";
			// The read fails in Locate, because nowhere.mdf doesn't exist, and its message reaches
			// the map's last output line.
			Assert.Contains("Cannot open database \"nowhere\"", Run(map, false).Last());
			MSSqlWrite write = new MSSqlWrite { Properties = Props(new MSSqlWriteProperties(), w => { w.Database = "nowhere"; w.Table = "dst"; }) };
			write.Inputs[0].Value = new DataTable();
			Assert.False(write.Execute(null));
			Assert.Equal("Unable to open destination Table", write.ErrorDescription);
		}

		[Fact]
		public void ReadWizardListsDatabasesTablesAndViewsAndPreviewsRows()
		{
			Sql("shop", "CREATE VIEW names AS SELECT name FROM src");
			// "other" is made here so that the database list has a second entry, which GetSchema
			// returns sorted by file name.
			Sql("", "CREATE DATABASE [other]");
			string[] databases = null;
			string tree = null;
			DataTable preview = null;
			MSSqlRead read = new MSSqlRead();
			TestHome.WhenShown<MSSqlReadPropertiesWizard>(w =>
			{
				Field<TextBox>(w, "txtServer").Text = _server;
				TestHome.Next(w);
				ComboBox cbo = Field<ComboBox>(w, "cboDatabase");
				databases = cbo.Items.Cast<string>().ToArray();
				cbo.SelectedItem = "shop";
				TestHome.Next(w);
				DatabaseView view = Field<DatabaseView>(w, "dbvDatabase");
				tree = Tree(view);
				view.SelectItem(new DatabaseItem(QueryType.Table, "src"));
				TestHome.Next(w);
				preview = Field<DataGrid>(w, "grdPreview").DataSource as DataTable;
				TestHome.Next(w);
			});
			Assert.True(read.DisplayPropertyPage());
			Assert.Equal(new[] { "other", "shop" }, databases);
			// Each group caption is followed by its child names; the SQL group has none.
			Assert.Equal("Tables(dst,src) Views(names) SQL()", tree);
			Assert.Equal("1a 2b 3c", string.Join(" ", preview.Rows.Cast<DataRow>().Select(r => r[0] + "" + r[1])));
			Assert.Equal("src", ((MSSqlReadProperties)read.Properties).Query);
		}

		[Fact]
		public void WriteWizardCreatesADatabaseAndATableMatchingTheInputAndKeepsTheSettings()
		{
			DataTable source = new DataTable();
			source.Columns.Add("code", typeof(int));
			source.Columns.Add("label", typeof(string)).MaxLength = 30;
			source.PrimaryKey = new[] { source.Columns[0] };
			string matches = null;
			// The database starts empty, which the wizard fills in, and the timeout of 120 is
			// checked afterwards to see that the wizard keeps it.
			MSSqlWrite write = new MSSqlWrite { Properties = Props(new MSSqlWriteProperties(), w => { w.Database = ""; w.CommandTimeout = 120; }) };
			write.Inputs[0].Value = source;
			TestHome.WhenShown<MSSqlWritePropertiesWizard>(w =>
			{
				TestHome.Next(w);
				TestHome.OnShown("NameDialog", d => { ((NameDialog)d).ObjectName = "sales"; d.DialogResult = DialogResult.OK; });
				TestHome.OnShown("SQLDialog", d => d.DialogResult = DialogResult.OK);
				TestHome.OnShown("MessageBoxForm", d => d.DialogResult = DialogResult.OK);
				// The dialog handlers are registered before each click, because the click opens
				// the dialogs modally.
				Field<Button>(w, "butCreateDatabase").PerformClick();
				TestHome.Next(w);
				TestHome.OnShown("NameDialog", d => { ((NameDialog)d).ObjectName = "items"; d.DialogResult = DialogResult.OK; });
				TestHome.OnShown("SQLDialog", d => d.DialogResult = DialogResult.OK);
				TestHome.OnShown("MessageBoxForm", d => d.DialogResult = DialogResult.OK);
				Field<Button>(w, "butCreateTable").PerformClick();
				matches = Field<Label>(w, "lblMatches").Text;
				// Created again over a table with a row: the overwrite accepted drops the old table.
				Sql("sales", "INSERT INTO items (code) VALUES (1)");
				// The accept button is clicked through BeginInvoke once the dialog is shown, so
				// the dialog's own accept path runs the overwrite check.
				TestHome.OnShown("NameDialog", d => { ((NameDialog)d).ObjectName = "items"; d.BeginInvoke((Action)((NameDialog)d).AcceptButton.PerformClick); });
				// The Yes answer registers a new handler, so that the message box that follows the
				// overwrite gets OK.
				TestHome.OnShown("MessageBoxForm", ask => { ask.DialogResult = DialogResult.Yes; TestHome.OnShown("MessageBoxForm", d => d.DialogResult = DialogResult.OK); });
				TestHome.OnShown("SQLDialog", d => d.DialogResult = DialogResult.OK);
				Field<Button>(w, "butCreateTable").PerformClick();
				TestHome.Next(w);
			});
			Assert.True(write.DisplayPropertyPage());
			MSSqlWriteProperties p = (MSSqlWriteProperties)write.Properties;
			Assert.Equal(new[] { "sales", "items", "120" }, new[] { p.Database, p.Table, p.CommandTimeout.ToString() });
			Assert.Equal("All source columns map to destination columns", matches);
			Assert.Equal("CREATE TABLE [items] ([code] INTEGER NOT NULL, [label] VARCHAR(30), PRIMARY KEY ([code]))", Sql("sales", "SELECT sql FROM sqlite_master WHERE name = 'items'"));
			// A count of 0 shows that the table was dropped and recreated, losing the row inserted
			// before.
			Assert.Equal("0", Sql("sales", "SELECT COUNT(*) FROM items"));
		}

		private T Props<T>(T props, Action<T> set) where T : MSSqlProperties
		{
			// Server and database are set first, so that set can override them, as some tests do
			// with Database.
			props.Server = _server;
			props.Database = "shop";
			set(props);
			return props;
		}

		/// <summary>MSSqlRead of src, the batch master reading batches of 2, linked into MSSqlWrite.</summary>
		private Map NewMap(MSSqlWriteProperties writeProps)
		{
			MSSqlRead read = new MSSqlRead { Properties = Props(new MSSqlReadProperties(), r => r.Query = "src"), BatchMaster = true };
			Map map = TestSink.Chain(read, new MSSqlWrite { Properties = writeProps });
			// Three rows in src at 2 rows a batch give batches of 2 and 1.
			map.BatchSize = 2;
			return map;
		}

		internal static List<string> Run(Map map, bool succeeds)
		{
			List<string> lines = new List<string>();
			OutputStream output = new OutputStream();
			output.LineWritten += (s, e) => lines.Add(e.Text);
			// The map's ErrorDescription is the assertion message when the outcome differs from
			// succeeds.
			Assert.True(map.Execute(output) == succeeds, map.ErrorDescription);
			return lines;
		}

		private string Rows(string table)
		{
			// The subquery orders by id, so rows (1, a), (2, b), (3, c) come out as "1a 2b 3c".
			return Sql("shop", "SELECT group_concat(id || name, ' ') FROM (SELECT * FROM " + table + " ORDER BY id)");
		}

		private string Sql(string database, string sql)
		{
			// Opens a new connection on this test's server for each statement; an empty database
			// name gives a scratch database.
			using (SqlConnection cn = new SqlConnection("Data Source=" + _server + ";Initial Catalog=" + database))
			{
				cn.Open();
				return Convert.ToString(new SqlCommand(sql, cn).ExecuteScalar());
			}
		}

		/// <summary>The captions of the view's groups, with the names under them.</summary>
		internal static string Tree(DatabaseView view)
		{
			// Reads the TreeView inside the DatabaseView and writes each top-level node as
			// caption(child,child).
			return string.Join(" ", TestHome.Find<TreeView>(view).Nodes.Cast<TreeNode>().Select(n => n.Text + "(" + string.Join(",", n.Nodes.Cast<TreeNode>().Select(c => c.Text)) + ")"));
		}

		internal static T Field<T>(object owner, string name)
		{
			return (T)TestHome.Field(owner, name);
		}

	}
}
