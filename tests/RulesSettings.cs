/*
 * Tests SystemInfo's storage of gateways, direct numbers and parameters in the registry under
 * RulesRig.Key, its choice of gateway by IMSI prefix, and the DirectNumber prefix store. Gsm
 * flattens each gateway entry, a pair of number and ';'-separated IMSI prefixes, into a
 * number*prefixes string so lists can be compared.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace MellaVio.Tests
{
	/// <summary>The settings rules: gateways kept as strings, the gateway a SIM uses, and the
	/// personal-number prefixes.</summary>
	public class RulesSettings
	{
		static string[] Gsm(SystemInfo s)
		{
			return s.gsmGateway.Cast<string[]>().Select(g => g[0] + "*" + g[1]).ToArray();
		}

		[Fact]
		public void SystemInfo_GatewaysFromStringsAndBack()
		{
			try
			{
				SystemInfo s = new SystemInfo();
				// With nothing stored the defaults are used: three gateways, each with its own
				// prefixes.
				s.GetSmsGateway(RulesRig.Key, false);
				s.GetGsmGateway(RulesRig.Key, false);
				Assert.Equal(s.defSMSGatewayFrom, s.smsGateway);
				Assert.Equal(new[] { "+10000000001*310;311;312;313;314;315;316", "+10000000002*250", "+10000000003*460" }, Gsm(s));
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RulesRig.Key))
				{
					// Entries are separated by '#', and the number is separated from its prefixes
					// by '*'. The value name is gmsGateway as written.
					key.SetValue("smsGateway", "111#222#333#444");
					key.SetValue("gmsGateway", "+1001*250;25099#+1002*#+1003*460");
				}
				// With true the stored value is ignored and the defaults come back.
				s.GetSmsGateway(RulesRig.Key, true);
				Assert.Equal(s.defSMSGatewayFrom, s.smsGateway);
				s.GetSmsGateway(RulesRig.Key, false);
				s.GetGsmGateway(RulesRig.Key, false);
				// Only the first three SMS gateways are kept. An entry with no prefixes stays in
				// the list.
				Assert.Equal(new[] { "111", "222", "333" }, s.smsGateway);
				Assert.Equal(new[] { "+1001*250;25099", "+1002*", "+1003*460" }, Gsm(s));
				s.directNumber = new[] { "4420", "4421" };
				s.directNumberTarif = new[] { "1", "12" };
				s.IMSI = "250991234567890"; s.OwnNumber = "79161234567"; s.login = "u1"; s.password = "p";
				s.redirectNumber = "+4930123"; s.eMail = "me@example.com";
				// Saved and read back into a new instance. The IMSI returns as RegIMSI.
				s.SaveParameters(RulesRig.Key);
				SystemInfo t = new SystemInfo();
				t.GetSmsGateway(RulesRig.Key, false);
				t.GetGsmGateway(RulesRig.Key, false);
				t.GetDNGateway(RulesRig.Key);
				t.GetDNTarifGateway(RulesRig.Key);
				t.LoadParameters(RulesRig.Key);
				Assert.Equal(new[] { "111", "222", "333" }, t.smsGateway);
				Assert.Equal(Gsm(s), Gsm(t));
				Assert.Equal(s.directNumber, t.directNumber);
				Assert.Equal(s.directNumberTarif, t.directNumberTarif);
				Assert.Equal(new[] { s.IMSI, s.OwnNumber, s.login, s.password, s.redirectNumber, s.eMail },
					new[] { t.RegIMSI, t.OwnNumber, t.login, t.password, t.redirectNumber, t.eMail });
			}
			finally
			{
				RulesRig.ClearKey();
			}
		}

		[Fact]
		public void SelectGSMGateway_LongestImsiPrefixWins()
		{
			SystemInfo s = new SystemInfo();
			s.gsmGateway = new System.Collections.ArrayList
			{
				new[] { "+1001", "250" }, new[] { "+1002", "" }, new[] { "+1003", "310;25099" },
			};
			Func<string, string> pick = imsi =>
			{
				s.IMSI = imsi;
				s.SelectGSMGateway();
				return s.callNumber + "|" + s.smsNumber;
			};
			// 25099 matches more digits than 250, so +1003 wins over +1001 even though both match.
			Assert.Equal("+1003|+1003", pick("250991234567890"));
			Assert.Equal("+1001|+1001", pick("250011234567890"));
			// No prefix matches, so callNumber takes its default and smsNumber stays empty. The
			// entry with no prefixes does not match everything.
			Assert.Equal(s.defCallNumber + "|", pick("460001234567890"));
		}

		[Fact]
		public void DirectNumber_LongestStoredPrefix()
		{
			// Reached by name through reflection.
			Type type = typeof(Form1).Assembly.GetType("MellaVio.DirectNumber");
			try
			{
				object dn = Activator.CreateInstance(type, RulesRig.Form);
				Func<string, string> info = number => string.Join(";", (string[])App.Call(dn, "GetPrefixInfo", number));
				Assert.Equal("", info("442071234567"));
				App.Call(dn, "AddRegistryPrefixInfo", (object)new[] { "44", "UK", "", "0.10", "5.00" });
				App.Call(dn, "AddRegistryPrefixInfo", (object)new[] { "4420", "UK", "London", "0.20", "9.00" });
				App.Call(dn, "AddRegistryPrefixInfo", (object)new[] { "44", "New", "", "1", "1" });
				// A new instance reads only what the registry holds.
				dn = Activator.CreateInstance(type, RulesRig.Form);
				// The longest stored prefix wins, and no match gives an empty result.
				Assert.Equal("4420;UK;London;0.20;9.00", info("442071234567"));
				Assert.Equal("44;UK;;0.10;5.00", info("441234"));
				Assert.Equal("", info("331234"));
			}
			finally
			{
				RulesRig.ClearKey();
			}
		}
	}
}
