/*
 * Turns the first input into an Int32 in the first output for use as a transform add-in. The
 * constructor registers the single input and output slots that Execute relies on. A missing slot
 * or any conversion exception yields a false return with ErrorDescription set.
 */
using System;
using Vallerio.DataSlave.Mapping;


namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions
{
	public class ToInt32 : TransformFunction, Vallerio.DataSlave.Extensibility.IAddIn
	{
		
		#region IAddIn Members
		public System.Guid AddInGuid
		{
			get
			{
				return new Guid("{EBFAA4D8-CC11-4cf4-ABB7-318B9D23FE77}");
			}
		}

		public string AddInName
		{
			get
			{
				return "To Int32";
			}
		}

		public string AddInDescription
		{
			get
			{
				return "Attempts to convert the input value to a Int32 type value.";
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

		public ToInt32()
		{
			base.Inputs.Add(new FunctionInput("Input1", "Value of any type.", true));
			base.Outputs.Add(new FunctionOutput("Output1", "Value converted to Int32 type."));
		}
	
		public override bool Execute(Vallerio.DataSlave.Mapping.OutputStream output)
		{
			if(base.Inputs.Count < 1 || base.Outputs.Count < 1)
			{
				base.ErrorDescription = "Can not execute " + base.Name + " as Inputs/Outputs are invalid.";
				return false;
			}

			try
			{
				// Without the decimal step, Convert.ToInt32("3.5") would throw a FormatException.
				// Through decimal it rounds half to even, so "3.5" gives 4 and "2.5" gives 2.
				// Results beyond the Int32 range throw and are caught below.
				base.Outputs[0].Value = Convert.ToInt32(base.Inputs[0].Value is string ? Convert.ToDecimal(base.Inputs[0].Value) : base.Inputs[0].Value);
			}
			catch
			{
				base.ErrorDescription = "Failed to convert input value to Int32 type.";
				return false;
			}

			return true;
		}
	
	}
}
