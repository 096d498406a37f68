// Stand-in for the call-back service: the requests (ops 01-12, mail, check_imei) and their answers.
using System;
using System.Collections.Generic;

namespace MellaVioService
{
    // One answer: SMS code and fields; the GPRS code is always the SMS code plus one.
    class Answer
    {
        public int Code;
        public string Fields;
        public string Login;

        public Answer(int code, string fields, string login) { Code = code; Fields = fields; Login = login; }
        public string SmsText() { return "TT.on;" + Code + ";" + Fields + ";" + Login; }
        public string GprsText() { return "TT.on;" + (Code + 1) + ";" + Fields; }
    }

    static class Requests
    {
        public const string MainNumber = "+10000000001";
        static readonly Random random = new Random();

        public static string Digits(string s)
        {
            string d = "";
            foreach (char c in s ?? "") if (c >= '0' && c <= '9') d += c;
            return d;
        }

        // A value put into an answer may hold neither ';' nor '=' nor a line break.
        static string Clean(string s)
        {
            return (s ?? "").Replace(";", " ").Replace("=", " ").Replace("\r", " ").Replace("\n", " ");
        }

        static Answer Info(Subscriber s, string fields) { return new Answer(9, fields, s.Login); }
        static Answer Error(Subscriber s, int code, string detail)
        {
            return new Answer(8, code + ";" + detail, s == null ? "" : s.Login);
        }

        // Payload of "<op><len><payload>[#]": up to the '#' (the length is "00" when over 99).
        static string Payload(string digits)
        {
            if (digits.Length < 4) return "";
            string rest = digits.Substring(4);
            int hash = rest.IndexOf('#');
            return hash >= 0 ? rest.Substring(0, hash) : rest;
        }

        // The subscriber a request belongs to: by login (GPRS) or else by number. Error 3 when the
        // login is not that of the number's subscriber, error 1 when nobody is found.
        static Subscriber Find(State st, string number, string login, out Answer error)
        {
            error = null;
            login = (login ?? "").ToLowerInvariant();
            if (login == "unknown") login = "";
            Subscriber byNumber = st.ByNumber(number);
            Subscriber s = login == "" ? byNumber : st.ByLogin(login);
            if (login != "" && byNumber != null && byNumber != s) error = Error(null, 3, Clean(login));
            else if (s == null) error = Error(null, 1, number == "" ? "unknown" : number);
            return error == null ? s : null;
        }

        // A request "<op><len><payload>[#]" from number (digits); login is null unless it came by GPRS.
        // ringFrom is the number a call back rings from. Returns null when nothing is to be answered.
        public static Answer Handle(State st, string digits, string number, string login, string ringFrom)
        {
            digits = (digits ?? "").Trim();
            string op = digits.Length >= 2 ? digits.Substring(0, 2) : digits;
            string payload = Payload(digits);
            if (op == "01") return Register(st, payload, number);
            Answer error;
            Subscriber s = Find(st, number, login, out error);
            if (s == null) return error;
            string[] parts = payload.Split('*');
            string target = Digits(payload);
            switch (op)
            {
                case "02":
                    if (target == "") return Error(s, 6, Clean(payload));
                    Program.Ring(ringFrom, "connects " + s.Number + " to " + target);
                    return null;
                case "03":
                    return Info(s, "balance;" + State.Money(s.Balance) + ";0.00;0.00");
                case "04":
                    return TopUp(st, s, parts[0], parts.Length > 1 ? parts[1] : "");
                case "05":
                    Program.Ring(ringFrom, "connects " + s.Number + " to technical support");
                    return null;
                case "06":
                    if (target == "") return Error(s, 6, Clean(payload));
                    string[] p = State.Price(target);
                    return Info(s, "cost;" + (p == null ? ";0.00;0.00" : p[1] + ";" + p[2] + ";" + p[3]));
                case "07":
                    return Query(s, target);
                case "08":
                    return Buy(st, s, target);
                case "09":
                    return GiveUp(s, target);
                case "10":
                    if (target == "") return Error(s, 6, Clean(payload));
                    s.Redirect = target;
                    return Info(s, "forward;" + target);
                case "11":
                    return Tariff(s, Digits(parts[0]), parts.Length > 1 ? Digits(parts[1]) : "");
                case "12":
                    return SendSms(s, payload);
                default:
                    return Error(s, 8, Clean(op) + ";unknown request");
            }
        }

        // 01: IMEI*dealer*emailflag[*gprscode] from number.
        static Answer Register(State st, string payload, string number)
        {
            string[] parts = payload.Split('*');
            string imei = Digits(parts[0]);
            if (imei == "") return Error(null, 8, "01;no imei");
            Subscriber s = st.ByImei(imei);
            if (s == null)
            {
                if (number == "") return Error(null, 6, "unknown");
                string login = "u" + imei.Substring(Math.Max(0, imei.Length - 6));
                for (int i = 1; st.ByLogin(login) != null; i++) login = "u" + imei + i;
                s = new Subscriber { Imei = imei, Number = number, Login = login, Redirect = number,
                    Password = random.Next(1000000).ToString("D6") };
                st.Subscribers.Add(s);
            }
            if (number != "") s.Number = number;
            foreach (Subscriber other in st.Subscribers)
                if (other != s && other.Number == s.Number) other.Number = "";
            if (parts.Length > 3) s.GprsCode = Clean(parts[3]);
            return Registration(s);
        }

        static Answer Registration(Subscriber s)
        {
            string fields = s.Number + ";" + s.Login + ";" + s.Password + ";" + s.Redirect + ";"
                + (s.Email == "" ? "noemail" : s.Email);
            if (s.Personal.Count > 0) fields += ";" + State.PersonalList(s, ";");
            return new Answer(14, fields, s.Login);
        }

        // GPRS check_imei: the registration when the IMEI and its last gprs code match, else nothing.
        public static Answer CheckImei(State st, string imei, string code)
        {
            Subscriber s = st.ByImei(Digits(imei));
            if (s == null || s.GprsCode == "" || s.GprsCode != code) return null;
            return Registration(s);
        }

        static Answer TopUp(State st, Subscriber s, string number, string pin)
        {
            Card c = st.Cards.Find(x => x.Number == number && x.Pin == pin);
            if (c == null) return Error(s, 4, Clean(number));
            if (c.Used) return Error(s, 5, Clean(number));
            c.Used = true;
            s.Balance += c.Value;
            return Info(s, "addbalance;" + State.Money(c.Value) + ";" + State.Money(s.Balance));
        }

        // 07: prefix;free;cash;country;region;connection;monthly
        static Answer Query(Subscriber s, string prefix)
        {
            string[] e = State.PersonalEntry(prefix);
            if (e == null) return new Answer(15, prefix + ";0;0;;;0.00;0.00", s.Login);
            bool cash = s.Balance >= State.ParseMoney(e[3]) + State.ParseMoney(e[4]);
            return new Answer(15, prefix + ";1;" + (cash ? "1" : "0") + ";" + string.Join(";", e, 1, 4), s.Login);
        }

        // 08: prefix;1;number or prefix;0;reason
        static Answer Buy(State st, Subscriber s, string prefix)
        {
            string[] e = State.PersonalEntry(prefix);
            decimal cost = e == null ? 0 : State.ParseMoney(e[3]) + State.ParseMoney(e[4]);
            string reason = null;
            if (e == null) reason = "no free number for this prefix";
            else if (s.Personal.Count >= 5) reason = "at most 5 personal numbers";
            else if (s.Balance < cost) reason = "not enough money";
            if (reason != null) return new Answer(16, prefix + ";0;" + reason, s.Login);
            string number = e[0] + st.Counter.ToString("D7");
            st.Counter++;
            s.Balance -= cost;
            s.Personal.Add(new[] { number, "1" });
            return new Answer(16, prefix + ";1;" + number, s.Login);
        }

        static string[] Owned(Subscriber s, string number)
        {
            return number == "" ? null : s.Personal.Find(pn => pn[0] == number);
        }

        // 09: 1;number; or 0;number;reason
        static Answer GiveUp(Subscriber s, string number)
        {
            string[] pn = Owned(s, number);
            if (pn == null) return new Answer(17, "0;" + number + ";not your personal number", s.Login);
            s.Personal.Remove(pn);
            return new Answer(17, "1;" + number + ";", s.Login);
        }

        // 11 "number*tariff": 1;number;tariff; or 0;number;tariff;reason
        static Answer Tariff(Subscriber s, string number, string tariff)
        {
            string[] pn = Owned(s, number);
            string head = number + ";" + tariff + ";";
            if (tariff != "1" && tariff != "3" && tariff != "12")
                return new Answer(18, "0;" + head + "tariff must be 1, 3 or 12", s.Login);
            if (pn == null) return new Answer(18, "0;" + head + "not your personal number", s.Login);
            pn[1] = tariff;
            return new Answer(18, "1;" + head, s.Login);
        }

        // 12 "n1;n2;...*text": each delivery is logged.
        static Answer SendSms(Subscriber s, string payload)
        {
            int star = payload.IndexOf('*');
            string text = star < 0 ? "" : payload.Substring(star + 1);
            List<string> numbers = new List<string>();
            foreach (string n in (star < 0 ? payload : payload.Substring(0, star)).Split(';'))
                if (Digits(n) != "") numbers.Add(Digits(n));
            if (text == "" || numbers.Count == 0) return Info(s, "smssend;0");
            foreach (string n in numbers) Program.Log("sms from " + s.Number + " delivered to " + n + ": " + text);
            return Info(s, "smssend;1");
        }

        // Mail: store the e-mail; with start and stop a report is mailed.
        public static Answer Mail(State st, string number, string login, string email, string start, string stop)
        {
            Answer error;
            Subscriber s = Find(st, number, login, out error);
            if (s == null) return error;
            if (Clean(email).Trim() != "") s.Email = Clean(email).Trim().Replace("\t", " ");
            if (s.Email == "") return Info(s, "mailsend;0");
            if (!string.IsNullOrEmpty(start) || !string.IsNullOrEmpty(stop))
                Program.Log("report " + start + ".." + stop + " mailed to " + s.Email);
            return Info(s, "mailsend;1");
        }
    }
}
