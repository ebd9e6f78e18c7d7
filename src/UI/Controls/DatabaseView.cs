using System;
using System.Windows.Forms;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// A record source of a database: a table, view or stored procedure by name, or, for any other
	/// type, an SQL statement whose text is the Name.
	/// </summary>
	public class DatabaseItem
	{
		private QueryType _type;
		private string _name;

		public DatabaseItem(QueryType type, string name)
		{
			_type = type;
			_name = name;
		}

		public QueryType Type { get { return _type; } }
		public string Name { get { return _name; } internal set { _name = value; } }

		/// <summary>
		/// True for the editable SQL entry (every type but Table, View and StoredProcedure).
		/// </summary>
		internal bool IsSQL
		{
			get { return _type != QueryType.Table && _type != QueryType.View && _type != QueryType.StoredProcedure; }
		}
	}

	/// <summary>
	/// A tree of the tables, views and stored procedures of a database, grouped under their
	/// captions, and SQL entries whose text is edited in the box below the tree.
	/// </summary>
	public class DatabaseView : UserControl
	{
		private TreeView _tree = new TreeView();
		private TextBox _sql = new TextBox();
		private string[] _captions = { "Tables", "Views", "SQL", "Stored Procedures" };
		private bool _settingText, _selected;

		/// <summary>
		/// The selection changed (also when it is changed from code).
		/// </summary>
		public event EventHandler SelectionChanged;

		/// <summary>
		/// The user edited the text of the selected SQL entry.
		/// </summary>
		public event EventHandler SQLChanged;

		public DatabaseView()
		{
			_sql.Multiline = true;
			_sql.ScrollBars = ScrollBars.Both;
			_sql.Dock = DockStyle.Bottom;
			_sql.Height = 80;
			_sql.Enabled = false;
			_sql.TextChanged += new EventHandler(Sql_TextChanged);
			_tree.Dock = DockStyle.Fill;
			_tree.HideSelection = false;
			_tree.AfterSelect += new TreeViewEventHandler(Tree_AfterSelect);
			Controls.Add(_tree);
			Controls.Add(_sql);
		}

		public string CaptionTables { get { return _captions[0]; } set { SetCaption(0, value); } }
		public string CaptionViews { get { return _captions[1]; } set { SetCaption(1, value); } }
		public string CaptionSQL { get { return _captions[2]; } set { SetCaption(2, value); } }
		public string CaptionProcedures { get { return _captions[3]; } set { SetCaption(3, value); } }

		/// <summary>
		/// The selected table, view, procedure or SQL entry; null when none (or a group) is selected.
		/// </summary>
		public DatabaseItem SelectedItem
		{
			get { return _tree.SelectedNode == null ? null : _tree.SelectedNode.Tag as DatabaseItem; }
		}

		/// <summary>
		/// Removes all entries; SelectionChanged is raised with nothing selected.
		/// </summary>
		public void Clear()
		{
			_tree.Nodes.Clear();
			Tree_AfterSelect(this, null);
		}

		public void Add(QueryType type, string name)
		{
			Add(new DatabaseItem(type, name));
		}

		/// <summary>
		/// Adds the item under its group; an SQL entry is a node of its own, shown by its caption.
		/// </summary>
		public void Add(DatabaseItem item)
		{
			int group = Group(item);
			TreeNode node = new TreeNode(item.IsSQL ? _captions[group] : item.Name);
			node.Tag = item;
			if (item.IsSQL)
				_tree.Nodes.Add(node);
			else
				GroupNode(group).Nodes.Add(node);
		}

		public void AddRange(QueryType type, string[] names)
		{
			foreach (string name in names)
				Add(type, name);
		}

		public void ExpandAll()
		{
			_tree.ExpandAll();
		}

		/// <summary>
		/// Selects the entry with the item's type and name (an SQL entry by its type alone);
		/// nothing is selected when there is none.
		/// </summary>
		public void SelectItem(DatabaseItem item)
		{
			Select(Find(_tree.Nodes, delegate(DatabaseItem i) { return i.Type == item.Type && (i.IsSQL || i.Name == item.Name); }));
		}

		public void SelectFirstItem()
		{
			Select(Find(_tree.Nodes, delegate(DatabaseItem i) { return true; }));
		}

		/// <summary>
		/// Selects the node and raises SelectionChanged once, also when the tree has no window yet
		/// (and so raises no AfterSelect).
		/// </summary>
		private void Select(TreeNode node)
		{
			_selected = false;
			_tree.SelectedNode = node;
			if (!_selected)
				Tree_AfterSelect(this, null);
		}

		private TreeNode Find(TreeNodeCollection nodes, Predicate<DatabaseItem> match)
		{
			foreach (TreeNode node in nodes)
			{
				TreeNode found = node.Tag is DatabaseItem && match((DatabaseItem)node.Tag) ? node : Find(node.Nodes, match);
				if (found != null)
					return found;
			}
			return null;
		}

		private int Group(DatabaseItem item)
		{
			return item.Type == QueryType.Table ? 0 : item.Type == QueryType.View ? 1 : item.Type == QueryType.StoredProcedure ? 3 : 2;
		}

		private TreeNode GroupNode(int group)
		{
			foreach (TreeNode node in _tree.Nodes)
			{
				if (node.Tag is int && (int)node.Tag == group)
					return node;
			}
			TreeNode groupNode = _tree.Nodes.Add(_captions[group]);
			groupNode.Tag = group;
			return groupNode;
		}

		private void SetCaption(int group, string caption)
		{
			_captions[group] = caption;
			foreach (TreeNode node in _tree.Nodes)
			{
				if ((node.Tag is int && (int)node.Tag == group) || (group == 2 && node.Tag is DatabaseItem))
					node.Text = caption;
			}
		}

		private void Tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			DatabaseItem item = SelectedItem;
			_selected = true;
			_settingText = true;
			_sql.Text = item != null && item.IsSQL ? item.Name : string.Empty;
			_settingText = false;
			_sql.Enabled = item != null && item.IsSQL;
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		private void Sql_TextChanged(object sender, EventArgs e)
		{
			if (_settingText || SelectedItem == null)
				return;
			SelectedItem.Name = _sql.Text;
			if (SQLChanged != null)
				SQLChanged(this, EventArgs.Empty);
		}
	}
}
