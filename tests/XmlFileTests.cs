/*
 * Runs a two-step map that reads a CSV file and writes its rows as XML, then checks the file that
 * results. WriteMap builds the map, Csv writes a fresh CSV into the shared test folder and deletes
 * any XML beside it, and Rows parses the output back into "name|born" strings. The tests cover
 * appending, a map saved and reloaded with no date format, appending after a run with no rows, a
 * failing write, and the property wizard. Each test uses its own file name, because all of them
 * share TestHome.Folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.TextFile;
using TextHelper = Vallerio.DataSlave.TableFunctions.TextFile.Helper;
using Vallerio.DataSlave.TableFunctions.XML;
using Xunit;

namespace DataSlave.Tests
{
	public class XmlFileTests
	{
		/// <summary>A map reading the CSV in batches of 2 (Born as a date) and writing it as XML.</summary>
		static Map WriteMap(string csv, XMLWriteProperties properties)
		{
			TextReadProperties source = new TextReadProperties { Filename = csv, FirstRowHeaders = true };
			// The schema is first worked out from the file itself. Born is then set to DateTime so
			// that the writer formats it as a date.
			source.Schema = TextHelper.GetSchemaDelimited(source);
			source.Schema.Columns["Born"].DataType = typeof(DateTime);
			// With batches of 2 and the reader as batch master, a three-row file arrives as one
			// batch of 2 rows and then one of 1. The writer must therefore keep a single file open
			// across batches.
			Map map = new Map { BatchSize = 2 };
			TextRead read = new TextRead { BatchMaster = true, Properties = source };
			XMLWrite write = new XMLWrite { Properties = properties };
			map.Functions.Add(read);
			map.Functions.Add(write);
			map.Link(read.Outputs[0], write.Inputs[0]);
			return map;
		}

		static string Csv(string name, string rows)
		{
			TestHome.Use();
			string path = Path.Combine(TestHome.Folder, name + ".csv");
			File.WriteAllText(path, "Name,Born\r\n" + rows);
			// Deleting the XML means a test's first run never appends to a file left by an earlier
			// run.
			File.Delete(Path.ChangeExtension(path, ".xml"));
			return path;
		}

		/// <summary>The file's "name|born" per row element, after checking the element names.</summary>
		static string[] Rows(string path)
		{
			XmlDocument document = new XmlDocument();
			document.Load(path);
			Assert.Equal("People", document.DocumentElement.Name);
			Assert.All(document.DocumentElement.ChildNodes.Cast<XmlNode>(), n => Assert.Equal("Person", n.Name));
			// A row element with no Name or Born child would throw here. An empty Born gives
			// "Bob|".
			return document.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n["Name"].InnerText + "|" + n["Born"].InnerText).ToArray();
		}

		[Fact]
		public void RowsOfAllBatchesAreWrittenToANewFileAndASecondRunAppendsThem()
		{
			string csv = Csv("people", "Ann,1990-05-01\r\nBob,\r\nCy,2001-12-31\r\n");
			// With the format dd.MM.yyyy, the date 1990-05-01 is written as 01.05.1990.
			XMLWriteProperties properties = new XMLWriteProperties { Filename = Path.ChangeExtension(csv, ".xml"), DocumentElementName = "People", ElementName = "Person", DateFormat = "dd.MM.yyyy", Formatted = false };
			Map map = WriteMap(csv, properties);
			Assert.True(map.Execute(new OutputStream()), map.ErrorDescription);
			string[] rows = { "Ann|01.05.1990", "Bob|", "Cy|31.12.2001" };
			Assert.Equal(rows, Rows(properties.Filename));

			// An attribute in the file appended to is kept.
			File.WriteAllText(properties.Filename, File.ReadAllText(properties.Filename).Replace("<People>", "<People kind=\"staff\">"));
			properties.Append = true;
			Assert.True(map.Execute(new OutputStream()), map.ErrorDescription);
			// The second run adds the same three Person elements after the first three, in the
			// same order.
			Assert.Equal(rows.Concat(rows), Rows(properties.Filename));
			Assert.Contains("<People kind=\"staff\">", File.ReadAllText(properties.Filename));
		}

		[Fact]
		public void AMapSavedWithNoDateFormatOpensAndWritesTheDatesInTheirDefaultForm()
		{
			string csv = Csv("nodateformat", "Ann,1990-05-01\r\n");
			string saved = Path.ChangeExtension(csv, ".dsmap");
			// Saving and loading the map checks that an empty DateFormat survives the round trip.
			WriteMap(csv, new XMLWriteProperties { Filename = Path.ChangeExtension(csv, ".xml"), DocumentElementName = "People", ElementName = "Person", DateFormat = "" }).Save(saved);
			Map map = Map.Load(saved);
			Assert.True(map.Execute(new OutputStream()), map.ErrorDescription);
			// Concatenation formats the date with the current culture's default form, so the
			// expected text matches on any culture.
			Assert.Equal(new[] { "Ann|" + new DateTime(1990, 5, 1) }, Rows(Path.ChangeExtension(csv, ".xml")));
		}

		[Fact]
		public void AppendingToAFileWrittenWithNoRowsAddsTheRows()
		{
			// A CSV holding only its header makes the first run create a file with no Person
			// elements.
			string csv = Csv("empty", "");
			XMLWriteProperties properties = new XMLWriteProperties { Filename = Path.ChangeExtension(csv, ".xml"), DocumentElementName = "People", ElementName = "Person", Append = true };
			Assert.True(WriteMap(csv, properties).Execute(new OutputStream()));
			File.WriteAllText(csv, "Name,Born\r\nAnn,\r\n");
			bool ok = false;
			// The run is on a background thread with a 20-second Join, so a hang fails the test
			// instead of blocking it.
			Thread run = new Thread(() => ok = WriteMap(csv, properties).Execute(new OutputStream())) { IsBackground = true };
			run.Start();
			Assert.True(run.Join(20000) && ok);
			Assert.Equal(new[] { "Ann|" }, Rows(properties.Filename));
		}

		[Fact]
		public void AFolderThatDoesNotExistIsReportedThroughErrorDescription()
		{
			string csv = Csv("nofolder", "Ann,\r\n");
			// This folder is never created, so opening the output file fails.
			string path = Path.Combine(TestHome.Folder, "no-such-folder", "out.xml");
			Map map = WriteMap(csv, new XMLWriteProperties { Filename = path });
			Assert.False(map.Execute(new OutputStream()));
			Assert.Contains("no-such-folder", map.ErrorDescription);

			// Appending to a file cut short fails, and the files are closed for the next run, which writes anew.
			XMLWriteProperties properties = new XMLWriteProperties { Filename = Path.ChangeExtension(csv, ".xml"), Append = true };
			// The root and row elements are left unclosed, so loading this file for appending
			// fails.
			File.WriteAllText(properties.Filename, "<People><Person>");
			Assert.False(WriteMap(csv, properties).Execute(new OutputStream()));
			properties.Append = false;
			// This run can only succeed if the failed run released both files.
			map = WriteMap(csv, properties);
			Assert.True(map.Execute(new OutputStream()), map.ErrorDescription);
		}

		[Fact]
		public void WizardShowsTheSettingsAndKeepsThemWithTheUsersChange()
		{
			TestHome.Use();
			// ElementName is left unset so the test can tell that the value typed into the wizard
			// is the one kept.
			XMLWrite write = new XMLWrite { Properties = new XMLWriteProperties { Filename = "/tmp/out.xml", Append = true, Encoding = "utf-16", DateFormat = "yyyy", DocumentElementName = "People", Formatted = false } };
			string shown = null;
			// The callback runs once the wizard is shown. It records what the controls display,
			// types an element name and clicks Next.
			TestHome.WhenShown<XMLWritePropertiesWizard>(wizard =>
			{
				Control Find(string name) => wizard.Controls.Find(name, true).Single();
				shown = string.Join(",", Find("txtFilename").Text, ((CheckBox)Find("chkAppend")).Checked, Find("txtDateFormat").Text, Find("txtDocumentElement").Text, ((CheckBox)Find("chkFormatted")).Checked, Find("cboEncoding").Text);
				Find("txtElementName").Text = "Person";
				((Button)Find("butNext")).PerformClick();
			});
			Assert.True(write.DisplayPropertyPage());

			// The combo box shows the encoding's display name, while the properties keep "utf-16".
			Assert.Equal("/tmp/out.xml,True,yyyy,People,False," + Vallerio.DataSlave.TableFunctions.XML.Helper.GetEncodingName("utf-16"), shown);
			XMLWriteProperties properties = (XMLWriteProperties)write.Properties;
			Assert.Equal(new object[] { "/tmp/out.xml", true, "yyyy", "People", "Person", false, "utf-16" },
				new object[] { properties.Filename, properties.Append, properties.DateFormat, properties.DocumentElementName, properties.ElementName, properties.Formatted, properties.Encoding });
		}
	}
}
