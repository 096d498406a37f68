// Stand-in for the Windows Mobile configuration API: ConfigurationManager applying wap-provisioningdoc documents to the phone folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Microsoft.WindowsMobile.Configuration
{
	public static class ConfigurationManager
	{
		// CM_GPRSEntries / CM_ProxyEntries: connections/<type>.xml holds the characteristic.
		// EMAIL2: accounts/<SERVICENAME>.txt holds the parms of each account as NAME=value lines.
		// The document is checked as a whole before anything is written.
		public static XmlDocument ProcessConfiguration(XmlDocument configDoc, bool returnResults)
		{
			if (configDoc == null)
				throw new ArgumentNullException("configDoc");
			XmlElement root = configDoc.DocumentElement;
			if (root == null || root.Name != "wap-provisioningdoc")
				throw new ArgumentException("The root element must be wap-provisioningdoc.");

			List<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();
			foreach (XmlElement c in Elements(root))
			{
				string type = c.GetAttribute("type");
				if (c.Name != "characteristic")
					throw new ArgumentException("Unexpected element: " + c.Name);
				// Only these three characteristic types are accepted in this stub, and any other
				// throws. The phone's ConfigurationManager instead passes each characteristic to
				// its configuration service provider and changes device settings rather than
				// writing files.
				if (type == "CM_GPRSEntries" || type == "CM_ProxyEntries")
					files.Add(Item("connections", type + ".xml", c.OuterXml + "\n"));
				else if (type == "EMAIL2")
				{
					foreach (XmlElement account in Elements(c))
						files.Add(Account(account));
				}
				else
					throw new ArgumentException("Unsupported characteristic type: " + type);
			}

			foreach (KeyValuePair<string, string> f in files)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(f.Key));
				Phone.WriteText(f.Key, f.Value);
			}
			return returnResults ? configDoc : null;
		}

		static KeyValuePair<string, string> Account(XmlElement account)
		{
			if (account.Name != "characteristic")
				throw new ArgumentException("Unexpected element in EMAIL2: " + account.Name);
			string service = null;
			StringBuilder sb = new StringBuilder();
			foreach (XmlElement parm in Elements(account))
			{
				if (parm.Name != "parm")
					continue;
				string name = parm.GetAttribute("name");
				string value = Phone.Lf(parm.GetAttribute("value")).Replace('\n', ' ');
				if (name == "")
					throw new ArgumentException("A parm has no name.");
				if (name == "SERVICENAME")
					service = value;
				sb.Append(name).Append('=').Append(value).Append('\n');
			}
			if (string.IsNullOrEmpty(service) || service == "." || service == ".."
				|| service.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || service.IndexOf('\\') >= 0)
				throw new ArgumentException("EMAIL2 account without a usable SERVICENAME.");
			return Item("accounts", service + ".txt", sb.ToString());
		}

		static KeyValuePair<string, string> Item(string folder, string name, string text)
		{
			return new KeyValuePair<string, string>(Path.Combine(Path.Combine(Phone.Root, folder), name), text);
		}

		static IEnumerable<XmlElement> Elements(XmlNode node)
		{
			foreach (XmlNode child in node.ChildNodes)
				if (child is XmlElement)
					yield return (XmlElement)child;
		}
	}
}
