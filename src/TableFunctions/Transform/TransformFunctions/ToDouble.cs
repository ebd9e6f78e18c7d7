using System;
using Vallerio.DataSlave.Mapping;


namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions
{
	public class ToDouble : TransformFunction, Vallerio.DataSlave.Extensibility.IAddIn
	{

		#region IAddIn Members
		public System.Guid AddInGuid
		{
			get
			{
				return new Guid("{F841192A-20DC-4668-B69F-B319DB181785}");
			}
		}

		public string AddInName
		{
			get
			{
				return "To Double";
			}
		}

		public string AddInDescription
		{
			get
			{
				return "Attempts to convert the input value to a Double type value.";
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
				System.Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version; 
				return v.Major + "." + v.Minor; 
			}
		}
		#endregion

		public ToDouble()
		{
			base.Inputs.Add(new FunctionInput("Input1", "Value of any type.", true));
			base.Outputs.Add(new FunctionOutput("Output1", "Value converted to Double type."));
		}
	
		public override bool Execute(Vallerio.DataSlave.Mapping.OutputStream output)
		{
			// Guards the index-0 reads and writes below.
			if(base.Inputs.Count < 1 || base.Outputs.Count < 1)
			{
				base.ErrorDescription = "Can not execute " + base.Name + " as Inputs/Outputs are invalid.";
				return false;
			}

			try
			{
				// Strings are parsed with the current culture, so "1,5" depends on the machine
				// settings; a null input converts to 0 rather than failing.
				base.Outputs[0].Value = Convert.ToDouble(base.Inputs[0].Value);
			}
			catch
			{
				base.ErrorDescription = "Failed to convert input value to Double type.";
				return false;
			}

			return true;
		}
	
	}
}
