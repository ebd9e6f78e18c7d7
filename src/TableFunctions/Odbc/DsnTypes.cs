/*
 * Names three kinds of DSN: system, user and file, numbered 0 to 2 in declaration order.
 */
namespace Vallerio.DataSlave.TableFunctions.Odbc
{
	public enum DsnTypes
	{
		SystemDSN,
		UserDSN,
		FileDSN
	}
}
