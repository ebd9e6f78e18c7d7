/*
 * Holds the ordered list of column and direction pairs used by the sort, and persists it to and
 * from XML. Each pair becomes a SortColumn element with ColumnName and Direction attributes under
 * a SortColumns element. Clone gives the property wizard a separate object to edit.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using Vallerio.DataSlave.UI;
using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.Mapping;


namespace Vallerio.DataSlave.TableFunctions.Sort
{
	public class SortProperties : Properties
	{
		private ColumnSortCollection _columnSorting = new ColumnSortCollection();

		public ColumnSortCollection ColumnSorting
		{
			get { return _columnSorting; }
			set { _columnSorting = value; }
		}

		public override void SaveToXmlNode(XmlNode node)
		{
			// With no sort columns nothing is written, and loading such a node yields an empty
			// list.
			if (_columnSorting.Count > 0)
			{
				XmlNode columnSortingElement = node.OwnerDocument.CreateElement("SortColumns");
				foreach (ColumnSort col in _columnSorting)
				{
					XmlNode columnElement = node.OwnerDocument.CreateElement("SortColumn");
					XmlAttribute colName = node.OwnerDocument.CreateAttribute("ColumnName");
					colName.Value = col.ColumnName;
					columnElement.Attributes.Append(colName);
					XmlAttribute colDir = node.OwnerDocument.CreateAttribute("Direction");
					colDir.Value = col.Direction.ToString();
					columnElement.Attributes.Append(colDir);
					columnSortingElement.AppendChild(columnElement);
				}
				node.AppendChild(columnSortingElement);
			}
		}

		public override void LoadFromXmlNode(XmlNode node)
		{
			// Initialize sort configuration.
			_columnSorting.Clear();

			XmlNode columnSortingElement = node.SelectSingleNode("SortColumns");
			if (columnSortingElement != null)
			{
				XmlNodeList nodes = columnSortingElement.SelectNodes("SortColumn");
				foreach (XmlNode nod in nodes)
				{
					ColumnSort col = new ColumnSort();
					XmlAttribute attr = nod.Attributes["ColumnName"];
					if (attr != null)
					{
						col.ColumnName = attr.Value;
					}
					attr = nod.Attributes["Direction"];
					if (attr != null)
					{
						// Enum.Parse is case-sensitive here and throws on a name that is not a
						// SortDirections member; a missing attribute keeps the default direction.
						col.Direction = (SortDirections)Enum.Parse(typeof(SortDirections), attr.Value);
					}
					// Entries whose name equals the empty string are dropped, so a SortColumn
					// lacking ColumnName does not reach the sort string.
					if (col.ColumnName != string.Empty)
					{
						_columnSorting.Add(col);
					}
				}
			}
		}

		public override Properties Clone()
		{
			SortProperties result = new SortProperties();
			// The copy holds the collection's Clone rather than the same collection object.
			result.ColumnSorting = _columnSorting.Clone();
			return result;
		}

	}
}
