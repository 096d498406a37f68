/*
 * Tests how requests are encoded as digit strings, which dialled numbers are intercepted, how an
 * unknown reply falls back to a resend by SMS, and how a GPRS HTTP answer is parsed. The tests
 * work on the shared form and reach private members by reflection. They use files under App.Phone
 * for the call log and the SMS outbox, and a local TCP listener for the GPRS answer. Each test
 * restores what it changed in finally.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MellaVio.Tests
{
	/// <summary>The request rules: the digits of each request, which calls are intercepted, and
	/// how a GPRS answer is read.</summary>
	public class RulesRequests
	{
		[Fact]
		public void CreateOutputMessage_EachAction()
		{
			Form1 f = RulesRig.Form;
			// These pending fields are what each action below reads.
			f.sendPhoneCall = "442071234567"; f.sendSimNumber = "1234"; f.sendPin = "99";
			f.sendNumber = "380441234567"; f.dnAdd = "4420"; f.dnDelete = "442071234567";
			f.sendRedirectNumber = "79161234567"; f.dnChange = "442071234567*3";
			f.sendNumbersSMS = "+441 +442"; f.sendTextSMS = new string('x', 90);
			f.systemInfo.IMEI = "351234567890123"; f.systemInfo.eMail = ""; f.tempEMail = "";
			f.typeConnect = TypeConnection.dtmf;
			// Each request is a two-digit action code, a two-digit length, the payload and '#'.
			// For example, addBalance gives 04, then 07 for the seven characters of 1234*99. The
			// sendSMS payload is 9 + 1 + 90 = 100 characters, and only the last two digits, 00,
			// are written as its length.
			var cases = new[]
			{
				Tuple.Create(DTMFAction.makeCall, "0212442071234567#"),
				Tuple.Create(DTMFAction.needBalance, "0300#"),
				Tuple.Create(DTMFAction.addBalance, "04071234*99#"),
				Tuple.Create(DTMFAction.techSuppCall, "0500#"),
				Tuple.Create(DTMFAction.needCost, "0612380441234567#"),
				Tuple.Create(DTMFAction.dnAddQuery, "07044420#"),
				Tuple.Create(DTMFAction.dnViewQuery, "07044420#"),
				Tuple.Create(DTMFAction.dnRegister, "08044420#"),
				Tuple.Create(DTMFAction.dnDelete, "0912442071234567#"),
				Tuple.Create(DTMFAction.needRedirect, "101179161234567#"),
				Tuple.Create(DTMFAction.dnChangeTarif, "1114442071234567*3#"),
				Tuple.Create(DTMFAction.sendSMS, "1200+441 +442*" + f.sendTextSMS + "#"),
				Tuple.Create(DTMFAction.register, "0121351234567890123*101*0#"),
				Tuple.Create(DTMFAction.none, ""),
			};
			foreach (var c in cases)
				Assert.Equal(c.Item2, f.CreateOutputMessage(c.Item1));
			// The e-mail flag: an address typed now (tempEMail, "noemail" is none) or one known.
			foreach (string[] c in new[] { new[] { "noemail", "", "0" }, new[] { "", "a@b", "1" }, new[] { "a@b", "", "1" } })
			{
				f.tempEMail = c[0]; f.systemInfo.eMail = c[1];
				Assert.Equal("0121351234567890123*101*" + c[2] + "#", f.CreateOutputMessage(DTMFAction.register));
			}
			// The last loop case left tempEMail set, so the flag is 1. Over GPRS the register code
			// is added: 15 + 5 + 2 + 14 = 36 characters.
			f.typeConnect = TypeConnection.gprs;
			typeof(Form1).GetField("gprsRegisterCode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f, "20240102030405");
			Assert.Equal("0136351234567890123*101*1*20240102030405#", f.CreateOutputMessage(DTMFAction.register));
			f.typeConnect = TypeConnection.none;
		}

		static bool Intersept(string number)
		{
			// Calls the private IsIntersept with the dialled number and the phone's own number.
			return (bool)App.Call(RulesRig.Form, "IsIntersept", number, "79161234567");
		}

		[Fact]
		public void IsIntersept_OnlyLongInternationalCallsAbroad()
		{
			string log = Path.Combine(App.Phone, "calllog.txt");
			// The test rewrites the call log, so its old content is kept and put back afterwards.
			string kept = File.Exists(log) ? File.ReadAllText(log) : null;
			try
			{
				File.Delete(log);
				// The +, 00 and 011 international forms to a foreign country code are intercepted.
				Assert.True(Intersept("+442071234567"));
				Assert.True(Intersept("00442071234567"));
				Assert.True(Intersept("011442071234567"));
				// Calls to the own number's country and an international number that is too short
				// are not intercepted.
				Assert.False(Intersept("+79031234567"));
				Assert.False(Intersept("89031234567"));
				Assert.False(Intersept("+4420712"));
				// Once the log lists outgoing calls to this number, its national form is
				// intercepted too. A short service number still is not.
				File.WriteAllText(log, "out;+79031234567;1700000000;0\nout;+79031234567;1700000100;1\n");
				Assert.True(Intersept("89031234567"));
				Assert.False(Intersept("112"));
			}
			finally
			{
				if (kept == null) File.Delete(log); else File.WriteAllText(log, kept);
			}
		}

		[Fact]
		public void ShowResult_UnknownCodeOffersAnotherTypeAndSendsTheRequestAgain()
		{
			Form1 f = RulesRig.Form;
			string to = "+15550000123", outbox = Path.Combine(App.Phone, "sms-out");
			// Finds the outbox .sms files whose first line is the SMS gateway address.
			Func<string[]> sent = () => Directory.Exists(outbox) ? Directory.GetFiles(outbox, "*.sms").Where(p => File.ReadAllText(p).StartsWith(to + "\n")).ToArray() : new string[0];
			f.typeConnect = TypeConnection.gprs;
			f.systemInfo.smsNumber = to;
			// The pending request to be sent again is a balance query.
			f.dtmfAction = DTMFAction.needBalance;
			try
			{
				// Queued on the UI thread so this thread stays free to answer the dialogs that
				// ShowResult opens. Code 99 is unknown.
				f.BeginInvoke((Action)(() => App.Call(f, "ShowResult", new Hashtable { { "ER_RESULT", "0" }, { "SMS_TEXT", "TT.on;99;x" } })));
				App.Box(RulesRig.T("Form1", "FmoveToDTMF"), "Yes", 20);
				SelectTypeConnectForm select = App.Dialog<SelectTypeConnectForm>(20);
				select.Invoke((Action)(() => ((RadioButton)App.Field(select, "radioSMS")).Checked = true));
				App.Menu(select, "menuItem1");
				// The resend carries TT.on* followed by the balance request's digits, 0300, from
				// CreateOutputMessage.
				App.Until(() => sent().Length > 0, 20, "the request again by SMS");
				Assert.Contains("TT.on*0300", File.ReadAllText(sent()[0]));
			}
			finally
			{
				foreach (string p in sent()) File.Delete(p);
				f.typeConnect = TypeConnection.none;
				// Stops the 90-second timer the request started: its message would hold the UI thread.
				RulesRig.OnUi(() => App.Call(f, "SetLabel", RulesRig.T("Form1", "FIntersept")));
				RulesRig.ClearKey();
			}
		}

		[Fact]
		public void SendGPRS_ReadsPairsBetweenTheBodyTags()
		{
			GPRSConnectionClass gprs = RulesRig.OnUi(() => new GPRSConnectionClass(RulesRig.Form));
			// The port is fixed at 80 and the service stand-in holds 127.0.0.1, so this server takes
			// another loopback address.
			Random random = new Random();
			string host = "127.5." + random.Next(256) + "." + random.Next(1, 255);
			// Points the client at this listener's address through the private field.
			typeof(GPRSConnectionClass).GetField("ipHost", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gprs, host);
			TcpListener listener = new TcpListener(IPAddress.Parse(host), 80);
			listener.Start();
			string request = null;
			Thread server = new Thread(() =>
			{
				try
				{
					TcpClient c = listener.AcceptTcpClient();
					NetworkStream s = c.GetStream();
					StringBuilder got = new StringBuilder();
					byte[] buf = new byte[4096];
					int n;
					// Reads only until the end of the headers; the request line is all the test
					// checks.
					while (!got.ToString().Contains("\r\n\r\n") && (n = s.Read(buf, 0, buf.Length)) > 0)
						got.Append(Encoding.ASCII.GetString(buf, 0, n));
					request = got.ToString().Split('\r')[0];
					// Lines outside the BODY tags, a repeated key, a value containing '=' and a
					// line with no '=' are all included. The closing tag is in a different case
					// from the opening one.
					string body = "<html>\nPRE=1\n<BODY>\nER_RESULT=0\nSMS_TEXT=TT.on;10;balance;1.00\r\n"
						+ "ER_RESULT=5\nBAD=a=b\nnoise\n</body>\nPOST=2\n</html>\n";
					byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length
						+ "\r\nConnection: close\r\n\r\n" + body);
					s.Write(answer, 0, answer.Length);
					c.Close();
				}
				catch (Exception)
				{
					// The listener stopped before the app connected: the test fails on its own.
				}
			});
			server.IsBackground = true;
			server.Start();
			try
			{
				// The space in the path must reach the server escaped.
				Hashtable r = gprs.SendGPRS("/travel.php?v_service=query&v_phone=+79161234567&v_code=a b");
				Assert.Equal("POST /travel.php?v_service=query&v_phone=+79161234567&v_code=a%20b HTTP/1.1", request);
				// Only two pairs survive. The first ER_RESULT is kept over the later one, and the
				// line with two '=' signs and the line with none are dropped. Lines are split on
				// \n alone, so SMS_TEXT keeps its \r.
				Assert.Equal(2, r.Count);
				Assert.Equal("0", r["ER_RESULT"]);
				Assert.Equal("TT.on;10;balance;1.00\r", r["SMS_TEXT"]);
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
