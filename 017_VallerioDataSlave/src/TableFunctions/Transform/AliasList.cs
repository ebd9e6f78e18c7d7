using System.Collections.Specialized;

using Vallerio.DataSlave.Configuration.ComponentModel;
using RB = Vallerio.DataSlave.Resources.RuntimeStrings.RuntimeStrings;

namespace Vallerio.DataSlave.TableFunctions.Transform
{
	/// <summary>
	/// AliasList encapsulates a list of strings.
	/// </summary>
	public class AliasList : StringCollection
	{
		//
		// Construction
		//

		/// <summary>Constructs an empty alias list</summary>
		public AliasList() : base() {}

	}
}
