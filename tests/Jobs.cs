/*
 * Drives the main form through each user job as one xUnit session in which every test relies on
 * the state left by the tests before it: the registration, connection type, email, balance and
 * language. The order therefore comes from the orderer named on the class, which sorts by test
 * name rather than by position in the files. Helpers reach controls through their private field
 * names via App.Field and build each job from waiting until the app is ready, opening a tile or a
 * soft key's grid, paging forward, clicking a cell and backing out of the grid the app reopens.
 * Work on controls is done on the UI thread through Invoke or BeginInvoke.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MellaVio.Tests
{
	/// <summary>
	/// One test a job, in one session of the app on the stand-in phone and service, in the order
	/// a user meets them: each starts the job where the user does and reads the result where the
	/// user sees it.
	/// </summary>
	[TestCaseOrderer("MellaVio.Tests.ByName", "MellaVio.Tests")]
	public partial class Jobs
	{
		static Form1 F { get { return App.Form; } }
		/// <summary>
		/// Soft keys are menu item fields of the main form; Manage and Service open different grids
		/// of jobs.
		/// </summary>
		const string Manage = "menuItem2";
		const string Service = "menuItem1";

		static bool Shown(string control)
		{
			return ((Control)App.Field(F, control)).Visible;
		}

		static string Label(string control)
		{
			return ((Control)App.Field(F, control)).Text;
		}

		/// <summary>Clicks one of the six tiles of the main screen.</summary>
		static void Tile(string picture)
		{
			// The wait keeps a click from arriving while the previous request's answer is still
			// pending. The tile's own PictureBox is passed as sender, as a real click would pass
			// it.
			Ready();
			App.Post(() => App.Call(F, "picture_Click", App.Field(F, picture), EventArgs.Empty));
		}

		/// <summary>Opens a soft key's grid (or the grid a tile opened) on a page.</summary>
		static GeneralForm Grid(string softKey, int page)
		{
			// A null soft key means a tile has already opened the grid, so only the dialog is
			// awaited.
			if (softKey != null)
			{
				Ready();
				App.Menu(F, softKey);
			}
			GeneralForm grid = App.Dialog<GeneralForm>();
			// Each press of the grid's menuItem1 moves forward one page, so page 1 takes one
			// press.
			for (int i = 0; i < page; i++) App.Menu(grid, "menuItem1");
			return grid;
		}

		/// <summary>Clicks a grid's cell: 0 and 1 on the first row, 2 and 3 on the second...</summary>
		static void Cell(GeneralForm grid, int cell)
		{
			// BeginInvoke does not wait for the click to finish. Invoke would wait until any modal
			// dialog the click opens is closed, and the test must drive that dialog first. Cells
			// are found by the name "p" plus their index.
			grid.BeginInvoke((Action)(() => grid.picBox_Click(grid.Controls.Find("p" + cell, false)[0], EventArgs.Empty)));
		}

		static void Pick(string softKey, int page, int cell)
		{
			Cell(Grid(softKey, page), cell);
		}

		/// <summary>Closes the grid that the app opens again after a job.</summary>
		static void Back()
		{
			GeneralForm grid = App.Dialog<GeneralForm>();
			// numCount falls by one page for each menuItem2 press, and each press waits for that
			// drop before the next. For example, with numCount at 12 and a page size of 6, two
			// presses reach the first page and the press after the loop closes the grid.
			for (int page = (int)App.Field(grid, "numCount"); page > 0; page -= GeneralForm.pageIconCnt)
			{
				int from = page;
				App.Menu(grid, "menuItem2");
				App.Until(() => (int)App.Field(grid, "numCount") < from, 10, "Back to the page before");
			}
			App.Menu(grid, "menuItem2");
			App.Until(() => !grid.Visible, 10, "Back to close the grid");
		}

		static void Check(Form form, string control)
		{
			// ButtonBase has no Checked property, so it is set by reflection; this works for both
			// RadioButton and CheckBox fields.
			form.Invoke((Action)(() => ((ButtonBase)App.Field(form, control)).GetType().GetProperty("Checked").SetValue(App.Field(form, control), true, null)));
		}

		static string Texts(Control control)
		{
			// Only the direct children's texts are joined; text in nested containers is not
			// included.
			return (string)control.Invoke((Func<string>)(() => string.Join("\n", control.Controls.Cast<Control>().Select(c => c.Text).ToArray())));
		}

		/// <summary>Waits until the app takes requests again (the answer to the last one came).</summary>
		static void Ready()
		{
			// The main form's interseptCall field is the signal; every job that starts from the
			// main screen waits on it first.
			App.Until(() => (bool)App.Field(F, "interseptCall"), 100, "the app to take requests");
		}

		[Fact]
		public void J01_Start()
		{
			App.Start();
			// Texts looked up through App.T need the language table, so the start waits for it
			// before answering the first question box.
			App.Until(() => F.funClass.selectLang.Length > 0, 30, "the language table");
			App.Box(App.T("Form1", "FstartProgram"), "Yes");
			EMailForm mail = App.Dialog<EMailForm>();
			App.Type(mail, "textEMail", "me@example.com");
			App.Menu(mail, "menuItem1");
			// The GPRS dialog is left through menuItem2, which leaves typeConnect at none, as the
			// last assertion checks.
			App.Menu(App.Dialog<AvalableGPRSForm>(), "menuItem2");
			App.Until(() => Shown("infoLabel"), 30, "the registration notice");
			Assert.Equal("351234567890123", F.systemInfo.IMEI);
			Assert.Equal("250991234567890", F.systemInfo.IMSI);
			Assert.Equal("Stand-in GSM", F.systemInfo.operatorName);
			Assert.Equal("me@example.com", F.tempEMail);
			Assert.Equal(TypeConnection.none, F.typeConnect);
		}

		[Fact]
		public void J02_RegistrationOnFirstStart()
		{
			// Registration finishes only after the service answers, hence the longer limit. The
			// DTMF request carries the IMEI asserted in J01.
			App.Box(App.T("Form1", "FregisterComplete"), "Ok", 150);
			Assert.Contains("request dtmf from +79161234567 on +10000000002: 0121351234567890123*101*1#", App.ServiceLog());
			Assert.Equal("79161234567", F.systemInfo.OwnNumber);
			Assert.Equal("u890123", F.systemInfo.login);
			App.Until(() => Label("labelRegister") == App.T("Form1", "FRegister"), 10, "the Register tile");
			App.Until(() => Shown("pictureRegister") && Shown("pictureActive") && Shown("pictureHelp"), 10, "the main screen");
		}

		[Fact]
		public void J03_CheckBalanceByDtmf()
		{
			Pick(Manage, 0, 0);
			string text = App.Box(App.T("Form1", "FbalanceInfo1"), "Ok", 120);
			// The balance is 0.00 because no card has been used yet; J06 adds to it.
			Assert.Equal(App.T("Form1", "FbalanceInfo1") + "0.00" + App.T("Form1", "FbalanceInfo4"), text);
			Assert.Contains(": 0300#", App.ServiceLog());
		}

		[Fact]
		public void J04_TechnicalSupportCallByDtmf()
		{
			// ServiceGot searches only the log after this mark, so entries from earlier jobs
			// cannot satisfy it.
			int mark = App.ServiceLog().Length;
			Pick(Manage, 0, 2);
			App.ServiceGot(": 0500#", mark, 120);
			App.ServiceGot("to technical support", mark);
		}

		[Fact]
		public void J05_TypeTileToSms()
		{
			Tile("pictureTypeConnect");
			SelectTypeConnectForm form = App.Dialog<SelectTypeConnectForm>();
			// SMS stays the connection type until J24, so the jobs in between send requests as
			// "TT.on*" messages.
			Check(form, "radioSMS");
			App.Menu(form, "menuItem1");
			App.Until(() => Label("labelTypeConnect") == App.T("Form1", "FSMS"), 10, "the SMS tile");
			Assert.Equal(TypeConnection.sms, F.typeConnect);
		}

		[Fact]
		public void J06_AddBalanceBySms()
		{
			Pick(Manage, 0, 1);
			AddBalanceForm form = App.Dialog<AddBalanceForm>();
			App.Type(form, "numberCard", "1000200030004001");
			App.Type(form, "numberPin", "2345");
			App.Menu(form, "menuItem1");
			string text = App.Box(App.T("Form1", "FaddBalanceInfo1"));
			// The card's value appears twice: once as the amount added and once as the new
			// balance, which is 0.00 plus 25.00.
			Assert.Equal(App.T("Form1", "FaddBalanceInfo1") + "25.00" + App.T("Form1", "FaddBalanceInfo2") + "25.00" + App.T("Form1", "FaddBalanceInfo3"), text);
			Assert.Contains("TT.on*04211000200030004001*2345", App.ServiceLog());
		}

		[Fact]
		public void J07_SystemInformation()
		{
			Pick(Manage, 0, 3);
			SystemForm form = App.Dialog<SystemForm>();
			string texts = Texts(form);
			// These values come from J01, J02 and J05, so this test fails if any of those jobs
			// left something different.
			foreach (string value in new[] { "351234567890123", "250991234567890", "Stand-in GSM", "79161234567", "u890123", "me@example.com", App.T("Form1", "FSMS"), "PC v. 2.47" })
				Assert.Contains(value, texts);
			App.Menu(form, "menuItem1");
			Back();
		}

		[Fact]
		public void J08_ChangeEmail()
		{
			Pick(Manage, 0, 4);
			EMailForm form = App.Dialog<EMailForm>();
			Assert.Equal("me@example.com", ((Control)App.Field(form, "textEMail")).Text);
			// J19 later expects the report to be mailed to this address.
			App.Type(form, "textEMail", "new@example.com");
			App.Menu(form, "menuItem1");
			App.Box(App.T("Form1", "FmailSendOK"));
			Assert.Contains("TT.on*service=mail;email=new@example.com", App.ServiceLog());
		}

		[Fact]
		public void J09_HelpFromManage()
		{
			Pick(Manage, 0, 5);
			HelpSectionForm section = App.Dialog<HelpSectionForm>();
			Assert.Equal(App.T("Help", "ManagePage"), ((Control)App.Field(section, "labelCaption")).Text);
			section.BeginInvoke((Action)(() => App.Call(section, "linkLabel_Click", ((LinkLabel[])App.Field(section, "links"))[1], EventArgs.Empty)));
			HelpViewForm page = App.Dialog<HelpViewForm>();
			Func<string> caption = () => (string)page.Invoke((Func<string>)(() => ((Control)App.Field(page, "labelCaption")).Text));
			// A help entry's caption is the text before its first '#'.
			Assert.Equal(App.T("Help", "ManagePage1").Split('#')[0], caption());
			App.Menu(page, "menuItem2");
			App.Until(() => caption() == App.T("Help", "ManagePage2").Split('#')[0], 10, "the next page");
			// Previous is pressed until the page closes; the check below waits for it to
			// disappear.
			App.Menu(page, "menuItem1");
			App.Menu(page, "menuItem1");
			App.Menu(page, "menuItem1");
			App.Until(() => !page.Visible, 10, "Previous from the first page to close the page");
			App.Menu(section, "menuItem1");
			Back();
		}
	}
}
