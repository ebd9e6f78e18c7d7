/*
 * Wizard that gathers a contact database's connection, the group for new contacts and whether
 * existing contacts are removed, storing each edit in an Act6WriteProperties object as it is made.
 * DisplayPage copies the stored values into the controls of the current page. The control handlers
 * copy them back, but skip while HoldUpdates is set. ValidatePage opens the database once the
 * connection checks out, and page 2 relies on that open connection to list and create groups;
 * Dispose closes it.
 */
using System;
using System.Windows.Forms;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Wizard;

namespace Vallerio.DataSlave.TableFunctions.Act6
{
	/// <summary>
	/// Two-page wizard for writing contacts to an ACT! 6 database: page 1 holds the connection,
	/// page 2 the group new contacts join (a new one can be made there) and whether the existing
	/// contacts are deleted first. Every control edit is written straight into Properties.
	/// </summary>
	public class Act6WritePropertiesWizard : WizardDialog
	{
		#region Constructors and Destructors

		public Act6WritePropertiesWizard() : base()
		{
			InitializeComponent();

			// Starts from empty properties; the control handlers write into this object.
			Properties = new Act6WriteProperties();
			TotalPages = 2;

			// Context-sensitive help
			if (Preferences.HelpEnabled)
			{
				helpWizard.HelpNamespace = Runtime.ApplicationFolder + @"\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this, "Reference.htm");
				helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
			}

			// Stays closed until ValidatePage opens it on leaving page 1.
			_actDatabase = new Act6Database();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				// Closes the connection that ValidatePage opened.
				_actDatabase.Close();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Methods

		protected override void DisplayPage()
		{
			Act6WriteProperties p = (Act6WriteProperties)Properties;

			// Both pages share one position, and only the current one is visible.
			pnlPage1.Visible = PageNumber == 1;
			pnlPage2.Visible = PageNumber == 2;
			if (PageNumber == 1)
			{
				PageTitle = "Connection";
				PageDescription = "Provide details of an ACT! 6 database to write to.";
				txtDatabase.Text = p.Database;
				txtUsername.Text = p.Username;
				txtPassword.Text = p.Password;
				helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Write_ACT6_Connection.htm");
			}
			else
			{
				PageTitle = "Group";
				PageDescription = "Select a group for new contacts, or All Groups for none.";
				// Needs the connection that was opened when page 1 was validated.
				ShowGroups(p.Group);
				chkRemoveExisting.Checked = p.RemoveExisting;
				helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Write_ACT6_Group.htm");
			}
			Refresh();
		}

		/// <summary>
		/// Page 1 stays until the database opens with the given user; it is then kept open for
		/// the group page.
		/// </summary>
		protected override bool ValidatePage()
		{
			// Only page 1 is checked; any other page always passes.
			if (PageNumber != 1)
				return (true);

			// An empty path fails without calling ValidateDatabase; otherwise an empty message
			// means the database, user and password were accepted.
			string message = txtDatabase.Text == "" ? "Invalid Database. You must select a valid ACT! 6 Database."
				: Act6Database.ValidateDatabase(txtDatabase.Text, txtUsername.Text, txtPassword.Text);
			if (message != "")
			{
				MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return (false);
			}
			// Opened only after validation passes, so leaving page 1 always leaves a connection
			// for the group page.
			_actDatabase.Open(txtDatabase.Text, txtUsername.Text, txtPassword.Text);
			return (true);
		}

		protected override void ShowHelp()
		{
			Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", HelpNavigator.Topic,
				PageNumber == 1 ? @"Using_DB\UD_Write_ACT6_Connection.htm" : @"Using_DB\UD_Write_ACT6_Group.htm");
		}

		/// <summary>
		/// Fills the tree with the database's groups and selects the one with the given id (the
		/// root, meaning no group, for an empty id).
		/// </summary>
		private void ShowGroups(string group)
		{
			// Rebuilds the tree from the database on every call, so newly created groups appear.
			_actDatabase.PopulateWithGroups(tvwGroup);
			if (tvwGroup.Nodes.Count > 0)
				tvwGroup.SelectedNode = SearchForTag(tvwGroup.Nodes[0], group);
		}

		private TreeNode SearchForTag(TreeNode node, string tag)
		{
			// Compares the string form of each Tag, depth first from the given node; the first
			// match wins, and a null result, meaning no node matched, clears the selection.
			if (node.Tag.ToString() == tag)
				return (node);
			foreach (TreeNode child in node.Nodes)
			{
				TreeNode found = SearchForTag(child, tag);
				if (found != null)
					return (found);
			}
			return (null);
		}
		#endregion

		#region Events

		private void txtDatabase_TextChanged(object sender, EventArgs e)
		{
			if (HoldUpdates)
				return;
			Act6WriteProperties p = (Act6WriteProperties)Properties;
			// Another database has other groups
			if (p.Database != txtDatabase.Text)
				p.Group = "";
			// The group is cleared before the new path is stored, because the comparison above
			// needs the old path.
			p.Database = txtDatabase.Text;
			PageChanged();
		}

		private void txtUsername_TextChanged(object sender, EventArgs e)
		{
			if (HoldUpdates)
				return;
			((Act6WriteProperties)Properties).Username = txtUsername.Text;
			PageChanged();
		}

		private void txtPassword_TextChanged(object sender, EventArgs e)
		{
			if (HoldUpdates)
				return;
			((Act6WriteProperties)Properties).Password = txtPassword.Text;
			PageChanged();
		}

		private void butBrowseDatabase_Click(object sender, EventArgs e)
		{
			ofdBrowse.Filter = "ACT! 6 Databases (*.dbf)|*.dbf";
			if (ofdBrowse.ShowDialog(this) == DialogResult.OK)
				txtDatabase.Text = ofdBrowse.FileName;
			txtDatabase.Focus();
		}

		private void tvwGroup_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (HoldUpdates)
				return;
			// The root node stands for no group
			((Act6WriteProperties)Properties).Group = e.Node.Parent == null ? "" : e.Node.Tag.ToString();
			PageChanged();
		}

		/// <summary>
		/// Creates a group of the typed name under the selected group (at the top for the root)
		/// and selects it.
		/// </summary>
		private void butCreateGroup_Click(object sender, EventArgs e)
		{
			// With nothing selected, the new group goes at the top.
			string parent = tvwGroup.SelectedNode == null ? "" : tvwGroup.SelectedNode.Tag.ToString();
			// A blank name skips CreateGroup entirely; an empty id, from either cause, is treated
			// as failure.
			string id = txtNewGroup.Text.Trim() == "" ? "" : _actDatabase.CreateGroup(txtNewGroup.Text.Trim(), parent);
			if (id == "")
			{
				MessageBox.Show(this, "Failed to create the group. Please enter a name.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			((Act6WriteProperties)Properties).Group = id;
			// Held while the tree is refilled, so that the selection events it fires do not
			// overwrite the group just stored.
			HoldUpdates = true;
			ShowGroups(id);
			HoldUpdates = false;
			txtNewGroup.Text = "";
			PageChanged();
		}

		private void chkRemoveExisting_CheckedChanged(object sender, EventArgs e)
		{
			if (HoldUpdates)
				return;
			((Act6WriteProperties)Properties).RemoveExisting = chkRemoveExisting.Checked;
			PageChanged();
		}
		#endregion

		#region Private Variables
		/// <summary>
		/// Opened by ValidatePage, used by ShowGroups and butCreateGroup, and closed by Dispose.
		/// </summary>
		private Act6Database _actDatabase;
		private System.ComponentModel.IContainer components;
		private Panel pnlPage1;
		private Label lblDatabase;
		private TextBox txtDatabase;
		private Button butBrowseDatabase;
		private Label lblUsername;
		private TextBox txtUsername;
		private Label lblPassword;
		private TextBox txtPassword;
		private Panel pnlPage2;
		private Label lblGroup;
		private TreeView tvwGroup;
		private ImageList ilsImages;
		private TextBox txtNewGroup;
		private Button butCreateGroup;
		private CheckBox chkRemoveExisting;
		private OpenFileDialog ofdBrowse;
		#endregion

		#region Inititalize Component
		/// <summary>
		/// Both page panels sit at the same place under the header, and DisplayPage shows one at a
		/// time; the control handlers are attached here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pnlPage1 = new Panel();
			this.lblDatabase = new Label();
			this.txtDatabase = new TextBox();
			this.butBrowseDatabase = new Button();
			this.lblUsername = new Label();
			this.txtUsername = new TextBox();
			this.lblPassword = new Label();
			this.txtPassword = new TextBox();
			this.pnlPage2 = new Panel();
			this.lblGroup = new Label();
			this.tvwGroup = new TreeView();
			this.ilsImages = new ImageList(this.components);
			this.txtNewGroup = new TextBox();
			this.butCreateGroup = new Button();
			this.chkRemoveExisting = new CheckBox();
			this.ofdBrowse = new OpenFileDialog();
			this.pnlPage1.SuspendLayout();
			this.pnlPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlHeader, pnlFooter
			// 
			this.pnlHeader.Size = new System.Drawing.Size(532, 68);
			this.pnlFooter.Location = new System.Drawing.Point(0, 338);
			this.pnlFooter.Size = new System.Drawing.Size(518, 48);
			// 
			// pnlPage1
			// 
			this.pnlPage1.Controls.AddRange(new Control[] { this.lblDatabase, this.txtDatabase, this.butBrowseDatabase,
				this.lblUsername, this.txtUsername, this.lblPassword, this.txtPassword });
			this.pnlPage1.Location = new System.Drawing.Point(0, 72);
			this.pnlPage1.Name = "pnlPage1";
			this.pnlPage1.Size = new System.Drawing.Size(520, 256);
			this.lblDatabase.Location = new System.Drawing.Point(8, 8);
			this.lblDatabase.Text = "Database";
			this.txtDatabase.Location = new System.Drawing.Point(8, 24);
			this.txtDatabase.Name = "txtDatabase";
			this.txtDatabase.Size = new System.Drawing.Size(464, 21);
			this.txtDatabase.TabIndex = 1;
			this.txtDatabase.TextChanged += new EventHandler(this.txtDatabase_TextChanged);
			this.butBrowseDatabase.FlatStyle = FlatStyle.System;
			this.butBrowseDatabase.Location = new System.Drawing.Point(472, 24);
			this.butBrowseDatabase.Size = new System.Drawing.Size(32, 21);
			this.butBrowseDatabase.TabIndex = 2;
			this.butBrowseDatabase.Text = "...";
			this.butBrowseDatabase.Click += new EventHandler(this.butBrowseDatabase_Click);
			this.lblUsername.Location = new System.Drawing.Point(8, 56);
			this.lblUsername.Text = "Username";
			this.txtUsername.Location = new System.Drawing.Point(8, 72);
			this.txtUsername.Name = "txtUsername";
			this.txtUsername.Size = new System.Drawing.Size(224, 21);
			this.txtUsername.TabIndex = 3;
			this.txtUsername.TextChanged += new EventHandler(this.txtUsername_TextChanged);
			this.lblPassword.Location = new System.Drawing.Point(8, 104);
			this.lblPassword.Text = "Password";
			this.txtPassword.Location = new System.Drawing.Point(8, 120);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(224, 21);
			this.txtPassword.TabIndex = 4;
			this.txtPassword.TextChanged += new EventHandler(this.txtPassword_TextChanged);
			// 
			// pnlPage2
			// 
			this.pnlPage2.Controls.AddRange(new Control[] { this.lblGroup, this.tvwGroup, this.txtNewGroup,
				this.butCreateGroup, this.chkRemoveExisting });
			this.pnlPage2.Location = new System.Drawing.Point(0, 72);
			this.pnlPage2.Name = "pnlPage2";
			this.pnlPage2.Size = new System.Drawing.Size(520, 256);
			this.lblGroup.Location = new System.Drawing.Point(8, 8);
			this.lblGroup.Text = "Group";
			this.tvwGroup.HideSelection = false;
			this.tvwGroup.ImageList = this.ilsImages;
			this.tvwGroup.Location = new System.Drawing.Point(8, 24);
			this.tvwGroup.Name = "tvwGroup";
			this.tvwGroup.Size = new System.Drawing.Size(504, 168);
			this.tvwGroup.TabIndex = 1;
			this.tvwGroup.AfterSelect += new TreeViewEventHandler(this.tvwGroup_AfterSelect);
			this.ilsImages.ImageSize = new System.Drawing.Size(16, 16);
			this.txtNewGroup.Location = new System.Drawing.Point(8, 200);
			this.txtNewGroup.Name = "txtNewGroup";
			this.txtNewGroup.Size = new System.Drawing.Size(344, 21);
			this.txtNewGroup.TabIndex = 2;
			this.butCreateGroup.FlatStyle = FlatStyle.System;
			this.butCreateGroup.Location = new System.Drawing.Point(360, 199);
			this.butCreateGroup.Name = "butCreateGroup";
			this.butCreateGroup.Size = new System.Drawing.Size(152, 23);
			this.butCreateGroup.TabIndex = 3;
			this.butCreateGroup.Text = "&Create Group";
			this.butCreateGroup.Click += new EventHandler(this.butCreateGroup_Click);
			this.chkRemoveExisting.Location = new System.Drawing.Point(8, 228);
			this.chkRemoveExisting.Name = "chkRemoveExisting";
			this.chkRemoveExisting.Size = new System.Drawing.Size(344, 22);
			this.chkRemoveExisting.TabIndex = 4;
			this.chkRemoveExisting.Text = "Delete Existing Contacts";
			this.chkRemoveExisting.CheckedChanged += new EventHandler(this.chkRemoveExisting_CheckedChanged);
			// 
			// Act6WritePropertiesWizard
			// 
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.pnlPage1);
			this.Controls.Add(this.pnlPage2);
			this.Name = "Act6WritePropertiesWizard";
			this.pnlPage1.ResumeLayout(false);
			this.pnlPage2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
