/*
 * Holds the add-in name constant shared across this assembly.
 */
namespace Vallerio.DataSlave.DotNetScript
{
	abstract class Constants
	{
		internal const string ADDIN_NAME=".Net Script";
	}

}
