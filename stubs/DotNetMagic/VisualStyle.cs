// Stand-in for Crownwood DotNetMagic: the VisualStyle enum (names are parsed from user settings).
namespace Crownwood.DotNetMagic.Common
{
	public enum VisualStyle
	{
		Plain,
		Office2003,
		IDE2005,
		Office2007Black,
		Office2007Blue,
		Office2007Silver
	}
}
