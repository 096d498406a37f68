// Stand-in for the Windows Mobile message interception API: MessageInterceptor watching the phone folder's sms-in/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Microsoft.WindowsMobile.PocketOutlook.MessageInterception
{
	public enum InterceptionAction
	{
		Notify,
		NotifyAndDelete
	}

	public enum MessageProperty
	{
		Body,
		Sender
	}

	public enum MessagePropertyComparisonType
	{
		Equal,
		NotEqual,
		Contains,
		StartsWith,
		EndsWith
	}

	public class MessageCondition
	{
		readonly MessageProperty property;
		readonly MessagePropertyComparisonType comparison;
		readonly string value;
		readonly StringComparison mode;

		public MessageCondition(MessageProperty property, MessagePropertyComparisonType comparisonType,
			string comparisonValue, bool caseSensitive)
		{
			this.property = property;
			comparison = comparisonType;
			value = comparisonValue ?? "";
			mode = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
		}

		internal bool Matches(SmsMessage sms)
		{
			string s = property == MessageProperty.Sender ? sms.From.Address : sms.Body;
			switch (comparison)
			{
				case MessagePropertyComparisonType.Equal: return string.Equals(s, value, mode);
				case MessagePropertyComparisonType.NotEqual: return !string.Equals(s, value, mode);
				case MessagePropertyComparisonType.Contains: return s.IndexOf(value, mode) >= 0;
				case MessagePropertyComparisonType.StartsWith: return s.StartsWith(value, mode);
				case MessagePropertyComparisonType.EndsWith: return s.EndsWith(value, mode);
			}
			return false;
		}
	}

	public class MessageInterceptorEventArgs : EventArgs
	{
		internal MessageInterceptorEventArgs(Message message)
		{
			Message = message;
		}

		public Message Message { get; private set; }
	}

	public delegate void MessageInterceptorEventHandler(object sender, MessageInterceptorEventArgs e);

	// Polls sms-in/ every 200 ms on a background thread of its own while a handler is attached,
	// and raises MessageReceived on that thread (never on the UI thread, whatever useFormThread says).
	public class MessageInterceptor
	{
		readonly InterceptionAction action;
		readonly object sync = new object();
		readonly HashSet<string> notified = new HashSet<string>(StringComparer.Ordinal);
		MessageInterceptorEventHandler handlers;
		Thread thread;

		public MessageInterceptor(InterceptionAction interceptionAction, bool useFormThread)
		{
			action = interceptionAction;
		}

		public MessageCondition MessageCondition { get; set; }

		public event MessageInterceptorEventHandler MessageReceived
		{
			add
			{
				lock (sync)
				{
					handlers += value;
					if (handlers != null && thread == null)
					{
						thread = new Thread(Run);
						thread.IsBackground = true;
						thread.Name = "MessageInterceptor";
						thread.Start();
					}
				}
			}
			remove
			{
				lock (sync)
					handlers -= value;
			}
		}

		void Run()
		{
			while (true)
			{
				lock (sync)
				{
					if (handlers == null)
					{
						thread = null;
						return;
					}
				}
				try
				{
					Poll();
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine("MessageInterceptor: " + ex.Message);
				}
				Thread.Sleep(200);
			}
		}

		void Poll()
		{
			string dir = Path.Combine(Phone.Root, "sms-in");
			if (!Directory.Exists(dir))
				return;
			List<string> files = new List<string>();
			foreach (string f in Directory.GetFiles(dir))
				if (f.EndsWith(".sms", StringComparison.Ordinal))
					files.Add(f);
			files.Sort(StringComparer.Ordinal);
			notified.IntersectWith(files);

			// Every .sms file found in sms-in/ is delivered, including files already there when
			// the first handler was attached. The phone's interceptor reports only messages as
			// they arrive. In Notify mode the notified set keeps a file from being raised twice
			// while it stays in the folder.
			foreach (string file in files)
			{
				if (notified.Contains(file))
					continue;
				SmsMessage sms;
				try
				{
					sms = SmsMessage.Load(file);
				}
				catch (IOException)
				{
					continue; // taken by someone else meanwhile
				}
				MessageCondition condition = MessageCondition;
				if (condition != null && !condition.Matches(sms))
					continue; // stays in the inbox

				if (action == InterceptionAction.NotifyAndDelete)
				{
					// Claim the file first so that it is delivered once only.
					string taken = file + "." + Phone.NewName("tmp");
					try
					{
						File.Move(file, taken);
					}
					catch (IOException)
					{
						continue;
					}
					try
					{
						Raise(sms);
					}
					finally
					{
						File.Delete(taken);
					}
				}
				else
				{
					notified.Add(file);
					Raise(sms);
				}
			}
		}

		void Raise(SmsMessage sms)
		{
			MessageInterceptorEventHandler h;
			lock (sync)
				h = handlers;
			if (h == null)
				return;
			try
			{
				h(this, new MessageInterceptorEventArgs(sms));
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("MessageInterceptor: handler failed: " + ex);
			}
		}
	}
}
