using System.Collections.Generic;
using System.Data;
using Vallerio.DataSlave.Mapping;

namespace DataSlave.Tests
{
	/// <summary>A step that hands on a table the test made.</summary>
	public class TestSource : TableFunction
	{
		public DataTable Table;

		public TestSource(DataTable table)
		{
			Table = table;
			Outputs.Add(new FunctionOutput("Output", "The test's rows."));
		}

		public override bool Execute(OutputStream output)
		{
			Outputs[0].Value = Table;
			return true;
		}
	}

	/// <summary>A step that keeps every row it is handed, batch after batch.</summary>
	public class TestSink : TableFunction
	{
		public readonly List<DataRow> Rows = new List<DataRow>();
		public int Batches;

		public TestSink()
		{
			Inputs.Add(new FunctionInput("Input", "Rows to keep."));
		}

		public override bool Execute(OutputStream output)
		{
			Batches++;
			foreach (DataRow row in ((DataTable)Inputs[0].Value).Rows) Rows.Add(row);
			return true;
		}

		/// <summary>A map of source → step → sink, or of step → sink when source is null.</summary>
		public static Map Chain(params Function[] functions)
		{
			Map map = new Map();
			foreach (Function function in functions) map.Functions.Add(function);
			for (int i = 1; i < functions.Length; i++)
				map.Link(functions[i - 1].Outputs[0], functions[i].Inputs[0]);
			return map;
		}
	}
}
