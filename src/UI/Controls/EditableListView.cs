using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// A cell of an EditableListView: the row and the column index.
	/// </summary>
	public class SubItemEventArgs : EventArgs
	{
		public SubItemEventArgs(ListViewItem item, int subItem)
		{
			Item = item;
			SubItem = subItem;
		}

		public ListViewItem Item { get; private set; }
		public int SubItem { get; private set; }
	}

	/// <summary>
	/// The end of a cell edit. DisplayText is the text the cell will show; setting Cancel keeps
	/// the old text. An edit ended without accepting arrives already cancelled.
	/// </summary>
	public class SubItemEndEditingEventArgs : SubItemEventArgs
	{
		public SubItemEndEditingEventArgs(ListViewItem item, int subItem, string displayText, bool cancel) : base(item, subItem)
		{
			DisplayText = displayText;
			Cancel = cancel;
		}

		public string DisplayText { get; set; }
		public bool Cancel { get; set; }
	}

	/// <summary>
	/// A details list view whose cells are edited in place: a click (or double-click) on a cell
	/// raises SubItemClicked, and the handler calls StartEditing with an editor control of the
	/// same parent, which is laid over the cell until EndEditing or until it loses focus.
	/// Cells are found from the row and column bounds only, so it needs no native messages.
	/// A press that leaves the selection as it was raises no SelectedIndexChanged (Mono clears
	/// and re-selects a pressed row that is already selected).
	/// </summary>
	public class EditableListView : ListView
	{
		private Control _editor;
		private ListViewItem _editItem;
		private int _editSubItem;
		private ArrayList _pressSelection;
		private bool _selectionChanged;

		public event SubItemEventHandler SubItemClicked;
		public event SubItemEventHandler SubItemBeginEditing;
		public event SubItemEndEditingEventHandler SubItemEndEditing;

		/// <summary>
		/// When true a double-click, otherwise a single click, raises SubItemClicked.
		/// </summary>
		public bool DoubleClickActivation { get; set; }

		/// <summary>
		/// The bounds of a cell, in this control's client coordinates.
		/// </summary>
		public Rectangle GetSubItemBounds(ListViewItem item, int subItem)
		{
			Rectangle row = item.Bounds;
			int x = row.X;
			for (int i = 0; i < subItem; i++)
				x += Columns[i].Width;
			return new Rectangle(x, row.Y, Columns[subItem].Width, row.Height);
		}

		/// <summary>
		/// Lays the editor over the cell with the cell's text and gives it the focus. An edit in
		/// progress is accepted first.
		/// </summary>
		public void StartEditing(Control editor, ListViewItem item, int subItem)
		{
			EndEditing(true);
			OnSubItemBeginEditing(new SubItemEventArgs(item, subItem));
			Rectangle cell = GetSubItemBounds(item, subItem);
			cell.Intersect(ClientRectangle);
			Point location = editor.Parent == null ? cell.Location : editor.Parent.PointToClient(PointToScreen(cell.Location));
			// The text is set before the edit is registered, so an editor whose change handler
			// calls EndEditing (a drop-down list) does not end the edit straight away.
			editor.Text = item.SubItems[subItem].Text;
			editor.SetBounds(location.X, location.Y, cell.Width, cell.Height);
			_editor = editor;
			_editItem = item;
			_editSubItem = subItem;
			editor.Leave += new EventHandler(_editor_Leave);
			editor.Visible = true;
			editor.BringToFront();
			editor.Focus();
		}

		/// <summary>
		/// Ends the edit in progress, if any: raises SubItemEndEditing with the editor's text
		/// (cancelled when acceptChanges is false), writes the text to the cell unless cancelled,
		/// and hides the editor.
		/// </summary>
		public void EndEditing(bool acceptChanges)
		{
			if (_editor == null)
				return;
			Control editor = _editor;
			_editor = null;
			editor.Leave -= new EventHandler(_editor_Leave);
			SubItemEndEditingEventArgs args = new SubItemEndEditingEventArgs(_editItem, _editSubItem,
				acceptChanges ? editor.Text : _editItem.SubItems[_editSubItem].Text, !acceptChanges);
			OnSubItemEndEditing(args);
			if (!args.Cancel)
				_editItem.SubItems[_editSubItem].Text = args.DisplayText;
			editor.Visible = false;
		}

		protected virtual void OnSubItemClicked(SubItemEventArgs e)
		{
			if (SubItemClicked != null)
				SubItemClicked(this, e);
		}

		protected virtual void OnSubItemBeginEditing(SubItemEventArgs e)
		{
			if (SubItemBeginEditing != null)
				SubItemBeginEditing(this, e);
		}

		protected virtual void OnSubItemEndEditing(SubItemEndEditingEventArgs e)
		{
			if (SubItemEndEditing != null)
				SubItemEndEditing(this, e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			_pressSelection = new ArrayList(SelectedIndices);
			_selectionChanged = false;
			base.OnMouseDown(e);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			if (_pressSelection == null)
				base.OnSelectedIndexChanged(e);
			else
				_selectionChanged = true;
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			EndPress();
			base.OnMouseClick(e);
			if (!DoubleClickActivation && e.Button == MouseButtons.Left)
				ClickAt(e.Location);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			EndPress();
			base.OnMouseUp(e);
		}

		/// <summary>
		/// Raises, once, the selection change a press made, if the selection differs from before.
		/// </summary>
		private void EndPress()
		{
			ArrayList before = _pressSelection;
			_pressSelection = null;
			if (before == null || !_selectionChanged)
				return;
			bool same = before.Count == SelectedIndices.Count;
			foreach (int index in before)
				same &= SelectedIndices.Contains(index);
			if (!same)
				base.OnSelectedIndexChanged(EventArgs.Empty);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			if (DoubleClickActivation)
				ClickAt(PointToClient(MousePosition));
		}

		/// <summary>
		/// Raises SubItemClicked for the cell under the point, if there is one.
		/// </summary>
		private void ClickAt(Point point)
		{
			foreach (ListViewItem item in Items)
			{
				Rectangle row = item.Bounds;
				if (point.Y < row.Top || point.Y >= row.Bottom)
					continue;
				int x = row.X;
				for (int i = 0; i < Columns.Count && i < item.SubItems.Count; i++)
				{
					x += Columns[i].Width;
					if (point.X < x)
					{
						OnSubItemClicked(new SubItemEventArgs(item, i));
						return;
					}
				}
				return;
			}
		}

		private void _editor_Leave(object sender, EventArgs e)
		{
			EndEditing(true);
		}
	}
}
