// Stand-in for the call-back service: start-up, the service's end of the phone folder, ring-backs, log.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace MellaVioService
{
    static class Program
    {
        static readonly string[] serviceNumbers = { "10000000001", "10000000002", "10000000003" };
        public static readonly object Lock = new object();  // guards State, pending rings and the log
        public static State State;
        static string phone, logPath;
        static int counter;
        static readonly List<KeyValuePair<DateTime, string[]>> rings = new List<KeyValuePair<DateTime, string[]>>();

        static int Main()
        {
            phone = Env("MELLAVIO_PHONE", "/tmp/mellavio-phone");
            string host = Env("MELLAVIO_SERVICE_HOST", "127.0.0.1");
            string dir = Path.Combine(phone, "service");
            Directory.CreateDirectory(dir);
            logPath = Path.Combine(dir, "log.txt");
            State = new State(Path.Combine(dir, "state.txt"));
            Network.Start(host);
            Console.WriteLine("Call-back service stand-in: HTTP " + host + ":80, UDP " + host + ":11000, phone folder " + phone);
            while (true)
            {
                try { Poll(); }
                catch (Exception e) { Log("error " + e.Message); }
                Thread.Sleep(200);
            }
        }

        static string Env(string name, string def)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? def : v;
        }

        static bool IsServiceNumber(string number)
        {
            return Array.IndexOf(serviceNumbers, Requests.Digits(number)) >= 0;
        }

        public static void Log(string text)
        {
            lock (Lock)
                File.AppendAllText(logPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text.Replace("\n", "\\n") + "\n");
        }

        // A ring-back from 'from' in about a second; note says what it is for.
        public static void Ring(string from, string note)
        {
            lock (Lock) rings.Add(new KeyValuePair<DateTime, string[]>(DateTime.Now.AddSeconds(1), new[] { from, note }));
        }

        // Writes one item into the phone folder: NAME.tmp first, then renamed to NAME.
        static void WriteItem(string folder, string ext, string content)
        {
            string dir = Path.Combine(phone, folder);
            Directory.CreateDirectory(dir);
            long ms = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            string name = Path.Combine(dir, ms + "-" + Process.GetCurrentProcess().Id + "-" + Interlocked.Increment(ref counter) + ext);
            File.WriteAllText(name + ".tmp", content, new UTF8Encoding(false));
            File.Move(name + ".tmp", name);
        }

        static void SendSms(Answer a, string to)
        {
            if (a == null) return;
            WriteItem("sms-in", ".sms", Requests.MainNumber + "\n" + a.SmsText() + "\n");
            Log("answer sms to " + Requests.Digits(to) + ": " + a.SmsText());
        }

        // Lines of the items in folder with extension ext, oldest first; each file is deleted
        // when take returns true for its lines.
        static void Take(string folder, string ext, Func<string[], bool> take)
        {
            string dir = Path.Combine(phone, folder);
            if (!Directory.Exists(dir)) return;
            List<string> files = new List<string>();
            foreach (string f in Directory.GetFiles(dir))
                if (f.EndsWith(ext, StringComparison.Ordinal)) files.Add(f);
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
            {
                string[] lines = File.ReadAllText(f, Encoding.UTF8).Replace("\r", "").Split('\n');
                if (!take(lines)) continue;
                File.Delete(f);
            }
        }

        static string Line(string[] lines, int i) { return i < lines.Length ? lines[i].Trim() : ""; }

        static void Poll()
        {
            Take("sms-out", ".sms", l => {
                if (!IsServiceNumber(Line(l, 0))) return false;
                string body = string.Join("\n", l, 2, Math.Max(0, l.Length - 2)).TrimEnd('\n');
                Log("request sms from " + Line(l, 1) + " to " + Line(l, 0) + ": " + body);
                SmsRequest(Requests.Digits(Line(l, 1)), body);
                return true;
            });
            Take("calls-out", ".call", l => {
                if (!IsServiceNumber(Line(l, 0))) return false;
                Log("call from " + Line(l, 1) + " to " + Line(l, 0));
                Ring(Line(l, 0), "call-back to " + Line(l, 1));
                return true;
            });
            Take("dtmf", ".dtmf", l => {
                if (!IsServiceNumber(Line(l, 0))) return false;
                Log("request dtmf from " + Line(l, 1) + " on " + Line(l, 0) + ": " + Line(l, 2));
                Answer a;
                lock (Lock) { a = Requests.Handle(State, Line(l, 2), Requests.Digits(Line(l, 1)), null, Line(l, 0)); State.Save(); }
                SendSms(a, Line(l, 1));
                return true;
            });
            Take("ussd", ".ussd", l => {
                Log("request ussd from " + Line(l, 0) + ": " + Line(l, 1));
                string s = Line(l, 1);
                if (!s.StartsWith("*146*098****")) return true;
                Answer a;
                lock (Lock) { a = Requests.Handle(State, s.Substring(12), Requests.Digits(Line(l, 0)), null, Requests.MainNumber); State.Save(); }
                SendSms(a, Line(l, 0));
                return true;
            });
            List<string[]> due = new List<string[]>();
            lock (Lock)
            {
                for (int i = rings.Count - 1; i >= 0; i--)
                    if (rings[i].Key <= DateTime.Now) { due.Insert(0, rings[i].Value); rings.RemoveAt(i); }
            }
            foreach (string[] r in due)
            {
                WriteItem("ring", ".ring", r[0] + "\n");
                Log("ring-back from " + r[0] + " " + r[1]);
            }
        }

        // "TT.on*<digits>" or "TT.on*service=mail;email=..[;start=..;stop=..]" from number.
        static void SmsRequest(string number, string body)
        {
            if (!body.StartsWith("TT.on*", StringComparison.OrdinalIgnoreCase)) { Log("ignored: not a request"); return; }
            string rest = body.Substring(6);
            Answer a;
            lock (Lock)
            {
                if (rest.StartsWith("service=mail", StringComparison.OrdinalIgnoreCase))
                {
                    Dictionary<string, string> p = new Dictionary<string, string>();
                    foreach (string kv in rest.Split(';'))
                    {
                        int eq = kv.IndexOf('=');
                        if (eq > 0) p[kv.Substring(0, eq).Trim().ToLowerInvariant()] = Uri.UnescapeDataString(kv.Substring(eq + 1).Trim());
                    }
                    a = Requests.Mail(State, number, null, Get(p, "email"), Get(p, "start"), Get(p, "stop"));
                }
                else a = Requests.Handle(State, rest, number, null, Requests.MainNumber);
                State.Save();
            }
            SendSms(a, number);
        }

        public static string Get(Dictionary<string, string> d, string key)
        {
            string v;
            return d.TryGetValue(key, out v) ? v : "";
        }
    }
}
