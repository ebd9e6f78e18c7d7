/*
 * Tests the DataFlex read and write steps against tables created in a fresh folder that holds an
 * empty filelist.cfg. A written table is read back in batches, the read wizard lists the tables
 * and previews rows, and a missing table reports an error. Helper.CreateTable registers a table
 * built from a DataTable's columns, which must happen before any step can write to it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.VisualDataFlex;
using Xunit;

namespace DataSlave.Tests
{
	public class DataFlexTests
	{
		private static string NewFileList()
		{
			TestHome.Use();
			string folder = Path.Combine(TestHome.Folder, "dataflex-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// Each test gets its own folder and empty file list, so tables made by other tests are
			// never listed.
			string fileList = Path.Combine(folder, "filelist.cfg");
			File.WriteAllText(fileList, "");
			return fileList;
		}

		[Fact]
		public void AMapWritesRowsIntoACreatedTableAndReadsThemBackInTwoBatches()
		{
			string fileList = NewFileList();
			DataTable destination = new DataTable();
			// Name is given a maximum length of 20 along with its type for the created table.
			destination.Columns.Add("Name", typeof(string)).MaxLength = 20;
			destination.Columns.Add("Born", typeof(DateTime));
			destination.Columns.Add("Amount", typeof(double));
			Assert.True(Helper.CreateTable(fileList, "people", destination));

			// The source's columns stand in another order than the table's fields.
			DataTable rows = new DataTable();
			rows.Columns.Add("Amount", typeof(double));
			rows.Columns.Add("Name", typeof(string));
			rows.Columns.Add("Born", typeof(DateTime));
			rows.Rows.Add(1.5, "Ada", new DateTime(1815, 12, 10));
			rows.Rows.Add(2.25, "Grace", new DateTime(1906, 12, 9));
			rows.Rows.Add(3.0, "Alan", new DateTime(1912, 6, 23));

			DataFlexWrite write = new DataFlexWrite();
			((DataFlexWriteProperties)write.Properties).FileList = fileList;
			((DataFlexWriteProperties)write.Properties).Table = "people";
			// The rows reach the fields even though the column order differs, as the read-back
			// values below show.
			Map writeMap = TestSink.Chain(new TestSource(rows), write);
			Assert.True(writeMap.Execute(new OutputStream()), write.ErrorDescription);

			DataFlexRead read = new DataFlexRead();
			((DataFlexReadProperties)read.Properties).FileList = fileList;
			((DataFlexReadProperties)read.Properties).Table = "people";
			// BatchMaster lets the read step drive batching, so with BatchSize 2 the three rows
			// arrive as 2 and then 1, two batches in all.
			read.BatchMaster = true;
			TestSink sink = new TestSink();
			Map readMap = TestSink.Chain(read, sink);
			readMap.BatchSize = 2;
			Assert.True(readMap.Execute(new OutputStream()), read.ErrorDescription);

			Assert.Equal(2, sink.Batches);
			Assert.Equal(new[] { "Ada", "Grace", "Alan" }, sink.Rows.Select(r => (string)r["Name"]));
			Assert.Equal(new DateTime(1906, 12, 9), sink.Rows[1]["Born"]);
			Assert.Equal(2.25, Convert.ToDouble(sink.Rows[1]["Amount"]));
		}

		[Fact]
		public void TheReadWizardListsTheTablesAndPreviewsRows()
		{
			string fileList = NewFileList();
			DataTable schema = new DataTable();
			schema.Columns.Add("Code", typeof(string));
			schema.Rows.Add("A1");
			Assert.True(Helper.CreateTable(fileList, "codes", schema));
			DataFlexWrite write = new DataFlexWrite();
			// Writing the schema table's single row gives the preview a row to show.
			write.Properties = new DataFlexWriteProperties { FileList = fileList, Table = "codes" };
			Assert.True(TestSink.Chain(new TestSource(schema), write).Execute(new OutputStream()));

			using (DataFlexReadPropertiesWizard wizard = new DataFlexReadPropertiesWizard())
			{
				TestHome.Drive(wizard, find =>
				{
					find("txtFileList").Text = fileList;
					((Button)find("butNext")).PerformClick();
					// After the first Next, the database view has selected the only table in the
					// file list.
					Assert.Equal("codes", ((DatabaseView)find("dbvDatabase")).SelectedItem.Name);
					((Button)find("butNext")).PerformClick();
					((Button)find("butNext")).PerformClick();
					// Two more Next clicks reach the preview page, whose grid is bound to a
					// DataTable of the table's rows.
					Assert.Equal("A1", ((DataTable)((DataGrid)find("grdPreview")).DataSource).Rows[0]["Code"]);
					wizard.Close();
				});
			}
		}

		[Fact]
		public void AMissingTableReportsAnError()
		{
			DataFlexRead read = new DataFlexRead();
			((DataFlexReadProperties)read.Properties).FileList = NewFileList();
			((DataFlexReadProperties)read.Properties).Table = "nothere";
			// The run fails because the named table is not in the empty file list.
			Assert.False(TestSink.Chain(read, new TestSink()).Execute(new OutputStream()));
			Assert.NotEqual("", read.ErrorDescription);
		}
	}
}
