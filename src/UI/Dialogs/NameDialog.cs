using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Dialogs
{
	/// <summary>
	/// Asks for the name of a new database object. The name must be new unless overwriting is
	/// allowed and confirmed, and hold only letters, digits, underscores and the allowed extras.
	/// </summary>
	public class NameDialog : DataSlaveForm
	{
		private Label _label = new Label();
		private TextBox _name = new TextBox();
		private string _objectType = "Table";
		private string[] _existingNames = new string[0];
		private bool _overwrite;

		public NameDialog()
		{
			Button ok = new Button(), cancel = new Button();
			Text = "New Table";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(300, 90);
			_label.SetBounds(8, 8, 284, 16);
			_label.Text = "Table name:";
			_name.SetBounds(8, 26, 284, 20);
			ok.SetBounds(136, 58, 75, 23);
			ok.Text = "OK";
			ok.Click += new EventHandler(Ok_Click);
			cancel.SetBounds(217, 58, 75, 23);
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { _label, _name, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// The kind of object named, e.g. "Table" or "Database", shown in the captions.
		/// </summary>
		public string ObjectType
		{
			get { return _objectType; }
			set
			{
				_objectType = value;
				Text = "New " + value;
				_label.Text = value + " name:";
			}
		}

		public string ObjectName { get { return _name.Text.Trim(); } set { _name.Text = value; } }
		public string[] ExistingNames { set { _existingNames = value ?? new string[0]; } }
		public bool AllowOverwrite { get; set; }
		public bool AllowSpaces { get; set; }
		public bool AllowHyphens { get; set; }
		public bool AllowPeriods { get; set; }

		/// <summary>
		/// True when the user chose to overwrite an existing object of that name.
		/// </summary>
		public bool Overwrite { get { return _overwrite; } }

		private void Ok_Click(object sender, EventArgs e)
		{
			string name = ObjectName;
			string allowed = @"\w" + (AllowSpaces ? " " : "") + (AllowHyphens ? @"\-" : "") + (AllowPeriods ? @"\." : "");
			string error = null;
			if (name.Length == 0)
				error = "Please enter a name for the " + _objectType.ToLower() + ".";
			else if (!Regex.IsMatch(name, "^[" + allowed + "]+$"))
				error = "A " + _objectType.ToLower() + " name may contain only letters, digits and underscores"
					+ (AllowSpaces ? ", spaces" : "") + (AllowHyphens ? ", hyphens" : "") + (AllowPeriods ? ", periods" : "") + ".";
			_overwrite = Array.FindIndex(_existingNames, n => string.Compare(n, name, true) == 0) >= 0;
			if (error == null && _overwrite && !AllowOverwrite)
				error = "A " + _objectType.ToLower() + " named '" + name + "' already exists.";
			if (error != null)
				MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else if (!_overwrite || MessageBox.Show(this, "A " + _objectType.ToLower() + " named '" + name + "' already exists. Overwrite it?",
				Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				DialogResult = DialogResult.OK;
		}
	}
}
