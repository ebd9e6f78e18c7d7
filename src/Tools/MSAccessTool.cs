/*
 * Provides an add-in tool that starts Microsoft Access. The static constructor finds the Access
 * executable once through the registry and caches its path and icon index in static fields. The
 * instance constructor refuses to build the tool when no path was found, and Execute starts the
 * cached path as a new process.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Data;
using System.ComponentModel;
using Microsoft.Win32;
using Vallerio.DataSlave.Extensibility;
using static Vallerio.DataSlave.Runtime;

namespace Vallerio.DataSlave.Tools
{
	[Addin("MS Access Launcher", "Launches MS Access", "Vallerio Software Ltd.", "2.1")]
	public class MSAccessTool : Mapping.Tool, IAddIn
	{
		#region IAddIn Members

		public Guid AddInGuid
		{
			get
			{
				return new Guid("{48FC9BEB-7B6A-4a21-9F43-5C6582CFB030}");
			}
		}

		public string AddInName
		{
			get
			{
				return Name;
			}
		}

		public string AddInDescription
		{
			get
			{
				return Description;
			}
		}

		public string AddInAuthor
		{
			get
			{
				return "Vallerio Software Ltd.";
			}
		}

		public string AddInVersion
		{
			get
			{
				Version Ver = Assembly.GetExecutingAssembly().GetName().Version;
				return Ver.Major + "." + Ver.Minor;
			}
		}

		#endregion

		private static string _path = string.Empty;
		private static int _iconIndex = -1;

		/// <summary>
		/// Resolves the Access.Application ProgID to its CLSID, then reads that class's
		/// LocalServer32 command line to get the executable.
		/// </summary>
		static MSAccessTool()
		{
			RegistryKey Key = Registry.ClassesRoot.OpenSubKey(@"Access.Application\CLSID");
			if(Key != null)
			{
				string TheCLSID = Key.GetValue(string.Empty).ToString();
				Key.Close();
				Key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + TheCLSID + @"\LocalServer32");
				if(Key != null)
				{
					string Path = Key.GetValue(string.Empty).ToString();
				
					// Drops switches after the first slash, so "\"C:\x\MSACCESS.EXE\" /Automation"
					// becomes C:\x\MSACCESS.EXE once quotes and spaces are removed.
					if(Path.IndexOf('/') > -1)
						Path = Path.Substring(0, Path.IndexOf('/'));
					Path = Path.Replace("\"", "").Trim();
					if(File.Exists(Path))
					{
						_path = Path;
						_iconIndex = IconCache.AddFileIcons(_path);
					}
					Key.Close();
				}
			}
		}
		
		public MSAccessTool()
		{
			// An empty path means the static lookup failed.
			if(_path == string.Empty)
				throw new InvalidOperationException("MS Access is not installed.");
		}

		#region Tool Members

		public override string Name { get { return "MS &Access"; } }
		public override string Description { get { return "Launches Microsoft Access"; } }

		#endregion

		#region BaseItem Members

		public override int IconIndex
		{
			get
			{
				return _iconIndex;
			}
		}

		public override void Execute()
		{
			try
			{
				Process.Start(_path);
			}
			catch(Exception ex)
			{
				// Launch errors are shown to the user rather than thrown to the caller.
				MessageBox.Show("Failed to launch MS Access: " + ex.Message);
			}
		}

		#endregion
	}
}
