namespace Vallerio.DataSlave.TableFunctions.XML
{
	/// <summary>
	/// Settings of an XML read; named only by Helper.ReadNextRecord and ReadLine, which nothing calls.
	/// </summary>
	public class XMLReadProperties
	{
	}
}
