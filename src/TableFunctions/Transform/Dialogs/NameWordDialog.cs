using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using Vallerio.DataSlave.UI;

namespace Vallerio.DataSlave.TableFunctions.Transform.Dialogs
{
	/// <summary>
	/// Asks for one title, family-name prefix or post-nominal letters. OK is enabled only for a
	/// word that is not empty and not already in ExistingWords (lower-case).
	/// </summary>
	public class NameWordDialog : DataSlaveForm
	{
		private Label _label = new Label();
		private TextBox _word = new TextBox();
		private Button _ok;
		private StringCollection _existingWords = new StringCollection();

		public NameWordDialog()
		{
			this.ClientSize = new Size(300, 90);
			this._word.Name = "txtWord";
			this._word.TextChanged += delegate { this._ok.Enabled = this.Word != string.Empty && !this._existingWords.Contains(this.Word.ToLower()); };
			this._ok = AddButtons(this, this._label, this._word);
			this._ok.Enabled = false;
			this.Caption = "Word";
		}

		public string Caption
		{
			set
			{
				this.Text = value;
				this._label.Text = "&" + value;
			}
		}

		public StringCollection ExistingWords { get { return this._existingWords; } }

		public string Word
		{
			get { return this._word.Text.Trim(); }
			set { this._word.Text = value; }
		}

		/// <summary>
		/// Lays out a small dialog: the body controls stacked from the top (one docked Fill takes
		/// the rest) above OK and Cancel. Returns the OK button.
		/// </summary>
		internal static Button AddButtons(Form form, params Control[] body)
		{
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.AutoSize = true;
			buttons.FlowDirection = FlowDirection.RightToLeft;
			Button ok = new Button();
			Button cancel = new Button();
			ok.Name = "butOK";
			ok.Text = "&OK";
			ok.DialogResult = DialogResult.OK;
			cancel.Text = "&Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			// Docking goes from the last added control back, so the buttons are added last.
			for (int i = body.Length - 1; i >= 0; i--)
			{
				if (body[i].Dock == DockStyle.None)
					body[i].Dock = DockStyle.Top;
				form.Controls.Add(body[i]);
			}
			form.Controls.Add(buttons);
			form.AcceptButton = ok;
			form.CancelButton = cancel;
			form.MinimizeBox = false;
			form.MaximizeBox = false;
			form.ShowInTaskbar = false;
			form.StartPosition = FormStartPosition.CenterParent;
			return ok;
		}
	}
}
