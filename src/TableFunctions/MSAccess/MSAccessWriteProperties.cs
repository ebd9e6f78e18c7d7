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

		public override void SaveToXmlNode(XmlNode node)
		{
			if (_database != null && _database != "")
			{
				XmlNode text = node.OwnerDocument.CreateElement("Database");
				text.AppendChild(node.OwnerDocument.CreateTextNode(_database));
				node.AppendChild(text);
			}
			if (_username != null & _username != "")
			{
				XmlNode text = node.OwnerDocument.CreateElement("Username");
				text.AppendChild(node.OwnerDocument.CreateTextNode(_username));
				node.AppendChild(text);
			}
			if (_password != null & _password != "")
			{
				XmlNode text = node.OwnerDocument.CreateElement("Password");
				text.AppendChild(node.OwnerDocument.CreateTextNode(_password));
				node.AppendChild(text);
			}
            if (_systemDatabase != null & _systemDatabase != "")
            {
                XmlNode text = node.OwnerDocument.CreateElement("SystemDatabase");
                text.AppendChild(node.OwnerDocument.CreateTextNode(_systemDatabase));
                node.AppendChild(text);
            }
			if (_databasePassword != null & _databasePassword != "")
			{
				XmlNode text = node.OwnerDocument.CreateElement("DatabasePassword");
				text.AppendChild(node.OwnerDocument.CreateTextNode(_databasePassword));
				node.AppendChild(text);
			}
			if (_table != null & _table != "")
			{
				XmlNode text = node.OwnerDocument.CreateElement("Table");
				text.AppendChild(node.OwnerDocument.CreateTextNode(_table));
				node.AppendChild(text);
			}
			if (_removeExistingRows)
			{
				XmlNode text = node.OwnerDocument.CreateElement("RemoveExistingRows");
				text.AppendChild(node.OwnerDocument.CreateTextNode("True"));
				node.AppendChild(text);
			}
		}


		public override void LoadFromXmlNode(XmlNode node)
		{
			XmlNode text;
			text = node.SelectSingleNode("Database");
			if (text != null)
			{
				_database = text.FirstChild.Value;
			}

			text = node.SelectSingleNode("Username");
			if (text != null)
			{
				_username = text.FirstChild.Value;
			}
			text = node.SelectSingleNode("Password");
			if (text != null)
			{
				_password = text.FirstChild.Value;
			}
            text = node.SelectSingleNode("SystemDatabase");
            if (text != null)
            {
                _systemDatabase = text.FirstChild.Value;
            }
			text = node.SelectSingleNode("DatabasePassword");
			if (text != null)
			{
				_databasePassword = text.FirstChild.Value;
			}
			text = node.SelectSingleNode("Table");
			if (text != null)
			{
				_table = text.FirstChild.Value;
			}
			text = node.SelectSingleNode("RemoveExistingRows");
			if (text != null)
			{
				_removeExistingRows = true;
			}
		}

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
