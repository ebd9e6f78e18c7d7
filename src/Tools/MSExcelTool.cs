/*
 * Finds the Excel executable once through the registry and exposes it as a launchable tool and
 * add-in. The static constructor follows the Excel.Application CLSID to its LocalServer32 command,
 * strips switches and quotes, and caches the path and icon index when the file exists. Instance
 * construction then fails if no path was found, and Execute starts the cached path.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.Tools
{
	/// <summary>
	/// Tool that launches Microsoft Excel.
	/// </summary>
	[Addin("MS Excel Launcher", "Launches MS Excel", "Vallerio Software Ltd.", "2.1")]
	public class MSExcelTool : Tool, IAddIn
	{
		static string _path;
		static int _iconIndex;

		static MSExcelTool()
		{
			_path = string.Empty;
			_iconIndex = -1;

			RegistryKey rk = Registry.ClassesRoot.OpenSubKey(@"Excel.Application\CLSID");
			if (rk != null)
			{
				string clsid = rk.GetValue(string.Empty).ToString();
				rk.Close();
				rk = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid + @"\LocalServer32");
				if (rk != null)
				{
					string path = rk.GetValue(string.Empty).ToString();
					// Text from the first slash onward is dropped, so "C:\Office\EXCEL.EXE
					// /automation" becomes the path plus a trailing space, which Trim removes.
					if (path.IndexOf('/') > -1)
					{
						path = path.Substring(0, path.IndexOf('/'));
					}

					path = path.Replace("\"", "").Trim();

					// A registration pointing to a missing file leaves _path empty and _iconIndex
					// at -1.
					if (File.Exists(path))
					{
						_path = path;
						_iconIndex = IconCache.AddFileIcons(_path);
					}

					rk.Close();
				}
			}
		}


		public MSExcelTool()
		{
			// An empty path means lookup failed, so no instance can be created.
			if (_path == string.Empty)
			{
				throw new InvalidOperationException("MS Excel is not installed.");
			}
		}

		#region IAddIn Members

		public Guid AddInGuid
		{
			get { return new Guid("{D1140F2A-B091-4af9-8CB7-4C8943106335}"); }
		}

		public string AddInName
		{
			get { return this.Name; }
		}

		public string AddInDescription
		{
			get { return this.Description; }
		}

		public string AddInAuthor
		{
			get { return "Vallerio Software Ltd."; }
		}

		public string AddInVersion
		{
			get 
			{
				Version version = Assembly.GetExecutingAssembly().GetName().Version;
				return version.Major + "." + version.Minor;
			}
		}

		#endregion

		#region Tool Members

		public override string Name { get { return "MS &Excel"; } }
		public override string Description { get { return "Launches Microsoft Excel"; } }
		public override int IconIndex { get { return _iconIndex; } }

		public override void Execute()
		{
			try
			{
				System.Diagnostics.Process.Start(_path);
			}
			catch (Exception error)
			{
				MessageBox.Show("Failed to launch MS Excel: " + error.Message);
			}
		}

		#endregion
	}
}
