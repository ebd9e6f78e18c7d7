/*
 * Internal enums classify a hooked mouse event's location and kind, and a delegate handles it.
 */
namespace Vallerio.DataSlave.UI.Controls
{
	#region Mouse Event Helper Enums
	internal enum MouseHookEventLocation
	{
		Client,
		NonClient
	}

	internal enum MouseHookEventType
	{
		MouseMove,
		MouseDown,
		MouseUp,
		MouseWheel,
		DblClick
	}
	#endregion

	#region Event Handler Delegates
	/// <summary>
	/// The arguments pass by ref, so a handler's changes to them reach the caller.
	/// </summary>
	internal delegate void MouseHookEventHandler(object sender, ref MouseHookEventArgs e);
	#endregion
}
