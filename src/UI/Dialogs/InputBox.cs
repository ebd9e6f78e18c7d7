using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Dialogs
{
	/// <summary>
	/// Asks the user for one line of text: Message above a text box holding Value, with OK and Cancel.
	/// </summary>
	public class InputBox : DataSlaveForm
	{
		private Label _message = new Label();
		private TextBox _value = new TextBox();

		public InputBox()
		{
			Button ok = new Button();
			Button cancel = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			_message.SetBounds(8, 8, 320, 20);
			_value.SetBounds(8, 32, 320, 20);
			ok.SetBounds(172, 62, 75, 23);
			cancel.SetBounds(253, 62, 75, 23);
			Controls.AddRange(new Control[] { _message, _value, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
			ClientSize = new System.Drawing.Size(336, 93);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
		}

		public string Message
		{
			get { return _message.Text; }
			set { _message.Text = value; }
		}

		public string Value
		{
			get { return _value.Text; }
			set { _value.Text = value; }
		}
	}
}
