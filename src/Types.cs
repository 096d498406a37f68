/*
 * Shared enums and native layouts. The managed enums are compared by value, as
 * SelectTypeConnectForm does with TypeConnection, so inserting or reordering members without
 * explicit values shifts their numbers. The TAPI-valued enums carry fixed constants. The structs
 * use sequential layout, so their field order and field sizes must keep matching the native
 * structures they are marshalled as.
 */
using System;
using System.Runtime.InteropServices;

namespace MellaVio
{
	public enum TypeMess { info, error, warning, quest }

	public enum TypeMakeCall { auto, can }

	/// <summary>
	/// none is the default value of a TypeConnection field; SelectTypeConnectForm shows it as DTMF
	/// and never stores it.
	/// </summary>
	public enum TypeConnection { none, dtmf, gprs, sms }

	public enum DTMFAction
	{
		none, register, makeCall, needBalance, addBalance, techSuppCall, needCost,
		dnAddQuery, dnViewQuery, dnRegister, dnDelete, needRedirect, dnChangeTarif, sendSMS
	}

	public enum GPRSAction { repeat, setting, changeType }

	public enum DNAction { none, delete, change }

	public enum Language { english, russian }

	public enum MyTypeForm { manageCall, persNumber, service }

	public enum MoveType { up, down, left, rigth }

	public enum FieldType { ANSWERED_TYPE, NOT_ANSWERED_TYPE }

	public enum PageName { GeneralPage, PersNumPage, ManagePage, ServicePage }

	public enum SelectAction
	{
		none, checkBalance, addBalance, makeCall, costCall, techSuppCall, info, changeEMail,
		helpManage, logFile, registerHand, tuningGPRS, contactTransform, recoveryLoginPassw,
		language, reportToEMail, sendSMS, aboutProgramm, sendEMail, helpService, pnCost, pnBuy,
		pnRefuse, pnList, pnRedirection, pnCostRedirect, pnChangePlan, pnHelp
	}

	// TAPI values, as in the headers (and NativeTapi's constants).
	public enum CALL_PRIVILEGE { MONITOR = 2, OWNER = 4 }

	public enum DIGIT_MODE { DIGITMODE_DTMF = 2 }

	public enum LINEINITIALIZEEXOPTION { USEHIDDENWINDOW = 1 }

	public enum TAPIRESULT { SUCCESS = 0 }

	public enum MEDIAMODE { INTERACTIVEVOICE = 4 }

	// SMS_ADDRESS_TYPE of sms.h.
	public enum AddressType { Unknown, International, National, NetworkSpecific, Subscriber, Alphanumeric, Abbreviated }

	/// <summary>
	/// Holds an address string with its AddressType; both fields are public and unchecked, so
	/// Address may be null.
	/// </summary>
	public class PhoneAddress
	{
		public AddressType AddressType;
		public string Address;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct LINEINITIALIZEEXPARAMS
	{
		/// <summary>
		/// As with other TAPI size-prefixed structures, dwTotalSize has to hold the struct's byte
		/// size before the struct is passed.
		/// </summary>
		public uint dwTotalSize;
		public uint dwNeededSize;
		public uint dwUsedSize;
		public uint dwOptions;
		public IntPtr hEvent;
		public uint dwCompletionKey;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct LINEEXTENSIONID
	{
		public uint dwExtensionID0;
		public uint dwExtensionID1;
		public uint dwExtensionID2;
		public uint dwExtensionID3;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct LINECALLSTATUS
	{
		public uint dwTotalSize;
		public uint dwNeededSize;
		public uint dwUsedSize;
		public uint dwCallState;
		public uint dwCallStateMode;
		public uint dwCallPrivilege;
		public uint dwCallFeatures;
		public uint dwDevSpecificSize;
		public uint dwDevSpecificOffset;
	}

	// FILETIMEs as two DWORDs each; the flags as one BOOL apiece.
	[StructLayout(LayoutKind.Sequential)]
	public struct CALLLOGENTRY
	{
		/// <summary>
		/// cbSize must hold the marshalled size of this struct before an entry is requested.
		/// </summary>
		public uint cbSize;
		public uint ftStartTimeLow;
		public uint ftStartTimeHigh;
		public uint ftEndTimeLow;
		public uint ftEndTimeHigh;
		public int iom;
		[MarshalAs(UnmanagedType.Bool)] public bool fOutgoing;
		[MarshalAs(UnmanagedType.Bool)] public bool fConnected;
		[MarshalAs(UnmanagedType.Bool)] public bool fEnded;
		[MarshalAs(UnmanagedType.Bool)] public bool fRoam;
		public int cidt;
		/// <summary>
		/// The text fields are raw pointers, so marshalling copies no strings; each string has to
		/// be read from its pointer separately.
		/// </summary>
		public IntPtr pszNumber;
		public IntPtr pszName;
		public IntPtr pszNameType;
		public IntPtr pszNote;
		public uint dwLogFlags;
	}

	// CONNMGR_CONNECTIONINFO.
	[StructLayout(LayoutKind.Sequential)]
	public struct ConnectionInfo
	{
		public uint cbSize;
		public uint dwParams;
		public uint dwFlags;
		public uint dwPriority;
		public int bExclusive;
		public int bDisabled;
		/// <summary>
		/// The Guid is laid out inline as 16 bytes between the two ints and hWnd.
		/// </summary>
		public Guid guidDestNet;
		public IntPtr hWnd;
		public uint uMsg;
		public uint lParam;
		public uint ulMaxCost;
		public uint ulMinRcvBw;
		public uint ulMaxConnLatency;
	}
}
