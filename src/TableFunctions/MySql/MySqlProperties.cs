/*
 * Holds MySQL connection settings and, in the write subclass, the destination table and write
 * options, persisted as child elements of an XML node. Each setter raises OnChanged only when the
 * new value differs from the stored one. SaveToXmlNode writes an element only for a value that is
 * not its default: a non-empty string, a port other than 3306, or a flag that differs from its
 * constructor value. LoadFromXmlNode reads back only the elements it finds, so anything absent
 * keeps its current value. The subclass calls the base first in both directions, and Clone
 * rebuilds a fresh instance through the public setters.
 */
using Vallerio.DataSlave.Mapping;

using System;
using System.Xml;
using System.Windows.Forms;

namespace Vallerio.DataSlave.TableFunctions.MySql {
	/// <summary>
	/// Summary description for MySqlProperties.
	/// </summary>
	public abstract class MySqlProperties : Properties {
		#region Fields
		/// <summary>
		/// The constructor sets this to "(local)", which is non-empty, so SaveToXmlNode writes a
		/// Server element even when the value is still the default.
		/// </summary>
		private string _server;
		private int _port;
		private string _username;
		private string _password;
		private string _database;
		#endregion

		#region Constructors
		/// <summary>
		/// Most of these defaults are the values that SaveToXmlNode leaves out, so loading a saved
		/// node into a new instance gets them back from here.
		/// </summary>
		public MySqlProperties() {
			_server = "(local)";
			_port = 3306;
			_username = "";
			_password = "";
			_database = "";
		}
		#endregion

		#region Properties
		/// <summary>
		/// Data Source
		/// </summary>
		public string Server {
			get {
				return _server;
			}
			set {
				// The equality check means that assigning the current value again does not raise
				// OnChanged.
				if (_server != value) {
					_server = value;
					OnChanged();
				}
			}
		}

		/// <summary>
		/// Server Port
		/// </summary>
		public int Port {
			get {
				return _port;
			}
			set {
				if (_port != value) {
					_port = value;
					OnChanged();
				}
			}
		}

		public string Username {
			get {
				return _username;
			}
			set {
				if (_username != value) {
					_username = value;
					OnChanged();
				}
			}
		}

		public string Password {
			get {
				return _password;
			}
			set {
				if (_password != value) {
					_password = value;
					OnChanged();
				}
			}
		}

		public string Database {
			get {
				return _database;
			}
			set {
				if (_database != value) {
					_database = value;
					OnChanged();
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Append XML for these properties to XmlNode
		/// </summary>
		/// <param name="node">XmlNode</param>
		public override void SaveToXmlNode(XmlNode node) {
			// Null and empty strings are skipped, so on load such a field keeps whatever the
			// receiving object already holds.
			if (_server != null && _server != "") {
				XmlNode serverNode = node.OwnerDocument.CreateElement("Server");
				serverNode.AppendChild(node.OwnerDocument.CreateTextNode(_server));
				node.AppendChild(serverNode);
			}
			// The port is stored only when it differs from the default. For example, 3307 produces
			// a Port element with text "3307", while 3306 produces no element.
			if (_port != 3306) {
				XmlNode portNode = node.OwnerDocument.CreateElement("Port");
				portNode.AppendChild(node.OwnerDocument.CreateTextNode(_port.ToString()));
				node.AppendChild(portNode);
			}
			if (_username != null && _username != "") {
				XmlNode usernameNode = node.OwnerDocument.CreateElement("Username");
				usernameNode.AppendChild(node.OwnerDocument.CreateTextNode(_username));
				node.AppendChild(usernameNode);
			}
			if (_password != null && _password != "") {
				XmlNode passwordNode = node.OwnerDocument.CreateElement("Password");
				passwordNode.AppendChild(node.OwnerDocument.CreateTextNode(_password));
				node.AppendChild(passwordNode);
			}
			if (_database != null && _database != "") {
				XmlNode databaseNode = node.OwnerDocument.CreateElement("Database");
				databaseNode.AppendChild(node.OwnerDocument.CreateTextNode(_database));
				node.AppendChild(databaseNode);
			}
		}

		/// <summary>
		/// Load these properties from XmlNode
		/// </summary>
		public override void LoadFromXmlNode(XmlNode node) {
			// Fields are assigned directly rather than through the setters, so loading raises no
			// OnChanged. Each value is taken from the element's first child node.
			XmlNode serverNode = node.SelectSingleNode("Server");
			if (serverNode != null) {
				_server = serverNode.FirstChild.Value;
			}
			XmlNode portNode = node.SelectSingleNode("Port");
			if (portNode != null) {
				// Int32.Parse throws on non-numeric text, and fields assigned before this line
				// stay changed.
				_port = Int32.Parse(portNode.FirstChild.Value);
			}
			XmlNode usernameNode = node.SelectSingleNode("Username");
			if (usernameNode != null) {
				_username = usernameNode.FirstChild.Value;
			}
			XmlNode passwordNode = node.SelectSingleNode("Password");
			if (passwordNode != null) {
				_password = passwordNode.FirstChild.Value;
			}
			XmlNode databaseNode = node.SelectSingleNode("Database");
			if (databaseNode != null) {
				_database = databaseNode.FirstChild.Value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Summary description for MySqlWriteProperties.
	/// </summary>
	public class MySqlWriteProperties : MySqlProperties {
		#region Fields
		private string _table;
		private bool _removeExistingRows;
		private bool _rollbackOnError;
		private bool _identityInserts;
		#endregion

		#region Constructors
		/// <summary>
		/// RollbackOnError starts true and the other flags start false. SaveToXmlNode writes only
		/// the flags that differ from these values.
		/// </summary>
		public MySqlWriteProperties() {
			_table = "";
			_removeExistingRows = false;
			_rollbackOnError = true;
			_identityInserts = false;
		}
		#endregion

		#region Properties
		public string Table {
			get {
				return _table;
			}
			set {
				if (_table != value) {
					_table = value;
					OnChanged();
				}
			}
		}

		public bool RemoveExistingRows {
			get {
				return _removeExistingRows;
			}
			set {
				if (_removeExistingRows != value) {
					_removeExistingRows = value;
					OnChanged();
				}
			}
		}

		public bool RollbackOnError {
			get {
				return _rollbackOnError;
			}
			set {
				if (_rollbackOnError != value) {
					_rollbackOnError = value;
					OnChanged();
				}
			}
		}

		public bool IdentityInserts {
			get {
				return _identityInserts;
			}
			set {
				if (_identityInserts != value) {
					_identityInserts = value;
					OnChanged();
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Append XML for these properties to XmlNode
		/// </summary>
		/// <param name="node">XmlNode</param>
		public override void SaveToXmlNode(XmlNode node) {
			// The base elements are appended first, so the connection settings come before Table
			// and the flags in the node.
			base.SaveToXmlNode(node);
			if (_table != null && _table != "") {
				XmlNode tableNode = node.OwnerDocument.CreateElement("Table");
				tableNode.AppendChild(node.OwnerDocument.CreateTextNode(_table));
				node.AppendChild(tableNode);
			}
			// Each flag is stored only by whether its element is present. The "True" or "False"
			// text written inside it is never read back.
			if (_removeExistingRows == true) {
				XmlNode removeExisting = node.OwnerDocument.CreateElement("RemoveExistingRows");
				removeExisting.AppendChild(node.OwnerDocument.CreateTextNode("True"));
				node.AppendChild(removeExisting);
			}
			if (_rollbackOnError == false) {
				XmlNode rollback = node.OwnerDocument.CreateElement("RollbackOnError");
				rollback.AppendChild(node.OwnerDocument.CreateTextNode("False"));
				node.AppendChild(rollback);
			}
			if (_identityInserts == true) {
				XmlNode identityInserts = node.OwnerDocument.CreateElement("IdentityInserts");
				identityInserts.AppendChild(node.OwnerDocument.CreateTextNode("True"));
				node.AppendChild(identityInserts);
			}
		}

		/// <summary>
		/// Load these properties from XmlNode
		/// </summary>
		public override void LoadFromXmlNode(XmlNode node) {
			base.LoadFromXmlNode(node);
			XmlNode tableNameNode = node.SelectSingleNode("Table");
			if (tableNameNode != null) {
				_table = tableNameNode.FirstChild.Value;
			}
			// Only the element's presence counts, so RemoveExistingRows becomes true whatever text
			// the element holds.
			XmlNode removeExistingNode = node.SelectSingleNode("RemoveExistingRows");
			if (removeExistingNode != null) {
				_removeExistingRows = true;
			}
			XmlNode rollbackNode = node.SelectSingleNode("RollbackOnError");
			if (rollbackNode != null) {
				// A present RollbackOnError element turns rollback off, which matches Save writing
				// it only when the flag is false.
				_rollbackOnError = false;
			}
			XmlNode identityInsNode = node.SelectSingleNode("IdentityInserts");
			if (identityInsNode != null) {
				_identityInserts = true;
			}
		}

		/// <summary>
		/// Return a copy of these Properties
		/// </summary>
		public override Properties Clone() {
			// Copying through the setters onto a new instance gives the copy every connection,
			// table and flag value, and a later edit to the copy does not change this object.
			MySqlWriteProperties props = new MySqlWriteProperties();
			props.Server = Server;
			props.Port = Port;
			props.Username = Username;
			props.Password = Password;
			props.Database = Database;
			props.Table = _table;
			props.RemoveExistingRows = _removeExistingRows;
			props.RollbackOnError = _rollbackOnError;
			props.IdentityInserts = _identityInserts;
			return props;
		}
		#endregion
	}
}
