/*
 * Holds the query text and query type for an ODBC read, on top of the inherited ODBC connection
 * settings. Each setter raises OnChanged only when the value actually differs. SaveToXmlNode
 * writes each value as a child element only when it differs from its default, and LoadFromXmlNode
 * reads those elements back, keeping the current value when one is absent. Clone copies the
 * connection and query settings into a new instance.
 */
using System;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;

using System.Xml;

namespace Vallerio.DataSlave.TableFunctions.Odbc
{
	public class OdbcReadProperties : OdbcProperties
	{
		#region private fields

		private QueryType	_queryType;
		private	string		_query;

		#endregion

		#region constructors

		public OdbcReadProperties()
		{
			_queryType		= QueryType.Query;
			_query			= "";
		}

		#endregion

		#region public fields

		public QueryType QueryType
		{
			get
			{
				return _queryType;
			}
			set
			{
				if( _queryType != value )
				{
					_queryType = value;
					OnChanged();
				}
			}
		}
		public string Query
		{
			get
			{
				return _query;
			}
			set
			{
				if( _query != value )
				{
					_query = value;
					OnChanged();
				}
			}
		}

		#endregion

		#region methods

		public override void SaveToXmlNode(XmlNode node)
		{
			base.SaveToXmlNode(node);
	
			// QueryType
			if( _queryType != QueryType.Query )
			{
				// The enum name written here is what LoadFromXmlNode parses back,
				// case-insensitively.
				XmlNode queryType = node.OwnerDocument.CreateElement("QueryType");
				queryType.AppendChild(node.OwnerDocument.CreateTextNode(Enum.GetName(typeof(QueryType),_queryType)));

				node.AppendChild(queryType);
			}

			// Query
			if( _query != null && _query != "")
			{
				XmlNode xmlQuery = node.OwnerDocument.CreateElement("Query");
				xmlQuery.AppendChild(node.OwnerDocument.CreateTextNode(_query));

				node.AppendChild(xmlQuery);
			}
		}

		public override void LoadFromXmlNode(XmlNode node)
		{
			base.LoadFromXmlNode(node);

			// Query type
			XmlNode queryType = node.SelectSingleNode("QueryType");
			if( queryType != null )
			{
				try
				{
					// An unrecognised name is ignored, which keeps the type already held (Query
					// for a new instance).
					_queryType = (QueryType)Enum.Parse(typeof(QueryType),queryType.FirstChild.Value,true);
				}
				catch
				{
					// Catch silently
				}
			}
			
			// Query
			XmlNode xmlQuery = node.SelectSingleNode("Query");
			if( xmlQuery != null )
			{
				_query = xmlQuery.FirstChild.Value;
			}
		}

		public override Properties Clone()
		{
			// The copies go through the property setters, so the new instance raises OnChanged for
			// each value that differs from its defaults.
			OdbcReadProperties props =  new OdbcReadProperties();

			// Clone main properties
			props.DsnType			= this.DsnType;
			props.DSN				= this.DSN;
			props.UserId			= this.UserId;
			props.Password			= this.Password;

			// Clone this class's properties
			props.QueryType			= this._queryType;
			props.Query				= this._query;

			return props;
		}

		#endregion

	}
}
