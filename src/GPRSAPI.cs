/*
 * Declares the native Windows CE calls for opening a cellular connection through Connection
 * Manager and for exchanging HTTP over WinInet. The wininet.dll functions take Unicode strings and
 * record the Win32 error, so callers can read it with Marshal.GetLastWin32Error. Handles from the
 * WinInet functions are released with InternetCloseHandle, and Connection Manager connections are
 * returned through ConnMgrReleaseConnection.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MellaVio
{
	/// <summary>
	/// WinInet and Connection Manager entry points used by GPRSConnectionClass.
	/// </summary>
	class GPRSAPI
	{
		[DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr InternetOpen(string lpszAgent, int dwAccessType, string lpszProxyName,
			string lpszProxyBypass, int dwFlags);

		[DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr InternetConnect(IntPtr hInternet, string lpszServerName, int nServerPort,
			string lpszUserName, string lpszPassword, uint dwService, uint dwFlags, uint dwContext);

		[DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr HttpOpenRequest(IntPtr hConnect, string lpszVerb, string lpszObjectName,
			string lpszVersion, string lpszReferer, string lplpszAcceptTypes, uint dwFlags, uint dwContext);

		[DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool HttpSendRequest(IntPtr hRequest, string lpszHeaders, int dwHeadersLength,
			string lpOptional, int dwOptionalLength);

		/// <summary>
		/// Fills lpBuffer with up to dwNumberOfBytesToRead bytes and reports the count through
		/// lpdwNumberOfBytesRead. A true result with zero bytes read marks the end of the response.
		/// </summary>
		[DllImport("wininet.dll", SetLastError = true)]
		public static extern bool InternetReadFile(IntPtr hFile, byte[] lpBuffer, int dwNumberOfBytesToRead,
			out int lpdwNumberOfBytesRead);

		[DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool InternetGetLastResponseInfo(out int lpdwError, StringBuilder lpszBuffer,
			ref int lpdwBufferLength);

		[DllImport("wininet.dll", SetLastError = true)]
		public static extern bool InternetCloseHandle(IntPtr hInternet);

		[DllImport("cellcore.dll")]
		public static extern IntPtr ConnMgrApiReadyEvent();

		[DllImport("cellcore.dll", CharSet = CharSet.Unicode)]
		public static extern int ConnMgrMapURL(string pwszURL, ref Guid pguid, IntPtr pdwIndex);

		/// <summary>
		/// Blocks for up to dwTimeout milliseconds. The connection handle and status come back
		/// through the ref arguments, and the return value is an HRESULT.
		/// </summary>
		[DllImport("cellcore.dll")]
		public static extern int ConnMgrEstablishConnectionSync(ref ConnectionInfo pConnInfo, ref IntPtr phConnection,
			uint dwTimeout, ref uint pdwStatus);

		/// <summary>
		/// A nonzero bCache lets Connection Manager keep the connection for reuse; zero asks for it
		/// to be dropped.
		/// </summary>
		[DllImport("cellcore.dll")]
		public static extern int ConnMgrReleaseConnection(IntPtr hConnection, int bCache);

		[DllImport("coredll.dll", SetLastError = true)]
		public static extern bool CloseHandle(IntPtr hObject);
	}
}
