/*
 * Runs the Oracle read and write functions and the write wizard against data source ORCL, backed
 * by an empty SQLite file in a new folder that the constructor creates and publishes through an
 * environment variable. Because xUnit constructs the class once per test, every test starts with
 * an empty database. Sql sets up and inspects tables directly, and Login fills in the server and
 * credentials that the functions connect with.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Oracle.DataAccess.Client;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.Oracle;
using Vallerio.DataSlave.UI.Dialogs;
using Xunit;

namespace DataSlave.Tests
{
	/// <summary>Through the Oracle stand-in: data source ORCL is the SQLite file ORCL.db in a folder of the tests' own.</summary>
	public class OracleTests
	{
		public OracleTests()
		{
			TestHome.Use();
			string folder = Path.Combine(TestHome.Folder, "oracle-" + Guid.NewGuid());
			Directory.CreateDirectory(folder);
			// An empty file is enough. The tests create every table they use themselves.
			File.WriteAllBytes(Path.Combine(folder, "ORCL.db"), new byte[0]);
			Environment.SetEnvironmentVariable("DATASLAVE_ORACLE_FOLDER", folder);
		}

		/// <summary>Runs the statements on ORCL; the rows of the last as "a|b|c".</summary>
		static string[] Sql(params string[] statements)
		{
			using (OracleConnection cn = new OracleConnection("Data Source=ORCL"))
			{
				cn.Open();
				// Every statement except the last runs as a non-query. The last must return rows,
				// which is why setup calls end with "SELECT 1", and an empty array would fail at
				// Last.
				foreach (string sql in statements.Take(statements.Length - 1))
					new OracleCommand(sql, cn).ExecuteNonQuery();
				DataTable rows = new DataTable();
				rows.Load(new OracleCommand(statements.Last(), cn).ExecuteReader());
				// A null column joins as an empty string, so a row with ID 1, NAME Ann and a null
				// NOTE reads "1|Ann|".
				return rows.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
			}
		}

		static T Login<T>(T p, string server = "ORCL") where T : OracleProperties
		{
			p.Server = server;
			p.Username = p.Password = "scott";
			return p;
		}

		[Fact]
		public void ReadsATableInTwoBatchesAndWritesItInsertingAndUpdatingByKey()
		{
			// DST has an extra NOTE column and already holds ID 2. This lets the check below show
			// that an update by key leaves columns missing from the source untouched.
			Sql("CREATE TABLE SRC (ID INTEGER PRIMARY KEY, NAME VARCHAR2(20))", "INSERT INTO SRC VALUES (1, 'Ann'), (2, 'Bob'), (3, 'Cid')",
				"CREATE TABLE DST (ID INTEGER PRIMARY KEY, NAME VARCHAR2(20), NOTE VARCHAR2(20))", "INSERT INTO DST VALUES (2, 'Old', 'kept')", "SELECT 1");
			// Three source rows with a batch size of 2 make two batches, which BatchCycle reports
			// as 2.
			Map map = new Map { BatchSize = 2 };
			OracleRead read = new OracleRead { BatchMaster = true };
			OracleWrite write = new OracleWrite();
			map.Functions.Add(read).Properties = Login(new OracleReadProperties { QueryType = QueryType.Table, Query = "SRC" });
			map.Functions.Add(write).Properties = Login(new OracleWriteProperties { Table = "DST" });
			map.Link(read.Outputs[0], write.Inputs[0]);
			Assert.True(map.Execute(new OutputStream()), map.ErrorDescription);
			Assert.Equal(2, map.BatchCycle);
			// ID 2 is updated and keeps NOTE "kept". IDs 1 and 3 are inserted with a null NOTE.
			Assert.Equal(new[] { "1|Ann|", "2|Bob|kept", "3|Cid|" }, Sql("SELECT * FROM DST ORDER BY ID"));
		}

		[Fact]
		public void AWrongServerNameIsReportedAsAnError()
		{
			Map map = new Map();
			// The only function reads from server NOWHERE, so Execute must fail and the error code
			// must appear in ErrorDescription.
			map.Functions.Add(new OracleRead()).Properties = Login(new OracleReadProperties { QueryType = QueryType.Table, Query = "SRC" }, "NOWHERE");
			Assert.False(map.Execute(new OutputStream()));
			Assert.Contains("ORA-12154", map.ErrorDescription);
		}

		[Fact]
		public void WriteWizardCreatesTheMatchingTableAndChoosesIt()
		{
			DataTable source = new DataTable();
			// Each column property shows up in the generated SQL checked at the end: AllowDBNull
			// false gives NOT NULL, MaxLength 30 gives VARCHAR2(30), decimal gives DECIMAL(28,8),
			// DateTime gives DATE, and the key gives PRIMARY KEY.
			source.Columns.Add("CODE", typeof(int)).AllowDBNull = false;
			source.Columns.Add("LABEL").MaxLength = 30;
			source.Columns.Add("PRICE", typeof(decimal));
			source.Columns.Add("SOLD", typeof(DateTime));
			source.PrimaryKey = new[] { source.Columns[0] };
			using (OracleWritePropertiesWizard wizard = new OracleWritePropertiesWizard(source))
			{
				string matches = null;
				// Drive answers the dialogs strictly in order: first-round name and message, then
				// the second round's name prompt, the Yes to overwrite and the closing message. It
				// asserts that all of them were used.
				Assert.Equal(DialogResult.OK, TestHome.Drive(wizard, find =>
				{
					find("txtServer").Text = "ORCL";
					((Button)find("butNext")).PerformClick();
					((Button)find("butCreateTable")).PerformClick();
					matches = find("lblMatches").Text;
					// Created again over a table with a row: the overwrite accepted drops the old table.
					Sql("INSERT INTO ITEMS (CODE) VALUES (1)", "SELECT 1");
					((Button)find("butCreateTable")).PerformClick();
					((Button)find("butNext")).PerformClick();
				}, d => { ((NameDialog)d).ObjectName = "ITEMS"; d.DialogResult = DialogResult.OK; }, box => box.DialogResult = DialogResult.OK,
					d => { ((NameDialog)d).ObjectName = "ITEMS"; d.BeginInvoke((Action)((NameDialog)d).AcceptButton.PerformClick); }, ask => ask.DialogResult = DialogResult.Yes, box => box.DialogResult = DialogResult.OK));
				// A count of zero shows that the row inserted before the second creation went with
				// the old table.
				Assert.Equal("0", Sql("SELECT COUNT(*) FROM ITEMS").Single());
				Assert.Equal("All source columns map to destination columns", matches);
				Assert.Equal("ITEMS", ((OracleWriteProperties)wizard.Properties).Table);
			}
			Assert.Equal("CREATE TABLE \"ITEMS\" (\"CODE\" INTEGER NOT NULL, \"LABEL\" VARCHAR2(30), \"PRICE\" DECIMAL(28,8), \"SOLD\" DATE, PRIMARY KEY (\"CODE\"))",
				Sql("SELECT sql FROM sqlite_master WHERE name = 'ITEMS'").Single());
		}
	}
}
