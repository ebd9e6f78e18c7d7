/*
 * Tests the column functions that run inside a Transform step, namely the number conversions and
 * the name splitter, and the Tools menu editors for name words and abbreviations. Step builds a
 * Transform over a one-column table and wires one function into its column map. Run executes the
 * step and returns its output table. UI tests open modal dialogs through Drive, whose timer acts
 * on each new modal form in turn from the message loop, because the call that opens a dialog
 * blocks until it closes. Each test gets a fresh reference folder, so word lists loaded or saved
 * by one test are never seen by another.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Vallerio.DataSlave;
using Vallerio.DataSlave.MapEditor;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.Transform;
using Vallerio.DataSlave.TableFunctions.Transform.Dialogs;
using Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions;
using Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.Abbreviate;
using Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.NameSplit;
using Xunit;

namespace DataSlave.Tests
{
	public class ColumnToolsTests
	{
		/// <summary>A fresh runtime whose reference folder is a new empty folder.</summary>
		private static string UseReferenceFolder()
		{
			TestHome.Use();
			// A GUID in the name gives every call its own folder, even when tests share
			// TestHome.Folder.
			string folder = Path.Combine(TestHome.Folder, "ref-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// This is set after TestHome.Use, so the name word and abbreviation managers load from
			// and save to this folder.
			Runtime.MachineSettings.ReferenceFolder = folder;
			return folder;
		}

		/// <summary>A Transform step over a one-column table whose column map runs the function.</summary>
		private static Transform Step(ColumnFunction function, params string[] values)
		{
			DataTable table = new DataTable("People");
			table.Columns.Add("Value", typeof(string));
			foreach (string value in values)
				table.Rows.Add(value);
			Transform step = new Transform();
			// The table goes straight onto the step's first input, so no upstream function is
			// needed for Execute.
			step.Inputs[0].Value = table;
			Map map = step.ColumnMap;
			// The map input is named like the table's column, which is how each row's Value cell
			// reaches the function's first input.
			MapInput input = map.Inputs.Add(new MapInput("Value"));
			map.Functions.Add(function);
			map.Links.Add(new Link(input, function.Inputs[0]));
			// Every function output gets a map output of the same name, so the result table has
			// one column per function output, in the function's order; NameSplit's five outputs
			// give five columns.
			foreach (FunctionOutput output in function.Outputs)
				map.Links.Add(new Link(output, map.Outputs.Add(new MapOutput(output.Name))));
			return step;
		}

		private static DataTable Run(Transform step)
		{
			// The step's error description is the assertion message, so a failing run shows why it
			// stopped.
			Assert.True(step.Execute(null), step.ErrorDescription);
			return (DataTable)step.Outputs[0].Value;
		}

		[Fact]
		public void NumberConversionsConvertTextInTheTransformStep()
		{
			TestHome.Use();
			// Each result row holds one converted cell. "4.5" becomes 4 for the integer types but
			// stays 4.5 for Single and Double. The expected arrays hold exact boxed types, so
			// Int16 and Int64 must come back as short and long, not int.
			Assert.Equal(new object[] { (short)12, (short)-3, (short)4 }, Run(Step(new ToInt16(), "12", "-3", "4.5")).Rows.Cast<DataRow>().Select(r => r[0]));
			Assert.Equal(new object[] { 12, -3, 4 }, Run(Step(new ToInt32(), "12", "-3", "4.5")).Rows.Cast<DataRow>().Select(r => r[0]));
			Assert.Equal(new object[] { 12L, -3L, 4L }, Run(Step(new ToInt64(), "12", "-3", "4.5")).Rows.Cast<DataRow>().Select(r => r[0]));
			Assert.Equal(new object[] { 12f, -3f, 4.5f }, Run(Step(new ToSingle(), "12", "-3", "4.5")).Rows.Cast<DataRow>().Select(r => r[0]));
			Assert.Equal(new object[] { 12d, -3d, 4.5d }, Run(Step(new ToDouble(), "12", "-3", "4.5")).Rows.Cast<DataRow>().Select(r => r[0]));
		}

		[Fact]
		public void TextThatIsNoNumberStopsTheStepWithTheRowAndReason()
		{
			TestHome.Use();
			Transform step = Step(new ToInt32(), "12", "abc");
			Assert.False(step.Execute(null));
			// Rows are counted from 1, so "abc" in the second row is reported as Row 2, with the
			// function's display name before the reason.
			Assert.Equal("Row 2: To Int32: Failed to convert input value to Int32 type.", step.ErrorDescription);
		}

		[Fact]
		public void NameSplitSplitsNamesWithTheStartingWordLists()
		{
			UseReferenceFolder();
			// Load reads the word lists. With an empty reference folder these are the starting
			// lists the split depends on.
			NameWordManager.Load();
			DataTable result = Run(Step(new NameSplit(), "Ada Lovelace", "Dr. Grace Brewster Hopper PhD", "Ludwig van Beethoven"));
			// Parts not found in a name come out as DBNull, not as empty strings.
			Assert.Equal(new[] { "Title", "Given Name", "Middle Names", "Family Name", "Post Nominal Letters" }, result.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
			Assert.Equal(new object[] { DBNull.Value, "Ada", DBNull.Value, "Lovelace", DBNull.Value }, result.Rows[0].ItemArray);
			Assert.Equal(new object[] { "Dr.", "Grace", "Brewster", "Hopper", "PhD" }, result.Rows[1].ItemArray);
			// A lowercase particle stays with the family name instead of becoming a middle name.
			Assert.Equal(new object[] { DBNull.Value, "Ludwig", DBNull.Value, "van Beethoven", DBNull.Value }, result.Rows[2].ItemArray);
		}

		[Fact]
		public void NameSplitFollowsItsPropertiesAfterASaveAndLoad()
		{
			UseReferenceFolder();
			NameWordManager.Load();
			NameSplit split = new NameSplit();
			NameSplitProperties properties = (NameSplitProperties)split.Properties;
			properties.Title = false;
			properties.MiddleNames = false;
			properties.TwoWords = "FG";
			// The function is saved to XML and loaded into fresh properties, so the run below sees
			// only what survived the round trip.
			XmlRoundTrip(split);
			// Without titles "Dr." is a name word; without middle names the extra words go to the given name.
			DataTable result = Run(Step(split, "Dr. Hopper PhD", "van Beethoven Ludwig Maria"));
			Assert.Equal(new object[] { DBNull.Value, "Hopper", DBNull.Value, "Dr.", "PhD" }, result.Rows[0].ItemArray);
			Assert.Equal(new object[] { DBNull.Value, "Ludwig Maria", DBNull.Value, "van Beethoven", DBNull.Value }, result.Rows[1].ItemArray);
		}

		private static void XmlRoundTrip(NameSplit split)
		{
			System.Xml.XmlDocument document = new System.Xml.XmlDocument();
			// The element is appended as the document root, so DocumentElement below returns it.
			split.SaveToXmlNode(document.AppendChild(document.CreateElement("Function")));
			// Replacing Properties before loading shows that the settings come from the XML and
			// not from the old object.
			split.Properties = new NameSplitProperties();
			split.LoadFromXmlNode(document.DocumentElement);
		}

		/// <summary>Clicks the Tools menu entry while acting on each dialog that opens, in turn.</summary>
		private static void RunFromToolsMenu(string tool, params Func<Form, bool>[] steps)
		{
			// The folder is read before the editor is created and written back afterwards, so the
			// tools use the test's folder whatever the editor's start-up sets.
			string folder = Runtime.MachineSettings.ReferenceFolder;
			using (EditorDialog editor = Program.CreateEditor(null))
			{
				Runtime.MachineSettings.ReferenceFolder = folder;
				// The match includes the '&' mnemonic marker, and First throws if the menu has no
				// such entry.
				ToolStripMenuItem tools = editor.MainMenuStrip.Items.Cast<ToolStripMenuItem>().First(i => i.Text == "&Tools");
				// PerformClick is the opening action, so Drive's timer handles the dialogs the
				// menu entry opens while the click blocks.
				Drive(tools.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == tool).PerformClick, steps);
			}
		}

		/// <summary>Opens a dialog and acts on each dialog that opens, in turn, as a user would.</summary>
		private static void Drive(Action open, params Func<Form, bool>[] steps)
		{
			// step counts the steps handed out so far. ticks caps the wait: after 200 ticks of 50
			// ms, about ten seconds, the top dialog is closed so a stuck test still ends.
			int step = 0, ticks = 0;
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				// The last visible modal form in OpenForms is the dialog on top, the one a user
				// would be acting on.
				Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
				// Past the cap, every modal dialog still open is closed, letting the blocked open
				// call return; the final assertion then fails if steps remain.
				if (top != null && ++ticks > 200)
					top.Close();
				else if (top != null && step < steps.Length)
				{
					// A step that opens a dialog returns only when it closes, so it runs after the tick.
					int current = step++;
					// step is advanced before the step runs, so a step that opens a nested dialog
					// lets the next tick hand the following step to that dialog. A step returning
					// false rewinds step to itself and is retried on a later tick, for example
					// when the top form is not yet the expected dialog.
					top.BeginInvoke((MethodInvoker)delegate { if (!steps[current](top)) step = current; });
				}
			};
			timer.Start();
			// The opening call blocks in its own modal loop, where the timer keeps firing, until
			// the last dialog closes.
			open();
			// Disposing stops the timer before the count is checked.
			timer.Dispose();
			// All steps must have succeeded; a lower count means a dialog never appeared or a step
			// kept failing until the cap closed it.
			Assert.Equal(steps.Length, step);
		}

		[Fact]
		public void NameSplitPropertyPageSetsThePartsToLookFor()
		{
			UseReferenceFolder();
			NameWordManager.Load();
			NameSplit split = new NameSplit();
			bool accepted = false;
			// The step tests the form type first, so the && chain does nothing on any other form
			// and is retried.
			Drive(() => accepted = split.DisplayPropertyPage(),
				f => f is NameSplitDialog && Uncheck(f, "chkMiddleNames") && Click(f, "butOK"));
			Assert.True(accepted);
			// With middle names unchecked, the second word joins the given name.
			Assert.Equal(new object[] { DBNull.Value, "Grace Brewster", DBNull.Value, "Hopper", DBNull.Value }, Run(Step(split, "Grace Brewster Hopper")).Rows[0].ItemArray);
		}

		private static bool Uncheck(Form form, string name)
		{
			Find<CheckBox>(form, name).Checked = false;
			return true;
		}

		private static T Find<T>(Form form, string name) where T : Control
		{
			// Searches child controls at every depth and takes the first match; a missing name
			// throws on index 0.
			return (T)form.Controls.Find(name, true)[0];
		}

		private static bool Click(Form form, string name)
		{
			Find<Button>(form, name).PerformClick();
			// Returns true only when the click set a dialog result, meaning the dialog accepted it
			// and will close; otherwise Drive retries the step.
			return form.DialogResult != DialogResult.None;
		}

		private static bool Press(Form form, string name)
		{
			// Tool strip buttons are not in Controls, so the strip is found first and the item is
			// looked up by name in its Items.
			TestHome.Find<ToolStrip>(form).Items[name].PerformClick();
			return true;
		}

		[Fact]
		public void NameDefinitionsToolAddsATitleThatIsThereAfterAReload()
		{
			string folder = UseReferenceFolder();
			// New opens the word dialog, its OK returns to the list, and the list's OK closes the
			// editor.
			RunFromToolsMenu("Name Definitions Editor",
				f => f is NameWordEditorDialog && Press(f, "butNew"),
				f => f is NameWordDialog && Type(f, "txtWord", "Dame") && Click(f, "butOK"),
				f => f is NameWordEditorDialog && Click(f, "butOK"));
			// Reloading from disk shows that the new title was saved alongside the starting
			// titles, which still include Dr.
			NameWordManager.Load();
			Assert.True(NameWordManager.Titles.ContainsKey("Dame"));
			Assert.True(NameWordManager.Titles.ContainsKey("Dr"));
			Assert.True(File.Exists(Path.Combine(folder, "NameWords.xml")));
		}

		[Fact]
		public void AbbreviationToolAddsAGroupAndAbbreviationThatAreThereAfterAReload()
		{
			UseReferenceFolder();
			// Depth 0 selects the root, so the new group goes under it. Depth 1 then selects the
			// first group, the new Streets, to add an abbreviation to.
			RunFromToolsMenu("Abbreviation Editor",
				f => f is AbbreviationEditorDialog && Select(f, 0) && Press(f, "butNew"),
				f => f is AbbreviationGroupDialog && Type(f, "txtGroupName", "Streets") && Click(f, "butOK"),
				f => f is AbbreviationEditorDialog && Select(f, 1) && Press(f, "butNew"),
				f => f is AbbreviationDialog && Type(f, "txtWord", "Street") && Type(f, "txtAbbrevaition", "St") && Click(f, "butOK"),
				f => f is AbbreviationEditorDialog && Click(f, "butOK"));
			AbbreviationManager.Load();
			// Single throws unless exactly one group was saved, so the starting abbreviation list
			// holds no groups.
			AbbreviationGroup group = AbbreviationManager.Groups.Single().Value;
			Assert.Equal("Streets", group.GroupName);
			// The abbreviation's ToString joins the word and its abbreviation with " = ".
			Assert.Equal("Street = St", group.Single().Value.ToString());
		}

		[Fact]
		public void ARenamedGroupIsTickedByItsNewName()
		{
			UseReferenceFolder();
			AbbreviationManager.Load();
			// The group is saved before the editor opens, so the tool lists it under the root node
			// for renaming.
			AbbreviationManager.Groups.Add(new AbbreviationGroup("Streets"));
			AbbreviationManager.Save();
			string[] ticked = null;
			RunFromToolsMenu("Abbreviation Editor",
				f => f is AbbreviationEditorDialog && Select(f, 1) && Press(f, "butEdit"),
				f => f is AbbreviationGroupDialog && Type(f, "txtGroupName", "Roads") && Click(f, "butOK"),
				f => f is AbbreviationEditorDialog && Tick(TestHome.Find<AbbreviationEditor>(f), "Roads", out ticked) && Click(f, "butOK"));
			// Links read back from the editor hold the group names it kept; "Roads" shows the link
			// matched the renamed group.
			Assert.Equal(new[] { "Roads" }, ticked);
			AbbreviationManager.Load();
			Assert.Equal("Roads", AbbreviationManager.Groups.Single().Key);
		}

		/// <summary>Ticks a group by name as a saved transform would, and reads back the ticked groups.</summary>
		private static bool Tick(AbbreviationEditor editor, string group, out string[] ticked)
		{
			AbbreviationLinks links = new AbbreviationLinks();
			// The link carries only the group name; its second argument is left empty.
			links.Add(new AbbreviationLink(group, string.Empty));
			// Checkboxes are turned on before Links is set, as an editor showing a transform's
			// ticked groups would be.
			editor.ShowCheckboxes = true;
			editor.Links = links;
			// The names are read from the editor's Links, not from the local list, so they reflect
			// what the editor accepted.
			ticked = editor.Links.Select(l => l.Group).ToArray();
			return true;
		}

		[Fact]
		public void ToolsReportAReferenceFolderThatCannotBeWritten()
		{
			UseReferenceFolder();
			// A plain file stands where a folder is expected, so a reference folder beneath it
			// cannot be created.
			string file = Path.Combine(TestHome.Folder, "not-a-folder");
			File.WriteAllText(file, string.Empty);
			Runtime.MachineSettings.ReferenceFolder = Path.Combine(file, "ref");
			RunFromToolsMenu("Name Definitions Editor",
				f => MessageText(f).Contains("Can not launch name definitions editor") && CloseForm(f));
			RunFromToolsMenu("Abbreviation Editor",
				f => MessageText(f).Contains("Can not launch abbreviation editor") && CloseForm(f));
		}

		/// <summary>The text of a message box (Mono draws it from a field of its form).</summary>
		private static string MessageText(Form form)
		{
			// The field is private and read by reflection. On a form without it the text is empty,
			// so the caller's Contains check fails and the step is retried.
			FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			return field == null ? string.Empty : (string)field.GetValue(form);
		}

		private static bool CloseForm(Form form)
		{
			form.Close();
			return true;
		}

		private static bool Select(Form form, int depth)
		{
			TreeView tree = TestHome.Find<TreeView>(form);
			// Depth 0 means the root node and any other depth means the root's first child; deeper
			// nodes cannot be reached.
			tree.SelectedNode = depth == 0 ? tree.Nodes[0] : tree.Nodes[0].Nodes[0];
			return true;
		}

		private static bool Type(Form form, string name, string text)
		{
			// Setting Text raises TextChanged, so dialog code that reacts to edits sees the value.
			Find<TextBox>(form, name).Text = text;
			return true;
		}
	}
}
