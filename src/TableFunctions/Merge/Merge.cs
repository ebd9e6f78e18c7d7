/*
 * Merges the DataTables on this function's inputs into one output table. Execute makes two passes.
 * The first builds the output schema as the union of input columns by name, rejecting a shared
 * name with a different data type. It takes the primary key from the first input that has one and
 * sums row counts for progress. The second pass copies rows, updating an existing output row when
 * its key matches and loading a new row otherwise. The static constructor registers the icons
 * once, and every instance reuses that index.
 */
namespace Vallerio.DataSlave.TableFunctions.Merge
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Reflection;
	using Vallerio.DataSlave.Common;
	using static Vallerio.DataSlave.Runtime;
	using Vallerio.DataSlave.Mapping;
	using Vallerio.DataSlave.Extensibility;

	public class Merge : TableFunction, IAddIn  
	{
		#region User Definition

		private static int _iconIndex;

		static Merge() 
		{
			// The XP icon variant is chosen when IconCache.IsXPorLater is true; sizes 16, 32 and
			// 48 are all read from that same embedded resource.
			string resourcePath = "Vallerio.DataSlave.TableFunctions.Merge.merge" + (IconCache.IsXPorLater ? "_xp.ico" : ".ico");
			System.Drawing.Icon icon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcePath), 16, 16);
			System.Drawing.Icon largeIcon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcePath), 32, 32);
			System.Drawing.Icon hugeIcon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcePath), 48, 48);
			_iconIndex = IconCache.AddIcons(icon, largeIcon, hugeIcon);
		}
		
		public Guid AddInGuid 
		{
			get 
			{
				return new Guid("{8E7B360B-5C5A-4879-8704-D9668F4BE5F6}");
			}
		}
		
		public string AddInName 
		{
			get 
			{
				return "Merge";
			}
		}
		
		public string AddInDescription 
		{
			get 
			{
				return "Merges two or more tables together.";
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
				Version version = Assembly.GetExecutingAssembly().GetName().Version;
				return version.Major + "." + version.Minor;
			}
		}
		
		public Merge() 
		{
			AllowMultipleInputs("Input", "Table containing records to be merged.");
			Outputs.Add(new FunctionOutput("Output", "Records formed by the merger of input tables."));
			Outputs[0].Value = new DataTable();
			IconIndex = _iconIndex;
		}
		
		public override string HelpKeyword
		{
			get
			{
				return @"Using_DB\UD_Merge.htm";
			}
		}

		public override bool CanExecute
		{
			get
			{
				// Unlinked inputs are ignored, so only a linked input still lacking a value blocks
				// execution.
				foreach (FunctionInput input in Inputs)
				{
					if (input.IsLinked && input.Value == null)
					{
						return false;
					}
				}
				return true;
			}
		}

		public override bool Execute(OutputStream output)
		{
			bool success = true;
			DataTable inputTable = null;
			DataTable outputTable = null;

			try
			{
				// Check Inputs and Outputs	
				if (Inputs.Count <= 0 || !(Inputs[0].Value is DataTable) || 
					Outputs.Count < 1 )
				{
					ErrorDescription = "Inputs/Outputs are invalid";
					return false;
				}

				// Precalculate total number of rows
				int totalRows = 0;
				
				outputTable = new DataTable(Outputs[0].Name);
				foreach (FunctionInput input in Inputs)
				{
					if (input.Value is DataTable)
					{
						inputTable = (DataTable)input.Value;
						foreach (DataColumn c in inputTable.Columns)
						{
							// The first input to introduce a column name fixes its data type for
							// all later inputs.
							if (outputTable.Columns.Contains(c.ColumnName))
							{
								if (outputTable.Columns[c.ColumnName].DataType != c.DataType)
								{
									ErrorDescription = string.Format("{0} contains an incompatible schema. Please check data" +
										" type of column '{1}'.", input.Name, c.ColumnName);
									return false;
								}
							}
							else
							{
								outputTable.Columns.Add(DataHelper.CopyColumn(c));
							}
						}
                    
						// Adjust primary key (first only)
						if (outputTable.PrimaryKey.Length == 0 && inputTable.PrimaryKey.Length > 0)
						{
							// Key columns are looked up by name in the output table's own columns,
							// because a DataTable key must reference that table's columns.
							DataColumn[] primaryKey = new DataColumn[inputTable.PrimaryKey.Length];
							for (int i = 0 ; i < inputTable.PrimaryKey.Length ; i++)
							{
								primaryKey[i] = outputTable.Columns[inputTable.PrimaryKey[i].ColumnName];
							}
							outputTable.PrimaryKey = primaryKey;
						}

						totalRows += inputTable.Rows.Count;
					}
				}

				BeginProcessing(totalRows);
				
				foreach (FunctionInput input in Inputs)
				{
					if (input.Value is DataTable)
					{
						inputTable = (DataTable)input.Value;
						outputTable.BeginLoadData();

						foreach (DataRow inputRow in inputTable.Rows)
						{
							// Break leaves only this input's row loop, so each later input stops
							// at its first row.
							if (StopProcessing) break;

							// Try to locate row using primary key.
							bool found = outputTable.PrimaryKey.Length > 0;
							int i = 0;

							object[] primaryKeyValues = new object[outputTable.PrimaryKey.Length];
							foreach (DataColumn c in outputTable.PrimaryKey)
							{
								if (inputTable.Columns.Contains(c.ColumnName))
								{
									primaryKeyValues[i++] = inputRow[c.ColumnName];
								}
								else
								{
									found = false;
									break;
								}
							}
							
							if (found)
							{
								DataRow outputRow = outputTable.Rows.Find(primaryKeyValues);
								if (outputRow == null)
								{
									found = false;
								} 
								else
								{
									// DBNull input values never overwrite. Output {Id=1, Name="A",
									// City=null} merged with input {Id=1, Name=DBNull,
									// City="Oslo"} becomes {1, "A", "Oslo"}.
									foreach (DataColumn c in inputTable.Columns)
									{
										if (outputTable.Columns.Contains(c.ColumnName) && 
											inputRow[c.ColumnName] != DBNull.Value)
										{
											outputRow[c.ColumnName] = inputRow[c.ColumnName];
										}
									}
									outputRow.AcceptChanges();
								}
							}

							if (!found)
							{
								object[] values = new object[outputTable.Columns.Count];
								// Columns this input lacks stay DBNull; IndexOf always finds input
								// columns because the first pass added them all.
								for (i = 0 ; i < values.Length ; i++) values[i] = DBNull.Value;

								foreach (DataColumn c in inputTable.Columns)
								{
									values[outputTable.Columns.IndexOf(c.ColumnName)] = inputRow[c.ColumnName];
								}

								outputTable.LoadDataRow(values, true);
							}

							UpdateProcessing();
						}

						try
						{
							// Constraint violations raised when checks resume become a warning
							// instead of failing the merge.
							outputTable.EndLoadData();
						}
						catch (Exception ex)
						{
							if (output != null) output.WriteLine("Warning: " + ex.Message);
						}
					}
				}
			}
			catch (Exception ex)
			{
				success = false;
				ErrorDescription = ex.Message;
			}
			finally
			{
				// This also runs after an early return, so a failed validation leaves the output
				// null, and a failure mid-merge leaves a partial table.
				Outputs[0].Value = outputTable;
				EndProcessing();
				if (output != null) output.WriteLine(ObjectsProcessed + " rows Merged.");
			}

			return success;
		}

		#endregion
	}
}
