/*
 * Sends service requests over GPRS and turns the server's reply into a table of key/value pairs.
 * SendGPRS waits for Connection Manager to be ready and calls Send. If Send returns null, SendGPRS
 * calls Setup, which opens a Connection Manager connection, stores its handle in connections and
 * checks it with a balance query, then sends again. Send walks WinInet from open, connect and
 * request through a send on a worker thread, then one read and the parse. Send and its worker
 * share the hRequest and sendResult fields. A timer separately sends a UDP packet every five
 * minutes while the form is in GPRS mode.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using System.Threading ;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Sockets;

namespace MellaVio
{
    /// <summary>
    /// Sends requests to the service over GPRS through WinInet and reads the reply's key=value
    /// lines. Connection Manager handles are kept in connections, keyed by the URL built in Setup.
    /// </summary>
    public  class GPRSConnectionClass 
    {

        /// <summary>
        /// These are Win32 values passed to Connection Manager and WinInet; S_OK is the success
        /// code that Setup compares ConnMgrMapURL and ConnMgrEstablishConnectionSync results
        /// against.
        /// </summary>
        const int S_OK = 0;
        const uint CONNMGR_PARAM_GUIDDESTNET = 0x00000001;
        const uint CONNMGR_FLAG_PROXY_HTTP = 0x00000001;
        const uint CONNMGR_PRIORITY_USERINTERACTIVE = 0x00008000;
        const uint INFINITE = 0xffffffff;
        /// <summary>
        /// Setup accepts a connection only when the status written back by
        /// ConnMgrEstablishConnectionSync equals this value.
        /// </summary>
        const uint CONNMGR_STATUS_CONNECTED = 16;
        const uint INTERNET_FLAG_SECURE = 0x00800000;
        const uint INTERNET_SERVICE_HTTP = 3;
        const uint INTERNET_FLAG_IGNORE_CERT_CN_INVALID = 0x00001000;
        const uint INTERNET_OPTION_SECURITY_FLAGS = 31;
        const int SECURITY_FLAG_IGNORE_CERT_CN_INVALID = 0x00001000;
        const int SECURITY_FLAG_IGNORE_CERT_DATE_INVALID = 0x00002000;
        const int SECURITY_FLAG_IGNORE_UNKNOWN_CA = 0x00000100;
        const uint INTERNET_FLAG_IGNORE_CERT_DATE_INVALID = 0x00002000;

        const uint INTERNET_STATE_CONNECTED = 0x0001;

        Form1 form1;
        FunctionClass funClass;
        string protocol;
        /// <summary>
        /// Send sets this before it starts the SendRequest thread, which reads it, so two Send
        /// calls must not overlap or the worker could send the wrong request.
        /// </summary>
        IntPtr hRequest;
        /// <summary>
        /// The value "" means pending, and "OK" or "Error" is the worker's outcome; Send clears it
        /// before each start.
        /// </summary>
        string sendResult;

        Hashtable connections = new Hashtable();
        /// <summary>
        /// Both addresses come from app settings with built-in fallbacks; ipHost is used for HTTP
        /// and the Setup URL, and ip only for the UDP test packet.
        /// </summary>
        string ipHost = System.Configuration.ConfigurationManager.AppSettings["ipHost"] ?? "service.example"; 
        string ip = System.Configuration.ConfigurationManager.AppSettings["ip"] ?? "203.0.113.10";
        int port = 80;
        public GPRSConnectionClass(Form1 f1){
            form1 = f1;
            // form1.funClass must already be assigned, because its current value is copied here.
            funClass = form1.funClass;
            
            if (port == 80)
            {
               protocol = "http://";
            }
            else
            {
               protocol = "https://";
            }

            // A Windows Forms timer raises Tick on the UI thread, and 300000 ms is five minutes
            // between test packets.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Tick += new EventHandler(TestConnect);
            timer.Interval = 300000;
            timer.Enabled = true;

        }
        /// <summary>
        /// Отправляем тестовый UDP-пакет на сервер
        /// </summary>
        private void TestConnect(object sender, EventArgs e)
        {
            // The packet goes out only in GPRS mode; socket errors are logged and not rethrown, so
            // the timer keeps running.
            if (form1.typeConnect == TypeConnection.gprs)
            {
                try
                {
                    byte[] data = System.Text.Encoding.ASCII.GetBytes("1");
                    // The packet goes to the address set in ip, not to ipHost, and no reply is
                    // read.
                    IPEndPoint ep = new IPEndPoint(IPAddress.Parse(ip), 11000);
                    Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    sock.SendTo(data, ep);
                    sock.Close();
                }
                catch (Exception ex)
                {
                    form1.WriteToLog("Вылетели при отсылке тестового запроса:\n" + ex.Message);
                }
            }

        }

        /// <summary>
        /// Builds the path and query. For example, makeCall with DTMF "123#", number "5550100" and
        /// login "" gives
        /// "/travel.php?v_service=call&amp;v_dtmf=123&amp;v_phone=5550100&amp;v_code=unknown".
        /// Values are not escaped here; Send escapes the whole string.
        /// </summary>
        private string CreateQuery(DTMFAction curAction, string OwnNumber, string login)
        {
            string query = "/travel.php?";
            
            if (curAction == DTMFAction.makeCall || curAction == DTMFAction.techSuppCall) //звонок делаем
            {
                query += "v_service=call";
            }
            else
            {
                query += "v_service=query";
            }
            string DTMF = form1.CreateOutputMessage(curAction);
            // CreateOutputMessage must return a non-empty string, because its last character is
            // read without a check; only one trailing '#' is removed.
            if (DTMF[DTMF.Length - 1] == '#')
            {
                DTMF = DTMF.Substring(0, DTMF.Length - 1);
            }

            query += "&v_dtmf=" + DTMF + "&v_phone=" + OwnNumber + "&v_code=";
            // Only an empty login becomes "unknown"; a null login is concatenated as nothing and
            // leaves v_code empty.
            if (login == "")
            {
                query += "unknown";
            }
            else
            {
                query += login;
            }
            
            return query;
        }
        /// <summary>
        /// This runs on a worker thread and sets sendResult to "OK" or "Error". Until then sendResult
        /// stays "" so the polling loop in Send can tell the call is still pending.
        /// </summary>
        private void SendRequest()
        {
            bool bRet ;
            // No headers and no body are passed, so the POST carries all its data in the URL.
            bRet = GPRSAPI.HttpSendRequest(hRequest, null, 0, null, 0);
            if (!bRet)
            {
                sendResult = "Error";
            }
            else
            {
                sendResult = "OK";
            }
        }
        /// <summary>
        /// Отправить запрос
        /// </summary>
        /// <param name="query">Запрос практически то что записано в URL</param>
        /// <returns>Возвращаяет Hashtable с ключами ER_RESULT и т.д.</returns>
        private Hashtable Send(string query)
        {
            Cursor.Current = Cursors.WaitCursor;
            // The handles start at zero so the finally block can close all three whichever step
            // failed; the closes sit in their own try, so a failure there is swallowed.
            IntPtr hInternet = IntPtr.Zero;
            hRequest = IntPtr.Zero;
            IntPtr hOpen = IntPtr.Zero;
            Hashtable result = new Hashtable();
            try
            {
                // Initialize.
                hOpen = GPRSAPI.InternetOpen(
                    "TestLs",
                    0,
                    null,
                    null,
                    0);
                // Each failed setup step logs, then returns null, which makes SendGPRS attempt
                // Setup and a resend.
                if (hOpen == IntPtr.Zero)
                {
                    form1.WriteToLog("InternetOpen failed");
                    return null;
                }

                // Connect.
                hInternet = GPRSAPI.InternetConnect(
                    hOpen,
                    ipHost ,
                    port,
                    null,
                    null,
                    INTERNET_SERVICE_HTTP,
                    0,
                    0);
                if (hInternet == IntPtr.Zero)
                {
                    form1.WriteToLog("InternetConnect failed");
                    return null;
                }

                // The prefix "/travel.php?" is exactly 12 characters, so the log shows the query
                // from "v_service=" onward.
                if (query.Length > 12)
                {
                    form1.WriteToLog("Отправили запрос вида: " + query.Substring(12));
                }
                else
                {
                    form1.WriteToLog("Отправили запрос вида: " + query);
                }

                // EscapeUriString leaves '&', '=' and '?' as they are, so the parameter layout
                // survives, while spaces and non-ASCII characters are percent-encoded.
                query = Uri.EscapeUriString(query);//кодируем строку в URLEncoded

                // OpenConnect.
                uint requestFlags = 0;
                if (port == 443)
                {
                    requestFlags = INTERNET_FLAG_SECURE;
                }
                hRequest = GPRSAPI.HttpOpenRequest(
                    hInternet,
                    "POST",
                    query,
                    "HTTP/1.1",
                    null,
                    null,
                    requestFlags,
                    0);
                if (hRequest == IntPtr.Zero)
                {
                    form1.WriteToLog("HttpOpenRequest failed");
                    return null;
                }

                // Send the request.
                sendResult = "";
                // The blocking HttpSendRequest runs on its own thread so that the UI thread can
                // keep pumping messages and enforce the time limit.
                Thread newThread = new Thread(new ThreadStart(SendRequest));
                newThread.Start();
                form1.WriteToLog("newThread.Start");
                // It polls once a second for at most 20 seconds and stops early as soon as
                // sendResult is set.
                for (int i = 0; i < 20; i++)
                {
                    // Sleep blocks the UI thread for each second, and DoEvents handles pending
                    // messages in between; the worst case is about 20 seconds plus up to 1 second
                    // of Join.
                    System.Threading.Thread.Sleep(1000);
                    Application.DoEvents();
                    if (sendResult != "")
                    {
                        break;
                    }
                }
                form1.WriteToLog("newThread.Abort");
                // The thread is aborted whether or not it finished. A sendResult still "" after 20
                // seconds is treated like "Error" below. Abort does not reach a thread blocked in
                // native code, so the wait for it is bounded; closing the request below ends it.
                newThread.Abort();
                form1.WriteToLog("newThread.Join");
                newThread.Join (1000);
                form1.WriteToLog("continue");
                if (sendResult != "OK")
                {
                    form1.WriteToLog("HttpSendRequest failed");
                    return null;
                }
                // A single InternetReadFile call is made, so only what that call returns is
                // parsed, at most 31999 bytes, one less than the buffer.
                int dwBufferLength = 32000;
                byte[] buf = new byte[dwBufferLength];
                int bytesRead;
                bool bRetRead;
                bRetRead = GPRSAPI.InternetReadFile(
                    hRequest,
                    buf,
                    dwBufferLength - 1,
                    out bytesRead);
                if (!bRetRead)
                {
                    form1.WriteToLog("InternetReadFile failed");
                    return null;
                }
                if(bytesRead > dwBufferLength - 1)bytesRead = dwBufferLength - 1;
                // The reply is decoded as Windows code page 1251 (Cyrillic).
                string sBuffer = System.Text.Encoding.GetEncoding(1251).GetString(buf, 0, bytesRead);
                // Splitting on '\n' alone leaves a trailing '\r' in values when the server ends
                // lines with "\r\n".
                string[] strPage = sBuffer.Split('\n');
                // Pairs are taken only from lines after the one containing "<body>", matched
                // without regard to case. A line with exactly one '=' adds its key if it is new,
                // so the first occurrence wins. Any other line ends parsing if it contains
                // "</body>". For example, "ER_RESULT=0" adds an entry, and "A=1=2" splits into
                // three parts and is skipped. With no "<body>" line the table stays empty.
                bool visible = false;
                foreach (string elem in strPage)
                {
                    if (visible)
                    {
                        string[] str = elem.Split('=');
                        if (str.Length == 2 && result[str[0]] == null)//записываем значение только если его не было
                        {
                            result[str[0]] = str[1];
                        }
                        else
                        {
                            if (elem.ToLower().IndexOf("</body>") != -1)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (elem.ToLower().IndexOf("<body>") != -1)
                        {
                            visible = true;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception is logged along with WinInet's last server response text, read
                // into a 512-character buffer, and Send returns null just as it does for a failed
                // step.
                int dwBufferLength = 512;
                StringBuilder sb = new StringBuilder(dwBufferLength);
                int error;
                bool bRet;
                bRet = GPRSAPI.InternetGetLastResponseInfo(
                    out error,
                    sb,
                    ref dwBufferLength);
                if (!bRet)
                {
                    form1.WriteToLog("InternetGetLastResponseInfo failed: " + e);
                    return null;
                }
                int ret = Marshal.GetLastWin32Error();
                form1.WriteToLog("Ошибка: " + ret + "\r\nInternetGetLastResponseInfo: " + sb + "\r\nСообщение: " + e);
                return null;

            }
            finally
            {
                // This also runs on every early return, so the cursor is restored and the handles
                // are closed on every path.
                Cursor.Current = Cursors.Default;
                try
                {
                    GPRSAPI.InternetCloseHandle(hRequest);
                    GPRSAPI.InternetCloseHandle(hInternet);
                    GPRSAPI.InternetCloseHandle(hOpen);
                }
                catch
                {
                }
            }

            SystemInfo systemInfo = form1.systemInfo;
            if (result != null)
            {
                // A missing or empty ER_RESULT shows an error message only when both the phone
                // number and the login are set. The table is still returned, so SendGPRS treats it
                // as a reply and does not retry.
                if (result["ER_RESULT"] == null || result["ER_RESULT"].ToString() == "")//ошибка, т.е. скорей всего забыли настроить GPRS
                {
                    if (systemInfo.OwnNumber != "" && systemInfo.login != "")
                    {
                        Cursor.Current = Cursors.Default;
                        funClass.ViewMessage(funClass.GVFP("GPRSConnect", "errorSend"), TypeMess.error);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Отправляет запрос по GPRS на сервер OSMP и возвращает полученную информацию.
        /// </summary>
        /// <param name="curAction">Действие пользователя</param>
        /// <returns>Справочная информация</returns>
        public Hashtable SendGPRS(DTMFAction curAction, SystemInfo systemInfo)
        {
            // Builds the query from the action and the user's number and login, then sends it
            // through the string overload.
            return SendGPRS(CreateQuery(curAction, systemInfo.OwnNumber, systemInfo.login));
        }
        public Hashtable SendGPRS(string query)
        {
            ManualResetEvent InternetEvent = new ManualResetEvent(false);
            // Get "Internet Connection is ready" event handle: it is ours to close, so the event
            // does not own it, and the event's own handle is closed first.
            InternetEvent.SafeWaitHandle.Close();
            InternetEvent.SafeWaitHandle = new Microsoft.Win32.SafeHandles.SafeWaitHandle(GPRSAPI.ConnMgrApiReadyEvent(), false);
            // WaitOne has no timeout, so the calling thread blocks until Connection Manager
            // signals that its API is ready.
            InternetEvent.WaitOne();
            GPRSAPI.CloseHandle(InternetEvent.Handle);


            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

            Hashtable result = Send(query);
            Cursor.Current = Cursors.Default;
            SystemInfo systemInfo = form1.systemInfo;
            // Only a null from Send triggers Setup and a second attempt; every failure path
            // returns an empty Hashtable, so callers always get a non-null table.
            if (result == null)
            {//если ничего не прочиталось, то пробуем настроить GPRS и отослать запрос еще раз
                form1.WriteToLog("SendGPRS1 ничего не вернула. Пробуем настроить GPRS");
                // Setup uses the number and login from form1.systemInfo, not values taken from the
                // query being resent.
                bool setupOk = Setup(systemInfo.OwnNumber, systemInfo.login);
                if (setupOk)
                {

                    Cursor.Current = Cursors.WaitCursor;
                    Application.DoEvents();
                    result = Send(query);
                    Cursor.Current = Cursors.Default;
                    if (result == null)
                    {
                        form1.WriteToLog("SendGPRS1 опять ничего не вернула");
                        form1.ViewInfo(funClass.GVFP("GPRSConnect", "errorConnect"), Cursors.Default, 3000);
                        return new Hashtable();
                    }
                    return result;
                }
                else
                {
                    form1.WriteToLog("Ошибка при настройке GPRS");
                    form1.ViewInfo(funClass.GVFP("GPRSConnect", "errorConnect"), Cursors.Default, 3000);
                    return new Hashtable();
                }
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Настройка GPRS
        /// </summary>
        public bool Setup(string ownNumber, string login)
        {
            try
            {
                // Each Setup first releases and forgets all held connections; errors while
                // releasing are ignored.
                ReleaseAll();
            }
            catch { }
            // The URL serves both to let ConnMgrMapURL pick the destination network and as the key
            // in connections.
            string urlStr = protocol + ipHost + ":" + port;
            ConnectionInfo info = new ConnectionInfo();
            IntPtr hConnection = IntPtr.Zero;
            uint status = 0;

            if (connections[urlStr] != null)
            {
                return true;
            }
            int ret;
            // On success the destination network GUID is written into info.guidDestNet.
            ret = GPRSAPI.ConnMgrMapURL(urlStr, ref info.guidDestNet, IntPtr.Zero);
            if (ret != S_OK)
            {
                return false;
            }
            // cbSize must be the marshalled size of the structure before it is passed to
            // Connection Manager.
            info.cbSize = (uint)Marshal.SizeOf(info);
            info.dwParams = CONNMGR_PARAM_GUIDDESTNET;
            info.dwFlags = CONNMGR_FLAG_PROXY_HTTP;
            info.dwPriority = CONNMGR_PRIORITY_USERINTERACTIVE;
            info.bExclusive = 0;
            info.bDisabled = 0;
            info.hWnd = IntPtr.Zero;
            info.uMsg = 0;
            info.lParam = 0;
            // With an INFINITE timeout, this call blocks until the connection either succeeds or
            // fails.
            ret = GPRSAPI.ConnMgrEstablishConnectionSync(
                ref info,
                ref hConnection,
                INFINITE,
                ref status);
            if (ret != S_OK || status != CONNMGR_STATUS_CONNECTED)
            {
                return false;
            }
            // The handle is stored before the probe, so ReleaseAll can free it even when both
            // probe sends fail.
            connections[urlStr] = hConnection;
            //сделаем запрос, может потребоваться 20 секунд на отправку запроса
            if (Send(CreateQuery(DTMFAction.needBalance, ownNumber, login)) != null)
            {
                return true;
            }
            else
            {
                form1.ViewPause(20);//ждем 20 секунд первый раз запрос не доходит в транспорт
                if (Send(CreateQuery(DTMFAction.needBalance, ownNumber, login)) != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// An unknown URL counts as released. The handle is closed even when
        /// ConnMgrReleaseConnection returns nonzero, and the result is then false. Passing
        /// removeNode false lets ReleaseAll call this while it enumerates the table, since removing
        /// entries during enumeration would throw.
        /// </summary>
        private bool Release(string urlStr, bool removeNode)
        {
            bool res = true;
            IntPtr hConnection = IntPtr.Zero;
            if (connections[urlStr] == null)
            {
                return true;
            }
            hConnection = (IntPtr)connections[urlStr];
            if (GPRSAPI.ConnMgrReleaseConnection(hConnection, 1) != 0)
            {
                res = false;
            }
            GPRSAPI.CloseHandle(hConnection);
            if (removeNode)
            {
                connections.Remove(urlStr);
            }
            return res;

        }
        public void ReleaseAll()
        {
            // Each entry is released without removal, the results are ignored, and the table is
            // cleared once the loop ends.
            foreach (System.Collections.DictionaryEntry node in connections)
            {
                Release((string)node.Key, false);
            }
            connections.Clear();
        }



    }
}
