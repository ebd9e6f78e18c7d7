/*
 * Converts the first input to Single and writes it to the first output, as a transform add-in with
 * one input slot and one output slot set up in the constructor. Execute signals missing slots or a
 * failed conversion by returning false with ErrorDescription set.
 */
using System;
using Vallerio.DataSlave.Mapping;


namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions
{
	public class ToSingle : TransformFunction, Vallerio.DataSlave.Extensibility.IAddIn
	{

		#region IAddIn Members
		public System.Guid AddInGuid
		{
			get
			{
				return new Guid("{AA64AA33-907B-40d4-94E3-A7BEFF4C15C8}");
			}
		}

		public string AddInName
		{
			get
			{
				return "To Single";
			}
		}

		public string AddInDescription
		{
			get
			{
				return "Attempts to convert the input value to a Single type value.";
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

		public ToSingle()
		{
			base.Inputs.Add(new FunctionInput("Input1", "Value of any type.", true));
			base.Outputs.Add(new FunctionOutput("Output1", "Value converted to Single type."));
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
				// Unlike the integer conversions, there is no decimal step: strings are parsed
				// directly with the current culture. A double beyond the Single range becomes
				// infinity rather than throwing, and precision beyond about seven digits is lost.
				base.Outputs[0].Value = Convert.ToSingle(base.Inputs[0].Value);
			}
			catch
			{
				base.ErrorDescription = "Failed to convert input value to Single type.";
				return false;
			}

			return true;
		}
	
	}
}
