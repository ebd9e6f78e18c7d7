/*
 * Writes the rows of its single input table into a SQL Server table, updating rows whose key
 * already exists and inserting the rest. Execute checks the settings in MSSqlWriteProperties,
 * reads the destination layout through GetSchema, keeps only the columns both sides share, and
 * runs prepared select, update and insert commands for each row inside one transaction.
 * ShowPropertyPage edits a copy of those settings, and the static constructor registers the icon
 * every instance shows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Vallerio.DataSlave.Common;
using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.MSSql
{
	/// <summary>
	/// Summary description for MSSqlWrite.
	/// </summary>
	public class MSSqlWrite : ExportTableFunction, IAddIn
	{
		#region Class Construction

		/// <summary>
		/// Set once by the static constructor and copied to each instance, so all instances share
		/// one IconCache entry.
		/// </summary>
		static int _iconIndex;     

		static MSSqlWrite()
		{     
			// The _xp.ico resource is used when IconCache reports XP or later; the same stream is
			// read three times for the 16, 32 and 48 pixel images.
			string resourceName = "Vallerio.DataSlave.TableFunctions.MSSql.mssql_write" + (Runtime.IconCache.IsXPorLater? "_xp.ico" : ".ico") ;
			Icon icon16 = new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName), 16, 16);
			Icon icon32 = new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName), 32, 32);
			Icon icon48 = new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName), 48, 48);
			_iconIndex = IconCache.AddIcons(icon16, icon32, icon48);
		}
		public MSSqlWrite()
		{
			// Function Properties
			Properties = new MSSqlWriteProperties();
			// One input parameters for this export object
			Inputs.Add(new FunctionInput("Records To Write", "Records to be written to the configured MS SQL Server Database.", true));

			IconIndex = _iconIndex;
			
		
		}
		#endregion

		#region IAddIn Members
		public Guid AddInGuid
		{
			get {return new Guid("{5865E257-3F0F-4800-BAC2-F276728E7373}");}
		}

		public string AddInName
		{
			get {return "Write MS SQL Server";}
		}

		public string AddInDescription
		{
			get {return "Writes records to a MS SQL Server data source.";}
		}

		public string AddInAuthor
		{
			get {return "Vallerio Software Ltd.";}
		}


		public string AddInVersion
		{
			get 
			{
				Version ver = Assembly.GetExecutingAssembly().GetName().Version;
			    return ver.Major + "." + ver.Minor;
			}
		}
		#endregion

		#region ExportTableFunction Members

		public override string HelpKeyword
		{
			get	{return @"Using_DB\UD_Write_SQL.htm";}
		}
		
		
		/// <summary>
		/// The wizard gets the input table, or null when none is connected, and edits a clone, so
		/// Cancel leaves Properties unchanged and only OK replaces them.
		/// </summary>
		protected override bool ShowPropertyPage()
		{
			bool result = false;
			DataTable dt = null;
			
			if ( Inputs[0].Value != null ) dt = Inputs[0].Value as DataTable;

			using (MSSqlWritePropertiesWizard propDialog = new MSSqlWritePropertiesWizard(dt))
			{
				propDialog.Text = Name + " Properties";
				propDialog.Properties = Properties.Clone();

				if (propDialog.ShowDialog() == DialogResult.OK)
				{
					this.Properties = propDialog.Properties as Properties;
					result = true;
				}
			}

			return result;
		}

		public override bool Execute(OutputStream output)
		{
			bool bRet = true;
			// Get the properties
			int inserted = 0;
			int updated = 0;
			int deleted = 0;
			MSSqlWriteProperties props	= Properties as MSSqlWriteProperties;

			SqlConnection	sqlConn = null;
			SqlTransaction	trans = null;
			SqlCommand identityInsertCmd = null;
		    
			// Each failed check sets ErrorDescription and returns false before any connection is
			// opened.
			try
			{
				// Check we have enough data to work with
				if (props.Server == string.Empty)	
				{
					ErrorDescription = "No server specified";	
					return false;
				}
				if (props.Database == string.Empty)	
				{
					ErrorDescription = "No database specified";	
					return false;
				}

				if (props.Table == "")	
				{
					ErrorDescription = "No destination Table specified";		
					return false;
				}
				if ( Inputs.Count < 1 )	// must have at least 1 input
				{
					ErrorDescription = "Inputs/Outputs are invalid";		
					return false;
				}

				// Get the data
				if ( Inputs[0].Value == null )
				{
					ErrorDescription = "No input records to write";		
					return false;
				}
				
				DataTable sourceRecords = Inputs[0].Value as DataTable;
			
				SchemaTable sourceSchema = DataHelper.CreateSchema(sourceRecords);
				SchemaTable destSchema = GetSchema();
				if(destSchema == null)
				{
					ErrorDescription = "Unable to open destination Table";		
					return false;
				}
				// Only columns present in both source and destination are written; when none
				// match, the reason goes to ErrorDescription but the method still returns true.
				SchemaTable useSchema = new SchemaTable(sourceSchema.Columns.MatchingColumns(destSchema.Columns, false));
				if (useSchema.Columns.Count == 0)
				{
					ErrorDescription = "No work to do. Source Columns do not map to destination Columns";		
					return true;
				}
				useSchema.TableName = props.Table;
				
				// check we have some keys if non defined... use destination
				if (useSchema.KeyColumns.Count == 0  &&  destSchema.KeyColumns.Count > 0)
				{
					// A source without key columns borrows the destination's keys, but only those
					// among the matched columns.
					foreach(SchemaColumn column in destSchema.KeyColumns)
					{
						if (useSchema.Columns.Contains(column.Name))
							useSchema.Columns[column.Name].IsKey = true;
					}
				}

				// Do the export
				sqlConn = new SqlConnection(Helper.GetConnectionString(props));
				sqlConn.Open();
				// IDENTITY_INSERT is switched on before the transaction starts; if it fails, a
				// note goes to output and the command is dropped so the finally block does not try
				// to switch it off.
				if(props.IdentityInserts)
				{
					identityInsertCmd = new SqlCommand("SET IDENTITY_INSERT " + DataHelper.BracketName(props.Table) + " ON", sqlConn);
					try
					{
						identityInsertCmd.ExecuteNonQuery();
					}
					catch
					{
						if (output != null) output.WriteLine("IDENTITY_INSERT command failed: Table does not have Identity column/s.");
						identityInsertCmd = null;
					}
				}
				trans = sqlConn.BeginTransaction();

				// Rows are deleted only in the first batch cycle, so later cycles add to what
				// earlier ones wrote; the delete runs in the transaction and is undone by a
				// rollback.
				if (props.RemoveExistingRows && Parent.BatchCycle == 1)
				{
					SqlCommand del = new SqlCommand("DELETE FROM " + DataHelper.BracketName(props.Table), sqlConn);
					del.Transaction = trans;
					deleted = del.ExecuteNonQuery();
				}

				// The commands are built once and reused for every row; their parameters are named
				// "@Param" plus the column ordinal, so a key at ordinal 2 is filled through
				// "@Param2".
				SqlCommand checkCmd = Helper.BuildSelectSQL(useSchema, false, sqlConn); // use keys as where
				checkCmd.Transaction = trans;
				checkCmd.CommandTimeout = props.CommandTimeout;
				SqlCommand insertCmd = Helper.BuildInsertSQL(useSchema, sqlConn);
				insertCmd.Transaction = trans;
				insertCmd.CommandTimeout = props.CommandTimeout;
				SqlCommand updateCmd = Helper.BuildUpdateSQL(useSchema, sqlConn);
				updateCmd.Transaction = trans;
				updateCmd.CommandTimeout = props.CommandTimeout;

				BeginProcessing(sourceRecords.Rows.Count);
				foreach (DataRow record in sourceRecords.Rows)
				{
					// A stop request leaves the loop, and the rows already written are still
					// committed.
					if (StopProcessing) break;

					bool update = false;
					if (useSchema.KeyColumns.Count > 0)  //  assume no keys = no updates
					{
						// Get the right existing row
						foreach(SchemaColumn key in useSchema.KeyColumns)
						{
							checkCmd.Parameters["@Param"+key.Ordinal].Value = record[key.Name];
						}
						// ExecuteScalar returns null when the key select finds no row, so null
						// means insert and anything else update; without key columns every row is
						// inserted.
						object o = checkCmd.ExecuteScalar();
						if (o != null) update = true;
					}

					if (update)
					{
						// execute update
						foreach(SchemaColumn column in useSchema.Columns)
						{
							updateCmd.Parameters["@Param" + column.Ordinal].Value = record[column.Name];
						}
						updateCmd.ExecuteNonQuery();
						updated++;
						UpdateProcessing();
					}
					else
					{
						// execute insert
						foreach(SchemaColumn column in useSchema.Columns)
						{
							insertCmd.Parameters["@Param" + column.Ordinal].Value = record[column.Name];
						}
						insertCmd.ExecuteNonQuery();
						inserted++;
						UpdateProcessing();
					}
				}
				trans.Commit();
			}
			catch (Exception e)
			{
				bRet = false;
				ErrorDescription = e.Message;
				// With RollbackOnError the whole batch, delete included, is undone and the
				// counters are zeroed for the summary; otherwise rows written before the error are
				// committed.
				if(trans != null)
				{
					if(props.RollbackOnError)
					{
						// reset counters
						trans.Rollback();
						ResetObjectsProcessed();
						updated = 0;
						inserted = 0;
						deleted = 0;
					}
					else
						trans.Commit();
				}
			}
			finally
			{
				// IDENTITY_INSERT is switched off on the same connection before it closes; errors
				// here are ignored so closing and the summary still happen.
				if (identityInsertCmd != null)
				{
					identityInsertCmd.CommandText = "SET IDENTITY_INSERT " + DataHelper.BracketName(props.Table) + " OFF";
					try
					{
						identityInsertCmd.ExecuteNonQuery();
					}
					catch{}
				}
				if(sqlConn != null)
				{
					if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close();
				}
				EndProcessing();
				if (output != null) output.WriteLine(ObjectsProcessed + " records Written. (" + deleted + " deleted, " + updated + " updated, " + inserted + " inserted)");
			}
			return bRet;
		}

			
		/// <summary>
		/// Builds the layout from preview records of the configured table; any failure yields null,
		/// which Execute reports as an unopenable table.
		/// </summary>
		public override SchemaTable GetSchema()
		{
			MSSqlWriteProperties props = Properties as MSSqlWriteProperties;
			SchemaTable destSchema = null;
			SqlConnection	sqlConn = null;
			try
			{
				sqlConn = new SqlConnection(Helper.GetConnectionString(props));
				SqlCommand sqlDataRead = Helper.BuildSelectCommand(props.Table, QueryType.Default, sqlConn, props.CommandTimeout);
				DataTable sampleRecords = Helper.GetPreviewRecords(sqlDataRead);
				destSchema = DataHelper.CreateSchema(sampleRecords);
			}
			catch (Exception){}
			finally
			{			
				if (sqlConn != null) sqlConn.Close();
			}
			return destSchema;
		}

	
		#endregion
	}
}
