/*
 * A user control shows a Function's inputs and outputs as tabs, one per input or output name, with
 * inputs first. ShowFunction rebuilds the tabs, and ShowPage fills a tab with a
 * TableFunctionViewPage over its DataTable only the first time that tab is shown. Selecting a tab
 * by hand routes through the same ShowPage path, using the autoSize value last passed in.
 * StatementItemEventArgs carries a single StatementItem as event data.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.UI.Controls {
	public class StatementItemEventArgs : EventArgs {
		private StatementItem _item;

		public StatementItemEventArgs(StatementItem item) {
			_item = item;
		}

		public StatementItem Item {
			get { return _item; }
		}
	}


	public class TableFunctionView : System.Windows.Forms.UserControl {
		private System.ComponentModel.Container components;
		private System.Windows.Forms.TabControl _tabControl;
		private Function _function;
		/// <summary>
		/// Last autoSize passed to ShowFunction or ShowPage, reused when the user switches tabs.
		/// </summary>
		private bool _autoSize;

		public TableFunctionView() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			CreateLayout();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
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
		private void InitializeComponent() {
			//
			// TableFunctionView
			// 
			this.Name = "TableFunctionView";
			this.Size = new System.Drawing.Size(592, 344);

		}
		#endregion

		private void CreateLayout() {
			this.BackColor = Theme.Background;

			_tabControl = new TabControl();
			_tabControl.Dock = DockStyle.Fill;
			_tabControl.SelectedIndexChanged += new EventHandler(_tabControl_SelectedIndexChanged);

			this.Controls.Add(_tabControl);
		}

		private void _tabControl_SelectedIndexChanged(object sender, EventArgs e) {
			if (_tabControl.SelectedTab != null) {
				ShowPage(_tabControl.SelectedTab.Text, _autoSize);
			}
		}

		public void Clear() {
			if (_tabControl.TabPages.Count > 0) {
				// Deselecting first moves the focus off the pages; Mono fails to remove a page holding it.
				_tabControl.SelectedIndex = -1;
				// The pages are copied out before Clear so each one can still be disposed after it
				// leaves the collection.
				TabPage[] pages = new TabPage[_tabControl.TabPages.Count];
				((System.Collections.ICollection)_tabControl.TabPages).CopyTo(pages, 0);
				_tabControl.TabPages.Clear();
				foreach (TabPage page in pages)
					page.Dispose();
			}
		}

		public void ShowFunction(Function function, bool autoSize) {
			_autoSize = autoSize;

			// The same function with tabs already built keeps its pages as they are, although the
			// new autoSize is still stored.
			if (function == _function && _tabControl.TabPages.Count > 0) {
				return;
			}

			_function = function;

			Clear();

			TabPage page;

			// input
			foreach (FunctionInput input in function.Inputs) {
				page = new TabPage();
				page.Text = input.Name;
				page.Name = input.Name;
				_tabControl.TabPages.Add(page);
			}

			// output
			foreach (FunctionOutput output in function.Outputs) {
				page = new TabPage();
				page.Text = output.Name;
				page.Name = output.Name;
				_tabControl.TabPages.Add(page);
			}

			if (_tabControl.TabPages.Count > 0) {
				ShowPage(_tabControl.TabPages[0].Text, _autoSize);
			}
		}

		public void ShowPage(string name, bool autoSize) {
			_autoSize = autoSize;

			TabPage page = null;

			try {
				// Pages are looked up by key, which ShowFunction set to the input or output name;
				// any lookup failure simply leaves the selection unchanged.
				page = _tabControl.TabPages[name];
				if (page == null)
					return;
			} catch {
				return;
			}

			// Only an empty page is filled, so each table view is built once. A page whose value
			// is not a DataTable stays empty and is searched again on the next visit.
			if (page.Controls.Count == 0) {
				int sourceTable = -1;
				if (_function is IRowDisposition) {
					sourceTable = (_function as IRowDisposition).SourceTable;
				}

				// find the data
				bool found = false;

				// Inputs are searched before outputs, so a name shared by both resolves to the
				// input.
				for (int i = 0; i < _function.Inputs.Count; i++) {
					if (_function.Inputs[i].Name == name) {
						if (_function.Inputs[i].Value != null && _function.Inputs[i].Value is System.Data.DataTable) {
							// The marker is 0 only for the input at the SourceTable index. For
							// example, with SourceTable 1, input 1 gets 0 and input 0 gets -1.
							page.Controls.Add(new TableFunctionViewPage(_function, _function.Inputs[i].Value as System.Data.DataTable, true, i == sourceTable ? 0 : -1, autoSize));
						}

						found = true;

						break;
					}
				}

				if (!found) {
					bool showCutRows = !(_function is ImportTableFunction);

					for (int i = 0; i < _function.Outputs.Count; i++) {
						if (_function.Outputs[i].Name == name) {
							if (_function.Outputs[i].Value != null && _function.Outputs[i].Value is System.Data.DataTable) {
								// Outputs get a one-based marker: the first output passes 1, the
								// second 2.
								page.Controls.Add(new TableFunctionViewPage(_function, _function.Outputs[i].Value as System.Data.DataTable, showCutRows, i + 1, _autoSize));
							}

							found = true;

							break;
						}
					}
				}

				if (!found) {
					return;
				}
			}

			// Switching tabs here raises SelectedIndexChanged, which calls ShowPage again. That
			// call finds the page filled and the tab already selected, so it stops there.
			_tabControl.SelectedTab = page;

		}

		public void RefreshTheme() {
			this.BackColor = Theme.Background;
			if (_tabControl != null) {
				if (_tabControl.SelectedTab != null) {
					TabPage tp = _tabControl.SelectedTab;
					if (tp.Controls.Count > 0) {
						// Only the visible page is refreshed; the others keep their colours.
						if (tp.Controls[0] is TableFunctionViewPage) {
							TableFunctionViewPage tfvg = (TableFunctionViewPage)tp.Controls[0];
							tfvg.RefreshTheme();
						}
					}
				}

			}
		}



		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e) {
			// Reading the theme on every paint keeps the background current after a theme change.
			this.BackColor = Theme.Background;
			base.OnPaintBackground(e);
		}

	}
}
