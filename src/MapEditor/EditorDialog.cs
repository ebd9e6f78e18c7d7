/*
 * Hosts the map editor window: a palette of function add-ins, a canvas holding the current Map,
 * and docked panes for variables, data rows and run output, plus the file, edit, run, tools and
 * help menus. The constructor builds the controls and fills the palette and menus from the loaded
 * add-ins. It then restores the window layout from EditorSettings and either opens a map or starts
 * a new one. SetMap is the one place where a map becomes current. Edits from the canvas and the
 * variable editor mark it dirty through SetDirty, and AskToSave guards every action that would
 * drop unsaved changes. ExecuteMap runs the map through EditorOutput, whose LineWritten event
 * feeds the output pane, and then refreshes the data pane.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Crownwood.DotNetMagic.Docking;

using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Controls.Mapping;
using Vallerio.DataSlave.MapEditor.UpdateServices;

namespace Vallerio.DataSlave.MapEditor
{
	/// <summary>
	/// The editor's main window: the function palette, the map canvas, the output, data and
	/// variables panes, and the commands that make, save, open and run a map.
	/// </summary>
	public class EditorDialog : DataSlaveForm
	{
		public const string ProductName = "DataSlave Map Editor";
		/// <summary>
		/// Used by both the open and the save dialogs; each pair is a description followed by its
		/// file pattern.
		/// </summary>
		private const string MAP_FILTER = "DataSlave Maps (*.dsmap)|*.dsmap|All Files (*.*)|*.*";
		/// <summary>
		/// Window layout file kept in Runtime.UserFolder; it is loaded in the constructor and saved
		/// again on close.
		/// </summary>
		private const string SETTINGS_FILENAME = "EditorSettings.xml";

		//
		// Fields
		//
		private UserSettings _userSettings;
		/// <summary>
		/// Window bounds, window state and docking layout, read in the constructor and written back
		/// in OnClosing.
		/// </summary>
		private EditorSettings _editorSettings;
		private DockingManager _docking;
		/// <summary>
		/// Receives the map's messages during a run; every line it writes is appended to _outputBox
		/// through Output_LineWritten.
		/// </summary>
		private EditorOutput _output;
		private Map _map;
		/// <summary>
		/// Path the map was loaded from or last saved to; null while the map is untitled, which
		/// makes Save ask for a name.
		/// </summary>
		private string _filename;
		/// <summary>
		/// True once the map has edits that are not saved; AskToSave prompts only while it is set.
		/// </summary>
		private bool _dirty;

		private MenuStrip _menu;
		private ToolStripMenuItem _recentMenu;
		private ToolStripMenuItem _toolsMenu;
		private SkinnedListBar _palette;
		private MapEdit _mapEdit;
		private TextBox _outputBox;
		private TableFunctionView _dataView;
		private VariableEditor _variableEditor;

		//
		// Construction
		//
		public EditorDialog(UserSettings userSettings, string mapFile)
		{
			_userSettings = userSettings;
			_output = new EditorOutput();
			_output.LineWritten += new OutputEventHandler(Output_LineWritten);

			// Must come first, because the palette, the tools and recent menus filled next, and
			// the docking manager given to the settings are all created inside
			// InitializeComponent.
			InitializeComponent();
			FillPalette();
			FillToolsMenu();
			FillRecentMenu();

			_editorSettings = new EditorSettings();
			// The settings are given the docking manager before Load runs, so they already have it
			// when they are read.
			_editorSettings.WindowDocking = _docking;
			_editorSettings.Load(Path.Combine(Runtime.UserFolder, SETTINGS_FILENAME));
			StartPosition = FormStartPosition.Manual;
			Bounds = new Rectangle(_editorSettings.WindowLeft, _editorSettings.WindowTop, _editorSettings.WindowWidth, _editorSettings.WindowHeight);
			WindowState = _editorSettings.WindowState;

			// With no file given and the startup option set, the newest recent map is reopened,
			// but only if it still exists on disk.
			if (mapFile == null && _userSettings.StartupAction == UserSettings.StartupActions.OpenLastMap && File.Exists(_userSettings.MRU[0]))
			{
				mapFile = _userSettings.MRU[0];
			}
			// Runs last because SetMap needs the canvas, variable editor and data pane that
			// InitializeComponent made.
			if (mapFile != null) OpenMap(mapFile);
			else NewMap();
		}

		/// <summary>
		/// Builds the controls and menus; each menu command is a delegate on this form, and New,
		/// Open and the recent entries call AskToSave before replacing the map.
		/// </summary>
		private void InitializeComponent()
		{
			Text = ProductName;
			Icon = null;

			_mapEdit = new MapEdit();
			_mapEdit.Dock = DockStyle.Fill;
			_mapEdit.View = MapView.Normal;
			_mapEdit.Changed += delegate { SetDirty(true); };
			_mapEdit.SelectionChanged += delegate { ShowSelectedData(); };
			Controls.Add(_mapEdit);

			_palette = new SkinnedListBar();
			_palette.Width = 180;
			_palette.LargeImageList = Runtime.IconCache.ImageList32x32;
			_palette.SmallImageList = Runtime.IconCache.ImageList16x16;
			_palette.ItemDoubleClicked += new ItemClickedEventHandler(Palette_ItemDoubleClicked);

			_outputBox = new TextBox();
			_outputBox.Multiline = true;
			_outputBox.ReadOnly = true;
			_outputBox.ScrollBars = ScrollBars.Both;
			_outputBox.WordWrap = false;
			_outputBox.Height = 150;

			_dataView = new TableFunctionView();
			_dataView.Height = 200;

			_variableEditor = new VariableEditor();
			_variableEditor.Width = 250;
			_variableEditor.VariablesChanged += delegate { SetDirty(true); };

			_docking = new DockingManager(this, Theme.Style);
			_docking.Add(_palette, "Functions", DockStyle.Left);
			_docking.Add(_variableEditor, "Variables", DockStyle.Right);
			_docking.Add(_dataView, "Data", DockStyle.Bottom);
			_docking.Add(_outputBox, "Output", DockStyle.Bottom);

			_menu = new MenuStrip();
			ToolStripMenuItem file = Menu("&File",
				Item("&New", Keys.Control | Keys.N, delegate { if (AskToSave()) NewMap(); }),
				Item("&Open...", Keys.Control | Keys.O, delegate { OpenMapDialog(); }),
				Item("&Save", Keys.Control | Keys.S, delegate { SaveMap(false); }),
				Item("Save &As...", Keys.None, delegate { SaveMap(true); }),
				new ToolStripSeparator(),
				_recentMenu = new ToolStripMenuItem("&Recent Maps"),
				new ToolStripSeparator(),
				Item("E&xit", Keys.None, delegate { Close(); }));
			ToolStripMenuItem edit = Menu("&Edit",
				Item("&Delete", Keys.Delete, delegate { _mapEdit.DeleteSelection(); }),
				Item("&Properties...", Keys.F4, delegate { ShowSelectedProperties(); }),
				Item("&Batch Master", Keys.None, delegate { ToggleBatchMaster(); }));
			ToolStripMenuItem map = Menu("&Map",
				Item("&Execute", Keys.F5, delegate { ExecuteMap(); }));
			_toolsMenu = Menu("&Tools");
			ToolStripMenuItem help = Menu("&Help",
				Item("Check for &Updates", Keys.None, delegate { MessageBox.Show(this, CheckForUpdates(), ProductName); }),
				Item("&About", Keys.None, delegate { ShowAbout(); }));
			_menu.Items.AddRange(new ToolStripItem[] { file, edit, map, _toolsMenu, help });
			Controls.Add(_menu);
			MainMenuStrip = _menu;
		}

		/// <summary>
		/// Makes a top-level menu holding the given items; with none, as for Tools, it starts empty
		/// and is filled later.
		/// </summary>
		private static ToolStripMenuItem Menu(string text, params ToolStripItem[] items)
		{
			ToolStripMenuItem menu = new ToolStripMenuItem(text);
			menu.DropDownItems.AddRange(items);
			return menu;
		}

		/// <summary>
		/// Makes a command item; passing Keys.None leaves it without a shortcut.
		/// </summary>
		private static ToolStripMenuItem Item(string text, Keys keys, EventHandler click)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text, null, click);
			item.ShortcutKeys = keys;
			return item;
		}

		//
		// Palette and tools
		//
		/// <summary>Lists every loaded function add-in, one group per category.</summary>
		private void FillPalette()
		{
			// Maps each category name to its palette group, so functions of one category share a
			// group; groups appear in the order their category is first met.
			Hashtable groups = new Hashtable();
			foreach (AddIn addIn in Runtime.AddIns)
			{
				// Only table function add-ins go in the palette; Tool add-ins are listed by
				// FillToolsMenu instead.
				if (!typeof(TableFunction).IsAssignableFrom(addIn.Type)) continue;
				// A throwaway instance is made only to read its category and icon index.
				TableFunction function = (TableFunction)Activator.CreateInstance(addIn.Type);
				SkinnedListBarGroup group = (SkinnedListBarGroup)groups[function.Category];
				if (group == null)
				{
					group = new SkinnedListBarGroup(function.Category);
					groups[function.Category] = group;
					_palette.Groups.Add(group);
				}
				// The add-in's type is stored with the item so that Palette_ItemDoubleClicked can
				// create a new function from it.
				group.Items.Add(new SkinnedListBarItem(addIn.Name, function.IconIndex, addIn.Description, addIn.Type));
			}
		}

		private void Palette_ItemDoubleClicked(object sender, ItemClickedEventArgs e)
		{
			AddFunction((Type)e.Item.Tag);
		}

		/// <summary>Adds a new function of the add-in's type to the map, with the user's defaults.</summary>
		public Function AddFunction(Type type)
		{
			// The type needs a public parameterless constructor and must derive from Function, or
			// the creation or the cast throws.
			Function function = (Function)Activator.CreateInstance(type);
			function.Pinned = _userSettings.PinnedByDefault;
			if (function is ExportTableFunction) ((TableFunction)function).ExecutionMode = _userSettings.ExportDefaultMode;
			int count = _map.Functions.Count;
			// Functions are placed on a grid 3 wide and 4 high, 240 by 140 apart. The eighth one
			// (count 7) goes to column 1, row 2, at (260, 300). From the thirteenth (count 12) the
			// grid starts again at (20, 20), so later functions land on earlier positions.
			_mapEdit.AddFunction(function, new Point(20 + 240 * (count % 3), 20 + 140 * (count / 3 % 4)));
			if (_userSettings.AutoShowProperties) function.DisplayPropertyPage();
			return function;
		}

		private void FillToolsMenu()
		{
			foreach (AddIn addIn in Runtime.AddIns)
			{
				if (!typeof(Tool).IsAssignableFrom(addIn.Type)) continue;
				ToolStripMenuItem item = new ToolStripMenuItem(addIn.Name);
				item.Tag = addIn.Type;
				item.ToolTipText = addIn.Description;
				item.Click += new EventHandler(ToolItem_Click);
				_toolsMenu.DropDownItems.Add(item);
			}
			// The separator and the Options item always follow the add-in tools, even when there
			// are none.
			_toolsMenu.DropDownItems.Add(new ToolStripSeparator());
			_toolsMenu.DropDownItems.Add(Item("&Options...", Keys.None, delegate { ShowOptions(); }));
		}

		private void ToolItem_Click(object sender, EventArgs e)
		{
			// The Tag set in FillToolsMenu holds the add-in's Tool type.
			RunTool((Type)((ToolStripMenuItem)sender).Tag);
		}

		/// <summary>Creates the tool and runs it; a tool that cannot start says why.</summary>
		public void RunTool(Type type)
		{
			try
			{
				((Tool)Activator.CreateInstance(type)).Execute();
			}
			catch (Exception ex)
			{
				// An error thrown inside the tool's constructor arrives wrapped in a
				// TargetInvocationException, so the inner message is the one shown.
				Exception inner = ex.InnerException ?? ex;
				MessageBox.Show(this, inner.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		//
		// Maps
		//
		private void SetMap(Map map, string filename)
		{
			_map = map;
			// The prompts for PromptExecute functions depend on this subscription, which is made
			// each time a map becomes current.
			_map.FunctionExecuting += new FunctionExecutionEventHandler(Map_FunctionExecuting);
			_filename = filename;
			_mapEdit.Map = map;
			_variableEditor.Variables = map.Variables;
			// Rows shown for the previous map no longer apply.
			_dataView.Clear();
			// Also rebuilds the title from the new filename.
			SetDirty(false);
		}

		private void SetDirty(bool dirty)
		{
			_dirty = dirty;
			// The title is the file name, or Untitled, with an asterisk while dirty: an untitled
			// edited map shows "Untitled* - " followed by ProductName.
			Text = (_filename == null ? "Untitled" : Path.GetFileName(_filename)) + (dirty ? "*" : "") + " - " + ProductName;
		}

		public void NewMap()
		{
			SetMap(new Map(), null);
		}

		public void OpenMap(string filename)
		{
			try
			{
				// If Load throws, SetMap is never reached, so the current map and its filename
				// stay as they were and the file is not added to the recent list.
				SetMap(Map.Load(filename), filename);
				AddToRecent(filename);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "The map could not be opened: " + ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void OpenMapDialog()
		{
			// Cancelling the save prompt ends here, before the file dialog opens.
			if (!AskToSave()) return;
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = MAP_FILTER;
			if (dialog.ShowDialog(this) == DialogResult.OK) OpenMap(dialog.FileName);
		}

		/// <summary>Saves the map to its file, asking for one when it has none or saveAs is set.</summary>
		public bool SaveMap(bool saveAs)
		{
			string filename = _filename;
			// Save As always asks for a name, even for a map that already has one.
			if (filename == null || saveAs)
			{
				SaveFileDialog dialog = new SaveFileDialog();
				dialog.Filter = MAP_FILTER;
				dialog.DefaultExt = "dsmap";
				// Cancelling the dialog returns false, so AskToSave also cancels the action it was
				// guarding.
				if (dialog.ShowDialog(this) != DialogResult.OK) return false;
				filename = dialog.FileName;
			}
			return SaveMap(filename);
		}

		public bool SaveMap(string filename)
		{
			try
			{
				_map.Save(filename);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "The map could not be saved: " + ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			// The filename, the recent list and the clean state change only after Save succeeds,
			// so a failed Save As keeps the old name.
			_filename = filename;
			AddToRecent(filename);
			SetDirty(false);
			return true;
		}

		/// <summary>Asks to save unsaved changes; false when the user cancels.</summary>
		private bool AskToSave()
		{
			if (!_dirty) return true;
			switch (MessageBox.Show(this, "Save the changes to the map?", ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
			{
				// Yes lets the guarded action go on only if the save succeeds.
				case DialogResult.Yes: return SaveMap(false);
				case DialogResult.No: return true;
				default: return false;
			}
		}

		private void AddToRecent(string filename)
		{
			_userSettings.AddToMRU(filename);
			// Saved straight away, and the menu rebuilt, so the list is current before the window
			// closes.
			_userSettings.Save();
			FillRecentMenu();
		}

		private void FillRecentMenu()
		{
			_recentMenu.DropDownItems.Clear();
			foreach (string path in _userSettings.MRU)
			{
				// Empty slots in the recent list are skipped.
				if (path == null || path == string.Empty) continue;
				// Copied on each pass so that every delegate captures its own path rather than the
				// shared loop variable.
				string file = path;
				_recentMenu.DropDownItems.Add(Item(file, Keys.None, delegate { if (AskToSave()) OpenMap(file); }));
			}
			// Greyed out when no recent map remains.
			_recentMenu.Enabled = _recentMenu.DropDownItems.Count > 0;
		}

		//
		// Running
		//
		/// <summary>Runs the map, writing its messages to the output pane and the log.</summary>
		public bool ExecuteMap()
		{
			_outputBox.Clear();
			// Log options are copied from the user settings on every run, so changes made in
			// Options take effect on the next run.
			_output.LogToDisk = _userSettings.LogToDisk;
			_output.LogFilename = _userSettings.LogFile;
			_output.LogAppend = _userSettings.LogAppend;
			_output.LogAddTimestamp = _userSettings.LogAddTimestamp;
			_output.LogUseMapFilename = _userSettings.LogUseMapFilename;
			// An untitled map starts the run with an empty filename.
			_output.ExecutionStarted(_filename ?? string.Empty);

			Cursor = Cursors.WaitCursor;
			// Runs on the UI thread; messages reach the output pane through Output_LineWritten as
			// they are written.
			bool result = _map.Execute(_output);
			Cursor = Cursors.Default;
			// The run made new tables, so the pane is built again rather than kept.
			_dataView.Clear();
			// Fills the pane again for the selected function, if there is one.
			ShowSelectedData();
			return result;
		}

		/// <summary>A function whose mode is PromptExecute runs only when the user agrees.</summary>
		private void Map_FunctionExecuting(object sender, FunctionExecutionEventArgs e)
		{
			// Only table functions have an execution mode; other functions always run.
			TableFunction function = e.Function as TableFunction;
			if (function != null && function.ExecutionMode == ExecutionModes.PromptExecute)
			{
				// Any answer but Yes cancels this function's run.
				e.Cancel = MessageBox.Show(this, "Execute " + function.Name + "?", ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes;
			}
		}

		private void Output_LineWritten(object sender, OutputEventArgs e)
		{
			_outputBox.AppendText(e.Text + Environment.NewLine);
		}

		/// <summary>Shows the selected function's output rows in the data pane.</summary>
		private void ShowSelectedData()
		{
			if (_mapEdit.SelectedFunction != null) _dataView.ShowFunction(_mapEdit.SelectedFunction, _userSettings.AutoSizeData);
			else _dataView.Clear();
		}

		/// <summary>Makes the selected import step drive the map batch by batch, or stop doing so.</summary>
		private void ToggleBatchMaster()
		{
			BatchImportTableFunction function = _mapEdit.SelectedFunction as BatchImportTableFunction;
			// Does nothing unless a batch import step is selected.
			if (function == null) return;
			function.BatchMaster = !function.BatchMaster;
			SetDirty(true);
		}

		private void ShowSelectedProperties()
		{
			Function function = _mapEdit.SelectedFunction;
			if (function == null) return;
			// A true result counts as a change: the map is marked dirty and then either run again,
			// when AutoExecute is set, or has its data pane refreshed.
			if (function.DisplayPropertyPage())
			{
				SetDirty(true);
				if (_userSettings.AutoExecute) ExecuteMap();
				else { _dataView.Clear(); ShowSelectedData(); }
			}
		}

		//
		// Dialogs
		//
		public void ShowOptions()
		{
			// The dialog edits a clone, so Cancel leaves the current settings as they were; the
			// clone replaces them only on OK.
			UserSettings copy = (UserSettings)_userSettings.Clone();
			OptionsDialog dialog = new OptionsDialog();
			dialog.UserSettings = copy;
			if (dialog.ShowDialog(this) != DialogResult.OK) return;
			_userSettings = copy;
			_userSettings.Save();
			// The new theme is applied to the shared Theme, to this form and to the data pane.
			Theme.Style = _userSettings.Theme;
			Style = Theme.Style;
			_dataView.RefreshTheme();
		}

		public void ShowAbout()
		{
			try
			{
				// Any error from the About box is reported as a licence validation failure.
				new AboutBox().ShowDialog(this);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "The licence could not be validated: " + ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>Asks the update service whether a newer version exists; returns what to tell the user.</summary>
		public string CheckForUpdates()
		{
			try
			{
				UpdateService service = new UpdateService();
				service.Timeout = 10000;
				if (!service.UpdateAvailable(Runtime.Version)) return "You have the latest version.";
				return "A newer version is available from " + service.GetUpdateURL();
			}
			catch (Exception ex)
			{
				// Every failure becomes a message, so callers always get text back and nothing is
				// thrown.
				return "Could not check for updates: " + ex.Message;
			}
		}

		//
		// Overrides
		//
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (_userSettings.CheckForUpdates)
			{
				string message = CheckForUpdates();
				// Relies on the wording in CheckForUpdates: only its "A newer version" message
				// gets a message box, and every other result goes to the output pane, so changing
				// that text changes this test.
				if (message.StartsWith("A newer")) MessageBox.Show(this, message, ProductName);
				else _output.WriteLine(message);
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// Cancelling, or a failed save, keeps the window open and leaves the layout unsaved.
			if (!AskToSave())
			{
				e.Cancel = true;
				return;
			}
			_editorSettings.WindowState = WindowState;
			// Bounds are stored only in the normal state, so a maximised or minimised window keeps
			// the last restored size for the next start.
			if (WindowState == FormWindowState.Normal)
			{
				_editorSettings.WindowLeft = Left;
				_editorSettings.WindowTop = Top;
				_editorSettings.WindowWidth = Width;
				_editorSettings.WindowHeight = Height;
			}
			_editorSettings.Save();
		}
	}

	/// <summary>
	/// What the About box shows beside the product's name.
	/// </summary>
	public static class AboutDialog
	{
		public static Image Image = null;
		public static string Copyright = "Copyright © Vallerio Software Ltd.";
	}
}
