using System;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Text;

using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.Extensibility;
using Runtime = Vallerio.DataSlave.Runtime;
using UI = Vallerio.DataSlave.UI;

using Vallerio.DataSlave.TableFunctions.TextFile;


namespace Vallerio.DataSlave.TableFunctions.TextFile
{
	/// <summary>
	/// Table function that writes records to a text file.
	/// </summary>
	public class TextWrite : ExportTableFunction, IAddIn
	{

		#region Fields

		private static int		_iconIndex;

		#endregion


		#region Constructor and Destructor

		static TextWrite()
		{
			// The resource name is made from the namespace, the base name and a suffix that
			// depends on the OS version, so the embedded icon file has to keep matching that name.
			String resourceName = "Vallerio.DataSlave.TableFunctions.TextFile.text_write" + (Runtime.IconCache.IsXPorLater ? "_xp.ico" : ".ico");
			
			Icon small = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName), 16, 16);
			Icon medium = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName), 32, 32);
			Icon large = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName), 48, 48);
		
			_iconIndex = Runtime.IconCache.AddIcons(small, medium, large);
		}


		public TextWrite()
		{
			base.Properties = new TextWriteProperties();
			base.Inputs.Add( new FunctionInput("Records To Save", "Records to be saved to the Text File.", true) );
			base.IconIndex = _iconIndex;
		}

		#endregion


		#region IAddInImplementation implementation

		/// <summary>
		/// Return the unique Guid for this add-in.
		/// </summary>
		public Guid AddInGuid => new Guid("{94DD4DB6-552D-41d9-A1BE-3585E43B0581}");

		/// <summary>
		/// Return the name of this add-in.
		/// </summary>
		public string AddInName => "Write Text File";

		/// <summary>
		/// Return the description of this add-in.
		/// </summary>
		public string AddInDescription => "Writes records to a Text File.";

		/// <summary>
		/// Return the author of this add-in.
		/// </summary>
		public string AddInAuthor => "Vallerio Software Ltd.";

		/// <summary>
		/// Return the version of this add-in.
		/// </summary>
		public string AddInVersion
		{
			get
			{
				Version version = Assembly.GetExecutingAssembly().GetName().Version;
				return version.Major.ToString() + "." + version.Minor.ToString();
			}
		}

		/// <summary>
		/// Return the help keyword to be used when help is invoked for this function type in the Mapping Editor
		/// </summary>
		public override string HelpKeyword => "Using_DB\\UD_Write_File.htm";

		#endregion
	
		#region Function implementation

		/// <summary>
		/// Show this function's property page.
		/// This function is blocking. It must return TRUE if the user accepted the changes
		/// or FALSE if they cancelled.
		/// </summary>
		protected override bool ShowPropertyPage()
		{
			bool accepted = false;
			TextWritePropertiesWizard form = new TextWritePropertiesWizard();
			
			form.Text = Name + " Properties";
			// The schema is refreshed before cloning, so the wizard gets column names and widths
			// that match the current input.
			UpdateSchema();
			// The wizard edits a copy, and the copy replaces the stored settings only when the
			// user presses OK.
			form.Properties = Properties.Clone();
			form.Source = Inputs[0].Value;
			if (form.ShowDialog() == DialogResult.OK)
			{
				Properties = form.Properties as Properties;
				accepted = true;
			}

			form.Dispose();
			return accepted;
		}

		/// <summary>
		/// Invoke this function.
		/// This function may be called multiple times, especially if it is within an iterative
		/// Transformation.
		/// This function is not run on its own thread.
		/// 
		/// If there is a problem assign a brief description to the ErrorDescription property
		/// and return FALSE.
		/// </summary>
		public override bool Execute(OutputStream output)
		{
			bool success = true;
			TextWriteProperties props = Properties as TextWriteProperties;
			
			try
			{
				// A missing filename returns before BeginProcessing, but the outer finally still
				// calls EndProcessing and writes the record count.
				if (props.Filename == "")
				{
					ErrorDescription = "No filename specified";
					return false;
				}

				if (Inputs.Count < 1)
				{
					ErrorDescription = "Inputs/Outputs are invalid";
					success = false;
				}
				else
				{
					UpdateSchema();
					DataTable data = Inputs[0].Value as DataTable;
					
					BeginProcessing(data.Rows.Count);

					// The length is measured before the writer opens the file, because opening it
					// without append truncates it to zero.
					long existingFileLength = 0;

					if (File.Exists(props.Filename))
					{
						FileInfo info = new FileInfo(props.Filename);
						existingFileLength = info.Length;
					}

					bool append = props.Append;

					if (!append)
					{
						// In a batched run every cycle after the first appends, so later cycles
						// add to the file the first cycle wrote even when Append is off.
						append = Parent.BatchCycle > 1;
					}

					StreamWriter file = new StreamWriter(props.Filename, append, Helper.GetEncoding(props.Encoding));
					
					try
					{
						if (props.FileType == FileTypes.Delimited && props.FirstRowHeaders)
						{
							// The header is written only when the file is recreated or was empty
							// beforehand, so appending to a file that already has content never
							// adds a second header row.
							if (!append || existingFileLength == 0)
							{
								file.Write(Helper.CSVCreateHeader(data, props));
								file.Write(Helper.GetRecordSeparator(props.RecordSeparator));
							}
						}

						foreach (DataRow row in data.Rows)
						{
							// A stop request ends the loop after the last whole record, so rows
							// written before it stay in the file.
							if (StopProcessing)
							{
								break;
							}

							file.Write(Helper.FormatRow(row, props));
							file.Write(Helper.GetRecordSeparator(props.RecordSeparator));

							UpdateProcessing();
						}
					}
					finally
					{
						// Disposing the writer flushes the buffered text and closes the file even
						// when formatting a row throws.
						if (file != null) file.Dispose();
					}
				}
			}
			catch (Exception e)
			{
				success = false;
				ErrorDescription = e.Message;
			}
			finally
			{
				// This runs on every path, including failures, so the progress state is always
				// closed and a count is always reported.
				EndProcessing();
				if (output != null)
				{
					output.WriteLine(ObjectsProcessed + " records written.");
				}
			}

			return success;
		}

		/// <summary>
		/// Work out a schema that can be used for writing fixed files.
		/// </summary>
		private void UpdateSchema()
		{
			TextWriteProperties props = Properties as TextWriteProperties;

			// If there are no inputs then clear the schema
			if ((Inputs.Count == 0) || (Inputs[0].Value == null))
			{
				props.Schema.Columns.Clear();
				return;
			}

			DataTable info = Inputs[0].Value as DataTable;

			// If the number of columns in the properties schema matches the number of columns in the
			// new schema, then don't alter the existing schema column sizes, but update names.
			if (props.Schema.Columns.Count == info.Columns.Count)
			{
				for (int i = 0; i < info.Columns.Count; i++)
				{
					props.Schema.Columns[i].Name = info.Columns[i].ColumnName;
				}
			}
			else
			{
				props.Schema.Columns.Clear();

				int maxLength;
				int i;
				string value;
				foreach (DataColumn column in info.Columns)
				{
					maxLength = 0;
					
					if (column.DataType == typeof(DateTime))
					{
						// A date column's width comes from formatting one sample date, not from
						// the row data. The sample uses two-digit day and hour values, so with the
						// default format every date gives 17 characters.
						maxLength = new DateTime(2000, 9, 30, 23, 59, 59).ToString(props.DateFormat).Length;
					}
					else
					{
						// For other columns the width is the longest ToString value in the current
						// input, so a column whose values are all empty strings gets width 0.
						for (i = 0; i < info.Rows.Count; i++)
						{
							value = info.Rows[i][column].ToString();
							if (value.Length > maxLength) maxLength = value.Length;
						}
					}

					props.Schema.Columns.Add(new SchemaColumn(column.ColumnName, typeof(String), maxLength));
				}
			}
		}

		/// <summary>
		/// Return a schema to be transferred to an output if this is an Input/Output function.
		/// 
		/// If this function returns NULL then a schema will be auto-generated from any data
		/// that passes through it. If this function has no outputs then it isn't required.
		/// </summary>
		public override SchemaTable GetSchema()
		{
			TextWriteProperties props = Properties as TextWriteProperties;

			if (props.FileType == FileTypes.Fixed)
			{
				return props.Schema;
			}
			else
			{
				return null;
			}
		}

		#endregion
	}
}
