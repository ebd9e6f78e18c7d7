// Stands in for the OLE DB Service Components' Data Links dialog (MSDASC COM), which has no Linux build:
// a plain window where the user types the connection string.
using System.Windows.Forms;

namespace MSDASC
{
	public interface DataLinks
	{
		int hWnd { get; set; }
		object PromptNew();
		bool PromptEdit(ref object connection);
	}

	public class DataLinksClass : DataLinks
	{
		public int hWnd { get; set; }

		/// <summary>A new ADODB connection with the typed string, or null when cancelled.</summary>
		public object PromptNew()
		{
			string text = Prompt("");
			return text == null ? null : new ADODB.ConnectionClass { ConnectionString = text };
		}

		/// <summary>Edits the ADODB connection's string; false when cancelled.</summary>
		public bool PromptEdit(ref object connection)
		{
			var c = (ADODB._Connection)connection;
			string text = Prompt(c.ConnectionString);
			if (text != null) c.ConnectionString = text;
			return text != null;
		}

		static string Prompt(string text)
		{
			using (var form = new Form { Text = "Data Link Properties", ClientSize = new System.Drawing.Size(420, 130), FormBorderStyle = FormBorderStyle.FixedDialog })
			{
				var box = new TextBox { Name = "txtConnectionString", Text = text, Multiline = true, Bounds = new System.Drawing.Rectangle(8, 8, 404, 80) };
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new System.Drawing.Rectangle(256, 98, 75, 23) };
				var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new System.Drawing.Rectangle(337, 98, 75, 23) };
				form.Controls.AddRange(new Control[] { box, ok, cancel });
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				return form.ShowDialog() == DialogResult.OK ? box.Text : null;
			}
		}
	}
}
