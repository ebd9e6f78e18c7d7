using System;
using System.Xml;

using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.OleDb
{
	/// <summary>
	/// Properties class for the OLE DB Write table function add-in.
	/// </summary>
	public class OleDbWriteProperties : Properties
	{
		#region Data Members
		string _connectionString;
		string _table;
		bool _removeExistingRows;
		bool _rollbackOnError;
		#endregion

		public OleDbWriteProperties()
		{
			_connectionString = "";
			_table = "";
			_removeExistingRows = false;
			_rollbackOnError = true;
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

		public string Table
		{
			get { return _table; }
			set
			{
				if(_table != value)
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
				if(_removeExistingRows != value)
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
				if(_rollbackOnError != value)
				{
					_rollbackOnError = value;
					OnChanged();
				}
			}
		}
		#endregion

		#region IPersist Members

		/// <summary>
		/// Only values that differ from the constructor defaults are written; RemoveExistingRows
		/// is written when on and RollbackOnError when off.
		/// </summary>
		public override void SaveToXmlNode(XmlNode node)
		{
			if(_connectionString != "")
				Add(node, "ConnectionString", _connectionString);
			if(_table != "")
				Add(node, "Table", _table);
			if(_removeExistingRows)
				Add(node, "RemoveExistingRows", "True");
			if(!_rollbackOnError)
				Add(node, "RollbackOnError", "False");
		}

		private static void Add(XmlNode node, string name, string value)
		{
			XmlNode child = node.OwnerDocument.CreateElement(name);
			child.AppendChild(node.OwnerDocument.CreateTextNode(value));
			node.AppendChild(child);
		}

		/// <summary>
		/// Fields are set directly, so loading raises no change notifications; the two flags are
		/// set by the presence of their elements.
		/// </summary>
		public override void LoadFromXmlNode(XmlNode node)
		{
			XmlNode cs = node.SelectSingleNode("ConnectionString");
			if(cs != null)
				_connectionString = cs.FirstChild.Value;

			XmlNode table = node.SelectSingleNode("Table");
			if(table != null)
				_table = table.FirstChild.Value;

			if(node.SelectSingleNode("RemoveExistingRows") != null)
				_removeExistingRows = true;

			if(node.SelectSingleNode("RollbackOnError") != null)
				_rollbackOnError = false;
		}
		#endregion

		public override Properties Clone()
		{
			OleDbWriteProperties p = new OleDbWriteProperties();
			p.ConnectionString = _connectionString;
			p.Table = _table;
			p.RemoveExistingRows = _removeExistingRows;
			p.RollbackOnError = _rollbackOnError;
			return p;
		}
	}
}
