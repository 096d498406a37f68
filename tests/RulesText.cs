/*
 * Tests FunctionClass's text helpers: ParseString, the language-table lookup GVFP, the tables
 * loaded by LoadPlugin and GetCodeFromNumber, plus the form's TruncateSendPhoneCall.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace MellaVio.Tests
{
	/// <summary>The text rules: the language tables, the dialling codes and number clean-up.</summary>
	public class RulesText
	{
		static FunctionClass Fun { get { return RulesRig.Form.funClass; } }

		[Fact]
		public void ParseString_SplitsOnTheWholeSeparator()
		{
			// Splits only on the whole separator. A trailing separator adds no empty item, empty
			// input gives none, and an empty separator returns the input whole.
			Assert.Equal(new[] { "a", "b" }, Fun.ParseString("a\r\nb", "\r\n"));
			Assert.Equal(new[] { "a" }, Fun.ParseString("a\r\n", "\r\n"));
			Assert.Equal(new[] { "a", "", "b" }, Fun.ParseString("a\r\n\r\nb", "\r\n"));
			Assert.Equal(new[] { "a\rb\nc" }, Fun.ParseString("a\rb\nc", "\r\n"));
			Assert.Empty(Fun.ParseString("", "\r\n"));
			Assert.Equal(new[] { "a;b" }, Fun.ParseString("a;b", ""));
		}

		[Fact]
		public void GVFP_SectionsKeysAndEnds()
		{
			FunctionClass f = new FunctionClass(RulesRig.Form);
			// A line with no '=' starts a section, and every other line is Key=value.
			f.selectLang = f.ParseString("Form1\r\nA=1\r\nB=x=y\r\nC=\r\nNext\r\nD=4\r\nform1\r\nQ=2\r\nLast\r\nZ=26", "\r\n");
			// Section and key match whatever their case.
			Assert.Equal("1", f.GVFP("FORM1", "a"));
			// The value is everything after the first '='.
			Assert.Equal("x=y", f.GVFP("Form1", "B"));
			Assert.Equal("", f.GVFP("Form1", "C"));
			// The lookup stops at the next section, and only the first section with a matching
			// name is searched.
			Assert.Equal("", f.GVFP("Form1", "D"));
			Assert.Equal("4", f.GVFP("Next", "D"));
			Assert.Equal("", f.GVFP("Form1", "Q"));
			// The last section runs to the end of the table. Missing keys and sections give an
			// empty string.
			Assert.Equal("26", f.GVFP("Last", "Z"));
			Assert.Equal("", f.GVFP("Last", "Y"));
			Assert.Equal("", f.GVFP("None", "A"));
		}

		/// <summary>
		/// Lists section.key for every line in order, so the two tables can be compared key by key.
		/// </summary>
		static List<string> Keys(FunctionClass f)
		{
			string section = "";
			List<string> keys = new List<string>();
			foreach (string line in f.selectLang)
				if (line.IndexOf('=') == -1) section = line;
				else keys.Add(section + "." + line.Substring(0, line.IndexOf('=')));
			return keys;
		}

		[Fact]
		public void LoadPlugin_BothTablesLoadWithTheSameKeys()
		{
			FunctionClass en = new FunctionClass(RulesRig.Form), ru = new FunctionClass(RulesRig.Form);
			en.LoadPlugin(Language.english);
			ru.LoadPlugin(Language.russian);
			foreach (FunctionClass f in new[] { en, ru })
			{
				// Blank and comment lines are gone, and the \n escapes have become CRLF.
				Assert.All(f.selectLang, line => Assert.True(line != "" && line[0] != '/', line));
				Assert.Contains("\r\n", f.GVFP("Form1", "FstartProgram"));
				Assert.DoesNotContain(@"\n", f.GVFP("Form1", "FstartProgram"));
				Assert.NotEqual("", f.GVFP("ErrorCode", "8"));
			}
			Assert.NotEqual(en.GVFP("Form1", "FsmsSendOK"), ru.GVFP("Form1", "FsmsSendOK"));
			Assert.Equal(Keys(en), Keys(ru));
		}

		[Fact]
		public void GetCodeFromNumber_LongestShippedCodeWins()
		{
			var cases = new Dictionary<string, string>
			{
				{ "12425551234", "1242" }, { "12125551234", "1" }, { "380441234567", "380" },
				{ "77011234567", "77" }, { "79161234567", "7" }, { "9991234567", "Unknown" },
			};
			Assert.Equal(cases.Values, cases.Keys.Select(Fun.GetCodeFromNumber));
		}

		[Fact]
		public void TruncateSendPhoneCall_DropsOnePrefixAndNonDigits()
		{
			var cases = new Dictionary<string, string>
			{
				{ "+44 (20) 7123-4567", "442071234567" }, { "0044 20", "4420" }, { "011 44", "44" },
				{ "0011", "11" }, { "01", "01" },
			};
			Assert.Equal(cases.Values, cases.Keys.Select(RulesRig.Form.TruncateSendPhoneCall));
		}
	}
}
