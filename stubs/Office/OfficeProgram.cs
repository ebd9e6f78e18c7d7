// Stands in for the MS Access and MS Excel programs that MSAccessTool and
// MSExcelTool launch: it opens and names the file it is given.
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Stubs.Office
{
	public static class OfficeProgram
	{
		/// <summary>
		/// Prints the program name and file, then shows them in a window when there is a display.
		/// </summary>
		public static void Run(string name, string file)
		{
			Console.WriteLine(name + ": " + (file == "" ? "(no file)" : file));
			if (Environment.OSVersion.Platform == PlatformID.Unix && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
				return;

			Form form = new Form();
			form.Text = file == "" ? name : System.IO.Path.GetFileName(file) + " - " + name;
			form.Controls.Add(new Label { Text = file, Dock = DockStyle.Fill });
			Application.Run(form);
		}

		/// <summary>
		/// Registers a launcher script the way Office registers its program, for MSAccessTool and
		/// MSExcelTool. They cut the registered text at its first '/', so the script is named without a
		/// folder and is found in the current folder.
		/// </summary>
		public static void Register(string progId, string clsid, string script)
		{
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId + @"\CLSID"))
				key.SetValue("", clsid);
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid + @"\LocalServer32"))
				key.SetValue("", script + " /automation");
		}
	}
}
