using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Vallerio.DataSlave.MapBuilder
{
	/// <summary>
	/// A scrolling box around a ColumnPanel: shows fixed-width text and lets the user click
	/// column breaks on and off. A click on the ruler is raised as a Click of the box, after the
	/// break has been toggled.
	/// </summary>
	public class ColumnBox : Panel
	{
		private ColumnPanel _panel;

		public ColumnBox()
		{
			_panel = new ColumnPanel();
			_panel.Location = Point.Empty;
			_panel.Click += new EventHandler(_panel_Click);
			Controls.Add(_panel);
			BackColor = SystemColors.Window;
		}

		/// <summary>
		/// The 1-based start positions of the columns.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int[] Columns
		{
			get { return _panel.Columns; }
			set { _panel.Columns = value; }
		}

		public Color HighlightColor
		{
			get { return _panel.HighlightColor; }
			set { _panel.HighlightColor = value; }
		}

		/// <summary>
		/// The text shown; setting it clears the breaks and sizes the ruler to the text.
		/// </summary>
		[Browsable(true)]
		public override string Text
		{
			get { return _panel.Text; }
			set { _panel.Text = value; }
		}

		private void _panel_Click(object sender, EventArgs e)
		{
			OnClick(e);
		}
	}
}
