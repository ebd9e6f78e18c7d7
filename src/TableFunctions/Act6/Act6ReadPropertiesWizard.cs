/*
 * A four-page wizard that collects the connection, group and field settings for reading ACT! 6
 * contacts into an Act6ReadProperties object, then previews the result. DisplayPage shows one
 * panel per page and reloads data from the shared _actDatabase only when a dirty flag says an
 * earlier page changed. The input event handlers call PageChanged, which raises the flags for the
 * current page and every page after it. ValidatePage opens the database when the user leaves page
 * 1, and the group, field and preview pages then read through that open connection. _holdUpdates
 * stops the tree and list event handlers from acting while code fills those controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Wizard;

namespace Vallerio.DataSlave.TableFunctions.Act6
{
	/// <summary>
	/// Wizard dialog for configuring the reading of contacts from an ACT! 6 database.
	/// Establishes the page controls and passes parameters to child dialogs.
	/// </summary>
	public class Act6ReadPropertiesWizard : WizardDialog
	{
		#region Constructors and Destructors

		public Act6ReadPropertiesWizard() : base()
		{
			InitializeComponent();

			// Starts with default properties and a database object that stays unopened until page
			// 1 validates.
			Properties = new Act6ReadProperties();
			// Must agree with the four cases handled in DisplayPage, ValidatePage and ShowHelp.
			TotalPages = 4;

			// Context-sensitive help
			if (Preferences.HelpEnabled)
			{
				helpWizard.HelpNamespace = Runtime.ApplicationFolder + @"\DS_User_Guide.chm";
				helpWizard.SetHelpKeyword(this, "Reference.htm");
				helpWizard.SetHelpNavigator(this, HelpNavigator.Topic);
			}

			// Create database
			_actDatabase = new Act6Database();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The connection opened in ValidatePage stays open across all pages and is closed only
			// here, when disposing.
			if (disposing)
			{
				if ( components != null )
				{
					components.Dispose();
				}

				// Close database
				_actDatabase.Close();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Methods

		/// <summary>
		/// Called when the page
		/// must be initialized
		/// </summary>
		protected override void DisplayPage() 
		{
			// Assumes Properties holds an Act6ReadProperties; any other type makes this cast
			// throw.
			Act6ReadProperties p = (Act6ReadProperties)Properties;

			switch (PageNumber)
			{
				// Page numbers outside 1 to 4 leave the panels unchanged.
				default: break;

				// Connection details
				case 1:

					pnlPage1.Visible = true;
					pnlPage2.Visible = false;
					pnlPage3.Visible = false;
					pnlPage4.Visible = false;
					PageTitle = "Connection";
					PageDescription = "Provide details of an ACT! 6 database to connect to.";
					Refresh();

					// The text box handlers do not check this flag, so these assignments still run
					// them; they write back the same values and call PageChanged, which on page 1
					// marks every later page for reload.
					_holdUpdates = true;
					txtDatabase.Text = p.Database;
					txtUsername.Text = p.Username;
					txtPassword.Text = p.Password;
					_holdUpdates = false;

					helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Read_ACT6_Connection.htm");
					break;

				// Group selection
				case 2:

					pnlPage2.Visible = true;
					pnlPage1.Visible = false;
					pnlPage3.Visible = false;
					pnlPage4.Visible = false;
					PageTitle = "Group Selection";
					PageDescription = "Select a group to limit contacts returned.";
					Refresh();

					// If the database has changed then re-open and reload groups.
					if (_page1Changed)
					{
						// New groups also force the field list on page 3 to reload.
						_page2Changed = true;
						this.Cursor = Cursors.WaitCursor;
				
						_holdUpdates = true;

						// Populate, select and expand the tree
						_actDatabase.PopulateWithGroups(tvwGroup);
						// An empty group selects the root node, matching tvwGroup_AfterSelect,
						// which stores an empty group for a node with no parent.
						if (p.Group == "")
						{
							tvwGroup.SelectedNode = tvwGroup.Nodes[0];
						}
						else
						{
							// If no node carries the saved tag, SearchForTag returns null and
							// nothing is selected.
							tvwGroup.SelectedNode = SearchForTag(tvwGroup.Nodes[0], p.Group);
						}

						// Selecting the node above raised AfterSelect while the flag was set, so
						// Group was not overwritten and PageChanged was not called.
						_holdUpdates = false;
						this.Cursor = Cursors.Default;
					}

					// Look to the tree view
					tvwGroup.Focus();
	
					// Reset flag
					_page1Changed = false;

					helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Read_ACT6_Group.htm");
					break;

				// Field selection
				case 3:

					pnlPage3.Visible = true;
					pnlPage1.Visible = false;
					pnlPage2.Visible = false;
					pnlPage4.Visible = false;
					PageTitle = "Fields";
					PageDescription = "Select fields to be returned.";
					Refresh();

					// If the database has changed then re-open and reload fields.
					if (_page2Changed)
					{
						this.Cursor = Cursors.WaitCursor;

						// Load available fields
						_holdUpdates = true;
						// The saved field ids go in with the list, and holding updates keeps the
						// resulting ItemCheck events from calling PageChanged.
						_actDatabase.PopulateWithContactFields(clbFields, p.FieldIds);
						_holdUpdates = false;

						this.Cursor = Cursors.Default;
					}

					_page2Changed = false;

					helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Read_ACT6_Fields.htm");
					break;

				// Preview of table
				case 4:

					pnlPage4.Visible = true;
					pnlPage1.Visible = false;
					pnlPage2.Visible = false;
					pnlPage3.Visible = false;
					PageTitle = "Preview";
					PageDescription = "Previews the first 50 records that will be returned.";
					Refresh();

					// Open databse and prepare data grid
					if (_page3Changed)
					{
						this.Cursor = Cursors.WaitCursor;

						// The limit of 50 matches the page description, and p.FieldIds is the
						// array ValidatePage stored when the user left page 3.
						grdPreview.DataSource = _actDatabase.GetPreviewRecords(p.Group, 50, p.FieldIds);
						GridHelper.ApplyApplicationStyle(grdPreview); 
	
						this.Cursor = Cursors.Default;
					}

					// Reset flag
					_page3Changed = false;

					helpWizard.SetHelpKeyword(this, @"Using_DB\UD_Read_ACT6_Preview.htm");
					break;
			}
		}

		/// <summary>
		/// Validates the page (when moving 
		/// through the wizard using the next/back
		/// buttons
		/// </summary>
		protected override bool ValidatePage() 
		{
			// Only pages 1 and 3 are checked; every other page returns true.
			switch(PageNumber) 
			{
			
				// Connection details
				case 1:

					// Validate connect
					if (txtDatabase.Text == "")
					{
						MessageBox.Show(this, "Invalid Database. You must select a valid ACT! 6 Database.", 
							Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return (false);
					}

					// Attempt to open database
					this.Cursor = Cursors.WaitCursor;
					// Opens the shared database that pages 2 to 4 read from, so a wrong path, name
					// or password is caught before the group page loads.
					if (!_actDatabase.Open(txtDatabase.Text, txtUsername.Text, txtPassword.Text))
					{
						MessageBox.Show(this, "Failed to open specified database. Please check it is a valid ACT! 6 database, check username and password and also check operating system permissions.", 
							Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						this.Cursor = Cursors.Default;
						return (false);
					}	
					this.Cursor = Cursors.Default;
					break;

				// Field check
				case 3:

					// Validate at least one field checked
					int checkedCount = 0;
					// The first pass counts the checked items so that the second pass can fill an
					// array of exactly that size; for example, 3 checked items out of 10 give a
					// three-element array.
					for (int i=0; i<clbFields.Items.Count; i++)
					{
						if (clbFields.GetItemChecked(i))
						{
							checkedCount++;
						}
					}
					if (checkedCount == 0)
					{
						MessageBox.Show(this, "You must select at least one field.", 
							Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return (false);
					}

					// Get all checked items
					short[] fieldIds = new short[checkedCount];
					int idx = 0;
					for (int i=0; i<clbFields.Items.Count; i++)
					{
						if (clbFields.GetItemChecked(i))
						{
							Act6Field field = (Act6Field)clbFields.Items[i];
							// Assumes every list item is an Act6Field.
							fieldIds[idx++] = field.FieldId;
						}
					}
					((Act6ReadProperties)Properties).FieldIds = fieldIds;				
					break;
			}
			return (true);
		}


		/// <summary>
		/// Called when the help dialog is to be displayed
		/// </summary>
		protected override void ShowHelp() 
		{
			// Opens the same topics that DisplayPage registers for F1 help, with a general topic
			// for any other page.
			switch(PageNumber) 
			{
				// Connection details
				case 1:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", 
						HelpNavigator.Topic, @"Using_DB\UD_Read_ACT6_Connection.htm");
					break;

				// Group selection
				case 2:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", 
						HelpNavigator.Topic, @"Using_DB\UD_Read_ACT6_Group.htm");
					break;

				// Field selection
				case 3:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", 
						HelpNavigator.Topic, @"Using_DB\UD_Read_ACT6_Fields.htm");
					break;

				// Preview of table
				case 4:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", 
						HelpNavigator.Topic, @"Using_DB\UD_Read_ACT6_Preview.htm");
					break;

				default:
					Help.ShowHelp(this, Runtime.ApplicationFolder + @"\DS_User_Guide.chm", 
						HelpNavigator.Topic, @"Using_DB\UD_Read_ACT6.htm");
					break;
			}
		}
		
		/// <summary>
		/// Called when the page changed
		/// Update flags so page can be updates accordingly
		/// </summary>
		protected override void PageChanged()
		{
			// For example, a change on page 1 sets all three flags, one on page 2 sets
			// _page2Changed and _page3Changed, one on page 3 sets only _page3Changed, and one on
			// page 4 sets none.
			base.PageChanged ();

			// Update flags
			if (PageNumber < 2)
			{
				_page1Changed = true;
			}
			if (PageNumber < 3)
			{
				_page2Changed = true;
			}
			if (PageNumber < 4)
			{
				_page3Changed = true;
			}
		}

		/// <summary>
		/// Search iteratively for a node with the specified tag value
		/// </summary>
		private TreeNode SearchForTag(TreeNode node, string tag)
		{
			// Do check
			if (node.Tag.ToString() == tag)
			{
				return (node);
			}

			// Check children
			TreeNode retnode = null;
			// Searches depth first, returning the first match found before any later sibling, or
			// null if the subtree holds no match.
			foreach (TreeNode childnode in node.Nodes)
			{
				retnode = SearchForTag(childnode, tag);
				if (retnode != null)
				{
					return (retnode);
				}
			}

			return (null);
		}
		#endregion

		#region Events

		/// <summary>
		/// Shared by all three text boxes so that entering one selects its whole content.
		/// </summary>
		private void Textbox_Enter(object sender, System.EventArgs e)
		{
			((TextBox)sender).SelectAll();
		}

		/// <summary>
		/// The group and field ids belong to the previous database, so a different path clears
		/// them; an equal path, as when DisplayPage reloads the text, keeps them.
		/// </summary>
		private void txtDatabase_TextChanged(object sender, System.EventArgs e)
		{
			Act6ReadProperties properties = (Act6ReadProperties)Properties;

			// Must clear group and fieldids
			if (properties.Database != txtDatabase.Text)
			{
				properties.Group = "";
				properties.Database = txtDatabase.Text;
				properties.FieldIds = new short[0];
			}

			// Called even when the path is unchanged, so every later page is marked for reload.
			PageChanged();
		}

		private void txtUsername_TextChanged(object sender, System.EventArgs e)
		{
			((Act6ReadProperties)Properties).Username = txtUsername.Text;
			// A new username keeps the group and field choices, unlike a new database path.
			PageChanged();
		}

		private void txtPassword_TextChanged(object sender, System.EventArgs e)
		{
			((Act6ReadProperties)Properties).Password = txtPassword.Text;
			PageChanged();		
		}


		private void butBrowseDatabase_Click(object sender, System.EventArgs e)
		{
			// Accepts only files with the extension shown.
			ofdBrowse.Filter = "ACT! 6 Databases (*.dbf)|*.dbf";
			if (ofdBrowse.ShowDialog(this) == DialogResult.OK)
			{
				// Assigning Text raises txtDatabase_TextChanged, which updates the properties.
				txtDatabase.Text = ofdBrowse.FileName;
			}
			txtDatabase.Focus();
		}

		private void tvwGroup_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (!_holdUpdates)
			{
				// The root node stands for no group filter and is stored as an empty string.
				if (e.Node.Parent == null)
				{
					((Act6ReadProperties)Properties).Group = "";
				}
				else
				{
					((Act6ReadProperties)Properties).Group = e.Node.Tag.ToString();
				}
				
				PageChanged();
			}
		}

		private void butCheckAll_Click(object sender, System.EventArgs e)
		{
			// Each SetItemChecked raises ItemCheck, so every item calls PageChanged and marks the
			// preview for reload.
			for (int i=0; i<clbFields.Items.Count; i++)
			{
				clbFields.SetItemChecked(i, true);
			}	
		}

		private void butUncheckAll_Click(object sender, System.EventArgs e)
		{
			for (int i=0; i<clbFields.Items.Count; i++)
			{
				clbFields.SetItemChecked(i, false);
			}	
		}

		private void clbFields_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// Skipped while DisplayPage fills the list.
			if (!_holdUpdates)
			{
				PageChanged();
			}
		}
		#endregion

		#region Private Variables
		/// <summary>
		/// A single connection shared by validation, group loading, field loading and preview for
		/// the wizard's lifetime.
		/// </summary>
		private Act6Database _actDatabase;
		/// <summary>
		/// True only while code sets control values, so that the tree and list handlers ignore the
		/// events this raises.
		/// </summary>
		private bool _holdUpdates;
		/// <summary>
		/// The flags start true so that the first visit to each page loads its data.
		/// </summary>
		private bool _page1Changed = true;
		private bool _page2Changed = true;
		private bool _page3Changed = true;
		#endregion

		#region Private Components

		private System.Windows.Forms.Panel pnlPage1;
		private System.Windows.Forms.Label lblDatabase;
		private System.Windows.Forms.TextBox txtDatabase;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.TextBox txtUsername;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Button butBrowseDatabase;
		private System.Windows.Forms.Panel pnlPage2;
		private System.Windows.Forms.TreeView tvwGroup;
		private System.Windows.Forms.OpenFileDialog ofdBrowse;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.DataGrid grdPreview;
		private System.Windows.Forms.ImageList ilsImages;
		private System.Windows.Forms.Panel pnlPage4;
		private System.Windows.Forms.Panel pnlPage3;
		private System.Windows.Forms.Label lblFields;
		private System.Windows.Forms.Button butCheckAll;
		private System.Windows.Forms.CheckedListBox clbFields;
		private System.Windows.Forms.Button butUncheckAll;
		private System.Windows.Forms.Label lblGroup;
		#endregion

		#region Inititalize Component
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pnlPage1 = new System.Windows.Forms.Panel();
			this.butBrowseDatabase = new System.Windows.Forms.Button();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtUsername = new System.Windows.Forms.TextBox();
			this.lblUsername = new System.Windows.Forms.Label();
			this.txtDatabase = new System.Windows.Forms.TextBox();
			this.lblDatabase = new System.Windows.Forms.Label();
			this.pnlPage2 = new System.Windows.Forms.Panel();
			this.tvwGroup = new System.Windows.Forms.TreeView();
			this.ilsImages = new System.Windows.Forms.ImageList(this.components);
			this.lblGroup = new System.Windows.Forms.Label();
			this.pnlPage4 = new System.Windows.Forms.Panel();
			this.grdPreview = new System.Windows.Forms.DataGrid();
			this.ofdBrowse = new System.Windows.Forms.OpenFileDialog();
			this.pnlPage3 = new System.Windows.Forms.Panel();
			this.butUncheckAll = new System.Windows.Forms.Button();
			this.butCheckAll = new System.Windows.Forms.Button();
			this.clbFields = new System.Windows.Forms.CheckedListBox();
			this.lblFields = new System.Windows.Forms.Label();
			this.pnlPage1.SuspendLayout();
			this.pnlPage2.SuspendLayout();
			this.pnlPage4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grdPreview)).BeginInit();
			this.pnlPage3.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlHeader
			// 
			this.pnlHeader.Name = "pnlHeader";
			this.pnlHeader.Size = new System.Drawing.Size(532, 68);
			// 
			// pnlFooter
			// 
			this.pnlFooter.Location = new System.Drawing.Point(0, 338);
			this.pnlFooter.Name = "pnlFooter";
			this.pnlFooter.Size = new System.Drawing.Size(518, 48);
			// 
			// pnlPage1
			// 
			this.pnlPage1.Controls.Add(this.butBrowseDatabase);
			this.pnlPage1.Controls.Add(this.txtPassword);
			this.pnlPage1.Controls.Add(this.lblPassword);
			this.pnlPage1.Controls.Add(this.txtUsername);
			this.pnlPage1.Controls.Add(this.lblUsername);
			this.pnlPage1.Controls.Add(this.txtDatabase);
			this.pnlPage1.Controls.Add(this.lblDatabase);
			this.pnlPage1.Location = new System.Drawing.Point(0, 72);
			this.pnlPage1.Name = "pnlPage1";
			this.pnlPage1.Size = new System.Drawing.Size(520, 256);
			this.pnlPage1.TabIndex = 0;
			// 
			// butBrowseDatabase
			// 
			this.butBrowseDatabase.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butBrowseDatabase.Location = new System.Drawing.Point(472, 24);
			this.butBrowseDatabase.Name = "butBrowseDatabase";
			this.butBrowseDatabase.Size = new System.Drawing.Size(32, 21);
			this.butBrowseDatabase.TabIndex = 6;
			this.butBrowseDatabase.Text = "...";
			this.butBrowseDatabase.Click += new System.EventHandler(this.butBrowseDatabase_Click);
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(8, 120);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(224, 21);
			this.txtPassword.TabIndex = 5;
			this.txtPassword.Text = "";
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			this.txtPassword.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(8, 104);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.TabIndex = 4;
			this.lblPassword.Text = "Password";
			// 
			// txtUsername
			// 
			this.txtUsername.Location = new System.Drawing.Point(8, 72);
			this.txtUsername.Name = "txtUsername";
			this.txtUsername.Size = new System.Drawing.Size(224, 21);
			this.txtUsername.TabIndex = 3;
			this.txtUsername.Text = "";
			this.txtUsername.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
			this.txtUsername.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblUsername
			// 
			this.lblUsername.Location = new System.Drawing.Point(8, 56);
			this.lblUsername.Name = "lblUsername";
			this.lblUsername.TabIndex = 2;
			this.lblUsername.Text = "Username";
			// 
			// txtDatabase
			// 
			this.txtDatabase.Location = new System.Drawing.Point(8, 24);
			this.txtDatabase.Name = "txtDatabase";
			this.txtDatabase.Size = new System.Drawing.Size(464, 21);
			this.txtDatabase.TabIndex = 1;
			this.txtDatabase.Text = "";
			this.txtDatabase.TextChanged += new System.EventHandler(this.txtDatabase_TextChanged);
			this.txtDatabase.Enter += new System.EventHandler(this.Textbox_Enter);
			// 
			// lblDatabase
			// 
			this.lblDatabase.Location = new System.Drawing.Point(8, 8);
			this.lblDatabase.Name = "lblDatabase";
			this.lblDatabase.TabIndex = 0;
			this.lblDatabase.Text = "Database";
			// 
			// pnlPage2
			// 
			this.pnlPage2.Controls.Add(this.tvwGroup);
			this.pnlPage2.Controls.Add(this.lblGroup);
			this.pnlPage2.Location = new System.Drawing.Point(0, 72);
			this.pnlPage2.Name = "pnlPage2";
			this.pnlPage2.Size = new System.Drawing.Size(520, 256);
			this.pnlPage2.TabIndex = 14;
			// 
			// tvwGroup
			// 
			this.tvwGroup.HideSelection = false;
			this.tvwGroup.ImageList = this.ilsImages;
			this.tvwGroup.Location = new System.Drawing.Point(8, 24);
			this.tvwGroup.Name = "tvwGroup";
			this.tvwGroup.Size = new System.Drawing.Size(504, 232);
			this.tvwGroup.TabIndex = 1;
			this.tvwGroup.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwGroup_AfterSelect);
			// 
			// ilsImages
			// 
			this.ilsImages.ImageSize = new System.Drawing.Size(16, 16);
			this.ilsImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// lblGroup
			// 
			this.lblGroup.Location = new System.Drawing.Point(8, 8);
			this.lblGroup.Name = "lblGroup";
			this.lblGroup.Size = new System.Drawing.Size(184, 23);
			this.lblGroup.TabIndex = 0;
			this.lblGroup.Text = "Group";
			// 
			// pnlPage4
			// 
			this.pnlPage4.Controls.Add(this.grdPreview);
			this.pnlPage4.Location = new System.Drawing.Point(0, 72);
			this.pnlPage4.Name = "pnlPage4";
			this.pnlPage4.Size = new System.Drawing.Size(520, 256);
			this.pnlPage4.TabIndex = 15;
			// 
			// grdPreview
			// 
			this.grdPreview.BackgroundColor = System.Drawing.SystemColors.Control;
			this.grdPreview.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.grdPreview.CaptionVisible = false;
			this.grdPreview.DataMember = "";
			this.grdPreview.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.grdPreview.Location = new System.Drawing.Point(8, 8);
			this.grdPreview.Name = "grdPreview";
			this.grdPreview.ReadOnly = true;
			this.grdPreview.Size = new System.Drawing.Size(504, 248);
			this.grdPreview.TabIndex = 0;
			// 
			// pnlPage3
			// 
			this.pnlPage3.Controls.Add(this.butUncheckAll);
			this.pnlPage3.Controls.Add(this.butCheckAll);
			this.pnlPage3.Controls.Add(this.clbFields);
			this.pnlPage3.Controls.Add(this.lblFields);
			this.pnlPage3.Location = new System.Drawing.Point(0, 72);
			this.pnlPage3.Name = "pnlPage3";
			this.pnlPage3.Size = new System.Drawing.Size(520, 264);
			this.pnlPage3.TabIndex = 16;
			// 
			// butUncheckAll
			// 
			this.butUncheckAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butUncheckAll.Location = new System.Drawing.Point(448, 56);
			this.butUncheckAll.Name = "butUncheckAll";
			this.butUncheckAll.Size = new System.Drawing.Size(64, 24);
			this.butUncheckAll.TabIndex = 2;
			this.butUncheckAll.Text = "Clear";
			this.butUncheckAll.Click += new System.EventHandler(this.butUncheckAll_Click);
			// 
			// butCheckAll
			// 
			this.butCheckAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butCheckAll.Location = new System.Drawing.Point(448, 24);
			this.butCheckAll.Name = "butCheckAll";
			this.butCheckAll.Size = new System.Drawing.Size(64, 24);
			this.butCheckAll.TabIndex = 1;
			this.butCheckAll.Text = "All";
			this.butCheckAll.Click += new System.EventHandler(this.butCheckAll_Click);
			// 
			// clbFields
			// 
			this.clbFields.CheckOnClick = true;
			this.clbFields.Location = new System.Drawing.Point(8, 24);
			this.clbFields.Name = "clbFields";
			this.clbFields.Size = new System.Drawing.Size(432, 228);
			this.clbFields.TabIndex = 0;
			this.clbFields.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbFields_ItemCheck);
			// 
			// lblFields
			// 
			this.lblFields.Location = new System.Drawing.Point(8, 8);
			this.lblFields.Name = "lblFields";
			this.lblFields.Size = new System.Drawing.Size(240, 23);
			this.lblFields.TabIndex = 1;
			this.lblFields.Text = "Please select the fields to be returned";
			// 
			// Act6ReadPropertiesWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(518, 386);
			this.Controls.Add(this.pnlPage2);
			this.Controls.Add(this.pnlPage1);
			this.Controls.Add(this.pnlPage3);
			this.Controls.Add(this.pnlPage4);
			this.Location = new System.Drawing.Point(0, 72);
			this.Name = "Act6ReadPropertiesWizard";
			this.Controls.SetChildIndex(this.pnlHeader, 0);
			this.Controls.SetChildIndex(this.pnlFooter, 0);
			this.Controls.SetChildIndex(this.pnlPage4, 0);
			this.Controls.SetChildIndex(this.pnlPage3, 0);
			this.Controls.SetChildIndex(this.pnlPage1, 0);
			this.Controls.SetChildIndex(this.pnlPage2, 0);
			this.pnlPage1.ResumeLayout(false);
			this.pnlPage2.ResumeLayout(false);
			this.pnlPage4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grdPreview)).EndInit();
			this.pnlPage3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
