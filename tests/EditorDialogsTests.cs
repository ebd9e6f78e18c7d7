/*
 * Tests editor dialogs. The options dialog saves machine settings only on OK, and a freshly loaded
 * UserSettings sees the change. The about box throws a licence exception. The update check reports
 * an unreachable server, a newer version and the latest version, with answers from a local stub
 * server.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Vallerio.DataSlave.MapEditor;
using Xunit;

namespace DataSlave.Tests
{
	public class EditorDialogsTests
	{
		[Fact]
		public void OptionsAreSavedOnOkOnlyAndSeenAfterARestart()
		{
			TestHome.Use();
			string file = System.IO.Path.Combine(Vallerio.DataSlave.Runtime.ApplicationFolder, "MachineSettings.xml");
			// The settings file is deleted first, so its presence afterwards shows that a save
			// happened.
			System.IO.File.Delete(file);
			using (EditorDialog editor = Program.CreateEditor(null))
			{
				TestHome.WhenShown<OptionsDialog>(dialog => ((Button)TestHome.Field(dialog, "butCancel")).PerformClick());
				editor.ShowOptions();
				Assert.False(System.IO.File.Exists(file));
				Vallerio.DataSlave.Runtime.Initialize();

				// The current value is read fresh and flipped, so the test works whichever way it
				// was set.
				bool before = new UserSettingsProbe().AutoExecute;
				TestHome.WhenShown<OptionsDialog>(dialog =>
				{
					((CheckBox)TestHome.Field(dialog, "chkAutoExecute")).Checked = !before;
					((Button)TestHome.Field(dialog, "butOK")).PerformClick();
				});
				editor.ShowOptions();
				Assert.Equal(!before, new UserSettingsProbe().AutoExecute);
				Assert.True(System.IO.File.Exists(file));
				Vallerio.DataSlave.Runtime.Initialize();
			}
		}

		[Fact]
		public void AboutReportsTheLicenceRefusal()
		{
			TestHome.Use();
			Assert.Throws<LicenseException>(() => new AboutBox());
		}

		[Fact]
		public void UpdateCheckTellsWhetherANewerVersionExists()
		{
			TestHome.Use();
			using (EditorDialog editor = Program.CreateEditor(null))
			{
				// No stub is listening yet, so the check cannot reach a server.
				Assert.StartsWith("Could not check", editor.CheckForUpdates());
				Stubs.UpdateServer.UpdateServer server = new Stubs.UpdateServer.UpdateServer();
				server.Start(8731, "99.0", "http://127.0.0.1/download");
				try
				{
					Assert.Equal("A newer version is available from http://127.0.0.1/download", editor.CheckForUpdates());
					server.Stop();
					// A new stub is started on the same port to give the second answer.
					server = new Stubs.UpdateServer.UpdateServer();
					server.Start(8731, "1.0", "http://127.0.0.1/download");
					Assert.Equal("You have the latest version.", editor.CheckForUpdates());
				}
				finally
				{
					server.Stop();
				}
			}
		}

		/// <summary>The user settings as a new start of the program reads them.</summary>
		private class UserSettingsProbe : UserSettings
		{
			public UserSettingsProbe() { Load(); }
		}
	}
}
