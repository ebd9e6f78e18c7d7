/*
 * Holds the connection settings, group and selected field ids for the reader, saves and loads them
 * as child elements of an XML node, and makes a copy for the property wizard. Empty strings and an
 * empty id list are the defaults and are skipped when saving. On load, elements that are absent
 * leave the current values as they are.
 */
using System;
using System.Xml;
using Vallerio.DataSlave.Mapping;
using System.Text;

namespace Vallerio.DataSlave.TableFunctions.Act6
{
	/// <summary>
	/// Properties used by Act6Read table function
	/// </summary>
	public class Act6ReadProperties : Properties
	{
		private string _database;
		private string _username;
		private string _password;
		private string _group;
		private short[] _fieldIds;

		public Act6ReadProperties()
		{
			_database = "";
			_username = "";
			_password = "";
			_group = "";
			// An empty array, not null, so Length checks and Clone never fail.
			_fieldIds = new short[0];
		}

		public string Database
		{
			get 
			{
				return _database;
			}
			set 
			{
				_database = value;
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
				_username = value;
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
				_password = value;
			}
		}

		public string Group
		{
			get 
			{
				return _group;
			}
			set 
			{
				_group = value;
			}
		}

		public short[] FieldIds
		{
			get 
			{
				return _fieldIds;
			}
			set 
			{
				_fieldIds = value;
			}
		}

		public override void SaveToXmlNode(XmlNode node)
		{				
			if (_database != "") 
			{
				XmlNode child = node.OwnerDocument.CreateElement("Database");
				child.AppendChild(node.OwnerDocument.CreateTextNode(_database));
				node.AppendChild(child);
			}

			if (_username != "") 
			{
				XmlNode child = node.OwnerDocument.CreateElement("Username");
				child.AppendChild(node.OwnerDocument.CreateTextNode(_username));
				node.AppendChild(child);
			}

			if (_password != "") 
			{
				XmlNode child = node.OwnerDocument.CreateElement("Password");
				child.AppendChild(node.OwnerDocument.CreateTextNode(_password));
				node.AppendChild(child);
			}

			if (_group != "") 
			{
				XmlNode child = node.OwnerDocument.CreateElement("Group");
				// Group is written as a CDATA section while the other values are text nodes;
				// loading reads FirstChild.Value for both.
				child.AppendChild(node.OwnerDocument.CreateCDataSection(_group));
				node.AppendChild(child);
			}

			if (_fieldIds.Length > 0) 
			{
				XmlNode child = node.OwnerDocument.CreateElement("FieldIds");
				StringBuilder builder = new StringBuilder();
				for (int i = 0; i < _fieldIds.Length; i++) 
				{
					// Joins the ids with commas and no trailing separator, so {3, 7, 12} becomes
					// "3,7,12".
					builder.Append((i == 0 ? "" : ",")+ _fieldIds[i].ToString());
				}
				child.AppendChild(node.OwnerDocument.CreateTextNode(builder.ToString()));
				node.AppendChild(child);
			}
		}

		public override void LoadFromXmlNode(XmlNode node)
		{
			XmlNode n;
			n = node.SelectSingleNode("Database");
			if (n != null) 
			{
				// Saving never writes an empty element, so an element produced by SaveToXmlNode
				// always has a first child.
				_database = n.FirstChild.Value;
			}
			
			n = node.SelectSingleNode("Username");
			if (n != null) 
			{
				_username = n.FirstChild.Value;
			}

			n = node.SelectSingleNode("Password");
			if (n != null) 
			{
				_password = n.FirstChild.Value;
			}

			n = node.SelectSingleNode("Group");
			if (n != null) 
			{
				_group = n.FirstChild.Value;
			}

			n = node.SelectSingleNode("FieldIds");
			if (n != null) 
			{
				try
				{
					// Any id that fails to parse as a short resets the whole list to empty rather
					// than keeping the ids read so far, so "3,x" loads as no ids.
					string[] ids = n.FirstChild.Value.Split(',');
					_fieldIds = new short[ids.Length];
					for (int i = 0; i < ids.Length; i++) 
					{
						_fieldIds[i] = short.Parse(ids[i]);
					}
				}
				catch 
				{
					_fieldIds = new short[0];
				}
			}
		}

		public override Properties Clone()
		{
			Act6ReadProperties properties = new Act6ReadProperties();
			properties.Database = this._database;
			properties.Username = this._username;
			properties.Password = this._password;
			properties.Group = this._group;
			// The array is copied so wizard edits cannot change this object's ids; the strings are
			// immutable and are simply shared.
			properties.FieldIds = (short[])this._fieldIds.Clone();
			return properties;
		}
	}
}
