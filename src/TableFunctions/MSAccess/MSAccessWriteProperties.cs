/*
 * Holds the settings for the database write step: the database, login, system database, database
 * password, target table, and whether to empty the table before the first batch. Each setter
 * raises OnChanged only when the new value differs from the stored one. SaveToXmlNode writes one
 * child element per non-empty setting, and LoadFromXmlNode reads them back by the same element
 * names. Clone copies every value into a new instance, and the property wizard edits that copy.
 */
using System.Xml;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.MSAccess
{
	public class MSAccessWriteProperties : Properties
	{
        #region Private Variables

        private string _database;
        private string _username;
        private string _password;
        private string _systemDatabase;
        private string _databasePassword;
        private string _table;
        private bool _removeExistingRows;

        #endregion 

		
		/// <summary>
		/// Strings start empty rather than null, because Execute detects a missing Database or
		/// Table by comparing with "".
		/// </summary>
		public MSAccessWriteProperties() : base()
		{
            _database = "";
            _username = "";
            _password = "";
            _systemDatabase = "";
            _databasePassword = "";
            _table = "";
            _removeExistingRows = false;
		}

        #region Properties


		public string Database
		{
			get 
			{
				return _database;
			}
			set
			{
				// Assigning the current value is a no-op, so no change notification fires.
				if (_database != value)
				{
					_database = value;
					OnChanged();
				}
			}
		}

		public string Username
		{
			get 
			{
				return _username;
			}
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
			get 
			{
				return _password;
			}
			set
			{
				if (_password != value)
				{
					_password = value;
					OnChanged();
				}
			}
		}

        public string SystemDatabase
        {
            get
            {
                return _systemDatabase;
            }
            set
            {
                if (_systemDatabase != value)
                {
                    _systemDatabase = value;
                    OnChanged();
                }
            }
        }

		public string DatabasePassword
		{
			get 
			{
				return _databasePassword;
			}
			set
			{
				if (_databasePassword != value)
				{
					_databasePassword = value;
					OnChanged();
				}
			}
		}

		public string Table
		{
			get 
			{
				return _table;
			}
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
			get 
			{
				return _removeExistingRows;
			}
			set
			{
				if (_removeExistingRows != value)
				{
					_removeExistingRows = value;
					OnChanged();
				}
			}
		}


        #endregion 

		/// <summary>
		/// Empty strings are omitted, so a default instance writes no child elements. The element
		/// names here must match the ones LoadFromXmlNode selects.
		/// </summary>
		public override void SaveToXmlNode(XmlNode node)
		{
			if (_database != null && _database != "")
			{
				XmlNode element = node.OwnerDocument.CreateElement("Database");
				element.AppendChild(node.OwnerDocument.CreateTextNode(_database));
				node.AppendChild(element);
			}
			if (_username != null & _username != "")
			{
				XmlNode element = node.OwnerDocument.CreateElement("Username");
				element.AppendChild(node.OwnerDocument.CreateTextNode(_username));
				node.AppendChild(element);
			}
			if (_password != null & _password != "")
			{
				XmlNode element = node.OwnerDocument.CreateElement("Password");
				element.AppendChild(node.OwnerDocument.CreateTextNode(_password));
				node.AppendChild(element);
			}
            if (_systemDatabase != null & _systemDatabase != "")
            {
                XmlNode element = node.OwnerDocument.CreateElement("SystemDatabase");
                element.AppendChild(node.OwnerDocument.CreateTextNode(_systemDatabase));
                node.AppendChild(element);
            }
			if (_databasePassword != null & _databasePassword != "")
			{
				XmlNode element = node.OwnerDocument.CreateElement("DatabasePassword");
				element.AppendChild(node.OwnerDocument.CreateTextNode(_databasePassword));
				node.AppendChild(element);
			}
			if (_table != null & _table != "")
			{
				XmlNode element = node.OwnerDocument.CreateElement("Table");
				element.AppendChild(node.OwnerDocument.CreateTextNode(_table));
				node.AppendChild(element);
			}
			// The flag is stored by presence alone; false writes no element.
			if (_removeExistingRows)
			{
				XmlNode element = node.OwnerDocument.CreateElement("RemoveExistingRows");
				element.AppendChild(node.OwnerDocument.CreateTextNode("True"));
				node.AppendChild(element);
			}
		}


		public override void LoadFromXmlNode(XmlNode node)
		{
			XmlNode element;
			// Fields are set directly, bypassing the setters, so loading raises no OnChanged. A
			// missing element leaves that field's current value in place.
			element = node.SelectSingleNode("Database");
			if (element != null)
			{
				// SaveToXmlNode never writes an empty element, so nodes it produced always have a
				// text child here.
				_database = element.FirstChild.Value;
			}

			element = node.SelectSingleNode("Username");
			if (element != null)
			{
				_username = element.FirstChild.Value;
			}
			element = node.SelectSingleNode("Password");
			if (element != null)
			{
				_password = element.FirstChild.Value;
			}
            element = node.SelectSingleNode("SystemDatabase");
            if (element != null)
            {
                _systemDatabase = element.FirstChild.Value;
            }
			element = node.SelectSingleNode("DatabasePassword");
			if (element != null)
			{
				_databasePassword = element.FirstChild.Value;
			}
			element = node.SelectSingleNode("Table");
			if (element != null)
			{
				_table = element.FirstChild.Value;
			}
			element = node.SelectSingleNode("RemoveExistingRows");
			if (element != null)
			{
				// Any RemoveExistingRows element turns the flag on, whatever its text, which
				// matches the "True" written on save.
				_removeExistingRows = true;
			}
		}

		/// <summary>
		/// Values are assigned through the setters of the new instance, so its OnChanged fires for
		/// each value that differs from the defaults. This instance is left unchanged.
		/// </summary>
		public override Properties Clone()
		{
			MSAccessWriteProperties result = new MSAccessWriteProperties();
			result.Database = _database;
			result.Username = _username;
			result.Password = _password;
            result.SystemDatabase = _systemDatabase;
            result.DatabasePassword = _databasePassword;
			result.Table = _table;
			result.RemoveExistingRows = _removeExistingRows;
			return result;
		}

	}
}
