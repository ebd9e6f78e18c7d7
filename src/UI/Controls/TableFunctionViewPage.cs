/*
 * A WinForms user control that shows a DataTable in a DataGrid, with a toolbar for moving between
 * records, searching text and auto-sizing columns. When the Function also implements
 * IRowDisposition, the toolbar can also mark the selected rows with a disposition. The grid is
 * built before the toolbar, and RefreshPosition and RefreshDispositions run only after both exist,
 * because they read the grid's CurrencyManager and the toolbar's controls. Navigation changes
 * CurrencyManager.Position, and its CurrentChanged event updates the row box, the count label,
 * which buttons are enabled and the disposition buttons. Disposition buttons write through the
 * function's DispositionManager. While dispositions are shown, the first grid column draws icons
 * from GetImageIndexForRow.
 */
#region Using Directive

using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;

using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;

#endregion

namespace Vallerio.DataSlave.UI.Controls
{
    /// <summary>
    /// Summary description for TableFunctionViewPage.
    /// </summary>
    public class TableFunctionViewPage : UserControl
    {
        private IContainer components;
        private ToolStripButton butFirst;
        private ToolStripButton butPrevious;
        private ToolStripButton butNext;
        private ToolStripButton butLast;
        private ToolStripButton butFind;
        private ToolStripLabel lblRowCount;
        private ToolStripButton butAutoSize;
        private TextBox txtRow;
        private TextBox txtFind;
        private ToolStrip _toolbar;
        private DataTable _table;
        private DataGrid _grid;
        /// <summary>
        /// Taken from the grid's BindingContext in CreateGrid, so the grid and the toolbar handlers
        /// share one current position. It is null before CreateGrid runs.
        /// </summary>
        private CurrencyManager _currencyManager;
        private Function _function;
        private ToolStripButton butShowDispositions;
        private ToolStripSeparator sepDisposition;
        /// <summary>
        /// Built only when the function implements IRowDisposition, with one button for each
        /// disposition in the order of Dispositions. Otherwise it stays null.
        /// </summary>
        private ToolStripButton[] butDispositions;
        /// <summary>
        /// Toggled by the Dispositions button. It decides whether the disposition buttons, their
        /// separator and the icon column are visible.
        /// </summary>
        private bool _showDispositions;
        /// <summary>
        /// Null when the function does not implement IRowDisposition. butSetDisposition_Click and
        /// GetImageIndexForRow return early in that case.
        /// </summary>
        private IRowDisposition _idisposition;
        private int _dispositionId = -1;
        public TableFunctionViewPage(Function function, DataTable table, bool readOnly, int dispositionId, bool autoSize)
        {
            InitializeComponent();

            _function = function;
            _table = table;
            _dispositionId = dispositionId;
            Dock = DockStyle.Fill;

            // The grid is added to Controls first, so it stays at Controls[0], which RefreshTheme
            // depends on.
            _grid = CreateGrid(readOnly, autoSize);
            _toolbar = CreateToolbar();
            if (function is IRowDisposition)
                _idisposition = (function as IRowDisposition);

            // Fills the row box, count label and button states for the starting position. It needs
            // the fields set by both CreateGrid and CreateToolbar.
            RefreshPosition();
            RefreshDispositions();
        }
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                    components.Dispose();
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
            this.SuspendLayout();
            // 
            // TableFunctionViewPage
            // 
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "DataTableView";
            this.Size = new System.Drawing.Size(512, 216);
            this.ResumeLayout(false);
        }
		#endregion

        /// <summary>
        /// Builds the toolbar, adds it to the control and returns it. The disposition section is
        /// created only for IRowDisposition functions, and its buttons start disabled until
        /// RefreshDispositions finds selected rows.
        /// </summary>
        private ToolStrip CreateToolbar()
        {
            ToolStrip toolbar = new ToolStrip();
            toolbar.Dock = DockStyle.Top;
                
            if (_function is IRowDisposition)
            {
                butShowDispositions = new ToolStripButton(" Dispositions", null, new EventHandler(butShowDispositions_Click));
                butShowDispositions.CheckOnClick = true;
                butShowDispositions.ToolTipText = "Show record dispositions";
                toolbar.Items.Add(butShowDispositions);

                toolbar.Items.Add(new ToolStripSeparator());

                // Indexes butDispositions alongside the enumeration of Dispositions, so button i
                // belongs to disposition i.
                int i = 0;

                IRowDisposition irowdisp = (_function as IRowDisposition);

                // Add disposition buttons.
                butDispositions = new ToolStripButton[irowdisp.Dispositions.Length];
                foreach (Disposition d in irowdisp.Dispositions)
                {
                    ToolStripButton b;
                    // An IconIndex of -1 gives a text-only button. Any other value indexes the
                    // shared 16x16 image list.
                    if (d.IconIndex == -1)
                        b = new ToolStripButton(d.Name, null, new EventHandler(butSetDisposition_Click));
                    else
                        b = new ToolStripButton(d.Name, IconCache.ImageList16x16.Images[d.IconIndex], new EventHandler(butSetDisposition_Click));
                    b.ToolTipText = d.Description;
                    // The Disposition object stored here is read back from the sender by
                    // butSetDisposition_Click.
                    b.Tag = d;
                    b.Enabled = false;
                    butDispositions[i++] = b;
                    toolbar.Items.Add(b);
                }

                sepDisposition = new ToolStripSeparator();
                sepDisposition.Enabled = false;
                toolbar.Items.Add(sepDisposition);
            }

            butFind = new ToolStripButton("Find", IconCache.ImageList16x16.Images[41], new EventHandler(butFind_Click));
            butFind.ToolTipText = "Move to next record containing the given text";
            // Only the inner TextBox is kept in a field. The handlers and RefreshPosition work on
            // that TextBox, not on the ToolStripTextBox.
            ToolStripTextBox f = new ToolStripTextBox("txtFind");
            f.Width = 100;
            txtFind = f.TextBox;
            txtFind.Enter += new EventHandler(txtFind_Enter);
            txtFind.KeyPress += new KeyPressEventHandler(txtFind_KeyPress);

            // This starting text is replaced by RefreshPosition with " of " and the row count.
            lblRowCount = new ToolStripLabel("of 0");
            lblRowCount.Width = 100;

            ToolStripTextBox r = new ToolStripTextBox("txtRow");
            r.Width = 100;
            txtRow = r.TextBox;
            txtRow.Enter += new EventHandler(txtRow_Enter);
            txtRow.KeyPress += new KeyPressEventHandler(txtRow_KeyPress);

            butFirst = new ToolStripButton("", IconCache.ImageList16x16.Images[(int)Icons.RowFirst], new EventHandler(butFirst_Click));
            butFirst.ToolTipText = "Move to first record";

            butPrevious = new ToolStripButton("", IconCache.ImageList16x16.Images[(int)Icons.RowPrevious], new EventHandler(butPrevious_Click));
            butPrevious.ToolTipText = "Move to previous record";

            butNext = new ToolStripButton("", IconCache.ImageList16x16.Images[(int)Icons.RowNext], new EventHandler(butNext_Click));
            butNext.ToolTipText = "Move to next record";

            butLast = new ToolStripButton("", IconCache.ImageList16x16.Images[(int)Icons.RowLast], new EventHandler(butLast_Click));
            butLast.ToolTipText = "Move to last record";

            butAutoSize = new ToolStripButton("Auto-Size", IconCache.ImageList16x16.Images[(int)Icons.Resize], new EventHandler(butAutoSize_Click));
            butAutoSize.ToolTipText = "Automatically re-size the grid to show all data.";

            // The order of this array sets the layout: search box, first/previous buttons, row
            // box, next/last buttons, count label, then Auto-Size.
            toolbar.Items.AddRange(
                new ToolStripItem[] { butFind,
                                      f,
                                      butFirst,
                                      butPrevious,
                                      r,
                                      butNext,
                                      butLast,
                                      lblRowCount,
                                      butAutoSize });

            Controls.Add(toolbar);

            return toolbar;
        }

        /// <summary>
        /// Binds a grid to _table, applies the application style (with autoSize passed through) and
        /// shows a wait cursor while styling. It takes the CurrencyManager from the BindingContext
        /// using the same DataSource, so moving the position here moves the grid's current row.
        /// </summary>
        private DataGrid CreateGrid(bool readOnly, bool autoSize)
        {
            Cursor = Cursors.WaitCursor;
            DataGrid grid = new DataGrid();
            grid.Dock = DockStyle.Fill;
            grid.DataSource = _table;
            grid.ReadOnly = readOnly;
            Controls.Add(grid);

            GridHelper.ApplyApplicationStyle(grid, 50, autoSize);
            grid.Refresh();

            _currencyManager = (CurrencyManager)grid.BindingContext[grid.DataSource];
            _currencyManager.CurrentChanged += new EventHandler(currencyManager_CurrentChanged);

            // Mouse selection can change which rows are selected, so disposition buttons are
            // refreshed on every mouse release.
            grid.MouseUp += new MouseEventHandler(_grid_MouseUp);

            Cursor = Cursors.Default;

            return grid;
        }

        /// <summary>
        /// Restyles the grid only when it is still the first child control. The overload called
        /// here does not pass an autoSize flag.
        /// </summary>
        public void RefreshTheme()
        {
            if (Controls.Count > 0 && Controls[0] is DataGrid)
            {
                GridHelper.ApplyApplicationStyle(Controls[0] as DataGrid, 50);
            }
        }

        private void _grid_MouseUp(object sender, MouseEventArgs e)
        {
            RefreshDispositions();
        }

        private void butFind_Click(object sender, EventArgs e)
        {
            FindText();
        }

        private void txtFind_Enter(object sender, EventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        private void txtFind_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter runs the search. Handled stops the key from being processed any further.
            if (e.KeyChar == '\r')
            {
                FindText();
                e.Handled = true;
            }
        }

        private void butFirst_Click(object sender, EventArgs e)
        {
            _currencyManager.Position = 0;
        }

        private void butPrevious_Click(object sender, EventArgs e)
        {
            _currencyManager.Position--;
        }

        private void txtRow_Enter(object sender, EventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        /// <summary>
        /// The box holds a 1-based row number, which is clamped and turned into a 0-based position
        /// on Enter. With Count 10: "0" gives 0, "4" gives 3, "15" gives 9. Text that does not
        /// parse becomes Position+1, which then maps back to the current position.
        /// </summary>
        private void txtRow_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // Enter.
                int i;
                if (!int.TryParse(txtRow.Text, out i))
                    i = _currencyManager.Position + 1;
                if (i < 1)
                    i = 0;
                else if (i > _currencyManager.Count)
                    i = _currencyManager.Count-1;
                else
                    i--;
                
                _currencyManager.Position = i;
                // Called directly so the box is rewritten with the real position even when the
                // position did not change and no CurrentChanged handler runs.
                RefreshPosition();
                
                e.Handled = true;
            }
            else if (e.KeyChar < '0' || e.KeyChar > '9')
            {
                if (e.KeyChar != 8) // Backspace
                    e.Handled = true;
            }
        }

        private void butNext_Click(object sender, EventArgs e)
        {
            _currencyManager.Position++;
        }

        private void butLast_Click(object sender, EventArgs e)
        {
            _currencyManager.Position = _currencyManager.Count - 1;
        }

        /// <summary>
        /// Unlike the constructor, this always sizes the grid columns to their contents.
        /// </summary>
        private void butAutoSize_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            Refresh();
            GridHelper.ApplyApplicationStyle(_grid, 50, true);
            Cursor = Cursors.Default;
        }

        private void butShowDispositions_Click(object sender, EventArgs e)
        {
            // The button uses CheckOnClick, so its checked state flips together with this flag.
            _showDispositions = !_showDispositions;
            RefreshDispositions();
        }

        /// <summary>
        /// Applies the clicked disposition's Value to every selected row, then calls OnChanged on
        /// the function and redraws the icons and button states.
        /// </summary>
        private void butSetDisposition_Click(object sender, EventArgs e)
        {
            if (_idisposition == null || _table == null)
                return;

            // Get selected disposition.
            Disposition d = (Disposition)(sender as ToolStripButton).Tag;

            // Get set of selected rows
            DataRow[] rows = GetSelectedRows(_grid);

            foreach (DataRow row in rows)
            {
                _idisposition.DispositionManager.SetDisposition(row, d.Value);
            }

            _function.OnChanged();

            RefreshDispositions();
        }

        private void currencyManager_CurrentChanged(object sender, EventArgs e)
        {
            RefreshPosition();
            RefreshDispositions();
        }

        public DataTable Table
        {
            get { return _table; }
            set { _table = value; }
        }
        /// <summary>
        /// Turns the 0-based position into the 1-based number shown in the box. With Count 5 and
        /// Position 0, the box shows "1", the label shows " of 5", First and Previous are disabled,
        /// and Next and Last are enabled. With no rows, every navigation and search control is
        /// disabled.
        /// </summary>
        private void RefreshPosition()
        {
            lblRowCount.Text = " of " + _currencyManager.Count;
            int p = _currencyManager.Position + 1;
            txtRow.Text = "" + p;

            if (_currencyManager.Count > 0)
            {
                butFind.Enabled = true;
                txtFind.Enabled = true;
                butFirst.Enabled = p > 1;
                butPrevious.Enabled = p > 1;
                txtRow.Enabled = true;
                butNext.Enabled = p < _currencyManager.Count;
                butLast.Enabled = p < _currencyManager.Count;
            }
            else
            {
                butFirst.Enabled = false;
                butPrevious.Enabled = false;
                txtFind.Enabled = false;
                txtRow.Enabled = false;
                butNext.Enabled = false;
                butLast.Enabled = false;
                butFind.Enabled = false;
            }
        }
        /// <summary>
        /// A case-insensitive substring search that starts at the row after the current one and
        /// does not wrap around, so each press moves to the next match. Deleted rows are skipped.
        /// If nothing matches, the position is unchanged. An empty search text matches any column,
        /// because IndexOf of an empty string returns 0, so it moves to the next row that is not
        /// deleted.
        /// </summary>
        private void FindText()
        {
            string findtext = txtFind.Text.ToLower();
            for (int rowIndex = _currencyManager.Position + 1; rowIndex < _currencyManager.Count; rowIndex++)
            {
                for (int colIndex = 0; colIndex < _table.Columns.Count; colIndex++)
                {
                    DataRow dataRow = ((DataRowView)_currencyManager.List[rowIndex]).Row;
                    if (dataRow.RowState == DataRowState.Deleted)
                        continue;
                    string v = dataRow[colIndex].ToString().ToLower();
                    if (v.IndexOf(findtext) >= 0)
                    {
                        _grid.Select(rowIndex);
                        _currencyManager.Position = rowIndex;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Returns at once for functions without dispositions, where butDispositions is null.
        /// Disposition buttons are shown when the flag is set and enabled when at least one row is
        /// selected.
        /// </summary>
        private void RefreshDispositions()
        {
            if (!(_function is IRowDisposition))
                return;

            int count = GetSelectedRows(_grid).Length;
            foreach (ToolStripButton b in butDispositions)
            {
                b.Visible = _showDispositions;
                b.Enabled = (count > 0);
            }

            sepDisposition.Visible = _showDispositions;

            // Treats the first column style as a DataGridIconTextColumn. Setting or clearing its
            // image list and delegate turns the per-row icons on or off.
            if (_grid.TableStyles.Count > 0 && _grid.TableStyles[0].GridColumnStyles.Count > 0)
            {
                if (_showDispositions)
                {
                    DataGridIconTextColumn col = (DataGridIconTextColumn)_grid.TableStyles[0].GridColumnStyles[0];
                    col.ImageList = IconCache.ImageList16x16;
                    col.GetIconDelegate = new DelegateGetIconIndexForRow(GetImageIndexForRow);
                }
                else
                {
                    DataGridIconTextColumn col = (DataGridIconTextColumn)_grid.TableStyles[0].GridColumnStyles[0];
                    col.ImageList = null;
                    col.GetIconDelegate = null;
                }
                _grid.Refresh();
            }
        }

        /// <summary>
        /// Walks the rows of the bound DataView in display order and keeps those the grid reports
        /// as selected. It returns an empty array when no row is selected.
        /// </summary>
        private DataRow[] GetSelectedRows(DataGrid dg)
        {
            ArrayList rows = new ArrayList();
            DataView dv = (DataView)_currencyManager.List;
            for (int i=0; i < dv.Count; i++)
            {
                if (dg.IsSelected(i))
                    rows.Add(dv[i].Row);
            }

            return (DataRow[])rows.ToArray(typeof(DataRow));
        }

        /// <summary>
        /// row is an index into the bound view. It returns 0 when there are no dispositions or the
        /// index is past the table's row count. Otherwise the value from GetDisposition is used
        /// directly as an index into Dispositions, so it must lie within that array.
        /// </summary>
        public int GetImageIndexForRow(int row)
        {
            if (_idisposition == null || _table == null || row >= _table.Rows.Count)
                return 0;

            int i = _idisposition.DispositionManager.GetDisposition((_currencyManager.List[row] as DataRowView).Row);
            return _idisposition.Dispositions[i].IconIndex;
        }
    }
}
