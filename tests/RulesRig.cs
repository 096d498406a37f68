using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MellaVio.Tests
{
	/// <summary>
	/// One idle Form1 for the rule tests, made on a UI thread of its own that runs a message loop
	/// (its *Invoke helpers need one). Its log is off and its settings go to a key of their own,
	/// so the app's settings are left alone.
	/// </summary>
	static class RulesRig
	{
		public const string Key = @"Software\MellaVioRules\";
		static readonly object sync = new object();
		static Form1 form;

		public static Form1 Form
		{
			get
			{
				lock (sync)
				{
					if (form != null) return form;
					form = App.OnUi(() =>
					{
						Form1 idle = App.Idle();
						IntPtr handle = idle.Handle;
						return idle;
					});
					form.writeLog = false;
					typeof(FunctionClass).GetField("registryPathConst", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form.funClass, Key);
					return form;
				}
			}
		}

		public static string T(string section, string key)
		{
			return Form.funClass.GVFP(section, key);
		}

		public static T OnUi<T>(Func<T> f)
		{
			return (T)Form.Invoke(f);
		}

		/// <summary>Deletes the values written under Key and its DN subkey. The keys stay: under Mono
		/// a deleted key that the app still holds open fails when the app's copy is saved.</summary>
		public static void ClearKey()
		{
			foreach (string path in new[] { Key, Key + "DN\\" })
				using (RegistryKey k = Registry.CurrentUser.CreateSubKey(path))
					foreach (string name in k.GetValueNames())
						k.DeleteValue(name);
		}

		/// <summary>Runs a on a thread of its own, answers the message boxes it shows in turn and
		/// returns their texts; a must end after the last answer.</summary>
		public static string[] Boxes(Action a, params string[] answers)
		{
			List<Form> before = Application.OpenForms.Cast<Form>().ToList();
			Func<string, int, string> reply = (answer, seconds) =>
			{
				Form box = App.Next(f => f.GetType().Name == "MessageBoxForm" && !before.Contains(f), seconds);
				box.BeginInvoke((Action)(() => App.Call(box, answer + "Click", box, EventArgs.Empty)));
				return App.Text(box);
			};
			Exception error = null;
			Thread t = new Thread(() => { try { a(); } catch (Exception e) { error = e; } });
			t.IsBackground = true;
			t.Start();
			string[] texts = answers.Select(answer => reply(answer, 20)).ToArray();
			if (!t.Join(20000))
			{
				// Close what the rule still shows, so that the next test starts clean.
				try { while (true) reply("Ok", 3); } catch (TimeoutException) { }
				Assert.True(false, "a further message box or a hang");
			}
			if (error != null) throw error;
			return texts;
		}

		public static string Box(Action a)
		{
			return Boxes(a, "Ok")[0];
		}
	}
}
