/*
 * Keeps the map editor's main-window placement and docking layout, and saves and restores them as
 * an XML settings file. Save opens a Settings root and lets the virtual SaveToXml write the
 * elements. Load passes every node of the file to the virtual LoadFromXml, which matches element
 * names. The no-argument Save and Load use whatever Filename was last set. Errors while reading or
 * writing are swallowed, so values that fail to parse keep their current values.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using Crownwood.DotNetMagic.Docking;

namespace Vallerio.DataSlave.MapEditor
{
	/// <summary>
	/// Setting for the editor
	/// </summary>
	public class EditorSettings
	{
		//
		// Window members
		//
		private string _filename;
		private FormWindowState _windowState;
		private int _windowLeft;
		private int _windowTop;
		private int _windowWidth;
		private int _windowHeight;
		private DockingManager _windowDocking;

		public EditorSettings()
		{
			_filename = "";

			_windowState = FormWindowState.Normal;

			// The default window sits 50 pixels in from the primary screen's top-left corner and
			// is 100 pixels smaller in each dimension. On a 1920x1080 screen that gives 1820x980
			// at (50,50).
			System.Drawing.Rectangle screenBounds = Screen.PrimaryScreen.Bounds;
			_windowLeft = 50;
			_windowTop = 50;
			_windowWidth = screenBounds.Width - 100;
			_windowHeight = screenBounds.Height - 100;

			_windowDocking = null;

		}
		#region Public properties
		public string Filename
		{
			get { return _filename; }
			set { _filename = value; }
		}

		public FormWindowState WindowState
		{
			get { return _windowState; }
			set { _windowState = value; }
		}

		public int WindowLeft
		{
			get { return _windowLeft; }
			set { _windowLeft = value; }
		}

		public int WindowTop
		{
			get { return _windowTop; }
			set { _windowTop = value; }
		}

		public int WindowWidth
		{
			get { return _windowWidth; }
			set { _windowWidth = value; }
		}

		public int WindowHeight
		{
			get { return _windowHeight; }
			set { _windowHeight = value; }
		}

		public DockingManager WindowDocking
		{
			get { return _windowDocking; }
			set { _windowDocking = value; }
		}
		#endregion

		#region Save and Load Methods
		/// <summary>
		/// Save the settings
		/// </summary>
		public void Save(string filename)
		{
			// Save settings
			_filename = filename;
			Save();
		}

		/// <summary>
		/// Save the settings
		/// </summary>
		public void Save()
		{
			try 
			{
				XmlTextWriter writer = new XmlTextWriter(_filename, null);
				
				// Passing false writes standalone="no" in the XML declaration.
				writer.WriteStartDocument(false);

				writer.WriteComment("Vallerio DataSlave Editor Settings File - DO NOT MODIFY");
				writer.WriteStartElement("Settings");

				// Derived classes can override SaveToXml to add their own elements inside the
				// Settings root.
				SaveToXml(writer);

				writer.WriteEndElement();
				writer.WriteEndDocument();
				
				writer.Close();
			}
			catch (Exception)
			{
			}
		}

	
		/// <summary>
		/// Save the settings
		/// </summary>
		public virtual void SaveToXml(XmlTextWriter writer)
		{
			// WindowState is stored by its enum name, which LoadFromXml parses back without regard
			// to case.
			writer.WriteElementString("WindowState", Enum.GetName(typeof(FormWindowState), _windowState));
			writer.WriteElementString("WindowLeft", _windowLeft.ToString());
			writer.WriteElementString("WindowTop", _windowTop.ToString());
			writer.WriteElementString("WindowWidth", _windowWidth.ToString());
			writer.WriteElementString("WindowHeight", _windowHeight.ToString());
			// If no docking manager has been assigned, no WindowDocking element is written.
			if (_windowDocking != null)
			{
				writer.WriteStartElement("WindowDocking");
				_windowDocking.SaveConfigToXml(writer);
				writer.WriteEndElement();
			}
			
		}

		
		/// <summary>
		/// Load the settings
		/// </summary>
		public void Load(string filename)
		{
			// Load settings
			_filename = filename;
			Load();
		}

		/// <summary>
		/// Load the settings
		/// </summary>
		public void Load()
		{
			try 
			{
				XmlTextReader reader = new XmlTextReader(_filename);
				// With a null resolver, the reader does not fetch external resources such as DTDs.
				reader.XmlResolver = null;
				
				// Every node is passed on, not only elements, and LoadFromXml ignores the ones
				// that are not elements.
				while (reader.Read())
				{
					LoadFromXml(reader);
				}

				reader.Close();
			}
			catch (Exception)
			{
			}
		}

		public virtual void LoadFromXml(XmlTextReader reader)
		{
			if (reader.NodeType == XmlNodeType.Element)
			{
				switch (reader.Name)
				{
					case "WindowState" :
						try
						{
							// An unknown name makes Enum.Parse throw; the empty catch then keeps
							// the current state.
							_windowState = (FormWindowState)Enum.Parse(typeof(FormWindowState), reader.ReadString(), true);
						}
						catch {}
						break;
						
					case "WindowLeft" :
						try
						{
							// Text that is not a number throws here and is ignored, so the field
							// keeps its earlier value.
							_windowLeft = Int32.Parse(reader.ReadString());
						}
						catch {}
						break;
						
					case "WindowTop" :
						try
						{
							_windowTop = Int32.Parse(reader.ReadString());
						}
						catch {}
						break;
						
					case "WindowWidth" :
						try
						{
							_windowWidth = Int32.Parse(reader.ReadString());
						}
						catch {}
						break;
						
					case "WindowHeight" :
						try
						{
							_windowHeight = Int32.Parse(reader.ReadString());
						}
						catch {}
						break;

					case "WindowDocking":
						// The docking manager must be assigned before Load is called; otherwise
						// the saved layout is not applied.
						if (_windowDocking != null)
						{
							try
							{
								// Steps past the WindowDocking start tag, so the docking manager
								// begins reading at its own content.
								reader.Read();
								_windowDocking.LoadConfigFromXml(reader);
							}
							catch {}
						}
						break;
				}
			
			}
		}
		#endregion
	}
}
