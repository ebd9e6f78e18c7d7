using System;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// Kinds of Windows hook; only the mouse hook is used.
	/// </summary>
	internal enum HookType
	{
		WH_MOUSE = 7
	}

	/// <summary>
	/// A mouse message seen by MouseHook.
	/// </summary>
	internal class MouseHookEventArgs : EventArgs
	{
		public IntPtr Message;
		public MOUSEHOOKSTRUCT Data;

		public MouseHookEventArgs(IntPtr wParam, MOUSEHOOKSTRUCT data)
		{
			Message = wParam;
			Data = data;
		}
	}
}
