using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.Act6
{
	/// <summary>
	/// Class to write to an ACT! 6 database
	/// </summary>
	public class Act6Write : ExportTableFunction, IAddIn
	{
		#region Constructors and Destructors

		// Load icons once only for the entire class
		static Act6Write() 
		{
			// Calculate icon resource
			string iconname = "Vallerio.DataSlave.TableFunctions.Act6.act6_write" 
				+(Runtime.IconCache.IsXPorLater ? "_xp.ico" : ".ico");

			// Create in each required size and store index
			Icon src_16 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconname), 16, 16);
			Icon src_32 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconname), 32, 32);
			Icon src_48 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconname), 48, 48);
			_iconIndex = Runtime.IconCache.AddIcons(src_16, src_32, src_48);
		}

		/// <summary>
		/// Every instance takes exactly one input, which Execute reads as Inputs[0].
		/// </summary>
		public Act6Write() : base()
		{

			// Prepare properties
			Properties = new Act6WriteProperties();

			// Define source column
			Inputs.Add(new FunctionInput("Input1", "Records to be written to an ACT! 6 database."));

			// Set own icon
			IconIndex = _iconIndex;

			// Create database
			_actDatabase = new Act6Database();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Called when the function properties
		/// need to be viewed
		/// </summary>
		/// <returns>(True) if properties successfully updated</returns>
		protected override bool ShowPropertyPage()
		{
			bool rtn = false;

			Act6WritePropertiesWizard p = new Act6WritePropertiesWizard();
			p.Text = this.Name + " Properties";

			// Clone a copy of the properties, in case they click cancel
			p.Properties = Properties.Clone();

			if (p.ShowDialog() == DialogResult.OK)
			{
				Properties = p.Properties as Properties;
				rtn = true;
			}

			p.Dispose();

			return (rtn);
		}
		
		/// <summary>
		/// Fundamental method of all table functions
		/// Used to return acquired table structure
		/// </summary>
		/// <returns>The table to be used</returns>
		public override SchemaTable GetSchema()
		{
			// Returns null when the database cannot be opened or read; Execute treats null as
			// failure to open the destination.
			SchemaTable st = null;

			try
			{
				// Open database
				Act6WriteProperties p = this.Properties as Act6WriteProperties;
				// GetSchema opens and closes its own connection, so Execute must reopen the
				// database after calling it.
				_actDatabase.Open(p.Database, p.Username, p.Password);
				_actDatabase.Contacts.Open();

				// Create a dummy data table with sufficient valid columns
				DataTable dt = _actDatabase.Contacts.CreateWriteableDataTable();
				// and return schema	
				st = DataHelper.CreateSchema(dt);
			}
			catch
			{
				// No table to return!
			}
			finally 
			{
				_actDatabase.Contacts.Close();
				_actDatabase.Close();
			}

			return (st);		
		}	

		/// <summary>
		/// Called to perform the work of the function
		/// Must be overriden and provided with appropriate
		/// implementation by the derived class.
		/// </summary>
		/// <returns>(True is execution was successful)</returns>
		public override bool Execute(OutputStream output)
		{
			bool rtn = true;

			// Counters
			int deleted = 0;
			int updated = 0;
			int inserted = 0;

			// Get properties
			Act6WriteProperties p = this.Properties as Act6WriteProperties;

			try 
			{
				// Check have database and input columns defined
				if (p.Database == "")
				{			
					ErrorDescription = "No database specified";
					return (false);
				}
				if (Inputs.Count < 1)
				{			
					ErrorDescription = "Inputs/Outputs are invalid";
					return (false);
				}
				// Retrieve the source data table from the input parameter
				if (Inputs[0].Value == null)
				{			
					ErrorDescription = "No input records to write";
					return (false);
				}

				// Get source data table from the input
				DataTable sourceData = Inputs[0].Value as DataTable;
				SchemaTable sourceSchema = DataHelper.CreateSchema(sourceData);

				// Get destination data table schema from the ACT! 6 database
				SchemaTable destinationSchema = this.GetSchema();
				if (destinationSchema == null)
				{			
					ErrorDescription = "Unable to open destination Table";
					return (false);
				}

				// Create new temporary schema using the intersection of the
				// two (source and destination) existing schemas.
				SchemaColumnCollection intersection = sourceSchema.Columns.MatchingColumns(destinationSchema.Columns, false);
				SchemaTable actualSchema = new SchemaTable(intersection);
				if (actualSchema.Columns.Count == 0)
				{			
					ErrorDescription = "No work to do. Source Columns do not map to destination Columns";
					return (true);
				}
				actualSchema.TableName = "Contacts";

				// Open ACT! 6 database
				if (!_actDatabase.Open(p.Database, p.Username, p.Password))
				{
					throw new Exception("Failed to open database: " + p.Database);
				}

				// Begin processing
				int workSize = sourceData.Rows.Count;
				// The deletion count is added to the work size only on the first batch cycle.
				// Later cycles that also remove existing contacts do not count those deletions in
				// the work size.
				if (p.RemoveExisting && Parent.BatchCycle == 1)
				{
					// Opening with the group limits both the count and the deletions to that
					// group's contacts.
					_actDatabase.Contacts.Open(p.Group);
					workSize += _actDatabase.Contacts.Count;
				}
				BeginProcessing(workSize);
				
				// Remove all contacts
				if (p.RemoveExisting)
				{
					// First cache all contactids (unique ids)
					int idx = 0;
					// Ids are collected before any deletion, so removing records does not move the
					// cursor being read. A stop request can leave the tail of the array null.
					string[] contactIds = new string[_actDatabase.Contacts.Count];
					while (!_actDatabase.Contacts.EOF)
					{
						contactIds[idx++] = _actDatabase.Contacts.GetValue(1);
						_actDatabase.Contacts.MoveNext();

						if (StopProcessing)
						{
							break;
						}	
					}

					// Delete one by one, this is to insure the find buffer (order by) in act6c has the correct unique id
					for (int i=0; i<contactIds.Length; i++)
					{
						if (StopProcessing)
						{
							break;
						}
						
						if (_actDatabase.Contacts.Delete(contactIds[i]))
						{
							UpdateProcessing();
							deleted++;					
						}
					}

					// Close list
					_actDatabase.Contacts.Close();
				}

				// Open contacts
				_actDatabase.Contacts.Open(p.Group);

				// Define field mappings
				short[] fieldIds = _actDatabase.Contacts.GetFieldIds(actualSchema);
				Act6Write.FieldMapping[] mappings = new Act6Write.FieldMapping[fieldIds.Length];
				for (int i=0; i<fieldIds.Length; i++)
				{
					mappings[i].FieldId = fieldIds[i];
					// Mapping i pairs the i-th field id with the index in the source table of the
					// i-th matching column. This relies on GetFieldIds returning one id per
					// column, in column order. IndexOf gives -1 for a missing name.
					mappings[i].ColumnIndex = sourceData.Columns.IndexOf(actualSchema.Columns[i].Name);
				}

				// Check to see if the input has some ACT imported unique ids - this means the user
				// wants to update not insert
				bool updateMode = false;
				string strUniqueID = string.Empty;

				foreach(SchemaColumn column in actualSchema.Columns)
				{
					// A column named "uniqueid" in any case switches on update mode; the first
					// such column is used as the key.
					if(column.Name.ToLower() == "uniqueid")
					{
						strUniqueID = column.Name;
						updateMode = true;
						break;
					}
				}
				
				// Perform insertion/update
				bool success;		
				foreach (DataRow dr in sourceData.Rows)
				{
					// Check for halt
					if (StopProcessing)
					{
						break;
					}

					if (updateMode)
					{
						// First try an update, if contactid not found the proceed with insertion
						success = _actDatabase.Contacts.Update(dr[strUniqueID].ToString(), dr.ItemArray, mappings);
						if (success)
						{
							updated++;
						}
						else
						{
							success = _actDatabase.Contacts.Create(p.Group, dr.ItemArray, mappings);
							if (success)
							{
								inserted++;
							}
						}
					}
					else
					{
						success = _actDatabase.Contacts.Create(p.Group, dr.ItemArray, mappings);
						if (success)
						{
							inserted++;
						}
					}

					// Progress advances once for every row visited, whether or not the write
					// succeeded.
					UpdateProcessing();				
				}
			}
			catch(Exception ex) 
			{	
				rtn = false;
				ErrorDescription = ex.Message;
			}
			finally
			{
				EndProcessing();

				// Report result
				if (output != null)
				{
					// ObjectsProcessed comes from the base class and can differ from the sum of
					// the three counts, since failed rows still advance progress.
					output.WriteLine(ObjectsProcessed + " records Written. (" + deleted + " deleted, " + updated + " updated, " + inserted + " inserted)");
				}

				_actDatabase.Contacts.Close();
				_actDatabase.Close();
			}
				
			return (rtn);
		}
		#endregion

		#region Nested Structures

		/// <summary>
		/// Structure to map fields to be updated/inserted
		/// </summary>
		public struct FieldMapping
		{
			public int ColumnIndex;
			public short FieldId;
		}
		#endregion

		#region IAddIn Members

		public Guid AddInGuid
		{
			// This fixed Guid identifies the add-in and must stay the same for all versions.
			get { return(new Guid("{7B5761AB-0BD3-4869-BE10-C2BE3C519954}")); }				
		}

		public string AddInName
		{
			get { return("Write ACT! 6"); }
		}

		public string AddInDescription
		{
			get { return("Writes records to an ACT! 6 database."); }	
		}

		public string AddInAuthor
		{
			get { return("Vallerio Software Ltd."); }		
		}

		public string AddInVersion
		{

			get 
			{ 
				Version actualVersion = Assembly.GetExecutingAssembly().GetName().Version;
				return(actualVersion.Major.ToString() + "." + actualVersion.Minor.ToString()); 
			}
		}

		#endregion
	
		#region FunctionBase Overrides

		public override string HelpKeyword
		{
			get { return(@"Using_DB\UD_Write_ACT6.htm");}
		}

		#endregion

		#region Private Variables
		// Database object
		private Act6Database _actDatabase;

		// Icon
		private static int _iconIndex;
		#endregion
	}
}
