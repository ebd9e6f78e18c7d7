using System;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.MSSqlCe;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Dialogs;
using Xunit;
using static DataSlave.Tests.MSSqlTests;

namespace DataSlave.Tests
{
	/// <summary>Against the SQL Server Compact stand-in: each test makes its own .sdf file.</summary>
	public class MSSqlCeTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so the GUID gives every test its own file and
		/// CreateDatabase never meets one that already exists.
		/// </summary>
		private readonly string _file = Path.Combine(Path.GetTempPath(), "dataslave-ce-" + Guid.NewGuid().ToString("N") + ".sdf");

		public MSSqlCeTests()
		{
			TestHome.Use();
		}

		[Fact]
		public void MapWritesIntoADatabaseAndTableMadeByTheWizardAndReadsThemBackInTwoBatches()
		{
			// The note column has no MaxLength and every row leaves it null; the wizard's SQL is
			// expected to make it NTEXT.
			DataTable source = new DataTable();
			source.Columns.Add("id", typeof(int));
			source.Columns.Add("name", typeof(string)).MaxLength = 20;
			source.Columns.Add("tag", typeof(Guid));
			source.Columns.Add("note", typeof(string));
			source.PrimaryKey = new[] { source.Columns[0] };
			foreach (string name in new[] { "Ann", "Bob", "Cid" })
				source.Rows.Add(source.Rows.Count + 1, name, Guid.NewGuid());
			string matches = null, sql = null;
			MSSqlWrite write = new MSSqlWrite();
			Map map = TestSink.Chain(new TestSource(source), write);
			write.Inputs[0].Value = source;
			// The password must be typed and SaveAs started before _butCreate is clicked, because
			// the save dialog opens modally from that click. The NameDialog, SQLDialog and
			// MessageBoxForm handlers are likewise registered before _butCreateTable opens them.
			TestHome.WhenShown<MSSqlCeWritePropertiesWizard>(w =>
			{
				Field<TextBox>(w, "_txtDatabasePassword").Text = "secret";
				SaveAs(Field<SaveFileDialog>(w, "_sfdSaveAs"), _file);
				Field<Button>(w, "_butCreate").PerformClick();
				TestHome.Next(w);
				TestHome.OnShown("NameDialog", d => { ((NameDialog)d).ObjectName = "people"; d.DialogResult = DialogResult.OK; });
				TestHome.OnShown("SQLDialog", d => { sql = ((SQLDialog)d).SQL; d.DialogResult = DialogResult.OK; });
				TestHome.OnShown("MessageBoxForm", d => d.DialogResult = DialogResult.OK);
				Field<Button>(w, "_butCreateTable").PerformClick();
				matches = Field<Label>(w, "_lblMatches").Text;
				TestHome.Next(w);
			});
			Assert.True(write.DisplayPropertyPage());
			Assert.Equal("All source columns map to destination columns", matches);
			Assert.Matches(@"\[note\]\s+NTEXT", sql);
			Assert.Contains("3 records Written. (0 deleted, 0 updated, 3 inserted)", Run(map, true));

			// The read gives the same password as the write wizard; a different one would be
			// refused when the connection opens.
			MSSqlCeRead read = new MSSqlCeRead { Properties = new MSSqlCeReadProperties { Database = _file, DatabasePassword = "secret", QueryType = QueryType.Table, Query = "people" } };
			TestSink sink = new TestSink();
			Map back = TestSink.Chain(read, sink);
			read.BatchMaster = true;
			// With a batch size of 2, the three rows arrive as two batches (2 rows, then 1), which
			// the next assertion counts.
			back.BatchSize = 2;
			Run(back, true);
			Assert.Equal(2, sink.Batches);
			Assert.Equal(new[] { "1 Ann", "2 Bob", "3 Cid" }, sink.Rows.Select(r => r[0] + " " + r[1]));
		}

		[Fact]
		public void ReadWizardListsTablesAndPreviewsRows()
		{
			// An empty password still goes through SqlCeEngine, so the file keeps a password hash
			// in its header.
			Create("");
			string tree = null;
			DataTable preview = null;
			MSSqlCeRead read = new MSSqlCeRead();
			TestHome.WhenShown<MSSqlCeReadPropertiesWizard>(w =>
			{
				Field<TextBox>(w, "_txtDatabase").Text = _file;
				TestHome.Next(w);
				DatabaseView view = Field<DatabaseView>(w, "_dbvDatabase");
				tree = Tree(view);
				view.SelectItem(new DatabaseItem(QueryType.Table, "t"));
				TestHome.Next(w);
				preview = Field<DataGrid>(w, "_grdPreview").DataSource as DataTable;
				TestHome.Next(w);
			});
			Assert.True(read.DisplayPropertyPage());
			Assert.Equal("Tables(t) SQL()", tree);
			Assert.Equal("1a 2b", string.Join(" ", preview.Rows.Cast<DataRow>().Select(r => r[0] + "" + r[1])));
		}

		[Fact]
		public void AWrongPasswordOrAMissingFileIsReported()
		{
			Create("right");
			MSSqlCeRead read = new MSSqlCeRead { Properties = new MSSqlCeReadProperties { Database = _file, DatabasePassword = "wrong", QueryType = QueryType.Table, Query = "t" } };
			// The stored hash of "right" differs from the one for "wrong", so the connection
			// closes itself and throws the password error.
			Assert.False(read.Execute(null));
			Assert.StartsWith("The specified password does not match", read.ErrorDescription);
			((MSSqlCeReadProperties)read.Properties).Database += ".missing";
			Assert.False(read.Execute(null));
			Assert.StartsWith("The database file cannot be found", read.ErrorDescription);
			// The write gets no password for the file made with "right" and reports its own
			// generic message rather than the engine's.
			MSSqlWrite write = new MSSqlWrite { Properties = new MSSqlCeWriteProperties { Database = _file, Table = "t" } };
			write.Inputs[0].Value = new DataTable();
			Assert.False(write.Execute(null));
			Assert.Equal("Unable to open destination Table", write.ErrorDescription);
		}

		/// <summary>The database file with table t holding (1, a) and (2, b).</summary>
		private void Create(string password)
		{
			// CreateDatabase stores the password's hash; the connection below must then give the
			// same password to be let in.
			new SqlCeEngine("Data Source=" + _file + ";Password=" + password).CreateDatabase();
			using (SqlCeConnection cn = new SqlCeConnection("Data Source=" + _file + ";Password=" + password))
			{
				cn.Open();
				new SqlCeCommand("CREATE TABLE t (id INT PRIMARY KEY, name NVARCHAR(20))", cn).ExecuteNonQuery();
				new SqlCeCommand("INSERT INTO t VALUES (1, 'a'), (2, 'b')", cn).ExecuteNonQuery();
			}
		}

		/// <summary>Types the path into the save dialog and saves, once it shows.</summary>
		private static void SaveAs(SaveFileDialog dialog, string path)
		{
			// Reads the file dialog's private fields by reflection: its form, file name box and
			// Save button.
			Func<string, object> field = name => typeof(FileDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
			// A Windows Forms timer ticks on the UI thread, so it keeps running while the dialog's
			// modal loop blocks the clicking code. It checks every 100 ms, stops once the form is
			// visible, then types the path and clicks Save.
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				if (!((Form)field("form")).Visible) return;
				timer.Stop();
				((ComboBox)field("fileNameComboBox")).Text = path;
				((Button)field("openSaveButton")).PerformClick();
			};
			timer.Start();
		}
	}
}
