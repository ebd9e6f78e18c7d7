// Stands in for the ACT! 6 contact manager's OLE object model (COM type library ActOle), as used by
// the ACT! 6 part's Act6Database and Act6Contacts. A database is an XML file at the database path:
//   <ActDatabase multiUser="false">
//     <User name="Chris" password="secret"/>                      (checked by ValidateUser)
//     <ContactFields><Field id="1" type="1" length="12" label="UniqueID"/>...</ContactFields>
//     <GroupFields>...</GroupFields>
//     <Contact><D id="1">id</D><D id="26">Name</D>...</Contact>
//     <Group><D id="1">id</D><D id="25">Name</D><D id="55">parent id</D><Member>contact id</Member></Group>
//   </ActDatabase>
// Values are strings; fields of type 11 and 12 hold base64 and are read as byte[]. The program
// makes no database: a test (or a user) writes such a file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace ActOle
{
	public class DATABASEClass
	{
		private string		_path;
		internal XmlDocument	Document;
		internal int		Version;

		public bool IsOpen { get; private set; }
		public bool IsMultiUser { get; private set; }

		/// <summary>
		/// Loads the database file; throws when it is missing or not a database. A multi-user
		/// database stays closed until ValidateUser.
		/// </summary>
		public void Open(string path)
		{
			Close();
			XmlDocument document = new XmlDocument();
			document.Load(path);
			if (document.DocumentElement.Name != "ActDatabase")
				throw new FormatException(path + " is not an ACT! database.");
			Document	=	document;
			_path		=	path;
			IsMultiUser	=	document.DocumentElement.GetAttribute("multiUser") == "true";
			IsOpen		=	!IsMultiUser;
		}

		public void ValidateUser(string user, string password)
		{
			foreach (XmlElement e in Document.DocumentElement.SelectNodes("User"))
				if (e.GetAttribute("name") == user && e.GetAttribute("password") == password)
					IsOpen = true;
		}

		public void Close()
		{
			IsOpen		=	false;
			Document	=	null;
		}

		public object Contact
		{
			get { return new Contact(Check(), "Contact", null); }
		}

		public object Group
		{
			get { return new Group(Check(), null); }
		}

		private DATABASEClass Check()
		{
			if (!IsOpen)
				throw new InvalidOperationException("The database is not open.");
			return this;
		}

		internal void Save()
		{
			Version++;
			Document.Save(_path);
		}
	}

	public interface IFields
	{
		short get_FieldIdAt(short position);
		short get_type(short fieldId);
		string get_Label(short fieldId);
		int get_Length(short fieldId);
	}

	/// <summary>
	/// The field definitions of contacts or groups.
	/// </summary>
	public class Fields : IFields
	{
		internal List<XmlElement> List = new List<XmlElement>();

		internal Fields(XmlDocument document, string name)
		{
			foreach (XmlElement e in document.DocumentElement.SelectNodes(name + "/Field"))
				List.Add(e);
		}

		internal XmlElement Find(short fieldId)
		{
			foreach (XmlElement e in List)
				if (e.GetAttribute("id") == fieldId.ToString())
					return e;
			return null;
		}

		private XmlElement Get(short fieldId)
		{
			XmlElement e = Find(fieldId);
			if (e == null)
				throw new ArgumentException("No field " + fieldId + ".");
			return e;
		}

		public short get_FieldIdAt(short position)
		{
			return short.Parse(List[position].GetAttribute("id"));
		}

		public short get_type(short fieldId)
		{
			XmlElement e = Find(fieldId);
			return e == null ? (short)0 : short.Parse(e.GetAttribute("type"));
		}

		public string get_Label(short fieldId)
		{
			return Get(fieldId).GetAttribute("label");
		}

		/// <summary>
		/// The field's length, or -1 (no limit) when the file gives none.
		/// </summary>
		public int get_Length(short fieldId)
		{
			string length = Get(fieldId).GetAttribute("length");
			return length == "" ? -1 : int.Parse(length);
		}
	}

	/// <summary>
	/// A cursor over the child elements of one name (and filter) under an owner element. The
	/// cursor starts on the first record; moves stop one step past either end.
	/// </summary>
	public class Cursor
	{
		internal DATABASEClass	Database;
		private XmlElement		_owner;
		private string			_name;
		private Predicate<XmlElement>	_filter;
		private List<XmlElement>	_rows;
		private int				_version = -1;
		protected int			_pos;

		internal Cursor(DATABASEClass database, XmlElement owner, string name, Predicate<XmlElement> filter)
		{
			Database	=	database;
			_owner		=	owner;
			_name		=	name;
			_filter		=	filter;
		}

		internal List<XmlElement> Rows
		{
			get
			{
				if (_version != Database.Version)
				{
					_rows = new List<XmlElement>();
					foreach (XmlNode n in _owner.ChildNodes)
						if (n.Name == _name && (_filter == null || _filter((XmlElement)n)))
							_rows.Add((XmlElement)n);
					_version = Database.Version;
				}
				return _rows;
			}
		}

		internal XmlElement Current
		{
			get { return _pos >= 0 && _pos < Rows.Count ? Rows[_pos] : null; }
		}

		public bool Error { get; protected set; }
		public int RecordCount { get { return Rows.Count; } }
		public int Position { get { return _pos + 1; } }
		public bool IsEOF { get { return _pos >= Rows.Count; } }
		public bool IsBOF { get { return _pos < 0 || Rows.Count == 0; } }

		public void MoveFirst() { _pos = 0; }
		public void MoveLast() { _pos = Rows.Count - 1; }
		public void MoveNext() { if (_pos < Rows.Count) _pos++; }
		public void MovePrevious() { if (_pos >= 0) _pos--; }
		public void Close() { }

		/// <summary>
		/// The value of a field of a record, "" when it has none.
		/// </summary>
		internal static string Value(XmlElement record, short fieldId)
		{
			XmlNode data = record == null ? null : record.SelectSingleNode("D[@id='" + fieldId + "']");
			return data == null ? "" : data.InnerText;
		}
	}

	/// <summary>
	/// A cursor over contact or group records that can read, add, edit and delete them.
	/// </summary>
	public class Records : Cursor
	{
		private string		_name;
		private Fields		_fields;
		private XmlElement	_edit;
		private bool		_adding;

		internal Records(DATABASEClass database, string name, Predicate<XmlElement> filter)
			: base(database, database.Document.DocumentElement, name, filter)
		{
			_name = name;
		}

		public object Fields
		{
			get { return _fields ?? (_fields = new Fields(Database.Document, _name + "Fields")); }
		}

		public short FieldCount
		{
			get { return (short)((Fields)Fields).List.Count; }
		}

		public void GoTo(string uniqueId)
		{
			_pos = Rows.FindIndex(r => Value(r, 1) == uniqueId);
			Error = _pos < 0;
			if (Error)
				_pos = Rows.Count;
		}

		public object get_Data(short fieldId)
		{
			string value = Value(_edit ?? Current, fieldId);
			short type = ((Fields)Fields).get_type(fieldId);
			return (type == 11 || type == 12) ? (object)Convert.FromBase64String(value) : value;
		}

		public void set_Data(short fieldId, string value)
		{
			Error = _edit == null;
			if (Error)
				return;
			XmlElement data = (XmlElement)_edit.SelectSingleNode("D[@id='" + fieldId + "']");
			if (data == null)
			{
				data = (XmlElement)_edit.AppendChild(Database.Document.CreateElement("D"));
				data.SetAttribute("id", fieldId.ToString());
			}
			data.InnerText = value;
		}

		public void Add()
		{
			_edit	=	Database.Document.CreateElement(_name);
			_adding	=	true;
			Error	=	false;
		}

		public void Edit()
		{
			Error = Current == null;
			_edit = Error ? null : (XmlElement)Current.CloneNode(true);
			_adding = false;
		}

		/// <summary>
		/// Stores the added or edited record, saves the file and returns the record's unique id.
		/// A new record gets a new id and becomes current.
		/// </summary>
		public string Update()
		{
			Error = _edit == null;
			if (Error)
				return "";
			XmlElement record = _edit;
			_edit = null;
			if (_adding)
			{
				Database.Document.DocumentElement.AppendChild(record);
				_edit = record;
				set_Data(1, Guid.NewGuid().ToString("N").ToUpperInvariant());
				_edit = null;
			}
			else
			{
				XmlElement current = Current;
				current.RemoveAll();
				while (record.HasChildNodes)
					current.AppendChild(record.FirstChild);
				record = current;
			}
			Database.Save();
			_pos = Rows.IndexOf(record);
			if (_pos < 0)
				_pos = Rows.Count;
			return Value(record, 1);
		}

		/// <summary>
		/// Deletes the current record and its group memberships; the next record becomes current.
		/// </summary>
		public void Delete()
		{
			XmlElement record = Current;
			Error = record == null;
			if (Error)
				return;
			string id = Value(record, 1);
			foreach (XmlNode member in Database.Document.SelectNodes("/ActDatabase/Group/Member").Cast<XmlNode>().ToList())
				if (member.InnerText == id)
					member.ParentNode.RemoveChild(member);
			record.ParentNode.RemoveChild(record);
			Database.Save();
		}

		protected void AddMember(string id)
		{
			Error = _edit == null;
			if (Error)
				return;
			foreach (XmlElement member in _edit.SelectNodes("Member"))
				if (member.InnerText == id)
					return;
			_edit.AppendChild(Database.Document.CreateElement("Member")).InnerText = id;
		}
	}

	public interface IContact
	{
		object Fields { get; }
		int RecordCount { get; }
		int Position { get; }
		bool IsEOF { get; }
		bool IsBOF { get; }
		short FieldCount { get; }
		bool Error { get; }
		void MoveFirst();
		void MoveLast();
		void MovePrevious();
		void MoveNext();
		void GoTo(string uniqueId);
		object get_Data(short fieldId);
		void set_Data(short fieldId, string value);
		void Add();
		void Edit();
		void Delete();
		string Update();
		void Close();
	}

	public class Contact : Records, IContact
	{
		internal Contact(DATABASEClass database, string name, Predicate<XmlElement> filter)
			: base(database, name, filter)
		{
		}
	}

	public interface IGroup
	{
		object Fields { get; }
		object Members { get; }
		bool Error { get; }
		void GoTo(string uniqueId);
		void Add();
		void AddSubGroup();
		void Edit();
		void AddContact(string contactId);
		void set_Data(short fieldId, string value);
		string Update();
		void Close();
	}

	/// <summary>
	/// A cursor over groups (or over the subgroups of one group). Field 55 holds a subgroup's
	/// parent id.
	/// </summary>
	public class Group : Records, IGroup
	{
		internal Group(DATABASEClass database, Predicate<XmlElement> filter)
			: base(database, "Group", filter)
		{
		}

		/// <summary>
		/// The current group's members, or null when no group is current.
		/// </summary>
		public object Members
		{
			get { return Current == null ? null : new Members(Database, Current); }
		}

		/// <summary>
		/// 0 for a top-level group, 1 for a subgroup.
		/// </summary>
		public int GroupType()
		{
			return Value(Current, 55) == "" ? 0 : 1;
		}

		public int GetSubGroupCount()
		{
			return ((Group)GetSubGroupList()).RecordCount;
		}

		public object GetSubGroupList()
		{
			string id = Value(Current, 1);
			return new Group(Database, r => Value(r, 55) == id);
		}

		/// <summary>
		/// Adds a subgroup of the current group.
		/// </summary>
		public void AddSubGroup()
		{
			string parent = Value(Current, 1);
			Error = parent == "";
			if (Error)
				return;
			Add();
			set_Data(55, parent);
		}

		public void AddContact(string contactId)
		{
			AddMember(contactId);
		}
	}

	public interface IMembers
	{
		int RecordCount { get; }
		int Position { get; }
		bool IsEOF { get; }
		bool IsBOF { get; }
		string UniqueId { get; }
		void MoveFirst();
		void MoveLast();
		void MovePrevious();
		void MoveNext();
		void Close();
	}

	/// <summary>
	/// A cursor over the contact ids of one group.
	/// </summary>
	public class Members : Cursor, IMembers
	{
		internal Members(DATABASEClass database, XmlElement group)
			: base(database, group, "Member", null)
		{
		}

		public string UniqueId
		{
			get { return Current == null ? "" : Current.InnerText; }
		}
	}
}
