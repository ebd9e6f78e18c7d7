using System;
using System.Runtime.InteropServices;

namespace Vallerio.DataSlave.UI.Controls
{
	#region struct [Win32 Structure Declaration] MOUSEHOOKSTRUCT

	/// <summary>
	/// MouseHookStruct is the structure used by the mouse hook.
	/// </summary>	
	[StructLayout(LayoutKind.Sequential),Serializable()]
	internal struct MOUSEHOOKSTRUCT 
	{
		/// <summary>
		/// PtrToStructure copies by position, so field order and sizes must follow the native
		/// MOUSEHOOKSTRUCT layout.
		/// </summary>
		public int		x; // x position of the cursor, in screen coordinates
		public int		y; // y position of the cursor, in screen coordinates
		public IntPtr	handle; // Window handle of the mouse event
		public int		wHitTestCode; 
		public int		dwExtraInfo;

		/// <summary>
		/// For trace output; lists every field with the type name.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} x={1},y={2},hWnd={3},wHitTestCode={4},dwExtraInfo={5}",
							typeof(MOUSEHOOKSTRUCT).FullName,x,y,handle,wHitTestCode,dwExtraInfo);
		}
	}

	#endregion struct [Win32 Structure Declaration] MOUSEHOOKSTRUCT

	/// <summary>
	/// There are two levels of Mouse hooks, the system level and thread level. System level hooks affect all thread of all 
	/// application while thread level hook only affect the thread in the calling application.
	/// 
	/// System-Wide hooks will degrade system performance. User should only install the hook when it required and remove it 
	/// anytime it not in use.
	/// </summary>
	internal class MouseHook: LocalWindowsHook
	{
		#region Event : MouseHook, for mouse hook event.

		/// <summary>
		/// MouseHookEvent event handler delegate declaration.
		/// </summary>
		public delegate void MouseHookEventHandler(object sender, ref MouseHookEventArgs e);
       
		/// <summary>
		/// The MouseHookEvent event, triggered when ever a mouse message is received.
		/// </summary>
		public event MouseHookEventHandler MouseHookEvent;

		#endregion Event : MouseHook, for mouse hook event.

		#region Constructor Declaration : MouseHook

		/// <summary>
		/// A constructor of MouseHook class.
		/// </summary>
		public MouseHook():base(HookType.WH_MOUSE)
		{
		}

		#endregion Constructor Declaration : MouseHook

		#region Method : OnHookInvoked, overridden from base class.

		/// <summary>
		/// Method OnHookInvoked, overridden from base class.
		/// This method translate the event args given by base class.
		/// 
		/// IN CASE YOU NOT FAMILIAR WITH MARSHAL, PTRTOSTRUCTURE METHOD
		/// 
		/// """
		/// The PtrToStructure method marshals data from an unmanaged block of memory to a managed object.
		/// This method is provided to marshal data from platform heap to managed code.
		/// 
		/// ptr
		/// [in] A pointer to an unmanaged block of memory.
		///
		/// structure
		/// [in] The Type of the object to which the data is copied. This object must be a formatted class.
		///
		/// returns
		/// A managed object containing the data pointed to by the ptr parameter.
		///
		/// * Remarks	The data from ptr is copied into a new instance of structure and this instance is returned.
		/// """
		/// 
		/// </summary>
		protected override void OnHookInvoked(ref HookEventArgs e)
		{
			// Marshall the data from callback.
			MOUSEHOOKSTRUCT mouseHookStruct=(MOUSEHOOKSTRUCT)
									Marshal.PtrToStructure(e.lParam,typeof(MOUSEHOOKSTRUCT));

			// Call the base event invoking method.
			MouseHookEventArgs eInfo=new MouseHookEventArgs(e.wParam,mouseHookStruct);
			// Subscribers get copies taken from lParam, and the base args are not touched, so
			// edits made here never reach the next hook. The base HookInvoked event is never
			// raised for a MouseHook, because this override does not call the base method.
			OnMouseHookEvent(ref eInfo);
		}

		#endregion Method : OnHookInvoked, override from base class.

		#region Method : OnMouseHookEvent, fire the MouseHookEvent

		/// <summary>
		/// OnMouseHookEvent method.
		/// 
		/// This call will trigger the MouseHookEvent event to be fired when ever a mouse event is caught by the hook.
		/// </summary>
		/// <param name="e">MouseHookEventArgs contains information about the mouse event.</param>
		protected virtual void OnMouseHookEvent(ref MouseHookEventArgs e)
		{
			// Without subscribers the event is skipped, but the message is still passed on by the
			// base hook.
			if (MouseHookEvent != null)
				MouseHookEvent(this, ref e);
		}

		#endregion Method : OnMouseHookEvent, fire the MouseHookEvent
	}
}
