using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.Mapping
{
	/// <summary>
	/// A class that encompasses a table function that uses an import data format to
	/// inject data to the destination (which may involve a number of transformations).
	/// </summary>
	public abstract class ImportTableFunction : TableFunction
	{
		#region Initialisation...
		public ImportTableFunction() : base()
		{
		}

        /// <summary>
        /// Every import step reports the "Import" category unless a subclass overrides it again.
        /// </summary>
        public override string Category
        {
            get
            {
                return "Import";
            }
        }
		#endregion
	}
}
