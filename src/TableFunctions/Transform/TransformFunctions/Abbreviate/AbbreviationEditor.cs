/*
 * A user control that shows the groups and abbreviations held by AbbreviationManager as a tree: a
 * nameless root, group nodes keyed by group name, and abbreviation nodes keyed by Guid string. A
 * toolbar, double-click and keys add, edit and remove entries, writing straight into
 * AbbreviationManager and the affected nodes; the first edit raises ChangesMade. Checking cascades
 * down to children and up to parents, and Links converts check state to and from AbbreviationLink
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Vallerio.DataSlave.Common;
using static Vallerio.DataSlave.Runtime;

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.Abbreviate
{
    public partial class AbbreviationEditor : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Set by the first edit and never cleared here, so ChangesMade is raised at most once per
        /// control instance.
        /// </summary>
        bool _changesMade = false;
        /// <summary>
        /// Blocks re-entry while AfterCheck cascades, since each Checked assignment made by the
        /// cascade raises AfterCheck again.
        /// </summary>
        bool _holdCheckUpdate = false;
        /// <summary>
        /// True only during OnEnabledChanged, so Refresh calls made then do not rebuild the tree.
        /// </summary>
        bool _holdRefresh = false;

        public AbbreviationEditor()
        {
            InitializeComponent();
            // Each button gets a Name so RefreshMenu and the mouse and key handlers can find it
            // through tsMenu.Items by that key.
            ToolStripItem butNew = new ToolStripButton(string.Empty, IconCache.ImageList16x16.Images[(int)Icons.New], new EventHandler(this.butNew_Click), "butNew");
            ToolStripItem butEdit = new ToolStripButton(string.Empty, IconCache.ImageList16x16.Images[(int)Icons.Edit], new EventHandler(this.butEdit_Click), "butEdit");
            ToolStripItem butRemove = new ToolStripButton(string.Empty, IconCache.ImageList16x16.Images[(int)Icons.Delete], new EventHandler(this.butRemove_Click), "butRemove");
            butNew.ToolTipText = "Add a new group or abbreviation";
            butEdit.ToolTipText = "Edit selected group or abbreviation";
            butRemove.ToolTipText = "Delete selected group or abbreviation";
            this.tsMenu.Items.AddRange(new ToolStripItem[] { butNew, butEdit, butRemove });
            // RefreshTree ends with RefreshMenu, which disables all three buttons because nothing
            // is selected yet.
            RefreshTree();
        }

        #region Visibility Functions

        [System.ComponentModel.DefaultValue(true)]
        public bool ShowMenu
        {
            // Hiding the menu also disables double-click editing and the Insert, Delete and Space
            // shortcuts, since those handlers require tsMenu to be visible.
            get { return this.tsMenu.Visible; }
            set
            {
                this.tsMenu.Visible = value;
            }
        }
        public void ResetShowMenu()
        {
            this.ShowMenu = true;
        }

        [System.ComponentModel.DefaultValue(false)]
        public bool ShowCheckboxes
        {
            get { return this.tvwAbbreviations.CheckBoxes; }
            set
            {
                this.tvwAbbreviations.CheckBoxes = value;
            }
        }
        public void ResetShowCheckboxes()
        {
            this.ShowCheckboxes = false;
        }

        [System.ComponentModel.DefaultValue(typeof(DockStyle), "Top")]
        public DockStyle MenuDock
        {
            get { return this.tsMenu.Dock; }
            set
            {
                this.tsMenu.Dock = value;
            }
        }
        public void ResetMenuDock()
        {
            this.MenuDock = DockStyle.Top;
        }

        #endregion

        #region Links property

        public AbbreviationLinks Links
        {
            get
            {
                // Only the root's children are examined; an empty tree gives an empty collection.
                AbbreviationLinks links = new AbbreviationLinks();
                if (this.tvwAbbreviations.Nodes.Count > 0)
                {
                    TreeNode node = this.tvwAbbreviations.Nodes[0];
                    foreach (TreeNode groupNode in node.Nodes)
                    {
                        // is group selected
                        if (groupNode.Checked)
                        {
                            // A checked group stands for all its members, so its children are not
                            // inspected; a group with all three abbreviations checked yields one
                            // group link rather than three Guid links.
                            links.Add(new AbbreviationLink((groupNode.Tag as AbbreviationGroup).GroupName, string.Empty));
                        }
                        else
                        {
                            // check child nodes
                            foreach (TreeNode abbreviationNode in groupNode.Nodes)
                            {
                                if (abbreviationNode.Checked)
                                {
                                    // Abbreviation links carry an empty group name and the Guid
                                    // string, matching the node key set by RefreshTree and
                                    // butNew_Click.
                                    links.Add(new AbbreviationLink(string.Empty, (abbreviationNode.Tag as Abbreviation).Guid.ToString()));
                                }
                            }
                        }
                    }
                }
                return links;
            }
            set
            {
                // Only adds checks; nodes already checked stay checked. Each assignment raises
                // AfterCheck, which cascades to children and, when all siblings end up checked, to
                // parents.
                foreach (AbbreviationLink link in value)
                {
                    TreeNode[] nodes = null;
                    // A non-empty Group takes precedence over Guid; Find searches every level by
                    // node Name, so it depends on groups being keyed by name and abbreviations by
                    // Guid string.
                    if (link.Group != string.Empty)
                    {
                        nodes = this.tvwAbbreviations.Nodes.Find(link.Group, true);
                    }
                    else if (link.Guid != string.Empty)
                    {
                        nodes = this.tvwAbbreviations.Nodes.Find(link.Guid, true);
                    }
                    if (nodes != null && nodes.Length > 0)
                    {
                        // Only the first match is checked; a link with neither value, or with no
                        // matching node, is skipped.
                        nodes[0].Checked = true;
                    }
                }
            }
        }

        #endregion

        public override void Refresh()
        {
            base.Refresh();
            if (!_holdRefresh)
            {
                // Rebuilding discards all nodes, so check state and selection are lost on every
                // Refresh outside OnEnabledChanged.
                RefreshTree();
            }
        }

        /// <summary>
        /// Mono refreshes a control whose enabled state changes, as when a dialog opened here
        /// disables the window; that refresh must not rebuild the tree under the open dialog.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            _holdRefresh = true;
            base.OnEnabledChanged(e);
            _holdRefresh = false;
        }

        private void ChangeMade()
        {
            if (!_changesMade)
            {
                _changesMade = true;
                OnChangesMade();
            }
        }

        #region Tree Management

        private void RefreshTree()
        {
            this.tvwAbbreviations.Nodes.Clear();
            // The root has an empty Name and a null Tag: RefreshMenu and the double-click handler
            // use the empty Name to block editing or removing it, and butNew_Click uses the null
            // Tag to add a group there.
            TreeNode topNode = this.tvwAbbreviations.Nodes.Add(string.Empty, "All Abbreviations");
            topNode.Expand();
            // add all groups under the top node
            foreach (KeyValuePair<string, AbbreviationGroup> keyvalue in AbbreviationManager.Groups)
            {
                AbbreviationGroup group = keyvalue.Value;
                // add node
                TreeNode groupNode = topNode.Nodes.Add(group.GroupName, group.GroupName);
                // Tag holds the group object so edits and removals can act on it; Name is the
                // group name that Links searches for.
                groupNode.Tag = group;
                // add all abbreviations
                foreach (KeyValuePair<Guid, Abbreviation> keyvalue2 in group)
                {
                    Abbreviation abbreviation = keyvalue2.Value;
                    // add node
                    TreeNode abbreviationNode = groupNode.Nodes.Add(abbreviation.Guid.ToString(), abbreviation.ToString());
                    // Abbreviation nodes are keyed by Guid string and labelled with the
                    // abbreviation's ToString text.
                    abbreviationNode.Tag = abbreviation;
                }
                // Abbreviations are sorted by label within each group; groups keep
                // AbbreviationManager's enumeration order.
                SortTreeNode(groupNode);
            }
            RefreshMenu();
        }

        /// <summary>
        /// Depth-first: children are set before the node itself. Callers hold _holdCheckUpdate so
        /// these assignments do not re-enter AfterCheck.
        /// </summary>
        private void AutoCheckChildNodes(TreeNode node, bool isChecked)
        {
            foreach (TreeNode childNode in node.Nodes)
            {
                AutoCheckChildNodes(childNode, isChecked);
            }
            node.Checked = isChecked;
        }

        /// <summary>
        /// Sets the node, then checks its parent only when every sibling, the node included, is
        /// checked, and repeats up to the root. Checking the last unchecked of three abbreviations
        /// checks the group, and the root if all groups are checked; unchecking any one unchecks
        /// its group and the root.
        /// </summary>
        private void AutoCheckParentNodes(TreeNode node, bool isChecked)
        {
            node.Checked = isChecked;
            if (node.Parent != null)
            {
                bool check = true;
                foreach (TreeNode siblingNode in node.Parent.Nodes)
                {
                    if (!siblingNode.Checked)
                    {
                        check = false;
                        break;
                    }
                }
                AutoCheckParentNodes(node.Parent, check);
            }
        }

        private void RefreshMenu()
        {
            TreeNode selectedNode = this.tvwAbbreviations.SelectedNode;
            if (selectedNode == null)
            {
                this.tsMenu.Items["butNew"].Enabled = false;
                this.tsMenu.Items["butEdit"].Enabled = false;
                this.tsMenu.Items["butRemove"].Enabled = false;
            }
            else
            {
                // New works on the root (adds a group) and on groups (adds an abbreviation); Edit
                // and Remove need a named node, which excludes the root.
                this.tsMenu.Items["butNew"].Enabled = !(selectedNode.Tag is Abbreviation);
                this.tsMenu.Items["butEdit"].Enabled = selectedNode.Name != string.Empty;
                this.tsMenu.Items["butRemove"].Enabled = selectedNode.Name != string.Empty;
            }
        }

        private string[] GetExistingGroupNames()
        {
            int ndx = 0;
            // Sized from Groups.Count, then filled in enumeration order with every group's name.
            string[] groupNames = new string[AbbreviationManager.Groups.Count];
            foreach (KeyValuePair<string, AbbreviationGroup> keyValue in AbbreviationManager.Groups)
            {
                groupNames[ndx++] = keyValue.Value.GroupName;
            }
            return groupNames;
        }

        private void SortTreeNode(TreeNode node)
        {
            // Children are keyed by Text, so they return in label order under the default string
            // comparer; only the first child with a given Text is re-added.
            SortedList<string, TreeNode> sortedNodes = new SortedList<string, TreeNode>();
            foreach (TreeNode childNode in node.Nodes)
            {
                if (!sortedNodes.ContainsKey(childNode.Text))
                {
                    sortedNodes.Add(childNode.Text, childNode);
                }
            }
            node.Nodes.Clear();
            foreach (TreeNode childNode in sortedNodes.Values)
            {
                node.Nodes.Add(childNode);
            }
        }

        #endregion

        #region Public Events

        public event EventHandler ChangesMade;
        protected void OnChangesMade()
        {
            if (ChangesMade != null)
            {
                ChangesMade(this, new EventArgs());
            }
        }

        public event EventHandler SelectionChanged;
        /// <summary>
        /// Raised after the whole check cascade finishes, once per AfterCheck that is not itself
        /// part of a cascade.
        /// </summary>
        protected void OnSelectionChanged()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new EventArgs());
            }
        }

        #endregion

        #region Control Events

        private void butNew_Click(object sender, EventArgs e)
        {
            if (this.tvwAbbreviations.SelectedNode == null)
            {
                return;
            }
            // A null Tag marks the root, so New there creates a group, starting the dialog with
            // the current names and the placeholder "Group".
            if (this.tvwAbbreviations.SelectedNode.Tag == null)
            {
                AbbreviationGroupDialog dialog = new AbbreviationGroupDialog();
                dialog.GroupName = "Group";
                dialog.GroupNames = GetExistingGroupNames();
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    AbbreviationGroup group = new AbbreviationGroup(dialog.GroupName);
                    AbbreviationManager.Groups.Add(group);
                    TreeNode groupNode = this.tvwAbbreviations.SelectedNode.Nodes.Add(group.GroupName, group.GroupName);
                    groupNode.Tag = group;
                    ChangeMade();
                }
            }
            else if (this.tvwAbbreviations.SelectedNode.Tag is AbbreviationGroup)
            {
                AbbreviationGroup group = (AbbreviationGroup)this.tvwAbbreviations.SelectedNode.Tag;
                AbbreviationDialog dialog = new AbbreviationDialog();
                // ExistingAbbreviations is set before the placeholders so the duplicate check
                // applies from the start.
                dialog.ExistingAbbreviations = group;
                dialog.Word = "Word";
                dialog.Abbreviation = "Abbreviation";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Abbreviation abbreviation = new Abbreviation(dialog.Word, dialog.Abbreviation);
                    group.Add(AbbreviationManager.Abbreviations.Add(abbreviation));
                    TreeNode abbreviationNode = this.tvwAbbreviations.SelectedNode.Nodes.Add(abbreviation.Guid.ToString(), abbreviation.ToString());
                    abbreviationNode.Tag = abbreviation;
                    SortTreeNode(this.tvwAbbreviations.SelectedNode);
                    ChangeMade();
                }
            }
        }

        private void butEdit_Click(object sender, EventArgs e)
        {
            if (this.tvwAbbreviations.SelectedNode == null)
            {
                return;
            }
            if (this.tvwAbbreviations.SelectedNode.Tag is AbbreviationGroup)
            {
                AbbreviationGroup group = (AbbreviationGroup)this.tvwAbbreviations.SelectedNode.Tag;
                AbbreviationGroupDialog dialog = new AbbreviationGroupDialog();
                dialog.GroupNames = GetExistingGroupNames();
                dialog.GroupName = group.GroupName;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    group.GroupName = dialog.GroupName;
                    this.tvwAbbreviations.SelectedNode.Text = group.GroupName;
                    // Name is updated along with Text so Links can still find this group by its
                    // name.
                    this.tvwAbbreviations.SelectedNode.Name = group.GroupName;
                    ChangeMade();
                }
            }
            else if (this.tvwAbbreviations.SelectedNode.Tag is Abbreviation)
            {
                // Abbreviation nodes are added only under group nodes, so the parent's Tag is the
                // group used for the duplicate check.
                AbbreviationGroup group = (AbbreviationGroup)this.tvwAbbreviations.SelectedNode.Parent.Tag;
                Abbreviation abbreviation = (Abbreviation)this.tvwAbbreviations.SelectedNode.Tag;
                AbbreviationDialog dialog = new AbbreviationDialog();
                dialog.ExistingAbbreviations = group;
                dialog.Word = abbreviation.Long;
                dialog.Abbreviation = abbreviation.Short;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    abbreviation.Long = dialog.Word;
                    abbreviation.Short = dialog.Abbreviation;
                    // Name stays the Guid string, so links to this abbreviation still resolve;
                    // only the label changes and the siblings are re-sorted.
                    this.tvwAbbreviations.SelectedNode.Text = abbreviation.ToString();
                    this.SortTreeNode(this.tvwAbbreviations.SelectedNode.Parent);
                    ChangeMade();
                }
            }
        }

        private void butRemove_Click(object sender, EventArgs e)
        {
            if (this.tvwAbbreviations.SelectedNode == null)
            {
                return;
            }
            if (this.tvwAbbreviations.SelectedNode.Tag is AbbreviationGroup)
            {
                AbbreviationGroup group = (AbbreviationGroup)this.tvwAbbreviations.SelectedNode.Tag;
                AbbreviationManager.Groups.Remove(group);
                this.tvwAbbreviations.SelectedNode.Remove();
                ChangeMade();
            }
            else if (this.tvwAbbreviations.SelectedNode.Tag is Abbreviation)
            {
                AbbreviationGroup group = (AbbreviationGroup)this.tvwAbbreviations.SelectedNode.Parent.Tag;
                Abbreviation abbreviation = (Abbreviation)this.tvwAbbreviations.SelectedNode.Tag;
                // The abbreviation is taken out of its group and out of
                // AbbreviationManager.Abbreviations before its node is removed.
                group.Remove(abbreviation);
                AbbreviationManager.Abbreviations.Remove(abbreviation);
                this.tvwAbbreviations.SelectedNode.Remove();
                ChangeMade();
            }
        }

        private void tvwAbbreviations_AfterSelect(object sender, TreeViewEventArgs e)
        {
            RefreshMenu();
        }

        private void tvwAbbreviations_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (!_holdCheckUpdate)
            {
                // The cascade runs with the flag set, so AfterCheck events raised by each
                // assignment return at once; the flag is cleared afterwards for the next user
                // check.
                _holdCheckUpdate = true;
                AutoCheckParentNodes(e.Node, e.Node.Checked);
                AutoCheckChildNodes(e.Node, e.Node.Checked);
                OnSelectionChanged();
                _holdCheckUpdate = false;
            }
        }

        private void tvwAbbreviations_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Name == string.Empty)
            {
                return;
            }
            if (this.tsMenu.Visible && this.tsMenu.Items["butEdit"].Enabled)
            {
                butEdit_Click(this.tsMenu.Items["butEdit"], new EventArgs());
            }
        }

        private void tvwAbbreviations_KeyDown(object sender, KeyEventArgs e)
        {
            // Insert adds, Delete removes and Space edits, each only when the menu is visible and
            // the matching button is enabled.
            if (e.KeyCode == Keys.Insert && this.tsMenu.Visible && this.tsMenu.Items["butNew"].Enabled)
            {
                butNew_Click(this.tsMenu.Items["butNew"], new EventArgs());
            }
            else if (e.KeyCode == Keys.Delete && this.tsMenu.Visible && this.tsMenu.Items["butRemove"].Enabled)
            {
                butRemove_Click(this.tsMenu.Items["butRemove"], new EventArgs());
            }
            else if (e.KeyCode == Keys.Space && this.tsMenu.Visible && this.tsMenu.Items["butEdit"].Enabled)
            {
                butEdit_Click(this.tsMenu.Items["butEdit"], new EventArgs());
            }
        }
        
        #endregion
    }
}
