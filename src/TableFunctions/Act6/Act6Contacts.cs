/*
 * Wraps ACT! contact data as a movable record cursor that can walk every contact or only the
 * members of one group, and turns field values into ADO.NET rows. Open picks the mode from its
 * group argument, moves to the first record and caches field ids and types. The Move methods,
 * Count, Position, EOF and BOF then read the contact cursor, or in group mode the member cursor,
 * which also moves the contact cursor to the member's unique id. CreateDataTable builds columns,
 * GetValues fills one row for the current record, and Update, Create and Delete write through the
 * same contact cursor.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;

using ActOle;

using Vallerio.DataSlave;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.Act6
{
	/// <summary>
	/// Built only by Act6Database through the internal constructor, around that class's database
	/// object.
	/// </summary>
	public class Act6Contacts : IDisposable
	{
		/// <summary>
		/// Shared with the owning Act6Database, but Dispose here closes it and drops this
		/// reference.
		/// </summary>
		private DATABASEClass		_database;

		/// <summary>
		/// Positioned by Open on the requested group; Create adds new contacts to whichever group
		/// record it is on.
		/// </summary>
		private IGroup				_groups;
		/// <summary>
		/// Member list of the opened group; set only in group mode, so every group-mode path checks
		/// it for null.
		/// </summary>
		private IMembers			_members;

		/// <summary>
		/// Null means closed; every public member tests this first and returns 0, true, false, null
		/// or an empty value.
		/// </summary>
		private IContact			_contacts;
		private IFields				_fields;

		/// <summary>
		/// Filled by Open: index i holds the field at ACT! field position i + 1, so position 0 is
		/// never cached.
		/// </summary>
		private short[]				_fieldTypes;
		private short[]				_fieldIds;

		public void Dispose()
		{
			Close();

			try {
				_database.Close();
				_database = null;
			}
			catch {
			}
		}

		/// <summary>
		/// Empty selects whole-table mode, and any other value selects group mode; Close resets it
		/// to empty.
		/// </summary>
		private string				_group = string.Empty;

		internal Act6Contacts(DATABASEClass database)
		{
			_database = database;
		}

		/// <summary>
		/// Counts whichever cursor drives navigation: all contacts in whole-table mode, or the
		/// group's members in group mode.
		/// </summary>
		public int Count
		{
			get
			{
				if (_contacts == null)
					return 0;

				if (_group == string.Empty)
					return _contacts.RecordCount;
				else
				{
					if (_members == null)
						return 0;

					return _members.RecordCount;
				}
			}
		}

		public int Position
		{
			get
			{
				if (_contacts == null)
					return 0;

				if (_group == string.Empty)
					return _contacts.Position;
				else
				{
					if (_members == null)
						return 0;

					return _members.Position;
				}
			}
		}

		/// <summary>
		/// Reports true when closed, so a loop such as the one in GetPreviewRecords stops at once.
		/// </summary>
		public bool EOF
		{
			get
			{
				if (_contacts == null)
					return true;

				if (_group == string.Empty)
					return _contacts.IsEOF;
				else
				{
					if (_members == null)
						return true;

					return _members.IsEOF;
				}
			}
		}

		public bool BOF
		{
			get
			{
				if (_contacts == null)
					return true;

				if (_group == string.Empty)
					return _contacts.IsBOF;
				else
				{
					if (_members == null)
						return true;

					return _members.IsBOF;
				}
			}
		}

		/// <summary>
		/// Returns the number of records in the chosen mode, or 0 if the database is not open or
		/// the group has no member list.
		/// </summary>
		public int Open(string group)
		{
			if (!_database.IsOpen)
				return 0;

			// Releases cursors from an earlier Open before new ones replace the fields; Close also
			// resets _group.
			Close();

			_contacts	= (IContact) _database.Contact;
			_groups		= (IGroup) _database.Group;

			_fields		= (Fields) _contacts.Fields;
			_group		= group;

			int			recordCount = 0;

			if (group == string.Empty)
				recordCount = _contacts.RecordCount;
			else
			{
				// The group must be made current before its Members list is read, or the list
				// would belong to another group.
				_groups.GoTo(group);

				_members = (IMembers) _groups.Members;
				// Leaves _contacts and _groups open; a later Close or Open still releases them.
				if (_members == null)
					return 0;

				recordCount = _members.RecordCount;
			}

			// Runs before the field cache is built; in group mode it also syncs the contact cursor
			// to the first member.
			MoveFirst();

			// For FieldCount 5 both arrays get length 4, and the loop fills positions 1 to 4 into
			// indexes 0 to 3.
			_fieldIds = new short[_contacts.FieldCount - 1];
			_fieldTypes = new short[_contacts.FieldCount - 1];

			for (short i = 1; i < _contacts.FieldCount; i++)
			{
				short		fieldId = _fields.get_FieldIdAt(i);

				_fieldIds[i - 1] = fieldId;
				_fieldTypes[i - 1] = _fields.get_type(fieldId);
			}

			return recordCount;
		}

		public int Open()
		{
			return Open("");
		}

		/// <summary>
		/// Exceptions from the cursor are swallowed, so a failed move leaves the position unchanged
		/// and callers must check EOF or BOF.
		/// </summary>
		public void MoveFirst()
		{
			try {
				if (_contacts != null)
				{
					if (_group == string.Empty)
						_contacts.MoveFirst();
					else if (_members != null)
					{
						_members.MoveFirst();
						// Keeps the contact cursor on the same record as the member cursor, since
						// all data reads go through _contacts.
						_contacts.GoTo(_members.UniqueId);
					}
				}
			}
			catch {
			}
		}

		public void MoveLast()
		{
			try {
				if (_contacts != null)
				{
					if (_group == string.Empty)
						_contacts.MoveLast();
					else if (_members != null)
					{
						_members.MoveLast();
						_contacts.GoTo(_members.UniqueId);
					}
				}
			}
			catch {
			}
		}

		public void MovePrevious()
		{
			try {
				if (_contacts != null)
				{
					if (_group == string.Empty)
						_contacts.MovePrevious();
					else if (_members != null)
					{
						_members.MovePrevious();
						_contacts.GoTo(_members.UniqueId);
					}
				}
			}
			catch {
			}
		}

		public void MoveNext()
		{
			try {
				if (_contacts != null)
				{
					if (_group == string.Empty)
						_contacts.MoveNext();
					else if (_members != null)
					{
						_members.MoveNext();
						_contacts.GoTo(_members.UniqueId);
					}
				}
			}
			catch {
			}
		}

		/// <summary>
		/// Success is judged by reading field 1 (Act6Database.CF_UniqueID) after the move, so a
		/// GoTo that silently stays put returns false.
		/// </summary>
		public bool MoveTo(string uniqueId)
		{
			try {
				if (_contacts == null)
					return false;

				if (_group == string.Empty)
					_contacts.GoTo(uniqueId);
				else
				{
					if (_members == null)
						return false;

					// In group mode the contact cursor is synced to the current member's id;
					// uniqueId is used only in the comparison below.
					_contacts.GoTo(_members.UniqueId);
				}

				return (string) _contacts.get_Data(1) == uniqueId;
			}
			catch {
				return false;
			}
		}

		/// <summary>
		/// Closes child cursors before the contact cursor and nulls each reference, so calling
		/// Close twice is harmless.
		/// </summary>
		public void Close()
		{
			if (_members != null)
			{
				_members.Close();
				_members = null;
			}

			if (_groups != null)
			{
				_groups.Close();
				_groups = null;
			}

			if (_contacts != null)
			{
				_contacts.Close();
				_contacts = null;
			}

			_fields = null;

			_group = string.Empty;
		}

		public string GetValue(short fieldId)
		{
			if (_contacts == null)
				return string.Empty;

			return (string) _contacts.get_Data(fieldId);
		}

		/// <summary>
		/// Returns one element per requested id in the same order, ready for DataTable.LoadDataRow;
		/// types outside 1 to 15 leave that element null.
		/// </summary>
		public object[] GetValues(short[] fieldIds)
		{
			if (_contacts == null)
				return null;

			object[]		values = new object[fieldIds.Length];

			for (short i = 0; i < fieldIds.Length; i++)
			{
				short	fieldId = fieldIds[i];

				try {
					switch (_fields.get_type(fieldId))
					{
						case 1:
						{
							values[i] = _contacts.get_Data(fieldId).ToString();
							break;
						}
						case 2:
						{
							values[i] = _contacts.get_Data(fieldId).ToString();
							break;
						}
						case 3:
						{
							values[i] = _contacts.get_Data(fieldId).ToString();
							break;
						}
						case 4:
						{
							values[i] = _contacts.get_Data(fieldId).ToString();
							break;
						}
						case 5:
						{
							// Empty text becomes DBNull; otherwise double.Parse uses the current
							// culture, and a parse failure is caught below as DBNull.
							string		value = _contacts.get_Data(fieldId).ToString();

							if (value == string.Empty)
								values[i] = DBNull.Value;
							else
								values[i] = double.Parse(value);
							break;
						}
						case 6:
						{
							string		value = _contacts.get_Data(fieldId).ToString();

							if (value == string.Empty)
								values[i] = DBNull.Value;
							else
								values[i] = decimal.Parse(value);
							break;
						}
						case 7:
						{
							// A 14-character value is read as year (chars 0 to 3), month (4 to 5),
							// day (6 to 7), then hour, minute and second, two chars each.
							string		value = _contacts.get_Data(fieldId).ToString();

							if (value == string.Empty)
								values[i] = DBNull.Value;
							else if (value.Length == 14)
							{
								// Rebuilt as day, abbreviated month name, year and time in the
								// current culture, so DateTime.Parse reads the month
								// unambiguously.
								string	newValue = value.Substring(6, 2) + " " +
									DateTimeFormatInfo.CurrentInfo.GetAbbreviatedMonthName(int.Parse(value.Substring(4, 2))) + " " +
									value.Substring(0, 4) + " " +
									value.Substring(8, 2) + ":" +
									value.Substring(10, 2) + ":" +
									value.Substring(12, 2);
								values[i] = System.DateTime.Parse(newValue);
							}
							else
								values[i] = System.DateTime.Parse(value);

							break;
						}
						case 8:
						{
							string		value = _contacts.get_Data(fieldId).ToString();

							if (value == string.Empty)
								values[i] = DBNull.Value;
							else
								values[i] = DateTime.Parse(value);
							break;
						}
						case 9:
						{
							string		value = _contacts.get_Data(fieldId).ToString();

							if (value == string.Empty)
								values[i] = DBNull.Value;
							else
								values[i] = DateTime.Parse(value);
							break;
						}
						case 10:
						{
							string		value = _contacts.get_Data(fieldId).ToString();

							if (value == string.Empty)
								values[i] = DBNull.Value;
							else
								values[i] = System.DateTime.Parse(value);
							break;
						}
						case 11:
						{
							// Passed through unconverted, matching the byte[] columns
							// CreateDataTable makes for types 11 and 12.
							values[i] = _contacts.get_Data(fieldId);
							break;
						}
						case 12:
						{
							values[i] = _contacts.get_Data(fieldId);
							break;
						}
						case 13:
						{
							values[i] = _contacts.get_Data(fieldId).ToString();
							break;
						}
						case 14:
						{
							values[i] = _contacts.get_Data(fieldId).ToString();
							break;
						}
						case 15:
						{
							values[i] = _contacts.get_Data(fieldId).ToString();
							break;
						}
					}
				}
				catch (Exception) {
					// A failure affects only this field; the rest of the row is still filled.
					values[i] = DBNull.Value;
				}
			}

			return values;
		}

		/// <summary>
		/// Returns an empty table named Contacts if closed; an exception stops adding columns and
		/// the partial table is returned.
		/// </summary>
		public DataTable CreateDataTable(short[] fieldIds)
		{
			DataTable		dataTable = new DataTable("Contacts");

			if (_contacts != null)
			{
				try {
					for (short i = 0; i < fieldIds.Length; i++)
					{
						short		fieldId = fieldIds[i];
						// Column names come from field labels through DataHelper.SafeName, which
						// GetFieldIds also uses to match schema columns back to ids.
						string		label = _fields.get_Label(fieldId);
						string		columnName = DataHelper.SafeName(label);

						DataColumn	column = null;

						// Type 0, and any code outside 1 to 15, leaves column null and adds no
						// column for that field.
						switch (_fields.get_type(fieldId))
						{
							case 0:
								column = null;
								break;
							case 1:
								column = new DataColumn(columnName, typeof(string));
								// String columns take their maximum length from the ACT! field
								// definition.
								column.MaxLength = _fields.get_Length(fieldId);
								break;
							case 2:
								column = new DataColumn(columnName, typeof(string));
								column.MaxLength = _fields.get_Length(fieldId);
								break;
							case 3:
								column = new DataColumn(columnName, typeof(string));
								column.MaxLength = _fields.get_Length(fieldId);
								break;
							case 4:
								column = new DataColumn(columnName, typeof(string));
								column.MaxLength = _fields.get_Length(fieldId);
								break;
							case 5:
								column = new DataColumn(columnName, typeof(double));
								break;
							case 6:
								column = new DataColumn(columnName, typeof(decimal));
								break;
							case 7:
								column = new DataColumn(columnName, typeof(DateTime));
								break;
							case 8:
								column = new DataColumn(columnName, typeof(DateTime));
								break;
							case 9:
								column = new DataColumn(columnName, typeof(DateTime));
								break;
							case 10:
								column = new DataColumn(columnName, typeof(DateTime));
								break;
							case 11:
								column = new DataColumn(columnName, typeof(byte[]));
								break;
							case 12:
								column = new DataColumn(columnName, typeof(byte[]));
								break;
							case 13:
								column = new DataColumn(columnName, typeof(string));
								column.MaxLength = _fields.get_Length(fieldId);
								break;
							case 14:
								column = new DataColumn(columnName, typeof(string));
								column.MaxLength = _fields.get_Length(fieldId);
								break;
							case 15:
								column = new DataColumn(columnName, typeof(string));
								column.MaxLength = _fields.get_Length(fieldId);
								break;
						}

						if (column != null)
						{
							column.AllowDBNull = true;

							dataTable.Columns.Add(column);

							// A column named UniqueID becomes the primary key, so LoadDataRow
							// updates a row with a matching key instead of adding a second one.
							if (columnName == "UniqueID")
								dataTable.PrimaryKey = new DataColumn[] { column };
						}
					}
				}
				catch {
				}
			}

			return dataTable;
		}

		/// <summary>
		/// Builds columns for every field whose id is below 200 or above 999; for example 1 and
		/// 1000 are kept, 200 and 999 dropped.
		/// </summary>
		public DataTable CreateWriteableDataTable()
		{
            DataTable           dataTable = new DataTable("Contacts");

			if (_contacts != null && _fields != null)
			{
                ArrayList   list = new ArrayList();

                for (short i = 0; i < _contacts.FieldCount; i++)
                {
                    short   id = this._fields.get_FieldIdAt(i);

                    // The dropped range covers the CVF_ ids 200 to 203 defined in Act6Database.
                    if (id < 200 || id > 999)
                        list.Add(id);
                }

                short[]     fieldIds = (short[])  list.ToArray(typeof(short));
                
                dataTable = this.CreateDataTable(fieldIds);
			}

			return dataTable;
		}

		/// <summary>
		/// Moves only if the current record is not already the target, then confirms field 1
		/// matches before deleting, so a failed GoTo never deletes another record.
		/// </summary>
		public bool Delete(string uniqueId)
		{
			if (_contacts == null)
				return false;

			try {
				if ((string) _contacts.get_Data(1) != uniqueId)
				{
					_contacts.GoTo(uniqueId);
					if (_contacts.Error)
						return false;
				}
			}
			catch (Exception) {
				return false;
			}

			if ((string) _contacts.get_Data(1) == uniqueId) {
				_contacts.Delete();
				if (_contacts.Error)
					return false;

				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Deletes whatever record is current by passing its own unique id to the overload.
		/// </summary>
		public bool Delete()
		{
			if (_contacts == null)
				return false;

			return Delete((string) _contacts.get_Data(1));
		}

		/// <summary>
		/// Result index j holds the field id for schema column j; columns with no matching label
		/// stay 0, and if two labels give the same name the later field wins.
		/// </summary>
		public short[] GetFieldIds(SchemaTable schema)
		{
			if (_contacts == null)
				return new short[0];

			short[]		fieldIds = new short[schema.Columns.Count];

			for (short i = 0; i < _contacts.FieldCount; i++)
			{
				short		fieldId = _fields.get_FieldIdAt(i);
				string		label = _fields.get_Label(fieldId);
				string		columnName = DataHelper.SafeName(label);

				for (int j = 0; j < schema.Columns.Count; j++)
				{
					if (schema.Columns[j].Name == columnName)
						fieldIds[j] = fieldId;
				}
			}

			return fieldIds;
		}

		/// <summary>
		/// Returns false when closed, when the record cannot be reached, or when Edit or Update
		/// sets Error.
		/// </summary>
		public bool Update(string uniqueId, object[] values, Act6Write.FieldMapping[] mappings)
		{
			if (_contacts == null)
				return false;

			if (_contacts.get_Data(1).ToString() != uniqueId)
			{
				_contacts.GoTo(uniqueId);
				if (_contacts.Error) {
				}
				// The id check, not Error, decides whether the GoTo above reached the record.
				if (_contacts.get_Data(1).ToString() != uniqueId)
					return false;
			}

			_contacts.Edit();
			if (_contacts.Error)
				return false;

			foreach (Act6Write.FieldMapping mapping in mappings)
			{
				object		value = values[mapping.ColumnIndex];
				short		fieldId = mapping.FieldId;

				// The unique id is never written, even if mapped.
				if (fieldId == Act6Database.CF_UniqueID)
					continue;

				// Null or DBNull values are skipped, so the field keeps its stored value rather
				// than being cleared.
				if (value != null && value != DBNull.Value)
					_contacts.set_Data(fieldId, value.ToString());
			}

			_contacts.Update();
			if (_contacts.Error)
				return false;

			return true;
		}

		/// <summary>
		/// Adds the record and writes mapped values as strings, following the same skip rules as
		/// Update.
		/// </summary>
		public bool Create(string group, object[] values, Act6Write.FieldMapping[] mappings)
		{
			if (_contacts == null)
				return false;

			_contacts.Add();
			if (_contacts.Error)
				return false;

			foreach (Act6Write.FieldMapping mapping in mappings)
			{
				object		value = values[mapping.ColumnIndex];
				short		fieldId = mapping.FieldId;

				if (fieldId == Act6Database.CF_UniqueID)
					continue;

				if (value != null && value != DBNull.Value)
					_contacts.set_Data(fieldId, value.ToString());
			}

			// Update returns the new record's unique id, which is needed to add it to a group.
			string		uniqueId = _contacts.Update();
			if (_contacts.Error)
				return false;

			// The group argument is only tested for emptiness; the contact joins the group _groups
			// is positioned on.
			if (group != string.Empty)
			{
				_groups.Edit();
				_groups.AddContact(uniqueId);
				_groups.Update();
				if (_contacts.Error)
					return true;
			}

			return true;
		}
	}
}
