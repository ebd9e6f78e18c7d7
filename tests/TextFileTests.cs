/*
 * Tests for reading and writing text files through maps. Each test builds a Map in code, adds
 * TextRead or TextWrite steps and links an output to an input. It then executes the map, sometimes
 * after a save and reload, and checks the written file, the output table or ErrorDescription.
 * Folder gives each test a freshly emptied directory, Reader takes its format from
 * Helper.AutoDetect, and Writer attaches a write step to a reader's first output.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.TableFunctions.TextFile;
using Xunit;

namespace DataSlave.Tests
{
	public class TextFileTests
	{
		/// <summary>An empty folder of the test's own.</summary>
		static string Folder(string name)
		{
			TestHome.Use();
			string folder = Path.Combine(TestHome.Folder, "text-" + name);
			// Deleting and recreating the folder keeps files from an earlier run, such as an
			// appended CSV, from changing what the test sees.
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>A read step on the file with the format the wizard detects for it.</summary>
		static TextRead Reader(string path)
		{
			TextRead read = new TextRead();
			// AutoDetect's result is cast back to TextReadProperties, so the reader gets the
			// detected delimiter, headers and record separator.
			read.Properties = (TextReadProperties)Helper.AutoDetect(new TextReadProperties { Filename = path });
			return read;
		}

		static TextWrite Writer(Map map, TextRead read, TextWriteProperties properties)
		{
			TextWrite write = new TextWrite();
			// Add returns the added step, so its properties are set in the same statement before
			// it is linked to the reader's first output.
			map.Functions.Add(write).Properties = properties;
			map.Link(read.Outputs[0], write.Inputs[0]);
			return write;
		}

		[Fact]
		public void DelimitedFileIsReadInBatchesAndWrittenOutAgainBySavedMap()
		{
			string folder = Folder("delimited");
			string source = Path.Combine(folder, "in.csv"), target = Path.Combine(folder, "out.csv");
			// The source holds a quoted comma, doubled quotes, a line break inside quotes, an
			// empty last field and a blank line; the expected output has no row for the blank
			// line.
			File.WriteAllText(source, "Name,City,Note\r\nAnn,\"Leeds, UK\",\"said \"\"hi\"\"\r\nthen left\"\r\nBob,York,\r\n\r\nCy,Bath,ok\r\n");
			// With BatchSize 2 and the reader as batch master, the three data rows need two
			// batches, hence the check for "Batch 2..." in the log.
			Map map = new Map { BatchSize = 2 };
			TextRead read = Reader(source);
			read.BatchMaster = true;
			map.Functions.Add(read);
			Writer(map, read, new TextWriteProperties { Filename = target, FirstRowHeaders = true, Encoding = "utf-16" });
			map.Save(Path.Combine(folder, "map.xml"));

			OutputStream output = new OutputStream();
			string log = "";
			// Every logged line is joined with "|" so the whole log serves as the failure message
			// below.
			output.LineWritten += (s, e) => log += e.Text + "|";
			// Running the reloaded map also checks that batch size, batch master and the write
			// properties survive Save and Load.
			Assert.True(Map.Load(Path.Combine(folder, "map.xml")).Execute(output), log);
			Assert.Contains("Batch 2...", log);
			// Encoding.Unicode is UTF-16 little-endian, matching the "utf-16" the writer was
			// given; every field, headers and the empty one included, is quoted.
			Assert.Equal("\"Name\",\"City\",\"Note\"\r\n\"Ann\",\"Leeds, UK\",\"said \"\"hi\"\"\r\nthen left\"\r\n\"Bob\",\"York\",\"\"\r\n\"Cy\",\"Bath\",\"ok\"\r\n",
				File.ReadAllText(target, Encoding.Unicode));
		}

		[Fact]
		public void FixedWidthFileIsReadByItsColumnsAndWrittenAsFixedAndAppendedAsDelimited()
		{
			string folder = Folder("fixed");
			string source = Path.Combine(folder, "in.txt"), fixedFile = Path.Combine(folder, "out.txt"), csv = Path.Combine(folder, "out.csv");
			// Widths 5, 7 and 2 split "Bob  York    7" into "Bob  ", "York   " and " 7".
			File.WriteAllText(source, "Ann  Leeds  42\nBob  York    7\n");
			Map map = new Map();
			TextRead read = Reader(source);
			map.Functions.Add(read);
			// One unnamed column per width; the fixed writer must rebuild the source exactly, Unix
			// separators included.
			SchemaTable widths = new SchemaTable();
			foreach (int width in new[] { 5, 7, 2 })
				widths.Columns.Add(new SchemaColumn("", typeof(string), width));
			Writer(map, read, new TextWriteProperties { Filename = fixedFile, FileType = FileTypes.Fixed, Schema = widths, RecordSeparator = RecordSeparators.Unix });
			// No qualifier keeps " 7" unquoted with its leading space, and the detected column
			// names Column1 to Column3 become the header.
			Writer(map, read, new TextWriteProperties { Filename = csv, FirstRowHeaders = true, Append = true, TextQualifier = "", FieldDelimiter = ";" });

			Assert.True(map.Execute(new OutputStream()), map.ErrorDescription);
			// The second run leaves the fixed file equal to the source, while the CSV gets its
			// rows a second time but only one header.
			Assert.True(map.Execute(new OutputStream()), map.ErrorDescription);
			Assert.Equal(File.ReadAllText(source), File.ReadAllText(fixedFile));
			Assert.Equal("Column1;Column2;Column3\r\nAnn;Leeds;42\r\nBob;York; 7\r\nAnn;Leeds;42\r\nBob;York; 7\r\n", File.ReadAllText(csv));
		}

		[Fact]
		public void AMapSavedWithNoDateFormatOpensAndWritesItsDateColumn()
		{
			string file = Path.Combine(Folder("dates"), "dates.csv"), saved = Path.ChangeExtension(file, ".xml");
			DataTable rows = new DataTable();
			rows.Columns.Add("Born", typeof(DateTime));
			rows.Rows.Add(new DateTime(1990, 5, 1));
			Map map = new Map();
			// The CustomTable step's output is given a DataTable directly, so no file is read.
			map.Functions.Add(new Vallerio.DataSlave.TableFunctions.CustomTable.CustomTable()).Outputs[0].Value = rows;
			map.Functions.Add(new TextWrite()).Properties = new TextWriteProperties { Filename = file, DateFormat = "" };
			map.Link(map.Functions[0].Outputs[0], map.Functions[1].Inputs[0]);
			map.Save(saved);
			Map opened = Map.Load(saved);
			Assert.True(opened.Execute(new OutputStream()), opened.ErrorDescription);
			// With an empty DateFormat the reloaded map is expected to write DateTime.ToString()
			// in the current culture, with no header line.
			Assert.Equal(new DateTime(1990, 5, 1).ToString() + "\r\n", File.ReadAllText(file));
		}

		[Fact]
		public void EachFileOfTheFolderIsOneVerticalRecordWithItsFilenameAndIsNotArchivedWithoutALicence()
		{
			string folder = Folder("vertical");
			Directory.CreateDirectory(Path.Combine(folder, "archive"));
			// b.rec is written before a.rec, yet the rows are expected in name order; c.txt lacks
			// the .rec extension and must not be read.
			File.WriteAllText(Path.Combine(folder, "b.rec"), "Zoë\nLyon\n", Encoding.Unicode);
			File.WriteAllText(Path.Combine(folder, "a.rec"), "Åsa\nOslo\n", Encoding.Unicode);
			File.WriteAllText(Path.Combine(folder, "c.txt"), "Not\nread\n");
			TextReadProperties properties = new TextReadProperties { Filename = Path.Combine(folder, "b.rec"), Encoding = "utf-16", MultipleFiles = true,
				VerticalRecords = true, IncludeFilename = true, ArchiveAfterRead = true, ArchiveFolder = Path.Combine(folder, "archive"), RecordSeparator = RecordSeparators.Unix };
			properties.Schema = Helper.GetSchemaDelimited(properties);
			Map map = new Map();
			map.Functions.Add(new TextRead()).Properties = properties;

			Assert.True(map.Execute(new OutputStream()), map.ErrorDescription);
			DataTable table = (DataTable)map.Functions[0].Outputs[0].Value;
			Assert.Equal(new[] { "Åsa,Oslo,a.rec", "Zoë,Lyon,b.rec" }, table.Rows.Cast<DataRow>().Select(r => r[0] + "," + r[1] + "," + Path.GetFileName((string)r[2])));
			// a.rec is still in place although ArchiveAfterRead is set.
			Assert.True(File.Exists(Path.Combine(folder, "a.rec")));
		}

		[Fact]
		public void AMissingFileIsReportedThroughErrorDescription()
		{
			string path = Path.Combine(Folder("missing"), "none.csv");
			Map map = new Map();
			map.Functions.Add(new TextRead()).Properties = new TextReadProperties { Filename = path };
			// Execute reports the missing file by returning false, not by throwing, and the
			// message names the path.
			Assert.False(map.Execute(new OutputStream()));
			Assert.Contains(path, map.ErrorDescription);
		}

		[Fact]
		public void ReadWizardDetectsTheFormatAndPreviewsTheRows()
		{
			string path = Path.Combine(Folder("wizard"), "people.csv");
			File.WriteAllText(path, "Id;Name\n1;Ann\n2;\"B;ob\"\n");
			TextRead read = new TextRead();
			DataTable preview = null;
			int columns = 0;
			TestHome.WhenShown<TextReadPropertiesWizard>(wizard =>
			{
				// Find searches all nested controls, and Single throws unless exactly one control
				// has the name.
				Control Find(string name) => wizard.Controls.Find(name, true).Single();
				Find("txtFilename").Text = path;
				((Button)Find("butNext")).PerformClick();
				// After the first Next the preview shows the detected ";" format; this table is
				// kept before the delimiter changes.
				preview = (DataTable)((DataGrid)Find("grdPage2Preview")).DataSource;
				// The data holds no commas, so "," yields a single column; ";" is then restored
				// before the wizard is finished.
				Find("cboFieldDelimiter").Text = ",";
				columns = ((DataTable)((DataGrid)Find("grdPage2Preview")).DataSource).Columns.Count;
				Find("cboFieldDelimiter").Text = ";";
				((Button)Find("butNext")).PerformClick();
				((Button)Find("butNext")).PerformClick();
			});
			// WhenShown's callback runs once the wizard appears, so all values above are filled in
			// during this call.
			Assert.True(read.DisplayPropertyPage());

			Assert.Equal(1, columns);
			Assert.Equal(new[] { "1=Ann", "2=B;ob" }, preview.Rows.Cast<DataRow>().Select(r => r["Id"] + "=" + r["Name"]));
			TextReadProperties properties = (TextReadProperties)read.Properties;
			// The detected separator is Unix because the file uses "\n" only.
			Assert.Equal(new object[] { path, ";", true, RecordSeparators.Unix }, new object[] { properties.Filename, properties.FieldDelimiter, properties.FirstRowHeaders, properties.RecordSeparator });
		}
	}
}
