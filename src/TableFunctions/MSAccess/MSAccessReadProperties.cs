/*
 * Holds the settings for the Access read function: database file, credentials, system database,
 * query kind and query text. Each setter calls OnChanged only when the value actually differs.
 * SaveToXmlNode writes only non-default values as child elements, and LoadFromXmlNode reads them
 * back, so a default instance round-trips with no elements. Clone gives the property page an
 * independent copy to edit.
 */
using System;
using System.Xml;

using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.TableFunctions.MSAccess
{
	public class MSAccessReadProperties : Properties
	{
		#region Constructors (1) 
		
		/// <summary>
		/// These defaults match what SaveToXmlNode skips, so a fresh instance saves no child
		/// elements.
		/// </summary>
		public MSAccessReadProperties()
		{
			_database = "";
			_username = "";
			_password = "";
			_systemDatabase = "";
			_databasePassword = "";
            _queryType = QueryType.Table;
			_query = "";
		}
		#endregion Constructors 

#region Public Properties (7) 

		/// <summary>
		/// Setters compare before assigning; assigning the current value raises no OnChanged.
		/// </summary>
		public string Database
		{
			get{return _database;}
			set
			{
				if(_database != value)
				{
					_database = value;
					OnChanged();
				}
			}
		}
		public string Username
		{
			get{return _username;}
			set
			{
				if(_username != value)
				{
					_username = value;
					OnChanged();
				}
			}
		}
		public string Password
		{
			get{return _password;}
			set
			{
				if(_password != value)
				{
					_password = value;
					OnChanged();
				}
			}
		}
		public string SystemDatabase
		{
			get{return _systemDatabase;}
			set
			{
				if(_systemDatabase != value)
				{
					_systemDatabase = value;
					OnChanged();
				}
			}
		}
		public string DatabasePassword
		{
			get{return _databasePassword;}
			set
			{
				if(_databasePassword != value)
				{
					_databasePassword = value;
					OnChanged();
				}
			}
		}

		/// <summary>
		/// The property shares its name with its enum type; Table is the default and is never
		/// written to XML.
		/// </summary>
		public QueryType QueryType
		 
		{
			get{return _queryType;}
			set
			{
				if(_queryType != value)
				{
					_queryType = value;
					OnChanged();
				}
			}
		}
		public string Query
		 
		{
			get{return _query;}
			set
			{
				if(_query != value)
				{
					_query = value;
					OnChanged();
				}
			}
		}

#endregion Public Properties 

		/// <summary>
		/// Appends elements under node using its owner document; null or empty strings are skipped,
		/// and the query type is written by enum name, for example "SQL", only when it is not
		/// Table.
		/// </summary>
		public override void SaveToXmlNode( XmlNode node )
		{
			if(_database != null && _database != "")
			{
				XmlNode databaseNode = node.OwnerDocument.CreateElement("Database");
				databaseNode.AppendChild(node.OwnerDocument.CreateTextNode(_database));
				node.AppendChild(databaseNode);
			}
			if(_username != null && _username != "")
			{
				XmlNode usernameNode = node.OwnerDocument.CreateElement("Username");
				usernameNode.AppendChild(node.OwnerDocument.CreateTextNode(_username));
				node.AppendChild(usernameNode);
			}
			if(_password != null && _password != "")
			{
				XmlNode passwordNode = node.OwnerDocument.CreateElement("Password");
				passwordNode.AppendChild(node.OwnerDocument.CreateTextNode(_password));
				node.AppendChild(passwordNode);
			}
			if(_systemDatabase != null && _systemDatabase != "")
			{
				XmlNode systemDatabaseNode = node.OwnerDocument.CreateElement("SystemDatabase");
				systemDatabaseNode.AppendChild(node.OwnerDocument.CreateTextNode(_systemDatabase));
				node.AppendChild(systemDatabaseNode);
			}
			if(_databasePassword != null && _databasePassword != "")
			{
				XmlNode databasePasswordNode = node.OwnerDocument.CreateElement("DatabasePassword");
				databasePasswordNode.AppendChild(node.OwnerDocument.CreateTextNode(_databasePassword));
				node.AppendChild(databasePasswordNode);
			}
            if (_queryType != QueryType.Table)
			{
				XmlNode queryTypeNode = node.OwnerDocument.CreateElement("QueryType");
				queryTypeNode.AppendChild(node.OwnerDocument.CreateTextNode(Enum.GetName(typeof(QueryType),_queryType)));
				node.AppendChild(queryTypeNode);
			}
			if(_query != null && _query != "")
			{
				XmlNode queryNode = node.OwnerDocument.CreateElement("Query");
				queryNode.AppendChild(node.OwnerDocument.CreateTextNode(_query));
				node.AppendChild(queryNode);
			}
		}

		/// <summary>
		/// Overwrites only fields whose element is present and leaves the others unchanged, so a
		/// node holding only &lt;Query&gt;Orders&lt;/Query&gt; changes just the query. Fields are
		/// assigned directly, so OnChanged is not raised.
		/// </summary>
		public override void LoadFromXmlNode( XmlNode node )
		{
			XmlNode parameter = node.SelectSingleNode("Database");
			if(parameter != null)
			{
				_database = parameter.FirstChild.Value;
			}
			parameter = node.SelectSingleNode("Username");
			if(parameter != null)
			{
				_username = parameter.FirstChild.Value;
			}
			parameter = node.SelectSingleNode("Password");
			if(parameter != null)
			{
				_password = parameter.FirstChild.Value;
			}
			parameter = node.SelectSingleNode("SystemDatabase");
			if(parameter != null)
			{
				_systemDatabase = parameter.FirstChild.Value;
			}
			parameter = node.SelectSingleNode("DatabasePassword");
			if(parameter != null)
			{
				_databasePassword = parameter.FirstChild.Value;
			}
			parameter = node.SelectSingleNode("QueryType");
			if(parameter != null)
			{
				try
				{
					// Parsing ignores case, so "sql" loads as QueryType.SQL; an unparseable value
					// is swallowed and the previous type is kept.
					this._queryType = (QueryType)Enum.Parse(typeof(QueryType),parameter.FirstChild.Value, true);
				}
				catch{}
			}
			parameter = node.SelectSingleNode("Query");
			if(parameter != null)
			{
				_query = parameter.FirstChild.Value;
			}
		}

		/// <summary>
		/// Copies through the setters of a fresh instance, so OnChanged fires on the clone for each
		/// value that differs from the defaults.
		/// </summary>
		public override Properties Clone()
		{
			MSAccessReadProperties clone = new MSAccessReadProperties();
			clone.Database = _database;
			clone.Username = _username;
			clone.Password = _password;
			clone.SystemDatabase = _systemDatabase;
			clone.DatabasePassword = _databasePassword;
			clone.QueryType = _queryType;
			clone.Query = _query;
			
			return clone;
		}

		#region Fields (1) 

		/// <summary>
		/// Backing fields for the public properties.
		/// </summary>
		private string _database;
		private string _username;
		private string _password;
		private string _systemDatabase;
		private string _databasePassword;
		private QueryType _queryType;
		private string _query;

		#endregion Fields 
	}
}
