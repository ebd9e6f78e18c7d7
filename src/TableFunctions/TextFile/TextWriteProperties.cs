/*
 * Holds the settings of the text-file writer: target filename, append mode, delimited or fixed
 * layout, qualifier, delimiter, record separator, header row, date format, encoding name and a
 * column schema. Each setter calls OnChanged only when the value actually differs. SaveToXmlNode
 * writes one element per setting but skips several that equal their constructor default, and
 * LoadFromXmlNode only overwrites fields whose element is present, so skipped settings come back
 * as those defaults. Clone produces a separate copy, which the writer's property page edits and
 * only puts in place of the original when the user accepts.
 */
using System;
using System.Xml;

using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.TextFile
{
	/// <summary>
	/// Settings for writing records to a text file.
	/// </summary>
	public class TextWriteProperties : Properties
	{
	
		#region Constants

		/// <summary>
		/// Also compared in SaveToXmlNode: a date format equal to this string is not written, and a
		/// load without a DateFormat element keeps it.
		/// </summary>
		private const string	DEFAULT_DATE_FORMAT = "dd/MM/yy HH:mm:ss";

		#endregion


		#region Fields

		private string					_filename;
		private bool					_append;
		private	FileTypes				_fileType;
		private string					_textQualifier;
		private string					_fieldDelimiter;
		private bool					_firstRowHeaders;
		private string					_dateFormat;
		/// <summary>
		/// Column names and widths for fixed-width output; TextWrite renames or rebuilds these
		/// columns from the input table, and GetSchema hands the schema on only for fixed files.
		/// </summary>
		private SchemaTable				_schema;
		private string					_encoding;
		private RecordSeparators		_recordSeparator;

		#endregion


		#region Constructor and Destructor

		/// <summary>
		/// These values are the defaults that the XML save omits and the load falls back on, so
		/// changing one here changes how saved setups lacking that element are read.
		/// </summary>
		public TextWriteProperties()
		{
			_filename = "";
			_append = false;
			_fileType = FileTypes.Delimited;
			_textQualifier = "\"";
			_fieldDelimiter = ",";
			_firstRowHeaders = false;
			_dateFormat = DEFAULT_DATE_FORMAT;
			_schema = new SchemaTable();
			_encoding = "UTF-8";
			_recordSeparator = RecordSeparators.Windows;
		}

		#endregion


		#region Accessors

		public string Filename
		{
			get
			{
				return _filename;
			}
			set
			{
				// Plain string comparison, so assigning the same text again raises no change
				// notification.
				if (_filename != value)
				{
					_filename = value;
					OnChanged();
				}
			}
		}

		public bool Append
		{
			get
			{
				return _append;
			}
			set
			{
				if (_append != value)
				{
					_append = value;
					OnChanged();
				}
			}
		}

		public RecordSeparators RecordSeparator
		{
			get
			{
				return _recordSeparator;
			}
			set
			{
				if (_recordSeparator != value)
				{
					_recordSeparator = value;
					OnChanged();
				}
			}
		}

		public FileTypes FileType
		{
			get
			{
				return _fileType;
			}
			set
			{
				if (_fileType != value)
				{
					_fileType = value;
					OnChanged();
				}
			}
		}

		public string TextQualifier
		{
			get
			{
				return _textQualifier;
			}
			set
			{
				if (_textQualifier != value)
				{
					_textQualifier = value;
					OnChanged();
				}
			}
		}

		public string FieldDelimiter
		{
			get
			{
				return _fieldDelimiter;
			}
			set
			{
				if (_fieldDelimiter != value)
				{
					_fieldDelimiter = value;
					OnChanged();
				}
			}
		}

		public bool FirstRowHeaders
		{
			get
			{
				return _firstRowHeaders;
			}
			set
			{
				if (_firstRowHeaders != value)
				{
					_firstRowHeaders = value;
					OnChanged();
				}
			}
		}

		public string DateFormat
		{
			get
			{
				return _dateFormat;
			}
			set
			{
				if (_dateFormat != value)
				{
					_dateFormat = value;
					OnChanged();
				}
			}
		}

		public SchemaTable Schema
		{
			get
			{
				return _schema;
			}
			set
			{
				// Compared by reference: replacing the schema with an equal but distinct table
				// still calls OnChanged, while editing columns of the current table does not.
				if (_schema != value)
				{
					_schema = value;
					OnChanged();
				}
			}
		}

		public string Encoding
		{
			get
		{
			return _encoding;
		}
			set
			{
				if (_encoding != value)
				{
					_encoding = value;
					OnChanged();
				}
			}
		}

		#endregion


		#region Properties implementation

		/// <summary>
		/// Save our setup to the supplied Xml node.
		/// </summary>
		public override void SaveToXmlNode(XmlNode node)
		{
			// A null or empty filename produces no element, so a later load keeps the
			// constructor's empty string.
			if ((_filename != null) && (_filename != ""))
			{
				XmlNode newNode = node.OwnerDocument.CreateElement("Filename");
				newNode.AppendChild(node.OwnerDocument.CreateTextNode(_filename));
				node.AppendChild(newNode);
			}

			// Only true is stored; the load looks only at whether the element exists, so false is
			// expressed by leaving it out.
			if (_append)
			{
				XmlNode newNode = node.OwnerDocument.CreateElement("Append");
				newNode.AppendChild(node.OwnerDocument.CreateTextNode("True"));
				node.AppendChild(newNode);
			}

			if (_fileType != FileTypes.Delimited)
			{
				XmlNode newNode = node.OwnerDocument.CreateElement("FileType");
				newNode.AppendChild(node.OwnerDocument.CreateTextNode(Enum.GetName(typeof(FileTypes), _fileType)));
				node.AppendChild(newNode);
			}

			// Stored as CDATA so qualifier and delimiter characters such as quotes are kept as
			// written; the load reads them back through the element's first child.
			if (_textQualifier != null)
			{
				XmlNode newNode = node.OwnerDocument.CreateElement("TextQualifier");
				newNode.AppendChild(node.OwnerDocument.CreateCDataSection(_textQualifier));
				node.AppendChild(newNode);
			}

			if (_fieldDelimiter != null)
			{
				XmlNode newNode = node.OwnerDocument.CreateElement("FieldDelimiter");
				newNode.AppendChild(node.OwnerDocument.CreateCDataSection(_fieldDelimiter));
				node.AppendChild(newNode);
			}

			// Enum values are stored by name, and the default Windows separator is omitted; the
			// load parses the name back case-insensitively.
			if (_recordSeparator != RecordSeparators.Windows)
			{
				XmlNode newNode = node.OwnerDocument.CreateElement("RecordSeparator");
				newNode.AppendChild(node.OwnerDocument.CreateTextNode(Enum.GetName(typeof(RecordSeparators), _recordSeparator)));
				node.AppendChild(newNode);
			}

			if (_firstRowHeaders)
			{
				XmlNode newNode = node.OwnerDocument.CreateElement("FirstRowHeaders");
				newNode.AppendChild(node.OwnerDocument.CreateTextNode("True"));
				node.AppendChild(newNode);
			}

			if (_dateFormat != DEFAULT_DATE_FORMAT)
			{
				XmlNode newNode = node.OwnerDocument.CreateElement("DateFormat");
				newNode.AppendChild(node.OwnerDocument.CreateTextNode(_dateFormat));
				node.AppendChild(newNode);
			}

			if (_encoding != null)
			{
				XmlNode newNode = node.OwnerDocument.CreateElement("Encoding");
				newNode.AppendChild(node.OwnerDocument.CreateTextNode(_encoding));
				node.AppendChild(newNode);
			}

			// The schema writes itself into a detached element, which is attached only if it
			// produced children, so an empty schema leaves no Schema element.
			XmlNode schemaNode = node.OwnerDocument.CreateElement("Schema");
			_schema.SaveToXmlNode(schemaNode);
			if (schemaNode.HasChildNodes)
			{
				node.AppendChild(schemaNode);
			}
		}


		/// <summary>
		/// Load our setup from the supplied Xml node.
		/// </summary>
		public override void LoadFromXmlNode(XmlNode node)
		{
			// Fields are assigned directly rather than through the setters, so loading raises no
			// OnChanged.
			XmlNode filenameNode = node.SelectSingleNode("Filename");
			if (filenameNode != null)
			{
				_filename = filenameNode.FirstChild.Value;
			}

			// Any Append element turns appending on, whatever its text; loading onto an object
			// whose Append is already true keeps it true even without the element.
			XmlNode appendNode = node.SelectSingleNode("Append");
			if (appendNode != null)
			{
				_append = true;
			}

			XmlNode fileTypeNode = node.SelectSingleNode("FileType");
			if (fileTypeNode != null)
			{
				// A name that does not parse is ignored and the current file type, normally the
				// Delimited default, is kept.
				try
				{
					_fileType = (FileTypes)Enum.Parse(typeof(FileTypes), fileTypeNode.FirstChild.Value, true);
				}
				catch {}
			}

			XmlNode textQualifierNode = node.SelectSingleNode("TextQualifier");
			if (textQualifierNode != null)
			{
				_textQualifier = textQualifierNode.FirstChild.Value;
			}

			XmlNode fieldDelimiterNode = node.SelectSingleNode("FieldDelimiter");
			if (fieldDelimiterNode != null)
			{
				_fieldDelimiter = fieldDelimiterNode.FirstChild.Value;
			}

			XmlNode recordSeparatorNode = node.SelectSingleNode("RecordSeparator");
			if (recordSeparatorNode != null)
			{
				try
				{
					_recordSeparator = (RecordSeparators)Enum.Parse(typeof(RecordSeparators), recordSeparatorNode.FirstChild.Value, true);
				}
				catch {}
			}

			XmlNode firstRowHeadersNode = node.SelectSingleNode("FirstRowHeaders");
			if (firstRowHeadersNode != null)
			{
				_firstRowHeaders = true;
			}

			XmlNode dateFormatNode = node.SelectSingleNode("DateFormat");
			if (dateFormatNode != null)
			{
				// InnerText reads the element's whole text content, here and for Encoding below,
				// so an empty element gives an empty string.
				_dateFormat = dateFormatNode.InnerText;
			}

			XmlNode encodingNode = node.SelectSingleNode("Encoding");
			if (encodingNode != null)
			{
				_encoding = encodingNode.InnerText;
			}

			// The existing schema object loads the columns in place instead of being replaced.
			XmlNode schemaNode = node.SelectSingleNode("Schema");
			if (schemaNode != null)
			{
				_schema.LoadFromXmlNode(schemaNode);
			}
		}


		/// <summary>
		/// Make a Properties object of the same type as us, and copy our properties to it. Clone
		/// it to the new Properties.
		/// </summary>
		public override Properties Clone()
		{
			// Each value goes through the new object's setter, so OnChanged fires on the copy for
			// every setting that differs from the constructor default.
			TextWriteProperties newProperties = new TextWriteProperties();
			
			newProperties.Filename = _filename;
			newProperties.Append = _append;
			newProperties.FileType = _fileType;
			newProperties.TextQualifier = _textQualifier;
			newProperties.FieldDelimiter = _fieldDelimiter;
			newProperties.RecordSeparator = _recordSeparator;
			newProperties.FirstRowHeaders = _firstRowHeaders;
			newProperties.DateFormat = _dateFormat;
			newProperties.Encoding = _encoding;
			// The schema is cloned rather than shared, so column edits made on the copy, such as
			// in the property page, do not reach this object unless the copy replaces it.
			newProperties.Schema = _schema.Clone();

			return newProperties;
		}

		#endregion

	
	}
}
