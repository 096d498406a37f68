/*
 * Declares P/Invoke entry points and TAPI constant values for telephony on a Windows CE based
 * phone. The core line functions come from coredll. Cellular extensions and SIM access come from
 * cellcore, the SMS number lookup from sms.dll, and call log access from phone.dll.
 * FunctionClass.IsRoamingOn uses the call log functions together with CALLLOGSEEK_BEGINNING.
 */
using System;
using System.Runtime.InteropServices;

namespace MellaVio
{
    /// <summary>
    /// Only holds constants and static extern methods. Native handles are passed as IntPtr, and
    /// each must be released with its matching close, shutdown, deallocate or deinitialize call.
    /// </summary>
    unsafe class NativeTapi
    {
        // For lineInitializeEx
        public const int LINEINITIALIZEEXOPTION_USEHIDDENWINDOW = 0x00000001;
        /// <summary>
        /// The option values are bit flags that go in the lineInitializeEx parameter structure and
        /// say how line events are delivered.
        /// </summary>
        public const int LINEINITIALIZEEXOPTION_USEEVENT = 0x00000002;
        public const int LINE_CALLINFO = 0x00000001;
        /// <summary>
        /// The call state values are single bits, so a reported state can be tested with a bitwise
        /// AND against each of them.
        /// </summary>
        public const int LINE_CALLSTATE = 0x00000002;
        public const int LINECALLSTATE_CONNECTED = 0x00000100;
        public const int LINECALLSTATE_OFFERING = 0x00000002;
        public const int LINECALLSTATE_PROCEEDING = 0x00000200;
        public const int LINECALLSTATE_DISCONNECTED = 0x00004000;
        public const int LINECALLSTATE_BUSY = 0x00000040;
        public const int LINECALLSTATE_RINGBACK = 0x00000020;
        public const int LINECALLSTATE_IDLE = 0x00000001;
        public const int LINECALLINFOSTATE_CALLEDID = 0x00010000;
        public const int LINECALLINFOSTATE_CALLERID = 0x00008000;

        /// <summary>
        /// Digit modes for lineGenerateDigits and lineMonitorDigits; each is a separate bit.
        /// </summary>
        public const int LINEDIGITMODE_PULSE = 0x00000001;
        public const int LINEDIGITMODE_DTMF = 0x00000002;
        public const int LINEDIGITMODE_DTMFEND = 0x00000004;

        public const int LINEMEDIAMODE_INTERACTIVEVOICE = 0x00000004;
        public const int LINEMEDIAMODE_DATAMODEM = 0x00000010;
        public const int LINECALLSELECT_LINE = 0x00000001;

        /// <summary>
        /// Privilege values passed to lineOpen and lineSetCallPrivilege.
        /// </summary>
        public const int LINECALLPRIVILEGE_NONE = 0x00000001;
        public const int LINECALLPRIVILEGE_MONITOR = 0x00000002;
        public const int LINECALLPRIVILEGE_OWNER = 0x00000004;
        /// <summary>
        /// Seek modes for PhoneSeekCallLog.
        /// </summary>
        public const int CALLLOGSEEK_BEGINNING = 2;
        public const int CALLLOGSEEK_END = 4;
        public const int LINECALLCOMPLMODE_CALLBACK = 0x00000002;

        [DllImport("coredll", EntryPoint = "lineClose")]
        public static extern int lineClose(IntPtr hLine);

        /// <summary>
        /// Returns its result in a raw byte buffer, so the caller must size the buffer and read the
        /// layout itself.
        /// </summary>
        [DllImport("cellcore", EntryPoint = "lineGetGeneralInfo")]
        public static extern int lineGetGeneralInfo(IntPtr hLine, byte[] bytes);

        /// <summary>
        /// Returns the app handle and device count through out parameters. The version is passed
        /// both ways by ref, and the parameter structure is passed by ref so the native side can
        /// fill it.
        /// </summary>
        [DllImport("coredll", EntryPoint = "lineInitializeEx")]
        public static extern int lineInitializeEx(out IntPtr lpm_hLineApp, IntPtr hInstance, IntPtr lpfnCallback,
            string lpszFriendlyAppName, out int lpdwNumDevs, ref int lpdwAPIVersion, ref LINEINITIALIZEEXPARAMS lpLineInitializeExParams);

        [DllImport("coredll", EntryPoint = "lineNegotiateAPIVersion")]
        public static extern int lineNegotiateAPIVersion(IntPtr m_hLineApp, int dwDeviceID, int dwAPILowVersion,
            int dwAPIHighVersion, out int lpdwAPIVersion, out LINEEXTENSIONID lpExtensionID);

        /// <summary>
        /// The opened line handle comes back through lphLine. Media modes and privileges are bit
        /// values from the constants above.
        /// </summary>
        [DllImport("coredll", EntryPoint = "lineOpen")]
        public static extern int lineOpen(IntPtr m_hLineApp, int dwDeviceID, out IntPtr lphLine, int dwAPIVersion,
            int dwExtVersion, int dwCallbackInstance, int dwPrivileges, int dwMediaModes, IntPtr lpCallParams);

        [DllImport("coredll", EntryPoint = "lineShutdown")]
        public static extern int lineShutdown(IntPtr m_hLineApp);

        [DllImport("coredll", EntryPoint = "lineGenerateDigits")]
        public static extern int lineGenerateDigits(IntPtr hCall, int dwDigitMode, string lpszDigits, int dwDuration);

        [DllImport("coredll", EntryPoint = "lineMonitorDigits")]
        public static extern int lineMonitorDigits(IntPtr hCall, int dwDigitMode);

        /// <summary>
        /// On success, lphCall receives the new call's handle, which is later released with
        /// lineDeallocateCall.
        /// </summary>
        [DllImport("coredll", EntryPoint = "lineMakeCall")]
        public static extern int lineMakeCall(IntPtr hLine, out IntPtr lphCall, string lpszDestAddress,
            int dwCountryCode, IntPtr lpCallParams);

        [DllImport("coredll", EntryPoint = "lineDrop")]
        public static extern int lineDrop(IntPtr lphCall, string lpCallParams, int dwSize);

        /// <summary>
        /// The status structure is passed by ref so the native side can fill it.
        /// </summary>
        [DllImport("coredll", EntryPoint = "lineGetCallStatus")]
        public static extern int lineGetCallStatus(IntPtr lineGetCallStatus, ref LINECALLSTATUS lcs);

        [DllImport("coredll", EntryPoint = "lineSetCallPrivilege")]
        public static extern int lineSetCallPrivilege(IntPtr lphCall, int dwCallPrivilege);

        [DllImport("coredll", EntryPoint = "lineGetCallInfo")]
        public static extern int lineGetCallInfo(IntPtr lphCall, byte[] bytes);

        [DllImport("coredll", EntryPoint = "lineAnswer")]
        public static extern int lineAnswer(IntPtr lphCall, string lpCallParams, int dwSize);

        [DllImport("coredll", EntryPoint = "lineDeallocateCall")]
        public static extern int lineDeallocateCall(IntPtr lphCall);

        /// <summary>
        /// Writes the operator data into the supplied byte buffer.
        /// </summary>
        [DllImport("cellcore", EntryPoint = "lineGetCurrentOperator")]
        public static extern int lineGetCurrentOperator(IntPtr lphCall, byte[] buff);

        /// <summary>
        /// dwUSSDSize gives how many bytes of the buffer hold the message.
        /// </summary>
        [DllImport("cellcore", EntryPoint = "lineSendUSSD")]
        public static extern int lineSendUSSD(IntPtr hLine, byte[] bytes, int dwUSSDSize, int dwFlags);

        /// <summary>
        /// Takes a pointer to memory the caller allocates, which the native side fills.
        /// </summary>
        [DllImport("sms.dll", EntryPoint = "SmsGetPhoneNumber")]
        public static extern IntPtr SmsGetPhoneNumber(IntPtr psmsaAddress);

        /// <summary>
        /// Returns its status as an IntPtr. The SIM handle comes out through lphSim and is released
        /// with SimDeinitialize.
        /// </summary>
        [DllImport("cellcore.dll", EntryPoint = "SimInitialize")]
        public static extern IntPtr SimInitialize(IntPtr dwFlags, IntPtr lpfnCallBack, IntPtr dwParam, out IntPtr lphSim);

        [DllImport("cellcore.dll", EntryPoint = "SimDeinitialize")]
        public static extern IntPtr SimDeinitialize(IntPtr hSim);

        /// <summary>
        /// Sets ph to the log handle. IsRoamingOn checks ph for zero rather than the return value,
        /// and releases the handle with PhoneCloseCallLog.
        /// </summary>
        [DllImport("phone.dll", EntryPoint = "PhoneOpenCallLog")]
        public static extern int PhoneOpenCallLog(ref IntPtr ph);

        [DllImport("phone.dll", EntryPoint = "PhoneCloseCallLog")]
        public static extern int PhoneCloseCallLog(IntPtr h);

        [DllImport("phone.dll", EntryPoint = "PhoneGetCallLogEntry")]
        public static extern int PhoneGetCallLogEntry(IntPtr h, ref CALLLOGENTRY entry);

        /// <summary>
        /// seek takes a CALLLOGSEEK value, and iRecord is the offset from that point. piRecord
        /// receives the record index reached.
        /// </summary>
        [DllImport("phone.dll", EntryPoint = "PhoneSeekCallLog")]
        public static extern int PhoneSeekCallLog(IntPtr hdb, int seek, uint iRecord, ref uint piRecord);
    }
}
