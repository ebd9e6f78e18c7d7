using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.MapEditor;
using Runtime = Vallerio.DataSlave.Runtime;

namespace Vallerio.DataSlave.TableFunctions.TextFile
{
	/// <summary>
	/// Table function that reads records from a delimited or fixed width text file, or from all
	/// similar files of its folder, batch by batch.
	/// </summary>
	public class TextRead : BatchImportTableFunction, IAddIn
	{
		#region Fields

		private static int		_iconIndex;
		private string[]		_files;
		private int				_fileIndex;
		private StreamReader	_reader;
		private List<string>	_readFiles;

		#endregion

		#region Constructor and Destructor

		static TextRead()
		{
			String resourceName = "Vallerio.DataSlave.TableFunctions.TextFile.text_read" + (Runtime.IconCache.IsXPorLater ? "_xp.ico" : ".ico");

			Icon small = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName), 16, 16);
			Icon medium = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName), 32, 32);
			Icon large = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName), 48, 48);

			_iconIndex = Runtime.IconCache.AddIcons(small, medium, large);
		}

		public TextRead()
		{
			base.Properties = new TextReadProperties();
			base.Outputs.Add(new FunctionOutput("Records Read", "Records read from the Text File."));
			base.IconIndex = _iconIndex;
		}

		#endregion

		#region IAddInImplementation implementation

		public Guid AddInGuid => new Guid("{D20A619E-BDE6-4D9B-8337-8DB824404833}");
		public string AddInName => "Read Text File";
		public string AddInDescription => "Reads records from a Text File.";
		public string AddInAuthor => "Vallerio Software Ltd.";

		public string AddInVersion
		{
			get
			{
				Version version = Assembly.GetExecutingAssembly().GetName().Version;
				return version.Major.ToString() + "." + version.Minor.ToString();
			}
		}

		public override string HelpKeyword => "Using_DB\\UD_Read_File.htm";

		#endregion

		#region Function implementation

		/// <summary>
		/// The wizard edits a copy, which replaces the settings only when the user presses OK.
		/// </summary>
		protected override bool ShowPropertyPage()
		{
			bool accepted = false;
			TextReadPropertiesWizard form = new TextReadPropertiesWizard();
			form.Text = Name + " Properties";
			form.Properties = Properties.Clone();
			if (form.ShowDialog() == DialogResult.OK)
			{
				Properties = form.Properties as Properties;
				accepted = true;
			}
			form.Dispose();
			return accepted;
		}

		public override bool Execute(OutputStream output)
		{
			BatchStart(output);
			bool result = BatchExecute(0, output);
			BatchEnd(output);
			return result;
		}

		public override void BatchStart(OutputStream output)
		{
			base.BatchStart(output);
			_files = null;
			_fileIndex = -1;
			_readFiles = new List<string>();
			BeginProcessing();
		}

		/// <summary>
		/// Reads up to batchSize records (0 for all) into a new table on the output, moving on to
		/// the next file at the end of each one; BatchDataExhausted is set when no file is left.
		/// Blank lines hold no record. Fields are stored as the schema's types, empty ones as null.
		/// </summary>
		public override bool BatchExecute(int batchSize, OutputStream output)
		{
			bool success = true;
			TextReadProperties props = Properties as TextReadProperties;
			bool vertical = props.MultipleFiles && props.VerticalRecords;
			int count = 0;

			try
			{
				if (props.Filename == "")
				{
					ErrorDescription = "No filename specified";
					return false;
				}

				if (_files == null)
				{
					_files = props.MultipleFiles ? Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(props.Filename)), "*" + Path.GetExtension(props.Filename)) : new string[] { props.Filename };
					Array.Sort(_files);
				}

				DataTable table = DataHelper.CreateTable(props.Schema, "RecordsRead");
				if (props.IncludeFilename)
					table.Columns.Add("Filename", typeof(string));

				while ((batchSize == 0 || count < batchSize) && !StopProcessing)
				{
					if (_reader == null)
					{
						if (++_fileIndex >= _files.Length)
						{
							BatchDataExhausted = true;
							break;
						}
						_reader = new StreamReader(_files[_fileIndex], Helper.GetEncoding(props.Encoding), true);
						if (props.FileType == FileTypes.Delimited && props.FirstRowHeaders && !vertical)
							Helper.ReadNextRecord(_reader, props);
					}

					string record = Helper.ReadNextRecord(_reader, props);
					if (vertical)
					{
						// the whole file is one record, a line per column
						List<string> lines = new List<string>();
						for (; record != null; record = Helper.ReadNextRecord(_reader, props))
							lines.Add(record);
						AddRow(table, lines.ToArray(), props);
						count++;
					}
					else if (record != null)
					{
						if (record.Length > 0)
						{
							AddRow(table, props.FileType == FileTypes.Delimited ? Helper.GetFields(record, props) : GetFixedFields(record, props.Schema), props);
							count++;
						}
						continue;
					}

					_reader.Close();
					_reader = null;
					_readFiles.Add(_files[_fileIndex]);
				}

				Outputs[0].Value = table;
			}
			catch (Exception e)
			{
				success = false;
				ErrorDescription = e.Message;
			}
			finally
			{
				BatchRecordsRead = ObjectsProcessed;
				if (output != null)
					output.WriteLine(count + " records read.");
			}
			return success;
		}

		private void AddRow(DataTable table, string[] fields, TextReadProperties props)
		{
			object[] values = new object[table.Columns.Count];
			for (int i = 0; i < props.Schema.Columns.Count; i++)
				values[i] = i < fields.Length && (fields[i] != "" || table.Columns[i].DataType == typeof(string)) ? fields[i] : (object)DBNull.Value;
			if (props.IncludeFilename)
				values[values.Length - 1] = _files[_fileIndex];
			table.Rows.Add(values);
			UpdateProcessing();
		}

		/// <summary>
		/// Cuts a line into the schema's field lengths, a length of -1 taking the rest of the line;
		/// trailing blanks are dropped.
		/// </summary>
		private static string[] GetFixedFields(string record, SchemaTable schema)
		{
			string[] fields = new string[schema.Columns.Count];
			int start = 0;
			for (int i = 0; i < fields.Length; i++)
			{
				int length = schema.Columns[i].Length < 0 ? record.Length : schema.Columns[i].Length;
				fields[i] = start < record.Length ? record.Substring(start, Math.Min(length, record.Length - start)).TrimEnd() : "";
				start += length;
			}
			return fields;
		}

		/// <summary>
		/// Closes the file and, with ArchiveAfterRead, moves the files read to the end into the
		/// archive folder. That is skipped outside a map (the wizards' previews) and when in trial
		/// mode, as an unvalidated licence is.
		/// </summary>
		public override int BatchEnd(OutputStream output)
		{
			base.BatchEnd(output);
			if (_reader != null)
				_reader.Close();
			_reader = null;
			EndProcessing();

			TextReadProperties props = Properties as TextReadProperties;
			if (props.ArchiveAfterRead && Parent != null && _readFiles.Count > 0)
			{
				try
				{
					if (LicenseInformation.License.IsTrial)
						throw new Exception("skipped when in Trial Mode");
					foreach (string file in _readFiles)
					{
						string target = Path.Combine(props.ArchiveFolder, Path.GetFileName(file));
						if (File.Exists(target))
							File.Delete(target);
						File.Move(file, target);
					}
				}
				catch (Exception e)
				{
					if (output != null)
						output.WriteLine("Archive: " + e.Message);
				}
			}
			return BatchRecordsRead;
		}

		#endregion
	}
}
