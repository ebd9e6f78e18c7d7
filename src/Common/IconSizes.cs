namespace Vallerio.DataSlave.Common
{
	/// <summary>
	/// Icon sizes in pixels, so a size can be used directly in layout arithmetic.
	/// </summary>
	public enum IconSizes
	{
		Small = 16,
		Medium = 32,
		Large = 48,
		Size32x32 = 32,
		DEFAULT_ICON_SIZE = Small
	}
}
