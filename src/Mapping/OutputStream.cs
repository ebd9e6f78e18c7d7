using System;

namespace Vallerio.DataSlave.Mapping
{
	/// <summary>
	/// Receives each line a run writes.
	/// </summary>
	public delegate void OutputEventHandler(object sender, OutputEventArgs e);

	public class OutputEventArgs : EventArgs
	{
		private string _text;

		public OutputEventArgs(string text)
		{
			this._text = text;
		}

		public string Text { get { return this._text; } }
	}

	/// <summary>
	/// Where a run writes its messages. Each line is raised through LineWritten, for the editor's
	/// output pane.
	/// </summary>
	public class OutputStream
	{
		// Private variables
		private int _indent;

		// Public properties
		/// <summary>
		/// The nesting level of the lines being written: the map indents a function's own messages.
		/// </summary>
		public int Indent { get { return this._indent; } set { this._indent = value; } }

		// Events
		public event OutputEventHandler LineWritten;

		// Public methods
		public virtual void WriteLine(string line)
		{
			if (this.LineWritten != null)
				this.LineWritten(this, new OutputEventArgs(line));
		}
	}
}
