/*
 * Holds the connection string, query type and query text for the OLE DB reader, and saves them to
 * and loads them from XML. Each setter raises OnChanged only when the value actually changes.
 */
using System;
using System.Xml;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.OleDb
{
	/// <summary>
	/// Properties class for the OLE DB Read table function add-in.
	/// </summary>
	public class OleDbReadProperties : Properties 
	{
		#region Data Members
		string _connectionString;
		QueryType _queryType;
		string _query;
		#endregion

		public OleDbReadProperties()
		{
			_connectionString = "";
			_queryType = QueryType.TableOrView;
			_query = "";
		}

		#region Properties
		public string ConnectionString
		{
			get { return _connectionString; }
			set
			{
				if(_connectionString != value)
				{
					_connectionString = value;
					OnChanged();
				}
			}
		}

		public QueryType QueryType
		{
			get { return _queryType; }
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
			get { return _query; }
			set
			{
				if(_query != value)
				{
					_query = value;
					OnChanged();
				}
			}
		}
		#endregion

		#region IPersist Members

		public override void SaveToXmlNode(System.Xml.XmlNode node)
		{
			// wrtie out data members
			if(_connectionString != null && _connectionString != string.Empty)
			{
				XmlNode cs = node.OwnerDocument.CreateElement("ConnectionString");
				cs.AppendChild(node.OwnerDocument.CreateTextNode(_connectionString));
				node.AppendChild(cs);
			}

			// Values equal to their defaults are not written, so a fresh instance saves an empty
			// node.
			if(_queryType != QueryType.TableOrView)
			{
				XmlNode qt = node.OwnerDocument.CreateElement("QueryType");
				qt.AppendChild(node.OwnerDocument.CreateTextNode(Enum.GetName(typeof(QueryType), _queryType)));
				node.AppendChild(qt);
			}

			if(_query != null && _query != string.Empty)
			{
				XmlNode q = node.OwnerDocument.CreateElement("Query");
				q.AppendChild(node.OwnerDocument.CreateTextNode(_query));
				node.AppendChild(q);
			}
		}

		/// <summary>
		/// A missing element leaves that field at its current value, and the fields are set
		/// directly, so loading raises no OnChanged.
		/// </summary>
		public override void LoadFromXmlNode(System.Xml.XmlNode node)
		{
			XmlNode cs = node.SelectSingleNode("ConnectionString");
			if(cs != null)
				_connectionString = cs.FirstChild.Value;
			
			XmlNode qt = node.SelectSingleNode("QueryType");
			if(qt != null)
			{
				try{_queryType = (QueryType)Enum.Parse(typeof(QueryType), qt.FirstChild.Value, true);}
				catch{;}
			}

			XmlNode q = node.SelectSingleNode("Query");
			if(q != null)
				_query = q.FirstChild.Value;
		}
		#endregion

        /// <summary>
        /// The copy goes through the setters on a fresh instance, so the clone can be edited
        /// without changing this object.
        /// </summary>
        public override Properties Clone()
        {
            OleDbReadProperties p = new OleDbReadProperties();
            p.ConnectionString = this._connectionString;
            p.QueryType = this._queryType;
            p.Query = this._query;
            return p;
        }
    }
}
