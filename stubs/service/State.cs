// Stand-in for the call-back service: subscribers, top-up cards and price tables, kept in a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace MellaVioService
{
    class Subscriber
    {
        public string Imei, Number, Login, Password, Redirect, Email = "", GprsCode = "";
        public decimal Balance;
        public List<string[]> Personal = new List<string[]>();  // { number, tariff }
    }

    class Card
    {
        public string Number, Pin;
        public decimal Value;
        public bool Used;
    }

    // State file, one record a line, fields separated by tabs:
    //   counter <next personal number>
    //   card <number> <pin> <value> <used 0/1>
    //   subscriber <imei> <number> <login> <password> <redirect> <email> <balance> <gprs code> <pn-tariff,...>
    class State
    {
        public List<Subscriber> Subscribers = new List<Subscriber>();
        public List<Card> Cards = new List<Card>();
        public int Counter = 1;
        readonly string path;

        // Country code, country, connection price, price per minute.
        public static readonly string[][] Prices = {
            new[] { "1", "USA/Canada", "0.05", "0.03" },
            new[] { "7", "Russia", "0.05", "0.04" },
            new[] { "33", "France", "0.10", "0.06" },
            new[] { "44", "United Kingdom", "0.10", "0.05" },
            new[] { "49", "Germany", "0.10", "0.06" },
            new[] { "86", "China", "0.15", "0.09" },
            new[] { "380", "Ukraine", "0.12", "0.08" },
        };

        // Country and region prefix, country, region, connection cost, monthly cost.
        public static readonly string[][] PersonalNumbers = {
            new[] { "4420", "United Kingdom", "London", "5.00", "3.00" },
            new[] { "4930", "Germany", "Berlin", "5.00", "3.00" },
            new[] { "7495", "Russia", "Moscow", "3.00", "2.00" },
            new[] { "1212", "USA", "New York", "4.00", "2.50" },
        };

        public State(string path)
        {
            this.path = path;
            if (!File.Exists(path))
            {
                AddCard("1000200030004000", "1234", 10m);
                AddCard("1000200030004001", "2345", 25m);
                AddCard("1000200030004002", "3456", 50m);
                Save();
                return;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] f = line.Split('\t');
                if (f[0] == "counter" && f.Length > 1) Counter = int.Parse(f[1]);
                else if (f[0] == "card" && f.Length > 4)
                    Cards.Add(new Card { Number = f[1], Pin = f[2], Value = ParseMoney(f[3]), Used = f[4] == "1" });
                else if (f[0] == "subscriber" && f.Length > 9)
                {
                    Subscriber s = new Subscriber { Imei = f[1], Number = f[2], Login = f[3], Password = f[4],
                        Redirect = f[5], Email = f[6], Balance = ParseMoney(f[7]), GprsCode = f[8] };
                    foreach (string pn in f[9].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        s.Personal.Add(pn.Split('-'));
                    Subscribers.Add(s);
                }
            }
        }

        void AddCard(string number, string pin, decimal value)
        {
            Cards.Add(new Card { Number = number, Pin = pin, Value = value });
        }

        public void Save()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("counter\t" + Counter + "\n");
            foreach (Card c in Cards)
                sb.Append(string.Join("\t", "card", c.Number, c.Pin, Money(c.Value), c.Used ? "1" : "0") + "\n");
            foreach (Subscriber s in Subscribers)
                sb.Append(string.Join("\t", "subscriber", s.Imei, s.Number, s.Login, s.Password, s.Redirect,
                    s.Email, Money(s.Balance), s.GprsCode, PersonalList(s, ",")) + "\n");
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
            if (File.Exists(path)) File.Replace(tmp, path, null);
            else File.Move(tmp, path);
        }

        public Subscriber ByImei(string imei) { return Subscribers.Find(s => s.Imei == imei); }
        public Subscriber ByLogin(string login) { return Subscribers.Find(s => s.Login == login); }
        public Subscriber ByNumber(string number)
        {
            return number == "" ? null : Subscribers.Find(s => s.Number == number);
        }

        // "pn-tariff" entries joined by sep.
        public static string PersonalList(Subscriber s, string sep)
        {
            List<string> list = new List<string>();
            foreach (string[] pn in s.Personal) list.Add(pn[0] + "-" + pn[1]);
            return string.Join(sep, list);
        }

        // Longest country code the number starts with, or null.
        public static string[] Price(string number)
        {
            string[] best = null;
            foreach (string[] p in Prices)
                if (number.StartsWith(p[0]) && (best == null || p[0].Length > best[0].Length)) best = p;
            return best;
        }

        // The entry the prefix starts with, or that starts with the prefix; null if none.
        public static string[] PersonalEntry(string prefix)
        {
            if (prefix == "") return null;
            foreach (string[] e in PersonalNumbers)
                if (prefix.StartsWith(e[0]) || e[0].StartsWith(prefix)) return e;
            return null;
        }

        public static string Money(decimal d) { return d.ToString("0.00", CultureInfo.InvariantCulture); }
        public static decimal ParseMoney(string s) { return decimal.Parse(s, CultureInfo.InvariantCulture); }
    }
}
