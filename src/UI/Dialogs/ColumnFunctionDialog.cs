/*
 * Base dialog for editing a ColumnFunction. Assigning Function clones the function's properties
 * into a working copy and fills the preview from the function. Test, and loading the form, run the
 * function on the preview's input values and show the outputs. The function's own inputs, outputs
 * and properties are then put back as they were. Help is wired up only when
 * Preferences.HelpEnabled is set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.UI;

namespace Vallerio.DataSlave.UI.Dialogs
{
	/// <summary>
	/// Summary description for ColumnFunctionDialog.
	/// </summary>
	public class ColumnFunctionDialog : DataSlaveForm
	{
		protected Button butHelp;
		protected Button butOK;
		protected Button butCancel;
		protected Vallerio.DataSlave.UI.Controls.InputOutputPreview preview;
		protected System.Windows.Forms.Button butTest;
		private System.ComponentModel.Container components = null;
		protected HelpProvider helpProvider;

		/// <summary>
		/// Stays null until Function is assigned; while it is null the Test button and the preview
		/// stay disabled.
		/// </summary>
		private ColumnFunction _function;
		/// <summary>
		/// Working copy edited by the dialog. It is filled from a clone, so edits leave the
		/// function's own Properties object untouched; TestFunction swaps it in only for a test
		/// run.
		/// </summary>
		private Properties _properties;
		private string _helpNamespace;
		private string _helpTopic;

		public ColumnFunctionDialog()
		{
			InitializeComponent();

			_function = null;
			_helpNamespace = "";
			_helpTopic = "";
			butTest.Enabled = false;

			butHelp.Visible = Preferences.HelpEnabled;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.butHelp = new System.Windows.Forms.Button();
			this.butOK = new System.Windows.Forms.Button();
			this.butCancel = new System.Windows.Forms.Button();
			this.preview = new Vallerio.DataSlave.UI.Controls.InputOutputPreview();
			this.butTest = new System.Windows.Forms.Button();
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.SuspendLayout();
			// 
			// butHelp
			// 
			this.butHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.butHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butHelp.Location = new System.Drawing.Point(183, 216);
			this.butHelp.Name = "butHelp";
			this.butHelp.Size = new System.Drawing.Size(75, 23);
			this.butHelp.TabIndex = 2;
			this.butHelp.Text = "&Help";
			this.butHelp.Click += new System.EventHandler(this.butHelp_Click);
			// 
			// butOK
			// 
			this.butOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.butOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.butOK.Enabled = false;
			this.butOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butOK.Location = new System.Drawing.Point(264, 216);
			this.butOK.Name = "butOK";
			this.butOK.Size = new System.Drawing.Size(75, 23);
			this.butOK.TabIndex = 3;
			this.butOK.Text = "&OK";
			this.butOK.Click += new System.EventHandler(this.butOK_Click);
			// 
			// butCancel
			// 
			this.butCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.butCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butCancel.Location = new System.Drawing.Point(345, 216);
			this.butCancel.Name = "butCancel";
			this.butCancel.Size = new System.Drawing.Size(75, 23);
			this.butCancel.TabIndex = 4;
			this.butCancel.Text = "&Cancel";
			this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
			// 
			// preview
			// 
			this.preview.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.preview.Enabled = false;
			this.preview.Location = new System.Drawing.Point(8, 80);
			this.preview.Name = "preview";
			this.preview.Size = new System.Drawing.Size(416, 120);
			this.preview.TabIndex = 0;
			// 
			// butTest
			// 
			this.butTest.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.butTest.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butTest.Location = new System.Drawing.Point(8, 216);
			this.butTest.Name = "butTest";
			this.butTest.Size = new System.Drawing.Size(75, 23);
			this.butTest.TabIndex = 1;
			this.butTest.Text = "Test";
			this.butTest.Click += new System.EventHandler(this.butTest_Click);
			// 
			// ColumnFunctionDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(432, 264);
			this.ControlBox = false;
			this.Controls.Add(this.preview);
			this.Controls.Add(this.butTest);
			this.Controls.Add(this.butHelp);
			this.Controls.Add(this.butOK);
			this.Controls.Add(this.butCancel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.MinimumSize = new System.Drawing.Size(336, 272);
			this.Name = "ColumnFunctionDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ColumnFunctionDialog";
			this.ResumeLayout(false);

		}
		#endregion

		protected virtual void InitializeHelp(string helpNamespace, string helpTopic)
		{
			// When help is off, namespace and topic keep the empty strings set in the constructor.
			if(Preferences.HelpEnabled)
			{
				_helpNamespace = helpNamespace;
				_helpTopic = helpTopic;
			
				helpProvider.HelpNamespace = _helpNamespace;
				helpProvider.SetHelpKeyword(this,_helpTopic);
				helpProvider.SetHelpNavigator(this,HelpNavigator.Topic);
			}
		}

		protected virtual void InitializeHelp(string helpTopic)
		{
			if(Preferences.HelpEnabled)
			{
				// The help file is looked up in the application folder.
				InitializeHelp(Runtime.ApplicationFolder + "\\DS_User_Guide.chm",helpTopic);
			}
		}

		public string HelpNamespace
		{
			get { return _helpNamespace; }
		}

		public string HelpTopic
		{
			get { return _helpTopic; }
		}

		public virtual Properties Properties
		{
			get { return _properties; }
			set 
			{
				_properties = value;
				// Raised on every assignment, including null or the same value.
				OnPropertiesChanged();
			}
		}

		public event EventHandler PropertiesChanged;
		protected virtual void OnPropertiesChanged()
		{
			if(PropertiesChanged!=null)
			{
				PropertiesChanged(this,new EventArgs());
			}
		}
		
		#region Handlers
		private void butHelp_Click(object sender, System.EventArgs e)
		{
			DisplayHelp();
		}

		public ColumnFunction Function
		{
			get { return _function; }
			set 
			{ 
				_function = value;
				// Assigning null disables testing and the preview, but it keeps the previous
				// Properties.
				butTest.Enabled = (value != null);
				preview.Enabled = (value != null);

				if(_function!=null)
				{
					// A function without properties leaves the previous working copy in place.
					if(_function.Properties != null)
						Properties = _function.Properties.Clone();

					preview.PopulateFromFunction(_function);
				}
			}
		}

		protected virtual void DisplayHelp()
		{
			Help.ShowHelp(this, _helpNamespace, HelpNavigator.Topic, _helpTopic);
		}

		private void butTest_Click(object sender, System.EventArgs e)
		{
			TestFunction();
		}
		
		/// <summary>
		/// Returns the result of Execute, or false when no function is set. Afterwards only the
		/// preview keeps the computed outputs.
		/// </summary>
		public virtual bool TestFunction()
		{
			bool result = false;

			if (_function != null)
			{
				Properties original = null;
				if(_function.Properties != null)
				{
					original = _function.Properties.Clone();
					// The working copy is swapped in only when the function already had
					// properties, so that there is an original to restore.
					_function.Properties = _properties;
				}
				
			    int i = 0;
				// Values are saved by position, so the restore loops rely on Inputs and Outputs
				// enumerating in the same order each time.
				object[] iOrigs = new object[_function.Inputs.Count];
				foreach (FunctionInput input in _function.Inputs)
				{
					iOrigs[i++] = input.Value;
					input.Value = preview.GetInputValue(input.Name);
				}

                i = 0;
                object[] oOrigs = new object[_function.Outputs.Count];
				foreach (FunctionOutput output in _function.Outputs)
				{
				    oOrigs[i++] = output.Value;
				}

				result = _function.Execute(null);

                i = 0;
			    foreach (FunctionOutput output in _function.Outputs)
				{
					// The preview receives the new output before the function's output is reset to
					// its saved value.
					preview.UpdateOutputValue(output.Name, output.Value);
					output.Value = oOrigs[i++];
				}

				i = 0;
				foreach (FunctionInput input in _function.Inputs)
				{
					input.Value = iOrigs[i++];
				}

				if(original != null)
				{
					_function.Properties = original;
				}
			}

			return result;
		}

		private void butOK_Click(object sender, System.EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		private void butCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}
		#endregion

		protected override void OnLoad (EventArgs e)
		{
			// Testing before base.OnLoad fills the preview outputs before any Load handlers run.
			TestFunction();
			base.OnLoad (e);
		}

	}
}
