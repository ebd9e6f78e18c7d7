using System;
using System.Xml;

namespace Vallerio.DataSlave.Mapping
{
	/// <summary>
	/// The settings of a function, saved with the map and edited on a copy by its property page.
	/// </summary>
	public abstract class Properties
	{
		// Events
		public event EventHandler Changed;

		protected void OnChanged()
		{
			if (this.Changed != null)
				this.Changed(this, EventArgs.Empty);
		}

		// Public methods
		public abstract Properties Clone();

		// Xml routines
		public abstract void SaveToXmlNode(XmlNode node);
		public abstract void LoadFromXmlNode(XmlNode node);
	}
}
