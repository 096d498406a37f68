/*
 * Tests how the main form turns service replies, error codes and incoming SMS into text for the
 * user and into changes of its pending fields, and how the SMS compose form checks what the user
 * typed. Each test takes the shared form from RulesRig and sets the fields a rule reads. It then
 * runs the rule through RulesRig.Box or Boxes, which return the text the action shows, and checks
 * both that text and the fields the rule cleared or filled. The incoming-SMS test builds the
 * message by reflection and calls the private handler, and it writes gateways to the registry,
 * which RulesRig.ClearKey removes in finally.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.PocketOutlook.MessageInterception;
using Xunit;

namespace MellaVio.Tests
{
	/// <summary>The answer rules: what the service's answers show and change, and the checks on a
	/// message the user sends.</summary>
	public class RulesAnswers
	{
		/// <summary>
		/// Looks a key up in the Form1 section of the loaded language table, so the expected
		/// strings follow whichever language is active.
		/// </summary>
		static string T(string key)
		{
			return RulesRig.T("Form1", key);
		}

		[Fact]
		public void ShowUserInfo_EachReply()
		{
			Form1 f = RulesRig.Form;
			// The cost reply reads selectAction, so it starts at none here; pnCostRedirect is
			// checked further down.
			f.selectAction = SelectAction.none;
			Func<string[], string> show = data => RulesRig.Box(() => f.funClass.ShowUserInfo(data));
			// A balance reply whose last amount is 0.00 shows only the balance. With a non-zero
			// last amount, as in the next case, both other amounts are shown as well. Both
			// spellings of the first item are accepted.
			Assert.Equal(T("FbalanceInfo1") + "12.50" + T("FbalanceInfo4"), show(new[] { "Balance", "12.50", "1.00", "0.00" }));
			Assert.Equal(T("FbalanceInfo1") + "12.50" + T("FbalanceInfo2") + "1.00" + T("FbalanceInfo3") + "5.00" + T("FbalanceInfo4"),
				show(new[] { "balance", "12.50", "1.00", "5.00" }));
			Assert.Equal("balance12.50", show(new[] { "balance", "12.50" }));
			f.sendTextSMS = f.sendNumbersSMS = "x";
			Assert.Equal(T("FsmsSendErr"), show(new[] { "smssend", "0" }));
			Assert.Equal("x", f.sendTextSMS);
			Assert.Equal(T("FsmsSendOK"), show(new[] { "smssend", "1" }));
			Assert.Equal("", f.sendTextSMS + f.sendNumbersSMS);
			f.emTo = f.emSubj = f.emText = "x";
			Assert.Equal(T("FmailSendOK"), show(new[] { "mailsend", "1" }));
			Assert.Equal("", f.emTo + f.emSubj + f.emText);
			// An empty country gives the error text whatever the amounts are.
			Assert.Equal(T("FerrorCostInfo"), show(new[] { "cost", "", "1.25", "0.50" }));
			f.sendNumber = "x";
			// 1.75 is 1.25 + 0.50, formatted by Convert.ToString so the decimal mark matches the
			// culture. The reply also clears sendNumber.
			Assert.Equal(T("FcostInfo1") + "Ukraine" + T("FcostInfo2") + Convert.ToString(1.75) + T("FcostInfo5"),
				show(new[] { "cost", "Ukraine", "1.25", "0.50" }));
			Assert.Equal("", f.sendNumber);
			f.selectAction = SelectAction.pnCostRedirect;
			// In personal-number mode only the first amount is shown, and the mode goes back to
			// none afterwards.
			Assert.Equal(T("FpnCostInfo1") + "1.25" + T("FcostInfo5"), show(new[] { "cost", "Ukraine", "1.25", "0.50" }));
			Assert.Equal(SelectAction.none, f.selectAction);
			f.sendPin = f.sendSimNumber = "x";
			Assert.Equal(T("FaddBalanceInfo1") + "10.00" + T("FaddBalanceInfo2") + "22.50" + T("FaddBalanceInfo3"),
				show(new[] { "addbalance", "10.00", "22.50" }));
			Assert.Equal("", f.sendPin + f.sendSimNumber);
			Assert.Equal(T("FredirectionInfo") + "+4930123", show(new[] { "forward", "0#0+4930123" }));
			// The shown forwarding number is also kept as the redirect number.
			Assert.Equal("+4930123", f.systemInfo.redirectNumber);
			Assert.Equal("helloab", show(new[] { "hello", "a", "b" }));
		}

		[Fact]
		public void ShowUserError_KnownCodeCodeEightAndUnknown()
		{
			Func<string[], string> show = data => RulesRig.Box(() => RulesRig.Form.funClass.ShowUserError(data));
			// A known code shows the ErrorCode text from the table. Code 8 appends the third item
			// and drops the second. An unknown code is joined as it stands.
			Assert.Equal(RulesRig.T("ErrorCode", "2"), show(new[] { "2", "x" }));
			Assert.Equal(RulesRig.T("ErrorCode", "8") + "no money", show(new[] { "8", "03", "no money" }));
			Assert.Equal("77x", show(new[] { "77", "x" }));
		}

		/// <summary>
		/// Returns an action rather than running the handler, so Box decides when the message is
		/// processed. From has only a non-public setter, and the event args are built through a
		/// non-public constructor.
		/// </summary>
		static Action Sms(string from, string body)
		{
			SmsMessage m = new SmsMessage("", body);
			typeof(SmsMessage).GetProperty("From").GetSetMethod(true).Invoke(m, new object[] { new Recipient(from) });
			object e = Activator.CreateInstance(typeof(MessageInterceptorEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { m }, null);
			return () => App.Call(RulesRig.Form, "interceptor_MessageReceived", null, e);
		}

		[Fact]
		public void MessageReceived_CodesGatewaysAndSenders()
		{
			Form1 f = RulesRig.Form;
			SystemInfo s = f.systemInfo;
			s.GetSmsGateway(RulesRig.Key, true);
			s.GetGsmGateway(RulesRig.Key, true);
			s.directNumber = s.directNumberTarif = new string[0];
			// The login u1 is compared with the last field of the code 8, 10, 2 and 12 replies.
			s.IMSI = "250991234567890"; s.OwnNumber = "79161234567"; s.login = "u1";
			s.password = s.redirectNumber = s.eMail = f.tempEMail = "";
			try
			{
				// Code 9 from a known gateway goes to ShowUserInfo.
				Assert.Equal(T("FbalanceInfo1") + "12.50" + T("FbalanceInfo4"), RulesRig.Box(Sms("+10000000001", "TT.on;9;balance;12.50;1.00;0.00")));
				// A sender that only holds a gateway's number is a stranger.
				Assert.StartsWith(T("FsystemMess1") + "+9910000000001:", RulesRig.Box(Sms("+9910000000001", "TT.on;9;balance;12.50;1.00;0.00")));
				// An upper-case X and U1 still give 77x, so the login matches whatever its case
				// and the shown text comes out in lower case.
				Assert.Equal("77x", RulesRig.Box(Sms("+10000000001", "TT.on;8;77;X;U1")));
				// Code 10 replaces the GSM gateway list with numbers that have no IMSI prefixes.
				// None of them matches the IMSI, so callNumber falls back to its default.
				RulesRig.Boxes(Sms("+10000000001", "TT.on;10;+10000000009;+10000000008;u1"));
				Assert.Equal(new[] { "+10000000009*", "+10000000008*" }, s.gsmGateway.Cast<string[]>().Select(g => g[0] + "*" + g[1]));
				Assert.Equal(s.defCallNumber, s.callNumber);
				// A gateway added beside ones without prefixes (as code 10 leaves them).
				RulesRig.Boxes(Sms("+10000000001", "TT.on;2;+10000000007;250;u1"));
				Assert.Equal(new[] { "+10000000009", "+10000000008", "+10000000007" }, s.gsmGateway.Cast<string[]>().Select(g => g[0]));
				Assert.Equal("+10000000007", s.callNumber);
				// Code 12 keeps only the first three SMS gateways and stores them in the registry
				// joined with '#'.
				RulesRig.Boxes(Sms("+10000000001", "TT.on;12;555;666;777;888;u1; "));
				Assert.Equal(new[] { "555", "666", "777" }, s.smsGateway);
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RulesRig.Key))
					Assert.Equal("555#666#777", key.GetValue("smsGateway"));
				// Codes 10 and 12 have replaced both lists, so the first sender is no longer a
				// gateway. Its message is shown whole between the two system-message texts.
				string body = "TT.on;9;balance;1.00;0.00;0.00";
				Assert.Equal(T("FsystemMess1") + "+10000000001:\r\n" + body + "\r\n" + T("FsystemMess2"), RulesRig.Box(Sms("+10000000001", body)));
			}
			finally
			{
				RulesRig.ClearKey();
			}
		}

		[Fact]
		public void InsertTextSMS_Checks()
		{
			Form1 f = RulesRig.Form;
			f.sendTextSMS = f.sendNumbersSMS = "";
			// The form is created on the UI thread, where its controls must live.
			InsertTextSMSForm form = RulesRig.OnUi(() => new InsertTextSMSForm(f));
			// Fills both text boxes, clicks the send item and answers the boxes in order with the
			// given buttons, returning the texts they showed.
			Func<string, string, string[], string[]> ok = (numbers, text, answers) =>
			{
				((Control)App.Field(form, "numbersText")).Text = numbers;
				((Control)App.Field(form, "smsText")).Text = text;
				return RulesRig.Boxes(() => App.Call(form, "menuItem1_Click", null, EventArgs.Empty), answers);
			};
			string[] box = { "Ok" };
			const string good = "+44207123456", shortToo = "+4420712345 +44207123456";
			try
			{
				// Lower-case hard and soft signs become a double and a single quote, while the
				// capital ones are left unchanged.
				Assert.Equal("Cshuka csh\"'ЪЬ!", App.Call(form, "RussianToLatin", "Щука щъьЪЬ!"));
				// The checks run in this order: no numbers, no text, then numbers with no digits
				// at all.
				Assert.Equal(new[] { RulesRig.T("InsertTextSMS", "notNumbers") }, ok("", "hi", box));
				Assert.Equal(new[] { RulesRig.T("InsertTextSMS", "notSMS") }, ok(good, "", box));
				Assert.Equal(new[] { RulesRig.T("InsertTextSMS", "notNumbersToSend") }, ok("- +", "hi", box));
				// The first number is too short. Answering No to the short-number question stops
				// the send.
				Assert.Equal(new[] { RulesRig.T("InsertTextSMS", "errorShortNumbers") }, ok(shortToo, "hi", new[] { "No" }));
				Assert.Equal(new[] { RulesRig.T("InsertTextSMS", "isConvert"), RulesRig.T("InsertTextSMS", "isConvertNo") },
					ok(good, "Щука", new[] { "No", "Ok" }));
				// With Yes the text box gets the converted text, and the capital hard and soft
				// signs, which RussianToLatin keeps, are dropped.
				Assert.Equal(new[] { RulesRig.T("InsertTextSMS", "isConvert"), RulesRig.T("InsertTextSMS", "isConvertOk") },
					ok(good, "Щука ЪЬ", new[] { "Yes", "Ok" }));
				Assert.Equal("Cshuka ", ((Control)App.Field(form, "smsText")).Text);
				// 161 characters are refused and nothing is stored.
				Assert.Equal(new[] { RulesRig.T("InsertTextSMS", "VeryLongSMS") }, ok(good, new string('a', 161), box));
				Assert.Equal("", f.sendTextSMS + f.sendNumbersSMS);
				// 160 characters are accepted. Answering Yes to the short-number question stores
				// both numbers as typed.
				ok(shortToo, new string('a', 160), new[] { "Yes" });
				Assert.Equal(new string('a', 160), f.sendTextSMS);
				Assert.Equal(shortToo, f.sendNumbersSMS);
			}
			finally
			{
				// Disposed on the UI thread, the same thread that created the form.
				RulesRig.OnUi(() => { form.Dispose(); return 0; });
			}
		}
	}
}
