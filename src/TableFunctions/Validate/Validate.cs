/*
 * Runs a column map over every row of the input table and sorts the rows by what the map's
 * validate functions return. The constructor declares the Valid output before the Invalid one, and
 * Execute relies on that order when it fills Outputs[0] and Outputs[1]. Every map reaches the step
 * through the ColumnMap setter, from the constructor, the property page and LoadFromXmlNode alike,
 * while SaveToXmlNode stores the map under a ColumnMap child element.
 */
using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Xml;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using static Vallerio.DataSlave.Runtime;

namespace Vallerio.DataSlave.TableFunctions.Validate
{
	/// <summary>
	/// Table step that checks every row with the validate functions of its column map, whose
	/// inputs are the columns of the input table. Rows every function passes go to "Valid"; the
	/// others go to "Invalid", with the functions' reasons in an added "Reason" column.
	/// </summary>
	public partial class Validate : TableFunction, IAddIn
	{
		// Private variables
		private static int _iconIndex;
		private Map _columnMap;

		// Construction
		static Validate()
		{
			string resource = "Vallerio.DataSlave.TableFunctions.Validate.validate" + (IconCache.IsXPorLater ? "_xp.ico" : ".ico");
			Assembly assembly = Assembly.GetExecutingAssembly();
			// The static constructor runs once per process, so the icon is registered once and all
			// instances share its index.
			_iconIndex = IconCache.AddIcons(
				new Icon(assembly.GetManifestResourceStream(resource), 16, 16),
				new Icon(assembly.GetManifestResourceStream(resource), 32, 32),
				new Icon(assembly.GetManifestResourceStream(resource), 48, 48));
		}

		public Validate()
		{
			this.Inputs.Add(new FunctionInput("Input", "Table to be validated.", true));
			this.Outputs.Add(new FunctionOutput("Valid", "Records that passed validation.", (int)Icons.TablePassed));
			this.Outputs.Add(new FunctionOutput("Invalid", "Records that failed validation, with the reason.", (int)Icons.TableFailed));
			this.IconIndex = _iconIndex;
			this.ColumnMap = new Map();
		}

		// IAddIn members
		public Guid AddInGuid { get { return new Guid("{A3D95F08-1C6E-4B72-8E4D-6F0B9C2A7E53}"); } }
		public string AddInName { get { return "Validate"; } }
		public string AddInDescription { get { return "Separates valid from invalid records with validate functions."; } }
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
		public override string Category { get { return "Validate"; } }
		public override string HelpKeyword { get { return @"Reference\Validate\Validate.htm"; } }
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
				// The value must not be null, since setting its Owner would then throw.
				this._columnMap.Owner = this;
				this.OnChanged();
			}
		}

		// Public methods
		protected override bool ShowPropertyPage()
		{
			Map map = Transform.Transform.EditColumnMap(this, this._columnMap, false);
			// A null result from the editor keeps the current map and reports no change.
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
			Transform.Transform.UpdateColumnMap(this._columnMap, input, false);

			// Clone copies the columns but no rows, so a row's ItemArray fits valid as it is,
			// while invalid has one more column at the end.
			DataTable valid = input.Clone();
			DataTable invalid = input.Clone();
			invalid.Columns.Add("Reason", typeof(string));
			this.BeginProcessing(input.Rows.Count);
			foreach (DataRow row in input.Rows)
			{
				// Stopping keeps the rows checked so far; both outputs are still set and Execute
				// returns true.
				if (this.StopProcessing)
					break;
				// A failing map ends the whole step and leaves the outputs untouched; the row
				// number given is ObjectsProcessed plus one.
				if (!this._columnMap.Execute(row, null))
				{
					this.ErrorDescription = "Row " + (this.ObjectsProcessed + 1) + ": " + this._columnMap.ErrorDescription;
					this.EndProcessing();
					return false;
				}
				bool isValid = true;
				string reason = string.Empty;
				foreach (Function function in this._columnMap.Functions)
				{
					// Only a boxed false marks failure, so a null or non-boolean output passes and
					// other function kinds are ignored; two failures with reasons "Empty" and "Too
					// long" give "Empty; Too long".
					if (function is ValidateFunction && false.Equals(function.Outputs[0].Value))
					{
						isValid = false;
						reason += (reason.Length > 0 ? "; " : string.Empty) + ((ValidateFunction)function).InvalidReason;
					}
				}
				if (isValid)
					valid.Rows.Add(row.ItemArray);
				else
				{
					object[] values = new object[row.ItemArray.Length + 1];
					row.ItemArray.CopyTo(values, 0);
					// Reason goes last, matching the column added after the clone.
					values[values.Length - 1] = reason;
					invalid.Rows.Add(values);
				}
				this.UpdateProcessing();
			}
			this.Outputs[0].Value = valid;
			this.Outputs[1].Value = invalid;
			this.EndProcessing();

			if (output != null)
				output.WriteLine(valid.Rows.Count + " rows valid, " + invalid.Rows.Count + " rows invalid.");
			return true;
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
