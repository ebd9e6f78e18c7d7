using System.Xml;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.MSSql
{
	/// <summary>
	/// The connection settings shared by the SQL Server read and write properties.
	/// </summary>
	public abstract class MSSqlProperties : Properties
	{
		#region Class Data
		private string _server = "(local)";
		private string _username = "";
		private string _password = "";
		private bool _integratedSecurity = true;
		private string _database = "";
		private int _timeout = 15;
		private int _commandTimeout = 30;
		#endregion

		#region Public Properties
		public string Server
		{
			get { return _server; }
			set { if (_server != value) { _server = value; OnChanged(); } }
		}

		public string Username
		{
			get { return _username; }
			set { if (_username != value) { _username = value; OnChanged(); } }
		}

		public string Password
		{
			get { return _password; }
			set { if (_password != value) { _password = value; OnChanged(); } }
		}

		public bool IntegratedSecurity
		{
			get { return _integratedSecurity; }
			set { if (_integratedSecurity != value) { _integratedSecurity = value; OnChanged(); } }
		}

		public string Database
		{
			get { return _database; }
			set { if (_database != value) { _database = value; OnChanged(); } }
		}

		/// <summary>
		/// Seconds to wait for the connection to open.
		/// </summary>
		public int Timeout
		{
			get { return _timeout; }
			set { if (_timeout != value) { _timeout = value; OnChanged(); } }
		}

		/// <summary>
		/// Seconds to wait for a command to finish.
		/// </summary>
		public int CommandTimeout
		{
			get { return _commandTimeout; }
			set { if (_commandTimeout != value) { _commandTimeout = value; OnChanged(); } }
		}
		#endregion

		#region Overrides Properties
		/// <summary>
		/// Every setting that is not empty is written as an element of its own; the password is
		/// kept as plain text.
		/// </summary>
		public override void SaveToXmlNode(XmlNode node)
		{
			Save(node, "Server", _server);
			Save(node, "Username", _username);
			Save(node, "Password", _password);
			Save(node, "IntegratedSecurity", _integratedSecurity.ToString());
			Save(node, "Database", _database);
			Save(node, "Timeout", _timeout.ToString());
			Save(node, "CommandTimeout", _commandTimeout.ToString());
		}

		/// <summary>
		/// An absent element keeps the current value.
		/// </summary>
		public override void LoadFromXmlNode(XmlNode node)
		{
			_server = Load(node, "Server", _server);
			_username = Load(node, "Username", _username);
			_password = Load(node, "Password", _password);
			_integratedSecurity = bool.Parse(Load(node, "IntegratedSecurity", _integratedSecurity.ToString()));
			_database = Load(node, "Database", _database);
			_timeout = int.Parse(Load(node, "Timeout", _timeout.ToString()));
			_commandTimeout = int.Parse(Load(node, "CommandTimeout", _commandTimeout.ToString()));
		}

		private static void Save(XmlNode node, string name, string value)
		{
			if (value != "")
				node.AppendChild(node.OwnerDocument.CreateElement(name)).InnerText = value;
		}

		private static string Load(XmlNode node, string name, string value)
		{
			XmlNode child = node.SelectSingleNode(name);
			return child == null ? value : child.InnerText;
		}
		#endregion
	}
}
