/*
 * Declares P/Invoke wrappers for the User32 calls that convert a point in place between a window's
 * client and screen coordinates.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace linefrac
{
	public class Interop
	{
		[DllImport("User32.dll")]
		public static extern bool ClientToScreen(
			IntPtr hwnd,
			ref Point p
			);

		[DllImport("User32.Dll")]
		public static extern bool ScreenToClient(
			IntPtr hwnd,
			ref Point p
			);
	}
}
