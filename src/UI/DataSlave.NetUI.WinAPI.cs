/*
 * Declares P/Invoke entry points into gdi32 for pens, object selection, raster-operation mode,
 * stock objects and rectangle drawing, and into User32 for SendMessage.
 */
using System;
using System.Runtime.InteropServices;

namespace Vallerio.DataSlave.UI
{
	/// <summary>
	/// Contains native Win32 Apis needed to provide similar functionality to the common 
	/// windows core controls.
	/// </summary>
	internal sealed class WinAPI
	{
		/// <summary>
		/// Message for SendMessage; a zero wParam stops a window from repainting and a nonzero one
		/// lets it repaint again.
		/// </summary>
		internal const int WM_SETREDRAW = 0x000B;
		internal enum PenStyles
		{
			/// <summary>
			/// Values follow the Win32 pen style numbering from 0 upward and are passed straight to
			/// CreatePen.
			/// </summary>
			PS_SOLID = 0,
			PS_DASH,
			PS_DOT,
			PS_DASHDOT,
			PS_DASHDOTDOT
		}
		[DllImport("gdi32.dll") ]
		internal static extern int SetROP2(IntPtr hdc, int enDrawMode);
		[DllImport("gdi32.dll") ]
		internal static extern IntPtr CreatePen(PenStyles enPenStyle, int nWidth,int crColor );
		[DllImport("gdi32.dll") ]
		internal static extern bool DeleteObject(IntPtr hObject);
		[DllImport("gdi32.dll") ]
		internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr hObject);
		[DllImport("gdi32.dll") ]
		internal static extern void Rectangle(IntPtr hdc, int X1, int Y1, int X2, int Y2);
		[DllImport("gdi32.dll")]
		internal static extern IntPtr GetStockObject(int brStyle);
		[DllImport("User32.dll") ]
		internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);
	}
}
