using System;
using System.Text;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.Common;
using static Vallerio.DataSlave.Runtime;

namespace Vallerio.DataSlave.TableFunctions.Deduplication
{
	public class Deduplication : TableFunction, IAddIn, IRowDisposition
	{

		#region Constructor

		// the icon index for this function
		private static int _iconIndex;

		// static constructor will execute once when this class (or subclasses are loaded)
		// allows us to add some icons to the global icon cache in DataSlave
		static Deduplication()
		{
			// The icon resource name depends on the OS check, so both the "_xp.ico" and ".ico"
			// variants must stay embedded in the assembly.
			string iconResource = "Vallerio.DataSlave.TableFunctions.Deduplication.deduplication" + (IconCache.IsXPorLater ? "_xp.ico" : ".ico");
			Icon icon16x16 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconResource), 16, 16);
			Icon icon32x32 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconResource), 32, 32);
			Icon icon48x48 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconResource), 48, 48);
			// This runs once per type load, so every instance shares one icon index.
			_iconIndex = IconCache.AddIcons(icon16x16, icon32x32, icon48x48);
		}


		public Deduplication() : base()
		{
			// add the source input
			this.Inputs.Add(new FunctionInput("Source", "Source data that duplicates are to be filtered.", true));

			// add the reference input
			this.Inputs.Add(new FunctionInput("Reference", "Reference data that source data will be compared against.", true, (int)Icons.TableSearch));

			// add the unique output
			this.Outputs.Add(new FunctionOutput("Unique", "Records that are not duplicates.", (int)Icons.Table));

			// add the duplicate output
			this.Outputs.Add(new FunctionOutput("Duplicate", "Records that are duplicates.", (int)Icons.Tables));
		
			this.Properties = new DeduplicationProperties();

			this.IconIndex = _iconIndex;

			_dispositionManager = new DispositionManager();
			// Index 0 is the default and runs normal matching; ids 1 and 2 are checked by number
			// in Execute, so they must stay in step with it.
			_dispositions = new Disposition[3];
			_dispositions[0] = Disposition.Default;
			_dispositions[1] = new Disposition(1, (int)Icons.Pass2, "Unique", "The record/s is always considered unique.");
			_dispositions[2] = new Disposition(2, (int)Icons.Warning, "Duplicate", "The record/s is always considered a duplicate.");
		}

		#endregion Constructor

		#region IAddIn Members

		public Guid AddInGuid
		{
			// The Vallerio.DataSlave.TableFunctions.Deduplication Guid
			get { return new Guid("{07984A08-C47B-48bb-87A3-068F7E66AEEC}"); }
		}

		public string AddInName
		{
			get { return "De-Duplication"; }
		}

		public string AddInDescription
		{
			get { return "Filters out duplicate records from a table."; }
		}

		public string AddInAuthor
		{
			get { return "Vallerio Software Ltd."; }
		}

		public string AddInVersion
		{
			get 
			{ 
				Version version = Assembly.GetExecutingAssembly().GetName().Version;
				return version.Major + "." + version.Minor;
			}
		}

		#endregion

		#region Properties and Methods

		public override bool HasProperties
		{
			get { return true; }
		}

		public override string HelpKeyword
		{
			get { return @"Using_DB\UD_De-Duplicate.htm"; }
		}

		#region ShowPropertyPage

		protected override bool ShowPropertyPage()
		{
			bool accepted = false;
			SchemaTable schema1 = null,
				schema2 = null;

			if (this.Inputs[0].Value is DataTable)
				schema1 = DataHelper.CreateSchema(this.Inputs[0].Value as DataTable);
			if (this.Inputs[1].Value is DataTable)
				schema2 = DataHelper.CreateSchema(this.Inputs[1].Value as DataTable);

			DeduplicationPropertiesWizard wizard = new DeduplicationPropertiesWizard(schema1, schema2);
			wizard.Text = this.Name + " Properties";
			// The wizard edits a clone, so cancelling leaves the current properties untouched.
			wizard.Properties = this.Properties.Clone();

			if (wizard.ShowDialog() == DialogResult.OK)
			{
				this.Properties = wizard.Properties as DeduplicationProperties;
				accepted = true;
			}

			wizard.Dispose();

			return accepted;
		}

		#endregion ShowPropertyPage

		#region Execute

		// Checks for duplicate data and outputs a new table for duplicates and a new table for valid records
		public override bool Execute(OutputStream output)
		{
			bool retVal = true;
			int validRecordCount = 0, duplicateCount = 0;
			DataTable validResults = null;
			DataTable duplicateResults = null;

			DeduplicationProperties properties = (DeduplicationProperties)this.Properties;

			try 
			{
				// Both inputs must hold DataTables and both outputs must exist before any cast
				// below.
				if (this.Inputs.Count < 2 || !(this.Inputs[0].Value is DataTable) || !(Inputs[1].Value is DataTable) || this.Outputs.Count < 2)
				{
					this.ErrorDescription = "Inputs/Outputs are invalid";
					return false;
				}

				if (properties.Columns.Count == 0)
				{
					this.ErrorDescription = "Columns to be matched have not been configured";
					return false;
				}

				// Inputs[1] supplies the rows compared against. Each row of Inputs[0] is
				// classified.
				DataTable referenceTable = this.Inputs[1].Value as DataTable;
				DataTable sourceTable = this.Inputs[0].Value as DataTable;
				int totalrecords = sourceTable.Rows.Count;

				//check that the matched columns exist, and it not, exit function
				for (int i = 0; i < properties.Columns.Count; i++)
				{
					// Item1 names a column in the source table and Item2 a column in the reference
					// table. A missing name on either side stops the run before any output is
					// built.
					if (!sourceTable.Columns.Contains(properties.Columns[i].Item1) || !referenceTable.Columns.Contains(properties.Columns[i].Item2))
					{
						this.ErrorDescription = "Invalid columns to be matched";
						return false;
					}
				}

				this.BeginProcessing(totalrecords);

				string tableName = this.Outputs[0].Name;
				validResults = DataHelper.CreateTable(sourceTable, tableName);

				tableName = this.Outputs[1].Name;
				// Duplicate rows are written with the match text at index 0 and the source values
				// from index 1 on (see the row built below).
				duplicateResults = DataHelper.CreateTable(sourceTable, tableName, new DataColumn("Score", typeof(string)));

				_dispositionManager.SetSchema(sourceTable);

				// these tables load the data manually, begin it here.
				validResults.BeginLoadData();
				duplicateResults.BeginLoadData();

				// create the helper class ahead of time
				TextMatcher matcher = new TextMatcher();
				matcher.InitialsOptimisation = properties.OptimizeForInitials;

				foreach (DataRow sourceRecord in sourceTable.Rows)
				{
					if (this.StopProcessing)
						break;

					bool unique = true;
					StringBuilder matchBuilder = new StringBuilder();
					// 1 forces unique and 2 forces duplicate, both skipping matching. Any other
					// value runs the comparison.
					int disposition = _dispositionManager.GetDisposition(sourceRecord);

					if (disposition == 1)
						unique = true;
					else if (disposition == 2)
						unique = false;
					else
					{
						// find duplicates in the reference table
						foreach (DataRow refRecord in referenceTable.Rows)
						{
							// match value
							float matchScore = 0;
							// This is reset for every reference row, so one reference row's result
							// never carries into the next.
							bool matchFound = false;
							
							// check for self matching
							if (sourceRecord == refRecord)
								matchFound = false;
							else
							{
								// perform matching
								string match1 = String.Empty;
								string match2 = String.Empty;
								// Column pairs are AND-ed: every pair compared must reach the
								// threshold, and the first pair below it ends the check with no
								// match. A pair left out by the MatchNulls test is not compared.
								for (int i = 0; i < properties.Columns.Count; i++)
								{
									// DBNull gives an empty string here, so it counts as empty in
									// the MatchNulls test.
									match1 = sourceRecord[properties.Columns[i].Item1].ToString().Trim();
									match2 = refRecord[properties.Columns[i].Item2].ToString().Trim();

									// check that the match mode
									if ((!String.IsNullOrEmpty(match1) && !String.IsNullOrEmpty(match2)) || properties.MatchNulls)
									{
										matchScore = matcher.Match(match1, match2);
										matchScore = matchScore * 100;	// convert to percentage
										// Convert.ToInt32 rounds to nearest with ties to even. A
										// raw 0.746 becomes 74.6, then 75, and passes a threshold
										// of 75. A raw 0.745 becomes 74.5, then 74, and fails it.
										matchFound = Convert.ToInt32(matchScore) >= properties.MatchScore;
										if (!matchFound)
											break;
									}
								}

								// check for match
								if (matchFound)
								{
									// Every matching reference row adds a line, e.g. "Match:
									// Smith,John (Score 92)". The score shown comes from the last
									// pair compared.
									if (matchBuilder.Length > 0)
										matchBuilder.Append(Environment.NewLine);

									matchBuilder.Append("Match: ");
									string[] refValues = new string[properties.Columns.Count];
									for(int i = 0; i < refValues.Length; i++)
										refValues[i] = refRecord[properties.Columns[i].Item2].ToString().Trim();
									matchBuilder.Append(String.Join(",", refValues));	// add all values in the match cells of the reference table
									matchBuilder.Append(" (Score ");
									matchBuilder.Append(Convert.ToInt32(matchScore).ToString());
									matchBuilder.Append(")");

									unique = false;
								}	// eof match found
							}	// eof compare
						}	// eof loop through reference records		
					}	// eof no disposition set

					if (unique)
					{
						// write valid record
						validResults.LoadDataRow(sourceRecord.ItemArray, true);
						validRecordCount++;
					}
					else
					{
						// write a duplicate
						object[] newArray = new object[duplicateResults.Columns.Count];
						newArray[0] = matchBuilder.ToString();
						// Source values are shifted one place right to leave index 0 for the match
						// text.
						sourceRecord.ItemArray.CopyTo(newArray, 1);
						duplicateResults.LoadDataRow(newArray, true);
						duplicateCount++;
					}

					this.UpdateProcessing();
				}	// eof loop through source records

				// This is a second pass over the duplicates. The first row of each group of equal
				// match-column values moves to the unique output, and the later rows of the group
				// stay as duplicates.
				if (properties.RetainFirstDuplicate)
				{
					// remove additional duplicate records here
					DataTable laterDuplicates = duplicateResults.Clone();
					laterDuplicates.BeginLoadData();

					// Rows marked Deleted stay in the collection, so the indexes i and j keep
					// pointing at the same rows during the pass.
					for (int i = 0; i < duplicateResults.Rows.Count; i++)
					{
						DataRow sourceRow = duplicateResults.Rows[i];

						if (sourceRow.RowState != DataRowState.Deleted)
						{
							object[] sourceValues = sourceRow.ItemArray;
							
							// lets build a new array so I can simple use the datarow load method
							object[] newArray = new object[sourceValues.Length - 1];

							for (int j = 1; j < sourceValues.Length; j++)
								newArray[j-1] = sourceValues[j];

							// copy first instance of data into the valid records table
							validResults.LoadDataRow(newArray, true);
							
							// loop through rest of rows
							for (int j = i + 1; j < duplicateResults.Rows.Count; j++)
							{
								DataRow compareRow = duplicateResults.Rows[j];

								if (compareRow.RowState != DataRowState.Deleted)
								{
									// compare values
									object[] compareValues = compareRow.ItemArray;
									bool matchFound = true;
									for (int k = 0; matchFound && k < properties.Columns.Count; k++)
									{
										// The index comes from the duplicate table, which has the
										// extra column, so it lines up with both ItemArrays.
										int idx = duplicateResults.Columns.IndexOf(properties.Columns[k].Item1);
										if (compareValues[idx].GetHashCode() != sourceValues[idx].GetHashCode())
											matchFound = false;
									}

									// match found, so remove
									if (matchFound)
									{
										laterDuplicates.LoadDataRow(compareRow.ItemArray, true);
										// Deleting marks the row so that later outer iterations
										// skip it and it never starts its own group.
										compareRow.Delete();
									}
								}
							}
						}
					}
					
					// The counts are recomputed because rows moved between outputs.
					duplicateCount = laterDuplicates.Rows.Count;
					validRecordCount = validResults.Rows.Count;
					// Only the rows copied into laterDuplicates remain as duplicates; the first row
					// of each group is left out.
					duplicateResults = laterDuplicates;
				}

				// close this because we dont know the state of data load
				try 
				{
					// A failure when closing the load is only reported as a warning, so outputs
					// built so far are still returned.
					validResults.EndLoadData();
				} 
				catch (Exception ex) 
				{ 
					if (output != null)
						output.WriteLine("Warning: " + ex.Message);
				}

				try 
				{
					duplicateResults.EndLoadData();
				} 
				catch (Exception ex) 
				{ 
					if (output != null)
						output.WriteLine("Warning: " + ex.Message);
				}
			}
			catch(Exception ex)
			{
				retVal = false;
				this.ErrorDescription = ex.Message;
			}
			finally
			{
				// assign results to output parameters
				this.Outputs[0].Value = validResults;
				this.Outputs[1].Value = duplicateResults;

				this.EndProcessing();
		
				if (output != null)
					output.WriteLine(this.ObjectsProcessed + " rows de-duplicated: " + validRecordCount + " Unique, " + duplicateCount + " Duplicates.");
			}

			return retVal;
		}

		#endregion Execute

		/// <summary>
		/// The row dispositions are saved with the function.
		/// </summary>
		public override void SaveToXmlNode(XmlNode node)
		{
			base.SaveToXmlNode(node);
			_dispositionManager.SaveToXmlNode(node.AppendChild(node.OwnerDocument.CreateElement("Dispositions")));
		}

		public override void LoadFromXmlNode(XmlNode node)
		{
			base.LoadFromXmlNode(node);
			XmlNode dispositions = node.SelectSingleNode("Dispositions");
			if (dispositions != null)
				_dispositionManager.LoadFromXmlNode(dispositions);
		}

		#endregion

		#region IRowDisposition Members

		private DispositionManager _dispositionManager;
		private Disposition[] _dispositions;

		public DispositionManager DispositionManager
		{
			get { return _dispositionManager; }
		}

		public int SourceTable
		{
			get { return 0; }
		}

		public Disposition[] Dispositions
		{
			get { return _dispositions; }
		}

		#endregion

	}
}
