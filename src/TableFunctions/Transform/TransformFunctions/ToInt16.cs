/*
 * Converts the first input to Int16 and stores it in the first output, as a transform add-in whose
 * constructor declares one input slot and one output slot. Execute returns false and sets
 * ErrorDescription when either slot is missing or the conversion throws.
 */
using System;


namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions
{
	using Vallerio.DataSlave.Mapping;

	public class ToInt16 : TransformFunction, Vallerio.DataSlave.Extensibility.IAddIn
	{

		#region IAddIn Members
		public System.Guid AddInGuid
		{
			get
			{
				return new Guid("{DBC1C8C8-E8C9-4482-9C77-BB3EDF8CC2FB}");
			}
		}

		public string AddInName
		{
			get
			{
				return "To Int16";
			}
		}

		public string AddInDescription
		{
			get
			{
				return "Attempts to convert the input value to a Int16 type value.";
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

		public ToInt16()
		{
			base.Inputs.Add(new FunctionInput("Input1", "Value of any type.", true));
			base.Outputs.Add(new FunctionOutput("Output1", "Value converted to Int16 type."));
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
				// Strings go through decimal first, so text such as "12.7" is accepted and rounded
				// to 13 instead of throwing. Rounding is to nearest with ties to even, so "12.5"
				// gives 12. Values outside -32768..32767 throw OverflowException, which the catch
				// turns into a false return.
				base.Outputs[0].Value = Convert.ToInt16(base.Inputs[0].Value is string ? Convert.ToDecimal(base.Inputs[0].Value) : base.Inputs[0].Value);
			}
			catch
			{
				base.ErrorDescription = "Failed to convert input value to Int16 type.";
				return false;
			}

			return true;
		}
	
	}
}
