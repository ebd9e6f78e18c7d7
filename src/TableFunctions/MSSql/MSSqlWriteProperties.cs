/*
 * Adds the destination table and three write options to the shared SQL Server connection settings
 * and stores them as XML beside those settings. Each option is written only when it differs from
 * the constructor default, and loading sets it to the non-default value whenever its element is
 * present, whatever its text.
 */
using System.Xml;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.TableFunctions.MSSql
{
	/// <summary>
	/// Properties for the Write objects
	/// </summary>
	public class MSSqlWriteProperties : MSSqlProperties
	{
		#region Class Construction
		/// <summary>
		/// Saving and loading rely on these defaults: no table, keep existing rows, roll back on
		/// error, no identity inserts.
		/// </summary>
		public MSSqlWriteProperties()
		{
			_table = "";
			_removeExistingRows = false;
			_rollbackOnError = true;
		    _identityInserts = false;
		}
		#endregion

		#region Public Properties
		public string Table
		{
			get {return _table;}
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
			get { return _removeExistingRows; }
			set
			{
				if (_removeExistingRows != value ) 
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
				if (_rollbackOnError != value ) 
				{
					_rollbackOnError = value;
					OnChanged();
				}
			}
		}

        public bool IdentityInserts
        {
            get { return _identityInserts; }
            set
            {
                if (_identityInserts != value)
                {
                    _identityInserts = value;
                    OnChanged();
                }
            }
        }

		#endregion

		#region Overrides Properties

		public override void SaveToXmlNode(XmlNode node)
		{
			XmlNode child;

			base.SaveToXmlNode(node);
			
			// An empty table name writes no element, so loading leaves the table as it was.
			if (!(_table==null) & _table != "")
			{
				child = node.OwnerDocument.CreateElement("Table");
				child.AppendChild(node.OwnerDocument.CreateTextNode(_table));
				node.AppendChild(child);
			}
			
			if (_removeExistingRows == true)
			{
				child = node.OwnerDocument.CreateElement("RemoveExistingRows");
				child.AppendChild(node.OwnerDocument.CreateTextNode("True"));
				node.AppendChild(child);
			}
			if (_rollbackOnError == false)
			{
				child = node.OwnerDocument.CreateElement("RollbackOnError");
				child.AppendChild(node.OwnerDocument.CreateTextNode("False"));
				node.AppendChild(child);
			}
		    if (_identityInserts == true)
		    {
                child = node.OwnerDocument.CreateElement("IdentityInserts");
		        child.AppendChild(node.OwnerDocument.CreateTextNode("True"));
                node.AppendChild(child);                
		    }

		}
		
		public override void LoadFromXmlNode(XmlNode node)
		{
			base.LoadFromXmlNode(node);
			
			XmlNode child;

			child = node.SelectSingleNode("Table");
			// The text is taken from the element's first child node.
			if (child != null)	_table = child.FirstChild.Value;
			
			child = node.SelectSingleNode("RemoveExistingRows");
			// Presence alone decides, so an element holding "False" still turns the option on.
			if (child != null)	_removeExistingRows = true; // it is there...
							
			child = node.SelectSingleNode("RollbackOnError");
			if (child != null)	_rollbackOnError = false; // not default			
			
			child = node.SelectSingleNode("IdentityInserts");
			if (child != null)  _identityInserts = true; // it is there...
		}


		/// <summary>
		/// Copies every setting, base ones included, into a new object so the property wizard can
		/// edit it without touching the original.
		/// </summary>
		public override Properties Clone()
		{
			MSSqlWriteProperties copy = new MSSqlWriteProperties();
			copy.Server = Server;
			copy.Username = Username;
			copy.Password = Password;
			copy.IntegratedSecurity = IntegratedSecurity;
			copy.Database = Database;

			copy.Table = _table;
			copy.RemoveExistingRows = _removeExistingRows;
			copy.RollbackOnError = _rollbackOnError;
		    copy.IdentityInserts = _identityInserts;
			copy.Timeout = Timeout;
			copy.CommandTimeout = CommandTimeout;
			return copy;
		}
		
		#endregion

		#region Class Data
		private string _table;
		private bool _removeExistingRows;
		private bool _rollbackOnError;
	    private bool _identityInserts;
		#endregion
	}
}
