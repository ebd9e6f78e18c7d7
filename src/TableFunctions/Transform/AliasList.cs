using System.Collections.Specialized;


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
