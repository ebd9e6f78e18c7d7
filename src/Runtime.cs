#region Using Directives
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
#endregion

namespace Vallerio.DataSlave
{
	/// <summary>
	/// Process-wide state shared by the editor and every add-in: folders, machine settings,
	/// the loaded add-ins and the icon cache. Initialize() is called once by the program's start.
	/// </summary>
	public static class Runtime
	{
		//
		// Fields
		//
		private static ArrayList _addIns;
		private static MachineSettings _machineSettings;

		/// <summary>File extension of saved schema files.</summary>
		public const string SchemaExtension = ".dsschema";

		//
		// Initialization
		//
		/// <summary>Loads the machine settings, fills the icon cache and loads the add-ins.</summary>
		public static void Initialize()
		{
			IconCache.Initialize();
			_machineSettings = MachineSettings.Load();
			LoadAddIns();
		}

		/// <summary>Finds every add-in class of the program and keeps a descriptor of each.</summary>
		private static void LoadAddIns()
		{
			_addIns = new ArrayList();
			foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
			{
				if (type.IsAbstract || !typeof(IAddIn).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
				{
					continue;
				}
				AddinAttribute attribute = (AddinAttribute)Attribute.GetCustomAttribute(type, typeof(AddinAttribute));
				if (attribute != null)
				{
					_addIns.Add(new AddIn(type, attribute.Name, attribute.Description, attribute.Author, attribute.Version));
					continue;
				}
				try
				{
					IAddIn addIn = (IAddIn)Activator.CreateInstance(type);
					_addIns.Add(new AddIn(type, addIn.AddInName, addIn.AddInDescription, addIn.AddInAuthor, addIn.AddInVersion));
				}
				catch (Exception)
				{
					// An add-in that cannot be created here (its outside program is missing) is not offered.
				}
			}
		}

		//
		// Properties
		//
		/// <summary>The folder the program runs from.</summary>
		public static string ApplicationFolder
		{
			get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
		}

		/// <summary>The current user's settings folder (created when missing).</summary>
		public static string UserFolder
		{
			get
			{
				string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DataSlave");
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		public static string Version
		{
			get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
		}

		public static MachineSettings MachineSettings
		{
			get
			{
				if (_machineSettings == null) _machineSettings = MachineSettings.Load();
				return _machineSettings;
			}
		}

		/// <summary>Descriptors (AddIn) of the loaded add-ins.</summary>
		public static IList AddIns
		{
			get
			{
				if (_addIns == null) LoadAddIns();
				return _addIns;
			}
		}

		//
		// Methods
		//
		/// <summary>The text shown for a value on the map: empty for null or DBNull.</summary>
		public static string ValueToString(object value)
		{
			if (value == null || value == DBNull.Value) return string.Empty;
			if (value is System.Data.DataTable) return ((System.Data.DataTable)value).Rows.Count + " rows";
			return value.ToString();
		}

		/// <summary>True when the file can be written (a file created to find out is removed again).</summary>
		public static bool IsFileWritable(string path)
		{
			try
			{
				bool existed = File.Exists(path);
				using (new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite)) { }
				if (!existed) File.Delete(path);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// The images every map object draws with. The base set holds the slots of Common.Icons;
		/// add-ins append their own with AddIcons.
		/// </summary>
		public static class IconCache
		{
			private static ImageList _imageList16x16;
			private static ImageList _imageList32x32;
			private static ImageList _imageList48x48;

			/// <summary>Slots after the base set, used by the list editors' buttons.</summary>
			public enum Icons16x16
			{
				ListAdd = Icons.RunManual + 1,
				ListRemove,
				PageWhiteText
			}

			internal static void Initialize()
			{
				if (_imageList16x16 != null) return;
				_imageList16x16 = NewList(16);
				_imageList32x32 = NewList(32);
				_imageList48x48 = NewList(48);
				Icon blank = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Vallerio.DataSlave.blank.ico"));
				for (int i = 0; i <= (int)Icons16x16.PageWhiteText; i++)
				{
					AddIcons(blank, blank, blank);
				}
			}

			private static ImageList NewList(int size)
			{
				ImageList list = new ImageList();
				list.ColorDepth = ColorDepth.Depth32Bit;
				list.ImageSize = new Size(size, size);
				return list;
			}

			/// <summary>True on Windows XP or later, whose icons carry the _xp suffix.</summary>
			public static bool IsXPorLater
			{
				get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(5, 1); }
			}

			public static ImageList ImageList16x16
			{
				get { Initialize(); return _imageList16x16; }
			}

			public static ImageList ImageList32x32
			{
				get { Initialize(); return _imageList32x32; }
			}

			/// <summary>Adds one icon in three sizes and returns its index.</summary>
			public static int AddIcons(Icon small16, Icon medium32, Icon large48)
			{
				Initialize();
				_imageList16x16.Images.Add(small16);
				_imageList32x32.Images.Add(medium32);
				_imageList48x48.Images.Add(large48);
				return _imageList16x16.Images.Count - 1;
			}

			/// <summary>Adds the icon of a program file and returns its index.</summary>
			public static int AddFileIcons(string exePath)
			{
				Icon icon;
				try
				{
					icon = Icon.ExtractAssociatedIcon(exePath);
				}
				catch (Exception)
				{
					icon = null;
				}
				if (icon == null) return (int)Icons.Unknown;
				return AddIcons(icon, icon, icon);
			}

			public static void DrawIcon(int index, IconSizes size, Graphics g, int x, int y)
			{
				Initialize();
				ImageList list = size <= IconSizes.Small ? ImageList16x16 : size <= IconSizes.Medium ? _imageList32x32 : _imageList48x48;
				if (index >= 0 && index < list.Images.Count) list.Draw(g, x, y, index);
			}
		}
	}

	/// <summary>
	/// Settings shared by every user of the machine, kept in MachineSettings.xml beside the program.
	/// </summary>
	public class MachineSettings
	{
		private const string XML_FILENAME = "MachineSettings.xml";
		private string _referenceFolder;
		private bool _showToolTips = true;

		private static string FilePath
		{
			get { return Path.Combine(Runtime.ApplicationFolder, XML_FILENAME); }
		}

		internal static MachineSettings Load()
		{
			MachineSettings settings = new MachineSettings();
			settings._referenceFolder = Path.Combine(Runtime.ApplicationFolder, "Reference");
			if (File.Exists(FilePath))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(FilePath);
				XmlNode node = doc.DocumentElement.SelectSingleNode("ReferenceFolder");
				if (node != null) settings._referenceFolder = node.InnerText;
				node = doc.DocumentElement.SelectSingleNode("ShowToolTips");
				if (node != null) settings._showToolTips = bool.Parse(node.InnerText);
			}
			Directory.CreateDirectory(settings._referenceFolder);
			return settings;
		}

		/// <summary>Folder of the reference data files (name words, abbreviations, alias lists).</summary>
		public string ReferenceFolder
		{
			get { return _referenceFolder; }
			set { _referenceFolder = value; }
		}

		public bool ShowToolTips
		{
			get { return _showToolTips; }
			set { _showToolTips = value; }
		}

		public bool IsWritable
		{
			get { return Runtime.IsFileWritable(FilePath); }
		}

		public void Save()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("MachineSettings");
			doc.AppendChild(root);
			root.AppendChild(doc.CreateElement("ReferenceFolder")).InnerText = _referenceFolder;
			root.AppendChild(doc.CreateElement("ShowToolTips")).InnerText = _showToolTips.ToString();
			doc.Save(FilePath);
		}
	}
}

namespace Vallerio.DataSlave.Extensibility
{
	/// <summary>Describes a loaded add-in: its class and its informational properties.</summary>
	public class AddIn
	{
		public readonly Type Type;
		public readonly string Name;
		public readonly string Description;
		public readonly string Author;
		public readonly string Version;

		public AddIn(Type type, string name, string description, string author, string version)
		{
			Type = type;
			Name = name;
			Description = description;
			Author = author;
			Version = version;
		}
	}

	/// <summary>Names an add-in without creating it.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class AddinAttribute : Attribute
	{
		public readonly string Name;
		public readonly string Description;
		public readonly string Author;
		public readonly string Version;

		public AddinAttribute(string name, string description, string author, string version)
		{
			Name = name;
			Description = description;
			Author = author;
			Version = version;
		}
	}
}
