// Stand-in for the Windows Mobile Pocket Outlook API: SMS, e-mail accounts and contacts, kept in the phone folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.WindowsMobile.PocketOutlook
{
	public class Recipient
	{
		public Recipient(string address)
		{
			Address = address ?? "";
		}

		public string Address { get; private set; }
	}

	public abstract class Message
	{
		internal Message()
		{
		}
	}

	// sms-out/*.sms: line 1 to, line 2 from, rest = body. sms-in/*.sms: line 1 from, rest = body.
	public class SmsMessage : Message
	{
		readonly string to;

		public SmsMessage(string to, string body)
		{
			this.to = to ?? "";
			Body = body ?? "";
		}

		public string Body { get; set; }
		public Recipient From { get; private set; }
		/// <summary>
		/// RequestDeliveryReport is only stored here and Send never reads it, while in Pocket
		/// Outlook setting it asks the network for a delivery report on the sent SMS.
		/// </summary>
		public bool RequestDeliveryReport { get; set; }

		public void Send()
		{
			if (to.Trim() == "")
				throw new InvalidOperationException("The SMS has no recipient.");
			Phone.WriteItem("sms-out", "sms", to.Trim() + "\n" + Phone.OwnNumber + "\n" + Phone.Lf(Body) + "\n");
		}

		// Reads an sms-in file.
		internal static SmsMessage Load(string path)
		{
			string text = Phone.ReadText(path);
			int nl = text.IndexOf('\n');
			string from = nl < 0 ? text : text.Substring(0, nl);
			string body = nl < 0 ? "" : text.Substring(nl + 1);
			if (body.EndsWith("\n"))
				body = body.Substring(0, body.Length - 1);
			SmsMessage sms = new SmsMessage(Phone.OwnNumber, body);
			sms.From = new Recipient(from.Trim());
			return sms;
		}
	}

	public class Attachment
	{
		internal readonly string path;

		public Attachment(string path)
		{
			if (string.IsNullOrEmpty(path))
				throw new ArgumentException("No attachment file.", "path");
			this.path = path;
		}
	}

	public class RecipientCollection
	{
		internal readonly List<Recipient> items = new List<Recipient>();

		public void Add(Recipient recipient)
		{
			items.Add(recipient);
		}
	}

	public class AttachmentCollection
	{
		internal readonly List<Attachment> items = new List<Attachment>();

		public void Add(Attachment attachment)
		{
			items.Add(attachment);
		}
	}

	public class EmailMessage : Message
	{
		public EmailMessage()
		{
			To = new RecipientCollection();
			Attachments = new AttachmentCollection();
			Subject = "";
			BodyText = "";
		}

		public RecipientCollection To { get; private set; }
		public AttachmentCollection Attachments { get; private set; }
		public string Subject { get; set; }
		public string BodyText { get; set; }
	}

	// An account provisioned through EMAIL2 (accounts/<SERVICENAME>.txt).
	public class EmailAccount
	{
		internal EmailAccount(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		// Writes outbox/<name>.eml; attachments are copied beside it as <name>.att-<n>.
		public void Send(EmailMessage message)
		{
			if (message == null)
				throw new ArgumentNullException("message");
			foreach (Attachment a in message.Attachments.items)
				if (!File.Exists(a.path))
					throw new FileNotFoundException("Attachment not found.", a.path);

			string dir = Phone.Folder("outbox");
			string name = Phone.NewName("eml");
			List<string> to = new List<string>();
			foreach (Recipient r in message.To.items)
				if (r != null && r.Address.Trim() != "")
					to.Add(r.Address.Trim());

			StringBuilder sb = new StringBuilder();
			sb.Append("Account: ").Append(Name).Append('\n');
			sb.Append("To: ").Append(string.Join("; ", to.ToArray())).Append('\n');
			sb.Append("Subject: ").Append(OneLine(message.Subject)).Append('\n');
			int n = 0;
			foreach (Attachment a in message.Attachments.items)
			{
				n++;
				Phone.CopyFile(a.path, Path.Combine(dir, name + ".att-" + n));
				sb.Append("Attachment: ").Append(Path.GetFileName(a.path)).Append('\n');
			}
			sb.Append('\n').Append(Phone.Lf(message.BodyText)).Append('\n');
			Phone.WriteText(Path.Combine(dir, name), sb.ToString());
		}

		static string OneLine(string s)
		{
			return Phone.Lf(s).Replace('\n', ' ');
		}
	}

	public class EmailAccountCollection
	{
		readonly List<EmailAccount> items = new List<EmailAccount>();

		internal EmailAccountCollection()
		{
			string dir = Path.Combine(Phone.Root, "accounts");
			if (!Directory.Exists(dir))
				return;
			string[] files = Directory.GetFiles(dir, "*.txt");
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				string name = Path.GetFileNameWithoutExtension(file);
				foreach (string line in Phone.ReadText(file).Split('\n'))
					if (line.StartsWith("SERVICENAME="))
						name = line.Substring("SERVICENAME=".Length);
				items.Add(new EmailAccount(name));
			}
		}

		public int Count
		{
			get { return items.Count; }
		}

		public EmailAccount this[int index]
		{
			get { return items[index]; }
		}
	}

	public static class MessagingApplication
	{
		// Nothing to switch or synchronize here: Send writes the outbox at once.
		public static void SwitchToAccount(EmailAccount account)
		{
		}

		public static void Synchronize(EmailAccount account)
		{
		}
	}

	public enum ContactProperty
	{
		MobileTelephoneNumber,
		HomeTelephoneNumber,
		BusinessTelephoneNumber
	}

	// A line of contacts.txt: FileAs, Mobile, Home, Business (tab separated).
	public class Contact
	{
		static readonly object fileLock = new object();
		int line;
		string fileAs, mobile, home, business;

		internal Contact(int line, string[] fields)
		{
			this.line = line;
			FileAs = Field(fields, 0);
			MobileTelephoneNumber = Field(fields, 1);
			HomeTelephoneNumber = Field(fields, 2);
			BusinessTelephoneNumber = Field(fields, 3);
		}

		public string FileAs { get { return fileAs; } set { fileAs = value ?? ""; } }
		public string MobileTelephoneNumber { get { return mobile; } set { mobile = value ?? ""; } }
		public string HomeTelephoneNumber { get { return home; } set { home = value ?? ""; } }
		public string BusinessTelephoneNumber { get { return business; } set { business = value ?? ""; } }

		internal string Get(ContactProperty property)
		{
			switch (property)
			{
				case ContactProperty.MobileTelephoneNumber: return mobile;
				case ContactProperty.HomeTelephoneNumber: return home;
				case ContactProperty.BusinessTelephoneNumber: return business;
			}
			return "";
		}

		// Writes this contact back to its line of contacts.txt.
		public void Update()
		{
			lock (fileLock)
			{
				string path = ContactCollection.FilePath;
				List<string> lines = ContactCollection.ReadLines();
				string text = Clean(fileAs) + "\t" + Clean(mobile) + "\t" + Clean(home) + "\t" + Clean(business);
				if (line >= 0 && line < lines.Count)
					lines[line] = text;
				else
				{
					line = lines.Count;
					lines.Add(text);
				}
				Directory.CreateDirectory(Phone.Root);
				Phone.WriteText(path, lines.Count == 0 ? "" : string.Join("\n", lines.ToArray()) + "\n");
			}
		}

		static string Field(string[] fields, int i)
		{
			return i < fields.Length ? fields[i].Trim() : "";
		}

		static string Clean(string s)
		{
			return s.Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' ');
		}
	}

	public class ContactCollection : IEnumerable<Contact>
	{
		readonly List<Contact> items = new List<Contact>();

		internal static string FilePath
		{
			get { return Path.Combine(Phone.Root, "contacts.txt"); }
		}

		internal static List<string> ReadLines()
		{
			List<string> lines = new List<string>();
			if (File.Exists(FilePath))
				lines.AddRange(Phone.ReadText(FilePath).Split('\n'));
			if (lines.Count > 0 && lines[lines.Count - 1] == "")
				lines.RemoveAt(lines.Count - 1);
			return lines;
		}

		internal ContactCollection()
		{
			List<string> lines = ReadLines();
			for (int i = 0; i < lines.Count; i++)
				if (lines[i].Trim() != "")
					items.Add(new Contact(i, lines[i].Split('\t')));
		}

		public int Count
		{
			get { return items.Count; }
		}

		public Contact this[int index]
		{
			get { return items[index]; }
		}

		public IEnumerator<Contact> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}

	public class ContactFolder
	{
		ContactCollection items;

		internal ContactFolder()
		{
		}

		public ContactCollection Items
		{
			get { return items ?? (items = new ContactCollection()); }
		}
	}

	public class OutlookSession : IDisposable
	{
		EmailAccountCollection accounts;
		ContactFolder contacts;

		public EmailAccountCollection EmailAccounts
		{
			get { return accounts ?? (accounts = new EmailAccountCollection()); }
		}

		public ContactFolder Contacts
		{
			get { return contacts ?? (contacts = new ContactFolder()); }
		}

		/// <summary>
		/// Dispose does nothing in this stub, while the real OutlookSession releases its session
		/// with the Pocket Outlook store.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
