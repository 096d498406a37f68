/*
 * Wraps shared helpers that a Form1 instance calls. The helpers cover localized message lookup,
 * message boxes, registry settings, number parsing and server replies. LoadPlugin must run first:
 * it fills selectLang from an embedded resource, and GVFP reads that array. ShowUserInfo and
 * ShowUserError pass GVFP text to ViewMessage. ViewMessage also writes to the form's mayActiveForm
 * flag. Registry access goes to one subkey under the current user, named by registryPath. Both
 * IsSimEston and SaveParameters use it, and SaveParameters passes the same path on to the form's
 * systemInfo.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MellaVio
{
    public class FunctionClass
    {
        public string idDiller
        {
            get
            {
                return this.idDillerConst;
            }
        }
        /// <summary>
        /// Holds the active language lines, one entry per resource line. It stays empty until
        /// LoadPlugin finds at least one usable line, so GVFP returns "" before that.
        /// </summary>
        public string[] selectLang = new string[] {};

        private TypeMakeCall typeMakeCallConst;
        private string idDillerConst = "101";
        /// <summary>
        /// Relative to HKEY_CURRENT_USER. CreateSubKey opens this key if it exists and creates it
        /// otherwise, so reads never fail for lack of the key.
        /// </summary>
        private string registryPathConst = @"Software\MellaVioInfo\";
        private string logNamePathConst = @"\BelvoniaLog";
        private string debugEMailConst = "debug@mail.example";
        private Form1 form1;

        public FunctionClass(Form1 f1)
        {
            this.form1 = f1;
        }

        public TypeMakeCall typeMakeCall
        {
            get
            {
                return this.typeMakeCallConst;
            }
        }

        public string registryPath
        {
            get
            {
                return this.registryPathConst;
            }
        }
        public string logNamePath
        {
            get
            {
                return this.logNamePathConst;
            }
        }
        public string debugEMail
        {
            get
            {
                return this.debugEMailConst;
            }
        }

        /// <summary>
        /// Reads a semicolon-separated list of prefixes from the registry value EstonIMSI and
        /// returns true when imsi starts with any of them. For example, a stored "111;222" matches
        /// "2225..." on its second entry. An empty element, from ";;" or a trailing ';', matches
        /// every imsi because StartsWith("") is true.
        /// </summary>
        public bool IsSimEston(string imsi)
        {
            RegistryKey regAppSettings = Registry.CurrentUser;
            regAppSettings = regAppSettings.CreateSubKey(this.registryPath);
            string estonIMSI = "";
            estonIMSI = (string)regAppSettings.GetValue("EstonIMSI", estonIMSI);
            regAppSettings.Close();
            // A missing value and an empty value both come back as "", so both fall back to the
            // built-in prefix.
            if (estonIMSI == "")
            {
                estonIMSI = "24801";
            }
            string[] ests = estonIMSI.Split(new char[] { ';' });
            for (int i = 0; i < ests.Length; i++)
            {
                if (imsi.StartsWith(ests[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows a modal box with an empty caption and returns the user's choice. Info, error and
        /// warning get an OK button, so a Yes or No result only comes from other TypeMess values.
        /// </summary>
        public DialogResult ViewMessage(string text, TypeMess typeMess)
        {
            this.form1.mayActiveForm = false;
            MessageBoxButtons messButtons = MessageBoxButtons.OK;
            MessageBoxIcon messIcon;
            switch (typeMess)
            {
                case TypeMess.info:
                    messIcon = MessageBoxIcon.Asterisk;
                    break;
                case TypeMess.error:
                    messIcon = MessageBoxIcon.Error;
                    break;
                case TypeMess.warning:
                    messIcon = MessageBoxIcon.Warning;
                    break;
                // Any TypeMess other than the three above is treated as a question, with Yes and
                // No buttons.
                default:
                    messButtons = MessageBoxButtons.YesNo;
                    messIcon = MessageBoxIcon.Question;
                    break;
            }
            DialogResult dlgRes;
            if (text == null)
            {
                text = "No message";
            }
            // The finally block sets mayActiveForm back to true even if Show throws, so the form
            // does not stay blocked after a failed box.
            try
            {
                dlgRes = MessageBox.Show(text, "", messButtons, messIcon, MessageBoxDefaultButton.Button1);
            }
            finally
            {
                this.form1.mayActiveForm = true;
            }
            return dlgRes;
        }

        /// <summary>
        /// Finds the first line equal to section, ignoring case. It then scans the following
        /// "key=value" lines until it meets a line with no '='. It returns the text after the first
        /// '=' of the line whose key matches, ignoring case. It returns "" when the section or key
        /// is absent, or when the value is empty. Because only the first '=' splits the line,
        /// "a=b=c" gives "b=c" for key "a".
        /// </summary>
        public string GVFP(string section, string key)
        {
            try
            {
                for (int i = 0; i < this.selectLang.Length; i++)
                {
                    if (this.selectLang[i].ToLower() == section.ToLower())
                    {
                        // Steps off the section line onto its first entry. The for loop's own
                        // increment does not run, because the method either returns or breaks.
                        i++;
                        //Найдено имя формы
                        int indf = this.selectLang[i].IndexOf('=');
                        while (indf != -1)
                        {
                            //Поиск параметра
                            if (key.ToLower() == this.selectLang[i].Substring(0, indf).ToLower())
                            {
                                if (indf + 1 < this.selectLang[i].Length)
                                {
                                    return this.selectLang[i].Substring(indf + 1);
                                }
                                else
                                {
                                    return "";
                                }
                            }
                            i++;
                            // If the section's entries run to the end of the array, this index
                            // goes past it and throws. The catch below turns that into "".
                            indf = this.selectLang[i].IndexOf('=');
                        }
                        break;
                    }
                }
            }
            catch
            {
                return "";
            }
            return "";
        }

        /// <summary>
        /// Splits the English resource, or for any other language the Russian one, into CRLF lines.
        /// It then copies the usable ones into a new array of exactly the right size. Any exception
        /// is swallowed.
        /// </summary>
        public void LoadPlugin(Language curLanguage)
        {
            try
            {
                string[] ss;
                if (curLanguage == Language.english)
                {
                    ss = this.ParseString(Properties.Resources.plEnglishPC, "\r\n");
                }
                else
                {
                    ss = this.ParseString(Properties.Resources.plRussianPC, "\r\n");
                }
                int k = 0;
                for (int i = 0; i < ss.Length; i++)
                {
                    // Skips null or empty lines and lines starting with '/', so blank lines and
                    // comment lines never reach selectLang. The same test is used in both passes,
                    // which keeps the count and the copy in step.
                    if (ss[i] != null && ss[i].Length > 0 && ss[i][0] != '/')
                    {
                        k++;
                    }
                }
                // With no usable lines, the earlier contents of selectLang stay in place.
                if (k == 0)
                {
                    return;
                }
                this.selectLang = new string[k];
                k = 0;
                for (int i = 0; i < ss.Length; i++)
                {
                    if (ss[i] != null && ss[i].Length > 0 && ss[i][0] != '/')
                    {
                        // Turns the two characters backslash and 'n' into a real CRLF, so resource
                        // values can hold line breaks.
                        selectLang[k] = ss[i].Replace(@"\n", "\r\n");
                        k++;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Splits s on the whole string subS, in order. A separator at the very end adds no
        /// trailing empty item, but doubled separators do. For example, "a\r\n\r\nb" gives
        /// {"a","","b"} and "a\r\n" gives {"a"}. An empty s gives an empty array.
        /// </summary>
        public string[] ParseString(string s, string subS)
        {
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            if (subS == "")
            {
                // An empty separator would never advance the loop, so the whole input comes back
                // as one item.
                return new string[] { s };
            }
            while (s != "")
            {
                int ind = s.IndexOf(subS, 0);
                if (ind == -1)
                {
                    list.Add(s);
                    break;
                }
                list.Add(s.Substring(0, ind));
                // When the separator ends the string, s becomes "" and the loop stops without
                // adding an empty last item.
                if (ind + subS.Length < s.Length)
                {
                    s = s.Substring(ind + subS.Length);
                }
                else
                {
                    s = "";
                }
            }
            string[] res;
            res = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                res[i] = (string)list[i];
            }
            return res;
        }

        /// <summary>
        /// Logs first, then writes the form's settings to the registry key. After closing the key,
        /// it hands the same path to systemInfo so that object saves its own values there.
        /// </summary>
        public void SaveParameters(string versText)
        {
            this.form1.WriteToLog("Сохранение параметров");
            RegistryKey regAppSettings = Registry.CurrentUser;
            regAppSettings = regAppSettings.CreateSubKey(this.registryPath);
            regAppSettings.SetValue("activeProgram", this.form1.activeProgram);
            if (this.form1.curLanguage == Language.english)
            {
                regAppSettings.SetValue("curLanguage", "english");
            }
            else
            {
                // Every language other than English is stored as "russian".
                regAppSettings.SetValue("curLanguage", "russian");
            }
            regAppSettings.SetValue("typeConnect", this.form1.typeConnect.ToString());
            regAppSettings.SetValue("writeLog", this.form1.writeLog.ToString());
            regAppSettings.SetValue("tempEMail", this.form1.tempEMail);
            regAppSettings.SetValue("VersNum", versText);
            regAppSettings.Close();
            this.form1.systemInfo.SaveParameters(this.registryPath);
        }

        /// <summary>
        /// Pads 1 to 9 with a leading zero, so 7 becomes "07", and returns 10 to 99 as they are.
        /// Anything outside 1 to 99 gives "00". That covers 0, so an hour, minute or second of 0
        /// still gives "00".
        /// </summary>
        public string ConvertToTwoDigit(int digit)
        {
            if (digit < 1 || digit > 99)
            {
                return "00";
            }
            string res = "";
            if (digit < 10)
            {
                res = "0";
            }
            res += digit.ToString();
            return res;
        }

        /// <summary>
        /// Ф-ия создания ключа регистрации при подключении через GPRS
        /// </summary>
        public string CreateGPRSRegisterCode()
        {
            string key = "";
            // Builds a 14-digit code: four-digit year, then month, day, hour, minute and second as
            // two digits each, all from one reading of the clock.
            DateTime now = DateTime.Now;
            key = now.Year.ToString();
            key += ConvertToTwoDigit(now.Month);
            key += ConvertToTwoDigit(now.Day);
            key += ConvertToTwoDigit(now.Hour);
            key += ConvertToTwoDigit(now.Minute);
            key += ConvertToTwoDigit(now.Second);
            return key;
        }

        /// <summary>
        /// Writes each character twice, so "ab" becomes "aabb". An empty input gives "".
        /// </summary>
        public string DoubleString(string mes)
        {
            string res = "";
            for (int i = 0; i < mes.Length; i++)
            {
                res += mes[i];
                res += mes[i];
            }
            return res;
        }

        /// <summary>
        /// Returns the first line of the codes resource that number starts with, in resource order.
        /// An earlier, shorter prefix therefore wins over a longer one listed later. A blank line
        /// in the resource would match every number.
        /// </summary>
        public string GetCodeFromNumber(string number)
        {
            string codes = MellaVio.Properties.Resources.codes;
            string[] cds = this.ParseString(codes, "\r\n");
            for (int i = 0; i < cds.Length; i++)
            {
                if (number.StartsWith(cds[i]))
                {
                    return cds[i];
                }
            }
            return "Unknown";
        }

        /// <summary>
        /// Opens the phone call log, seeks to its beginning and reads that one entry. It returns
        /// the entry's roaming flag. Any failed native step returns false.
        /// </summary>
        public bool IsRoamingOn()
        {
            IntPtr ph = IntPtr.Zero;
            bool resRoam = false;
            CALLLOGENTRY entry = new CALLLOGENTRY();
            try
            {
                // The native call reads cbSize to learn the structure's size, so it is set from
                // the marshaled layout before the entry is fetched.
                entry.cbSize = (uint)Marshal.SizeOf(typeof(CALLLOGENTRY));
                uint cRow = 0;
                NativeTapi.PhoneOpenCallLog(ref ph);
                if (ph == IntPtr.Zero)
                {
                    return false;
                }
                int res = NativeTapi.PhoneSeekCallLog(ph, NativeTapi.CALLLOGSEEK_BEGINNING, 0, ref cRow);
                if (res != 0)
                {
                    return false;
                }
                res = NativeTapi.PhoneGetCallLogEntry(ph, ref entry);
                if (res != 0)
                {
                    //Ошибка
                    return false;
                }
                resRoam = entry.fRoam;
            }
            finally
            {
                // The handle is closed only if it was opened, including on the early returns
                // above.
                if (ph != IntPtr.Zero)
                {
                    NativeTapi.PhoneCloseCallLog(ph);
                }
            }
            return resRoam;
        }

        /// <summary>
        /// Dispatches a server reply by its first field, ignoring case. It requires at least one
        /// element. Each known command also needs a minimum field count. A command with too few
        /// fields drops through to the final else, which shows all fields joined with no separator.
        /// Success replies also clear the matching pending fields on the form.
        /// </summary>
        public void ShowUserInfo(string[] data)
        {
            if (data[0].ToLower() == "balance" && data.Length > 3)
            {
                //Информация о балансе
                if (data[3] != "0.00")
                {
                    this.ViewMessage(this.GVFP("Form1", "FbalanceInfo1") + data[1] + this.GVFP("Form1", "FbalanceInfo2") + data[2] + this.GVFP("Form1", "FbalanceInfo3") + data[3] + this.GVFP("Form1", "FbalanceInfo4"), TypeMess.info);
                }
                else
                {
                    // A charge of exactly "0.00" shows only the first amount, leaving out the
                    // middle texts and data[2] and data[3].
                    this.ViewMessage(this.GVFP("Form1", "FbalanceInfo1") + data[1] + this.GVFP("Form1", "FbalanceInfo4"), TypeMess.info);
                }
                return;
            }
            if (data[0].ToLower() == "smssend" && data.Length > 1)
            {
                //Статус отправки SMS
                if (data[1] == "1")
                {
                    // The pending SMS text and numbers are cleared only on success, so a failed
                    // send keeps them for another try.
                    this.form1.sendTextSMS = "";
                    this.form1.sendNumbersSMS = "";
                    this.ViewMessage(this.GVFP("Form1", "FsmsSendOK"), TypeMess.info);
                }
                else
                {
			this.ViewMessage(this.GVFP("Form1", "FsmsSendErr"), TypeMess.error);
                }
                return;
            }
            if (data[0].ToLower() == "mailsend" && data.Length > 1)
            {
                //Статус отправки E-Mail
                if (data[1] == "1")
                {
                    this.form1.emTo = this.form1.emSubj = this.form1.emText = "";
                    this.ViewMessage(this.GVFP("Form1", "FmailSendOK"), TypeMess.info);
                }
                else
                {
			this.ViewMessage(this.GVFP("Form1", "FmailSendErr"), TypeMess.error);
                }
                return;
            }
            if (data[0].ToLower() == "cost" && data.Length > 3)
            {
                //Получение цен на соединение и звонок
                if (data[1] == "")
                {
                    // An empty first field means no price was returned, so the pending number and
                    // action are left unchanged.
                    this.ViewMessage(this.GVFP("Form1", "FerrorCostInfo"), TypeMess.info);
                    return;
                }
                this.form1.sendNumber = "";
                // In redirect-cost mode, only data[2] is shown and the mode is reset to none.
                if (this.form1.selectAction == SelectAction.pnCostRedirect)
                {
                    this.form1.selectAction = SelectAction.none;
                    this.ViewMessage(this.GVFP("Form1", "FpnCostInfo1") + data[2] + this.GVFP("Form1", "FcostInfo5"), TypeMess.info);
                    return;
                }
                string calcResult = "Er";
                try
                {
                    // Adds the two prices using the current culture's number format. If either
                    // value fails to parse, the text stays "Er".
                    calcResult = Convert.ToString(Convert.ToDouble(data[2]) + Convert.ToDouble(data[3]));
                }
                catch
                {
                    try
                    {
                        // Retries with dots replaced by commas, so "1.5" and "2" can still give
                        // 3.5 under a culture whose decimal separator is a comma.
                        data[2] = data[2].Replace('.', ',');
                        data[3] = data[3].Replace('.', ',');
                        calcResult = Convert.ToString(Convert.ToDouble(data[2]) + Convert.ToDouble(data[3]));
                    }
                    catch
                    {
                    }
                }
                this.ViewMessage(this.GVFP("Form1", "FcostInfo1") + data[1] + this.GVFP("Form1", "FcostInfo2") + calcResult + this.GVFP("Form1", "FcostInfo5"), TypeMess.info);
                return;
            }
            if (data[0].ToLower() == "addbalance" && data.Length > 2)
            {
                this.form1.sendPin = this.form1.sendSimNumber = "";
                this.ViewMessage(this.GVFP("Form1", "FaddBalanceInfo1") + data[1] + this.GVFP("Form1", "FaddBalanceInfo2") + data[2] + this.GVFP("Form1", "FaddBalanceInfo3"), TypeMess.info);
                return;
            }
            if (data[0].ToLower() == "forward" && data.Length > 1)
            {
                // Removes the first three characters when the number starts with "0#0". The result
                // is shown, then stored as the redirect number.
                if (data[1].StartsWith("0#0"))
                {
                    data[1] = data[1].Substring(3);
                }
                this.ViewMessage(this.GVFP("Form1", "FredirectionInfo") + data[1], TypeMess.info);
                this.form1.systemInfo.redirectNumber = data[1];
                this.form1.sendRedirectNumber = "";

            }
            else
            {
                // This branch is reached for any unknown command, and for a known one with too few
                // fields.
                string res = "";
                for (int i = 0; i < data.Length; i++)
                {
                    res += data[i];
                }
                this.ViewMessage(res, TypeMess.info);
            }
        }

        /// <summary>
        /// Looks up data[0] in the ErrorCode section of the language lines. An unknown code shows
        /// all fields joined with no separator. Code "8" appends data[2], so it needs at least
        /// three elements.
        /// </summary>
        public void ShowUserError(string[] data)
        {
            string curError = this.GVFP("ErrorCode", data[0]);
            if (curError == "")
            {
                for (int i = 0; i < data.Length; i++)
                {
                    curError += data[i];
                }
                this.ViewMessage(curError, TypeMess.error);
                return;
            }
            if (data[0] == "8")
            {
                curError += data[2];
            }
            this.ViewMessage(curError, TypeMess.error);
        }

        #region Редко используемые ф-ии

        /// <summary>
        /// Конвертация даты в количество миллисекунд
        /// </summary>
        public Int64 FromDateTimeToInt(DateTime dt)
        {
            // Counts milliseconds from the start of the month, using day of month, hour, minute,
            // second and millisecond. Month and year are not included, so equal results recur each
            // month. For example, day 2 at 01:00:00.000 gives 2*86400000 + 3600000 = 176400000.
            Int64 res = dt.Millisecond;
            res += dt.Second * 1000;
            res += dt.Minute * 60 * 1000;
            res += dt.Hour * 60 * 60 * 1000;
            // The 24L makes this product a long. With int arithmetic, day 31 would give
            // 31*86400000 = 2678400000, which is past int.MaxValue (2147483647).
            res += dt.Day * 24L * 60 * 60 * 1000;
            return res;
        }

        #endregion
    }
}
