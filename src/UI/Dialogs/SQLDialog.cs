using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Dialogs
{
	/// <summary>
	/// Shows an SQL statement before it runs; the user may edit it (SQL) or cancel.
	/// </summary>
	public class SQLDialog : DataSlaveForm
	{
		private TextBox _sql = new TextBox();

		public SQLDialog(string sql)
		{
			Button ok = new Button(), cancel = new Button();
			Text = "SQL";
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size(480, 300);
			_sql.Multiline = true;
			_sql.ScrollBars = ScrollBars.Both;
			_sql.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9);
			_sql.Text = sql;
			_sql.SetBounds(8, 8, 464, 255);
			_sql.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			ok.SetBounds(316, 269, 75, 23);
			ok.Text = "Execute";
			ok.DialogResult = DialogResult.OK;
			cancel.SetBounds(397, 269, 75, 23);
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			ok.Anchor = cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.AddRange(new Control[] { _sql, ok, cancel });
			CancelButton = cancel;
		}

		/// <summary>
		/// The statement as the user left it.
		/// </summary>
		public string SQL { get { return _sql.Text; } }
	}
}
