using System;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// HookEventArgs contain the event information for hook events.
	/// </summary>
	internal class HookEventArgs : System.EventArgs
	{
		/// <summary>
		/// Handlers get these by ref, and the base hook forwards any changed values.
		/// </summary>
		public int		HookCode;	// Hook code
		public IntPtr	wParam;	// WPARAM argument
		public IntPtr	lParam;	// LPARAM argument		
	}
}
