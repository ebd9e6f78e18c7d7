using System;
using System.Windows.Forms;
using System.IO;

using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.MapEditor
{
	public class EditorOutput : OutputStream
	{
		private bool _logToDisk;
		private bool _logAppend;
		private string _logFilename = String.Empty;
		private string _activeLogFilename = String.Empty;
		private bool _logAddTimestamp;
		private bool _logUseMapFilename;

		public bool LogToDisk
		{
			get {return _logToDisk;}
			set {_logToDisk = value;}
		}

		public bool LogAppend
		{
			get {return _logAppend;}
			set {_logAppend = value;}
		}

		public string LogFilename
		{
			get {return _logFilename;}
			set {_logFilename = value;}
		}

		public string ActualLogFilename
		{
			get {return _activeLogFilename;}
		}

		public bool LogAddTimestamp
		{
			get {return _logAddTimestamp;}
			set {_logAddTimestamp = value;}
		}

		public bool LogUseMapFilename
		{
			get {return _logUseMapFilename;}
			set {_logUseMapFilename = value;}
		}

		public override void WriteLine(string line)
		{
			WriteLine(line, true);
		}

		public void WriteLine(string line, bool outputToWindow)
		{
			// Each line is handled separately. Blank or whitespace-only lines reach neither the
			// window nor the log, and any '\r' from CRLF text stays on the line.
			foreach (string ln in line.Split('\n'))
			{
				line = ln;
				if (line.Trim() != String.Empty)
				{
					//  We add identification to the output for use with the log file
					if (outputToWindow)
					{
						base.WriteLine(line);
					}
					// Only the log copy is indented, by 3 spaces per level (Indent 2 adds 6), and
					// prefixed like "14:05:09 > text".
					line = ln.PadLeft(line.Length + (this.Indent * 3), ' ');
					line = String.Format("{0} > {1}", DateTime.Now.ToString("HH:mm:ss"), line);

					if (_logToDisk)
					{
						// We would like to keep the logging as fast as possible so we don't want to use this
						// object to access the output file from different threads
						try
						{
							// The file is opened in append mode and closed for every line. Any
							// failure, including an empty path before ExecutionStarted has run,
							// drops the line silently.
							using (StreamWriter sw = new StreamWriter(_activeLogFilename, true))
							{
								sw.WriteLine(line);
								sw.Close();
							}
						}
						catch
						{
							// No logging is happening
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets the log path used by every later WriteLine, so call it before logging a run.
		/// </summary>
		public void ExecutionStarted(string mapFilename)
		{
			if (_logToDisk)
			{
				try
				{
					// Work out the correct filename. This has the option of depending on the name of the map being used
					// This sets the beginnings of the _activeLogFilename variable which is used everytime we write a line
					_activeLogFilename = _logFilename;
					if (_logUseMapFilename)
					{
						// Keeps the folder and extension of LogFilename: "C:\logs\run.txt" with
						// map "orders.map" gives "C:\logs\orders.txt".
						string fn = Path.GetFileNameWithoutExtension(mapFilename);
						string extension = Path.GetExtension(_logFilename);
						string dir = Path.GetDirectoryName(_logFilename);
						_activeLogFilename = Path.Combine(dir, fn + extension);
					}

					if (_logAddTimestamp)
					{
						string dir = Path.GetDirectoryName(_activeLogFilename);
						string fn = Path.GetFileNameWithoutExtension(_activeLogFilename);
						string extension = Path.GetExtension(_activeLogFilename);
						// "orders.txt" becomes "orders_yyyyMMdd_HHmmss.txt", so runs more than a
						// second apart get separate files.
						fn = fn + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
						_activeLogFilename = Path.Combine(dir, fn + extension);
					}

					if (!_logAppend)
					{
						if (File.Exists(_activeLogFilename))
						{
							File.Delete(_activeLogFilename);
						}
					}
					
					// Now we can write the first few standard lines
					WriteLine("------------------------------------------------------------".PadRight(mapFilename.Length, '-'), false);
					WriteLine("DataSlave Map Editor", false);
					WriteLine(DateTime.Now.ToString("dddd, d MMM yyyy HH:mm:ss"), false);
					if (LicenseInformation.License.IsTrial)
					{
						WriteLine("Trial Licence (" + LicenseInformation.License.TrialDaysRemaining + " days remaining)", false);
					}
					else
					{
						WriteLine("Full Licence (expires " + LicenseInformation.License.Expires.ToString("dd MMM yyyy HH:mm:ss") + ")", false);
					}
					if (mapFilename != String.Empty)
					{
						WriteLine(mapFilename, false);
					}
					WriteLine("------------------------------------------------------------".PadRight(mapFilename.Length, '-'), false);
				}
				catch
				{
					// There was an error so we write nothing
				}
			}
		}
	}
}
