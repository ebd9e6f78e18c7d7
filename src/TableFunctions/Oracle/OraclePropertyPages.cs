/*
 * Holds the connection settings and per-direction options for the Oracle read and write table
 * functions, and saves them to and loads them from a job's XML node. The abstract base keeps
 * server, username and password, and the write and read subclasses add table and loading options
 * or query text. Every setter raises OnChanged only when the value really differs. Each subclass's
 * SaveToXmlNode and LoadFromXmlNode calls the base first, so the shared elements sit in the same
 * node. Elements are written only for non-default values, so loading depends on the instance
 * starting from its constructor defaults.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.Oracle
{	
	/// <summary>
	/// Oracle Table Function Properties
	/// </summary>
	public abstract class OracleProperties : Properties
	{
		private string _server;
		private string _username;
		private string _password;
		
		/// <summary>
		/// Defaults are server "(local)" and empty credentials; the read function rejects an empty
		/// server before it tries to connect.
		/// </summary>
		public OracleProperties()
		{
			_server = @"(local)";
			_username = "";
			_password = "";
		}

		#region Public Properties

		public string Server
		{
			get	{ return _server; }
			set
			{
				// The comparison means assigning the same value again does not report a change;
				// every setter in this file follows the same pattern.
				if (_server != value)
				{
					_server = value;
					OnChanged();
				}
			}
		}

		public string Username
		{
			get	{ return _username; }
			set
			{
				if (_username != value)
				{
					_username = value;
					OnChanged();
				}
			}
		}

		public string Password
		{
			get	{ return _password; }
			set
			{
				if (_password != value)
				{
					_password = value;
					OnChanged();
				}
			}
		}
		#endregion

		#region Method Overrides and Implementaiton

		/// <summary>
		/// Appends one child element per non-empty string, holding the value as a text node; a null
		/// or empty value writes no element, so on load the field keeps whatever the instance
		/// already held.
		/// </summary>
		public override void SaveToXmlNode(System.Xml.XmlNode node)
		{
			if (_server != null && _server != "")
			{
				XmlNode serverNode = node.OwnerDocument.CreateElement("Server");
				serverNode.AppendChild(node.OwnerDocument.CreateTextNode(_server));
				node.AppendChild(serverNode);
			}

			if (_username != null && _username != "")
			{
				XmlNode usernameNode = node.OwnerDocument.CreateElement("Username");
				usernameNode.AppendChild(node.OwnerDocument.CreateTextNode(_username));
				node.AppendChild(usernameNode);
			}
			
			if (_password != null && _password != "")
			{
				XmlNode passwordNode = node.OwnerDocument.CreateElement("Password");
				passwordNode.AppendChild(node.OwnerDocument.CreateTextNode(_password));
				node.AppendChild(passwordNode);
			}
		}

		/// <summary>
		/// Takes the value of each element's first child node; an absent element leaves its field
		/// unchanged. Fields are assigned directly rather than through the properties, so loading
		/// never raises OnChanged.
		/// </summary>
		public override void LoadFromXmlNode(System.Xml.XmlNode node)
		{			
			XmlNode serverNode = node.SelectSingleNode("Server");
			if (serverNode != null)
			{
				_server = serverNode.FirstChild.Value;
			}

			XmlNode usernameNode = node.SelectSingleNode("Username");
			if (usernameNode != null)
			{
				_username = usernameNode.FirstChild.Value;
			}
			
			XmlNode passwordNode = node.SelectSingleNode("Password");
			if (passwordNode != null)
			{
				_password = passwordNode.FirstChild.Value;
			}
		}
		#endregion
	}

	#region OracleWriteProperties

	/// <summary>
	/// Write Oracle Properties.
	/// </summary>
	public class OracleWriteProperties : OracleProperties
	{
		private string _table;
		private bool _removeExistingRows;
		private bool _rollbackOnError;
		private bool _identityInserts;

		/// <summary>
		/// These defaults match what SaveToXmlNode leaves out: RollbackOnError starts true and the
		/// other flags start false, so only departures from them need storing.
		/// </summary>
		public OracleWriteProperties() : base()
		{
			_table = "";
			_removeExistingRows = false;
			_rollbackOnError = true;
			_identityInserts = false;
		}
		
		#region Public Properties
		
		public string Table
		{
			get { return _table; }
			set
			{
				if (_table != value)
				{
					_table = value;
					OnChanged();
				}
			}
		}
		
		public bool RemoveExistingRows
		{
			get { return _removeExistingRows; }
			set
			{
				if (_removeExistingRows != value)
				{
					_removeExistingRows = value;
					OnChanged();
				}
			}
		}
	
		public bool RollbackOnError
		{
			get { return _rollbackOnError; }
			set
			{
				if (_rollbackOnError != value)
				{
					_rollbackOnError = value;
					OnChanged();
				}
			}
		}

		public bool IdentityInserts
		{
			get { return _identityInserts; }
			set
			{
				if (_identityInserts != value)
				{
					_identityInserts = value;
					OnChanged();
				}
			}
		}
		#endregion

		#region Method Overrides and Implementaiton

		public override void SaveToXmlNode(System.Xml.XmlNode node)
		{
			// Call base implementation
			base.SaveToXmlNode(node);

			// Cache our parameters in the job file
			if (_table != null && _table != "")
			{
				XmlNode tableNode = node.OwnerDocument.CreateElement("Table");
				tableNode.AppendChild(node.OwnerDocument.CreateTextNode(_table));
				node.AppendChild(tableNode);
			}

			// Flags are stored as presence markers, with only the non-default state written:
			// RemoveExistingRows and IdentityInserts appear only when true, and RollbackOnError
			// appears only when false.
			if (_removeExistingRows)
			{
				XmlNode removeExistingRowsNode = node.OwnerDocument.CreateElement("RemoveExistingRows");
				removeExistingRowsNode.AppendChild(node.OwnerDocument.CreateTextNode("True"));
				node.AppendChild(removeExistingRowsNode);
			}

			if (!_rollbackOnError)
			{
				XmlNode rollbackOnErrorNode = node.OwnerDocument.CreateElement("RollbackOnError");
				rollbackOnErrorNode.AppendChild(node.OwnerDocument.CreateTextNode("False"));
				node.AppendChild(rollbackOnErrorNode);
			}

			if (_identityInserts)
			{
				XmlNode identityInsertsNode = node.OwnerDocument.CreateElement("IdentityInserts");
				identityInsertsNode.AppendChild(node.OwnerDocument.CreateTextNode("True"));
				node.AppendChild(identityInsertsNode);
			}
		}

		public override void LoadFromXmlNode(System.Xml.XmlNode node)
		{
			// Call base implementation
			base.LoadFromXmlNode(node);

			// Get members
			XmlNode tableNode = node.SelectSingleNode("Table");
			if (tableNode != null)
			{
				_table = tableNode.FirstChild.Value;
			}

			// The element's text is ignored and its presence alone flips the flag away from its
			// default. An absent element leaves the current value, so the loaded state matches the
			// saved one when the target is newly constructed.
			XmlNode removeExistingRowsNode = node.SelectSingleNode("RemoveExistingRows");
			if (removeExistingRowsNode != null)
			{
				_removeExistingRows = true;
			}

			XmlNode rollbackOnErrorNode = node.SelectSingleNode("RollbackOnError");
			if (rollbackOnErrorNode != null)
			{
				_rollbackOnError = false;
			}

			XmlNode identityInsertsNode = node.SelectSingleNode("IdentityInserts");
			if (identityInsertsNode != null)
			{
				_identityInserts = true;
			}
		}

		/// <summary>
		/// Copies go through the public setters, so the new instance raises OnChanged for each
		/// value that differs from its defaults, while the original is never touched.
		/// </summary>
		public override Properties Clone()
		{
			OracleWriteProperties retVal = new OracleWriteProperties();

			// Base
			retVal.Server = this.Server;
			retVal.Username = this.Username;
			retVal.Password = this.Password;

			// Dervied
			retVal.Table = _table;
			retVal.RemoveExistingRows = _removeExistingRows;
			retVal.RollbackOnError = _rollbackOnError;
			retVal.IdentityInserts = _identityInserts;

			return retVal;
		}

		#endregion
    }
	#endregion
	
	#region OracleReadProperties

	/// <summary>
	/// Read Oracle Properties.
	/// </summary>
	public class OracleReadProperties : OracleProperties
	{
		private QueryType _queryType;
		private string _query;

		/// <summary>
		/// QueryType.Text is the default, and SaveToXmlNode writes a QueryType element only when
		/// the value differs from it.
		/// </summary>
		public OracleReadProperties() : base()
		{
			_queryType = QueryType.Text;
			_query = "";
		}

		#region Public Properties

		public QueryType QueryType
		{
			get { return _queryType; }
			set
			{
				if (_queryType != value)
				{
					_queryType = value;
					OnChanged();
				}
			}
		}

		public string Query
		{
			get { return _query; }
			set
			{
				if (_query != value)
				{
					_query = value;
					OnChanged();
				}
			}
		}
		#endregion

		#region Method Overrides and Implementaiton

		public override void SaveToXmlNode(System.Xml.XmlNode node)
		{
			// Call base implementation
			base.SaveToXmlNode(node);

			if (_queryType != QueryType.Text)
			{
				XmlNode queryTypeNode = node.OwnerDocument.CreateElement("QueryType");
				// Stored as the enum member's name, which LoadFromXmlNode parses back
				// case-insensitively.
				queryTypeNode.AppendChild(node.OwnerDocument.CreateTextNode(Enum.GetName(typeof(QueryType), _queryType)));
				node.AppendChild(queryTypeNode);
			}

			if (_query != null && _query != "")
			{
				XmlNode queryNode = node.OwnerDocument.CreateElement("Query");
				queryNode.AppendChild(node.OwnerDocument.CreateTextNode(_query));
				node.AppendChild(queryNode);
			}
		}

		public override void LoadFromXmlNode(System.Xml.XmlNode node)
		{
			// Call base implementation
			base.LoadFromXmlNode(node);

			// Get members
			XmlNode queryTypeNode = node.SelectSingleNode("QueryType");
			if (queryTypeNode != null)
			{
				// An unrecognised name is swallowed, so the query type keeps its current value.
				try
				{
					_queryType = (QueryType)Enum.Parse(typeof(QueryType), queryTypeNode.FirstChild.Value, true);
				}
				catch{}
			}

			XmlNode queryNode = node.SelectSingleNode("Query");
			if (queryNode != null)
			{
				_query = queryNode.FirstChild.Value;
			}
		}

		/// <summary>
		/// Builds a fresh instance and copies every setting through the setters, the same way as
		/// the write clone.
		/// </summary>
		public override Properties Clone()
		{
			OracleReadProperties retVal = new OracleReadProperties();

			// Base
			retVal.Server = this.Server;
			retVal.Username = this.Username;
			retVal.Password = this.Password;

			// Dervied
			retVal.QueryType = _queryType;
			retVal.Query = _query;

			return retVal;
		}

		#endregion
    }
	
	#endregion
}
