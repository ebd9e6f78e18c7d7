/*
 * Tests the Excel read step and its wizard against a small .xlsx that Workbook writes by hand. The
 * package holds a workbook part listing the sheets, a relationships part mapping each sheet's
 * relationship id to a worksheet part, and one worksheet per sheet. The tests read it back through
 * maps and the wizard, using the helpers imported from MSAccessTests.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Vallerio.DataSlave.TableFunctions.MSExcel;
using Xunit;
using static DataSlave.Tests.MSAccessTests;

namespace DataSlave.Tests
{
	public class MSExcelTests
	{
		/// <summary>A workbook with sheets People (Name, Age: Ann 30, Bob 40) and Cities (City: Oslo, Rome).</summary>
		static string Workbook()
		{
			TestHome.Use();
			string file = Path.Combine(TestHome.Folder, Guid.NewGuid() + ".xlsx");
			// Each sheet array holds the sheet name, then one comma-separated line per row, the
			// first line becoming row 1.
			string[][] sheets = { new[] { "People", "Name,Age", "Ann,30", "Bob,40" }, new[] { "Cities", "City", "Oslo", "Rome" } };
			string main = "xmlns='http://schemas.openxmlformats.org/spreadsheetml/2006/main' xmlns:r='http://schemas.openxmlformats.org/officeDocument/2006/relationships'";
			string list = "", links = "";
			// The ZipArchive writes the package when disposed, so the file is only readable after
			// this block ends.
			using (ZipArchive zip = new ZipArchive(File.Create(file), ZipArchiveMode.Create))
			{
				// Writes one text entry into the archive and closes it before the next entry is
				// created.
				Action<string, string> add = (name, xml) => { using (StreamWriter w = new StreamWriter(zip.CreateEntry(name).Open())) w.Write(xml); };
				for (int s = 0; s < sheets.Length; s++)
				{
					// Sheet s gets sheetId s+1 and relationship id r{s}, and that relationship
					// targets xl/s{s}.xml, so the three parts must agree on these names.
					list += "<sheet name='" + sheets[s][0] + "' sheetId='" + (s + 1) + "' r:id='r" + s + "'/>";
					links += "<Relationship Id='r" + s + "' Type='http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet' Target='s" + s + ".xml'/>";
					// Cell references are the column letter 'A'+c and the row number r+1, so the
					// line "Ann,30" at r 1 gives A2 and B2. A value starting with a digit is
					// written as a number; any other value as an inline string.
					add("xl/s" + s + ".xml", "<worksheet " + main + "><sheetData>" + string.Concat(sheets[s].Skip(1).Select((row, r) => "<row r='" + (r + 1) + "'>"
						+ string.Concat(row.Split(',').Select((v, c) => "<c r='" + (char)('A' + c) + (r + 1) + (char.IsDigit(v[0]) ? "'><v>" + v + "</v>" : "' t='inlineStr'><is><t>" + v + "</t></is>") + "</c>"))
						+ "</row>")) + "</sheetData></worksheet>");
				}
				// The sheets are listed in array order, which is the order the wizard shows them.
				add("xl/workbook.xml", "<workbook " + main + "><sheets>" + list + "</sheets></workbook>");
				add("xl/_rels/workbook.xml.rels", "<Relationships xmlns='http://schemas.openxmlformats.org/package/2006/relationships'>" + links + "</Relationships>");
			}
			return file;
		}

		[Fact]
		public void MapReadsEachSheetARangeAndSqlWithOrWithoutHeaders()
		{
			string book = Workbook();
			// Each case puts the workbook on fresh properties and runs a read map through the
			// shared Read helper.
			Func<ReadExcelProperties, string[]> read = p => { p.Workbook = book; return Read(new ReadExcel { Properties = p }); };
			Assert.Equal(new[] { "Ann|30", "Bob|40" }, read(new ReadExcelProperties { Worksheet = "People" }));
			Assert.Equal(new[] { "Oslo", "Rome" }, read(new ReadExcelProperties { Worksheet = "Cities" }));
			// First-row headers are on when not set, as the Cities case above shows; turning them
			// off returns the City header as a data row.
			Assert.Equal(new[] { "City", "Oslo", "Rome" }, read(new ReadExcelProperties { Worksheet = "Cities", FirstRowHeaders = false }));
			// Range A1:A2 covers the header and Ann, so with headers on only Ann is a row.
			Assert.Equal(new[] { "Ann" }, read(new ReadExcelProperties { Worksheet = "People", IsRange = true, Range = "A1:A2" }));
			// In SQL mode the sheet is named as a table, [People$].
			Assert.Equal(new[] { "30", "40" }, read(new ReadExcelProperties { QueryType = QueryType.SQL, Query = "SELECT Age FROM [People$]" }));
		}

		[Fact]
		public void WizardRefusesAMissingWorkbookThenListsTheSheetsAndPreviewsTheRange()
		{
			string book = Workbook();
			using (ReadExcelPropertiesWizard wizard = new ReadExcelPropertiesWizard())
			{
				DataTable preview = null;
				Assert.Equal(DialogResult.OK, TestHome.Drive(wizard, find =>
				{
					// A missing path must keep the wizard on page 1; the last lambda closes the
					// error form that shows.
					find("txtWorkbook").Text = book + ".missing";
					Click(find("butNext"));
					// Still on the first page, so the real path can be typed and Next pressed
					// again.
					Assert.True(find("pnlPage1").Visible);
					find("txtWorkbook").Text = book;
					Click(find("butNext"));
					Assert.Equal(new[] { "People", "Cities" }, ((ComboBox)find("cboWorksheet")).Items.Cast<string>());
					((CheckBox)find("chkRange")).Checked = true;
					// A1:B2 includes the header row, so the preview holds one row, Ann|30.
					find("txtRange").Text = "A1:B2";
					Click(find("butNext"));
					// Kept before the last Next so it can be checked after the wizard closes.
					preview = (DataTable)((DataGrid)find("grdPreview")).DataSource;
					Click(find("butNext"));
				}, invalid => invalid.Close()));
				// Single() fails unless the range gave exactly one data row.
				Assert.Equal("Ann|30", string.Join("|", preview.Rows.Cast<DataRow>().Single().ItemArray));
				ReadExcelProperties p = (ReadExcelProperties)wizard.Properties;
				Assert.Equal("People|A1:B2", p.Worksheet + "|" + p.Range);
			}
		}
	}
}
