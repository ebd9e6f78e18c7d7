using System;
using System.Xml;

using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.TextFile
{
	/// <summary>
	/// Settings for reading records from a text file.
	/// </summary>
	public class TextReadProperties : Properties
	{
		#region Fields

		private string				_filename = "";
		private string				_encoding = "UTF-8";
		private bool				_multipleFiles;
		private bool				_verticalRecords;
		private bool				_includeFilename;
		private bool				_archiveAfterRead;
		private string				_archiveFolder = "";
		private FileTypes			_fileType = FileTypes.Delimited;
		private string				_fieldDelimiter = ",";
		private string				_textQualifier = "\"";
		private bool				_firstRowHeaders;
		private RecordSeparators	_recordSeparator = RecordSeparators.Windows;
		private SchemaTable			_schema = new SchemaTable();

		#endregion

		#region Accessors

		public string Filename { get { return _filename; } set { if (_filename != value) { _filename = value; OnChanged(); } } }
		public string Encoding { get { return _encoding; } set { if (_encoding != value) { _encoding = value; OnChanged(); } } }

		/// <summary>
		/// Reads every file in the folder of Filename that has its extension, one after another.
		/// </summary>
		public bool MultipleFiles { get { return _multipleFiles; } set { if (_multipleFiles != value) { _multipleFiles = value; OnChanged(); } } }

		/// <summary>
		/// With MultipleFiles, each file is one record and each of its lines the value of one column.
		/// </summary>
		public bool VerticalRecords { get { return _verticalRecords; } set { if (_verticalRecords != value) { _verticalRecords = value; OnChanged(); } } }

		/// <summary>
		/// Adds a "Filename" column holding the file each record came from.
		/// </summary>
		public bool IncludeFilename { get { return _includeFilename; } set { if (_includeFilename != value) { _includeFilename = value; OnChanged(); } } }

		/// <summary>
		/// Moves each file into ArchiveFolder once it has been read to the end.
		/// </summary>
		public bool ArchiveAfterRead { get { return _archiveAfterRead; } set { if (_archiveAfterRead != value) { _archiveAfterRead = value; OnChanged(); } } }
		public string ArchiveFolder { get { return _archiveFolder; } set { if (_archiveFolder != value) { _archiveFolder = value; OnChanged(); } } }
		public FileTypes FileType { get { return _fileType; } set { if (_fileType != value) { _fileType = value; OnChanged(); } } }
		public string FieldDelimiter { get { return _fieldDelimiter; } set { if (_fieldDelimiter != value) { _fieldDelimiter = value; OnChanged(); } } }
		public string TextQualifier { get { return _textQualifier; } set { if (_textQualifier != value) { _textQualifier = value; OnChanged(); } } }
		public bool FirstRowHeaders { get { return _firstRowHeaders; } set { if (_firstRowHeaders != value) { _firstRowHeaders = value; OnChanged(); } } }
		public RecordSeparators RecordSeparator { get { return _recordSeparator; } set { if (_recordSeparator != value) { _recordSeparator = value; OnChanged(); } } }

		/// <summary>
		/// The columns read: names and types, and for fixed width each field's length (-1 for the rest of the line).
		/// </summary>
		public SchemaTable Schema { get { return _schema; } set { if (_schema != value) { _schema = value; OnChanged(); } } }

		#endregion

		#region Properties implementation

		/// <summary>
		/// Flags are written only when set; the delimiter and qualifier go into CDATA so a tab, a
		/// space or an empty qualifier survive.
		/// </summary>
		public override void SaveToXmlNode(XmlNode node)
		{
			Add(node, "Filename", _filename, false);
			Add(node, "Encoding", _encoding, false);
			Add(node, "MultipleFiles", _multipleFiles ? "True" : null, false);
			Add(node, "VerticalRecords", _verticalRecords ? "True" : null, false);
			Add(node, "IncludeFilename", _includeFilename ? "True" : null, false);
			Add(node, "ArchiveAfterRead", _archiveAfterRead ? "True" : null, false);
			Add(node, "ArchiveFolder", _archiveFolder, false);
			Add(node, "FileType", _fileType.ToString(), false);
			Add(node, "FieldDelimiter", _fieldDelimiter, true);
			Add(node, "TextQualifier", _textQualifier, true);
			Add(node, "FirstRowHeaders", _firstRowHeaders ? "True" : null, false);
			Add(node, "RecordSeparator", _recordSeparator.ToString(), false);
			_schema.SaveToXmlNode(node.AppendChild(node.OwnerDocument.CreateElement("Schema")));
		}

		private static void Add(XmlNode node, string name, string value, bool cdata)
		{
			if (value == null)
				return;
			XmlNode newNode = node.AppendChild(node.OwnerDocument.CreateElement(name));
			newNode.AppendChild(cdata ? node.OwnerDocument.CreateCDataSection(value) : (XmlNode)node.OwnerDocument.CreateTextNode(value));
		}

		/// <summary>
		/// Elements that are missing leave the constructor's defaults.
		/// </summary>
		public override void LoadFromXmlNode(XmlNode node)
		{
			_filename = Get(node, "Filename") ?? _filename;
			_encoding = Get(node, "Encoding") ?? _encoding;
			_multipleFiles = Get(node, "MultipleFiles") != null;
			_verticalRecords = Get(node, "VerticalRecords") != null;
			_includeFilename = Get(node, "IncludeFilename") != null;
			_archiveAfterRead = Get(node, "ArchiveAfterRead") != null;
			_archiveFolder = Get(node, "ArchiveFolder") ?? _archiveFolder;
			_fileType = (FileTypes)Enum.Parse(typeof(FileTypes), Get(node, "FileType") ?? _fileType.ToString(), true);
			_fieldDelimiter = Get(node, "FieldDelimiter") ?? _fieldDelimiter;
			_textQualifier = Get(node, "TextQualifier") ?? _textQualifier;
			_firstRowHeaders = Get(node, "FirstRowHeaders") != null;
			_recordSeparator = (RecordSeparators)Enum.Parse(typeof(RecordSeparators), Get(node, "RecordSeparator") ?? _recordSeparator.ToString(), true);
			XmlNode schemaNode = node.SelectSingleNode("Schema");
			if (schemaNode != null)
				_schema.LoadFromXmlNode(schemaNode);
		}

		private static string Get(XmlNode node, string name)
		{
			XmlNode found = node.SelectSingleNode(name);
			return found == null ? null : found.InnerText;
		}

		/// <summary>
		/// A copy made through the XML form, so edits in the wizard cannot reach the original.
		/// </summary>
		public override Properties Clone()
		{
			XmlDocument document = new XmlDocument();
			XmlNode node = document.AppendChild(document.CreateElement("Properties"));
			SaveToXmlNode(node);
			TextReadProperties clone = new TextReadProperties();
			clone.LoadFromXmlNode(node);
			return clone;
		}

		#endregion
	}
}
