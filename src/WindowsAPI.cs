/*
 * Static P/Invoke declarations for aygshell.dll and coredll.dll. Each method calls the native
 * function directly with no wrapping, so failures show only in the return values.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MellaVio
{
	/// <summary>
	/// Shell and window entry points of the phone.
	/// </summary>
	class WindowsAPI
	{
		[DllImport("aygshell.dll")]
		public static extern int Vibrate(int cvn, IntPtr rgvn, uint fRepeat, uint dwTimeout);

		[DllImport("aygshell.dll")]
		public static extern int VibrateStop();

		[DllImport("coredll.dll")]
		public static extern IntPtr GetDesktopWindow();

		[DllImport("coredll.dll")]
		public static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);

		/// <summary>
		/// nMaxCount is the number of characters the StringBuilder can take, including the
		/// terminating null; the return value is the number of characters copied.
		/// </summary>
		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

		[DllImport("coredll.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("coredll.dll")]
		public static extern IntPtr SetActiveWindow(IntPtr hWnd);

		[DllImport("coredll.dll")]
		public static extern int GetUserDefaultUILanguage();

		[DllImport("coredll.dll")]
		public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);
	}
}
