using System;
using System.Data;
using System.IO;
using System.Xml;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.Mapping
{
	/// <summary>
	/// A function that works on whole tables: its inputs and outputs carry DataTables. It counts
	/// the records it processes so the editor can show progress, and can be asked to stop.
	/// </summary>
	public abstract class TableFunction : Function
	{
		// Private variables
		private ExecutionModes _executionMode;
		private bool _saveData;
		private bool _stopProcessing;
		private int _objectsProcessed;
		private int _objectsTotal;

		// Public properties
		public virtual string Category { get { return "Table"; } }

		/// <summary>
		/// Whether a run of the whole map executes the function by itself, after asking, or not at all.
		/// </summary>
		public ExecutionModes ExecutionMode
		{
			get { return this._executionMode; }
			set
			{
				this._executionMode = value;
				this.OnChanged();
			}
		}

		/// <summary>
		/// False when the function is not ready to run, so the map skips it.
		/// </summary>
		public virtual bool CanExecute { get { return true; } }

		/// <summary>
		/// Set to ask a running function to stop at its next record.
		/// </summary>
		public bool StopProcessing { get { return this._stopProcessing; } set { this._stopProcessing = value; } }

		public int ObjectsProcessed { get { return this._objectsProcessed; } }

		/// <summary>
		/// The number of records the current run expects, 0 when unknown.
		/// </summary>
		public int ObjectsTotal { get { return this._objectsTotal; } }

		/// <summary>
		/// When set, the tables of the outputs are saved with the map.
		/// </summary>
		protected bool SaveData { get { return this._saveData; } set { this._saveData = value; } }

		// Events
		/// <summary>
		/// Raised when processing begins, at each record and when it ends.
		/// </summary>
		public event EventHandler Progress;

		// Public methods
		/// <summary>
		/// Clears the results of the last run before the next one.
		/// </summary>
		public virtual void Reset()
		{
			foreach (FunctionOutput output in this.Outputs)
				output.Value = null;
		}

		// Protected methods
		protected void OnExecutionStarted(int total = 0)
		{
			this._objectsTotal = total;
			this.OnProgress();
		}

		protected void BeginProcessing(int total = 0)
		{
			this._objectsTotal = total;
			this._objectsProcessed = 0;
			this.OnProgress();
		}

		protected void UpdateProcessing()
		{
			this._objectsProcessed++;
			this.OnProgress();
		}

		protected void EndProcessing()
		{
			this.OnProgress();
		}

		protected void ResetObjectsProcessed()
		{
			this._objectsProcessed = 0;
		}

		private void OnProgress()
		{
			if (this.Progress != null)
				this.Progress(this, EventArgs.Empty);
		}

		// Xml routines
		/// <summary>
		/// Adds the execution mode and, with SaveData, each output's table inside its Output element.
		/// </summary>
		public override void SaveToXmlNode(XmlNode node)
		{
			base.SaveToXmlNode(node);
			((XmlElement)node).SetAttribute("ExecutionMode", this._executionMode.ToString());
			XmlNodeList outputs = node.SelectNodes("Output");
			for (int i = 0; this._saveData && i < this.Outputs.Count; i++)
			{
				DataTable table = this.Outputs[i].Value as DataTable;
				if (table == null)
					continue;
				// A table is written only under a name.
				if (table.TableName == string.Empty)
				{
					table = table.Copy();
					table.TableName = this.Outputs[i].Name;
				}
				StringWriter writer = new StringWriter();
				table.WriteXml(writer, XmlWriteMode.WriteSchema);
				outputs[i].InnerText = writer.ToString();
			}
		}

		public override void LoadFromXmlNode(XmlNode node)
		{
			base.LoadFromXmlNode(node);
			XmlElement element = (XmlElement)node;
			if (element.HasAttribute("ExecutionMode"))
				this._executionMode = (ExecutionModes)Enum.Parse(typeof(ExecutionModes), element.GetAttribute("ExecutionMode"));
			XmlNodeList outputs = node.SelectNodes("Output");
			for (int i = 0; i < outputs.Count; i++)
			{
				if (outputs[i].InnerText == string.Empty)
					continue;
				DataTable table = new DataTable();
				table.ReadXml(new StringReader(outputs[i].InnerText));
				this.Outputs[i].Value = table;
			}
		}
	}

	/// <summary>
	/// A table function that writes its input table to a destination.
	/// </summary>
	public abstract class ExportTableFunction : TableFunction
	{
		public override string Category { get { return "Export"; } }

		/// <summary>
		/// The schema of the destination; here that of the input table, or null without one.
		/// </summary>
		public virtual SchemaTable GetSchema()
		{
			DataTable table = this.Inputs.Count > 0 ? this.Inputs[0].Value as DataTable : null;
			return table == null ? null : DataHelper.CreateSchema(table);
		}
	}
}
