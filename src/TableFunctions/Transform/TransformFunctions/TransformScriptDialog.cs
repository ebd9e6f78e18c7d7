using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.ActiveXScripting;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Dialogs;

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions
{
	/// <summary>
	/// Function for script
	/// </summary>
	public class TransformScriptDialog : ColumnFunctionDialog
	{
		private Vallerio.DataSlave.ActiveXScripting.ScriptEditor ScriptEditor;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public TransformScriptDialog()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
		
			// Initialize help if enabled
			if (Preferences.HelpEnabled)
				InitializeHelp(@"Reference\Transform\Trans_Script.htm");
		}

		/// <summary>
		/// Dispose of resources
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region COMPONENT DESIGNER CODE
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			Vallerio.DataSlave.ActiveXScripting.ScriptCode scriptCode1 = new Vallerio.DataSlave.ActiveXScripting.ScriptCode();
			this.ScriptEditor = new Vallerio.DataSlave.ActiveXScripting.ScriptEditor();
			this.SuspendLayout();
			// 
			// butHelp
			// 
			this.butHelp.Location = new System.Drawing.Point(452, 440);
			this.butHelp.TabIndex = 3;
			this.butHelp.Text = "Help";
			// 
			// butOK
			// 
			this.butOK.Location = new System.Drawing.Point(533, 440);
			this.butOK.TabIndex = 4;
			this.butOK.Text = "OK";
			// 
			// butCancel
			// 
			this.butCancel.Location = new System.Drawing.Point(614, 440);
			this.butCancel.TabIndex = 5;
			this.butCancel.Text = "Cancel";
			// 
			// preview
			// 
			this.preview.Location = new System.Drawing.Point(8, 298);
			this.preview.Size = new System.Drawing.Size(681, 118);
			this.preview.TabIndex = 1;
			// 
			// butTest
			// 
			this.butTest.Location = new System.Drawing.Point(8, 440);
			this.butTest.TabIndex = 2;
			// 
			// ScriptEditor
			// 
			this.ScriptEditor.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			scriptCode1.Code = "";
			scriptCode1.Language = "VBScript";
			this.ScriptEditor.Code = scriptCode1;
			this.ScriptEditor.Location = new System.Drawing.Point(8, 8);
			this.ScriptEditor.Name = "ScriptEditor";
			this.ScriptEditor.Size = new System.Drawing.Size(681, 284);
			this.ScriptEditor.TabIndex = 0;
			this.ScriptEditor.ScriptChanged += new System.EventHandler(this.ScriptEditor_ScriptChanged);
			// 
			// TransformScriptDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(700, 470);
			this.Controls.Add(this.ScriptEditor);
			this.Name = "TransformScriptDialog";
			this.Text = "Script";
			this.Controls.SetChildIndex(this.butCancel, 0);
			this.Controls.SetChildIndex(this.butOK, 0);
			this.Controls.SetChildIndex(this.butHelp, 0);
			this.Controls.SetChildIndex(this.butTest, 0);
			this.Controls.SetChildIndex(this.preview, 0);
			this.Controls.SetChildIndex(this.ScriptEditor, 0);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Get or set current code
		/// </summary>
		public ScriptCode Code
		{
			get
			{
				return ScriptEditor.Code;
			}
			set
			{
				ScriptEditor.Code = value;
			}
		}

		/// <summary>
		/// Get the list of semi-private objects
		/// </summary>
		public ScriptObjects Objects
		{
			get
			{
				return ScriptEditor.Objects;
			}
		}

		/// <summary>
		/// Only text edits raise ScriptChanged, so choosing another language on its own does not
		/// enable OK.
		/// </summary>
		private void ScriptEditor_ScriptChanged(object sender, System.EventArgs e)
		{
			// Allow OK button since code has changed
			butOK.Enabled = true;
		}

		/// <summary>
		/// Test the function using the supplied dialog values
		/// </summary>
		public override bool TestFunction()
		{
			// Stays false when Function is null, when the script returns false, or when running it
			// throws. A Function that is set must be a TransformScript, otherwise transformScript
			// is null below.
			bool success = false;

			// If a function has been set
			if (Function != null)
			{
				// Get reference to transform script function from this dialog
				TransformScript transformScript = Function as TransformScript;

				// Get a copy of the original code
				ScriptCode origCode = transformScript.ScriptEngine.Code.Clone();

				// Assign new code to transform engine
				transformScript.ScriptEngine.Code = ScriptEditor.ScriptEngine.Code.Clone();

				// Copy the current input values
				int index = 0;
				// Inputs are saved by position and restored by the same position below, so the
				// collection must not change between the two loops.
				object[] inputValues = new object[Function.Inputs.Count];
				foreach (FunctionInput input in Function.Inputs)
				{
					// Copy so original can be restored
					inputValues[index++] = input.Value;

					// Set new value from preview dialog in order to test
					input.Value = preview.GetInputValue(input.Name);
				}

				// Copy the current output values
				index = 0;
				// Original outputs are saved so the test leaves the function as it was. In the
				// script's argument array, outputs follow inputs: with 2 inputs and 1 output the
				// array has 3 slots, and the output is read back from slot 2.
				object[] outputValues = new object[Function.Outputs.Count];
				foreach (FunctionOutput output in Function.Outputs)
					// Copy so original can be restored
					outputValues[index++] = output.Value;
			
				// Run the transform function
				try
				{
					// Clear any persistent script objects
					ScriptEditor.ScriptEngine.Objects.Clear();

					// Create record values object
					object[] recordValues = new object[Function.Inputs.Count + Function.Outputs.Count];

					// Assign input arguments
					for (int i = 0; i < Function.Inputs.Count; i++)
						recordValues[i] = new ScriptVariable(Function.Inputs[i].Value);

					// Assign output arguments (set to NULL)
					for (int i = 0; i < Function.Outputs.Count; i++)
						recordValues[Function.Inputs.Count + i] = new ScriptVariable(null);

					// Run script
					success = (bool)ScriptEditor.ScriptEngine.Run("Transform", ref recordValues);

					// Assign new output values
					for (int i = 0; i < Function.Outputs.Count; i++)
						Function.Outputs[i].Value = (recordValues[Function.Inputs.Count + i] as ScriptVariable).Value;
				}
				catch (Exception exc)
				{
					// Show error message
					MessageBox.Show(this, exc.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

				// Show the new output values in the preview
				index = 0;
				// This also runs after a failure. Outputs the script never assigned show their
				// original values before those values are restored.
				foreach (FunctionOutput output in Function.Outputs)
				{
					// Show the output value
					preview.UpdateOutputValue(output.Name, output.Value);

					// Restore the original value
					output.Value = outputValues[index++];
				}

				// Restore the original input values
				index = 0;
				foreach (FunctionInput input in Function.Inputs)
					// Restore the original value
					input.Value = inputValues[index++];

				// Restore the original code
				if (origCode != null)
					transformScript.ScriptEngine.Code = origCode;
			}

			return success;
		}
	}
}
