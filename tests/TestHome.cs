using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Vallerio.DataSlave.UI.Wizard;
using Xunit;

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

		/// <summary>Shows the wizard and does the user's part, answering in turn each dialog that opens meanwhile; its result.</summary>
		public static DialogResult Drive(WizardDialog wizard, Action<Func<string, Control>> user, params Action<Form>[] dialogs)
		{
			Exception error = null;
			Form answered = wizard;
			int next = 0;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += delegate
			{
				Form top = Application.OpenForms.Count == 0 ? answered : Application.OpenForms[Application.OpenForms.Count - 1];
				if (top == answered || next == dialogs.Length) return;
				answered = top;
				try { dialogs[next++](top); }
				catch (Exception e) { error = e; top.Close(); }
			};
			timer.Start();
			wizard.Shown += delegate
			{
				try { user(name => wizard.Controls.Find(name, true).Single()); }
				catch (Exception e) { error = e; wizard.Close(); }
			};
			DialogResult result = wizard.ShowDialog();
			timer.Dispose();
			if (error != null) throw error;
			Assert.Equal(dialogs.Length, next);
			return result;
		}

		public static void Next(WizardDialog w)
		{
			((Button)typeof(WizardDialog).GetField("butNext", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w)).PerformClick();
		}

		/// <summary>Runs the action on the next window of the class named that opens (for dialogs and message boxes).</summary>
		public static void OnShown(string type, Action<Form> action)
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == type);
				if (form == null) return;
				timer.Stop();
				action(form);
			};
			timer.Start();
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
