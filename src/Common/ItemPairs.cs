using System.Collections.Generic;
using System.Xml;

namespace Vallerio.DataSlave.Common
{
	/// <summary>
	/// An ordered list of string pairs, such as source and reference column names.
	/// </summary>
	public class ItemPairs : List<ItemPair>
	{
		// Xml routines
		/// <summary>
		/// Each pair is written as an ItemPair element directly under the given node.
		/// </summary>
		public void SaveToXmlNode(XmlNode node)
		{
			foreach (ItemPair pair in this)
			{
				XmlElement element = node.OwnerDocument.CreateElement("ItemPair");
				element.SetAttribute("Item1", pair.Item1);
				element.SetAttribute("Item2", pair.Item2);
				node.AppendChild(element);
			}
		}

		public void LoadFromXmlNode(XmlNode node)
		{
			this.Clear();
			foreach (XmlElement element in node.SelectNodes("ItemPair"))
				this.Add(new ItemPair(element.GetAttribute("Item1"), element.GetAttribute("Item2")));
		}
	}

	/// <summary>
	/// Two related strings.
	/// </summary>
	public class ItemPair
	{
		// Private variables
		private string _item1;
		private string _item2;

		// Construction
		public ItemPair() : this(string.Empty, string.Empty)
		{
		}

		public ItemPair(string item1, string item2)
		{
			this._item1 = item1;
			this._item2 = item2;
		}

		// Public properties
		public string Item1 { get { return this._item1; } set { this._item1 = value; } }
		public string Item2 { get { return this._item2; } set { this._item2 = value; } }

		public ItemPair Clone()
		{
			return new ItemPair(this._item1, this._item2);
		}
	}
}
