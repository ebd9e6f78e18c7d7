using System.ComponentModel;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Specifies the type of the item.
	/// </summary>
	public enum StatementItemType
	{
		/// <summary>
		/// Only Command is described as raising a command event; Link is shown as link text.
		/// </summary>
		[Description("Static text")]
		Text = 0,
		[Description("Link text")]
		Link = 1,
		[Description("A link that generates a command event")]
		Command = 2
	}
}
