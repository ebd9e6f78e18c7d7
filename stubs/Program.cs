// Entry point of the stand-ins assembly: runs the stand-ins that are programs of their own.
using System;
using System.Threading;

namespace Stubs
{
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			string mode = args.Length > 0 ? args[0] : "";
			if (mode == "update-server" && args.Length == 4)
			{
				new UpdateServer.UpdateServer().Start(int.Parse(args[1]), args[2], args[3]);
				Console.WriteLine("Update server on http://127.0.0.1:" + args[1] + "/");
				Thread.Sleep(Timeout.Infinite);
			}
			if (mode == "office" && args.Length >= 2)
			{
				Office.OfficeProgram.Run(args[1], args.Length > 2 ? args[2] : "");
				return 0;
			}
			if (mode == "office-register")
			{
				Office.OfficeProgram.Register("Access.Application", "{73A4C9C1-D68D-11D0-98BF-00A0C90DC8D9}", "msaccess.sh");
				Office.OfficeProgram.Register("Excel.Application", "{00024500-0000-0000-C000-000000000046}", "msexcel.sh");
				return 0;
			}
			Console.Error.WriteLine("usage: Stubs.exe update-server <port> <latestVersion> <downloadUrl>");
			Console.Error.WriteLine("       Stubs.exe office <name> [<file>]");
			Console.Error.WriteLine("       Stubs.exe office-register");
			return 1;
		}
	}
}
