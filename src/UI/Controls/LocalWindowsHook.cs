using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// LocalWindowsHook allows you to intercept events in the current thread.
	/// </summary>
	internal abstract class LocalWindowsHook:IDisposable
	{
		#region Delegate : HookProc, for hook procedure definition.

		/// <summary>
		/// Hook Procedure definition.
		/// This procdure is the call back function for the local windows hook.
		/// </summary>
		public delegate int HookProc(int code,IntPtr wParam,IntPtr lParam);

		#endregion Delegate : HookProc, for hook procedure definition.

		#region Function : Win32 Hook Call
		
		[DllImport("user32.dll")]
		public static extern IntPtr SetWindowsHookEx(
			HookType code, 
			HookProc func, 
			IntPtr hInstance, 
			int threadID);  

		[DllImport("user32.dll")]  
		public static extern int UnhookWindowsHookEx(IntPtr hhook);  

		[DllImport("user32.dll")]  
		protected static extern int CallNextHookEx(
			IntPtr hhook, 
			int code, 
			IntPtr wParam, 
			IntPtr lParam);  

		#endregion Function : Win32 Hook Call

		#region Event : HookInvoked, for hooked events.

		/// <summary>
		/// HookInvoked event handler delegate declaration.
		/// </summary>
		public delegate void HookInvokedEventHandler(object sender, ref HookEventArgs e);

		/// <summary>
		/// The HookInvoked event, triggered when ever a hound message is received.
		/// </summary>
		public event HookInvokedEventHandler HookInvoked;

		/// <summary>
		/// The method is invoked when an event messages is received. 
		/// It trigger the actual event to invoke.
		/// </summary>
		/// <param name="e">Contains information on the event messages.</param>
		protected virtual void OnHookInvoked(ref HookEventArgs e)
		{
			// With no subscribers nothing is raised, but CoreHookProc still chains to the next
			// hook.
			if (HookInvoked != null)
				HookInvoked(this, ref e);
		}

		#endregion Event : HookInvoked, for hooked events.

		#region Contructor Declaration

		/// <summary>
		/// A constructor of LocalWindowsHooks class.
		/// </summary>
		/// <param name="hookType">Type of the Hook.</param>
		public LocalWindowsHook(HookType hookType)
		{
			this.HookType=hookType;
			// The delegate is kept in a field because native code holds only a function pointer to
			// it; if the delegate were collected while installed, the callback would target freed
			// memory.
			this.FilterFunc=new HookProc(this.CoreHookProc);
		}

		#endregion Contructor Declaration

		#region Protected local variable

		protected HookProc	FilterFunc=null;
		protected IntPtr	HookHandle=IntPtr.Zero;
		protected HookType	HookType;

		#endregion Protected local variable
			
		#region CoreHookProc, a method to pass in hook procedure to Win32 SetWindowHookEx

		/// <summary>
		/// The CoreHookProc Method. This method is the hook callback method of all the hooks.
		/// 
		/// MSDN on hook callback method.
		/// 
		/// The HookProc hook procedure is an application-defined or library-defined callback function used with the SetWindowsHookEx function. The HOOKPROC type defines a pointer to this callback function. HookProc is a placeholder for the application-defined or library-defined function name.
		///
		/// LRESULT CALLBACK HookProc(int nCode, WPARAM wParam,LPARAM lParam);
		///
		///	Parameters
		///
		/// nCode
		/// [in] Specifies whether the hook procedure must process the message. If nCode is HC_ACTION, the hook procedure must process the message. If nCode is less than zero, the hook procedure must pass the message to the CallNextHookEx function without further processing and must return the value returned by CallNextHookEx.
		/// 
		/// wParam
		/// [in] Specifies whether the message was sent by the current process. If the message was sent by the current process, it is nonzero; otherwise, it is NULL.
		///
		/// lParam
		/// [in] Pointer to an MSG structure that contains the message.
		///
		/// Return Values
		/// If nCode is less than zero, the hook procedure must return the value returned by CallNextHookEx.
		/// If nCode is greater than or equal to zero, it is highly recommended that you call CallNextHookEx and return the value it returns; otherwise, other applications that have installed WH_GETMESSAGE hooks will not receive hook notifications and may behave incorrectly as a result. If the hook procedure does not call CallNextHookEx, the return value should be zero. 
		/// 
		/// </summary>
		/// <param name="nCode">Specifies whether the hook procedure must process the message.</param>
		/// <param name="wParam">Specifies whether the message was sent by the current process.</param>
		/// <param name="lParam">Pointer to an MSG structure that contains the message.</param>
		/// <returns>The value returned by CallNextHookEx.</returns>
		private int CoreHookProc(int nCode,IntPtr wParam,IntPtr lParam)
		{
			// A negative code must go straight to the next hook with no processing, and its result
			// returned unchanged.
			if (nCode<0)
				return CallNextHookEx(HookHandle,nCode,wParam,lParam);

			// Let's setup the hook event args information.
			HookEventArgs e=new HookEventArgs();

			// These fields are read back after the handlers run, so a handler that edits them
			// changes what the next hook receives.
			e.HookCode	=nCode;
			e.wParam	=wParam;
			e.lParam	=lParam;

			// We have got the information now invoke the main hook method.
			OnHookInvoked(ref e);

			// And call the next hook.
			return CallNextHookEx(HookHandle,e.HookCode,e.wParam,e.lParam);
		}
		
		#endregion CoreHookProc, a method to pass in hook procedure to Win32 SetWindowHookEx

		#region Install/Uninstall Method

		/// <summary>
		/// The Install method. This method installs the Win32 windows hook.
		/// </summary>
		public void Install()
		{
			// A zero module handle with a thread id makes this a thread-local hook on the calling
			// thread. Install must run on the thread whose messages are wanted, and the native
			// thread id is required here, not the managed one.
			HookHandle=SetWindowsHookEx(this.HookType,FilterFunc,IntPtr.Zero,AppDomain.GetCurrentThreadId());
			// Trace.Assert only reports a failure. HookHandle then stays zero, and Uninstall skips
			// the unhook.
			Trace.Assert(!HookHandle.Equals(IntPtr.Zero),"Failed to install hook!");
		}

		/// <summary>
		/// The Uninstall method. This method uninstalls the Win32 windows hook.
		/// </summary>
		public void Uninstall()
		{
			if (HookHandle!=IntPtr.Zero)
				UnhookWindowsHookEx(HookHandle);

			// Clearing the handle makes a second Uninstall do nothing.
			HookHandle=IntPtr.Zero;
		}

		#endregion Install/Uninstall Method

		#region IDisposable Members

		/// <summary>
		/// Runs only when Dispose was never called. It unhooks so the native side stops calling
		/// into this object.
		/// </summary>
		~LocalWindowsHook()
		{
			if (!disposed)
				Uninstall();
		}

		private bool disposed = false;
 
		public void Dispose()
		{
			if (!disposed)
			{
				Uninstall();
				disposed = true;
				// After unhooking, the finalizer has nothing left to do.
				GC.SuppressFinalize(this);
			}
		}

		#endregion IDisposable Members

	}
}
