/*
 * Exercises the ActiveX script transform and validate functions running JScript on each row inside
 * Transform and Validate steps. It also covers the dialogs' test run on preview values and the
 * errors reported for a syntax error and for VBScript. Step builds a table step whose column map
 * links the table's first columns into the function and the function's outputs to new columns.
 * Edit sets a script through the function's property dialog as a user would, so the saved code is
 * whatever the dialog keeps. The dialog tests call TestFunction directly on values placed on the
 * function's inputs.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Vallerio.DataSlave.ActiveXScripting;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.Transform;
using Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions;
using Vallerio.DataSlave.TableFunctions.Validate;
using Vallerio.DataSlave.TableFunctions.Validate.ValidateFunctions;
using Vallerio.DataSlave.UI.Controls;
using Xunit;

namespace DataSlave.Tests
{
	public class ActiveXScriptTests
	{
		// The signature the function writes for two linked inputs and outputs (each with a free one after it).
		private const string Upper = "function Transform(Input1, Input2, Input3, Output1, Output2, Output3)\n{\n  Output1.Value = Input1.Value.toUpperCase();\n  Output2.Value = Input1.Value + ', ' + Input2.Value;\n  return true;\n}";

		/// <summary>
		/// "Li" has two characters, so it fails the length check the validate tests use.
		/// </summary>
		private static DataTable People()
		{
			DataTable table = new DataTable("People");
			table.Columns.Add("Last");
			table.Columns.Add("First");
			table.Rows.Add("Smith", "Ann");
			table.Rows.Add("Li", "Bo");
			return table;
		}

		/// <summary>A column map step on the table with the function linked from the first columns and to new columns.</summary>
		internal static T Step<T>(DataTable table, ColumnFunction function, int inputs, params string[] outputs) where T : TableFunction, new()
		{
			T step = new T();
			// ColumnMap is read by reflection, so T needs a public property of that name holding a
			// Map. If there is none, GetProperty gives null and the call throws
			// NullReferenceException.
			Map map = (Map)step.GetType().GetProperty("ColumnMap").GetValue(step);
			// map.Inputs is indexed by column position below, so the table is given to the map
			// before any link is made.
			map.UpdateInputs(table);
			map.Functions.Add(function);
			// Inputs are linked in column order: with 2, Last goes to Input1 and First to Input2.
			for (int i = 0; i < inputs; i++)
				map.Link(map.Inputs[i], function.Inputs[i]);
			for (int i = 0; i < outputs.Length; i++)
				map.Link(function.Outputs[i], map.Outputs.Add(new MapOutput(outputs[i])));
			// The table is set directly on the step's input, so the step runs without a source
			// step.
			step.Inputs[0].Value = table;
			return step;
		}

		private static TransformScript JScriptTransform()
		{
			TransformScript script = new TransformScript();
			// This sets the language on the engine's code without a dialog, for the tests that run
			// the script directly.
			script.ScriptEngine.Code.Language = "JScript";
			return script;
		}

		/// <summary>Writes the script in the function's property dialog, as a user does, and presses OK.</summary>
		internal static void Edit<T>(Function function, string language, string code) where T : Form
		{
			// The dialog test-runs the new function's VBScript template on opening, which can't run here: the user closes the warning.
			TestHome.WhenShown<Form>(warning => warning.Close());
			TestHome.WhenShown<T>(dialog =>
			{
				TestHome.Find<ComboBox>(dialog).SelectedItem = language;
				TestHome.Find<Vallerio.TextEditor.TextEditorControl>(dialog).Text = code;
				((Button)TestHome.Field(dialog, "butOK")).PerformClick();
			});
			// This must return true, which the dialog gives once closed by OK.
			Assert.True(function.DisplayPropertyPage());
		}

		[Fact]
		public void TransformStepRunsTheJScriptOnEveryRow()
		{
			TestHome.Use();
			TransformScript script = new TransformScript();
			Transform step = Step<Transform>(People(), script, 2, "Upper", "Full");
			Edit<TransformScriptDialog>(script, "JavaScript", Upper);
			// A null output stream is passed; the result is read from the step's first output.
			Assert.True(step.Execute(null), step.ErrorDescription);
			DataTable result = (DataTable)step.Outputs[0].Value;
			Assert.Equal(new object[] { "SMITH", "LI" }, result.Rows.Cast<DataRow>().Select(r => r["Upper"]));
			Assert.Equal(new object[] { "Smith, Ann", "Li, Bo" }, result.Rows.Cast<DataRow>().Select(r => r["Full"]));
		}

		[Fact]
		public void ValidateStepRejectsShortValuesWithTheReason()
		{
			TestHome.Use();
			ValidateScript script = new ValidateScript();
			Validate step = Step<Validate>(People(), script, 1);
			Edit<ValidateScriptDialog>(script, "JavaScript", "function Validate(Value1)\n{\n  return Value1.length > 2;\n}");
			Assert.True(step.Execute(null), step.ErrorDescription);
			Assert.Equal("Smith", ((DataTable)step.Outputs[0].Value).Rows.Cast<DataRow>().Single()["Last"]);
			DataRow invalid = ((DataTable)step.Outputs[1].Value).Rows.Cast<DataRow>().Single();
			// The reason names the rejected value and the function's name.
			Assert.Equal("'Li' failed script validation: ActiveX Script", invalid["Reason"]);

			// A number returned counts as true unless it is 0, as in the dialog's test.
			ValidateScript number = new ValidateScript();
			Validate numberStep = Step<Validate>(People(), number, 1);
			// The script returns Smith 5 - 2 = 3 and Li 2 - 2 = 0, so again only Li is rejected.
			Edit<ValidateScriptDialog>(number, "JavaScript", "function Validate(Value1)\n{\n  return Value1.length - 2;\n}");
			Assert.True(numberStep.Execute(null), numberStep.ErrorDescription);
			Assert.Equal("Smith", ((DataTable)numberStep.Outputs[0].Value).Rows.Cast<DataRow>().Single()["Last"]);
		}

		[Fact]
		public void TransformDialogTestRunsTheEditedScriptOnThePreviewValues()
		{
			TestHome.Use();
			TransformScript script = JScriptTransform();
			// The step is built only to link the script's two inputs and outputs and is then
			// dropped.
			Step<Transform>(People(), script, 2, "Upper", "Full");
			script.Inputs[0].Value = "Jones";
			script.Inputs[1].Value = "Cy";
			using (TransformScriptDialog dialog = new TransformScriptDialog())
			{
				dialog.Function = script;
				// The dialog is given a copy of the code, so the script's own code is not changed
				// by the edit.
				ScriptCode code = script.ScriptEngine.Code.Clone();
				code.Code = Upper;
				dialog.Code = code;
				Assert.True(dialog.TestFunction());
				InputOutputPreview preview = TestHome.Find<InputOutputPreview>(dialog);
				Assert.Equal("JONES", preview.GetOutputValue("Output1"));
				Assert.Equal("Jones, Cy", preview.GetOutputValue("Output2"));
			}
			// The test run writes only to the preview, so the script's own output stays unset.
			Assert.Null(script.Outputs[0].Value);
		}

		[Fact]
		public void ValidateDialogTestShowsWhetherThePreviewValueIsValid()
		{
			TestHome.Use();
			ValidateScript script = new ValidateScript();
			script.Inputs[0].Value = "Li";
			using (ValidateScriptDialog dialog = new ValidateScriptDialog())
			{
				dialog.Function = script;
				// With no Step, the script has the single input it was created with, holding "Li".
				dialog.Code = new ScriptCode { Language = "JavaScript", Code = "function Validate(Value1) { return Value1.length > 2; }" };
				// "Li" has length 2, so the check is false and the dialog shows the invalid label.
				Assert.False(dialog.TestFunction());
				Assert.Equal("Column is Invalid", ((Label)TestHome.Field(dialog, "lblPreviewResult")).Text);
			}
		}

		[Fact]
		public void ScriptWithASyntaxErrorReportsItsLine()
		{
			TestHome.Use();
			TransformScript script = JScriptTransform();
			// The bad token is on the third line, and the reported line number counts from 1.
			script.ScriptEngine.Code.Code = "function Transform(Input1, Output1)\n{\n  Output1.Value = (;\n}";
			Assert.False(script.Execute(null));
			Assert.Contains("(line 3,", script.ErrorDescription);
		}

		[Fact]
		public void VBScriptReportsTheLanguageAsUnavailable()
		{
			TestHome.Use();
			// The language is left as created, which is VBScript, and this engine expects VBScript
			// to be unavailable here.
			ValidateScript script = new ValidateScript();
			script.Inputs[0].Value = "x";
			Assert.False(script.Execute(null));
			Assert.Contains("VBScript script engine is not available", script.ErrorDescription);
		}
	}
}
