/*
 * Holds the map editor's per-user preferences. Defaults come from fixed values and the Windows
 * registry, and the settings are kept in a flat XML file under Runtime.UserFolder. Load resets the
 * fields through Initialize and then overwrites only the elements it finds, so a missing file, a
 * missing element or a malformed value leaves the default in place. Save writes the same element
 * names that Load recognises. The recent-files list is a fixed array of MRU_LENGTH slots, newest
 * first, with empty strings marking unused slots.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.Win32;

using Crownwood.DotNetMagic.Common;

using Vallerio.DataSlave;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.MapEditor
{
	public class UserSettings : ICloneable
	{
		/// <summary>
		/// Sets the size of the recent-files array; Load ignores MRU elements beyond this many.
		/// </summary>
		public const int MRU_LENGTH = 5;

		public enum StartupActions
		{
			NewMap,
			OpenLastMap,
			Nothing,
			ShowStartPage
		}

		private const string XML_FILENAME = "UserSettings.xml";

		/// <summary>
		/// Slot 0 holds the newest entry. AddToMRU replaces the whole array rather than editing it
		/// in place.
		/// </summary>
		private string[] _mru;
		private StartupActions _startupAction;
		private ExecutionModes _exportDefaultMode;
		private bool _autoExecute;
		private bool _autoShowProperties;
		private bool _pinnedByDefault;

		private string _userName;
		private string _companyName;

		private VisualStyle _theme;

		private bool _logToDisk;
		private string _logFile;
		private bool _logAppend;
		private bool _logAddTimestamp;
		private bool _logUseMapFilename;

		private bool _autoSizeData;

		private bool _checkForUpdates;

		/// <summary>
		/// Initialized here rather than in Initialize, so Load does not reset it; Load and Save
		/// also never read or write it.
		/// </summary>
		private string _referenceDataFolder = string.Empty;

		public UserSettings()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the constructor and again at the start of Load, so a reload starts from
		/// defaults rather than from earlier values.
		/// </summary>
		private void Initialize()
		{
			_mru = new string[MRU_LENGTH];
			for (int i = 0; i < MRU_LENGTH; i++) _mru[i] = string.Empty;

			_startupAction			= StartupActions.ShowStartPage;
			_autoShowProperties		= false;
			_autoExecute			= true;
			_pinnedByDefault		= true;
			
			_exportDefaultMode		= ExecutionModes.AutoExecute;

			_userName = string.Empty;
			_companyName = string.Empty;

			_theme = VisualStyle.IDE2005;

			_logToDisk = false;
			// Uses Runtime.UserFolder at the moment Initialize runs.
			_logFile = Path.Combine(Runtime.UserFolder, "MapEditor.log");
			_logAppend = true;
			_logAddTimestamp = false;
			_logUseMapFilename = false;

			_autoSizeData = false;

			_checkForUpdates = true;

			// Runs last so registry-derived names replace the empty strings set just above.
			DefaultUserCompanyNames();
		}

		/// <summary>
		/// Tries the Office setup user info first, then the Windows registered owner, then the
		/// logged-on account name. Each registry source overwrites both name fields, but it only
		/// ends the search if it yields a non-empty user name. Convert.ToString of a missing value
		/// gives an empty string, so that case falls through to the next source.
		/// </summary>
		private void DefaultUserCompanyNames()
		{
			RegistryKey rk;

			rk = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\MS Setup (ACME)\User Info");
			if (rk != null)
			{
				_userName = Convert.ToString(rk.GetValue("DefName"));
				_companyName = Convert.ToString(rk.GetValue("DefCompany"));
				rk.Close();

				if (_userName != string.Empty) return;
			}

			rk = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion");
			if (rk != null)
			{
				_userName = Convert.ToString(rk.GetValue("RegisteredOwner"));
				_companyName = Convert.ToString(rk.GetValue("RegisteredOrganization"));
				rk.Close();

				if (_userName != string.Empty) return;
			}

			// Only the user name is set here; the company name keeps whatever an earlier registry
			// source supplied, possibly empty.
			_userName = Environment.UserName;
		}

		/// <summary>
		/// Returns the live array rather than a copy.
		/// </summary>
		public string[] MRU { get { return _mru; } }

		/// <summary>
		/// Puts path at the front, then copies the old entries in order, skipping any equal to
		/// path, until the new array is full. For example, {A,B,C,D,E} plus F gives {F,A,B,C,D},
		/// dropping E. The same list plus C gives {C,A,B,D,E}, with no duplicate.
		/// </summary>
		public void AddToMRU(string path)
		{
			string[] newMRU = new string[MRU_LENGTH];
			newMRU[0] = path;
			for (int i = 1; i < MRU_LENGTH; i++) newMRU[i] = string.Empty;
		
			// src is the next free slot in the new array and dst walks the old one; the loop stops
			// when either runs out.
			for (int src = 1, dst = 0; dst < MRU_LENGTH && src < MRU_LENGTH; dst++)
				if (_mru[dst] != path) newMRU[src++] = _mru[dst];

			_mru = newMRU;
		}

		/// <summary>
		/// Counts non-empty slots anywhere in the array, not the length of a leading run.
		/// </summary>
		public int MRULength
		{
			get
			{
				int mru = 0;
				for (int i = 0; i < MRU_LENGTH; i++) if (_mru[i] != string.Empty) mru ++;
				return mru;
			}
		}

		public StartupActions StartupAction { get { return _startupAction; } set { _startupAction = value; } }
		public bool AutoShowProperties { get { return _autoShowProperties; } set { _autoShowProperties = value; } }
		public bool AutoExecute { get { return _autoExecute; } set { _autoExecute = value; } }
		public bool AutoSizeData { get { return _autoSizeData; } set { _autoSizeData = value; } }
		public bool CheckForUpdates { get { return _checkForUpdates; } set { _checkForUpdates = value; } }
		public bool PinnedByDefault { get { return _pinnedByDefault; } set { _pinnedByDefault = value; } }

		public ExecutionModes ExportDefaultMode { get { return _exportDefaultMode; } set { _exportDefaultMode = value; } }

		public string UserName { get { return _userName; } set { _userName = value; } }

		public string CompanyName { get { return _companyName; } set { _companyName = value; } }

		public string ReferenceDataFolder { get { return _referenceDataFolder; } set { _referenceDataFolder = value; } }

		public VisualStyle Theme { get { return _theme; } set { _theme = value; } }

		public bool LogToDisk { get { return _logToDisk; } set { _logToDisk = value; } }
		public string LogFile { get { return _logFile; } set { _logFile = value; } }
		public bool LogAppend { get { return _logAppend; } set { _logAppend = value; } }
		public bool LogAddTimestamp { get { return _logAddTimestamp; } set { _logAddTimestamp = value; } }
		public bool LogUseMapFilename { get { return _logUseMapFilename; } set { _logUseMapFilename = value; } }

		/// <summary>
		/// Any exception, such as a missing or unreadable file, is swallowed, and Initialize has
		/// already restored the defaults.
		/// </summary>
		public void Load()
		{
			string path = Path.Combine(Runtime.UserFolder, XML_FILENAME);

			try
			{
				Initialize();

				XmlTextReader reader = new XmlTextReader(path);
				// Stops the reader from fetching any external resource referenced by the document.
				reader.XmlResolver = null;
				// MRU elements fill slots in document order. Save writes newest first, so the
				// order survives a round trip.
				int mru = 0;

				while (reader.Read())
				{
					// A bad value, such as a non-boolean string, is skipped, leaving that field's
					// default while reading continues.
					try
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							// Names match case-sensitively. Unrecognised elements, including the
							// Settings root, fall through untouched, while enum values parse
							// case-insensitively.
							switch (reader.Name)
							{
								case "StartupAction": _startupAction = (StartupActions) Enum.Parse(typeof(StartupActions), reader.ReadString(), true); break;
								case "MRU": if (mru < MRU_LENGTH) _mru[mru++] = reader.ReadString(); break;
								case "AutoSizeData": _autoSizeData = bool.Parse(reader.ReadString()); break;
								case "CheckForUpdates": _checkForUpdates = bool.Parse(reader.ReadString()); break;
								case "AutoExecute": _autoExecute = bool.Parse(reader.ReadString()); break;
								case "AutoShowProperties": _autoShowProperties = bool.Parse(reader.ReadString()); break;
								case "PinnedByDefault": _pinnedByDefault = bool.Parse(reader.ReadString()); break;
								case "ExportDefaultMode": _exportDefaultMode = (ExecutionModes) Enum.Parse(typeof(ExecutionModes), reader.ReadString(), true); break;
								case "UserName": _userName = reader.ReadString(); break;
								case "CompanyName": _companyName = reader.ReadString(); break;
								case "Theme": _theme = (VisualStyle) Enum.Parse(typeof(VisualStyle), reader.ReadString(), true); break;
								case "LogToDisk": _logToDisk = bool.Parse(reader.ReadString()); break;
								case "LogFile": _logFile = reader.ReadString(); break;
								case "LogAppend": _logAppend = bool.Parse(reader.ReadString()); break;
								case "LogAddTimestamp": _logAddTimestamp = bool.Parse(reader.ReadString()); break;
								case "LogUseMapFilename": _logUseMapFilename = bool.Parse(reader.ReadString()); break;
							}
						}
					}
					catch
					{
					}
				}
				reader.Close();
			}
			catch(Exception)
			{
			}
		}

		public bool IsWritable
		{
			// Checks the same path that Save writes to.
			get { return Runtime.IsFileWritable(Path.Combine(Runtime.UserFolder, XML_FILENAME)); }
		}

		/// <summary>
		/// Creates the user folder if needed and overwrites the file. Errors are swallowed, so
		/// callers get no failure signal; IsWritable is the available check.
		/// </summary>
		public void Save()
		{
			string path = string.Empty;

			try
			{
				string folder = Runtime.UserFolder;
				if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);

				path = Path.Combine(folder, XML_FILENAME);
				
				XmlTextWriter writer = new XmlTextWriter(path, null);
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument(false);

				writer.WriteComment("Vallerio DataSlave - Map Editor User Settings - DO NOT MODIFY");
				writer.WriteStartElement("Settings");

				// Enum names and bool.ToString output ("True"/"False") are exactly what Enum.Parse
				// and bool.Parse in Load accept.
				writer.WriteElementString("StartupAction", Enum.GetName(typeof(StartupActions), _startupAction));
				// Empty slots are not written, so a later Load packs the remaining entries into
				// the leading slots.
				for (int i = 0; i < MRU_LENGTH; i++) if (_mru[i] != string.Empty) writer.WriteElementString("MRU", _mru[i]);
				
				writer.WriteElementString("AutoShowProperties", _autoShowProperties.ToString());
				writer.WriteElementString("PinnedByDefault", _pinnedByDefault.ToString());

				writer.WriteElementString("AutoExecute", _autoExecute.ToString());
				writer.WriteElementString("ExportDefaultMode", Enum.GetName(typeof(ExecutionModes), _exportDefaultMode));

				writer.WriteElementString("UserName", _userName);
				writer.WriteElementString("CompanyName", _companyName);

				writer.WriteElementString("Theme", Enum.GetName(typeof(VisualStyle), _theme));

				writer.WriteElementString("LogToDisk", _logToDisk.ToString());
				writer.WriteElementString("LogFile", _logFile);
				writer.WriteElementString("LogAppend", _logAppend.ToString());
				writer.WriteElementString("LogAddTimestamp", _logAddTimestamp.ToString());
				writer.WriteElementString("LogUseMapFilename", _logUseMapFilename.ToString());

				writer.WriteElementString("AutoSizeData", _autoSizeData.ToString());
				writer.WriteElementString("CheckForUpdates", _checkForUpdates.ToString());
				
				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Close();
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Builds a fresh instance and copies the settings through the public properties.
		/// </summary>
		public object Clone()
		{
			UserSettings clone = new UserSettings();

			clone.StartupAction			= _startupAction;
			// Replays the entries from oldest to newest, because each AddToMRU pushes to the
			// front. For example, {A,B,"","",""} adds the empty slots, then B, then A, ending as
			// {A,B,"","",""}.
			for (int i = MRU_LENGTH; i > 0; i--) clone.AddToMRU(_mru[i - 1]);

			clone.AutoShowProperties	= _autoShowProperties;
			clone.AutoExecute			= _autoExecute;
			clone.PinnedByDefault		= _pinnedByDefault;
			clone.ExportDefaultMode		= _exportDefaultMode;
			clone.UserName				= _userName;
			clone.CompanyName			= _companyName;
			clone.Theme					= _theme;
			clone.LogToDisk				= _logToDisk;
			clone.LogFile				= _logFile;
			clone.LogAppend				= _logAppend;
			clone.LogAddTimestamp		= _logAddTimestamp;		
			clone.LogUseMapFilename		= _logUseMapFilename;
			clone.AutoSizeData			= _autoSizeData;
			clone.CheckForUpdates		= _checkForUpdates;

			return clone;
		}
	}
}
