/*
 * Holds the read-specific settings (query type, query text and the zero-date flag) on top of the
 * inherited MySQL connection settings, and persists them as XML. Each setter raises OnChanged only
 * when the value actually changes. Saving writes an element only for a non-default value. Loading
 * leaves the current value in place when an element is absent, so a fresh instance round-trips
 * correctly. Clone gives the property wizard a separate copy to edit.
 */
using System;
using System.Drawing.Design;
using System.Xml;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.MySql
{
    public class MySqlReadProperties : MySqlProperties
    {
        private QueryType _queryType;
        private String _query;
        private bool _allowZeroDates;
        public MySqlReadProperties()
        {
            // These defaults are exactly the values SaveToXmlNode omits.
            _queryType = QueryType.Table;
            _query = "";
            _allowZeroDates = false;
        }

        public QueryType QueryType
        {
            get
            {
                return _queryType;
            }
            set
            {
                if (_queryType != value)
                {
                    _queryType = value;
                    this.OnChanged();
                }
            }
        }

        public String Query
        {
            get
            {
                return _query;
            }
            set
            {
                if (_query != value)
                {
                    _query = value;
                    this.OnChanged();
                }
            }
        }

        public bool AllowZeroDates
        {
            get { return _allowZeroDates; }
            set
            {
                if (_allowZeroDates == value) return;
                _allowZeroDates = value;
                this.OnChanged();
            }
        }

        public override void SaveToXmlNode(XmlNode node)
        {
            base.SaveToXmlNode(node);

            // The enum is stored by name, e.g. a "QueryType" element holding the member name.
            if (_queryType != QueryType.Table)
            {
                XmlNode queryType = node.OwnerDocument.CreateElement("QueryType");
                queryType.AppendChild(node.OwnerDocument.CreateTextNode(Enum.GetName(typeof(QueryType), _queryType)));
                node.AppendChild(queryType);
            }

            // A null or empty query writes nothing; on load it then stays at its current value.
            if (_query != null && _query != "")
            {
                XmlNode query = node.OwnerDocument.CreateElement("Query");
                query.AppendChild(node.OwnerDocument.CreateTextNode(_query));
                node.AppendChild(query);
            }

            if (_allowZeroDates)
            {
                XmlNode azdNode = node.OwnerDocument.CreateElement("AllowZeroDates");
                azdNode.AppendChild(node.OwnerDocument.CreateTextNode("true"));
                node.AppendChild(azdNode);
            }
        }

        public override void LoadFromXmlNode(XmlNode node)
        {
            base.LoadFromXmlNode(node);

            XmlNode queryType = node.SelectSingleNode("QueryType");
            if (queryType != null)
            {
                try
                {
                    // Parsing ignores case. An unknown name is silently ignored and the previous
                    // value is kept.
                    _queryType = (QueryType)Enum.Parse(typeof(QueryType), queryType.FirstChild.Value, true);
                }
                catch { }
            }

            XmlNode query = node.SelectSingleNode("Query");
            if (query != null)
            {
                _query = query.FirstChild.Value;
            }

            XmlNode azNode = node.SelectSingleNode("AllowZeroDates");
            if (azNode != null)
            {
                try
                {
                    // bool.Parse accepts "true" or "false" in any case; any other text is ignored.
                    _allowZeroDates = bool.Parse(azNode.FirstChild.Value);
                }
                catch { }
            }
        }

        /// <summary>
        /// Copies the five connection settings and the three read settings into a new instance
        /// through their setters, so the copy's OnChanged fires only for values that differ from
        /// the defaults.
        /// </summary>
        public override Properties Clone()
        {
            MySqlReadProperties properties =
                new MySqlReadProperties
                {
                    Server = this.Server,
                    Port = this.Port,
                    Username = this.Username,
                    Password = this.Password,
                    Database = this.Database,
                    QueryType = this._queryType,
                    Query = this._query,
                    AllowZeroDates = this._allowZeroDates
                };
          
            return properties;
        }
    }
}
