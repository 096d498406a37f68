// Stand-in for the call-back service: HTTP /travel.php (GPRS requests) and the UDP keep-alives.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MellaVioService
{
    static class Network
    {
        public static void Start(string host)
        {
            IPAddress ip;
            if (!IPAddress.TryParse(host, out ip)) ip = Dns.GetHostAddresses(host)[0];
            TcpListener listener = new TcpListener(ip, 80);
            listener.Start();
            UdpClient udp = new UdpClient(new IPEndPoint(ip, 11000));
            Background(() => { while (true) { TcpClient c = listener.AcceptTcpClient(); Background(() => Serve(c)); } });
            Background(() => {
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = udp.Receive(ref from);
                    Program.Log("keep-alive udp from " + from + ": " + Encoding.ASCII.GetString(data).Trim());
                }
            });
        }

        static void Background(ThreadStart run)
        {
            new Thread(run) { IsBackground = true }.Start();
        }

        static string ReadLine(NetworkStream s)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) >= 0 && b != '\n') sb.Append((char)b);
            return sb.ToString().TrimEnd('\r');
        }

        static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    client.ReceiveTimeout = 10000;
                    NetworkStream s = client.GetStream();
                    string[] request = ReadLine(s).Split(' ');
                    int length = 0;
                    for (string h = ReadLine(s); h != ""; h = ReadLine(s))
                        if (h.StartsWith("content-length:", StringComparison.OrdinalIgnoreCase))
                            int.TryParse(h.Substring(15).Trim(), out length);
                    for (int i = 0; i < length && s.ReadByte() >= 0; i++) { }
                    string target = request.Length > 1 ? request[1] : "";
                    int scheme = target.IndexOf("://");
                    if (scheme >= 0) target = target.IndexOf('/', scheme + 3) >= 0 ? target.Substring(target.IndexOf('/', scheme + 3)) : "/";
                    int q = target.IndexOf('?');
                    string path = q >= 0 ? target.Substring(0, q) : target;
                    Program.Log("request http " + request[0] + " " + target);
                    if (path != "/travel.php")
                    {
                        Reply(s, "404 Not Found", "not found\n");
                        Program.Log("answer http 404");
                        return;
                    }
                    string text = Answer(q >= 0 ? target.Substring(q + 1) : "");
                    Reply(s, "200 OK", "<html>\n<body>\nER_RESULT=0\nSMS_TEXT=" + text + "\n</body>\n</html>\n");
                    Program.Log("answer http: ER_RESULT=0 SMS_TEXT=" + text);
                }
            }
            catch (Exception e)
            {
                Program.Log("error http " + e.Message);
            }
        }

        // SMS_TEXT for a /travel.php query ("" when nothing is to be shown).
        static string Answer(string query)
        {
            Dictionary<string, string> p = new Dictionary<string, string>();
            foreach (string kv in query.Split('&'))
            {
                int eq = kv.IndexOf('=');
                if (eq > 0) p[kv.Substring(0, eq)] = Uri.UnescapeDataString(kv.Substring(eq + 1));
            }
            string service = Program.Get(p, "v_service"), number = Requests.Digits(Program.Get(p, "v_phone"));
            Answer a;
            lock (Program.Lock)
            {
                if (service == "query" || service == "call")
                    a = Requests.Handle(Program.State, Program.Get(p, "v_dtmf"), number, Program.Get(p, "v_code"), Requests.MainNumber);
                else if (service == "check_imei")
                    a = Requests.CheckImei(Program.State, Program.Get(p, "v_imei"), Program.Get(p, "v_code"));
                else if (service == "mail") // the app escapes these values twice
                    a = Requests.Mail(Program.State, number, Program.Get(p, "v_code"), Uri.UnescapeDataString(Program.Get(p, "v_email")),
                        Uri.UnescapeDataString(Program.Get(p, "v_start")), Uri.UnescapeDataString(Program.Get(p, "v_stop")));
                else
                    a = new Answer(8, "8;" + service.Replace(";", " ").Replace("=", " ") + ";unknown service", "");
                Program.State.Save();
            }
            return a == null ? "" : a.GprsText();
        }

        static void Reply(NetworkStream s, string status, string body)
        {
            Encoding enc;
            try { enc = Encoding.GetEncoding(1251); } catch { enc = Encoding.UTF8; }
            byte[] data = enc.GetBytes(body);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/html\r\nContent-Length: "
                + data.Length + "\r\nConnection: close\r\n\r\n");
            s.Write(head, 0, head.Length);
            s.Write(data, 0, data.Length);
            s.Flush();
        }
    }
}
