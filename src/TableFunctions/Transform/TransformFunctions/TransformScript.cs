/*
 * Wraps a script engine as a transform add-in. The constructor seeds a template Transform function
 * and rewrites its signature to list one parameter per input, then one per output; any change to
 * either collection rewrites it again. Execute passes input values and empty output slots as
 * ScriptVariable objects, runs Transform, and copies the output slots back. Script code is saved
 * and loaded with the base settings, and the property dialog edits a copy of it.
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

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions
{
	/// <summary>
	/// Transforms inputs into outputs by running an ActiveX script.
	/// </summary>
	public class TransformScript : TransformFunction, IAddIn
	{
		/// <summary>
		/// Holds the script code and runs it. Its Code is rewritten whenever Inputs or Outputs
		/// change, and is replaced outright by loading or by the property dialog.
		/// </summary>
		private Vallerio.DataSlave.ActiveXScripting.ScriptEngine _scriptEngine;

		#region IAddIn implementation
		public Guid AddInGuid
		{
			get
			{
				return new Guid("{CFCB4FA6-5319-4bb5-A339-7CA9DAD1E746}");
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
				return "Uses ActiveX Scripting to transform one or more inputs into one or more outputs.";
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

		#region Construction
		public TransformScript() : base()
		{
			// special event handling so we can update the function signature when Inputs or Outputs changes
			Inputs.Changed += new CollectionChanged(InputOutputs_Changed);
			Outputs.Changed += new CollectionChanged(InputOutputs_Changed);

			_scriptEngine = new ScriptEngine();
			// The template always declares Transform(Input1, Output1); the next line rewrites that
			// signature to match the current counts of inputs and outputs.
			_scriptEngine.Code.Code = GenerateIsTransformFunction(_scriptEngine.Code.Language);
			_scriptEngine.Code.Code = UpdateFunctionSignature(_scriptEngine.Code.Language);

			AllowMultipleInputs("Input", "Input to script function");
			AllowMultipleOutputs("Output", "Output from script function");
		}

		public override bool HasProperties
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Rebuilding the whole signature on every change keeps the parameter names in step with
		/// the collection counts.
		/// </summary>
		private void InputOutputs_Changed()
		{
			_scriptEngine.Code.Code = UpdateFunctionSignature(_scriptEngine.Code.Language);
		}

		public ScriptEngine ScriptEngine
		{
			get
			{
				return _scriptEngine;
			}
		}
		#endregion

		public override bool Execute(OutputStream output)
		{
			bool ok = false;

			try 
			{
				_scriptEngine.Objects.Clear();

				// Run() expects a single array containing input and output arguments
				object[] args = new object[Inputs.Count + Outputs.Count];

				// grab Input values
				for (int i = 0; i < Inputs.Count; i++) 
				{
					// Inputs are wrapped in ScriptVariable too, so the script uses the same .Value
					// syntax for inputs and outputs.
					args[i] = new ScriptVariable(Inputs[i].Value);
				}
				// create dummy Output variables (referenced by functions)
				for (int i = 0; i < Outputs.Count; i++) 
				{
					// Outputs start as ScriptVariable(null) so the script can assign
					// Output1.Value; these same objects are read back after Run, which is how
					// results leave the script.
					args[Inputs.Count + i] = new ScriptVariable(null);
				}
				// Arguments are positional: with 2 inputs and 1 output, args[0] and args[1] hold
				// the inputs and args[2] the output. The result is cast straight to bool, so a
				// non-boolean return value throws and is reported through the catch.
				ok = (bool)_scriptEngine.Run("Transform", ref args);

				// set Output values
				for (int i = 0; i < Outputs.Count; i++) 
				{
					Outputs[i].Value = ((ScriptVariable)args[Inputs.Count + i]).Value;
				}
			} 
			catch(Exception e)
			{
				// Any failure, including one raised inside the script, ends with false and the
				// exception message in ErrorDescription.
				ErrorDescription = e.Message;
				ok = false;
			}
			return ok;
		}

		public override void LoadFromXmlNode(XmlNode node)
		{
			base.LoadFromXmlNode (node);
			// Script code is read from the same node the base settings came from, which replaces
			// the generated template; SaveToXmlNode writes in the same order.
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
			TransformScriptDialog dlg = new TransformScriptDialog();
			dlg.Function = this;
			// The dialog edits a clone, so cancelling leaves the engine's code untouched; only OK
			// swaps in the edited copy and raises OnPropertiesChanged.
			dlg.Code = (ScriptCode)_scriptEngine.Code.Clone();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				_scriptEngine.Code = dlg.Code;

				changed = true;
				OnPropertiesChanged();
			}
			dlg.Dispose();
			return changed;
		}

		private string GenerateIsTransformFunction(string language)
		{
			ArrayList lines = new ArrayList();

			// Any language other than "VBScript" gets the brace-and-return form.
			if (language == "VBScript") 
			{
				lines.Add("' " + "Transform Script Function");
				lines.Add("' " + "Used to create new output values from input values.");
				lines.Add("' " + "Inputs and Outputs are ScriptVariable objects, use");
				lines.Add("' " + "syntax: Output1.Value = Input1.Value etc.");
				lines.Add("' " + "Return True if function executes correctly, otherwise False.");
				lines.Add("Function Transform(Input1, Output1)");
				lines.Add("");
				lines.Add("   ' " + "TODO: add transformation code here");
				lines.Add("   Transform = True");
				lines.Add("");
				lines.Add("End Function");
			}
			else
			{
				lines.Add("// " + "Transform Script Function");
				lines.Add("// " + "Used to create new output values from input values.");
				lines.Add("// " + "Inputs and Outputs are ScriptVariable objects, use");
				lines.Add("// " + "syntax: Output1.Value = Input1.Value etc.");
				lines.Add("// " + "Return true if function executes correctly, otherwise false.");
				lines.Add("function Transform(Input1, Output1)");
				lines.Add("{");
				lines.Add("");
				lines.Add("   // " + "TODO: add transformation code here");
				lines.Add("   return true;");
				lines.Add("");
				lines.Add("}");
			}

			return string.Join(Environment.NewLine, (string[])lines.ToArray(typeof(string)));
		}

		private string UpdateFunctionSignature(string language)
		{
			string s = BuildSignature(language);

			// we can do this in one shot, as the Transform() signature is hardcoded
			string newTransform;

			if (language == "VBScript") 
			{
				// Each line where "Function" is followed later by "Transform" is matched from its
				// start up to the next newline character and replaced by the rebuilt signature,
				// which leaves the body as it was. Matching is case-sensitive, so the other branch
				// uses a lowercase pattern.
				newTransform = Regex.Replace(_scriptEngine.Code.Code, @".*Function.*Transform.*(.*)", s);
			}
			else
			{
				newTransform = Regex.Replace(_scriptEngine.Code.Code, @".*function.*Transform.*(.*)", s);
			}			
			return newTransform;
		}

		private string BuildSignature(string language)
		{
			StringBuilder s = new StringBuilder();

			if (language == "VBScript") 
			{
				s.Append("Function Transform(");
			} 
			else 
			{
				s.Append("function Transform(");
			}

			// Example: two inputs and one output give "Transform(Input1, Input2, Output1)" once
			// the trailing ", " is removed. With no inputs or outputs the result is "Transform()".
			if (Inputs.Count > 0 || Outputs.Count > 0) 
			{
				for (int i = 0; i < Inputs.Count; i++)
				{
					s.Append("Input" + (i + 1).ToString() + ", ");
				}
				for (int i = 0; i < Outputs.Count; i++)
				{
					s.Append("Output" + (i + 1).ToString() + ", ");
				}
				s.Remove(s.Length - 2, 2);
			}

			s.Append(")");

			return s.ToString();
		}
	}
}
