using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Xml;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.Mapping
{
	/// <summary>
	/// A map: functions joined by links, with its own inputs, outputs and variables. Executing it
	/// runs the functions in link order, each link handing its source's value to its target. It is
	/// saved to and opened from an XML file.
	/// </summary>
	public class Map : MapObject
	{
		// Private variables
		private MapObjects<Function> _functions;
		private Links _links;
		private MapObjects<MapInput> _inputs;
		private MapObjects<MapOutput> _outputs;
		private Variables _variables;
		private int _batchCycle;
		private int _batchSize = 1000;
		private bool _stop;
		private string _errorDescription = string.Empty;

		// Construction
		public Map()
		{
			this._functions = new MapObjects<Function>(this);
			this._links = new Links(this);
			this._inputs = new MapObjects<MapInput>(this);
			this._outputs = new MapObjects<MapOutput>(this);
			this._variables = new Variables();
			this._variables.Changed += new CollectionChanged(this.OnChanged);
			// Links to a removed function or map parameter go with it.
			this._functions.Removed += new CollectionChange(this.Item_Removed);
			this._inputs.Removed += new CollectionChange(this.Item_Removed);
			this._outputs.Removed += new CollectionChange(this.Item_Removed);
		}

		// Public properties
		public MapObjects<Function> Functions { get { return this._functions; } }
		public Links Links { get { return this._links; } }
		public MapObjects<MapInput> Inputs { get { return this._inputs; } }
		public MapObjects<MapOutput> Outputs { get { return this._outputs; } }
		public Variables Variables { get { return this._variables; } }

		/// <summary>
		/// The batch being run, from 1; a run without a batch master has only batch 1.
		/// </summary>
		public int BatchCycle { get { return this._batchCycle; } }

		/// <summary>
		/// The records the batch master reads per batch.
		/// </summary>
		public int BatchSize
		{
			get { return this._batchSize; }
			set
			{
				this._batchSize = value;
				this.OnChanged();
			}
		}

		/// <summary>
		/// Why the last execution failed: the failing function's name and ErrorDescription.
		/// </summary>
		public string ErrorDescription { get { return this._errorDescription; } }

		// Events
		public event MapExecutionEventHandler ExecutionStarted;
		public event MapExecutionEventHandler ExecutionCompleted;
		public event FunctionExecutionEventHandler FunctionExecuting;
		public event FunctionExecutionEventHandler FunctionExecuted;
		public event LinkQueryEventHandler LinkQuery;
		public event MapLoadSaveEventHandler Opened;
		public event MapLoadSaveEventHandler Saved;

		private void Item_Removed(int index, object value)
		{
			for (int i = this._links.Count - 1; i >= 0; i--)
			{
				Link link = this._links[i];
				if (link.Source == value || link.Target == value || link.Source.Parent == value || link.Target.Parent == value)
					this._links.RemoveAt(i);
			}
		}

		// Linking
		/// <summary>
		/// False when the target already has a link or the link would close a loop, or when a
		/// LinkQuery handler cancels it.
		/// </summary>
		public bool CanLink(SourceParameter source, TargetParameter target)
		{
			if (source == null || target == null || !target.CanLink)
				return false;
			if (target.Parent is Function && source.Parent is Function && this.Feeds((Function)target.Parent, (Function)source.Parent))
				return false;
			LinkQueryEventArgs e = new LinkQueryEventArgs(source, target);
			if (this.LinkQuery != null)
				this.LinkQuery(this, e);
			return !e.Cancel;
		}

		/// <summary>
		/// Adds and returns a link when CanLink allows it, otherwise returns null.
		/// </summary>
		public Link Link(SourceParameter source, TargetParameter target)
		{
			return this.CanLink(source, target) ? this._links.Add(new Link(source, target)) : null;
		}

		/// <summary>
		/// True when values flow from one function to the other, directly or through others.
		/// </summary>
		private bool Feeds(Function from, Function to)
		{
			if (from == to)
				return true;
			foreach (Link link in this._links)
			{
				if (link.Source.Parent == from && link.Target.Parent is Function && this.Feeds((Function)link.Target.Parent, to))
					return true;
			}
			return false;
		}

		// Execution
		/// <summary>
		/// Runs every function in link order; false, with ErrorDescription written to the output,
		/// when one fails. With a batch master the run repeats, batch by batch, until its data is
		/// exhausted.
		/// </summary>
		public bool Execute(OutputStream output)
		{
			return this.Run(null, output);
		}

		/// <summary>
		/// Runs one function on the values its links hold now, whatever its execution mode.
		/// </summary>
		public bool Execute(Function function, OutputStream output)
		{
			return this.Run(function, output);
		}

		/// <summary>
		/// Runs a column map on one row: each map input takes the value of the column of its name.
		/// </summary>
		public bool Execute(DataRow row, OutputStream output)
		{
			foreach (MapInput input in this._inputs)
				input.Value = row.Table.Columns.Contains(input.Name) ? row[input.Name] : DBNull.Value;
			return this.Run(null, output);
		}

		/// <summary>
		/// Asks the running functions to stop.
		/// </summary>
		public void Stop()
		{
			this._stop = true;
			foreach (Function function in this._functions)
			{
				if (function is TableFunction)
					((TableFunction)function).StopProcessing = true;
			}
		}

		/// <summary>
		/// Gives a column map an input for each column of the table that has none yet.
		/// </summary>
		public void UpdateInputs(DataTable table)
		{
			foreach (DataColumn column in table.Columns)
			{
				bool found = false;
				foreach (MapInput input in this._inputs)
					found |= input.Name == column.ColumnName;
				if (!found)
					this._inputs.Add(new MapInput(column.ColumnName)).Location = new Point(10, 10 + (this._inputs.Count - 1) * 40);
			}
		}

		private bool Run(Function only, OutputStream output)
		{
			ArrayList order = only == null ? this.ExecutionOrder() : new ArrayList(new Function[] { only });
			BatchImportTableFunction master = null;
			foreach (Function function in order)
			{
				if (function is TableFunction)
					((TableFunction)function).StopProcessing = false;
				if (only == null && function is BatchImportTableFunction && ((BatchImportTableFunction)function).BatchMaster)
					master = (BatchImportTableFunction)function;
			}
			this._stop = false;
			this._errorDescription = string.Empty;
			this._batchCycle = 0;
			if (this.ExecutionStarted != null)
				this.ExecutionStarted(this, new MapExecutionEventArgs(this, false));

			bool ok = true;
			if (master != null)
				master.BatchStart(output);
			do
			{
				this._batchCycle++;
				if (master != null && output != null)
					output.WriteLine("Batch " + this._batchCycle + "...");
				foreach (Function function in order)
				{
					if (this._stop)
						this._errorDescription = "Execution stopped.";
					if (this._stop || !(ok = this.Run(function, only != null, master, output)))
						break;
				}
				ok &= !this._stop;
				foreach (Link link in this._links)
				{
					if (link.Target.Parent == this)
						link.Target.Value = link.Source.Value;
				}
			}
			while (ok && master != null && !master.BatchDataExhausted);
			if (master != null)
				master.BatchEnd(output);

			if (!ok && output != null)
				output.WriteLine(this._errorDescription);
			if (this.ExecutionCompleted != null)
				this.ExecutionCompleted(this, new MapExecutionEventArgs(this, ok));
			return ok;
		}

		/// <summary>
		/// Runs one function of a run. A run of the whole map skips ManualExecute functions, and
		/// after the first batch the imports other than the batch master (they keep their tables).
		/// </summary>
		private bool Run(Function function, bool forced, BatchImportTableFunction master, OutputStream output)
		{
			TableFunction table = function as TableFunction;
			if (table != null && !forced && (table.ExecutionMode == ExecutionModes.ManualExecute ||
				(this._batchCycle > 1 && table is ImportTableFunction && table != master)))
				return true;
			FunctionExecutionEventArgs e = new FunctionExecutionEventArgs(function);
			if (this.FunctionExecuting != null)
				this.FunctionExecuting(this, e);
			if (e.Cancel)
				return true;

			foreach (Link link in this._links)
			{
				if (link.Target.Parent == function)
					link.Target.Value = link.Source.Value;
			}
			if (table != null && !table.CanExecute)
			{
				if (output != null)
					output.WriteLine(function.Name + " skipped: it cannot execute yet.");
				return true;
			}

			if (output != null)
			{
				output.WriteLine("Executing " + function.Name + "...");
				output.Indent++;
			}
			function.ErrorDescription = string.Empty;
			if (table != null)
				table.Reset();
			bool ok = function == master ? master.BatchExecute(this._batchSize, output) : function.Execute(output);
			if (output != null)
				output.Indent--;
			if (!ok)
				this._errorDescription = function.Name + ": " + function.ErrorDescription;
			if (this.FunctionExecuted != null)
				this.FunctionExecuted(this, e);
			return ok;
		}

		/// <summary>
		/// The functions in an order where each comes after every function that feeds it.
		/// </summary>
		private ArrayList ExecutionOrder()
		{
			ArrayList order = new ArrayList();
			for (int added = -1; added != order.Count; )
			{
				added = order.Count;
				foreach (Function function in this._functions)
				{
					bool ready = !order.Contains(function);
					foreach (Link link in this._links)
						ready &= link.Target.Parent != function || !(link.Source.Parent is Function) || order.Contains(link.Source.Parent);
					if (ready)
						order.Add(function);
				}
			}
			return order;
		}

		// Files
		public void Save(string fileName)
		{
			XmlDocument document = new XmlDocument();
			this.SaveToXmlNode(document.AppendChild(document.CreateElement("Map")));
			document.Save(fileName);
			if (this.Saved != null)
				this.Saved(this, new MapLoadSaveEventArgs(fileName));
		}

		/// <summary>
		/// Reads a saved map into this new map.
		/// </summary>
		public void Open(string fileName)
		{
			XmlDocument document = new XmlDocument();
			document.Load(fileName);
			this.LoadFromXmlNode(document.DocumentElement);
			if (this.Opened != null)
				this.Opened(this, new MapLoadSaveEventArgs(fileName));
		}

		public static Map Load(string fileName)
		{
			Map map = new Map();
			map.Open(fileName);
			return map;
		}

		// Xml routines
		/// <summary>
		/// Each function is stored with its full type name, by which LoadFromXmlNode creates it again.
		/// </summary>
		public void SaveToXmlNode(XmlNode node)
		{
			XmlDocument document = node.OwnerDocument;
			((XmlElement)node).SetAttribute("Guid", this.Guid.ToString());
			((XmlElement)node).SetAttribute("BatchSize", this._batchSize.ToString());
			this._variables.SaveToXmlNode(node.AppendChild(document.CreateElement("Variables")));
			foreach (MapInput input in this._inputs)
				SaveParameter(node, "Input", input);
			foreach (MapOutput output in this._outputs)
				SaveParameter(node, "Output", output);
			foreach (Function function in this._functions)
			{
				XmlElement element = (XmlElement)node.AppendChild(document.CreateElement("Function"));
				element.SetAttribute("Type", function.GetType().FullName);
				function.SaveToXmlNode(element);
			}
			foreach (Link link in this._links)
			{
				XmlElement element = (XmlElement)node.AppendChild(document.CreateElement("Link"));
				element.SetAttribute("Guid", link.Guid.ToString());
				element.SetAttribute("Source", link.Source.Guid.ToString());
				element.SetAttribute("Target", link.Target.Guid.ToString());
			}
		}

		public void LoadFromXmlNode(XmlNode node)
		{
			this.Guid = new Guid(((XmlElement)node).GetAttribute("Guid"));
			this._batchSize = int.Parse(((XmlElement)node).GetAttribute("BatchSize"));
			this._variables.LoadFromXmlNode(node.SelectSingleNode("Variables"));
			foreach (XmlElement element in node.SelectNodes("Input"))
				this._inputs.Add(LoadParameter(new MapInput(element.GetAttribute("Name")), element));
			foreach (XmlElement element in node.SelectNodes("Output"))
				this._outputs.Add(LoadParameter(new MapOutput(element.GetAttribute("Name")), element));
			foreach (XmlElement element in node.SelectNodes("Function"))
			{
				Function function = (Function)Activator.CreateInstance(FindType(element.GetAttribute("Type")));
				function.LoadFromXmlNode(element);
				this._functions.Add(function);
			}
			foreach (XmlElement element in node.SelectNodes("Link"))
			{
				Link link = new Link((SourceParameter)this.FindParameter(new Guid(element.GetAttribute("Source"))),
					(TargetParameter)this.FindParameter(new Guid(element.GetAttribute("Target"))));
				link.Guid = new Guid(element.GetAttribute("Guid"));
				this._links.Add(link);
			}
		}

		private static void SaveParameter(XmlNode node, string name, Parameter parameter)
		{
			XmlElement element = (XmlElement)node.AppendChild(node.OwnerDocument.CreateElement(name));
			element.SetAttribute("Guid", parameter.Guid.ToString());
			element.SetAttribute("Name", parameter.Name);
			element.SetAttribute("X", parameter.Location.X.ToString());
			element.SetAttribute("Y", parameter.Location.Y.ToString());
		}

		private static T LoadParameter<T>(T parameter, XmlElement element) where T : Parameter
		{
			parameter.Guid = new Guid(element.GetAttribute("Guid"));
			parameter.Location = new Point(int.Parse(element.GetAttribute("X")), int.Parse(element.GetAttribute("Y")));
			return parameter;
		}

		private Parameter FindParameter(Guid guid)
		{
			Parameter parameter = (Parameter)this._inputs[guid] ?? this._outputs[guid];
			foreach (Function function in this._functions)
				parameter = parameter ?? (Parameter)function.Inputs[guid] ?? function.Outputs[guid];
			return parameter;
		}

		/// <summary>
		/// Looks the type up in every loaded assembly, so add-ins from any of them open again.
		/// </summary>
		private static Type FindType(string name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(name);
				if (type != null)
					return type;
			}
			return null;
		}
	}
}
