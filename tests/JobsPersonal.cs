/*
 * Runs the Personal numbers tile jobs over SMS: buying a number, listing it, redirecting it,
 * costing calls to it, changing its tariff and giving it up, each started by a tile click and a
 * cell of the tile's grid. J24t buys a second number after J24 has switched to GPRS; by name order
 * it runs between J24 and J25. The number from J12 is shared by J13 to J17 and is gone after J17.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MellaVio.Tests
{
	/// <summary>The jobs of the Personal numbers tile, over SMS (the type chosen before them), then
	/// a number bought and its tariff changed over GPRS.</summary>
	public partial class Jobs
	{
		/// <summary>
		/// This is the number the service is expected to give for the first purchase with prefix
		/// 4420.
		/// </summary>
		const string Number = "44200000001";

		/// <summary>
		/// On the first page of the tile's grid, cell 0 prices a prefix and cell 1 buys it; both
		/// ask for the prefix in the same form.
		/// </summary>
		static DirNumAddForm Prefix(int cell, string prefix)
		{
			Tile("picturePersNumber");
			Cell(Grid(null, 0), cell);
			DirNumAddForm form = App.Dialog<DirNumAddForm>();
			App.Type(form, "numberText", prefix);
			App.Menu(form, "menuItem1");
			return form;
		}

		static DirNumForm ChooseNumber(int page, int cell)
		{
			Tile("picturePersNumber");
			Cell(Grid(null, page), cell);
			DirNumForm form = App.Dialog<DirNumForm>();
			// The first entry is selected because at most one number is held whenever this is
			// called.
			form.Invoke((Action)(() => ((ListBox)App.Field(form, "listNumbers")).SelectedIndex = 0));
			return form;
		}

		[Fact]
		public void J11_PersonalNumberCost()
		{
			Prefix(0, "4420");
			string text = App.Box(App.T("Form1", "FviewConnect1"));
			// The fees 5.00 and 3.00 match the 4420 row of the service's personal number table;
			// the country and region come back in lower case.
			Assert.Equal(App.T("Form1", "FviewConnect1") + "4420" + App.T("Form1", "FviewConnect2") + "united kingdom"
				+ App.T("Form1", "FviewConnect3") + "london" + App.T("Form1", "FviewConnect4") + "5.00"
				+ App.T("Form1", "FviewConnect5") + "3.00" + App.T("Form1", "FviewConnect6"), text);
		}

		[Fact]
		public void J12_PersonalNumberBuy()
		{
			Prefix(1, "4420");
			App.Box(App.T("Form1", "FconfirmConnect1"), "Yes");
			Assert.Equal(App.T("Form1", "FaddnumberOK") + Number, App.Box(App.T("Form1", "FaddnumberOK")));
			// directNumber must hold exactly the one number, so a leftover from an earlier run
			// fails here.
			Assert.Equal(new[] { Number }, F.systemInfo.directNumber);
			Assert.Contains("TT.on*08044420", App.ServiceLog());
		}

		[Fact]
		public void J13_PersonalNumberList()
		{
			DirNumForm form = ChooseNumber(0, 3);
			Assert.Contains(Number, Texts(form) + string.Join(" ", ((ListBox)App.Field(form, "listNumbers")).Items.Cast<object>()));
			// The region shows up after the list is filled, so it is waited for rather than read
			// at once.
			App.Until(() => Texts(form).Contains("london"), 10, "the number's region");
			App.Menu(form, "menuItem1");
			Back();
		}

		[Fact]
		public void J14_PersonalNumberRedirection()
		{
			Tile("picturePersNumber");
			Cell(Grid(null, 0), 4);
			SetRedirectForm form = App.Dialog<SetRedirectForm>();
			// Before any change, the redirection shown is the phone's own number from J02. The
			// number typed with a plus is expected back without it.
			Assert.Contains("79161234567", Texts(form));
			App.Type(form, "numberText", "+79160000000");
			App.Menu(form, "menuItem1");
			Assert.Equal(App.T("Form1", "FredirectionInfo") + "79160000000", App.Box(App.T("Form1", "FredirectionInfo")));
			App.Until(() => F.systemInfo.redirectNumber == "79160000000", 10, "the new redirection");
		}

		[Fact]
		public void J15_PersonalNumberCallCost()
		{
			Tile("picturePersNumber");
			Cell(Grid(null, 0), 5);
			App.Menu(App.Dialog<DirNumCostRedirectForm>(), "menuItem1");
			// 0.10 matches the connection price listed for code 44 in the service's price table.
			Assert.Equal(App.T("Form1", "FpnCostInfo1") + "0.10" + App.T("Form1", "FcostInfo5"), App.Box(App.T("Form1", "FpnCostInfo1")));
			Assert.Contains("TT.on*0611" + Number, App.ServiceLog());
		}

		[Fact]
		public void J16_PersonalNumberTariff()
		{
			DirNumForm form = ChooseNumber(1, 0);
			App.Menu(form, "menuItem1");
			DirNumChangeTarifForm tariff = App.Dialog<DirNumChangeTarifForm>();
			tariff.Invoke((Action)(() =>
			{
				((CheckBox)App.Field(tariff, "checkBox1")).Checked = false;
				((CheckBox)App.Field(tariff, "checkBox2")).Checked = true;
			}));
			App.Menu(tariff, "menuItem1");
			// Unchecking checkBox1 and checking checkBox2 picks the second tariff, and the reply
			// names that tariff's caption.
			Assert.Equal(App.T("Form1", "FchangeNumber") + Number + App.T("Form1", "FchangeNumberOK") + App.T("DirNumChangeTarif", "checkBox2"),
				App.Box(App.T("Form1", "FchangeNumberOK")));
			Assert.Contains("TT.on*1113" + Number + "*3", App.ServiceLog());
		}

		[Fact]
		public void J17_PersonalNumberGiveUp()
		{
			DirNumForm form = ChooseNumber(0, 2);
			App.Menu(form, "menuItem1");
			Assert.Equal(App.T("Form1", "FdeleteNumber") + Number + App.T("Form1", "FdeleteNumberOK"), App.Box(App.T("Form1", "FdeleteNumberOK")));
			// After giving up the only number, the list must be empty; J24t depends on this before
			// buying again.
			Assert.Empty(F.systemInfo.directNumber);
		}

		[Fact]
		public void J24t_PersonalNumberBoughtThenTariffOverGprs()
		{
			Prefix(1, "4420");
			App.Box(App.T("Form1", "FconfirmConnect1"), "Yes");
			// The number is read from the reply instead of using the constant, because a second
			// purchase gets a different number.
			string number = App.Box(App.T("Form1", "FaddnumberOK")).Substring(App.T("Form1", "FaddnumberOK").Length);
			DirNumForm form = ChooseNumber(1, 0);
			App.Menu(form, "menuItem1");
			// The tariff form is confirmed unchanged, and the reply names checkBox3's tariff. Over
			// GPRS the same digits travel as the v_dtmf query parameter.
			App.Menu(App.Dialog<DirNumChangeTarifForm>(), "menuItem1");
			Assert.Equal(App.T("Form1", "FchangeNumber") + number + App.T("Form1", "FchangeNumberOK") + App.T("DirNumChangeTarif", "checkBox3"),
				App.Box(App.T("Form1", "FchangeNumberOK")));
			Assert.Contains("v_dtmf=1114" + number + "*12&", App.ServiceLog());
		}
	}
}
