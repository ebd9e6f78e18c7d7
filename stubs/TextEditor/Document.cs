// Stand-in for the Vallerio.TextEditor code editor control: its document and change event.
using System;

namespace Vallerio.TextEditor.Document
{
	public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);

	public class DocumentEventArgs : EventArgs
	{
	}

	/// <summary>
	/// DocumentChanged is raised whenever the editor's text changes, also when set from code.
	/// </summary>
	public class TextDocument
	{
		public event DocumentEventHandler DocumentChanged;

		internal void OnDocumentChanged(DocumentEventArgs e)
		{
			if (DocumentChanged != null) DocumentChanged(this, e);
		}
	}

	public enum BracketMatchingStyle { Before }

	public enum DocumentSelectionMode { Normal }

	public enum IndentStyle { Auto }

	public enum LineViewerStyle { None }
}
