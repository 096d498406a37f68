using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace MellaVio.Tests
{
	/// <summary>
	/// Runs the app as its user does: one Form1 on one UI thread for the whole run, on the stand-in
	/// phone (a fresh phone folder) beside the service stand-in, and answers its message boxes and
	/// dialogs from the test's own thread.
	/// </summary>
	static class App
	{
		public static readonly string Phone = Path.Combine(Path.GetTempPath(), "mellavio-tests");
		public static Form1 Form;
		static readonly HashSet<Form> seen = new HashSet<Form>();
		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		static App()
		{
			if (Directory.Exists(Phone)) Directory.Delete(Phone, true);
			Directory.CreateDirectory(Phone);
			Environment.SetEnvironmentVariable("MELLAVIO_PHONE", Phone);
			// The app writes its log into the folder it runs in.
			Directory.SetCurrentDirectory(Phone);
		}

		/// <summary>The one UI thread of the tests: the app and the idle forms live on it.</summary>
		static Control ui;
		static Thread uiThread;

		public static T OnUi<T>(Func<T> f)
		{
			lock (Phone)
			{
				if (ui == null) ui = StartUi();
			}
			return (T)ui.Invoke(f);
		}

		static Control StartUi()
		{
			Control control = null;
			ManualResetEvent ready = new ManualResetEvent(false);
			Thread thread = uiThread = new Thread(() =>
			{
				control = new Control();
				IntPtr handle = control.Handle;
				ready.Set();
				// Mono's X11 driver now and then fails inside GetMessage while other threads
				// show message boxes; the loop goes on.
				while (true)
				{
					try
					{
						Application.Run();
						return;
					}
					catch (NullReferenceException e)
					{
						Console.WriteLine("UI loop: " + e.Message);
					}
				}
			});
			thread.IsBackground = true;
			thread.Start();
			ready.WaitOne();
			return control;
		}

		/// <summary>Starts the app on its UI thread (once).</summary>
		public static void Start()
		{
			if (Form != null) return;
			Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\MellaVioInfo", false);
			// A service stand-in left by an earlier run would hold the port.
			Process.Start("pkill", "-f \"^mono .*MellaVioService.exe\"").WaitForExit();
			Process service = Process.Start(new ProcessStartInfo("mono", "\"" + Environment.GetEnvironmentVariable("MELLAVIO_SERVICE") + "\"") { UseShellExecute = false });
			EventHandler stop = (s, e) =>
			{
				// The phone's line thread must not outlive the app's callback.
				try { Call(Form, "DeinitializeTAPI"); Thread.Sleep(500); } catch { }
				try { service.Kill(); } catch { }
				// libgdiplus frees fonts unguarded: the UI thread ends before the unload finalizes them.
				try { if (uiThread.IsAlive) { ui.BeginInvoke((Action)Application.ExitThread); uiThread.Join(10000); } } catch { }
			};
			AppDomain.CurrentDomain.DomainUnload += stop;
			AppDomain.CurrentDomain.ProcessExit += stop;
			Until(() => File.Exists(Path.Combine(Phone, "service", "state.txt")), 30, "the service stand-in");
			Form = OnUi(() =>
			{
				Form1 form = new Form1();
				form.Show();
				return form;
			});
		}

		/// <summary>A Form1 that is not shown: its start timer stopped and its SMS interceptor
		/// detached, with the English table loaded; for the rules it holds.</summary>
		public static Form1 Idle()
		{
			Form1 f = new Form1();
			((System.Windows.Forms.Timer)Field(f, "timerStart")).Enabled = false;
			object interceptor = Field(f, "smsInterseptor");
			EventInfo ev = interceptor.GetType().GetEvent("MessageReceived");
			ev.RemoveEventHandler(interceptor, Delegate.CreateDelegate(ev.EventHandlerType, f, typeof(Form1).GetMethod("interceptor_MessageReceived", All)));
			f.funClass.LoadPlugin(Language.english);
			return f;
		}

		public static void Until(Func<bool> done, int seconds, string what)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done())
			{
				if (DateTime.Now > end) throw new TimeoutException("waited " + seconds + " s for " + what + "; open: " + OpenForms());
				Thread.Sleep(100);
			}
		}

		public static object Field(object target, string name)
		{
			return target.GetType().GetField(name, All).GetValue(target);
		}

		public static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, All).Invoke(target, args);
		}

		/// <summary>Runs a on the UI thread without waiting, as a key press or a click does.</summary>
		public static void Post(Action a)
		{
			Form.BeginInvoke(a);
		}

		/// <summary>Runs a on a thread of its own (for a rule that shows a message box).</summary>
		public static Thread Async(Action a)
		{
			Thread t = new Thread(() => a());
			t.IsBackground = true;
			t.Start();
			return t;
		}

		public static void Key(Form form, string handler, Keys key)
		{
			form.BeginInvoke((Action)(() => Call(form, handler, form, new KeyEventArgs(key))));
		}

		/// <summary>Clicks a soft key (or a menu item) of a form by its field name.</summary>
		public static void Menu(Form form, string item)
		{
			form.BeginInvoke((Action)(() => ((MenuItem)Field(form, item)).PerformClick()));
		}

		/// <summary>Sets the text of a form's control, found by its field name.</summary>
		public static void Type(Form form, string control, string text)
		{
			form.Invoke((Action)(() => ((Control)Field(form, control)).Text = text));
		}

		public static string T(string section, string key)
		{
			return Form.funClass.GVFP(section, key);
		}

		static string OpenForms()
		{
			try
			{
				return string.Join(" | ", Application.OpenForms.Cast<Form>().Where(f => f.Visible)
					.Select(f => f.GetType().Name + (IsBox(f) ? ": " + Text(f) : "") + (f is GeneralForm ? ":" + Field(f, "typeForm") + "/" + Field(f, "numCount") : "")).ToArray());
			}
			catch (InvalidOperationException)
			{
				return "(changing)";
			}
		}

		static bool IsBox(Form f)
		{
			return f.GetType().Name == "MessageBoxForm";
		}

		public static string Text(Form box)
		{
			return (string)Field(box, "msgbox_text");
		}

		/// <summary>Waits for a visible form that no earlier call has handed out.</summary>
		public static Form Next(Func<Form, bool> match, int seconds)
		{
			Form found = null;
			Until(() =>
			{
				try
				{
					found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !seen.Contains(f) && match(f));
				}
				catch (InvalidOperationException)
				{
				}
				return found != null;
			}, seconds, "a form");
			seen.Add(found);
			// Lets the form's modal loop start before it is answered.
			Thread.Sleep(500);
			return found;
		}

		public static T Dialog<T>(int seconds = 90) where T : Form
		{
			return (T)Next(f => f is T, seconds);
		}

		/// <summary>Waits for a message box whose text holds part, answers it and returns the
		/// whole text.</summary>
		public static string Box(string part, string answer = "Ok", int seconds = 90)
		{
			Form box = Next(f => IsBox(f) && Text(f).Contains(part), seconds);
			box.BeginInvoke((Action)(() => Call(box, answer + "Click", box, EventArgs.Empty)));
			return Text(box);
		}

		public static string ServiceLog()
		{
			string path = Path.Combine(Phone, "service", "log.txt");
			return File.Exists(path) ? File.ReadAllText(path) : "";
		}

		/// <summary>Waits until the service's log has a line holding part that came after
		/// the first 'after' characters.</summary>
		public static void ServiceGot(string part, int after, int seconds = 90)
		{
			Until(() => ServiceLog().IndexOf(part, after) != -1, seconds, "the service to log " + part);
		}

		/// <summary>Delivers an SMS to the phone.</summary>
		public static void Sms(string from, string body)
		{
			string dir = Path.Combine(Phone, "sms-in");
			Directory.CreateDirectory(dir);
			string name = Path.Combine(dir, DateTime.Now.Ticks + ".sms");
			File.WriteAllText(name + ".tmp", from + "\n" + body + "\n");
			File.Move(name + ".tmp", name);
		}
	}
}
