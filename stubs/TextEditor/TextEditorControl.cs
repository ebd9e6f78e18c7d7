// Stand-in for the Vallerio.TextEditor code editor control: a monospace multiline TextBox.
using System;
using System.Drawing;
using System.Windows.Forms;
using Vallerio.TextEditor.Document;

namespace Vallerio.TextEditor
{
	public class TextEditorControl : UserControl
	{
		private TextBox _box = new TextBox();
		private TextEditorProperties _properties = new TextEditorProperties();
		private TextDocument _document = new TextDocument();
		public TextEditorControl()
		{
			_box.Multiline = true;
			_box.AcceptsTab = true;
			_box.AcceptsReturn = true;
			_box.WordWrap = false;
			_box.ScrollBars = ScrollBars.Both;
			_box.Font = new Font(FontFamily.GenericMonospace, 9f);
			_box.Dock = DockStyle.Fill;
			_box.TextChanged += delegate { _document.OnDocumentChanged(new DocumentEventArgs()); };
			_box.KeyPress += new KeyPressEventHandler(Box_KeyPress);
			Controls.Add(_box);
		}

		/// <summary>
		/// The code being edited.
		/// </summary>
		public override string Text
		{
			get { return _box.Text; }
			set { _box.Text = value; }
		}

		public TextEditorProperties TextEditorProperties
		{
			get { return _properties; }
		}

		public TextDocument Document
		{
			get { return _document; }
		}

		/// <summary>
		/// Only remembers the language name ("VBScript", "C#", ...); no colouring is done.
		/// </summary>
		/// <summary>A plain text box has no highlighting.</summary>
		public void SetHighlighting(string name)
		{
		}

		private void Box_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\t' && _properties.ConvertTabsToSpaces)
			{
				_box.SelectedText = new string(' ', Math.Max(1, _properties.TabIndent));
				e.Handled = true;
			}
		}
	}

	/// <summary>
	/// Editor options. Only ConvertTabsToSpaces and TabIndent change what the stand-in does.
	/// </summary>
	public class TextEditorProperties
	{
		public bool AllowCaretBeyondEOL;
		public bool AutoInsertCurlyBracket;
		public BracketMatchingStyle BracketMatchingStyle;
		public bool ConvertTabsToSpaces;
		public DocumentSelectionMode DocumentSelectionMode;
		public bool EnableFolding;
		public bool HideMouseCursor;
		public IndentStyle IndentStyle;
		public bool IsIconBarVisible;
		public LineViewerStyle LineViewerStyle;
		public bool MouseWheelScrollDown;
		public bool MouseWheelTextZoom;
		public bool ShowEOLMarker;
		public bool ShowHorizontalRuler;
		public bool ShowInvalidLines;
		public bool ShowLineNumbers;
		public bool ShowMatchingBracket;
		public bool ShowSpaces;
		public bool ShowTabs;
		public bool ShowVerticalRuler;
		public int TabIndent = 4;
		public bool UseAntiAliasedFont;
		public int VerticalRulerRow;
	}
}
