/*
 * Exercises the Act6 read and write steps and their two wizards against a small XML contact
 * database written into the test home folder. Database() rewrites the file for every test. Write
 * builds a two-step map that feeds a table into an Act6Write and returns the map's error text,
 * which is empty on success. Read runs a map whose first function is an Act6Read and returns its
 * rows as "id=contact". Names reads contact names straight from the file, so the tests check what
 * was stored and not only what the read step gives back. The wizard tests work the forms by
 * control name and then check the chosen properties and the file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.Act6;
using Vallerio.DataSlave.UI.Wizard;
using Xunit;

namespace DataSlave.Tests
{
	public class Act6Tests
	{
		/// <summary>A source step giving the rows it holds.</summary>
		/// <summary>A database with group G1 "Customers" holding contact C1 "Ann", and C2 "Bob" in no group.</summary>
		static string Database()
		{
			TestHome.Use();
			// Every test calls this and overwrites the same file, so each one starts from the same
			// two contacts and one group.
			string path = Path.Combine(TestHome.Folder, "act6.dbf");
			// Contact field 26 holds the name that Names reads, and group field 25 holds the
			// group's name that the write wizard test searches for. C2 has no Member entry, so it
			// belongs to no group.
			File.WriteAllText(path, "<ActDatabase><ContactFields><Field id='1' type='1' length='32' label='UniqueID'/>"
				+ "<Field id='25' type='1' length='40' label='Company'/><Field id='26' type='1' length='40' label='Contact'/>"
				+ "<Field id='200' type='1' label='E-mail'/></ContactFields>"
				+ "<GroupFields><Field id='1' type='1' label='UniqueID'/><Field id='25' type='1' label='Group'/><Field id='55' type='1' label='Parent'/></GroupFields>"
				+ "<Contact><D id='1'>C1</D><D id='26'>Ann</D></Contact><Contact><D id='1'>C2</D><D id='26'>Bob</D></Contact>"
				+ "<Group><D id='1'>G1</D><D id='25'>Customers</D><Member>C1</Member></Group></ActDatabase>");
			return path;
		}

		/// <summary>Runs a map writing the rows into the database (into group G1); the map's error.</summary>
		static string Write(string path, bool removeExisting, string columns, params string[] rows)
		{
			// Columns and rows are split on commas, so values cannot contain one. For example,
			// columns "Company,Contact" with row "Acme,Cid" give one row with Company Acme and
			// Contact Cid.
			DataTable table = new DataTable();
			foreach (string column in columns.Split(','))
				table.Columns.Add(column);
			foreach (string row in rows)
				table.Rows.Add(row.Split(','));
			Map map = new Map();
			TestSource source = new TestSource(table);
			Act6Write write = new Act6Write();
			map.Functions.Add(source);
			map.Functions.Add(write);
			// Group takes the group's UniqueID (G1), not its name "Customers".
			write.Properties = new Act6WriteProperties { Database = path, Group = "G1", RemoveExisting = removeExisting };
			map.Link(source.Outputs[0], write.Inputs[0]);
			map.Execute(new OutputStream());
			// The error text is returned instead of Execute's result: callers compare it with ""
			// for success or search it for the expected message.
			return map.ErrorDescription;
		}

		/// <summary>Runs the read map; its rows as "id=contact".</summary>
		static string[] Read(Map map)
		{
			// Passing ErrorDescription as the message shows the map's error if the run fails.
			Assert.True(map.Execute(new OutputStream()), map.ErrorDescription);
			DataTable table = (DataTable)map.Functions[0].Outputs[0].Value;
			// Columns come out in FieldIds order, so { 1, 26 } gives UniqueID and then Contact.
			Assert.Equal(new[] { "UniqueID", "Contact" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
			return table.Rows.Cast<DataRow>().Select(r => r[0] + "=" + r[1]).ToArray();
		}

		static string[] Names(string path)
		{
			XmlDocument file = new XmlDocument();
			file.Load(path);
			// Field 26 of every contact, sorted so that the order in which the write step stores
			// contacts does not matter.
			return file.SelectNodes("//Contact/D[@id=26]").Cast<XmlNode>().Select(n => n.InnerText).OrderBy(s => s).ToArray();
		}

		[Fact]
		public void WritesContactsIntoTheGroupUpdatesByUniqueIdAndReadsThemBackByGroupAndFields()
		{
			string path = Database();
			Assert.Equal("", Write(path, false, "Company,Contact", "Acme,Cid", "Zeta,Dee"));
			Map map = new Map();
			map.Functions.Add(new Act6Read()).Properties = new Act6ReadProperties { Database = path, Group = "G1", FieldIds = new short[] { 1, 26 } };
			string[] rows = Read(map);
			// C1 comes first, then the new contacts in the order written. Their rows begin with a
			// generated UniqueID, which Substring(32) drops; this holds while the id is 32
			// characters long, the length declared for field 1. Company was written but is not
			// read back.
			Assert.Equal(new[] { "C1=Ann", "=Cid", "=Dee" }, rows.Select(r => r.StartsWith("C1") ? r : r.Substring(32)));
			string cid = rows[1].Split('=')[0];

			// A row carrying an existing UniqueID changes that contact instead of adding one: Cid
			// becomes Cyd, and the file ends with four names, not five.
			Assert.Equal("", Write(path, false, "UniqueID,Contact", cid + ",Cyd"));
			// The same read map runs again and sees the updated file.
			Assert.Equal(cid + "=Cyd", Read(map)[1]);
			Assert.Equal(new[] { "Ann", "Bob", "Cyd", "Dee" }, Names(path));
		}

		[Fact]
		public void DeletingExistingContactsKeepsThoseOutsideTheGroup()
		{
			string path = Database();
			// RemoveExisting removes G1's members (Ann) before writing Eve. Bob, in no group, is
			// kept.
			Assert.Equal("", Write(path, true, "Contact", "Eve"));
			Assert.Equal(new[] { "Bob", "Eve" }, Names(path));
		}

		[Fact]
		public void AWrongDatabasePathIsReportedAsAnError()
		{
			string path = Database() + ".missing";
			Assert.Contains("Unable to open destination", Write(path, false, "Contact", "Eve"));
			Map map = new Map();
			// No Group is set here, so the read step reaches the missing file without one.
			map.Functions.Add(new Act6Read()).Properties = new Act6ReadProperties { Database = path, FieldIds = new short[] { 26 } };
			Assert.False(map.Execute(new OutputStream()));
			Assert.Contains("Failed to open database", map.ErrorDescription);
		}

		[Fact]
		public void WriteWizardOpensTheDatabaseAndCreatesTheGroupToWriteTo()
		{
			string path = Database();
			using (Act6WritePropertiesWizard wizard = new Act6WritePropertiesWizard())
			{
				// The lambda works the wizard by control name, as a user would, and the wizard
				// must end with OK.
				Assert.Equal(DialogResult.OK, TestHome.Drive(wizard, find =>
				{
					find("txtDatabase").Text = path;
					((Button)find("butNext")).PerformClick();
					// The groups hang under one top node, so Customers is the first child of the
					// first node.
					Assert.Equal("Customers", ((TreeView)find("tvwGroup")).Nodes[0].Nodes[0].Text);
					find("txtNewGroup").Text = "Prospects";
					((Button)find("butCreateGroup")).PerformClick();
					((CheckBox)find("chkRemoveExisting")).Checked = true;
					((Button)find("butNext")).PerformClick();
				}));
				Act6WriteProperties p = (Act6WriteProperties)wizard.Properties;
				XmlDocument file = new XmlDocument();
				file.Load(path);
				// The new group's UniqueID is found in the file through its name field 25 and must
				// equal the chosen Group.
				Assert.Equal(p.Group, file.SelectSingleNode("//Group[D[@id=25]='Prospects']/D[@id=1]").InnerText);
				Assert.True(p.RemoveExisting);
				Assert.Equal(path, p.Database);
			}
		}

		[Fact]
		public void ReadWizardChoosesGroupAndFieldsAndPreviewsTheContacts()
		{
			string path = Database();
			using (Act6ReadPropertiesWizard wizard = new Act6ReadPropertiesWizard())
			{
				DataTable preview = null;
				Assert.Equal(DialogResult.OK, TestHome.Drive(wizard, find =>
				{
					find("txtDatabase").Text = path;
					((Button)find("butNext")).PerformClick();
					TreeView groups = (TreeView)find("tvwGroup");
					// This selects Customers, whose UniqueID G1 becomes the Group.
					groups.SelectedNode = groups.Nodes[0].Nodes[0];
					((Button)find("butNext")).PerformClick();
					CheckedListBox fields = (CheckedListBox)find("clbFields");
					// Item 2 is the Contact field, since FieldIds comes out as { 26 } only. No
					// other item is checked.
					fields.SetItemChecked(2, true);
					((Button)find("butNext")).PerformClick();
					// The preview table is kept before the last Next closes the wizard.
					preview = (DataTable)((DataGrid)find("grdPreview")).DataSource;
					((Button)find("butNext")).PerformClick();
				}));
				Act6ReadProperties p = (Act6ReadProperties)wizard.Properties;
				Assert.Equal("G1", p.Group);
				Assert.Equal(new short[] { 26 }, p.FieldIds);
				// Only Ann is shown: Bob is outside G1, and the preview holds just the one checked
				// field.
				Assert.Equal("Ann", preview.Rows.Cast<DataRow>().Single()[0]);
			}
		}
	}
}
