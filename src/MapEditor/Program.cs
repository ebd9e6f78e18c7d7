using System;
using System.Windows.Forms;
using Vallerio.DataSlave.UI;

namespace Vallerio.DataSlave.MapEditor
{
	/// <summary>
	/// The editor's start.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.Run(CreateEditor(args.Length > 0 ? args[0] : null));
		}

		/// <summary>
		/// Sets up Runtime, loads the user's and the window's settings, applies the theme and
		/// creates the main window (opening mapFile when one is given).
		/// </summary>
		public static EditorDialog CreateEditor(string mapFile)
		{
			Runtime.Initialize();
			// CHM help has no viewer here.
			Preferences.HelpEnabled = Environment.OSVersion.Platform == PlatformID.Win32NT;

			UserSettings userSettings = new UserSettings();
			userSettings.Load();
			Theme.Style = userSettings.Theme;

			return new EditorDialog(userSettings, mapFile);
		}
	}
}
