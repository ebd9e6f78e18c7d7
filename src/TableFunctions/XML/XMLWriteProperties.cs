/*
 * Holds the settings for one XML export: the target file, the append flag, the date format, the
 * encoding name, the root and record element names, and whether the output is indented. Each
 * setter stores a new value and calls OnChanged only when the value differs from the current one.
 * SaveToXmlNode writes the settings as child elements of a given node and LoadFromXmlNode reads
 * them back over the constructor defaults, so a value that was left out of the saved node loads as
 * its default. Clone builds a fresh instance and copies every field through the setters; the
 * wizard edits that copy.
 */
using System.Xml;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.XML
{
	/// <summary>
	/// Summary description for XMLWriteProperties.
	/// </summary>
	public class XMLWriteProperties : Properties
	{
        #region Class Members

        /// <summary>
        /// SaveToXmlNode leaves DateFormat out when the value equals this string, and the wizard's
        /// Leave handler writes the same literal back into an empty box; in an English culture, 9
        /// December 2023 at 08:30:05 is formatted as "09 Dec 2023 08:30:05".
        /// </summary>
        public const string DEFAULT_DATE_FORMAT = "dd MMM yyyy HH:mm:ss";
        /// <summary>
        /// The root element name written when XMLWrite starts a new file; the wizard restores it
        /// when its box is left empty.
        /// </summary>
        public const string DEFAULT_DOCUMENT_ELEMENT_NAME = "Records";
        /// <summary>
        /// The name of the element written once per row, which wraps that row's column elements.
        /// </summary>
        public const string DEFAULT_ELEMENT_NAME = "Record";

        private string _filename;
        private bool _append;
        private string _dateFormat;
        /// <summary>
        /// Holds either the default short name or whatever text the wizard's encoding list stored;
        /// Helper.GetEncoding turns it into an encoding when the file is written.
        /// </summary>
        private string _encoding;
        private string _documentElementName;
        private string _elementName;
        private bool _formatted;

        #endregion

		#region Constructors

		/// <summary>
		/// The defaults set here must match what SaveToXmlNode leaves out, because LoadFromXmlNode
		/// only overrides fields whose elements are present.
		/// </summary>
		public XMLWriteProperties()
		{
			// An empty filename makes XMLWrite.Execute fail with "No filename specified", and
			// SaveToXmlNode does not save it.
			_filename = "";
            _append = false;
            _dateFormat = DEFAULT_DATE_FORMAT;
            _encoding = "UTF-8";
            _documentElementName = DEFAULT_DOCUMENT_ELEMENT_NAME;
            _elementName = DEFAULT_ELEMENT_NAME;
            _formatted = true;
		}
		#endregion

        #region Properties

        public string Filename
        {
            get { return _filename; }
            set
            {
                // String != compares text, so assigning the same text again raises no OnChanged;
                // the other setters follow the same pattern.
                if (_filename != value)
                {
                    _filename = value;
                    OnChanged();
                }
            }
        }

        public bool Append
        {
            get { return _append; }
            set
            {
                if (_append != value)
                {
                    _append = value;
                    OnChanged();
                }
            }
        }

        public string DateFormat
        {
            get { return _dateFormat; }
            set
            {
                if (_dateFormat != value)
                {
                    _dateFormat = value;
                    OnChanged();
                }
            }
        }

        public string Encoding
        {
            get { return _encoding; }
            set
            {
                if (_encoding != value)
                {
                    _encoding = value;
                    OnChanged();
                }
            }
        }

        public string DocumentElementName
        {
            get { return _documentElementName; }
            set
            {
                if (_documentElementName != value)
                {
                    _documentElementName = value;
                    OnChanged();
                }
            }
        }

        public string ElementName
        {
            get { return _elementName; }
            set
            {
                if (_elementName != value)
                {
                    _elementName = value;
                    OnChanged();
                }
            }
        }

        public bool Formatted
        {
            get { return _formatted; }
            set
            {
                if (_formatted != value)
                {
                    _formatted = value;
                    OnChanged();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes only values that differ from the defaults, plus the filename, encoding and
        /// element names. Append is stored only when true and Formatted only when false, so their
        /// presence alone carries the value.
        /// </summary>
        public override void SaveToXmlNode(XmlNode node)
        {
            // A null or empty filename is not saved, so reloading leaves _filename at its default
            // of "".
            if (_filename != null && _filename != "")
            {

                XmlNode nodeFilename = node.OwnerDocument.CreateElement("Filename");
                nodeFilename.AppendChild(node.OwnerDocument.CreateTextNode(_filename));
                node.AppendChild(nodeFilename);

            }

            if (_append)
            {
                XmlNode nodeAppend = node.OwnerDocument.CreateElement("Append");
                nodeAppend.AppendChild(node.OwnerDocument.CreateTextNode("True"));
                node.AppendChild(nodeAppend);
            }

            // A null date format is not equal to the default, so it would reach CreateTextNode as
            // null.
            if (_dateFormat != DEFAULT_DATE_FORMAT)
            {
                XmlNode nodeDateFormat = node.OwnerDocument.CreateElement("DateFormat");
                nodeDateFormat.AppendChild(node.OwnerDocument.CreateTextNode(_dateFormat));
                node.AppendChild(nodeDateFormat);
            }
            
            // The encoding is saved whenever it is not null, even when it still equals the default
            // "UTF-8".
            if (_encoding != null)
            {
                XmlNode nodeEncoding = node.OwnerDocument.CreateElement("Encoding");
                nodeEncoding.AppendChild(node.OwnerDocument.CreateTextNode(_encoding));
                node.AppendChild(nodeEncoding);
            }

            // An empty root name is not saved, so loading restores "Records" in its place; the
            // same applies to ElementName below.
            if (_documentElementName != null && _documentElementName != "")
            {

                XmlNode nodeDocElement = node.OwnerDocument.CreateElement("DocumentElementName");
                nodeDocElement.AppendChild(node.OwnerDocument.CreateTextNode(_documentElementName));
                node.AppendChild(nodeDocElement);

            }

            if (_elementName != null && _elementName != "")
            {
                XmlNode nodeElement = node.OwnerDocument.CreateElement("ElementName");
                nodeElement.AppendChild(node.OwnerDocument.CreateTextNode(_elementName));
                node.AppendChild(nodeElement);
            }

            if (!_formatted)
            {
                XmlNode nodeFormatted = node.OwnerDocument.CreateElement("Formatted");
                nodeFormatted.AppendChild(node.OwnerDocument.CreateTextNode("False"));
                node.AppendChild(nodeFormatted);
            }

        }

        /// <summary>
        /// Fields whose elements are missing keep their constructor defaults. An element with no
        /// text has no FirstChild, so reading its value would throw.
        /// </summary>
        public override void LoadFromXmlNode(XmlNode node)
        {
            
            XmlNode nodeFilename = node.SelectSingleNode("Filename");
            if (nodeFilename != null)
            {
                // FirstChild.Value reads only the first child node; the DateFormat and Encoding
                // elements use InnerText instead, which returns "" for an empty element.
                _filename = nodeFilename.FirstChild.Value;
            }
            
            XmlNode nodeAppend = node.SelectSingleNode("Append");
            if (nodeAppend != null)
            {
                // Presence means true, whatever the element's text says.
                _append = true;
            }

            XmlNode nodeDateFormat = node.SelectSingleNode("DateFormat");
            if (nodeDateFormat != null)
            {
                // An empty DateFormat element loads as an empty format string and does not fall
                // back to the default.
                _dateFormat = nodeDateFormat.InnerText;    
            }

            XmlNode nodeEncoding = node.SelectSingleNode("Encoding");
            if (nodeEncoding != null)
            {
                _encoding = nodeEncoding.InnerText;
            }

            XmlNode nodeDocElement = node.SelectSingleNode("DocumentElementName");
            if (nodeDocElement != null)
            {
                _documentElementName = nodeDocElement.FirstChild.Value;
            }

            XmlNode nodeElement = node.SelectSingleNode("ElementName");
            if (nodeElement != null)
            {
                _elementName = nodeElement.FirstChild.Value;
            }

            XmlNode nodeFormatted = node.SelectSingleNode("Formatted");
            if (nodeFormatted != null)
            {
                // Presence means false, whatever the element's text says.
                _formatted = false;
            }
        }

        /// <summary>
        /// Copies through the setters, so each one that differs from the new instance's defaults
        /// raises OnChanged on the clone.
        /// </summary>
        public override Properties Clone()
        {
            // The clone starts from the constructor defaults, so a setter below raises OnChanged
            // only for a field whose value differs from its default.
            XMLWriteProperties clone = new XMLWriteProperties();
            clone.Filename = _filename;
            clone.Append = _append;
            clone.DateFormat = _dateFormat;
            clone.Encoding = _encoding;
            clone.DocumentElementName = _documentElementName;
            clone.ElementName = _elementName;
            clone.Formatted = _formatted;
            return clone;
        }

        #endregion

    }
}
