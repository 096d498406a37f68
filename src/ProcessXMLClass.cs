/*
 * Builds Windows Mobile provisioning XML as strings, splices caller values in through EscapeXml,
 * then parses each string into an XmlDocument and passes it to
 * ConfigurationManager.ProcessConfiguration. RegisterGPRS writes a GPRS connection entry and,
 * unless the proxy argument is the literal "notUsed", adds a proxy entry with the same destination
 * id. RegisterEMail can first scan the existing Outlook email accounts and skip provisioning when
 * a matching one is found. Both methods report failure through funClass.ViewMessage with a text
 * looked up by GVFP and return false; otherwise they return true.
 */
using System;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.Configuration;
using System.Xml;

namespace MellaVio
{
    //Регистрация доступа к инфренету и почте
    class ProcessXMLClass
    {
        /// <summary>
        /// Escapes the five XML special characters so caller text can sit inside double-quoted
        /// attribute values. "&amp;" is replaced first so the ampersands added by later
        /// replacements are not escaped again: "a&lt;b" becomes "a&amp;lt;b", not "a&amp;amp;lt;b".
        /// Null comes back as null, and concatenating null yields an empty attribute value.
        /// </summary>
        private static string EscapeXml(string value)
        {
            if (value == null)
                return null;
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        public static bool RegisterGPRS(string GPRSInfoAccessPointName, string userName, string password, string proxy, string ip, string dns, string altDNS, FunctionClass funClass)
        {
            // The root element is left open here because the optional proxy block and the closing
            // tag are appended below.
            string txtXML = @"<wap-provisioningdoc>
   <characteristic type=""CM_GPRSEntries"">
      <characteristic type=""My Internet GPRS"">
         <parm name=""DestId"" value=""{436EF144-B4FB-4863-A041-8F905A62C572}"" />
         <parm name=""AlwaysOn"" value=""1"" />
					<parm name=""UserName"" value=""" + EscapeXml(userName) + @""" />
					<parm name=""Password"" value=""" + EscapeXml(password) + @""" />
					<parm name=""IpAddr"" value=""" + EscapeXml(ip) + @""" />
					<parm name=""DnsAddr"" value=""" + EscapeXml(dns) + @""" />
					<parm name=""AltDnsAddr"" value=""" + EscapeXml(altDNS) + @""" />
         <characteristic type=""DevSpecificCellular"">
            <parm name=""BearerInfoValid"" value=""1"" />
            <parm name=""GPRSInfoValid"" value=""1"" />             <parm name=""GPRSInfoProtocolType"" value=""2"" />
            <parm name=""GPRSInfoL2ProtocolType"" value=""2"" />
            <parm name=""GPRSInfoAccessPointName"" value=""" + EscapeXml(GPRSInfoAccessPointName) + @""" />          </characteristic>
      </characteristic>
   </characteristic>
";

            // Any value other than exactly "notUsed", including null or an empty string, adds the
            // proxy section.
            if (proxy != "notUsed")
            {
                // The DestId here repeats the DestId of the GPRS entry above.
                txtXML += @"		<characteristic type=""CM_ProxyEntries"">
			<characteristic type=""HTTP-{128CD846-1169-4130-8551-F9DF71095F77}"">
				<parm name=""SrcId"" value=""{128CD846-1169-4130-8551-F9DF71095F77}"" />
				<parm name=""DestId"" value=""{436EF144-B4FB-4863-A041-8F905A62C572}"" />
				<parm name=""Proxy"" value=""" + EscapeXml(proxy) + @""" />
				<parm name=""Type"" value=""0"" />
				<parm name=""Enable"" value=""1"" />
			</characteristic>
		</characteristic>
";
            }
            txtXML += "</wap-provisioningdoc>\r\n";

            // XML parse errors and provisioning errors reach the same catch, so the user sees one
            // message for either.
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(txtXML);
                ConfigurationManager.ProcessConfiguration(xmlDocument, false);
            }
            catch
            {
                funClass.ViewMessage(funClass.GVFP("GPRSConnect", "notConnect"), TypeMess.error);
                return false;
            }
            return true;
        }
        public static bool RegisterEMail(string login, string password, bool checkAccaunt, FunctionClass funClass)
        {
            // Stays true unless the account check below finds an existing account.
            bool go = true;
            //Проверка наличия доступа к почте
            if (checkAccaunt)
            {
                using (OutlookSession emailAccountsOutlookSession = new OutlookSession())
                {
                    for (int i = 0; i < emailAccountsOutlookSession.EmailAccounts.Count; i++)
                    {
                        // This is a case-sensitive prefix match on the SERVICENAME that the
                        // document below registers, so a longer account name with that prefix also
                        // counts.
                        if (emailAccountsOutlookSession.EmailAccounts[i].Name.StartsWith("BelvoniaMAIL"))
                        {
                            go = false;
                            break;
                        }
                    }

                    emailAccountsOutlookSession.Dispose();
                }
            }
            // An existing account returns false, the same value as a failed provisioning, so
            // callers cannot tell the two cases apart.
            if (!go)
                return false;


            // The login is used twice, as AUTHNAME and as REPLYADDR, with the same fixed domain
            // appended each time.
            string txtXML = @"<wap-provisioningdoc>
<characteristic type=""EMAIL2"">
<characteristic type=""{D671C70B-8EE3-4881-8045-2AEE6F731B55}"">
<parm name=""SERVICENAME"" value=""BelvoniaMAIL""/>
<parm name=""SERVICETYPE"" value=""POP3""/>
<parm name=""INSERVER""  value=""mail.belvonia.example""/>
<parm name=""OUTSERVER""  value=""mail.belvonia.example""/>
<parm name=""AUTHREQUIRED""  value=""1""/>
<parm name=""AUTHNAME""  value=""" + EscapeXml(login) + @"@belvonia.example""/>
<parm name=""AUTHSECRET"" value=""" + EscapeXml(password) + @"""/>
<parm name=""REPLYADDR""  value=""" + EscapeXml(login) + @"@belvonia.example""/>
</characteristic>
</characteristic>
</wap-provisioningdoc>";

            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(txtXML);
                ConfigurationManager.ProcessConfiguration(xmlDocument, false);
            }
            catch
            {
                // The message is looked up under the same "GPRSConnect" section as the GPRS error,
                // with its own key.
                funClass.ViewMessage(funClass.GVFP("GPRSConnect", "notConnectEmail"), TypeMess.error);
                return false;
            }
            return true;
        }

    }
}
