/*
 * Provides a user control for editing a script: a syntax-highlighting editor built in code and
 * docked into a panel, plus a drop-down that chooses VBScript or JavaScript. Assigning Code passes
 * the script to the engine, selects the matching language and loads its text. From then on, every
 * document change copies the editor text back into that same ScriptCode object. ScriptChanged is
 * raised only for changes made while _holdEvents is false, so loading text through Code does not
 * raise it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Vallerio.TextEditor;
using Vallerio.TextEditor.Document;

namespace Vallerio.DataSlave.Scripting
{
	/// <summary>
	/// Summary description for ScriptEditor.
	/// </summary>	
	public class ScriptEditor : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ComboBox cboLanguage;
		private System.Windows.Forms.Label lblLanguage;
		private TextEditorControl txtScript;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Private Members
		private ScriptCode _scriptCode;
		private ScriptObjects _scriptObjects;
		private ScriptEngine _scriptEngine;
		private System.Windows.Forms.Panel pnlEditor;
		/// <summary>
		/// Set while text is loaded from code, so the change handler still syncs the script but
		/// does not raise ScriptChanged.
		/// </summary>
		private bool _holdEvents;
		#endregion

		public ScriptEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The editor is created here rather than in InitializeComponent and is added to
			// pnlEditor below. It must exist before Code is assigned, because the setter writes
			// its Text.
			txtScript = new TextEditorControl();
			txtScript.Dock = DockStyle.Fill;
			txtScript.Name = "txtScript";
			txtScript.TabIndex = 0;
			// Matches the combo's first entry, which the Code setter falls back to.
			txtScript.SetHighlighting("VBScript");
			txtScript.TextEditorProperties.AllowCaretBeyondEOL = false;
			txtScript.TextEditorProperties.AutoInsertCurlyBracket = true;
			txtScript.TextEditorProperties.BracketMatchingStyle = BracketMatchingStyle.Before;
			txtScript.TextEditorProperties.ConvertTabsToSpaces = true;
			txtScript.TextEditorProperties.DocumentSelectionMode = DocumentSelectionMode.Normal;
			txtScript.TextEditorProperties.EnableFolding = true;
			txtScript.TextEditorProperties.HideMouseCursor = true;
			txtScript.TextEditorProperties.IndentStyle = IndentStyle.Auto;
			txtScript.TextEditorProperties.IsIconBarVisible = false;
			txtScript.TextEditorProperties.LineViewerStyle = LineViewerStyle.None;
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
			txtScript.Document.DocumentChanged += new DocumentEventHandler(Document_DocumentChanged);

			pnlEditor.Controls.Add(txtScript);

			// Initialize script structures
			_holdEvents = true;
			_scriptObjects = new ScriptObjects();
			// The engine must exist before Code is set, because the setter assigns the engine's
			// Code.
			_scriptEngine = new ScriptEngine();
			Code = new ScriptCode();
			_holdEvents = false;
		}

		/// <summary> 
		/// Clean up any resources being used.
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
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
			this.pnlEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlEditor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlEditor.Location = new System.Drawing.Point(0, 32);
			this.pnlEditor.Name = "pnlEditor";
			this.pnlEditor.Size = new System.Drawing.Size(424, 215);
			this.pnlEditor.TabIndex = 0;
			// 
			// ScriptEditor
			// 
			this.Controls.Add(this.pnlEditor);
			this.Controls.Add(this.cboLanguage);
			this.Controls.Add(this.lblLanguage);
			this.Name = "ScriptEditor";
			this.Size = new System.Drawing.Size(424, 248);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Setting shares one ScriptCode instance with the engine and the editor; a null value
		/// fails when its Language is read.
		/// </summary>
		public ScriptCode Code
		{
			get { return _scriptCode; }
			set
			{
				_scriptCode = value;
				_scriptEngine.Code = value;

				// Changing SelectedIndex runs cboLanguage_SelectedIndexChanged, which writes the
				// combo text back to Language. For example, "Perl" is not listed, so index 0 is
				// chosen, and if that changes the selection, Language becomes "VBScript".
				if (cboLanguage.Items.Contains(_scriptCode.Language))
					cboLanguage.SelectedIndex = cboLanguage.Items.IndexOf(_scriptCode.Language);
				else
					cboLanguage.SelectedIndex = 0;

				// Load code
				_holdEvents = true;
				this.txtScript.Text = _scriptCode.Code;
				_holdEvents = false;
			}
		}

		public ScriptObjects Objects
		{
			get { return _scriptObjects; }
		}

		public ScriptEngine ScriptEngine
		{
			get { return _scriptEngine; }
		}

		#region Private methods
		private void Document_DocumentChanged(object sender, DocumentEventArgs e)
		{
			// Runs even while events are held, so the ScriptCode always holds the editor's current
			// text; only the notification is suppressed.
			_scriptCode.Code = txtScript.Text;
			if (!_holdEvents) OnScriptChanged();
		}

		private void cboLanguage_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			_scriptCode.Language = cboLanguage.Text;

			// Any other text keeps the current highlighting; the combo lists only these two names.
			switch (cboLanguage.Text)
			{
				case "VBScript":
					txtScript.SetHighlighting("VBScript");
					break;

				case "JavaScript":
					txtScript.SetHighlighting("JavaScript");
					break;
			}
		}
		#endregion

		#region Event stuff
		public event EventHandler ScriptChanged;

		/// <summary>
		/// Raised only from Document_DocumentChanged, and only when _holdEvents is false.
		/// </summary>
		protected void OnScriptChanged()
		{
			if (ScriptChanged != null)
				ScriptChanged(this, new EventArgs());
		}
		#endregion
	}
}
