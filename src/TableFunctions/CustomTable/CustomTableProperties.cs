/*
 * Holds the custom table's column schema and persists it as a "Schema" child element. Clone gives
 * the property wizard its own instance to edit.
 */
using System.Xml;

using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.CustomTable
{
	public class CustomTableProperties : Properties
	{
		SchemaTable _schema;
	
		public CustomTableProperties()
		{
			_schema = new SchemaTable();
		}

		public SchemaTable Schema 
		{
			get
			{
				return _schema;
			}
			set
			{
				// Only a different instance raises OnChanged; assigning the same object again does
				// nothing.
				if (!object.ReferenceEquals(_schema, value))
				{
					_schema = value;
					OnChanged();
				}
			}
		}

		public override void SaveToXmlNode(XmlNode node)
		{
			XmlNode schemaNode = node.OwnerDocument.CreateElement("Schema");
			_schema.SaveToXmlNode(schemaNode);
			// An empty schema writes no Schema element, and on load the schema then stays as the
			// constructor created it.
			if (schemaNode.HasChildNodes) node.AppendChild(schemaNode);
		}

		public override void LoadFromXmlNode(XmlNode node)
		{
			XmlNode schemaNode = node.SelectSingleNode("Schema");
			if (schemaNode != null) _schema.LoadFromXmlNode(schemaNode);
		}

		public override Properties Clone()
		{
			CustomTableProperties props = new CustomTableProperties();
			// Assigning through the setter raises OnChanged on the new instance.
			props.Schema = _schema.Clone();
			return props;
		}
	}
}
