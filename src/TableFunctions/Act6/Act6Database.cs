/*
 * Opens and validates ACT! databases and exposes them to the user interface: group trees, field
 * pick lists, preview tables and group creation. One database object is created with the class and
 * shared with an Act6Contacts instance, so opening or closing here changes what Contacts sees.
 * ValidateDatabase works on its own temporary database object and returns a message instead of
 * throwing. The UI helpers store group unique ids as node tags and field ids in list items, which
 * callers can pass back into GetPreviewRecords and Act6Contacts.Open.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Data;
using System.Drawing;

using ActOle;
using Vallerio.DataSlave;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.TableFunctions.Act6
{
	/// <summary>
	/// This class provides relatively low-level access to Act! databases.
	/// </summary>
	public class Act6Database : IDisposable
	{
		/// <summary>
		/// Identifies this add-in's family in display names.
		/// </summary>
		internal const string ADDIN_NAME_BASE = "ACT! 6";

		// These constants are here for convenient reference to common ACT! contact fields.
		internal const short CF_UniqueID				= 1;
		/// <summary>
		/// Contact field ids as read and written through get_Data and set_Data; CF_UniqueID is
		/// field 1, which Act6Contacts reads to confirm its position.
		/// </summary>
		internal const short CF_CreateTimestamp			= 2;
		internal const short CF_EditTimestamp			= 3;
		internal const short CF_MergeTimestamp			= 4;
		internal const short CF_PublicPrivate			= 5;
		internal const short CF_RecordManager			= 6;
		internal const short CF_Company					= 25;
		internal const short CF_Name					= 26;
		internal const short CF_Address1				= 27;
		internal const short CF_Address2				= 28;
		internal const short CF_Address3				= 29;
		internal const short CF_City					= 30;
		internal const short CF_State					= 31;
		internal const short CF_Zip						= 32;
		internal const short CF_Country					= 33;
		internal const short CF_IDStatus				= 34;
		internal const short CF_Phone					= 35;
		internal const short CF_Fax						= 36;
		internal const short CF_HomePhone				= 37;
		internal const short CF_MobilePhone				= 38;
		internal const short CF_Pager					= 39;
		internal const short CF_Salutation				= 40;
		internal const short CF_LastMeet				= 41;
		internal const short CF_LastReach				= 42;
		internal const short CF_LastAttempt				= 43;
		internal const short CF_LetterDate				= 44;
		internal const short CF_Unused1					= 45;
		internal const short CF_Title					= 46;
		internal const short CF_Assistant				= 47;
		internal const short CF_LastResults				= 48;
		internal const short CF_ReferredBy				= 49;
		internal const short CF_User1					= 50;
		internal const short CF_User2					= 51;
		internal const short CF_User3					= 52;
		internal const short CF_User4					= 53;
		internal const short CF_User5					= 54;
		internal const short CF_User6					= 55;
		internal const short CF_User7					= 56;
		internal const short CF_User8					= 57;
		internal const short CF_User9					= 58;
		internal const short CF_User10					= 59;
		internal const short CF_User11					= 60;
		internal const short CF_User12					= 61;
		internal const short CF_User13					= 62;
		internal const short CF_User14					= 63;
		internal const short CF_User15					= 64;
		internal const short CF_AltAddress1				= 65;
		internal const short CF_AltAddress2				= 66;
		internal const short CF_AltCity					= 67;
		internal const short CF_AltState				= 68;
		internal const short CF_AltZip					= 69;
		internal const short CF_AltCountry				= 70;
		internal const short CF_AltPhone				= 71;
		internal const short CF_Name2					= 72;
		internal const short CF_Title2					= 73;
		internal const short CF_Phone2					= 74;
		internal const short CF_Name3					= 75;
		internal const short CF_Title3					= 76;
		internal const short CF_Phone3					= 77;
		internal const short CF_FirstName				= 78;
		internal const short CF_LastName				= 79;
		internal const short CF_Ext						= 80;
		internal const short CF_FaxExt					= 81;
		internal const short CF_AltPhoneExt				= 82;
		internal const short CF_Phone2Ext				= 83;
		internal const short CF_Phone3Ext				= 84;
		internal const short CF_AsstTitle				= 85;
		internal const short CF_AsstPhone				= 86;
		internal const short CF_AsstExt					= 87;
		internal const short CF_Department				= 88;
		internal const short CF_Spouse					= 89;
		internal const short CF_Creator					= 90;
		internal const short CF_UsersCompany			= 91;
		internal const short CF_Alt1Reach				= 92;
		internal const short CF_Alt2Reach				= 93;
		internal const short CF_URL						= 94;
		internal const short CF_TickerSymbol			= 95;
		internal const short CF_ContactType				= 125;
		/// <summary>
		/// These ids fall in the 200 to 999 range that CreateWriteableDataTable leaves out.
		/// </summary>
		internal const short CVF_EmailAddress			= 200;
		internal const short CVF_Note					= 201;
		internal const short CVF_EmailLogon				= 202;
		internal const short CVF_EmailCarrier			= 203;

		/// <summary>
		/// Group field ids; PopulateWithGroups reads the name and unique id, and CreateGroup sets
		/// the name and parent id.
		/// </summary>
		internal const short GF_UniqueID				= 1;
		internal const short GF_CreateTimestamp			= 2;
		internal const short GF_EditTimestamp			= 3;
		internal const short GF_MergeTimestamp			= 4;
		internal const short GF_PublicPrivate			= 5;
		internal const short GF_RecordManager			= 6;
		internal const short GF_Name					= 25;
		internal const short GF_Division				= 26;
		internal const short GF_Address1				= 27;
		internal const short GF_Address2				= 28;
		internal const short GF_Address3				= 29;
		internal const short GF_City						= 30;
		internal const short GF_State					= 31;
		internal const short GF_Zip						= 32;
		internal const short GF_Country					= 33;
		internal const short GF_Priority				= 35;
		internal const short GF_User1					= 36;
		internal const short GF_User2					= 37;
		internal const short GF_User3					= 38;
		internal const short GF_User4					= 39;
		internal const short GF_Description				= 40;
		internal const short GF_User5					= 47;
		internal const short GF_User6					= 48;
		internal const short GF_Creator					= 54;
		internal const short GF_ParentId				= 55;
		internal const short GF_GroupLevel				= 56;
		internal const short GF_Region					= 57;
		internal const short GF_Industry				= 58;
		internal const short GF_SicCode					= 59;
		internal const short GF_Employees				= 60;
		internal const short GF_Revenue					= 61;
		internal const short GF_TotalInGroup			= 100;
		internal const short GVF_Note					= 200;

		/// <summary>
		/// Created once in the constructor and reused by every Open and Close.
		/// </summary>
		private DATABASEClass		_database;

		private Act6Contacts		_contacts;

		/// <summary>
		/// Disposing Contacts already closes the shared database; Close then checks IsOpen on it
		/// before closing again.
		/// </summary>
		public void Dispose()
		{
			_contacts.Dispose();
			_contacts = null;

			Close();
		}

		/// <summary>
		/// The contacts wrapper gets the same database object, so it only works once Open here has
		/// succeeded.
		/// </summary>
		public Act6Database()
		{
			_database = new DATABASEClass();
			_contacts = new Act6Contacts(_database);
		}

		public Act6Contacts Contacts
		{
			get
			{
				return _contacts;
			}
		}

		/// <summary>
		/// Returns an empty string when the database can be opened, otherwise a message for the
		/// user; the temporary database is closed in every case.
		/// </summary>
		public static string ValidateDatabase(string path, string user, string password)
		{
			string				message = string.Empty;

			DATABASEClass		database = null;

			try {
				database = new DATABASEClass();
				database.Open(path);

				if (!database.IsOpen) {
					if (database.IsMultiUser) {
						// A blank or whitespace user name gives a message without trying to log
						// in; a null user throws on Trim and is reported through the catch.
						if (user.Trim() == string.Empty)
							message = "The specified database is a multi-user database. "
								+ "You must provide a username and password.";
						else {
							database.ValidateUser(user, password);

							if (!database.IsOpen)
								message = "Failed to open the specified database. Please check username and password.";
						}
					}
					else
						message = "Failed to open the specified database. Please check that it is a valid ACT! 6 database, and that you have operating system permisssions to access the file and containing folder.";
				}
			}
			catch (Exception exception) {
				message = "Error whilst opening database: " + exception.Message;
			}
			finally {
				if (database != null) {
					database.Close();
					database = null;
				}
			}

			return message;
		}

		/// <summary>
		/// Closes any open database first; credentials are used only when the database reports
		/// itself as multi-user.
		/// </summary>
		public bool Open(string path, string user, string password)
		{
			Close();

			_database.Open(path);

			if (_database.IsMultiUser)
				_database.ValidateUser(user, password);

			return _database.IsOpen;
		}

		public bool IsOpen
		{
			get
			{
				return _database.IsOpen;
			}
		}

		public void Close()
		{
			if (_database.IsOpen)
				_database.Close();
		}

		/// <summary>
		/// Populate the specified tree view with a hierarchy of ACT! groups.
		/// </summary>
		public void PopulateWithGroups(TreeView treeView)
		{
			// The tree is cleared even when the database is closed, so it never shows groups from
			// an earlier database.
			treeView.Nodes.Clear();

			if (!IsOpen)
				return;

			// Add the images to the list

			int		groupIcon = -1;
			int		subGroupIcon = -1;

			// Icons are appended, so each index is the list count minus one after adding; without
			// an ImageList both stay -1.
			if (treeView.ImageList != null) {
				Icon	groupIcon16 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Vallerio.DataSlave.TableFunctions.Act6.act6_group.ico"), 16, 16);
					
				treeView.ImageList.Images.Add(groupIcon16);
				groupIcon = treeView.ImageList.Images.Count - 1;

				Icon	subGroupIcon16 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Vallerio.DataSlave.TableFunctions.Act6.act6_subgroup.ico"), 16, 16);

				treeView.ImageList.Images.Add(subGroupIcon16);
				subGroupIcon = treeView.ImageList.Images.Count - 1;
			}

			// Create the root node

			TreeNode	rootNode = new TreeNode("All Groups");
			// An empty tag means all contacts, which Act6Contacts.Open treats as whole-table mode.
			rootNode.Tag = string.Empty;

			treeView.Nodes.Add(rootNode);

			Group		masterGroup = (Group) _database.Group;
			int			groupCount = 0;
			int			subGroupCount = 0;

			masterGroup.MoveFirst();

			// Runs RecordCount times with one MoveNext per pass.
			for (int masterGroupRecord = 1; masterGroupRecord <= masterGroup.RecordCount;
				 masterGroupRecord++)
			{
				// Only records whose GroupType() is 0 become top-level nodes and count toward
				// groupCount.
				if (masterGroup.GroupType() == 0)
				{
					groupCount++;

					// Add subgroups

					TreeNode[]	subGroupNodes = null;

					if (masterGroup.GetSubGroupCount() > 0)
					{
						subGroupCount += masterGroup.GetSubGroupCount();
						subGroupNodes = new TreeNode[masterGroup.GetSubGroupCount()];

						Group		subGroup = (Group) masterGroup.GetSubGroupList();

						subGroup.MoveFirst();

						for (int subGroupRecord = 1; subGroupRecord <= subGroup.RecordCount;
							 subGroupRecord++)
						{
							// The array is sized from GetSubGroupCount but filled by the subgroup
							// list's RecordCount, so the two counts must agree.
							subGroupNodes[subGroupRecord - 1] = new TreeNode(
								(string) subGroup.get_Data(GF_Name),
								subGroupIcon, subGroupIcon);
							subGroupNodes[subGroupRecord - 1].Tag = subGroup.get_Data(GF_UniqueID).ToString();

							subGroup.MoveNext();
						}
					}

					TreeNode	groupNode = null;

					if (subGroupNodes == null)
						groupNode = new TreeNode(
							(string) masterGroup.get_Data(GF_Name),
							groupIcon, groupIcon);
					else
						groupNode = new TreeNode(
							(string) masterGroup.get_Data(GF_Name),
							groupIcon, groupIcon, subGroupNodes);
					// Tags hold unique ids as strings, ready for Act6Contacts.Open or
					// CreateGroup's parentId.
					groupNode.Tag = masterGroup.get_Data(GF_UniqueID).ToString();

					rootNode.Nodes.Add(groupNode);
				}

				masterGroup.MoveNext();
			}

			// For three groups with two subgroups in all this reads "All Groups - 3 group(s), 2
			// subgroup(s)".
			rootNode.Text = "All Groups - " + groupCount + " group(s), " +
				subGroupCount + " subgroup(s)";

			treeView.ExpandAll();
		}

		/// <summary>
		/// Populate the specified checked list box with the ACT! fields supported
		/// by this add-in.  The check box will be checked for fields corresponding to
		/// the specified fields ids.
		/// </summary>
		public void PopulateWithContactFields(CheckedListBox listBox, short[] fieldIds)
		{
			listBox.Items.Clear();

			if (!IsOpen)
				return;

			// Uses its own contact cursor, closed in the finally block, so the Contacts wrapper's
			// position is not disturbed.
			Contact		contact = (Contact) _database.Contact;
			Fields		contactFields = (Fields) contact.Fields;

			try {
				if (contact == null)
					return;

				for (short record = 0; record < contact.FieldCount; record++)
				{
					Act6Field	field = new Act6Field();

					field.FieldId = contactFields.get_FieldIdAt(record);
					field.Name = contactFields.get_Label(field.FieldId);

					bool		check = false;

					/// <summary>
					/// A field is checked when its id appears anywhere in fieldIds; ids not found
					/// leave it unchecked.
					/// </summary>
					for (int i = 0; i < fieldIds.Length; i++)
					{
						if (fieldIds[i] == field.FieldId)
						{
							check = true;
							break;
						}
					}

					/// <summary>
					/// Act6Field.ToString returns the label, which the list box displays.
					/// </summary>
					listBox.Items.Add(field, check);
				}
			}
			catch {
			}
			finally {
				if (contactFields != null)
					contactFields = null;
				if (contact != null)
				{
					contact.Close();
					contact = null;
				}
			}
		}

		/// <summary>
		/// Opens Contacts on the group, which stays open afterwards; any exception is swallowed and
		/// the rows loaded so far are returned.
		/// </summary>
		public DataTable GetPreviewRecords(string group, int maxContacts, short[] fieldIds)
		{
			DataTable		dataTable = new DataTable("Contacts");

			try {
				_contacts.Open(group);

				dataTable = _contacts.CreateDataTable(fieldIds);

				dataTable.BeginLoadData();

				// Stops after maxContacts rows or at the end of the records, whichever comes
				// first.
				for (int i = 0; i < maxContacts && !_contacts.EOF; i++)
				{
					object[]	values = _contacts.GetValues(fieldIds);
				
					if (values != null)
						dataTable.LoadDataRow(values, true);

					_contacts.MoveNext();
				}

				dataTable.EndLoadData();
			}
			catch (Exception) {
			}

			return dataTable;
		}

		/// <summary>
		/// Returns the new group's unique id, or an empty string if the database is closed or an
		/// exception occurs before Update.
		/// </summary>
		public string CreateGroup(string name, string parentId)
		{
			if (!IsOpen)
				return "";

			string					id = "";

			ActOle.IGroup				groups = null;

			try {
				groups = (ActOle.IGroup) _database.Group;

				ActOle.IFields				groupFields = (ActOle.IFields) groups.Fields;

				// An empty parentId adds a top-level group; otherwise the parent is made current
				// so the new record is added beneath it.
				if (parentId == "")
					groups.Add();
				else
				{
					groups.GoTo(parentId);
					groups.AddSubGroup();
					groups.set_Data(GF_ParentId, parentId);
				}

				groups.set_Data(GF_Name, name);

				id = groups.Update();
				
				if (groups.Error) {
				}
			}
			catch (Exception) {
			}
			finally {
				// The group cursor is closed even when creation fails.
				if (groups != null) {
					groups.Close();
					groups = null;
				}
			}

			return id;
		}
	}

	/// <summary>
	/// Pairs a field id with its label for list controls; ToString returns the label so controls
	/// display it.
	/// </summary>
	public class Act6Field
	{
		public short		FieldId;
		public string		Name;

		public override string ToString()
		{
			return Name;
		}
	}
}
