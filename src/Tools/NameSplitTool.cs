using System;
using System.Reflection;
using System.Windows.Forms;

using Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.NameSplit;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.Tools
{
	/// <summary>
	/// Add-in that opens the editor for the shared name definitions used by the name split. The
	/// attribute lists it without creating it, so definitions that cannot be written are reported
	/// when the tool is run.
	/// </summary>
	[Addin("Name Definitions Editor", "Provides a dialog that allows a user to administer name definitions as used by the name split function.", "Vallerio Software Ltd.", "2.1")]
	public class NameSplitTool : Tool, IAddIn
	{
		/// <summary>
		/// Throws when the definitions cannot be written, so the tool never opens an editor whose
		/// changes could not be saved.
		/// </summary>
		public NameSplitTool()
		{
			//on construction load Name Words from the data source
			NameWordManager.Load();
			if (!NameWordManager.IsWritable)
				throw new InvalidOperationException("Can not launch name definitions editor as user does not have write permission.");
		}

		#region Overrides


		public override string Name
		{
			get{return "Name Definitions Editor";}
		}

		public override string Description
		{
			get{return "Provides a dialog that allows a user to administer name definitions as used by the name split function.";}
		}

		public override int IconIndex
		{
			get{return (int)Icons.Edit;}
		}

		public override void Execute()
		{
			NameWordEditorDialog dlg = new NameWordEditorDialog();
			// OK saves the edited definitions. Any other result reloads them, which drops changes
			// the dialog made in memory.
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				NameWordManager.Save();
			}
			else
			{
				NameWordManager.Load();
			}
		}
		#endregion

		#region IAddIn Interface

		public Guid AddInGuid
		{
			// Fixed identity of the add-in. Changing it makes it a different add-in to the host.
			get{return new Guid("{A23170B6-1A68-4420-BF9E-49A1898353E6}");}
		}

		public string AddInName
		{
			get{return Name;}
		}

		public string AddInDescription
		{
			get{return Description;}
		}

		public string AddInAuthor
		{
			get{return "Vallerio Software Ltd.";}
		}

		public string AddInVersion
		{
			get{
				// Only the major and minor parts of the assembly version are reported.
				Version version = Assembly.GetExecutingAssembly().GetName().Version;
				return version.Major + "." + version.Minor;}
		}
		
		#endregion
			
	}
}
