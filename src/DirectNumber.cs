/*
 * Stores and looks up number-prefix records in a per-user registry value named "number" under a
 * "DN" subkey. Records are separated by '*' and fields within a record by ';', with the prefix as
 * the first field. The constructor opens the subkey, which both methods then share.
 */
using System;

namespace MellaVio
{
    class DirectNumber
    {
        private string path;
        private Microsoft.Win32.RegistryKey regKey;

        private Form1 form1;
        private FunctionClass funClass;

        public DirectNumber(Form1 f1)
        {
            form1 = f1;
            funClass = form1.funClass;

            path = funClass.registryPath + "DN\\";
            regKey = Microsoft.Win32.Registry.CurrentUser;
            // CreateSubKey opens the key if it exists or creates it, returning a writable handle
            // kept for later reads and writes.
            regKey = regKey.CreateSubKey(path);   
        }
        
        /// <summary>
        /// Returns the fields of the record with the longest prefix that number starts with, or an
        /// empty array if none matches; with prefixes "1" and "123", "12345" picks "123".
        /// </summary>
        public string[] GetPrefixInfo(string number)
        {
            string numbers = "";
            numbers = (string)regKey.GetValue("number", numbers);
            if (numbers == "")
                return new string[0];

            string[] firstPart = funClass.ParseString(numbers, "*");
            int index = -1;
            int max = 0;
            for (int i = 0; i < firstPart.Length; i++)
            {
                string[] secondPart = funClass.ParseString(firstPart[i], ";");
                if (number.StartsWith(secondPart[0]))
                {
                    if (secondPart[0].Length > max)
                    {
                        max = secondPart[0].Length;
                        index = i;
                    }
                }
            }
            // max stays zero when nothing matched, so index is used only after a match.
            if (max > 0)
                return funClass.ParseString((funClass.ParseString(numbers, "*"))[index], ";");
            else
                return new string[0];
        }

        /// <summary>
        /// Appends info as a new record unless one with the same prefix already exists; existing
        /// records are never updated.
        /// </summary>
        public void AddRegistryPrefixInfo(string[] info)
        {
            if (info.Length == 0)
                return;

            string numbers = "";
            numbers = (string)regKey.GetValue("number", numbers);
            if (numbers == "")
            {
                // The first record is written without a leading '*'.
                numbers = info[0];
                for (int i = 1; i < info.Length; i++)
                    numbers = numbers + ";" + info[i];
                regKey.SetValue("number", numbers);
                return;
            }

            string[] firstPart = funClass.ParseString(numbers, "*");
            bool found = false;
            for (int i = 0; i < firstPart.Length; i++)
            {
                string[] secondPart = funClass.ParseString(firstPart[i], ";");
                if (secondPart[0] == info[0])
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                numbers = numbers + '*' + info[0];
                for (int i = 1; i < info.Length; i++)
                    numbers = numbers + ';' + info[i];
                regKey.SetValue("number", numbers);
            }
        }
    }
}
