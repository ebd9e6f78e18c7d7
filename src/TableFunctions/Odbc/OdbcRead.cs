/*
 * Reads rows from an ODBC data source in batches and hands each batch out as a DataTable on the
 * single output. The first BatchExecute call opens the connection, builds the select command,
 * captures an empty schema table and starts a reader. These are kept in fields, so later calls
 * resume from the same reader. Each call fills a clone of the schema until the batch size is
 * reached, a stop is requested or the reader runs out. BatchEnd closes and clears those fields,
 * and Execute runs the whole query as one unbounded batch between BatchStart and BatchEnd.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Reflection;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;
using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.UI;

namespace Vallerio.DataSlave.TableFunctions.Odbc
{
	public class OdbcRead : BatchImportTableFunction, IAddIn
	{
		#region static

		private static int _iconIndex;

		/// <summary>
		/// Loads the same embedded icon resource three times, at 16, 32 and 48 pixels, picking the
		/// _xp variant when IconCache reports XP or later. The icons are registered once, and every
		/// instance shares the resulting index.
		/// </summary>
		static OdbcRead()
		{
			string resourceName = "Vallerio.DataSlave.TableFunctions.Odbc.odbc_read"
				+ (IconCache.IsXPorLater ? "_xp.ico" : ".ico");

			Icon icon16 = new Icon(Assembly.GetExecutingAssembly()
				.GetManifestResourceStream(resourceName), 16, 16);

			Icon icon32 = new Icon(Assembly.GetExecutingAssembly()
				.GetManifestResourceStream(resourceName), 32, 32);

			Icon icon48 = new Icon(Assembly.GetExecutingAssembly()
				.GetManifestResourceStream(resourceName), 48, 48);

			_iconIndex = IconCache.AddIcons(icon16, icon32, icon48);
		}

		#endregion

		#region private fields

		private DataTable				_tableSchema;
		private OdbcCommand				_cmdSelect;
		private OdbcDataReader			_reader;
		private OdbcConnection			_connection;

		#endregion

		#region IAddIn

		public Guid AddInGuid
		{
			get
			{
				return new Guid("{1EF3EADE-6976-48f9-8AD1-6EB977FC29A0}");
			}
		}

		public string AddInName
		{
			get
			{
				return "Read ODBC";
			}
		}

		public string AddInDescription
		{
			get
			{
				return "Reads records from an ODBC data source.";
			}
		}

		public string AddInAuthor
		{
			get
			{
				return "Vallerio Software Ltd.";
			}
		}

		public string AddInVersion
		{
			get
			{
				Version version = Assembly.GetExecutingAssembly().GetName().Version;
				return version.Major + "." + version.Minor;
			}
		}

		public override string  HelpKeyword
		{
			get
			{
				return "Using_DB\\UD_Read_ODBC.htm";
			}
		}

		#endregion

		#region constructors

		public OdbcRead()
		{
			Properties = new OdbcReadProperties();
			
			Outputs.Add(new FunctionOutput("Records Read", "Records successfully read from the configured ODBC data source."));

			IconIndex = _iconIndex;
		}

		#endregion

		#region methods

		protected override bool ShowPropertyPage()
		{	
			bool result = false;

			OdbcReadPropertiesWizard dlg = new OdbcReadPropertiesWizard();

			dlg.Text = Name + " Properties";
			// The wizard edits a clone, so cancelling leaves the current Properties untouched;
			// only OK replaces them.
			dlg.Properties = Properties.Clone();

			if( dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK )
			{
				Properties = dlg.Properties as Properties;
				result = true;
			}
			dlg.Dispose();

			return result;
		}

		public override bool Execute(OutputStream output)
		{
			BatchStart( output );

			// A batch size of 0 removes the row limit in the read loop, so the whole result set
			// lands in one table.
			bool ok = BatchExecute( 0, output );

			BatchEnd( output );
			
			return ok;
		}
		
		public override bool BatchExecute(int batchSize, OutputStream output)
		{
			bool			result = true;
			OdbcReadProperties	props = Properties as OdbcReadProperties;
			
			try
			{			
				#region basic validation

				if( props.DSN == string.Empty )
				{
					ErrorDescription = "No data source name (DSN) specified";
					return false;
				}

				if( Outputs.Count < 1 )
				{
					ErrorDescription = "Inputs/Outputs are invalid";
					return false;
				}
				#endregion

				#region initialization (runs once only)

				// If already defined then don't do it again
				if( null == _reader )
				{
					_connection = new OdbcConnection( Helper.GetConnectionString( props ) );
					_connection.Open();

					_cmdSelect = Helper.BuildSelectCommand( props.Query, props.QueryType, _connection );

					// Get the table schema
					_tableSchema = Helper.CreateDataTable( _cmdSelect, "RecordsRead" );

					// Get all the records
					_reader = _cmdSelect.ExecuteReader();
				
					// Inform the main thread that we're beginning processing
					BeginProcessing( 0 );
				}

				#endregion

				#region execution (runs every batch)

				// Clone the table schema
				DataTable dt = _tableSchema.Clone();

				// Loop thru records until batch limits reached, stop processing requested, or EOF
				object[] rowValues = new object[ _reader.FieldCount ];
				// BeginLoadData suspends constraint checking while rows are loaded, so violations
				// only surface at EndLoadData. That is why EndLoadData has its own try block.
				dt.BeginLoadData();

				// Inform the main thread that we're started, must be called after stop flags are reset!
				OnExecutionStarted( 0 );
				
				// With batchSize 100 the loop stops after 100 rows. When Read returns false first,
				// BatchDataExhausted is set to flag that the data has run out.
				while( ( batchSize == 0 || dt.Rows.Count < batchSize ) &&
					StopProcessing == false )
				{
					if( false == _reader.Read() )
					{
						BatchDataExhausted = true;
						break;
					}

					// Load the record values
					_reader.GetValues( rowValues );

					// Load into the table's new row
					dt.LoadDataRow( rowValues, true );

					// Inform the main thread that we're still active
					UpdateProcessing();
				}

				#region EndLoadData() and handle errors

				try
				{
					// End the load
					dt.EndLoadData();
				}
				catch( ConstraintException )
				{
					// A ConstraintException occured, which means that one or more columns
					// contained unique constraints and a unique constraint test failed.
					// Collect the errors and write them to the output stream.

					if( output != null )
					{
						foreach( DataRow errorRow in dt.Rows )
						{
							if( errorRow.HasErrors == true )
							{
								output.WriteLine( DataHelper.FormatRowError( errorRow ) );
							}
						}
					}
				}
				catch( Exception ex )
				{
					if( output != null )
					{
						output.WriteLine( "Warning: " + ex.Message.Replace( "\r\n", " " ) );
					}
				}

				#endregion
				
				// The table is assigned even when EndLoadData failed, so rows carrying errors
				// still reach the output.
				Outputs[ 0 ].Value = dt;

				#endregion
			}
			catch( Exception ex )
			{
				// Line breaks are flattened to keep the message on one line; the finally block
				// still reports the count.
				result = false;
				ErrorDescription = ex.Message.Replace( "\r\n", " " );
			}
			finally
			{
				BatchRecordsRead = ObjectsProcessed;
				
				if( output != null )
				{
					if( batchSize == 0 )
					{
						output.WriteLine( ObjectsProcessed + " records read." );
					}
					else
					{
						// The remainder turns ObjectsProcessed into this batch's count. With
						// batchSize 100, 250 prints 50, and 200 prints 100 because a zero
						// remainder means a full batch.
						output.WriteLine( ( ObjectsProcessed % batchSize == 0 ? batchSize : ObjectsProcessed % batchSize ) + " records read." );
					}
				}
			}

			return result;
		}
		
		public override int BatchEnd(OutputStream output)
		{
			base.BatchEnd(output);

			// Inform the UI that we're done
			EndProcessing();

			// Each resource is released and its field set to null, so the next BatchExecute sees a
			// null reader and opens a fresh connection.
			if( _reader != null )
			{
				_reader.Close();
				_reader = null;
			}
			if( _cmdSelect != null )
			{
				_cmdSelect.Cancel();
				_cmdSelect = null;
			}
			if( _connection != null )
			{
				_connection.Close();
				_connection = null;
			}

			return BatchRecordsRead;
		}

		#endregion
	}
}
