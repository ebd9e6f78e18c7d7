/*
 * Holds the file list path, the target table and two write options for writing rows to a DataFlex
 * table, and stores them in an XML node. As in the read properties, each setter raises OnChanged
 * only on a real change, loading assigns the fields without raising it, and Clone copies through
 * the setters.
 */
using System;
using System.Xml;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.VisualDataFlex
{
  public class DataFlexWriteProperties : Properties
  {
    private string _fileList = String.Empty;
    private string _table = String.Empty;
    /// <summary>
    /// Both options default to false, and in XML false is shown by the element being absent.
    /// </summary>
    private bool _removeExistingRows = false;
    private bool _rollbackOnError = false;
  
    public DataFlexWriteProperties()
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

    public bool RemoveExistingRows
    {
      set
      {
        if (_removeExistingRows != value)
        {
          _removeExistingRows = value;
          OnChanged();
        }
      }
      get
      {
        return _removeExistingRows;
      }
    }

    public bool RollbackOnError
    {
      set
      {
        if (_rollbackOnError != value)
        {
          _rollbackOnError = value;
          OnChanged();
        }
      }
      get
      {
        return _rollbackOnError;
      }
    }

    /// <summary>
    /// Strings are written only when non-empty, and each option is written as an element containing
    /// True only when it is set, so a default object adds no child elements.
    /// </summary>
    public override void SaveToXmlNode(XmlNode node)
    {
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

      if (_removeExistingRows)
      {
        XmlNode removeExistingRowsNode = node.OwnerDocument.CreateElement("RemoveExistingRows");
        removeExistingRowsNode.AppendChild(node.OwnerDocument.CreateTextNode("True"));
        node.AppendChild(removeExistingRowsNode);
      }

      if (_rollbackOnError)
      {
        XmlNode rollbackOnErrorNode = node.OwnerDocument.CreateElement("RollbackOnError");
        rollbackOnErrorNode.AppendChild(node.OwnerDocument.CreateTextNode("True"));
        node.AppendChild(rollbackOnErrorNode);
      }
    }

    /// <summary>
    /// Fields are overwritten only for elements that exist, so reading into an object whose options
    /// are already true leaves them true when the elements are missing.
    /// </summary>
    public override void LoadFromXmlNode(XmlNode node)
    {
      XmlNode fileListNode = node.SelectSingleNode("FileList");
      if (fileListNode != null)
        _fileList = fileListNode.FirstChild.Value;

      XmlNode tableNode = node.SelectSingleNode("Table");
      if (tableNode != null)
        _table = tableNode.FirstChild.Value;

      // Only the element's presence is checked; its text is not read.
      XmlNode removeExistingRowsNode = node.SelectSingleNode("RemoveExistingRows");
      if (removeExistingRowsNode != null)
        _removeExistingRows = true;

      XmlNode rollbackOnErrorNode = node.SelectSingleNode("RollbackOnError");
      if (rollbackOnErrorNode != null)
        _rollbackOnError = true;
    }

    /// <summary>
    /// The clone raises OnChanged for each copied value that differs from its defaults, such as a
    /// non-empty table name or a true option.
    /// </summary>
    public override Properties Clone()
    {
      DataFlexWriteProperties clone = new DataFlexWriteProperties();
      clone.FileList = this._fileList;
      clone.Table = this._table;
      clone.RemoveExistingRows = this._removeExistingRows;
      clone.RollbackOnError = this._rollbackOnError;

      return clone;
    }
  }
}
