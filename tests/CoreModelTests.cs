/*
 * Tests the core map model: a Transform step's column map run row by row and again after saving
 * and loading the map, which column functions the Transform and Validate pages offer, how a
 * failing step stops a run, and which links a map refuses. AgeTransform builds a column map that
 * passes Name through and converts Age with To Int32 into Years. TestSink.Chain wires functions in
 * order into a map that ends in a sink, which records the rows and batches it receives.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.Transform;
using Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions;
using Xunit;

namespace DataSlave.Tests
{
	public class CoreModelTests
	{
		static DataTable Ages()
		{
			DataTable table = new DataTable("people");
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("Age", typeof(string));
			table.Rows.Add("Ada", "36");
			table.Rows.Add("Alan", "41");
			return table;
		}

		/// <summary>A transform step whose column map converts Age with To Int32 into Years.</summary>
		static Transform AgeTransform()
		{
			Transform transform = new Transform();
			Map columns = new Map();
			MapInput age = columns.Inputs.Add(new MapInput("Age"));
			MapOutput name = columns.Outputs.Add(new MapOutput("Name"));
			MapOutput years = columns.Outputs.Add(new MapOutput("Years"));
			ToInt32 convert = new ToInt32();
			columns.Functions.Add(convert);
			// Name goes straight from a map input to a map output with no function between, so it
			// is copied unchanged.
			columns.Link(columns.Inputs.Add(new MapInput("Name")), name);
			columns.Link(age, convert.Inputs[0]);
			columns.Link(convert.Outputs[0], years);
			// The two map outputs make the result columns Name and then Years; Age itself is not
			// an output.
			transform.ColumnMap = columns;
			return transform;
		}

		[Fact]
		public void ATransformStepRunsItsColumnFunctionsRowByRowAndTheSavedMapRunsTheSame()
		{
			TestHome.Use();
			TestSink sink = new TestSink();
			Map map = TestSink.Chain(AgeTransform(), sink);
			// The table goes onto the first function's input, the Transform, because no source is
			// chained ahead of it.
			map.Functions[0].Inputs[0].Value = Ages();
			Assert.True(map.Execute(new OutputStream()), map.ErrorDescription);
			// "36" arrives as the Int32 36 under Years, and each row has two items because Age is
			// not carried through.
			Assert.Equal(new object[] { "Ada", 36 }, sink.Rows[0].ItemArray);
			Assert.Equal(41, sink.Rows[1]["Years"]);

			string file = Path.Combine(TestHome.Folder, "core-map.xml");
			map.Save(file);
			Map opened = Map.Load(file);
			Transform transform = (Transform)opened.Functions[0];
			// There are three links: Name through, Age into the function, and the function into
			// Years. Fewer would mean loading lost part of the column map.
			Assert.Equal(3, transform.ColumnMap.Links.Count);
			transform.Inputs[0].Value = Ages();
			Assert.True(opened.Execute(new OutputStream()));
			Assert.Equal(new object[] { "Alan", 41 }, ((DataTable)transform.Outputs[0].Value).Rows[1].ItemArray);
		}

		[Fact]
		public void TransformAndValidatePagesListOnlyTheirOwnColumnFunctionsEachOnce()
		{
			TestHome.Use();
			foreach (TableFunction step in new TableFunction[] { new Transform(), new Vallerio.DataSlave.TableFunctions.Validate.Validate() })
			{
				Type kind = step is Transform ? typeof(TransformFunction) : typeof(ValidateFunction);
				string[] listed = null;
				// Once the page opens, the callback records the listed function names, adds
				// ActiveX Script and confirms the page.
				TestHome.WhenShown<Vallerio.DataSlave.UI.DataSlaveForm>(form =>
				{
					ComboBox functions = TestHome.Find<ComboBox>(form);
					listed = functions.Items.Cast<string>().ToArray();
					functions.SelectedItem = "ActiveX Script";
					// Add and OK are found by caption among the combo box's sibling buttons.
					Button[] buttons = functions.Parent.Controls.OfType<Button>().ToArray();
					buttons.First(b => b.Text == "Add").PerformClick();
					buttons.First(b => b.Text == "OK").PerformClick();
				});
				Assert.True(step.DisplayPropertyPage());
				// Comparing the list with its distinct form fails on any name listed twice.
				Assert.Equal(listed.Distinct(), listed);
				// The list must equal, in order, the add-ins whose type derives from the page's
				// own function kind.
				Assert.Equal(Vallerio.DataSlave.Runtime.AddIns.Cast<Vallerio.DataSlave.Extensibility.AddIn>().Where(a => kind.IsAssignableFrom(a.Type)).Select(a => a.Name), listed);
				Map columns = step is Transform ? ((Transform)step).ColumnMap : ((Vallerio.DataSlave.TableFunctions.Validate.Validate)step).ColumnMap;
				// Single also proves the added function is the only one in the column map.
				Assert.IsAssignableFrom(kind, columns.Functions.Cast<Function>().Single());
			}
		}

		[Fact]
		public void AFailingStepStopsTheRunAndReportsItsError()
		{
			TestHome.Use();
			DataTable bad = Ages();
			// The third row's age is not a number, so To Int32 fails on Row 3.
			bad.Rows.Add("Eve", "abc");
			TestSink sink = new TestSink();
			Transform transform = AgeTransform();
			Map map = TestSink.Chain(new TestSource(bad), transform, sink);
			string log = "";
			OutputStream output = new OutputStream();
			output.LineWritten += (s, e) => log += e.Text + "\n";
			Assert.False(map.Execute(output));
			Assert.StartsWith("Row 3: ", transform.ErrorDescription);
			// The error must also reach the lines written to the output stream, not only the step.
			Assert.Contains(transform.ErrorDescription, log);
			// No batch reached the sink, so the failing step stopped the run before anything was
			// passed on.
			Assert.Equal(0, sink.Batches);
		}

		[Fact]
		public void TheMapRefusesALinkToALinkedInputOrOneThatClosesALoop()
		{
			// Each sink gets an output so it can be linked onward; Chain then links first into
			// second.
			TestSink first = new TestSink(), second = new TestSink();
			first.Outputs.Add(new FunctionOutput("Output", "")); second.Outputs.Add(new FunctionOutput("Output", ""));
			Map map = TestSink.Chain(first, second);
			// second's input is already linked from first, so another link into it is refused.
			Assert.False(map.CanLink(new TestSource(null).Outputs[0], second.Inputs[0]));
			// Linking second's output back into first would close a loop through both sinks.
			Assert.False(map.CanLink(second.Outputs[0], first.Inputs[0]));
			// Link returns null and adds nothing when the link is refused.
			Assert.Null(map.Link(second.Outputs[0], first.Inputs[0]));
		}
	}
}
