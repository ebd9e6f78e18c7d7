/*
 * Holds the connection settings for a write operation (database, user name, password, group and a
 * remove-existing flag) and round-trips them through child elements of an XML node. Clone copies
 * all five values. SaveToXmlNode writes only values that differ from their defaults, and
 * LoadFromXmlNode reads back whatever elements are present.
 */
using System.Windows.Forms;
using System.Xml;

using Vallerio.DataSlave;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.UI;

namespace Vallerio.DataSlave.TableFunctions.Act6 {
  public class Act6WriteProperties : Properties {

    private string	_database;
    private string	_username;
    private string	_password;
    private string	_group;
    private bool	_removeExisting;

    /// <summary>
    /// Empty strings mark a value as unset, and SaveToXmlNode checks for them before writing
    /// anything.
    /// </summary>
    public Act6WriteProperties() {
      _database = "";
      _username = "";
      _password = "";
      _group = "";
      _removeExisting = false;
    }

    public string Database {
      get { return _database; }
      set { _database = value; }
    }

    public string Username {
      get { return _username; }
      set { _username = value; }
    }

    public string Password {
      get { return _password; }
      set { _password = value; }
    }

    public string Group {
      get { return _group; }
      set { _group = value; }
    }

    public bool RemoveExisting {
      get { return _removeExisting; }
      set { _removeExisting = value; }
    }

    /// <summary>
    /// An element is appended only when its value differs from the default, so empty strings and a
    /// false flag produce no element at all.
    /// </summary>
    public override void SaveToXmlNode(XmlNode node) {
      if (_database != "") {
	XmlNode n = node.OwnerDocument.CreateElement("Database");
	n.AppendChild(node.OwnerDocument.CreateTextNode(_database));
	node.AppendChild(n);
      }

      if (_username != "") {
	XmlNode n = node.OwnerDocument.CreateElement("Username");
	n.AppendChild(node.OwnerDocument.CreateTextNode(_username));
	node.AppendChild(n);
      }

      if (_password != "") {
	XmlNode n = node.OwnerDocument.CreateElement("Password");
	n.AppendChild(node.OwnerDocument.CreateTextNode(_password));
	node.AppendChild(n);
      }

      if (_group != "") {
	XmlNode n = node.OwnerDocument.CreateElement("Group");
	// Group is written as a CDATA section instead of a text node; the loader reads the first
	// child's Value in either case.
	n.AppendChild(node.OwnerDocument.CreateCDataSection(_group));
	node.AppendChild(n);
      }

      if (_removeExisting) {
	XmlNode n = node.OwnerDocument.CreateElement("RemoveExisting");
	n.AppendChild(node.OwnerDocument.CreateTextNode("True"));
	node.AppendChild(n);
      }
    }
  
    /// <summary>
    /// A field whose element is absent keeps its current value. FirstChild.Value expects the
    /// element to have content, which is true for any element SaveToXmlNode writes.
    /// </summary>
    public override void LoadFromXmlNode(XmlNode node) {
      XmlNode n;

      if ((n = node.SelectSingleNode("Database"))!=null) {
	_database = n.FirstChild.Value;
      }

      if ((n = node.SelectSingleNode("Username"))!=null) {
	_username = n.FirstChild.Value;
      }

      if ((n = node.SelectSingleNode("Password"))!=null) {
	_password = n.FirstChild.Value;
      }

      if ((n = node.SelectSingleNode("Group"))!=null) {
	_group = n.FirstChild.Value;
      }

      // Only the element's presence matters here; its "True" text is never read.
      if ((n = node.SelectSingleNode("RemoveExisting"))!=null) {
	_removeExisting = true;
      }
    }

    /// <summary>
    /// Strings are immutable, so copying the references makes the clone independent of this
    /// instance.
    /// </summary>
    public override Properties Clone() {
      Act6WriteProperties e = new Act6WriteProperties();
      e.Database = _database;
      e.Username = _username;
      e.Password = _password;
      e.Group = _group;
      e.RemoveExisting = _removeExisting;
      return e;
    }

  }
}
