/*
 * Provides a WinForms editor where the user builds an ordered list of sort columns, each with a
 * direction, from a fixed set of available column names. Three collections work together.
 * _columnOrder holds every available name, in alphabetical order when IsSorted is set.
 * _columnNames holds the names not yet in the sort list. _columnSorting matches the list view row
 * for row. Each toolbar action, key press or in-place edit updates these collections and the rows
 * together, then raises ChangesMade. SetColumns must be called to load names and an existing sort.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;
using static Vallerio.DataSlave.Runtime;

namespace Vallerio.DataSlave.UI.Controls {
    public class ColumnSortEditor : UserControl {
        /// <summary>
        /// Item from the previous SubItemClicked; editing starts only when the same row is clicked
        /// a second time.
        /// </summary>
        private ListViewItem _lastItemClicked;
        /// <summary>
        /// Every available name, used to order the name drop-down; alphabetical only when _sorted
        /// is set.
        /// </summary>
        private StringCollection _columnOrder = new StringCollection();
        /// <summary>
        /// Names not in the sort list, so no column can be added twice; New takes index 0 and
        /// Remove appends to the end.
        /// </summary>
        private StringCollection _columnNames = new StringCollection();
        /// <summary>
        /// Kept at the same positions as elvColumns rows; the move and edit handlers index both
        /// with the same row index.
        /// </summary>
        private ColumnSortCollection _columnSorting = new ColumnSortCollection();
        private bool _sorted;
        public ColumnSortEditor() {
            InitializeComponent();
            // Each button gets a name so that RefreshState and elvColumns_KeyDown can look it up
            // as tsMenu.Items["..."].
            ToolStripItem buttonNew = new ToolStripButton(string.Empty,
                                                          IconCache.ImageList16x16.Images[(int)Icons.New],
                                                          new EventHandler(butNew_Click),
                                                          "butNew");
            buttonNew.ToolTipText = "Add new column to the sort order.";
            ToolStripItem buttonRemove = new ToolStripButton(string.Empty,
                                                          IconCache.ImageList16x16.Images[(int)Icons.Delete],
                                                          new EventHandler(butRemove_Click),
                                                          "butRemove");
            buttonRemove.ToolTipText = "Delete selected column";
            ToolStripItem buttonUp = new ToolStripButton(string.Empty,
                                                          IconCache.ImageList16x16.Images[(int)Icons.ArrowUp],
                                                          new EventHandler(butUp_Click),
                                                          "butUp");
            buttonUp.ToolTipText = "Moves the selected column up.";
            ToolStripItem buttonDown = new ToolStripButton(string.Empty,
                                                          IconCache.ImageList16x16.Images[(int)Icons.ArrowDown],
                                                          new EventHandler(butDown_Click),
                                                          "butDown");
            buttonDown.ToolTipText = "Moves the selected column down.";
            this.tsMenu.Items.AddRange(new ToolStripItem[] {
                    buttonNew,
                    buttonRemove,
                    new ToolStripSeparator(),
                    buttonUp,
                    buttonDown});
            this.cboDirection.Items.AddRange(new object[] {
                    SortDirections.Ascending,
                    SortDirections.Descending});
            this.elvColumns.Columns.Add("Column", 320);
            this.elvColumns.Columns.Add("Direction", 100);
            // With no names loaded and nothing selected, this disables all four buttons until
            // SetColumns runs.
            this.RefreshState();
        }
        /// <summary>
        /// Returns the current field; SetColumns replaces it, so a reference taken before that call
        /// points to the earlier collection.
        /// </summary>
        public ColumnSortCollection ColumnSorting {
            get {
                return _columnSorting;
            }
        }
        /// <summary>
        /// Holds only the names not yet used in the sort list, not all available names.
        /// </summary>
        public StringCollection ColumnNames {
            get {
                return _columnNames;
            }
        }
        public bool IsSorted {
            get {
                return _sorted;
            }
            // Setting this re-sorts _columnOrder right away; clearing it does not reorder
            // anything.
            set {
                _sorted = value;
                SortColumnNames();
            }
        }
        /// <summary>
        /// Rebuilds all state from scratch and does not raise ChangesMade.
        /// </summary>
        public void SetColumns(StringCollection availableColumns, ColumnSortCollection sortColumns) {
            this._columnNames.Clear();
            this._columnOrder.Clear();
            foreach (string fieldName in availableColumns) {
                this._columnNames.Add(fieldName);
                this._columnOrder.Add(fieldName);
            }
            SortColumnNames();
            this._columnSorting = sortColumns.Clone();
            // Sort entries whose column is not available are collected first and removed
            // afterwards, because the collection cannot change while foreach enumerates it.
            Stack<ColumnSort> columnsToRemove = new Stack<ColumnSort>();
            foreach (ColumnSort column in this._columnSorting) {
                if (!this._columnNames.Contains(column.ColumnName)) {
                    columnsToRemove.Push(column);
                }
            }
            while (columnsToRemove.Count > 0) {
                this._columnSorting.Remove(columnsToRemove.Pop());
            }
            this.elvColumns.Items.Clear();
            foreach (ColumnSort column in this._columnSorting) {
                ListViewItem item = new ListViewItem(
                    new string[] { column.ColumnName, column.Direction.ToString() }
                );
                item.Tag = column;
                this.elvColumns.Items.Add(item);
                // Taking used names out of _columnNames leaves only the unused names for the New
                // button and the drop-down.
                this._columnNames.Remove(column.ColumnName);
            }
            RefreshState();
        }
        private void RefreshState() {
            // Up is enabled only when the selection is below the first row, and Down only when it
            // is above the last. With 3 rows and row 2 selected, Up is on and Down is off because
            // 2 < 2 is false.
            tsMenu.Items["butNew"].Enabled = (_columnNames.Count > 0);
            tsMenu.Items["butRemove"].Enabled = elvColumns.SelectedItems.Count > 0;
            if (elvColumns.SelectedItems.Count > 0) {
                tsMenu.Items["butUp"].Enabled = elvColumns.SelectedItems[0].Index > 0;
                tsMenu.Items["butDown"].Enabled = elvColumns.SelectedItems[0].Index < elvColumns.Items.Count - 1;
            } else {
                tsMenu.Items["butUp"].Enabled = false;
                tsMenu.Items["butDown"].Enabled = false;
            }
        }
        private void SortColumnNames() {
            if (_sorted) {
                // SortedList.Add throws on a duplicate key, so duplicate available names fail here
                // when _sorted is true.
                SortedList<string, string> names = new SortedList<string, string>();
                foreach (string item in this._columnOrder) {
                    names.Add(item, item);
                }
                this._columnOrder.Clear();
                foreach (string item in names.Keys) {
                    this._columnOrder.Add(item);
                }
            }
        }
        public event EventHandler ChangesMade;
        /// <summary>
        /// Raised after each user edit so the host can react; SetColumns does not raise it.
        /// </summary>
        protected void OnChangesMade() {
            if (ChangesMade != null) {
                ChangesMade(this, new EventArgs());
            }
        }
        #region Events
        private void elvColumns_SelectedIndexChanged(object sender, EventArgs e) {
            RefreshState();
        }
        private void butUp_Click(object sender, EventArgs e) {
            // MultiSelect is false, so index 0 is the only selection. RefreshState disables Up on
            // row 0, which keeps index - 1 at zero or above.
            int index = elvColumns.SelectedIndices[0];
            ListViewItem item = elvColumns.SelectedItems[0];
            elvColumns.Items.Remove(item);
            elvColumns.Items.Insert(index - 1, item);
            // The same move is made in _columnSorting so that it stays aligned with the rows.
            ColumnSort column = this._columnSorting[index];
            this._columnSorting.RemoveAt(index);
            this._columnSorting.Insert(index - 1, column);
            OnChangesMade();
        }
        private void butDown_Click(object sender, EventArgs e) {
            int index = elvColumns.SelectedIndices[0];
            ListViewItem item = elvColumns.SelectedItems[0];
            elvColumns.Items.Remove(item);
            // RefreshState disables Down on the last row, so index + 1 is a valid insert position.
            elvColumns.Items.Insert(index + 1, item);
            ColumnSort column = this._columnSorting[index];
            this._columnSorting.RemoveAt(index);
            this._columnSorting.Insert(index + 1, column);
            OnChangesMade();
        }
        private void butNew_Click(object sender, EventArgs e) {
            elvColumns.EndEditing(true);
            if (_columnNames.Count > 0) {
                // The new entry uses the first unused name. Its direction is whatever the
                // ColumnSort constructor sets, and the row shows that value.
                ColumnSort column = new ColumnSort(this._columnNames[0]);
                this._columnSorting.Add(column);
                this._columnNames.RemoveAt(0);
                ListViewItem item = new ListViewItem(
                    new string[] { column.ColumnName, column.Direction.ToString() });
                item.Tag = column;
                this.elvColumns.Items.Add(item);
                RefreshState();
                OnChangesMade();
            }
        }
        private void butRemove_Click(object sender, EventArgs e) {
            elvColumns.EndEditing(true);
            Stack<int> itemsToBeRemoved = new Stack<int>();
            foreach (ListViewItem item in this.elvColumns.SelectedItems) {
                // item.Text is the first sub-item, the column name, so the name goes back into the
                // unused pool.
                this._columnNames.Add(item.Text);
                this._columnSorting.Remove((ColumnSort)item.Tag);
                // Indices are popped in reverse, so the highest index is removed first and lower
                // indices stay valid.
                itemsToBeRemoved.Push(item.Index);
            }
            while (itemsToBeRemoved.Count > 0) {
                elvColumns.Items.RemoveAt(itemsToBeRemoved.Pop());
            }
            SortColumnNames();
            RefreshState();
            OnChangesMade();
        }
        private void elvColumns_SubItemClicked(object sender, SubItemEventArgs e) {
            // The first click on a row only records it. A second click on the same row opens the
            // combo box that fits the clicked cell.
            if (e.Item == this._lastItemClicked) {
                if (e.SubItem == 0) {
                    this.elvColumns.StartEditing(this.cboColumnNames, e.Item, e.SubItem);
                } else if (e.SubItem == 1) {
                    this.elvColumns.StartEditing(this.cboDirection, e.Item, e.SubItem);
                }
            }
            this._lastItemClicked = e.Item;
        }
        private void elvColumns_SubItemBeginEditing(object sender, SubItemEventArgs e) {
            System.Drawing.Rectangle rect = elvColumns.GetSubItemBounds(e.Item, e.SubItem);
            if (e.SubItem == 0) {
                cboColumnNames.Items.Clear();
                String value = e.Item.SubItems[0].Text;
                // Only the current name and unused names are offered, in _columnOrder order, so
                // choosing one cannot duplicate a column already in the list.
                foreach (string item in this._columnOrder) {
                    if (item == value || this._columnNames.Contains(item)) {
                        cboColumnNames.Items.Add(item);
                    }
                }
                cboColumnNames.SelectedText = value;
            }
        }
        private void elvColumns_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e) {
            if (!e.Cancel) {
                if (e.SubItem == 0) {
                    // The old name goes back to the pool before the new one leaves it. If the user
                    // picks the same name, it is appended and then removed, so the pool is
                    // unchanged.
                    this._columnNames.Add(e.Item.SubItems[0].Text);
                    this._columnNames.Remove(e.DisplayText);
                    this._columnSorting[e.Item.Index].ColumnName = e.DisplayText;
                    SortColumnNames();
                } else {
                    // The direction combo holds SortDirections values, so the displayed text
                    // parses back to the same enum member.
                    this._columnSorting[e.Item.Index].Direction = (SortDirections)Enum.Parse(typeof(SortDirections), e.DisplayText);
                }
                OnChangesMade();
            }
            // Reset even on cancel, so the next click on any row only selects it again.
            this._lastItemClicked = null;
        }
        private void elvColumns_KeyDown(object sender, KeyEventArgs e) {
            // Insert and Delete act only when the matching button is enabled, so they follow the
            // same rules as the toolbar.
            if (e.KeyCode == Keys.Insert && tsMenu.Items["butNew"].Enabled) {
                butNew_Click(tsMenu.Items["butNew"], new EventArgs());
            } else if (e.KeyCode == Keys.Delete && tsMenu.Items["butRemove"].Enabled) {
                butRemove_Click(tsMenu.Items["butRemove"], new EventArgs());
            }
        }
        private void cboColumnNames_SelectedIndexChanged(object sender, EventArgs e) {
            // Picking an item ends the edit right away, with no extra click needed to commit.
            elvColumns.EndEditing(true);
        }
        private void cboDirection_SelectedIndexChanged(object sender, EventArgs e) {
            elvColumns.EndEditing(true);
        }
        #endregion
        #region Designer Generated Code
        private IContainer components = null;
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Both combo boxes start hidden and use DropDownList, so only listed values can be chosen;
        /// StartEditing places them over the clicked cell.
        /// </summary>
        private void InitializeComponent() {
            this.tsMenu = new System.Windows.Forms.ToolStrip();
            this.cboColumnNames = new System.Windows.Forms.ComboBox();
            this.cboDirection = new System.Windows.Forms.ComboBox();
            this.elvColumns = new EditableListView();
            this.SuspendLayout();
            // 
            // tsMenu
            // 
            this.tsMenu.GripStyle = ToolStripGripStyle.Hidden;
            this.tsMenu.Location = new System.Drawing.Point(0, 0);
            this.tsMenu.Name = "tsMenu";
            this.tsMenu.Size = new System.Drawing.Size(378, 25);
            this.tsMenu.TabIndex = 1;
            this.tsMenu.Text = "toolStrip1";
            // 
            // cboColumnNames
            // 
            this.cboColumnNames.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboColumnNames.FormattingEnabled = true;
            this.cboColumnNames.Location = new System.Drawing.Point(23, 61);
            this.cboColumnNames.Name = "cboColumnNames";
            this.cboColumnNames.Size = new System.Drawing.Size(121, 21);
            this.cboColumnNames.TabIndex = 2;
            this.cboColumnNames.Visible = false;
            this.cboColumnNames.SelectedIndexChanged += new System.EventHandler(this.cboColumnNames_SelectedIndexChanged);
            // 
            // cboDirection
            // 
            this.cboDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDirection.FormattingEnabled = true;
            this.cboDirection.Location = new System.Drawing.Point(23, 89);
            this.cboDirection.Name = "cboDirection";
            this.cboDirection.Size = new System.Drawing.Size(121, 21);
            this.cboDirection.TabIndex = 3;
            this.cboDirection.Visible = false;
            this.cboDirection.SelectedIndexChanged += new System.EventHandler(this.cboDirection_SelectedIndexChanged);
            // 
            // elvColumns
            // 
            this.elvColumns.AllowColumnReorder = true;
            this.elvColumns.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elvColumns.DoubleClickActivation = false;
            this.elvColumns.FullRowSelect = true;
            this.elvColumns.Location = new System.Drawing.Point(0, 25);
            this.elvColumns.MultiSelect = false;
            this.elvColumns.Name = "elvColumns";
            this.elvColumns.Size = new System.Drawing.Size(378, 194);
            this.elvColumns.TabIndex = 0;
            this.elvColumns.UseCompatibleStateImageBehavior = false;
            this.elvColumns.View = System.Windows.Forms.View.Details;
            this.elvColumns.SubItemClicked += new SubItemEventHandler(this.elvColumns_SubItemClicked);
            this.elvColumns.SelectedIndexChanged += new System.EventHandler(this.elvColumns_SelectedIndexChanged);
            this.elvColumns.KeyDown += new System.Windows.Forms.KeyEventHandler(this.elvColumns_KeyDown);
            this.elvColumns.SubItemBeginEditing += new SubItemEventHandler(this.elvColumns_SubItemBeginEditing);
            this.elvColumns.SubItemEndEditing += new SubItemEndEditingEventHandler(this.elvColumns_SubItemEndEditing);
            // 
            // ColumnSortEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.cboDirection);
            this.Controls.Add(this.cboColumnNames);
            this.Controls.Add(this.elvColumns);
            this.Controls.Add(this.tsMenu);
            this.Name = "ColumnSortEditor";
            this.Size = new System.Drawing.Size(378, 219);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        private EditableListView elvColumns;
        private ToolStrip tsMenu;
        private System.Windows.Forms.ComboBox cboColumnNames;
        private System.Windows.Forms.ComboBox cboDirection;
        #endregion
    }
}
