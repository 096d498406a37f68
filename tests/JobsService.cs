/*
 * Covers call interception, the Service soft key's jobs, the Active and Type tiles, SMS pushed by
 * the service, key handling and exit, checking results in the service log, in files under the
 * phone folder, in the registry and in form fields. The files split the class's tests by subject
 * only; run order follows the names, so J10 runs between J09 and J11, J23r runs before J24, and
 * J99 runs last.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace MellaVio.Tests
{
	/// <summary>Interception, the Service soft key's jobs, the tiles, pushed SMS, keys, exit.</summary>
	public partial class Jobs
	{
		/// <summary>
		/// dup and dup2 let J31 point file descriptor 1 (standard output) at a file and restore it
		/// afterwards; this needs a native libc.
		/// </summary>
		[DllImport("libc")]
		static extern int dup(int fd);

		[DllImport("libc")]
		static extern int dup2(int fd, int fd2);

		static string PhoneFile(string name)
		{
			return Path.Combine(App.Phone, name);
		}

		static string Outbox()
		{
			string dir = PhoneFile("outbox");
			// Every .eml message in the outbox is joined into one string; a missing folder gives
			// an empty string.
			return Directory.Exists(dir) ? string.Join("\n", Directory.GetFiles(dir, "*.eml").Select(File.ReadAllText).ToArray()) : "";
		}

		[Fact]
		public void J10_InterceptionOfInternationalCall()
		{
			Ready();
			int mark = App.ServiceLog().Length;
			Directory.CreateDirectory(PhoneFile("dial"));
			// The call is written under a temporary name and then renamed, so the dial folder
			// never holds a partly written .dial file.
			File.WriteAllText(PhoneFile("dial/1.dial.tmp"), "+442071234567\n");
			File.Move(PhoneFile("dial/1.dial.tmp"), PhoneFile("dial/1.dial"));
			App.ServiceGot("TT.on*0212442071234567", mark);
			App.ServiceGot("connects", mark);
			App.Until(() => F.dtmfAction == DTMFAction.none, 30, "the app to answer the call-back");
			// The number must not reach the phone's outgoing calls, because the app handled the
			// call through the service instead.
			Assert.DoesNotContain("+442071234567", string.Join("", Directory.GetFiles(PhoneFile("calls-out")).Select(File.ReadAllText).ToArray()));
		}

		[Fact]
		public void J18_ActiveTile()
		{
			// Off is chosen before on, so the program is left active for the jobs after this one.
			foreach (string radio in new[] { "radioOff", "radioOn" })
			{
				Tile("pictureActive");
				SetActiveForm form = App.Dialog<SetActiveForm>();
				Check(form, radio);
				App.Menu(form, "menuItem1");
				App.Until(() => F.activeProgram == (radio == "radioOn"), 10, "the state to change");
				App.Until(() => Label("labelActive") == (F.activeProgram ? App.T("Form1", "FIntersept") : "Stand-in GSM"), 10, "the Active tile");
				// The choice holds across a restart: saved, then read back by the start's own reading
				// (which opens the phone's line anew).
				App.Until(() => (string)Registry.CurrentUser.OpenSubKey(F.funClass.registryPath).GetValue("activeProgram") == (radio == "radioOn").ToString(), 10, "the choice to be saved");
				// The line is closed and the system info read again on the UI thread, so
				// activeProgram is set from the saved value rather than from memory.
				App.OnUi(() => { App.Call(F, "DeinitializeTAPI"); return App.Call(F, "GetSystemInfo"); });
				Assert.Equal(radio == "radioOn", F.activeProgram);
			}
		}

		[Fact]
		public void J19_ReportToEmail()
		{
			int mark = App.ServiceLog().Length;
			Pick(Service, 0, 1);
			App.Menu(App.Dialog<OrderReportForm>(), "menuItem1");
			App.Box(App.T("Form1", "FmailSendOK"));
			// The report goes to the address set in J08.
			App.ServiceGot("mailed to new@example.com", mark);
		}

		[Fact]
		public void J20_ConvertContacts()
		{
			// The contacts file holds one tab-separated entry. With prefix 8 and code 7,
			// 89161112233 becomes +79161112233, and the result box ends with the count, 1.
			File.WriteAllText(PhoneFile("contacts.txt"), "Ivan\t89161112233\t\t\n");
			Pick(Service, 0, 3);
			ConvertNumberForm form = App.Dialog<ConvertNumberForm>();
			App.Type(form, "numberPrefix", "8");
			App.Type(form, "numberCode", "7");
			App.Menu(form, "menuItem1");
			Assert.EndsWith("1", App.Box(App.T("ConvertNumber", "result")).Trim().TrimEnd('.'));
			Back();
			Assert.Contains("\t+79161112233\t", File.ReadAllText(PhoneFile("contacts.txt")));
		}

		[Fact]
		public void J21_Language()
		{
			// English comes last, so the later jobs compare English texts. A menu text with
			// Cyrillic letters shows the Russian one is active.
			foreach (string radio in new[] { "radioRussian", "radioEnglish" })
			{
				Pick(Service, 0, 4);
				SetLangForm form = App.Dialog<SetLangForm>();
				Check(form, radio);
				App.Menu(form, "menuItem1");
				Back();
				App.Until(() => F.curLanguage == (radio == "radioRussian" ? Language.russian : Language.english), 10, "the language");
				Assert.Equal(radio == "radioRussian", ((MenuItem)App.Field(F, "menuItem1")).Text.Any(c => c >= 'А' && c <= 'я'));
			}
		}

		[Fact]
		public void J22_LogFile()
		{
			Pick(Service, 1, 0);
			LogForm form = App.Dialog<LogForm>();
			form.BeginInvoke((Action)(() => ((Button)App.Field(form, "buttonSend")).PerformClick()));
			App.Box(App.T("Form1", "FemailSendOk"));
			Assert.Contains("debug@mail.example", Outbox());
			Assert.Contains("Attachment: ", Outbox());
			// The form is opened again for the second pass because Back closed it after the first.
			foreach (bool on in new[] { false, true })
			{
				// Log writing is switched off first and then on, so the app keeps writing its log,
				// which J99 reads.
				if (on) form = Open<LogForm>(Service, 1, 0);
				form.Invoke((Action)(() => ((CheckBox)App.Field(form, "checkWriteLog")).Checked = on));
				App.Menu(form, "menuItem1");
				Back();
				Assert.Equal(on, F.writeLog);
			}
		}

		static T Open<T>(string softKey, int page, int cell) where T : Form
		{
			Pick(softKey, page, cell);
			return App.Dialog<T>();
		}

		[Fact]
		public void J23_AboutTheProgram()
		{
			Pick(Service, 1, 3);
			App.Until(() => Shown("label8") && Shown("pictureBox1"), 10, "the splash");
			Assert.Equal("PC v. 2.47", Label("label8"));
			Back();
			Assert.True(Shown("pictureExit") && !Shown("label8"));
		}

		[Fact]
		public void J24_TypeTileToGprs()
		{
			int mark = App.ServiceLog().Length;
			Tile("pictureTypeConnect");
			SelectTypeConnectForm form = App.Dialog<SelectTypeConnectForm>();
			Check(form, "radioGPRS");
			App.Menu(form, "menuItem1");
			App.Until(() => Label("labelTypeConnect") == App.T("Form1", "FGPRS"), 60, "the GPRS tile");
			// With GPRS chosen, the balance is queried over HTTP with the phone number and login
			// from J02.
			App.ServiceGot("request http POST /travel.php?v_service=query&v_dtmf=0300&v_phone=79161234567&v_code=u890123", mark);
		}

		[Fact]
		public void J25_SendSmsThroughService()
		{
			int mark = App.ServiceLog().Length;
			InsertTextSMSForm form = Open<InsertTextSMSForm>(Service, 0, 0);
			App.Type(form, "numbersText", "+442071234567");
			App.Type(form, "smsText", "Hello there");
			App.Menu(form, "menuItem1");
			App.Box(App.T("Form1", "FsmsSendOK"));
			// The number is delivered without its plus.
			App.ServiceGot("delivered to 442071234567: Hello there", mark);
		}

		[Fact]
		public void J26_SendEmail()
		{
			EMailMessageForm form = Open<EMailMessageForm>(Service, 1, 4);
			App.Type(form, "textTo", "friend@example.com");
			App.Type(form, "textSubj", "Hi");
			App.Type(form, "textText", "See you");
			App.Menu(form, "menuItem1");
			App.Box(App.T("Form1", "FemailSendOk"));
			Assert.Contains("To: friend@example.com", Outbox());
			Assert.Contains("See you", Outbox());
		}

		[Fact]
		public void J27_GprsKeepAlive()
		{
			int mark = App.ServiceLog().Length;
			object gprs = App.Field(F, "gprsConn");
			// TestConnect is called directly instead of waiting for the app's own keep-alive to
			// fire.
			App.Post(() => App.Call(gprs, "TestConnect", null, EventArgs.Empty));
			App.ServiceGot("keep-alive udp from 127.0.0.1", mark);
		}

		[Fact]
		public void J28_RegisterByHandOverGprs()
		{
			int mark = App.ServiceLog().Length;
			Pick(Service, 1, 1);
			App.Box(App.T("Form1", "FregisterCompleteOneMore"));
			// The request is expected to carry the IMEI from J01, and the login does not change.
			App.ServiceGot("v_dtmf=0136351234567890123*101*1*", mark);
			Assert.Equal("u890123", F.systemInfo.login);
		}

		[Fact]
		public void J29_SetGprsUpByHand()
		{
			int mark = App.ServiceLog().Length;
			RegisterGPRSForm form = Open<RegisterGPRSForm>(Service, 0, 2);
			form.Invoke((Action)(() => ((TextBox[])App.Field(form, "boxes"))[0].Text = "internet.example"));
			App.Menu(form, "menuItem1");
			App.Until(() => File.Exists(PhoneFile("connections/CM_GPRSEntries.xml")), 10, "the GPRS settings");
			Assert.Contains("internet.example", File.ReadAllText(PhoneFile("connections/CM_GPRSEntries.xml")));
			// After the settings file is written, the app queries the balance again; the longer
			// limit allows for that round trip.
			App.ServiceGot("v_dtmf=0300", mark, 120);
		}

		[Fact]
		public void J30_ServiceSmsPushed()
		{
			App.Sms("+10000000001", "TT.on;12;10000000001;BELVONIA;10000000005;u890123");
			App.Until(() => F.systemInfo.smsGateway.Contains("10000000005"), 10, "the new SMS gateways");
			// Each service message is a semicolon-separated list that ends with the login. This
			// one is expected to show the text for error code 4.
			App.Sms("+10000000001", "TT.on;8;4;1000;u890123");
			Assert.Equal(App.T("ErrorCode", "4"), App.Box(App.T("ErrorCode", "4")));
			// A message from a sender that is not a gateway is still shown, with the sender's
			// number in the box.
			App.Sms("+15550001111", "TT.on;9;balance;99.00;0.00;0.00;u890123");
			Assert.Contains("+15550001111", App.Box(App.T("Form1", "FsystemMess1")));
		}

		[Fact]
		public void J31_DigitKeyGoesToDialer()
		{
			string keys = PhoneFile("keys.txt");
			// The file is opened with FileShare.ReadWrite so File.ReadAllText can read it while it
			// is still open for writing.
			using (FileStream file = new FileStream(keys, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
			{
				int stdout = dup(1);
				dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
				try
				{
					App.Key(F, "Form1_KeyDown", Keys.D5);
					// 0x35 is the key code of Keys.D5.
					App.Until(() => File.ReadAllText(keys).Contains("key 0x35 up"), 10, "the key to reach the dialer");
				}
				finally
				{
					// Standard output is restored in finally, even when the wait fails.
					dup2(stdout, 1);
				}
			}
			Assert.Contains("key 0x72 down", File.ReadAllText(keys));
		}

		static bool Selected(PictureBox picture)
		{
			// A tile counts as selected when its image's top-left pixel is not white.
			return (bool)picture.Invoke((Func<bool>)(() => ((Bitmap)picture.Image).GetPixel(0, 0) != Color.FromArgb(255, 255, 255)));
		}

		[Fact]
		public void J32_MovingOnTilesAndGrids()
		{
			Ready();
			// A mouse-down selects the Personal numbers tile without opening it; Down then Right
			// must move the selection to Active.
			App.Post(() => App.Call(F, "picture_MouseDown", App.Field(F, "picturePersNumber"), new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
			App.Key(F, "Form1_KeyDown", Keys.Down);
			App.Key(F, "Form1_KeyDown", Keys.Right);
			App.Until(() => Selected((PictureBox)App.Field(F, "pictureActive")), 10, "the Active tile to be selected");
			Assert.False(Selected((PictureBox)App.Field(F, "picturePersNumber")));
			App.Key(F, "Form1_KeyDown", Keys.Up);
			App.Key(F, "Form1_KeyDown", Keys.Up);
			App.Until(() => Selected((PictureBox)App.Field(F, "pictureHelp")), 10, "Up to wrap to the last row");
			GeneralForm grid = Grid(Service, 1);
			Func<int[]> at = () => (int[])grid.Invoke((Func<int[]>)(() => (int[])App.Call(App.Field(grid, "field"), "GetSelectPosition")));
			foreach (Keys key in new[] { Keys.Down, Keys.Down, Keys.Right })
				App.Key(grid, "GeneralForm_KeyDown", key);
			// Moving past the last item must leave the selection at row 0, column 2 of page 1.
			App.Until(() => at().SequenceEqual(new[] { 0, 2 }), 10, "the selection to stay on the last item");
			App.Menu(grid, "menuItem2");
			App.Until(() => (bool)grid.Invoke((Func<bool>)(() => ((MenuItem)App.Field(grid, "menuItem1")).Enabled)), 10, "More on the first page");
			App.Menu(grid, "menuItem2");
			App.Until(() => !grid.Visible, 10, "Back to close the grid");
		}

		[Fact]
		public void J23r_RecoverLoginPasswordBySms()
		{
			int mark = App.ServiceLog().Length;
			Pick(Service, 1, 2);
			App.Box(App.T("Form1", "FregisterCompleteOneMore"));
			App.ServiceGot("TT.on*0121351234567890123*101*1", mark);
		}

		[Fact]
		public void J33_UssdSim()
		{
			int mark = App.ServiceLog().Length;
			// The field is set directly, so the balance request goes out as USSD instead of DTMF;
			// it is cleared afterwards so later jobs return to the old path.
			F.useUSSD = true;
			Pick(Manage, 0, 0);
			App.Box(App.T("Form1", "FbalanceInfo1"));
			App.ServiceGot("request ussd from +79161234567: *146*098****0300#", mark);
			F.useUSSD = false;
			// What the app's 90-second timer does: take calls and requests again.
			App.Post(() => App.Call(F, "SetLabel", App.T("Form1", "FIntersept")));
		}

		[Fact]
		public void J34_GprsFailureDialog()
		{
			object gprs = App.Field(F, "gprsConn");
			FieldInfo host = gprs.GetType().GetField("ipHost", BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (string type in new[] { "radioSMS", "radioGPRS" })
			{
				if (type == "radioGPRS") host.SetValue(gprs, "127.0.0.9");
				Tile("pictureTypeConnect");
				SelectTypeConnectForm form = App.Dialog<SelectTypeConnectForm>();
				Check(form, type);
				App.Menu(form, "menuItem1");
			}
			ErrorGPRSForm error = App.Dialog<ErrorGPRSForm>(120);
			Check(error, "radioChangeType");
			App.Menu(error, "menuItem1");
			SelectTypeConnectForm select = App.Dialog<SelectTypeConnectForm>();
			// Once GPRS has failed, the type dialog hides the GPRS choice.
			Assert.False(((Control)App.Field(select, "radioGPRS")).Visible);
			Check(select, "radioSMS");
			App.Menu(select, "menuItem1");
			App.Until(() => Label("labelTypeConnect") == App.T("Form1", "FSMS"), 30, "the SMS tile");
			host.SetValue(gprs, "127.0.0.1");
		}

		[Fact]
		public void J99_Exit()
		{
			Tile("pictureExit");
			App.Box(App.T("Form1", "FexitQuestion"), "Yes");
			App.Until(() => F.IsDisposed || !F.Visible, 30, "the app to close");
			// The log is read as code page 1251, and the Russian exit line is expected even though
			// J21 left the interface in English.
			Assert.Contains("Вышли из программы.", File.ReadAllText(PhoneFile("\\BelvoniaLog"), Encoding.GetEncoding(1251)));
		}
	}
}
