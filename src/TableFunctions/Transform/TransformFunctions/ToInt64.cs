/*
 * Provides an Int64 conversion transform add-in. The constructor adds one input slot and one
 * output slot. Execute converts the input into the output, returning false with ErrorDescription
 * filled when the slots are absent or conversion fails.
 */
using System;
using Vallerio.DataSlave.Mapping;


namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions
{
	public class ToInt64 : TransformFunction, Vallerio.DataSlave.Extensibility.IAddIn
	{

		#region IAddIn Members
		public System.Guid AddInGuid
		{
			get
			{
				return new Guid("{81B7D5FB-1484-4a33-AD5A-79A3F349C533}");
			}
		}

		public string AddInName
		{
			get
			{
				return "To Int64";
			}
		}

		public string AddInDescription
		{
			get
			{
				return "Attempts to convert the input value to a Int64 type value.";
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

		public ToInt64()
		{
			base.Inputs.Add(new FunctionInput("Input1", "Value of any type.", true));
			base.Outputs.Add(new FunctionOutput("Output1", "Value converted to Int64 type."));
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
				// A null input is not a string, so it goes straight to Convert.ToInt64 and yields
				// 0. A string such as "-7.5" is parsed as decimal and rounds to even, giving -8.
				base.Outputs[0].Value = Convert.ToInt64(base.Inputs[0].Value is string ? Convert.ToDecimal(base.Inputs[0].Value) : base.Inputs[0].Value);
			}
			catch
			{
				// Format, cast and overflow exceptions all land here, and Outputs[0].Value keeps
				// its previous value because the assignment never ran.
				base.ErrorDescription = "Failed to convert input value to Int64 type.";
				return false;
			}

			return true;
		}
	
	}
}
