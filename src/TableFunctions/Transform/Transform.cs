using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Controls.Mapping;
using static Vallerio.DataSlave.Runtime;

namespace Vallerio.DataSlave.TableFunctions.Transform
{
	/// <summary>
	/// Table step that builds a new table row by row through its column map: the map's inputs are
	/// the columns of the input table, its transform functions work on each row's values, and its
	/// outputs are the columns of the output table.
	/// </summary>
	public partial class Transform : TableFunction, IAddIn
	{
		// Private variables
		private static int _iconIndex;
		private Map _columnMap;

		// Construction
		static Transform()
		{
			string resource = "Vallerio.DataSlave.TableFunctions.Transform.transform" + (IconCache.IsXPorLater ? "_xp.ico" : ".ico");
			Assembly assembly = Assembly.GetExecutingAssembly();
			_iconIndex = IconCache.AddIcons(
				new Icon(assembly.GetManifestResourceStream(resource), 16, 16),
				new Icon(assembly.GetManifestResourceStream(resource), 32, 32),
				new Icon(assembly.GetManifestResourceStream(resource), 48, 48));
		}

		public Transform()
		{
			this.Inputs.Add(new FunctionInput("Input", "Table to be transformed.", true));
			this.Outputs.Add(new FunctionOutput("Output", "Transformed table.", (int)Icons.TableTransformed));
			this.IconIndex = _iconIndex;
			this.ColumnMap = new Map();
		}

		// IAddIn members
		public Guid AddInGuid { get { return new Guid("{5B0E2C61-7D4A-4F3E-9C1B-2A6F8E0D4B17}"); } }
		public string AddInName { get { return "Transform"; } }
		public string AddInDescription { get { return "Builds new columns from the values of each row with transform functions."; } }
		public string AddInAuthor { get { return "Vallerio Software Ltd."; } }
		public string AddInVersion
		{
			get
			{
				Version v = Assembly.GetExecutingAssembly().GetName().Version;
				return v.Major + "." + v.Minor;
			}
		}

		// Public properties
		public override string Category { get { return "Transform"; } }
		public override string HelpKeyword { get { return @"Reference\Transform\Transform.htm"; } }
		public override bool HasProperties { get { return true; } }

		/// <summary>
		/// The map the step runs on every row; a change inside it is a change to the step.
		/// </summary>
		public Map ColumnMap
		{
			get { return this._columnMap; }
			set
			{
				this._columnMap = value;
				this._columnMap.Owner = this;
				this.OnChanged();
			}
		}

		// Public methods
		protected override bool ShowPropertyPage()
		{
			Map map = EditColumnMap(this, this._columnMap, true);
			if (map != null)
				this.ColumnMap = map;
			return map != null;
		}

		public override bool Execute(OutputStream output)
		{
			DataTable input = this.Inputs[0].Value as DataTable;
			if (input == null)
			{
				this.ErrorDescription = "Inputs/Outputs are invalid";
				return false;
			}
			UpdateColumnMap(this._columnMap, input, true);

			ArrayList rows = new ArrayList();
			this.BeginProcessing(input.Rows.Count);
			foreach (DataRow row in input.Rows)
			{
				if (this.StopProcessing)
					break;
				if (!this._columnMap.Execute(row, null))
				{
					this.ErrorDescription = "Row " + (rows.Count + 1) + ": " + this._columnMap.ErrorDescription;
					this.EndProcessing();
					return false;
				}
				object[] values = new object[this._columnMap.Outputs.Count];
				for (int i = 0; i < values.Length; i++)
					values[i] = this._columnMap.Outputs[i].Value ?? DBNull.Value;
				rows.Add(values);
				this.UpdateProcessing();
			}

			// A column takes the type of its values; with none, that of the input column of its
			// name, or text. Values of several types make an object column.
			DataTable table = new DataTable(input.TableName);
			for (int i = 0; i < this._columnMap.Outputs.Count; i++)
			{
				string name = this._columnMap.Outputs[i].Name;
				Type type = null;
				foreach (object[] values in rows)
				{
					if (values[i] != DBNull.Value)
						type = type == null || type == values[i].GetType() ? values[i].GetType() : typeof(object);
				}
				table.Columns.Add(name, type ?? (input.Columns.Contains(name) ? input.Columns[name].DataType : typeof(string)));
			}
			foreach (object[] values in rows)
				table.Rows.Add(values);
			this.Outputs[0].Value = table;
			this.EndProcessing();

			if (output != null)
				output.WriteLine(this.ObjectsProcessed + " rows transformed.");
			return true;
		}

		/// <summary>
		/// Gives the column map an input for each new column of the table. With passThrough, a map
		/// without outputs gets one per input, linked to it, so the step first copies its table.
		/// </summary>
		internal static void UpdateColumnMap(Map map, DataTable table, bool passThrough)
		{
			map.UpdateInputs(table);
			if (!passThrough || map.Outputs.Count > 0)
				return;
			foreach (MapInput input in map.Inputs)
			{
				MapOutput output = map.Outputs.Add(new MapOutput(input.Name));
				output.Location = new Point(400, input.Location.Y);
				map.Links.Add(new Link(input, output));
			}
		}

		/// <summary>
		/// Edits a copy of a step's column map in a dialog: the map editor, the column functions to
		/// add and, for a transform, a box to add an output column. Returns a copy of the edited map
		/// when the user presses OK (the editor's nodes stay attached to the edited one), otherwise null.
		/// </summary>
		internal static Map EditColumnMap(TableFunction step, Map columnMap, bool transform)
		{
			Map map = Copy(columnMap);
			if (step.Inputs[0].Value is DataTable)
				UpdateColumnMap(map, (DataTable)step.Inputs[0].Value, transform);

			MapEdit edit = new MapEdit();
			edit.Dock = DockStyle.Fill;
			edit.Map = map;
			ComboBox functions = new ComboBox();
			functions.DropDownStyle = ComboBoxStyle.DropDownList;
			ArrayList types = new ArrayList();
			foreach (AddIn addIn in AddIns)
			{
				if ((transform ? typeof(TransformFunction) : typeof(ValidateFunction)).IsAssignableFrom(addIn.Type))
				{
					functions.Items.Add(addIn.Name);
					types.Add(addIn.Type);
				}
			}
			if (functions.Items.Count > 0)
				functions.SelectedIndex = 0;
			TextBox column = new TextBox();
			Button ok = NewButton("OK", null);
			Button cancel = NewButton("Cancel", null);
			ok.DialogResult = DialogResult.OK;
			cancel.DialogResult = DialogResult.Cancel;

			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.AutoSize = true;
			buttons.Controls.Add(functions);
			buttons.Controls.Add(NewButton("Add", delegate
			{
				if (functions.SelectedIndex >= 0)
					edit.AddFunction((Function)Activator.CreateInstance((Type)types[functions.SelectedIndex]), new Point(200, 10 + 40 * map.Functions.Count));
			}));
			buttons.Controls.Add(NewButton("Delete", delegate { edit.DeleteSelection(); }));
			if (transform)
			{
				buttons.Controls.Add(column);
				buttons.Controls.Add(NewButton("Add Column", delegate
				{
					if (column.Text != string.Empty)
						map.Outputs.Add(new MapOutput(column.Text)).Location = new Point(400, 10 + 40 * (map.Outputs.Count - 1));
				}));
			}
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);

			DataSlaveForm form = new DataSlaveForm();
			form.Text = step.Name + " Properties";
			form.Size = new Size(760, 520);
			form.Controls.Add(edit);
			form.Controls.Add(buttons);
			form.AcceptButton = ok;
			form.CancelButton = cancel;
			bool accepted = form.ShowDialog() == DialogResult.OK;
			form.Dispose();
			return accepted ? Copy(map) : null;
		}

		private static Map Copy(Map map)
		{
			XmlDocument document = new XmlDocument();
			map.SaveToXmlNode(document.AppendChild(document.CreateElement("Map")));
			Map copy = new Map();
			copy.LoadFromXmlNode(document.DocumentElement);
			return copy;
		}

		private static Button NewButton(string text, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			if (click != null)
				button.Click += click;
			return button;
		}

		// Xml routines
		public override void SaveToXmlNode(XmlNode node)
		{
			base.SaveToXmlNode(node);
			this._columnMap.SaveToXmlNode(node.AppendChild(node.OwnerDocument.CreateElement("ColumnMap")));
		}

		public override void LoadFromXmlNode(XmlNode node)
		{
			base.LoadFromXmlNode(node);
			Map map = new Map();
			map.LoadFromXmlNode(node.SelectSingleNode("ColumnMap"));
			this.ColumnMap = map;
		}
	}
}
