/*
 * Holds the file list path, table name and primary key index chosen for reading a DataFlex table,
 * and moves them to and from an XML node. Each setter calls OnChanged only when the value really
 * differs. LoadFromXmlNode assigns the fields directly and does not raise it. Clone copies through
 * the setters, so the new object raises OnChanged for each value that differs from the defaults.
 */
using System;
using System.Xml;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.VisualDataFlex
{
  public class DataFlexReadProperties : Properties
  {
    private string _fileList = String.Empty;
    private string _table = String.Empty;
    /// <summary>
    /// -1 is the no-key value: it is never written to XML, and the wizard shows it as the first
    /// combo entry.
    /// </summary>
    private int _primaryKeyIndex = -1;
  
    public DataFlexReadProperties()
      : base()
    {

    }

    public string FileList
    {
      set
      {
        if (_fileList != value)
        {
              _fileList = value;
          OnChanged();
        }
      }
      get
      {
        return _fileList;
      }
    }

    public string Table
    {
      set
      {
        if (_table != value)
        {
          _table = value;
          OnChanged();
        }
      }
      get
      {
        return _table;
      }
    }

    public int PrimaryKeyIndex
    {
      set
      {
        if (_primaryKeyIndex != value)
        {
          _primaryKeyIndex = value;
          OnChanged();
        }
      }
      get
      {
        return _primaryKeyIndex;
      }
    }

    public override void SaveToXmlNode(XmlNode node)
    {
      // Only non-default values are written, so an empty file list, an empty table or a key index
      // of -1 produces no element; an index of 2 is saved as the text 2.
      if (!String.IsNullOrEmpty(_fileList))
      {
              XmlNode fileListNode = node.OwnerDocument.CreateElement("FileList");
        fileListNode.AppendChild(node.OwnerDocument.CreateTextNode(_fileList));
        node.AppendChild(fileListNode);
      }
        
      if (!String.IsNullOrEmpty(_table))
      {
        XmlNode tableNode = node.OwnerDocument.CreateElement("Table");
        tableNode.AppendChild(node.OwnerDocument.CreateTextNode(_table));
        node.AppendChild(tableNode);
      }
      
      if (_primaryKeyIndex != -1)
      {
        XmlNode primaryKeyIndexNode = node.OwnerDocument.CreateElement("PrimaryKeyIndex");
        primaryKeyIndexNode.AppendChild(node.OwnerDocument.CreateTextNode(_primaryKeyIndex.ToString()));
        node.AppendChild(primaryKeyIndexNode);
      }
    }

    public override void LoadFromXmlNode(XmlNode node)
    {
      // A missing element leaves the field at its current value rather than resetting it to the
      // default.
      XmlNode fileListNode = node.SelectSingleNode("FileList");
      if (fileListNode != null)
        _fileList = fileListNode.FirstChild.Value;

      XmlNode tableNode = node.SelectSingleNode("Table");
      if (tableNode != null)
              _table = tableNode.FirstChild.Value;

      XmlNode primaryKeyIndexNode = node.SelectSingleNode("PrimaryKeyIndex");
      // int.Parse throws a FormatException if the saved text is not a whole number.
      if (primaryKeyIndexNode != null)
              _primaryKeyIndex = int.Parse(primaryKeyIndexNode.FirstChild.Value);
    }

    public override Properties Clone()
    {
      DataFlexReadProperties clone = new DataFlexReadProperties();
      clone.FileList = this._fileList;
      clone.Table = this._table;
      clone.PrimaryKeyIndex = this._primaryKeyIndex;
      return clone;
    }
  }
}
