/*
 * Tests the OLE DB read and write functions and their wizards against database files created on
 * demand under TestHome's folder. Database makes and seeds a fresh file through Exec on every
 * call. Copy links a read of Source to a write into Dest and runs the map, and Dest reads the
 * destination back through another read. Run, Read, Write, Table and Click come from MSAccessTests
 * through the static using. Each test works on its own file, so no state is shared between tests.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Stubs.OleDb;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.OleDb;
using Vallerio.DataSlave.UI.Controls;
using Xunit;
using static DataSlave.Tests.MSAccessTests;

namespace DataSlave.Tests
{
	public class OleDbTests
	{
		static void Exec(string connectionString, string sql)
		{
			// Each statement opens and closes its own connection.
			using (OleDbConnection conn = new OleDbConnection(connectionString))
			{
				conn.Open();
				new OleDbCommand(sql, conn).ExecuteNonQuery();
			}
		}

		/// <summary>An Access-type database with Source (Ann, Bob) and an empty Dest, both keyed on Id; its connection string.</summary>
		static string Database()
		{
			TestHome.Use();
			// A GUID name keeps every call's database apart from the others.
			string file = Path.Combine(TestHome.Folder, Guid.NewGuid() + ".mdb");
			// The file exists, empty, before any connection is opened on it.
			File.WriteAllBytes(file, new byte[0]);
			string cs = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file;
			Exec(cs, "CREATE TABLE Source (Id INT PRIMARY KEY, Name VARCHAR(20))");
			Exec(cs, "CREATE TABLE Dest (Id INT PRIMARY KEY, Name VARCHAR(20))");
			Exec(cs, "INSERT INTO Source VALUES (1, 'Ann'), (2, 'Bob')");
			return cs;
		}

		/// <summary>Runs a map reading Source and writing it into Dest; the map's error, or "".</summary>
		static string Copy(string cs, bool removeExisting)
		{
			Map map = new Map();
			OleDbRead read = new OleDbRead { Properties = new OleDbReadProperties { ConnectionString = cs, Query = "Source" } };
			OleDbWrite write = new OleDbWrite { Properties = new OleDbWriteProperties { ConnectionString = cs, Table = "Dest", RemoveExistingRows = removeExisting } };
			map.Functions.Add(read);
			map.Functions.Add(write);
			map.Link(read.Outputs[0], write.Inputs[0]);
			return Run(map);
		}

		static string[] Dest(string cs)
		{
			// An explicit ORDER BY keeps the row order, and so the array comparison, stable.
			return Read(new OleDbRead { Properties = new OleDbReadProperties { ConnectionString = cs, QueryType = QueryType.SQL, Query = "SELECT * FROM Dest ORDER BY Id" } });
		}

		[Fact]
		public void MapCopiesATableInsertingThenUpdatingByKeyOrAfterRemovingTheRows()
		{
			string cs = Database();
			// The first copy inserts both rows into the empty Dest.
			Assert.Equal("", Copy(cs, false));
			Exec(cs, "UPDATE Source SET Name = 'Bea' WHERE Id = 2");
			Exec(cs, "INSERT INTO Source VALUES (3, 'Cid')");
			// On the second copy key 2 already exists and is updated to the new name, key 3 is new
			// and is inserted, and key 1 is left as it is.
			Assert.Equal("", Copy(cs, false));
			Assert.Equal(new[] { "1|Ann", "2|Bea", "3|Cid" }, Dest(cs));
			// Only key 3 remains in Source; removing existing rows first leaves Dest with just
			// that row, where the keyed copy would have kept keys 1 and 2.
			Exec(cs, "DELETE FROM Source WHERE Id < 3");
			Assert.Equal("", Copy(cs, true));
			Assert.Equal(new[] { "3|Cid" }, Dest(cs));
		}

		[Fact]
		public void AnUnknownProviderIsReportedAsAnError()
		{
			// A provider other than the file one; both the read and the write must report an error
			// instead of throwing.
			string cs = "Provider=SQLOLEDB;Data Source=(local)";
			Map map = new Map();
			map.Functions.Add(new OleDbRead { Properties = new OleDbReadProperties { ConnectionString = cs, Query = "T" } });
			Assert.Contains("'SQLOLEDB' provider is not supported", Run(map));
			// The write is fed a one-column table and must report that the destination could not
			// be opened.
			Assert.Contains("Unable to open destination Table", Write(new OleDbWrite { Properties = new OleDbWriteProperties { ConnectionString = cs, Table = "T" } }, Table("Id#")));
			// The collection and the finalizer wait run after both failures, so objects left by
			// the failed opens are finalized within this test.
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		[Fact]
		public void ReadWizardTakesTheTypedConnectionListsTablesAndPreviewsRows()
		{
			string cs = Database();
			using (OleDbReadPropertiesWizard wizard = new OleDbReadPropertiesWizard())
			{
				DataTable preview = null;
				Assert.Equal(DialogResult.OK, TestHome.Drive(wizard, find =>
				{
					// Building the connection string opens a link dialog; the second callback
					// types the string into it and accepts, so the text box must then hold exactly
					// that string.
					Click(find("butBuildConnectionString"));
					Assert.Equal(cs, find("txtConnectionString").Text);
					Click(find("butNext"));
					DatabaseView view = (DatabaseView)find("dbvDatabase");
					// Selecting Dest and then Source checks that SelectItem moves the selection by
					// name.
					view.SelectItem(new DatabaseItem(QueryType.Table, "Dest"));
					Assert.Equal("Dest", view.SelectedItem.Name);
					view.SelectItem(new DatabaseItem(QueryType.Table, "Source"));
					Click(find("butNext"));
					preview = (DataTable)((DataGrid)find("grdPreview")).DataSource;
					Click(find("butNext"));
				}, link =>
				{
					TestHome.Find<TextBox>(link).Text = cs;
					((Button)link.AcceptButton).PerformClick();
				}));
				// Both seeded Source rows appear in the preview.
				Assert.Equal(2, preview.Rows.Count);
				OleDbReadProperties p = (OleDbReadProperties)wizard.Properties;
				// A single string comparison checks the connection, the query type and the table
				// together.
				Assert.Equal(cs + "|Table|Source", p.ConnectionString + "|" + p.QueryType + "|" + p.Query);
			}
		}

		[Fact]
		public void WriteWizardListsTablesAndMatchesTheSourceColumns()
		{
			string cs = Database();
			DataTable source = Table("Id#,Name");
			source.PrimaryKey = new[] { source.Columns[0] };
			using (OleDbWritePropertiesWizard wizard = new OleDbWritePropertiesWizard(source))
			{
				Assert.Equal(DialogResult.OK, TestHome.Drive(wizard, find =>
				{
					find("txtConnectionString").Text = cs;
					Click(find("butNext"));
					ComboBox tables = (ComboBox)find("cboTable");
					// Both seeded tables are listed; sorting keeps the check independent of the
					// order in which the provider returns them.
					Assert.Equal(new[] { "Dest", "Source" }, tables.Items.Cast<string>().OrderBy(t => t));
					tables.SelectedItem = "Source";
					Assert.Equal("All source columns map to destination columns", find("lblMatches").Text);
					((CheckBox)find("chkRemoveExistingRows")).Checked = true;
					Click(find("butNext"));
				}));
				OleDbWriteProperties p = (OleDbWriteProperties)wizard.Properties;
				// Both the chosen table and the checkbox reach the properties after Finish.
				Assert.Equal("Source|True", p.Table + "|" + p.RemoveExistingRows);
			}
		}
	}
}
