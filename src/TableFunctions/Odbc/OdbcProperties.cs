/*
 * Holds the ODBC connection settings (DSN name, DSN kind, user id and password) for an ODBC table
 * function and persists them as XML child elements. Every property setter calls OnChanged only
 * when the value actually changes. Helper.GetConnectionString turns these values into the ODBC
 * connection string.
 */
namespace Vallerio.DataSlave.TableFunctions.Odbc
{
	using System;
	using System.Xml;
	using Vallerio.DataSlave.Mapping;

	/// <summary>
	/// ODBCProperties specialization of Properties
	/// </summary>
	public abstract class OdbcProperties : Properties
	{
		/// <summary>
		/// Every string field starts empty rather than null, so omitted values are simply absent
		/// from the connection string.
		/// </summary>
		private string _dsn;
		private DsnTypes _dsnType;
		private string	_userId;
		private string	_password;

        /// <summary>
		/// Ctor
		/// </summary>
		public OdbcProperties()
		{
			this._dsn = "";
			// A new instance defaults to a system DSN.
			this._dsnType = DsnTypes.SystemDSN;
			this._userId = "";
			this._password = "";
		}

		/// <summary>
		/// ODBC dsn user wants to use
		/// </summary>
		public string DSN
		{
			get { return this._dsn; }
			set
			{
				// Assigning an equal value is a no-op, so OnChanged fires only on real changes.
				if (this._dsn != value)
				{
					this._dsn = value;
					OnChanged();
				}
			}
		}

		/// <summary>
		/// ODBC dsn type
		/// </summary>
        public DsnTypes DsnType
		{
			get { return this._dsnType; }
			set
			{
				if (this._dsnType != value)
				{
					this._dsnType = value;
					OnChanged();
				}
			}
		}

		/// <summary>
		/// User Id to connect with
		/// </summary>
		public string UserId
		{
			get { return this._userId; }
			set
			{
				if (this._userId != value)
				{
					this._userId = value;
					OnChanged();
				}
			}
		}

		/// <summary>
		/// Password to connect with
		/// </summary>
		public string Password
		{
			get { return this._password; }
			set
			{
				if (this._password != value)
				{
					this._password = value;
					OnChanged();
				}
			}
		}

		#region xml
		public override void SaveToXmlNode(XmlNode node)
		{
            // DsnType is always written, by enum name, while the other elements are written only
            // when non-empty, so an empty value leaves no element.
            XmlNode dsnType = node.OwnerDocument.CreateElement("DsnType");
            dsnType.AppendChild(node.OwnerDocument.CreateTextNode(Enum.GetName(typeof(DsnTypes), _dsnType)));
            node.AppendChild(dsnType);
	    			
            if (this._dsn != null && this._dsn != "")
            {
                XmlNode dsn = node.OwnerDocument.CreateElement("DSN");
                dsn.AppendChild(node.OwnerDocument.CreateTextNode(this._dsn));
                node.AppendChild(dsn);
            }
		    
            if (this._userId != null && this._userId != "")
            {
                XmlNode userId = node.OwnerDocument.CreateElement("UserId");
                userId.AppendChild(node.OwnerDocument.CreateTextNode(this._userId));
                node.AppendChild(userId);
            }

            if (this._password != null && this._password != "")
            {
                XmlNode password = node.OwnerDocument.CreateElement("Password");
                password.AppendChild(node.OwnerDocument.CreateTextNode(this._password));
                node.AppendChild(password);
            }
	    }

		public override void LoadFromXmlNode(XmlNode node)
		{
			// Loading sets fields directly, so OnChanged is not raised; elements that are absent
			// keep the current values.
			XmlNode dsnType = node.SelectSingleNode("DsnType");
			if (dsnType != null)
				try 
				{ 
					// Matching is case-insensitive; an unknown name is ignored and the previous
					// DSN type stays in place.
					this._dsnType = (DsnTypes)Enum.Parse(typeof(DsnTypes), dsnType.FirstChild.Value, true); 
				} 
				catch {}

			// Each element's text is read from its first child node.
			XmlNode dsn = node.SelectSingleNode("DSN");
            if (dsn != null)
			    this._dsn = dsn.FirstChild.Value;

            XmlNode userId = node.SelectSingleNode("UserId");
		    if (userId != null)
		    {
    		    this._userId = userId.FirstChild.Value;
            }	    
	    
			XmlNode password = node.SelectSingleNode("Password");
            if (password != null)
			    this._password = password.FirstChild.Value;	    
	    }
		#endregion
    }
}
