using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DataSlave.Tests
{
	/// <summary>Gives the tests a user folder of their own and finds controls in windows.</summary>
	public static class TestHome
	{
		public static readonly string Folder = Path.Combine(Path.GetTempPath(), "dataslave-tests-" + Environment.UserName);

		public static void Use()
		{
			Directory.CreateDirectory(Folder);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
			Vallerio.DataSlave.Runtime.Initialize();
		}

		/// <summary>Runs the action on the next window of type T that opens (for modal dialogs).</summary>
		public static void WhenShown<T>(Action<T> action) where T : Form
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				T form = Application.OpenForms.OfType<T>().FirstOrDefault();
				if (form == null) return;
				timer.Stop();
				action(form);
			};
			timer.Start();
		}

		/// <summary>Shows the wizard and does the user's part once it shows; its result.</summary>
		public static DialogResult Drive(Vallerio.DataSlave.UI.Wizard.WizardDialog wizard, Action<Func<string, Control>> user)
		{
			Exception error = null;
			wizard.Shown += delegate
			{
				try { user(name => wizard.Controls.Find(name, true).Single()); }
				catch (Exception e) { error = e; wizard.Close(); }
			};
			DialogResult result = wizard.ShowDialog();
			if (error != null)
				throw new Exception(error.Message, error);
			return result;
		}

		public static object Field(object owner, string name)
		{
			return owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);
		}

		public static T Find<T>(Control parent) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				if (c is T) return (T)c;
				T found = Find<T>(c);
				if (found != null) return found;
			}
			return null;
		}
	}
}
