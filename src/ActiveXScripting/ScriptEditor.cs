using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Vallerio.DataSlave.ActiveXScripting
{
	/// <summary>
	/// ScriptEditor component for editing scripts
	/// </summary>
	public class ScriptEditor : UserControl
	{
		private System.Windows.Forms.ComboBox cboLanguage;
		private System.Windows.Forms.Label lblLanguage;
		private Vallerio.TextEditor.TextEditorControl txtScript;
		private System.ComponentModel.Container components = null;
		private ScriptCode _scriptCode;
		private ScriptObjects _scriptObjects;
		private ScriptEngine _scriptEngine;
		private System.Windows.Forms.Panel pnlEditor;
		/// <summary>
		/// While true, document changes are still copied into the code object, but ScriptChanged is
		/// not raised.
		/// </summary>
		private bool _holdEvents;

		/// <summary>
		/// Constructor
		/// </summary>
		public ScriptEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Create new editor control
			txtScript = new Vallerio.TextEditor.TextEditorControl();
			// This control has to be built after InitializeComponent, because it is added to
			// pnlEditor, which InitializeComponent creates.
			txtScript.Dock = DockStyle.Fill;
			txtScript.Name = "txtScript";
			txtScript.TabIndex = 0;
			txtScript.SetHighlighting("VBScript");
			txtScript.TextEditorProperties.AllowCaretBeyondEOL = false;
			txtScript.TextEditorProperties.AutoInsertCurlyBracket = true;
			txtScript.TextEditorProperties.BracketMatchingStyle = Vallerio.TextEditor.Document.BracketMatchingStyle.Before;
			txtScript.TextEditorProperties.ConvertTabsToSpaces = true;
			txtScript.TextEditorProperties.DocumentSelectionMode = Vallerio.TextEditor.Document.DocumentSelectionMode.Normal;
			txtScript.TextEditorProperties.EnableFolding = true;
			txtScript.TextEditorProperties.HideMouseCursor = true;
			txtScript.TextEditorProperties.IndentStyle = Vallerio.TextEditor.Document.IndentStyle.Auto;
			txtScript.TextEditorProperties.IsIconBarVisible = false;
			txtScript.TextEditorProperties.LineViewerStyle = Vallerio.TextEditor.Document.LineViewerStyle.None;
			txtScript.TextEditorProperties.MouseWheelScrollDown = true;
			txtScript.TextEditorProperties.MouseWheelTextZoom = false;
			txtScript.TextEditorProperties.ShowEOLMarker = false;
			txtScript.TextEditorProperties.ShowHorizontalRuler = false;
			txtScript.TextEditorProperties.ShowInvalidLines = false;
			txtScript.TextEditorProperties.ShowLineNumbers = true;
			txtScript.TextEditorProperties.ShowMatchingBracket = true;
			txtScript.TextEditorProperties.ShowSpaces = false;
			txtScript.TextEditorProperties.ShowTabs = false;
			txtScript.TextEditorProperties.ShowVerticalRuler = false;
			txtScript.TextEditorProperties.TabIndent = 3;
			txtScript.TextEditorProperties.UseAntiAliasedFont = false;
			txtScript.TextEditorProperties.VerticalRulerRow = 1;
			// Attached before Code is first set, so the constructor's text load also passes
			// through this handler. The Code setter assigns _scriptCode before the text, so the
			// handler has a target.
			txtScript.Document.DocumentChanged += new Vallerio.TextEditor.Document.DocumentEventHandler(this.Document_DocumentChanged);
			pnlEditor.Controls.Add(txtScript);

			// Set flag indicating that events should be disabled
			_holdEvents = true;

			// Create new script objects list and script engine
			_scriptObjects = new ScriptObjects();
			// Must exist before Code is set, because the Code setter assigns into it.
			_scriptEngine = new ScriptEngine();

			// Set code to empty object
			Code = new ScriptCode();

			// Clear event flag
			_holdEvents = false;
		}

		/// <summary>
		/// Dispose of resources
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region COMPONENT DESIGNER CODE

		/// <summary>
		/// Required method for Windows Form Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cboLanguage = new System.Windows.Forms.ComboBox();
			this.lblLanguage = new System.Windows.Forms.Label();
			this.pnlEditor = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// cboLanguage
			// 
			this.cboLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboLanguage.Items.AddRange(new object[] {
															 "VBScript",
															 "JavaScript"});
			this.cboLanguage.Location = new System.Drawing.Point(64, 0);
			this.cboLanguage.Name = "cboLanguage";
			this.cboLanguage.Size = new System.Drawing.Size(248, 21);
			this.cboLanguage.TabIndex = 2;
			this.cboLanguage.SelectedIndexChanged += new System.EventHandler(this.cboLanguage_SelectedIndexChanged);
			// 
			// lblLanguage
			// 
			this.lblLanguage.Location = new System.Drawing.Point(0, 0);
			this.lblLanguage.Name = "lblLanguage";
			this.lblLanguage.Size = new System.Drawing.Size(72, 16);
			this.lblLanguage.TabIndex = 1;
			this.lblLanguage.Text = "Language";
			// 
			// pnlEditor
			// 
			this.pnlEditor.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.pnlEditor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlEditor.Location = new System.Drawing.Point(0, 32);
			this.pnlEditor.Name = "pnlEditor";
			this.pnlEditor.Size = new System.Drawing.Size(424, 215);
			this.pnlEditor.TabIndex = 0;
			// 
			// ScriptEditor
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		   this.pnlEditor,
																		   this.cboLanguage,
																		   this.lblLanguage});
			this.Name = "ScriptEditor";
			this.Size = new System.Drawing.Size(424, 248);
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Get or set the current code
		/// </summary>
		public ScriptCode Code
		{
			get
			{
				return _scriptCode;
			}
			// The value must not be null, because it is dereferenced below. The caller's object is
			// kept, not copied, so later edits and language changes are written straight into it.
			// A language not in the list selects the first item. Language is rewritten to that
			// item only if the selected index actually changed, since only then does
			// cboLanguage_SelectedIndexChanged run.
			set
			{
				// Set new script code
				_scriptCode = value;

				// Set script code in script engine
				_scriptEngine.Code = value;

				// Set selected index for new language
				if (cboLanguage.Items.Contains(_scriptCode.Language))
					cboLanguage.SelectedIndex = cboLanguage.Items.IndexOf(_scriptCode.Language);
				else
					cboLanguage.SelectedIndex = 0;

				// Set new code, hold events while this happens
				_holdEvents = true;
				// Setting the text raises DocumentChanged, which copies the text back into
				// _scriptCode. Holding events keeps this load from raising ScriptChanged.
				txtScript.Text = _scriptCode.Code;
				_holdEvents = false;
			}
		}

		/// <summary>
		/// Get the semi-private objects available to the script
		/// </summary>
		public ScriptObjects Objects
		{
			get
			{
				return _scriptObjects;
			}
		}

		/// <summary>
		/// Get the script engine
		/// </summary>
		public ScriptEngine ScriptEngine
		{
			get 
			{
				return _scriptEngine;
			}
		}

		/// <summary>
		/// Event that represents change in the script code
		/// </summary>
		public event EventHandler ScriptChanged;

		/// <summary>
		/// Raise changed event handler
		/// </summary>
		protected void OnScriptChanged()
		{
			// The event is null when nothing has subscribed.
			if (ScriptChanged != null)
				ScriptChanged(this, new System.EventArgs());
		}

		#region EVENT HANDLER CODE

		/// <summary>
		/// Handle a change in the script code
		/// </summary>
		private void Document_DocumentChanged(object sender, Vallerio.TextEditor.Document.DocumentEventArgs e)
		{
			// Set new script code
			_scriptCode.Code = txtScript.Text;

			// Raise change event if allowed
			if (!_holdEvents)
				OnScriptChanged();
		}

		/// <summary>
		/// Handle a change in the selected scripting language
		/// </summary>
		private void cboLanguage_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Set script language
			_scriptCode.Language = cboLanguage.Text;

			// Set syntax highlighting for selected language
			switch (cboLanguage.Text)
			{
				// The combo is a drop-down list of these two names only. Any other text keeps the
				// current highlighting. Switching language does not raise ScriptChanged.
				case "VBScript":
					txtScript.SetHighlighting("VBScript");
					break;

				case "JavaScript":
					txtScript.SetHighlighting("JavaScript");
					break;
			}
		}

		#endregion
	}
}
