using System;
using System.Windows.Forms;
using System.ComponentModel;

using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.Abbreviate;

namespace Vallerio.DataSlave.Tools
{
	/// <summary>
	/// Tool that opens the abbreviation editor dialog. The attribute lists it without creating it,
	/// so a library that cannot be written is reported when the tool is run.
	/// </summary>
	[Addin("Abbreviation Editor", "Provides a dialog that allows a user to administer abbreviation groups and individual abbreviations.", "Vallerio Software Ltd.", "2.1")]
	public class AbbreviateTool : Vallerio.DataSlave.Mapping.Tool, IAddIn
	{
		#region IAddin Properties
		public Guid AddInGuid
		{
			get
			{
				// This GUID identifies the add-in and must stay constant across builds.
				return new Guid("{0B93D70F-A475-4f0c-9AAB-C408AED3AE4B}");
			}
		}

		public string AddInName
		{
			get
			{
				return this.Name;
			}
		}

		public string AddInDescription
		{
			get
			{
				return this.Description;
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
				// Grab version.
				Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

				return ver.Major + "." + ver.Minor;
			}
		}
		#endregion
		#region Construction
		/// <summary>
		/// Initializes a new instance of the <see cref="AbbreviateTool"/> class.
		/// </summary>
		public AbbreviateTool():base()
		{
			// Load the contents of the abbreviation group library.
			AbbreviationManager.Load();

			// Loading happens first so IsWritable reflects the current library; a read-only
			// library aborts construction, and the tool is never created.
			if (!AbbreviationManager.IsWritable) {
				throw new InvalidOperationException ("Can not launch abbreviation editor as user does not have write permission.");
			}
		}
		#endregion
		#region Overriden Properties

		/// <summary>
		/// Gets the Name property of the tool.
		/// </summary>
		public override string Name
		{
			get
			{
				return "Abbreviation Editor";
			}
		}

		/// <summary>
		/// Gets the Description property of the tool.
		/// </summary>
		public override string Description 
		{
			get
			{
				return "Provides a dialog that allows a user to administer abbreviation groups and individual abbreviations.";
			}
		}

		/// <summary>
		/// The index of this tool in the icon collection
		/// </summary>
		public override int IconIndex
		{
			get
			{
				return (int)Icons.Edit;
			}
		}
		#endregion
		#region Override Methods

		/// <summary>
		/// Executes the tool.
		/// </summary>
		public override void Execute()  
		{
			// The dialog edits the shared AbbreviationManager contents directly, so the outcome
			// decides whether those edits persist.
			AbbreviationEditorDialog dlg = new AbbreviationEditorDialog();

			// Any result other than OK, including closing the window, is treated as cancel and
			// discards edits.
			if (dlg.ShowDialog() == DialogResult.OK) {
				// Save the Abbreviation group to disk
				AbbreviationManager.Save();
			} else { // Cancel
				// Must reload the manager in case any changes were made.
				AbbreviationManager.Load();
			}
		}

		#endregion
	}
}
