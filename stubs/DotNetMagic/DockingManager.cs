// Stand-in for Crownwood DotNetMagic: DockingManager, on plain Windows Forms. Panels are docked
// in the host with a Splitter beside each; the layout (size and visibility by title) goes to XML.
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Docking
{
	public class DockingManager
	{
		private class Entry
		{
			public Control Control;
			public Splitter Splitter;
			public string Title;
			public bool Shown = true;
		}

		private ContainerControl _host;
		private ArrayList _panels = new ArrayList();

		public DockingManager(ContainerControl host, VisualStyle style)
		{
			_host = host;
		}

		/// <summary>
		/// Docks the control at an edge of the host with a Splitter on its inner side, laid out
		/// after the host's edge controls (menus, tool and status bars, earlier panels) and before
		/// its Fill control, so they sit between the two.
		/// </summary>
		public void Add(Control control, string title, DockStyle dock)
		{
			Entry p = new Entry();
			p.Control = control;
			p.Title = title;
			p.Splitter = new Splitter();
			p.Splitter.Dock = dock;
			control.Dock = dock;

			// Windows Forms docks from the last child to the first, so both go just after the
			// last Fill child.
			int i = 0;
			foreach (Control c in _host.Controls)
				if (c.Dock == DockStyle.Fill) i = _host.Controls.IndexOf(c) + 1;
			_host.Controls.Add(control);
			_host.Controls.Add(p.Splitter);
			_host.Controls.SetChildIndex(p.Splitter, i);
			_host.Controls.SetChildIndex(control, i + 1);

			control.VisibleChanged += delegate
			{
				p.Splitter.Visible = control.Visible;
				// A hidden host hides its children too; that is not the panel's own state.
				if (control.Visible || _host.Visible) p.Shown = control.Visible;
			};
			_panels.Add(p);
		}

		private static bool Vertical(Control c)
		{
			return c.Dock == DockStyle.Left || c.Dock == DockStyle.Right;
		}

		/// <summary>
		/// Writes one Panel element (Title, Size, Visible) per added control into the open element.
		/// </summary>
		public void SaveConfigToXml(XmlTextWriter writer)
		{
			writer.WriteStartElement("Panels");
			foreach (Entry p in _panels)
			{
				writer.WriteStartElement("Panel");
				writer.WriteElementString("Title", p.Title);
				writer.WriteElementString("Size", (Vertical(p.Control) ? p.Control.Width : p.Control.Height).ToString());
				writer.WriteElementString("Visible", p.Shown.ToString());
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads the Panels element at the reader (leaving the reader just past it) and applies
		/// each entry to the panel with that title. Unknown titles and bad values are skipped.
		/// </summary>
		public void LoadConfigFromXml(XmlTextReader reader)
		{
			reader.MoveToContent();
			if (reader.NodeType != XmlNodeType.Element || reader.Name != "Panels") return;
			XmlNode panels = new XmlDocument().ReadNode(reader);
			foreach (XmlNode n in panels.SelectNodes("Panel"))
				foreach (Entry p in _panels)
				{
					if (n["Title"] == null || p.Title != n["Title"].InnerText) continue;
					int size;
					if (n["Size"] != null && int.TryParse(n["Size"].InnerText, out size) && size > 0)
					{
						if (Vertical(p.Control)) p.Control.Width = size;
						else p.Control.Height = size;
					}
					bool shown;
					if (n["Visible"] != null && bool.TryParse(n["Visible"].InnerText, out shown))
					{
						p.Shown = shown;
						p.Control.Visible = shown;
					}
				}
		}
	}
}
