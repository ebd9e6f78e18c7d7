/*
 * Holds the destination table name and three write options on top of the ODBC connection settings
 * of the base class. Each setter raises OnChanged only when the value actually changes. The XML
 * form stores only values that differ from the constructor defaults, so loading treats the mere
 * presence of an element as the non-default value. Clone copies the connection fields and all four
 * options into a new instance.
 */
using System.Xml;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.Odbc
{
	public class OdbcWriteProperties : OdbcProperties
	{
		private string	_table;
		private bool	_removeExistingRows;
		private bool	_rollbackOnError;
		private bool	_bracketColumnNames;

		public OdbcWriteProperties() : base()
		{
			_table				= "";
			_removeExistingRows = false;
			// Rollback is on by default, so a failed write leaves the destination as it was unless
			// the user turns this off.
			_rollbackOnError	= true;
			_bracketColumnNames = false;
		}

		#region Public Properties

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
		public bool BracketColumnNames
		{
			get { return _bracketColumnNames; }
			set 
			{ 
				if(_bracketColumnNames != value)
				{
					_bracketColumnNames = value;
					OnChanged();
				}
			}
		}

		#endregion

		#region Properties Saving/Loading

		public override void SaveToXmlNode(System.Xml.XmlNode node)
		{
			base.SaveToXmlNode (node);

			// An empty table name is not written, so a saved Table element always has a text child
			// for LoadFromXmlNode to read.
			if(_table != null && _table != "")
			{
				XmlNode tableNode = node.OwnerDocument.CreateElement("Table");
				tableNode.AppendChild(node.OwnerDocument.CreateTextNode(_table));
				node.AppendChild(tableNode);
			}

			if(_removeExistingRows)
			{
				XmlNode removeNode	= node.OwnerDocument.CreateElement("RemoveExistingRows");
				removeNode.AppendChild(node.OwnerDocument.CreateTextNode("True"));
				node.AppendChild(removeNode);
			}

			// Only the non-default false is stored, because true is already the constructor
			// default.
			if(!_rollbackOnError)
			{
				XmlNode rollbackNode = node.OwnerDocument.CreateElement("RollbackOnError");
				rollbackNode.AppendChild(node.OwnerDocument.CreateTextNode("False"));
				node.AppendChild(rollbackNode);
			}

			if(_bracketColumnNames)
			{
				XmlNode bracketNode = node.OwnerDocument.CreateElement("BracketColumnNames");
				bracketNode.AppendChild(node.OwnerDocument.CreateTextNode("True"));
				node.AppendChild(bracketNode);
			}
		}

		public override void LoadFromXmlNode(System.Xml.XmlNode node)
		{
			base.LoadFromXmlNode (node);

			// Settings with no element keep their current value, which on a fresh instance is the
			// constructor default.
			XmlNode tableNode = node.SelectSingleNode("Table");
			if(tableNode != null)
			{
				_table = tableNode.FirstChild.Value;
			}

			XmlNode removeNode = node.SelectSingleNode("RemoveExistingRows");
			if(removeNode != null)
			{
				_removeExistingRows = true;
			}

			XmlNode rollbackNode = node.SelectSingleNode("RollbackOnError");
			if(rollbackNode != null)
			{
				// The element's text is not read; its presence alone means rollback is off.
				_rollbackOnError = false;
			}

			XmlNode bracketNode = node.SelectSingleNode("BracketColumnNames");
			if(bracketNode != null)
			{
				_bracketColumnNames = true;
			}

		}

		public override Vallerio.DataSlave.Mapping.Properties Clone()
		{
			// The copy is set through the public setters, so OnChanged may fire on the new
			// instance while it is filled.
			OdbcWriteProperties result = new OdbcWriteProperties();
			result.DsnType		= this.DsnType;
			result.DSN			= this.DSN;
			result.UserId		= this.UserId;
			result.Password		= this.Password;

			result.Table			= _table;
			result.RemoveExistingRows	= _removeExistingRows;
			result.RollbackOnError		= _rollbackOnError;
			result.BracketColumnNames	= _bracketColumnNames;

			return result;
		}

		#endregion
	}
}
