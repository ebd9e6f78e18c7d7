/*
 * Wraps a script engine as a validation add-in with a single boolean output. The constructor seeds
 * a template Validate function, and each change to the inputs rewrites its signature to Value1
 * through ValueN. Execute passes the raw input values to Validate. When the script answers false,
 * Execute sets the output to false and records a reason. Script code is saved and loaded with the
 * base settings, and the property dialog edits a copy of it.
 */
#region Using directives

using System;
using System.Collections;
using System.Reflection;
using System.Xml;
using System.Text.RegularExpressions;
using System.Text;
using System.Windows.Forms;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.ActiveXScripting;

#endregion

namespace Vallerio.DataSlave.TableFunctions.Validate.ValidateFunctions
{
	/// <summary>
	/// Validates input values by running an ActiveX script.
	/// </summary>

	public class ValidateScript : ValidateFunction, IAddIn
	{
		/// <summary>
		/// Holds the script code and runs it. Its Code is rewritten when Inputs change, and is
		/// replaced outright by loading or by the property dialog.
		/// </summary>
		private Vallerio.DataSlave.ActiveXScripting.ScriptEngine _scriptEngine;

		#region IAddIn
		public Guid AddInGuid
		{
			get
			{
				return new Guid("{EF341154-30CD-4476-ACA1-62A81ACDBCBB}");
			}
		}

		public string AddInName
		{ 
			get
			{
				return "ActiveX Script";
			}
		}

		public string AddInDescription
		{ 
			get
			{
				return "Uses ActiveX Scripting to determine if the input value is valid or not.";
			}
		}

		public string AddInAuthor
		{ 
			get
			{
				return "Vallerio Software Ltd.";
			}
		}

		public string AddInVersion
		{ 
			get
			{
				Version version = Assembly.GetExecutingAssembly().GetName().Version;
				return version.Major.ToString() + "." + version.Minor.ToString();
			}
		}
		#endregion

		public override bool HasProperties
		{
			get
			{
				return true;
			}
		}
		public ValidateScript() : base ()
		{
			Inputs.Changed += new CollectionChanged(Inputs_Changed);

			_scriptEngine = new ScriptEngine();
			// The constructor does not rewrite the template's signature, so the generated
			// parameter list stays until the inputs change.
			_scriptEngine.Code.Code = GenerateIsValidFunction(_scriptEngine.Code.Language);

			AllowMultipleInputs("Input", "Input to script function");
			// The single output is fixed; Execute writes false to it only when validation fails.
			Outputs.Add(new FunctionOutput("Output1", "Are the input value/s valid?"));
		}

		private void Inputs_Changed()
		{
			_scriptEngine.Code.Code = UpdateFunctionSignature(_scriptEngine.Code.Language);

		}

		public override bool Execute(OutputStream output)
		{
			try 
			{
				// Base execution runs first, and anything it throws is reported the same way as a
				// script failure.
				base.Execute(output);

				_scriptEngine.Objects.Clear();

				object[] args = new object[Inputs.Count];
				for (int i = 0; i < Inputs.Count; i++) 
				{
					// Values are passed directly rather than wrapped in ScriptVariable, so the
					// script's answer comes only from its return value.
					args[i] = Inputs[i].Value;
				}

				// Convert.ToBoolean accepts any convertible result, so a numeric 0 or the string
				// "False" counts as invalid, and a null result becomes false.
				bool ok = Convert.ToBoolean(_scriptEngine.Run("Validate", ref args));

				if (!ok) 
				{
					Outputs[0].Value = false;
					// Only the first input is quoted in the reason, even when several inputs
					// exist; this throws if there are no inputs, and that lands in the catch.
					InvalidReason = "'" + Convert.ToString(Inputs[0].Value) + "' failed script validation: " + Name;
				}
				// True means the script ran, not that the values were valid; validity is carried
				// by the output and InvalidReason.
				return true;
			} 
			catch(Exception e)
			{
				// The message is prefixed with the function's Name so it shows which validator
				// failed.
				ErrorDescription = "Error executing " + Name + ": " + e.Message;
				return false;
			}
		}

		public override void LoadFromXmlNode(XmlNode node)
		{
			base.LoadFromXmlNode (node);
			_scriptEngine.Code.LoadFromXmlNode(node);
		}

		public override void SaveToXmlNode(XmlNode node)
		{
			base.SaveToXmlNode (node);

			_scriptEngine.Code.SaveToXmlNode(node);
		}

		protected override bool ShowPropertyPage()
		{
			bool changed = false;
			ValidateScriptDialog dlg = new ValidateScriptDialog();
			// The dialog edits a clone, so cancelling leaves the engine's code as it was.
			dlg.Code = (ScriptCode)_scriptEngine.Code.Clone();
			dlg.Function = this;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				_scriptEngine.Code = dlg.Code;

				changed = true;
				OnPropertiesChanged();
			}
			dlg.Dispose();
			return changed;
		}

		private string GenerateIsValidFunction(string language)
		{
			ArrayList lines = new ArrayList();

			if (language == "VBScript") 
			{
				lines.Add("' " + "Validate Script Function");
				lines.Add("' " + "Used to validate one or more input values.");
				lines.Add("' " + "Return True if values are valid, otherwise False.");
				lines.Add("Function Validate(Input1)");
				lines.Add("");
				lines.Add("   ' " + "TODO: add validation code here");
				lines.Add("   Validate = True");
				lines.Add("");
				lines.Add("End Function");
			}
			else
			{
				lines.Add("// " + "Validate Script Function");
				lines.Add("// " + "Used to validate one or more input values.");
				lines.Add("// " + "Return True if values are valid, otherwise False.");
				// The non-VBScript template names its parameter value rather than Input1;
				// Inputs_Changed later replaces either form with Value1 through ValueN.
				lines.Add("function Validate(value)");
				lines.Add("{");
				lines.Add("");
				lines.Add("   // " + "TODO: add validation code here");
				lines.Add("   return true;");
				lines.Add("");
				lines.Add("}");
			}
			return string.Join(Environment.NewLine, (string[])lines.ToArray(typeof(string)));
		}

		private string UpdateFunctionSignature(string language)
		{
			string s = BuildSignature(language);

			// we can do this in one shot, as the Validate() signature is hardcoded
			string newValidate;

			if (language == "VBScript") 
			{
				// Each line where "Function" is followed later by "Validate" is replaced up to the
				// next newline character by the rebuilt signature. The match is case-sensitive,
				// hence the lowercase pattern in the other branch.
				newValidate = Regex.Replace(_scriptEngine.Code.Code, @".*Function.*Validate.*(.*)", s);
			}
			else
			{
				newValidate = Regex.Replace(_scriptEngine.Code.Code, @".*function.*Validate.*(.*)", s);
			}			
			return newValidate;
		}

		private string BuildSignature(string language)
		{
			StringBuilder s = new StringBuilder();

			if (language == "VBScript") 
			{
				s.Append("Function Validate(");
			} 
			else 
			{
				s.Append("function Validate(");
			}

			// Example: three inputs give "Validate(Value1, Value2, Value3)" after the trailing ",
			// " is removed. With no inputs the result is "Validate()".
			if (Inputs.Count > 0) 
			{
				for (int i = 0; i < Inputs.Count; i++)
				{
					s.Append("Value" + (i + 1).ToString() + ", ");
				}
				s.Remove(s.Length - 2, 2);
			}

			s.Append(")");

			return s.ToString();
		}
	}
}
