/*
 * Tests .NET script steps: a whole-table script, a Transform column function that joins two inputs
 * with settings stored as XML, a Validate function that splits rows into passing and rejected
 * outputs, and the script wizard's compile-error page. Scripts are compiled from source text when
 * the step runs. The Transform and Validate tests build their steps through
 * ActiveXScriptTests.Step over the People table. Its second row has an empty first name, which
 * shows up as a trailing separator in the join and as a rejected row in the validation.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Vallerio.DataSlave.DotNetScript;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.DotNetScript;
using Vallerio.DataSlave.TableFunctions.Transform;
using Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.DotNetScript;
using Vallerio.DataSlave.TableFunctions.Validate;
using Vallerio.DataSlave.TableFunctions.Validate.ValidateFunctions.DotNetScript;
using Vallerio.TextEditor;
using Xunit;

namespace DataSlave.Tests
{
	public class DotNetScriptTests
	{
		private static DataTable People()
		{
			DataTable table = new DataTable("People");
			table.Columns.Add("Last");
			table.Columns.Add("First");
			table.Rows.Add("Smith", "Ann");
			table.Rows.Add("Li", "");
			table.Rows.Add("Cole", "Bo");
			return table;
		}

		private static object[] Column(object table, string name)
		{
			return ((DataTable)table).Rows.Cast<DataRow>().Select(r => r[name]).ToArray();
		}

		[Fact]
		public void TableStepAddsAComputedColumnToItsInput()
		{
			TestHome.Use();
			DataTable orders = new DataTable("Orders");
			orders.Columns.Add("Price", typeof(decimal));
			orders.Columns.Add("Qty", typeof(int));
			orders.Rows.Add(2.5m, 4);
			orders.Rows.Add(10m, 3);
			Map map = new Map();
			DotNetScriptTable step = new DotNetScriptTable();
			map.Functions.Add(step);
			MapInput input = map.Inputs.Add(new MapInput("Orders"));
			input.Value = orders;
			map.Link(input, step.Inputs[0]);
			((DotNetScriptProperties)step.Properties).SourceCode = "using System.Data;\nnamespace DataSlave { public class Script { public static void main(DataSet tables) {\n"
				+ "DataTable t = tables.Tables[\"Input1\"]; t.TableName = \"Output1\"; t.Columns.Add(\"Total\", typeof(decimal), \"Price * Qty\"); } } }";
			// The script finds its input as Input1 and names its result Output1. Total is an
			// expression column of Price times Qty, so 2.5 × 4 = 10 and 10 × 3 = 30.
			Assert.True(map.Execute(null), map.ErrorDescription);
			Assert.Equal(new object[] { 10m, 30m }, Column(step.Outputs[0].Value, "Total"));
			// orders still has two columns, so the script's added column did not land on the table
			// passed in.
			Assert.Equal(2, orders.Columns.Count);
		}

		[Fact]
		public void TransformJoinsTwoInputsWithTheSettingsSavedInTheMap()
		{
			TestHome.Use();
			DotNetScriptTransform function = new DotNetScriptTransform();
			Transform step = ActiveXScriptTests.Step<Transform>(People(), function, 2, "Full");
			DotNetScriptProperties properties = (DotNetScriptProperties)function.Properties;
			properties.SourceCode = "namespace DataSlave { public class Script {\n public static object Settings { get; set; } = new Join();\n"
				+ " public static object[] main(object[] inputs) { return new object[] { inputs[0] + ((Join)Settings).Separator + inputs[1] }; } }\n"
				+ " public class Join { public string Separator = \"-\"; } }";
			// The saved Settings XML replaces the default "-" separator with ", ", so a hyphen in
			// the output would mean the settings were lost.
			properties.Settings = "<Join><Separator>, </Separator></Join>";

			XmlDocument document = new XmlDocument();
			step.SaveToXmlNode(document.AppendChild(document.CreateElement("Function")));
			Transform opened = new Transform();
			// The step is saved and loaded into a new Transform, so the run below uses only what
			// the XML held, source and settings included.
			opened.LoadFromXmlNode(document.DocumentElement);
			// The input table is not part of the XML, so it is handed over directly.
			opened.Inputs[0].Value = step.Inputs[0].Value;
			Assert.True(opened.Execute(null), opened.ErrorDescription);
			Assert.Equal(new object[] { "Smith, Ann", "Li, ", "Cole, Bo" }, Column(opened.Outputs[0].Value, "Full"));
		}

		[Fact]
		public void ValidateRejectsEmptyValuesRowByRow()
		{
			TestHome.Use();
			DotNetScriptValidate function = new DotNetScriptValidate();
			Validate step = ActiveXScriptTests.Step<Validate>(People(), function, 2);
			((DotNetScriptProperties)function.Properties).SourceCode = "namespace DataSlave { public class Script {\n"
				+ " public static bool main(object[] inputs) { return inputs[1].ToString() != \"\"; }\n"
				+ " public static string Reason { get { return \"No first name\"; } } } }";
			// Rows whose second input is empty go to the second output with the script's Reason;
			// the rest pass to the first output.
			Assert.True(step.Execute(null), step.ErrorDescription);
			Assert.Equal(new object[] { "Smith", "Cole" }, Column(step.Outputs[0].Value, "Last"));
			Assert.Equal(new object[] { "No first name" }, Column(step.Outputs[1].Value, "Reason"));
		}

		[Fact]
		public void WizardListsCompileErrorsWithTheirLinesAndFinishesOnceTheCodeCompiles()
		{
			TestHome.Use();
			DotNetScriptTransform function = new DotNetScriptTransform();
			Transform step = ActiveXScriptTests.Step<Transform>(People(), function, 1, "Copy");
			// vbNext starts true, so the assertion fails if the wizard callback never runs.
			string[] error = null, vbError = null;
			bool vbNext = true;
			TestHome.WhenShown<DotNetScriptWizard>(wizard =>
			{
				Button next = (Button)wizard.Controls.Find("butNext", true)[0];
				Button back = (Button)wizard.Controls.Find("butBack", true)[0];
				ComboBox language = (ComboBox)TestHome.Field(wizard, "cboLanguage");
				ListView errors = (ListView)TestHome.Field(wizard, "lvwErrors");
				// The first Next moves to the code page, where the editor text is replaced with
				// code that returns an undeclared name.
				next.PerformClick();
				TestHome.Find<TextEditorControl>(wizard).Text = "namespace DataSlave { public class Script {\n public static object[] main(object[] inputs) {\n  return outputs;\n } } }";
				// This Next compiles the code and lists the errors; the first error's subitems are
				// recorded.
				next.PerformClick();
				error = errors.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
				back.PerformClick();
				// Two Back clicks return to the language page so VB.Net can be tried.
				back.PerformClick();
				language.SelectedItem = "VB.Net";
				next.PerformClick();
				next.PerformClick();
				vbError = errors.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
				// Next stays disabled while errors are listed, so the wizard cannot finish on code
				// that does not compile.
				vbNext = next.Enabled;
				back.PerformClick();
				back.PerformClick();
				// With C# selected again, the four Next clicks carry the wizard to its end, and
				// the asserts below show the code then compiled.
				language.SelectedItem = "C#";
				next.PerformClick();
				next.PerformClick();
				next.PerformClick();
				next.PerformClick();
			});
			Assert.True(function.DisplayPropertyPage());
			Assert.Equal(new[] { "CS0103", "The name `outputs' does not exist in the current context", "", "3" }, error.Skip(1).Take(4));
			Assert.StartsWith("No VB.Net compiler is available", vbError[2]);
			Assert.False(vbNext);
			// The entry point is the namespace, class and method name of main.
			Assert.Equal("DataSlave.Script.main", ((DotNetScriptProperties)function.Properties).EntryPoint);
			Assert.True(step.Execute(null), step.ErrorDescription);
			// Copy must equal the Last column row for row.
			Assert.Equal(Column(step.Inputs[0].Value, "Last"), Column(step.Outputs[0].Value, "Copy"));
		}
	}
}
