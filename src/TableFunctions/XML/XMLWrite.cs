/*
 * Export table function that writes each row of its single input table as an XML element, with one
 * child element per column. A static constructor loads the icons once and stores their cache
 * index, which every instance copies in its constructor. ShowPropertyPage lets a wizard edit a
 * copy of the properties and keeps it only on OK. Execute either starts a new document with an
 * open root element, or, when appending to an existing file, copies that file into a .temp file up
 * to its root end tag. It then writes the records and closes the root, and when appending it
 * replaces the original with the .temp file.
 */
using System;
using System.Data;
using System.Reflection;
using System.Xml;
using System.IO;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;
using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.Extensibility;

namespace Vallerio.DataSlave.TableFunctions.XML
{
	/// <summary>
	/// Summary description for XMLWrite.
	/// </summary>
	public class XMLWrite : ExportTableFunction, IAddIn
	{
        #region Contructors

        /// <summary>
        /// Inputs[0], added here, is the records input that both Execute and the property wizard
        /// read.
        /// </summary>
        public XMLWrite()
        {
            Properties = new XMLWriteProperties();

            Inputs.Add(new FunctionInput("Records To Save", "Records to be saved to the XML File.", true));

            IconIndex = _iconIndex;
        }

        #endregion

        #region Class Members

        /// <summary>
        /// Set once by the static constructor and copied into IconIndex by every instance.
        /// </summary>
        static private int _iconIndex;

        #endregion

        #region Constructors

        static XMLWrite()
        {
            // The resource name gets "_xp.ico" or ".ico" appended, depending on
            // IconCache.IsXPorLater.
            string iconFilename = "Vallerio.DataSlave.TableFunctions.XML.xml_write";

            if(IconCache.IsXPorLater)
			{
				iconFilename += "_xp.ico";
			}
			else
			{
				iconFilename +=  ".ico";
			}

			// Each size is built from its own freshly opened resource stream.
			Icon smallIcon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconFilename), 16, 16);
			Icon mediumIcon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconFilename), 32, 32);
			Icon largeIcon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconFilename), 48, 48);

			// add the icons for this function
			_iconIndex = IconCache.AddIcons(smallIcon, mediumIcon, largeIcon);
        }

        #endregion

        #region IAddIn Members

        public System.Guid AddInGuid
        {
            get
            {
                // A new Guid object is made on each call, but always with the same value, so the
                // add-in keeps one identity.
                return new Guid("{BB0BDCAF-33F6-41bd-A998-F44F027723DA}");
            }
        }

        public string AddInName
        {
            get { return "Write XML File"; }
        }

        public string AddInDescription
        {
            get { return "Writes records to an XML File."; }
        }

        public string AddInAuthor
        {
            get { return "Vallerio Software Ltd."; }
        }

        public string AddInVersion
        {
            get
            {
                Version v = Assembly.GetExecutingAssembly().GetName().Version;
                return v.Major.ToString() + "." + v.Minor.ToString();
            }
        }

        #endregion


        public override string HelpKeyword
        {
            get
            {
                return @"Using_DB\UD_Write_XML_File.htm";
            }
        }

        #region Methods

        /// <summary>
        /// The wizard edits a clone, so cancelling leaves Properties unchanged. True is returned
        /// only when the dialog ends with OK, and the wizard is disposed either way.
        /// </summary>
        protected override bool ShowPropertyPage()
        {
            bool ok = false;

            XMLWritePropertiesWizard wizard = new XMLWritePropertiesWizard();
            wizard.Text = Name + " Properties";
            wizard.Properties = Properties.Clone();
            wizard.Source = Inputs[0].Value;

            if (wizard.ShowDialog() == DialogResult.OK)
            {
                Properties = wizard.Properties as Properties;
                ok = true;
            }
            wizard.Dispose();

            return ok;
        }

        /// <summary>
        /// Returns false with ErrorDescription set on any failure; output, when not null, receives
        /// status messages.
        /// </summary>
        public override bool Execute(OutputStream output)
        {
            // default to success
            bool success = true;

            // cast the properties
            XMLWriteProperties properties = Properties as XMLWriteProperties;

            // Declared outside the try so the finally block can close whichever one was opened.
            XmlTextReader xmlReader = null;
            XmlTextWriter xmlWriter = null;

            try
            {
                if (properties.Filename == "")
                {
                    ErrorDescription = "No filename specified";
                    return false;
                }

                if (Inputs.Count < 1)
                {
                    ErrorDescription = "Inputs/Outputs are invalid";
                    return false;
                }

                // If the input value is not a DataTable, dt is null and the next line throws; the
                // catch turns that into a failed run with the exception's message.
                DataTable dt = Inputs[0].Value as DataTable;

                // The row count is the progress total, and UpdateProcessing advances it once per
                // written row.
                BeginProcessing(dt.Rows.Count);

                // Appending also happens whenever the parent's batch cycle is past the first, even
                // with Append off, so batch 1 starts a file and later batches add to it.
                bool append = properties.Append;
                if (!append)
                {
                    // look at map parent for batch cycle
                    append = Parent.BatchCycle > 1;
                }

                // fi only records whether the file exists; a missing file forces a new document
                // even when appending.
                FileInfo fi = null;
                if (File.Exists(properties.Filename))
                {
                    fi = new FileInfo(properties.Filename);
                }


                // A new document overwrites any existing file at that path.
                if (fi == null || !append)
                {
                    // write a new file 
                    xmlWriter = new XmlTextWriter(properties.Filename, Helper.GetEncoding(properties.Encoding));
                    if (properties.Formatted)
                    {
                        xmlWriter.Formatting = Formatting.Indented;
                        xmlWriter.Indentation = 3;
                        xmlWriter.IndentChar = ' ';
                    }
                    xmlWriter.WriteStartDocument();
                    // The root element is left open here; the records go inside it, and it is
                    // closed after the loop.
                    xmlWriter.WriteStartElement(properties.DocumentElementName);

                }
                else
                {
                    // read and append new elements to the document
                    xmlReader = new XmlTextReader(properties.Filename);
                    // With no resolver, the reader fetches no external resources such as DTDs
                    // while copying.
                    xmlReader.XmlResolver = null;
                    // Output goes to a .temp file beside the original, because the original is
                    // still open for reading.
                    xmlWriter = new XmlTextWriter(properties.Filename + ".temp", Helper.GetEncoding(properties.Encoding));
                    if (properties.Formatted)
                    {
                        xmlWriter.Formatting = Formatting.Indented;
                        xmlWriter.Indentation = 3;
                        xmlWriter.IndentChar = ' ';
                    }

                    // this will store the name of the root element
                    string rootName = null;

                    // continue until the document element end tag
                    bool more = true;
                    // The first element read is taken as the root. Copying stops at the end tag
                    // with that name, which leaves the root open for the new records, or at the
                    // end of the file (an empty root has no end tag).
                    while (more)
                    {

                        // read the next node
                        more = xmlReader.Read();

                        // copy everything to the output
                        switch (xmlReader.NodeType)
                        {

                            // Node types with no case here, such as whitespace, are not copied;
                            // the writer's own Formatting decides the indentation.
                            case XmlNodeType.Attribute:
                                xmlWriter.WriteAttributeString(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI, xmlReader.Value);
                                break;


                            case XmlNodeType.CDATA:
                                xmlWriter.WriteCData(xmlReader.Value);
                                break;


                            case XmlNodeType.Comment:
                                xmlWriter.WriteComment(xmlReader.Value);
                                break;


                            case XmlNodeType.DocumentType:
                                // Only the doctype name is copied; its public and system
                                // identifiers and its internal subset are written as null.
                                xmlWriter.WriteDocType(xmlReader.Name, null, null, null);
                                break;


                            case XmlNodeType.Element:
                                xmlWriter.WriteStartElement(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI);
                                // Read yields no attribute nodes, so the element's attributes are
                                // copied here; the reader is left on the element.
                                xmlWriter.WriteAttributes(xmlReader, true);
                                // Self-closing elements are closed at once, because no EndElement
                                // node follows them; an empty root stays open for the new records.
                                if (xmlReader.IsEmptyElement && rootName != null)
                                {
                                    xmlWriter.WriteEndElement();
                                }

                                // The first element seen becomes the root, and its end tag stops
                                // the copy.
                                if (rootName == null)
                                {
                                    rootName = xmlReader.Name;
                                }

                                break;


                            case XmlNodeType.EndElement:
                                // Names are compared as qualified names. At the root end tag the
                                // tag itself is not written, and nothing after it in the file is
                                // copied.
                                if (rootName == xmlReader.Name)
                                {
                                    // we need to write new elements to this document at the end
                                    more = false;
                                }
                                else
                                {
                                    // not root name so write the end element
                                    xmlWriter.WriteEndElement();
                                }
                                break;


                            case XmlNodeType.EntityReference:
                                xmlWriter.WriteEntityRef(xmlReader.Name);
                                break;



                            case XmlNodeType.ProcessingInstruction:
                                xmlWriter.WriteProcessingInstruction(xmlReader.Name, xmlReader.Value);
                                break;


                            case XmlNodeType.Text:
                                // WriteString escapes markup characters again, because the reader
                                // returned the text unescaped.
                                xmlWriter.WriteString(xmlReader.Value);
                                break;


                            case XmlNodeType.XmlDeclaration:
                                // The writer emits its own declaration rather than copying the
                                // original's attributes.
                                xmlWriter.WriteStartDocument();
                                break;

                        }

                    }


                }


                // StopProcessing only ends the row loop early; the root is still closed and the
                // file finished below.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (StopProcessing)
                    {
                        break;
                    }

                    // write a record element
                    xmlWriter.WriteStartElement(properties.ElementName);
                    // Each column becomes a child element named after the column, in column order.
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        // handle the date specifically because of format
                        if (dt.Columns[j].DataType == typeof(DateTime))
                        {
                            // A null date becomes an empty element rather than being parsed.
                            if (dt.Rows[i][j] == DBNull.Value)
                            {
                                xmlWriter.WriteElementString(dt.Columns[j].ColumnName, string.Empty);
                            }
                            else
                            {
                                // The value goes through ToString and Parse, both using the
                                // current culture, and is then formatted with the DateFormat
                                // property.
                                DateTime dateTimeValue = DateTime.Parse(dt.Rows[i][j].ToString());
                                xmlWriter.WriteElementString(dt.Columns[j].ColumnName, dateTimeValue.ToString(properties.DateFormat));
                            }
                        }
                        else
                        {
                            // Other types use ToString, so a DBNull value also gives an empty
                            // element.
                            xmlWriter.WriteElementString(dt.Columns[j].ColumnName, dt.Rows[i][j].ToString());
                        }
                    }
                    xmlWriter.WriteEndElement();
                    UpdateProcessing();
                }

                // write the document end element
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
                // The writer is closed before the rename so the .temp file is complete and
                // released.
                xmlWriter.Close();

                // The reader exists only on the append path. It must be closed to free the
                // original file before that file is deleted.
                if (xmlReader != null)
                {
                    // close the file and rename
                    // give it many tries if was not closed since we might be listing the directory to import
                    xmlReader.Close();
                    // Makes up to eleven delete attempts, pausing one second after each failure;
                    // the loop ends as soon as the file is gone.
                    for (int i = 0; (i <= 10 && File.Exists(properties.Filename)); i++) 
                    {
                        try 
                        {
                            File.Delete(properties.Filename);
                        }
                        catch 
                        {
                            Thread.Sleep(1000);
                        }
                    }

                    // If the original could not be removed, the merged document stays in the .temp
                    // file and the run still counts as successful.
                    if (File.Exists(properties.Filename))
                    {
                        if(output != null) output.WriteLine("Failed to remove previous file: " + properties.Filename);
                    }
                    else
                    {
                        // The .temp file takes the original's name, which completes the append.
                        File.Move(properties.Filename + ".temp", properties.Filename);
                    }
                }


            }
            catch (Exception err)
            {
                // Any exception, including one from reading a malformed existing file, marks the
                // run as failed with its message.
                success = false;
                ErrorDescription = err.Message;
            }
            finally
            {
                // Runs on success, on failure and on the early returns, so processing is always
                // ended, the files are closed and the count of records written is always reported.
                EndProcessing();
                if (xmlWriter != null) xmlWriter.Close();
                if (xmlReader != null) xmlReader.Close();

                if(output != null) output.WriteLine(ObjectsProcessed + " records written.");
            }

            return success;
        }

        /// <summary>
        /// Uses the base schema unchanged.
        /// </summary>
        public override SchemaTable GetSchema()
        {
            return base.GetSchema();
        }

        #endregion
	}
}
