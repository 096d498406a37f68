/*
 * Main window of a phone client that sends calls, balance checks, personal-number management and
 * e-mail requests to a remote service over one of four channels: DTMF tones on a TAPI call, SMS,
 * GPRS HTTP requests or USSD. A one-shot start timer loads settings from the phone and the
 * registry, picks the channel and registers the device. After that, TAPI events in LineCallBack
 * catch outgoing calls and turn them into service requests. Replies come back either as
 * intercepted SMS (interceptor_MessageReceived) or as GPRS hashtables (ShowResult); both parse the
 * same semicolon-separated format, update the shared systemInfo and persist it through
 * funClass.SaveParameters. CreateOutputMessage builds every request string from public send* and
 * dn* fields that the dialog forms fill in before a request starts.
 */
namespace MellaVio {
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Threading;
	using System.Runtime.InteropServices;
	using System.Text;
	using Microsoft.WindowsMobile.PocketOutlook.MessageInterception;
	using Microsoft.WindowsMobile.PocketOutlook;
	using System.Xml.XPath;
	using Timer = System.Windows.Forms.Timer;

	/// <summary>
	/// All connection state lives in fields shared by the form's event handlers, the TAPI callback
	/// and the SMS handler. There is no locking, so the order of work comes only from the flags
	/// below and from the *Invoke wrappers, which wait for each call to finish.
	/// </summary>
	public class Form1 : Form {
		private IContainer	components;
		private MainMenu	mainMenu1;
		private MenuItem	menuItem2;
		public string[]		selectLang		= new string[0];
		/// <summary>
		/// TAPI handles. hLineApp comes from lineInitializeEx and hLine from lineOpen on device 0;
		/// DeinitializeTAPI closes both. lphCall is overwritten with whichever call the latest
		/// event or lineMakeCall refers to.
		/// </summary>
		private IntPtr		hLineApp		= IntPtr.Zero;
		private IntPtr		hLine			= IntPtr.Zero;
		private IntPtr		lphCall			= IntPtr.Zero;
		private Timer		timer1;
		private MessageInterceptor smsInterseptor;
		/// <summary>
		/// Request payloads filled by the dialog forms or by call interception and read by
		/// CreateOutputMessage. The phone-number payloads are passed through TruncateSendPhoneCall
		/// first, so they hold digits only.
		/// </summary>
		public string		sendPhoneCall	= "";
		public string		sendSimNumber	= "";
		public string		sendPin			= "";
		public string		sendNumber		= "";
		public string		sendRedirectNumber = "";
		private int			countCalls;
		/// <summary>
		/// True while outgoing calls may be intercepted and new requests may start. SetLabel clears
		/// it while a request waits for its answer, and timer1, timer3 or a reply set it back. Most
		/// menu actions refuse to run while it is false.
		/// </summary>
		private bool		interseptCall	= true;
		/// <summary>
		/// Gates WriteToLog. It is read from the registry at startup and changed through LogForm.
		/// </summary>
		public bool			writeLog		= true;
		public GPRSAction	gprsAction;
		public FunctionClass funClass;
		private GPRSConnectionClass gprsConn;
		private Timer		timer2;
		private Label		label7;
		/// <summary>
		/// Active request channel. saveTypeConnect keeps the value from before the startup channel
		/// dialog, so a failed GPRS setup can fall back to SMS when SMS was used before.
		/// </summary>
		public TypeConnection typeConnect	= TypeConnection.none;
		public TypeConnection saveTypeConnect = TypeConnection.none;
		/// <summary>
		/// dtmfAction is the request in flight and decides what a caller-ID event does.
		/// dtmfActionSave is set only by PNCost, so that the later number reply shows prices
		/// instead of offering a purchase.
		/// </summary>
		public DTMFAction	dtmfAction		= DTMFAction.none;
		private DTMFAction	dtmfActionSave	= DTMFAction.none;
		/// <summary>
		/// Set at startup from the SIM's IMSI. When true, every request goes out by USSD and
		/// automatic call interception is skipped.
		/// </summary>
		public bool			useUSSD			= false;
		/// <summary>
		/// When true, incoming replies bring this form to the front before anything is shown.
		/// </summary>
		public bool			mayActiveForm	= true;
		/// <summary>
		/// User switch for automatic interception, read from the registry; any stored value except
		/// "False" means on.
		/// </summary>
		public bool			activeProgram;
		/// <summary>
		/// Code created by funClass at startup and appended both to the GPRS registration URL and
		/// to the registration request string.
		/// </summary>
		private string		gprsRegisterCode= "";
		private Label		label8;
		private PictureBox	pictureBox1;
		private MenuItem	menuItem1;
		private Timer		timerStart;
		private Label		infoLabel;
		private Label		labelActive;
		private Label		labelTypeConnect;
		private Label		labelExit;
		private Label		labelPersNum;
		private PictureBox	pictureActive;
		private PictureBox	pictureTypeConnect;
		private PictureBox	pictureExit;
		private PictureBox	picturePersNumber;
		private ImageList	imageList;
		private PictureBox	pictureRegister;
		private PictureBox	pictureHelp;
		private Label		labelRegister;
		private Label		labelHelp;
		public SystemInfo	systemInfo;
		/// <summary>
		/// Payload of the SMS-sending request. InsertTextSMS turns sendNumbersSMS into a
		/// ';'-separated list of digit strings.
		/// </summary>
		public string		sendTextSMS;
		public string		sendNumbersSMS;
		public DNAction		dnAction;
		/// <summary>
		/// dnDelete, dnAdd and dnChange hold the personal number that a request is about. Each is
		/// cleared when its reply arrives.
		/// </summary>
		public string		dnDelete;
		public string		dnAdd;
		public string		dnChange;
		/// <summary>
		/// Address entered but not yet confirmed by a registration. The literal "noemail" is
		/// treated as no address, and a completed registration that carries an address clears this
		/// field.
		/// </summary>
		public string		tempEMail;
		public SelectAction selectAction;
		public Language		curLanguage;
		private bool		showExitQuestion= true;
		/// <summary>
		/// Set by RegisterGPRSForm when manual GPRS settings were applied; InitializeGPRS and
		/// SettingGPRS read it after the dialog closes.
		/// </summary>
		public bool			isRegisterGPRS	= false;
		/// <summary>
		/// Report period from OrderReportForm. An empty dateStart means the user cancelled.
		/// </summary>
		public string		dateStart;
		public string		dateStop;
		/// <summary>
		/// Filled by EMailMessageForm and cleared after a successful send.
		/// </summary>
		public string		emTo;
		public string		emText;
		public string		emSubj;
		/// <summary>
		/// Cursor in the two-column by three-row icon grid: posX 0..1 picks the column and posY
		/// 0..2 the row. Select, Action and the picture setters all read it.
		/// </summary>
		private int			posX			= 0;
		private int			posY			= 0;
		/// <summary>
		/// Re-entry guard shared by Select and the key replay in Form1_KeyDown.
		/// </summary>
		private bool		isBlock			= false;
		private Label		label1;
		private Label		label2;
		private Timer timer3;
		private Label label3;

		/// <summary>
		/// Delegate types used by the *Invoke wrappers to run the matching method on the form's
		/// thread, plus the signature of the native TAPI callback.
		/// </summary>
		private delegate void	CallQueryDelegate(DTMFAction dtmfAct);
		private delegate string TruncateSendPhoneCallDelegate(string str);
		private delegate void	ViewInfoDelegate(string text, Cursor cursor, int len);
		private delegate void	WriteToLogDelegate(string str);
		private delegate void	VibratorDelegate();
		private delegate void	HideInfoDelegate();
		private delegate void	SetLabelDelegate(string text);
		private delegate bool	IsInterseptDelegate(string str, string ownNumber);
		private delegate void	CallBackDelegate(int hDevice, int dwMsg, int dwCallbackInstance, 
							int dwParam1, int dwParam2, int dwParam3);
		private delegate void	ActiveCallInfoWindowDelegate();
		/// <summary>
		/// Stored in a field so that the delegate behind callBackPointer is not garbage-collected
		/// while TAPI still holds the pointer.
		/// </summary>
		private CallBackDelegate	callBackDelegate;
		private IntPtr				callBackPointer;
		/// <summary>
		/// Set when a DTMF-mode call is answered. The CONNECTED state event sends dtmfDigits only
		/// while it is set, and clears it first so the digits go out once.
		/// </summary>
		private bool		isConnected		= false;
		/// <summary>
		/// Set in the caller-ID branch when digits were queued. ShowResult reuses it as its
		/// own-number-changed marker during registration.
		/// </summary>
		private bool		flag			= false;
		private string		dtmfDigits		= "";

		/// <summary>
		/// Builds the controls, system info and helper, then arms the SMS interceptor. The
		/// interceptor notifies and deletes every message whose body starts with "TT.on", compared
		/// case-sensitively. Because its second argument is true, MessageReceived is raised on the
		/// form's thread. No TAPI or GPRS work starts here; that begins in timerStart_Tick.
		/// </summary>
		public Form1() {
			InitializeComponent();
			systemInfo = new SystemInfo();
			funClass = new FunctionClass(this);

			smsInterseptor = new MessageInterceptor(
				InterceptionAction.NotifyAndDelete, true);
			smsInterseptor.MessageCondition = new MessageCondition(
				MessageProperty.Body,
				MessagePropertyComparisonType.StartsWith, "TT.on", 
				true);
			smsInterseptor.MessageReceived += new MessageInterceptorEventHandler(interceptor_MessageReceived);
		}//public Form1()

		/// <summary>
		/// Handles an intercepted reply SMS. Senders that are not in systemInfo.smsGateway
		/// (compared without a leading '+') are only shown and logged. For known senders the
		/// lower-cased body is split into an operation code and ';' fields, the trailing login is
		/// checked and removed, and the switch updates gateways, registration data or personal
		/// numbers. Every branch that ends with break is persisted by SaveParameters. A branch that
		/// returns early skips both saving and the final log line.
		/// </summary>
		private void interceptor_MessageReceived(object sender, MessageInterceptorEventArgs e) {
			try {
				SmsMessage mes = (SmsMessage)e.Message;
				string text = mes.Body.ToLower();
				Recipient rec = mes.From;
				int i;
				bool fromGateway = false;
				for (i = 0; i < systemInfo.smsGateway.Length; i++) {
					if (rec.Address.TrimStart('+') == systemInfo.smsGateway[i].TrimStart('+')) {
						fromGateway = true;
						break;
					}//if
				}//for
				// The interceptor has already removed such a message from the inbox, so its text
				// is shown to the user and logged instead of being processed.
				if (!fromGateway) {
					if (mayActiveForm) this.Activate();
					VibratorInvoke();
					WriteToLogInvoke(funClass.GVFP("Form1", "FsystemMess1") + 
							rec.Address + ":\r\n" + mes.Body + "\r\n" + 
							funClass.GVFP("Form1", "FsystemMess2"));
					funClass.ViewMessage(funClass.GVFP("Form1", "FsystemMess1") 
							+ rec.Address + ":\r\n" + mes.Body + "\r\n" + 
							funClass.GVFP("Form1", "FsystemMess2"), TypeMess.error);
					return;
				}//if
				WriteToLogInvoke("Перехватили входящую sms: " + mes.Body + " от " + rec.Address);
				HideInfoInvoke();
				// The interception state is restored here only in SMS mode, or in GPRS mode before
				// the own number is known. Other modes leave it to the timers or to the reply
				// branches.
				if (typeConnect == TypeConnection.sms || 
						(typeConnect == TypeConnection.gprs && systemInfo.OwnNumber == "")) 
					SetLabelInvoke(funClass.GVFP("Form1", "FIntersept"));
				//проверили, что sms действительно от терминала - выделили код операции
				int k = 6;
				string[] arr = new string[] { "", "" };
				while (k < text.Length && text[k] != ';') 
					arr[0] += text[k++];
				k++;
				if (k < text.Length) arr[1] = text.Substring(k).TrimEnd(new char[] { ';', ' ' });
				string[] arrr = arr[1].Split(new char[] { ';' });

				//перед регистрируемся, чтобы сбросить счётчик
				if (arrr[arrr.Length - 1] != systemInfo.login && systemInfo.login != "" && arr[0] != "9" && arr[0] != "15") {
					WriteToLogInvoke("Обнаружили, что логины не совпадают. Перерегистрируемся");
					CallRegister();
					return;
				}//if

				string[] myArr;
				// Operation 9 keeps every field. All other operations drop the trailing login, so
				// the example gives myArr = {"3", "abc"}.
				if (arr[0] != "9") {
					myArr = new string[arrr.Length - 1];
					for (i = 0; i < myArr.Length; i++) myArr[i] = arrr[i];
				}//if
				else {
					myArr = new string[arrr.Length];
					arrr.CopyTo(myArr, 0);
				}//else
				switch (arr[0]) {
					case "1":	//задание gsm-gateway для регистрации
						// Needs exactly an old and a new gateway. The first smsGateway entry equal
						// to the old one is replaced; if none matches, nothing changes.
						if (myArr.Length != 2) break;
						for (i = 0; i < systemInfo.smsGateway.Length; i++) {
							if (myArr[0] == systemInfo.smsGateway[i]) {
								systemInfo.smsGateway[i] = myArr[1];
								break;
							}//if
						}//for
						break;
					case "2":	//gsm-gateway для приёма информации (добавление)
						// The name/list pair is rebuilt directly from arr[1], not from myArr: the
						// text before the first ';' is the gateway and the rest is its list. A
						// gateway that is already stored ends the handler without saving.
						myArr = new string[2] { "", "" };
						for (i = 0; i < arr[1].Length && arr[1][i] != ';'; i++) myArr[0] += arr[1][i];
							i++;
						if (i < arr[1].Length) myArr[1] = arr[1].Substring(i);
						for (i = 0; i < systemInfo.gsmGateway.Count; i++) {
							string[] zap = (string[])systemInfo.gsmGateway[i];
							if (zap[0] == myArr[0]) return;
						}//for(i)
						// The listed items are removed from every stored gateway before the new
						// one is added, which keeps each item under one gateway. Example: with
						// {"A", "x;y"} stored and a new gateway B listing y;z, A is left with "x"
						// and B is appended with its own list.
						string[] udal1 = myArr[1].Split(new char[] { ';' });
						for (i = 0; i < systemInfo.gsmGateway.Count; i++) {
							string[] zap = (string[])systemInfo.gsmGateway[i];
							string[] zap1 = zap[1].Split(new char[] { ';' });
							for (int j = 0; j < zap1.Length; j++) {
								for (int k1 = 0; k1 < udal1.Length; k1++) {
									if (udal1[k1] == zap1[j]) zap1[j] = "";
								}//for(k1)
							}//for(j)
							// Rejoins the surviving items with ';'. Items that were blanked are
							// skipped, and TrimEnd removes the last separator, so the list never
							// gets empty slots.
							zap[1] = "";
							for (int j = 0; j < zap1.Length; j++) {
								if (zap1[j] != "") zap[1] += zap1[j] + ";";
							}//for(j)
							zap[1] = zap[1].TrimEnd(';');
						}//for(i)
						systemInfo.gsmGateway.Add(myArr);
						// SelectGSMGateway runs after every change to the gateway list.
						systemInfo.SelectGSMGateway();
						break;
					case "3":	//gsm-gateway для обновления информации
						myArr = new string[2] { "", "" };
						for (i = 0; i < arr[1].Length && arr[1][i] != ';'; i++) myArr[0] += arr[1][i];
							i++;
						if (i < arr[1].Length) myArr[1] = arr[1].Substring(i);
						// Moves items to an existing gateway. If the named gateway is found, the
						// items are first stripped from every entry, the target included, and then
						// appended to the target. Example: a target holding "q;y" that receives
						// y;z ends with "q;y;z". An unknown gateway name changes nothing.
						int pos = -1;
						for (i = 0; i < systemInfo.gsmGateway.Count; i++) {
							string[] zap = (string[])systemInfo.gsmGateway[i];
							if (zap[0] == myArr[0]) {
								pos = i;
								break;
							}//if
						}//for(i)
						if (pos > -1) {
							string[] udal2 = myArr[1].Split(new char[] { ';' });
							for (i = 0; i < systemInfo.gsmGateway.Count; i++) {
								string[] zap = (string[])systemInfo.gsmGateway[i];
								string[] zap1 = zap[1].Split(new char[] { ';' });
								for (int j = 0; j < zap1.Length; j++) {
									for (int k1 = 0; k1 < udal2.Length; k1++) {
										if (udal2[k1] == zap1[j]) zap1[j] = "";
									}//for(k1)
								}//for(j)
								zap[1] = "";
								for (int j = 0; j < zap1.Length; j++) {
									if (zap1[j] != "") zap[1] += zap1[j] + ";";
								}//for(j)
								zap[1] = zap[1].TrimEnd(';');
							}//for(i)
							// myArr now refers to the stored array itself, so appending to
							// myArr[1] edits the entry inside gsmGateway in place.
							myArr = (string[])systemInfo.gsmGateway[pos];
							for (i = 0; i < udal2.Length; i++) {
								if (myArr[1].Length > 0) myArr[1] += ";" + udal2[i];
								else myArr[1] += udal2[i];
							}//for
							systemInfo.SelectGSMGateway();
						}//if(pos)
						break;
					case "4":	//gsm-gateway для удаления
						// Removes the first entry whose name equals the whole field text arr[1],
						// then reselects the gateway even if nothing was removed.
						for (i = 0; i < systemInfo.gsmGateway.Count; i++) {
							string[] zap = (string[])systemInfo.gsmGateway[i];
							if (zap[0] == arr[1]) {
								systemInfo.gsmGateway.RemoveAt(i);
								break;
							}//if
						}//for(i)
						systemInfo.SelectGSMGateway();
						break;
					case "5":	//gsm-gateway для приёма информации (перезапись)
						// Only the named gateway is edited: every item listed in the message is
						// removed from its list. Other gateways are left as they are.
						myArr = new string[2] { "", "" };
						for (i = 0; i < arr[1].Length && arr[1][i] != ';'; i++) myArr[0] += arr[1][i];
							i++;
						if (i < arr[1].Length) myArr[1] = arr[1].Substring(i);
						for (i = 0; i < systemInfo.gsmGateway.Count; i++) {
							string[] zap = (string[])systemInfo.gsmGateway[i];
							if (myArr[0] == zap[0]) {
								string[] udal = myArr[1].Split(new char[] { ';' });
								string[] zap1 = zap[1].Split(new char[] { ';' });
								for (int j = 0; j < zap1.Length; j++) {
									for (int k1 = 0; k1 < udal.Length; k1++) {
										if (udal[k1] == zap1[j]) zap1[j] = "";
									}//for(k1)
								}//for(j)
								zap[1] = "";
								for (int j = 0; j < zap1.Length; j++) {
									if (zap1[j] != "") zap[1] += zap1[j] + ";";
								}//for(j)
								zap[1] = zap[1].TrimEnd(';');
								break;
							}//if
						}//for(i)
						systemInfo.SelectGSMGateway();
						break;
					case "7":	//перерегистрация
						CallRegister();
						break;
					case "8":	//сообщение об ошибке
						if (myArr[0] == "3") {
							if (IsNeedRegister(false)) {
								CallRegister();
								break;
							}//if
						}//if
						if (mayActiveForm) this.Activate();
						VibratorInvoke();
						funClass.ShowUserError(myArr);
						break;
					case "9":	//информационное сообщение
						if (mayActiveForm) this.Activate();
						VibratorInvoke();
						funClass.ShowUserInfo(myArr);
						break;
					case "10":	//gsm-gateway (перезапись)
						// Replaces the whole list with bare gateways that have empty item lists.
						// An empty field list leaves the stored list untouched.
						if (myArr.Length > 0) {
							systemInfo.gsmGateway = new ArrayList();
							for (i = 0; i < myArr.Length; i++) {
								string[] gate = new string[] { myArr[i], "" };
								systemInfo.gsmGateway.Add(gate);
							}//for(i)
							systemInfo.SelectGSMGateway();
						}//if(myArr)
						break;
					case "12":	//sms-gateway для приёма информации
						// Replaces the accepted sender list, capped at MaxCountSmsGatewayFrom.
						// With a cap of 3 and five fields, only the first three are kept. These
						// are the senders that the check at the top of this handler accepts.
						if (myArr.Length > 0) {
							if (myArr.Length <= systemInfo.MaxCountSmsGatewayFrom)
								systemInfo.smsGateway = new string[myArr.Length];
							else systemInfo.smsGateway = new string[systemInfo.MaxCountSmsGatewayFrom];
							for (i = 0; i < myArr.Length && i < systemInfo.MaxCountSmsGatewayFrom; i++) 
								systemInfo.smsGateway[i] = myArr[i];
						}//if
						break;
					case "14":	//завершена регистрация абонента
						// Registration finished. Fields 0 to 4 are own number, login, password,
						// redirect number and e-mail; "noemail" keeps the current address. Any
						// further fields are personal numbers written as "number-tariff", so
						// "12345-3" stores 12345 with tariff 3. RegIMSI takes the current IMSI,
						// which is what IsNeedRegister compares next time. A changed own number
						// selects the first-registration message, an unchanged one the repeat
						// message.
						if (myArr.Length >= 5) {
							VibratorInvoke();
							bool flag = false;
							if (systemInfo.OwnNumber != myArr[0]) flag = true;
							systemInfo.RegIMSI = systemInfo.IMSI;
							systemInfo.OwnNumber = myArr[0];
							systemInfo.login = myArr[1];
							systemInfo.password = myArr[2];
							systemInfo.redirectNumber = myArr[3];
							if (myArr[4] != "noemail") {
								systemInfo.eMail = myArr[4];
								tempEMail = "";
							}//if
							systemInfo.SelectGSMGateway();
							// Both arrays are rebuilt with one slot per extra field. A field
							// without '-' leaves its tariff slot null.
							systemInfo.directNumber = new string[myArr.Length - 5];
							systemInfo.directNumberTarif = new string[myArr.Length - 5];
							for (i = 5; i < myArr.Length; i++) {
								string[] temp = myArr[i].Split(new char[] { '-' });
								if (temp.Length > 0) systemInfo.directNumber[i - 5] = temp[0];
								if (temp.Length > 1) systemInfo.directNumberTarif[i - 5] = temp[1];
							}//for
							// The mail account is registered with the credentials just stored, so
							// this call must come after they are assigned.
							ProcessXMLClass.RegisterEMail(systemInfo.login, systemInfo.password, true, funClass);
							if (flag) funClass.ViewMessage(funClass.GVFP("Form1", "FregisterComplete"), TypeMess.info);
							else funClass.ViewMessage(funClass.GVFP("Form1", "FregisterCompleteOneMore"), TypeMess.info);
							this.Select();
						}//if(myArr)
						else WriteToLogInvoke("Ошибка в формате sms");
						break;
					// Number reply. Field 0 is the number, fields 1 and 2 are status flags, fields
					// 3 and 4 are descriptive text, and fields 5 and 6 are amounts. Fewer than
					// seven fields clears both pending actions and stops without saving.
					case "15":	//информация о совершенном звонке
						if (mayActiveForm) this.Activate();
						VibratorInvoke();
						countCalls = 0;
						if (myArr.Length < 7) {
							WriteToLogInvoke("Ошибка в формате sms");
							dtmfAction = DTMFAction.none;
							dtmfActionSave = DTMFAction.none;
							return;
						}//if(myArr)
						// Unless the request was a cost view, a "0" in field 1 shows the
						// FerrorFreeNumber text, and a "0" in field 2 shows the FerrorCash text
						// with both amounts and their sum. Either case ends the handler without
						// storing anything. For a cost view, the same data falls through to the
						// display below.
						if (myArr[1] == "0" || myArr[2] == "0") {
							if (dtmfActionSave != DTMFAction.dnViewQuery) {
								dnAdd = "";
								dtmfAction = DTMFAction.none;
								if (myArr[1] == "0") funClass.ViewMessage(funClass.GVFP("Form1", "FerrorFreeNumber1") 
										+ myArr[0] + funClass.GVFP("Form1", "FerrorFreeNumber2"), TypeMess.error);
								else {
									string temps;
									try {
										myArr[5] = myArr[5].Replace('.', ',');		//на случай, если Culture na POC-е имеет разделитель дробной части '.' 
										myArr[6] = myArr[6].Replace('.', ',');		//на случай, если Culture na POC-е имеет разделитель дробной части '.' 
										temps = Convert.ToString(Convert.ToDouble(myArr[5]) + Convert.ToDouble(myArr[6]));
									}//try
									catch {
										temps = "Er";
									}//catch
									funClass.ViewMessage(funClass.GVFP("Form1", "FerrorCash1")
										+ myArr[0] + funClass.GVFP("Form1", "FerrorCash2") + temps 
										+ funClass.GVFP("Form1", "FerrorCash3") + myArr[5] + 
										funClass.GVFP("Form1", "FerrorCash4") + myArr[6] + funClass.GVFP("Form1", "FerrorCash5"), TypeMess.error);
								}//else
								return;
							}//if(dnvq)
						}//if(0)
						// A cost view only displays the data and clears dtmfActionSave. Otherwise
						// the user is asked to confirm. Yes stores the number in dnAdd and sends a
						// dnRegister request through CallQueryInvoke, whose payload is read from
						// dnAdd.
						if (dtmfActionSave == DTMFAction.dnViewQuery) {	//описываем стоимости
							dnAdd = "";
							dtmfActionSave = DTMFAction.none;
							funClass.ViewMessage(funClass.GVFP("Form1", "FviewConnect1") 
									+ myArr[0] + funClass.GVFP("Form1", "FviewConnect2") + myArr[3] 
									+ funClass.GVFP("Form1", "FviewConnect3") + myArr[4] + funClass.GVFP("Form1", "FviewConnect4") 
									+ myArr[5] + funClass.GVFP("Form1", "FviewConnect5") + myArr[6] 
									+ funClass.GVFP("Form1", "FviewConnect6"), TypeMess.info);
						}//if(dnvq)
						else {	//подтверждаем прямой номер
							dnAdd = "";
							if (myArr[3] == "") myArr[3] = funClass.GVFP("Form1", "Funknown");
							if (myArr[4] == "") myArr[4] = funClass.GVFP("Form1", "Funknown");
							if (funClass.ViewMessage(funClass.GVFP("Form1", "FconfirmConnect1") + 
									myArr[0] + funClass.GVFP("Form1", "FconfirmConnect2") 
									+ myArr[3] + funClass.GVFP("Form1", "FconfirmConnect3") + 
									myArr[4] + funClass.GVFP("Form1", "FconfirmConnect4") + myArr[5] 
									+ funClass.GVFP("Form1", "FconfirmConnect5") + myArr[6] 
									+ funClass.GVFP("Form1", "FconfirmConnect6"), TypeMess.quest)
										== DialogResult.Yes) {
								dnAdd = myArr[0];
								CallQueryInvoke(DTMFAction.dnRegister);
							}//if(Ok)
						}//else
						//записываем в базу
						string[] ar = new string[] { myArr[0], myArr[3], myArr[4], myArr[5], myArr[6] };
						DirectNumber dirNum = new DirectNumber(this);
						dirNum.AddRegistryPrefixInfo(ar);
						break;
					// Purchase result. When field 1 is "0", the error text is shown with field 2.
					// Otherwise field 2 is appended to directNumber by copying into an array one
					// slot longer; directNumberTarif is not resized here.
					case "16":	//добавление прямого номера
						if (mayActiveForm) this.Activate();
						VibratorInvoke();
						countCalls = 0;
						dnAdd = "";
						if (myArr.Length < 3) {
							WriteToLogInvoke("Ошибка в формате sms");
							return;
						}//if(myArr)
						if (myArr[1] == "0") funClass.ViewMessage(funClass.GVFP("Form1", "FerrorAddNumber") 
								+ myArr[2], TypeMess.error);
						else {
							string[] gzap = new string[systemInfo.directNumber.Length];
							systemInfo.directNumber.CopyTo(gzap, 0);
							systemInfo.directNumber = new string[systemInfo.directNumber.Length + 1];
							gzap.CopyTo(systemInfo.directNumber, 0);
							systemInfo.directNumber[systemInfo.directNumber.Length - 1] = myArr[2];
							funClass.ViewMessage(funClass.GVFP("Form1", "FaddnumberOK") +
									myArr[2], TypeMess.info);
						}//else(+)
						break;
					// Release result. Field 0 is the status, field 1 the number and field 2 an
					// optional reason. On success the number is removed by copying every other
					// entry into a shorter array. If the number is not stored, the switch ends
					// without a message but still saves.
					case "17":	//удаление прямого номера
						if (mayActiveForm) this.Activate();
						VibratorInvoke();
						countCalls = 0;
						dnDelete = "";
						if (myArr.Length < 2) {
							WriteToLogInvoke("Ошибка в формате sms");
							return;
						}//if(myArr)
						string ss = funClass.GVFP("Form1", "FdeleteNumber") + myArr[1];
						if (myArr[0] == "0") {
							ss += funClass.GVFP("Form1", "FdeleteNumberErr");
							if (myArr.Length > 2) ss += myArr[2];
							funClass.ViewMessage(ss, TypeMess.error);
						}//if(0)
						else {
							ss += funClass.GVFP("Form1", "FdeleteNumberOK");
							int zap = -1;
							for (i = 0; i < systemInfo.directNumber.Length; i++) {
								if (systemInfo.directNumber[i] == myArr[1]) {
									zap = i;
									break;
								}//if
							}//for
							if (zap == -1) break;
							string[] gzap = new string[systemInfo.directNumber.Length - 1];
							for (i = 0; i < zap; i++) gzap[i] = systemInfo.directNumber[i];
							for (i = zap + 1; i < systemInfo.directNumber.Length; i++) gzap[i - 1] = systemInfo.directNumber[i];
							systemInfo.directNumber = new string[gzap.Length];
							gzap.CopyTo(systemInfo.directNumber, 0);
							funClass.ViewMessage(ss, TypeMess.info);
						}//else(+)
						break;
					// Tariff change result. Field 0 is the status, field 1 the number and field 2
					// the tariff code. Codes 1, 3 and 12 are shown with the checkbox texts of
					// DirNumChangeTarif; any other code is shown as it came.
					case "18":	//изменения условий на прямом номере
						if (mayActiveForm) this.Activate();
						VibratorInvoke();
						dnChange = "";
						if (myArr.Length < 3) {
							WriteToLogInvoke("Ошибка в формате sms");
							return;
						}//if(myArr)
						string s = funClass.GVFP("Form1", "FchangeNumber") + myArr[1];
						if (myArr[0] == "0") {
							s += funClass.GVFP("Form1", "FchangeNumberErr");
							if (myArr.Length > 3) s += myArr[3];
							funClass.ViewMessage(s, TypeMess.error);
						}//if(0)
						else {
							s += funClass.GVFP("Form1", "FchangeNumberOK");
							if (myArr[2] == "1")
								s += funClass.GVFP("DirNumChangeTarif", "checkBox1");
							else if (myArr[2] == "3")
								s += funClass.GVFP("DirNumChangeTarif", "checkBox2");
							else if (myArr[2] == "12")
								s += funClass.GVFP("DirNumChangeTarif", "checkBox3");
							else
								s += myArr[2];
							// Writes the code at the index of the matching number. An exception
							// here is only logged, and the success message is still shown.
							try {
								for (i = 0; i < systemInfo.directNumber.Length; i++) {
									if (systemInfo.directNumber[i] == myArr[1]) {
										systemInfo.directNumberTarif[i] = myArr[2];
										break;
									}//if
								}//for
							}//try
							catch {
								WriteToLogInvoke("Ошибка в формате тарифов для прямых номеров");
							}//catch
							funClass.ViewMessage(s, TypeMess.info);
						}//else(+)
						break;
				}//switch
				funClass.SaveParameters(label8.Text);
			}//try(интерсепт sms)
			catch {
				funClass.ViewMessage("Ошибка при обработке sms", TypeMess.error);
				WriteToLogInvoke("Исключение при обработке sms");
			}//catch
			WriteToLogInvoke("Завершили обработку sms");
		}//private void interceptor_MessageReceived(object sender, MessageInterceptorEventArgs e)

		/// <summary>
		/// Builds the request string used by the DTMF, SMS and USSD paths. It has a two-digit
		/// operation code, a length field from ConvertToTwoDigit, the payload and a closing '#'.
		/// Example: makeCall with sendPhoneCall "79161234567" gives "02", the length field for 11,
		/// the eleven digits and '#'. Fixed requests such as needBalance use "00" and no payload.
		/// Any other action returns an empty string without '#'.
		/// </summary>
		public string CreateOutputMessage(DTMFAction curAction) {
			string digits;

			switch (curAction) {
				case DTMFAction.makeCall:
					digits = "02" + funClass.ConvertToTwoDigit(sendPhoneCall.Length);
					digits += sendPhoneCall;
					break;
				case DTMFAction.needBalance:
					digits = "0300";
					break;
				case DTMFAction.addBalance:
					// The payload is SIM number, '*', PIN, so its length counts one extra
					// character for the separator.
					digits = "04" + funClass.ConvertToTwoDigit(sendPin.Length + sendSimNumber.Length + 1);
					digits += sendSimNumber + "*" + sendPin;
					break;
				case DTMFAction.techSuppCall:
					digits = "0500";
					break;
				case DTMFAction.needCost:
					digits = "06" + funClass.ConvertToTwoDigit(sendNumber.Length);
					digits += sendNumber;
					break;
				case DTMFAction.dnAddQuery:
				// Adding and viewing a personal number share code 07 and differ only in how the
				// reply is handled (see dtmfActionSave).
				case DTMFAction.dnViewQuery:
					digits = "07" + funClass.ConvertToTwoDigit(dnAdd.Length);
					digits += dnAdd;
					break;
				case DTMFAction.dnRegister:
					digits = "08" + funClass.ConvertToTwoDigit(dnAdd.Length);
					digits += dnAdd;
					break;
				case DTMFAction.dnDelete:
					digits = "09" + funClass.ConvertToTwoDigit(dnDelete.Length);
					digits += dnDelete;
					break;
				case DTMFAction.needRedirect:
					digits = "10" + funClass.ConvertToTwoDigit(sendRedirectNumber.Length);
					digits += sendRedirectNumber;
					break;
				case DTMFAction.dnChangeTarif:
					digits = "11" + funClass.ConvertToTwoDigit(dnChange.Length);
					digits += dnChange;
					break;
				case DTMFAction.sendSMS:
					// The payload is the ';'-joined numbers, '*', then the text; the +1 counts the
					// '*'.
					digits = "12" + funClass.ConvertToTwoDigit(sendTextSMS.Length + 1 + sendNumbersSMS.Length);
					digits += sendNumbersSMS + "*" + sendTextSMS;
					break;
				case DTMFAction.register:	//регистрация
					// The payload is IMEI*dealer*flag, plus *code in GPRS mode. The +1 and +2
					// count the two separators and the one-digit flag. With a 15-character IMEI
					// and a 4-character dealer id the length is 22, or 29 with a 6-character GPRS
					// code.
					int regLen = systemInfo.IMEI.Length + 1 + funClass.idDiller.Length + 2;
					if (typeConnect == TypeConnection.gprs) regLen += gprsRegisterCode.Length + 1;
					digits = "01" + funClass.ConvertToTwoDigit(regLen);
					digits += systemInfo.IMEI + "*" + funClass.idDiller + "*";
					// The flag is 1 when any e-mail is known, either a pending tempEMail other
					// than "noemail" or a stored address; otherwise it is 0.
					if (tempEMail == "" || tempEMail == "noemail") {
						if (systemInfo.eMail == "") digits += "0";
						else digits += "1";
					}//if
					else digits += "1";
					if (typeConnect == TypeConnection.gprs) digits += "*" + gprsRegisterCode;
					break;
				default:
					return "";
			}//switch
			digits += "#";
			return digits;
		}//public string CreateOutputMessage(DTMFAction curAction)

		/// <summary>
		/// Handles a GPRS reply given as a hashtable. Only its SMS_TEXT entry is used. That entry
		/// carries the same "TT.on;code;fields" text as the SMS replies, but here each code is one
		/// higher than in interceptor_MessageReceived (9 error, 10 info, 15 registration, 16 number
		/// reply, 17 purchase, 18 release, 19 tariff), and no login check is made. A null table or
		/// a missing or empty text returns without saving.
		/// </summary>
		private void ShowResult(Hashtable rezult) {
			string str		= "";
			string queName	= "";
			// lastAction lets the DTMF fallback below repeat the request. dtmfAction is cleared
			// unless it is makeCall or techSuppCall.
			DTMFAction lastAction = dtmfAction;
			try {
				if (dtmfAction != DTMFAction.techSuppCall && dtmfAction != DTMFAction.makeCall) dtmfAction = DTMFAction.none;
				if (rezult != null) {
					//распечатываем хэш-таблицу - так приятнее в отладке
					str = "";
					foreach (DictionaryEntry entry in rezult) 
						str += (string)entry.Key + "=" + rezult[(string)entry.Key] + "\r\n";
					WriteToLog("Получили по gprs следующие данные:\r\n" + str);
					//обрабатываем пришедшую информацию
					if (rezult["SMS_TEXT"] == null) return;
					str = rezult["SMS_TEXT"].ToString();
					if (str == "") return;
					SetLabel(funClass.GVFP("Form1", "FIntersept"));
					HideInfo();
					// Strips the prefix and separator, then splits off the code. Example:
					// "TT.on;10;Hello;" gives queName "10" and stArr {"Hello"}. A text without any
					// ';' leaves queName empty, which lands in the default branch.
					if (str.IndexOf("TT.on;") != -1) str = str.Substring(6);
					if (str.IndexOf(';') != -1) {
						queName = str.Substring(0, str.IndexOf(';'));
						str = str.Substring(str.IndexOf(';') + 1);
					}//if
					str = str.TrimEnd(new char[] { ';', ' ' });
					string[] stArr = str.Split(new char[] { ';' });
					switch (queName) {
						case "9":
							Vibrator();
							funClass.ShowUserError(stArr);
							break;
						case "10":
							Vibrator();
							funClass.ShowUserInfo(stArr);
							break;
						// Same registration handling as code 14 on the SMS path. The shared flag
						// field serves as the own-number-changed marker.
						case "15":	//завершена регистрация абонента
							if (stArr.Length >= 5) {
								Vibrator();
								flag = false;
								if (systemInfo.OwnNumber != stArr[0]) flag = true;
								systemInfo.RegIMSI = systemInfo.IMSI;
								systemInfo.OwnNumber = stArr[0];
								systemInfo.login = stArr[1];
								systemInfo.password = stArr[2];
								systemInfo.redirectNumber = stArr[3];
								systemInfo.SelectGSMGateway();
								if (stArr[4] != "noemail") {
									systemInfo.eMail = stArr[4];
									tempEMail = "";
								}//if
								systemInfo.directNumber = new string[stArr.Length - 5];
								systemInfo.directNumberTarif = new string[stArr.Length - 5];
								for (int k = 5; k < stArr.Length; k++) {
									string[] temp = stArr[k].Split(new char[] { '-' });
									if (temp.Length > 0) systemInfo.directNumber[k - 5] = temp[0];
									if (temp.Length > 1) systemInfo.directNumberTarif[k - 5] = temp[1];
								}//for
								ProcessXMLClass.RegisterEMail(systemInfo.login, systemInfo.password, true, funClass);
								if (flag) funClass.ViewMessage(funClass.GVFP("Form1", "FregisterComplete"), TypeMess.info);
								else funClass.ViewMessage(funClass.GVFP("Form1", "FregisterCompleteOneMore"), TypeMess.info);
								this.Select();
							}//if(stArr)
							else WriteToLog("Ошибка в формате sms");
							break;
						// Same number reply as code 15 on the SMS path. A confirmed purchase is
						// sent at once with SendGPRS, and its reply is handled by a nested
						// ShowResult call before the data below is stored.
						case "16":
							Vibrator();
							countCalls = 0;
							if (stArr.Length < 7) {
								WriteToLog("Ошибка в формате sms");
								dtmfActionSave = DTMFAction.none;
								dtmfAction = DTMFAction.none;
								return;
							}//if(myArr)
							if (stArr[1] == "0" || stArr[2] == "0") {
								if (dtmfActionSave != DTMFAction.dnViewQuery) {
									if (stArr[1] == "0") funClass.ViewMessage(funClass.GVFP("Form1", "FerrorFreeNumber1") + stArr[0] 
											+ funClass.GVFP("Form1", "FerrorFreeNumber2"), TypeMess.error);
									else {
										string temps;
										try {
											stArr[5] = stArr[5].Replace('.', ',');		//на случай, если Culture na POC-е имеет разделитель дробной части '.' 
											stArr[6] = stArr[6].Replace('.', ',');		//на случай, если Culture na POC-е имеет разделитель дробной части '.' 
											temps = Convert.ToString(Convert.ToDouble(stArr[5]) + Convert.ToDouble(stArr[6]));
										}//try
										catch {
											temps = "Er";
										}//catch
										funClass.ViewMessage(funClass.GVFP("Form1", "FerrorCash1") 
												+ stArr[0] + funClass.GVFP("Form1", "FerrorCash2") + temps 
												+ funClass.GVFP("Form1", "FerrorCash3") + stArr[5] + funClass.GVFP("Form1", "FerrorCash4") 
												+ stArr[6] + funClass.GVFP("Form1", "FerrorCash5"), TypeMess.error);
									}//else
									dnAdd = "";
									return;
								}//if(dnavq)
							}//if(0)
							if (dtmfActionSave == DTMFAction.dnViewQuery) {	//отображение стоимости
								dnAdd = "";
								dtmfActionSave = DTMFAction.none;
								funClass.ViewMessage(funClass.GVFP("Form1", "FviewConnect1")
												+ stArr[0] + funClass.GVFP("Form1", "FviewConnect2") 
												+ stArr[3] + funClass.GVFP("Form1", "FviewConnect3") 
												+ stArr[4] + funClass.GVFP("Form1", "FviewConnect4") 
												+ stArr[5] + funClass.GVFP("Form1", "FviewConnect5") 
												+ stArr[6] + funClass.GVFP("Form1", "FviewConnect6"), TypeMess.info);
							}//if(dnvq)
							else {	//подтверждение прямого номера
								if (stArr[3] == "") stArr[3] = funClass.GVFP("Form1", "Funknown");
								if (stArr[4] == "") stArr[4] = funClass.GVFP("Form1", "Funknown");
								if (funClass.ViewMessage(funClass.GVFP("Form1", "FconfirmConnect1")
												+ stArr[0] + funClass.GVFP("Form1", "FconfirmConnect2") 
												+ stArr[3] + funClass.GVFP("Form1", "FconfirmConnect3") 
												+ stArr[4] + funClass.GVFP("Form1", "FconfirmConnect4") 
												+ stArr[5] + funClass.GVFP("Form1", "FconfirmConnect5") 
												+ stArr[6] + funClass.GVFP("Form1", "FconfirmConnect6"), TypeMess.quest)
											== DialogResult.Yes) {
									dnAdd = stArr[0];
									ShowResult(gprsConn.SendGPRS(DTMFAction.dnRegister, systemInfo));
								}//if(Ok)
							}//else
							//записываем в базу
							string[] ar = new string[] { stArr[0], stArr[3], stArr[4], stArr[5], stArr[6] };
							DirectNumber dirNum = new DirectNumber(this);
							dirNum.AddRegistryPrefixInfo(ar);
							break;
						// Same purchase handling as code 16 on the SMS path.
						case "17":
							Vibrator();
							countCalls = 0;
							dnAdd = "";
							if (stArr.Length < 3) {
								WriteToLog("Ошибка в формате sms");
								return;
							}//if(myArr)
							if (stArr[1] == "0") funClass.ViewMessage(funClass.GVFP("Form1", "FerrorAddNumber") 
									+ stArr[2], TypeMess.error);
							else {
								string[] gzap = new string[systemInfo.directNumber.Length];
								systemInfo.directNumber.CopyTo(gzap, 0);
								systemInfo.directNumber = new string[systemInfo.directNumber.Length + 1];
								gzap.CopyTo(systemInfo.directNumber, 0);
								systemInfo.directNumber[systemInfo.directNumber.Length - 1] = stArr[2];
								funClass.ViewMessage(funClass.GVFP("Form1", "FaddnumberOK") +
										stArr[2], TypeMess.info);
							}//else(+)
							break;
						// Same release handling as code 17 on the SMS path, except that the
						// success message is shown before the number is searched and removed.
						case "18":
							Vibrator();
							dnDelete = "";
							if (stArr.Length < 2) {
								WriteToLog("Ошибка в формате sms");
								return;
							}//if(myArr)
							string ss = funClass.GVFP("Form1", "FdeleteNumber") + stArr[1];
							if (stArr[0] == "0") {
								ss += funClass.GVFP("Form1", "FdeleteNumberErr");
								if (stArr.Length > 2) ss += stArr[2];
								funClass.ViewMessage(ss, TypeMess.error);
							}//if(0)
							else {
								ss += funClass.GVFP("Form1", "FdeleteNumberOK");
								funClass.ViewMessage(ss, TypeMess.info);
								//обработка записей в массиве прямых номеров
								int zap = -1;
								for (int i = 0; i < systemInfo.directNumber.Length; i++) {
									if (systemInfo.directNumber[i] == stArr[1]) {
										zap = i;
										break;
									}//if
								}//for
								if (zap == -1) break;
								string[] gzap = new string[systemInfo.directNumber.Length - 1];
								for (int i = 0; i < zap; i++) gzap[i] = systemInfo.directNumber[i];
								for (int i = zap + 1; i < systemInfo.directNumber.Length; i++) gzap[i - 1] = systemInfo.directNumber[i];
								systemInfo.directNumber = new string[gzap.Length];
								gzap.CopyTo(systemInfo.directNumber, 0);
							}//else(+)
							break;
						// Same tariff handling as code 18 on the SMS path.
						case "19":
							Vibrator();
							dnChange = "";
							if (stArr.Length < 3) {
								WriteToLog("Ошибка в формате sms");
								return;
							}//if(myArr)
							string s = funClass.GVFP("Form1", "FchangeNumber") + stArr[1];
							if (stArr[0] == "0") {
								s += funClass.GVFP("Form1", "FchangeNumberErr");
								if (stArr.Length > 3) s += stArr[3];
								funClass.ViewMessage(s, TypeMess.error);
							}//if(0)
							else {
								s += funClass.GVFP("Form1", "FchangeNumberOK");
								if (stArr[2] == "1")
									s += funClass.GVFP("DirNumChangeTarif", "checkBox1");
								else if (stArr[2] == "3")
									s += funClass.GVFP("DirNumChangeTarif", "checkBox2");
								else if (stArr[2] == "12")
									s += funClass.GVFP("DirNumChangeTarif", "checkBox3");
								else
									s += stArr[2];
								try {
									for (int i = 0; i < systemInfo.directNumber.Length; i++) {
										if (systemInfo.directNumber[i] == stArr[1]) {
											systemInfo.directNumberTarif[i] = stArr[2];
											break;
										}//if
									}//for
								}//try
								catch {
									WriteToLog("Ошибка в формате тарифов для прямых номеров");
								}//catch
								funClass.ViewMessage(s, TypeMess.info);
							}//else(+)
							break;
						default:
							// Any other code is treated as a failed GPRS request. If the user
							// agrees to switch, the channel dialog runs, GPRS is released, and the
							// remembered request (or a registration) is replayed on the new
							// channel. Declining only shows an error text.
							WriteToLog("GPRS-запрос не выполнился. Возможно не настроен GPRS. Предлагаем перейти на dtmf");
							if (funClass.ViewMessage(funClass.GVFP("Form1", "FmoveToDTMF"), TypeMess.quest) == DialogResult.Yes) {
								SelectTypeConnectForm selTypeFormDegrad = new SelectTypeConnectForm(this, false);
								selTypeFormDegrad.ShowDialog();
								SetTypeConnectPicture();
								DeinitializeGPRS();
								if (lastAction == DTMFAction.register) CallRegister();
								else if (lastAction != DTMFAction.none) CallQuery(lastAction);
							}//if
							else
								funClass.ViewMessage(funClass.GVFP("Form1", "FerrorGPRS"), TypeMess.info);
							break;
					}//switch
				}//if(rezult)
			}//try
			catch(Exception e) {
				// Exceptions are logged with their stack and end the method without saving.
				WriteToLog("Вылет ShowResult:\r\n" + e.ToString());
				return;
			}//catch
			funClass.SaveParameters(label8.Text);
		}//private void ShowResult(Hashtable rezult)

		/// <summary>
		/// Sends the request string behind a fixed USSD prefix, encoded as UTF-16 bytes. A negative
		/// result is logged in hex, but the send is logged afterwards in either case.
		/// </summary>
		private void SendUSSD(DTMFAction dtmfAct) {
			string mes = "*146*098****" + CreateOutputMessage(dtmfAct);
			byte[] message = System.Text.Encoding.Unicode.GetBytes(mes);
			Int32 result = NativeTapi.lineSendUSSD(hLine, message, message.Length, 0);
			if (result < 0) WriteToLog("lineSendUSSD вернул: 0x" + result.ToString("X"));
			WriteToLog("Отправили по ussd запрос: " + mes);
		}//private void SendUSSD(DTMFAction dtmfAct)

		private void SendSMS(DTMFAction dtmfAct) {
			// The action is stored first because SendSMS(string) reads dtmfAction to decide which
			// number to use.
			dtmfAction = dtmfAct;
			string text = CreateOutputMessage(dtmfAction);
			SendSMS(text);
    	}//private void SendSMS()

		/// <summary>
		/// Sends text to the service by SMS with the "TT.on*" prefix and without the trailing '#'.
		/// The number is smsNumber when it is set. Without it, only a registration may go to
		/// callNumber, and any other request is abandoned with interception switched back on. A
		/// send failure restores the grid, re-enables interception and reports an error.
		/// </summary>
		private void SendSMS(string text) {
			string smsString = "TT.on*" + text;
			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();
			// Example: "0300#" goes out as "TT.on*0300".
			if (smsString[smsString.Length - 1] == '#') smsString = smsString.Substring(0, smsString.Length - 1);
			SmsMessage messageSMS;
			string smsNum = "";
			if (systemInfo.smsNumber != "") smsNum = systemInfo.smsNumber;
			else {
				if (dtmfAction == DTMFAction.register) smsNum = systemInfo.callNumber;
				else {
					WriteToLog("smsNumber не определён и запрос не на регистрацию");
					SetLabel(funClass.GVFP("Form1", "FIntersept"));
					Cursor.Current = Cursors.Default;
					return;
				}//else
			}//else
			messageSMS = new SmsMessage(smsNum, smsString);
			messageSMS.RequestDeliveryReport = false;
			try {
				messageSMS.Send();
				WriteToLog("Отправили по sms запрос: " + smsString + "\nна номер: " + smsNum);
			}//try
			catch {
				WriteToLog("Вылетели при попытке отправить sms запрос: " + smsString + "\nна номер: " + smsNum);
				SetLabel(funClass.GVFP("Form1", "FIntersept"));
				HideInfo();
				funClass.ViewMessage(funClass.GVFP("Form1", "FerrorSendSMS"), TypeMess.error);
			}//catch
			Cursor.Current = Cursors.Default;
		}//private void SendSMS(DTMFAction dtmfAct)

		/// <summary>
		/// Only in GPRS mode and only while registration is needed: asks the service over HTTP to
		/// check the IMEI together with gprsRegisterCode. The reply goes through ShowResult, and a
		/// successful registration there is what makes IsNeedRegister return false afterwards.
		/// </summary>
		private void RegisterGPRS() {
			if (typeConnect == TypeConnection.gprs && IsNeedRegister(false)) {
				WriteToLog("Пытаемся зарегистрироваться по GPRS");
				ShowResult(gprsConn.SendGPRS("/travel.php?v_service=check_imei&v_imei=" 
						+ systemInfo.IMEI + "&v_code=" + gprsRegisterCode));
			}//if(gprs)
		}//private void RegisterGPRS()

		/// <summary>
		/// Starts registration with interception switched off. SMS mode sends the register request.
		/// On a first run (no channel or no own number), USSD is used if enabled. GPRS tries
		/// RegisterGPRS and falls back to an SMS if still unregistered. Otherwise callNumber is
		/// dialed and the digits go out from LineCallBack once the call is answered. The final
		/// branch calls SendGPRS for a registered phone whatever the channel is.
		/// </summary>
		private void CallRegister() {
			SetLabel(funClass.GVFP("Form1", "FnotIntersept"));
			if (typeConnect == TypeConnection.sms) {
				ViewInfo(funClass.GVFP("Form1", "FStartRegister"), Cursors.Default, 0);
				SendSMS(DTMFAction.register);	//регистрация
			}//if(sms)
			else if (typeConnect == TypeConnection.none || systemInfo.OwnNumber == "") {	//впервые запущена программа
				if(useUSSD) {
					SendUSSD(DTMFAction.register);
					return;
				}//if(useUSSD)
				if(typeConnect == TypeConnection.gprs) {	//проверим, что GPRS настроен
					RegisterGPRS();
					if (IsNeedRegister(false)) {			//GPRS регистрация не прокатила
						ViewInfo(funClass.GVFP("Form1", "FStartRegister"), Cursors.Default, 0);
						WriteToLog("Отправляем sms для регистрации по gprs");
						SendSMS(DTMFAction.register);		//тогда формируем запрос на регистрацию
					}//if(IsNeedRegister)
				}//if(gprs)
				else {	//отправляем вызов с осн. номера на спец. номер, пока не будет настроен GPRS, и пользоваться сервисом не придётся по dtmf
					ViewInfo(funClass.GVFP("Form1", "FStartRegister"), Cursors.Default, 0);
					// dtmfAction must be set before dialing, because the caller-ID event in
					// LineCallBack ignores calls when no action is pending.
					dtmfAction = DTMFAction.register;
					NativeTapi.lineMakeCall(hLine, out lphCall, systemInfo.callNumber, 0, IntPtr.Zero);
					WriteToLog("Позвонили для регистрации по dtmf на номер: " + systemInfo.callNumber);
				}//else(dtmf)
			}//else if
			else {	//телефон уже зарегистрирован
				ShowResult(gprsConn.SendGPRS(DTMFAction.register, systemInfo));
			}//else
		}//private void CallRegister()

		/// <summary>
		/// Sends dtmfAct on the current channel: USSD first if enabled, then SMS, or GPRS with the
		/// reply handled at once by ShowResult. The remaining channel dials callNumber, and the
		/// digit exchange happens later in LineCallBack. A failing or throwing lineMakeCall shows
		/// an error for 3 s and re-enables interception.
		/// </summary>
		private void CallQuery(DTMFAction dtmfAct) {
			dtmfAction = dtmfAct;
			SetLabel(funClass.GVFP("Form1", "FnotIntersept"));
			if(useUSSD) {
				SendUSSD(dtmfAct);
				return;
			}//if(useUSSD)
			if(typeConnect == TypeConnection.sms){
				ViewInfo(funClass.GVFP("Form1", "FsendQuery"), Cursors.Default, 0);
				SendSMS(dtmfAct);
			}//if(sms)
			else if(typeConnect == TypeConnection.gprs){
				ViewInfo(funClass.GVFP("Form1", "FsendQuery"), Cursors.Default, 0);
				ShowResult(gprsConn.SendGPRS(dtmfAct, systemInfo));
			}//else if(gprs)
			else {
				try {
					Int32 result = NativeTapi.lineMakeCall(hLine, out lphCall, systemInfo.callNumber, 0, IntPtr.Zero);
					if (result < 0) {
						WriteToLog("lineMakeCall вернул 0x" + result.ToString("X"));
						ViewInfo(funClass.GVFP("Form1", "FsendQueryErr"), Cursors.Default, 3000);
						SetLabel(funClass.GVFP("Form1", "FIntersept"));
					}//if(result)
					else {
						ViewInfo(funClass.GVFP("Form1", "FsendQuery"), Cursors.Default, 0);
						WriteToLog("Позвонили на " + systemInfo.callNumber);
					}//else(ok)
				}//try
				catch (Exception e) {
					WriteToLog("lineMakeCall вылетел с предупреждением\r\n" + e.Message);
					ViewInfo(funClass.GVFP("Form1", "FsendQueryErr"), Cursors.Default, 3000);
					SetLabel(funClass.GVFP("Form1", "FIntersept"));
				}//catch
			}//else
		}//private void CallQuery()

		private void CallQueryInvoke(DTMFAction dtmfAct) {
			// Like every *Invoke wrapper here, BeginInvoke followed by EndInvoke runs the method
			// on the form's thread and blocks the caller until it returns, so it behaves as a
			// synchronous Invoke.
			CallQueryDelegate	deleg = new CallQueryDelegate(CallQuery);
			IAsyncResult		res;
			res = this.BeginInvoke(deleg, new object[1] { dtmfAct });
			this.EndInvoke(res);
		}//private void CallQueryInvoke(DTMFAction dtmfAct)

		/// <summary>
		/// Appends a timestamped entry to funClass.logNamePath in code page 1251, creating the file
		/// first if it is missing. Every I/O error is swallowed, so logging never throws.
		/// </summary>
		public void WriteToLog(string str) {
			if(!writeLog) return;
			try {
				System.IO.FileInfo fi = new System.IO.FileInfo(funClass.logNamePath);
				if (!fi.Exists) {
					System.IO.StreamWriter cr = fi.CreateText();
					cr.Close();
				}//if(exists)
				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(funClass.logNamePath, true, Encoding.GetEncoding(1251)))
					sw.WriteLine(DateTime.Now.ToString() + "\r\n" + str + "\r\n\r\n");
			}//try
			catch{	//если не получается записать - игнорируем, чтобы не жаловалась память
			}//catch
		}//public void WriteToLog(string str)

		private void WriteToLogInvoke(string str) {
			WriteToLogDelegate	deleg = new WriteToLogDelegate(WriteToLog);
			IAsyncResult		res;
			res = this.BeginInvoke(deleg, new object[1] { str });
			this.EndInvoke(res);
		}//private void WriteToLogInvoke(string str)

		/// <summary>
		/// Switches call interception by comparing text with the localized strings, so callers must
		/// pass exactly the GVFP values. FnotIntersept turns interception off and restarts timer1,
		/// whose tick 90 s later turns it back on. FIntersept turns it on and stops timer1. Any
		/// other text is only logged.
		/// </summary>
		private void SetLabel(string text){
			if (text == funClass.GVFP("Form1", "FnotIntersept")) {
				interseptCall = false;
				SetInterseptPicture();
				timer1.Enabled = false;
				//разрешим перехват вызовов через полтора минуты без звонков
				timer1.Enabled = true;
			}//if(NotIntersept)
			else if(text == funClass.GVFP("Form1", "FIntersept")) {
				interseptCall = true;
				SetInterseptPicture();
				timer1.Enabled = false;
			}//else if(Intersept)
			else {
				WriteToLog("Ошибка в переменной. text=" + text);
			}//else
			Application.DoEvents();
		}//private void SetLabel(string text)

		private void SetLabelInvoke(string text) {
			SetLabelDelegate	deleg = new SetLabelDelegate(SetLabel);
			IAsyncResult		res;
			res = this.BeginInvoke(deleg, new object[1] { text });
			this.EndInvoke(res);
		}//private void SetLabelInvoke(string text)

		/// <summary>
		/// Replaces the icon grid with infoLabel and disables both menu items, after first sleeping
		/// 2 s on the calling thread. With len &gt; 0 it blocks for len milliseconds and then
		/// restores the grid itself. With 0 it restarts timer3, so timer3_Tick restores the grid
		/// after 90 s unless HideInfo runs earlier.
		/// </summary>
		public void ViewInfo(string text, Cursor cursor, int len){
			Thread.Sleep(2000);
			if(mayActiveForm) this.Activate();
			Application.DoEvents();
			pictureBox1.Visible = label8.Visible = label7.Visible = label1.Visible = label2.Visible = false;
			pictureActive.Visible = pictureExit.Visible = picturePersNumber.Visible = pictureTypeConnect.Visible = 
					pictureHelp.Visible = pictureRegister.Visible = labelExit.Visible = labelActive.Visible = labelRegister.Visible = labelHelp.Visible = 
					labelPersNum.Visible = labelTypeConnect.Visible = false;
			infoLabel.Text = text;
			infoLabel.Visible = true;
			Cursor.Current = cursor;
			menuItem1.Text = menuItem2.Text = "";
			menuItem1.Enabled = menuItem2.Enabled = false; 
			Application.DoEvents();
			if (len > 0) {
				Thread.Sleep(len);
				this.HideInfo();
			}//if
			else {
				timer3.Enabled = false;
				timer3.Enabled = true;
			}//else
		}//public void ViewInfo(string text, Cursor cursor, int len)

		private void ViewInfoInvoke(string text, Cursor cursor, int len) {
			ViewInfoDelegate	deleg = new ViewInfoDelegate(ViewInfo);
			IAsyncResult		res;
			res = this.BeginInvoke(deleg, new object[] { text, cursor, len });
			this.EndInvoke(res);
		}//private void ViewInfoInvoke(string text, Cursor cursor, int len)

		/// <summary>
		/// Waits len seconds with a wait cursor, pumping messages once per second; ViewPause(60)
		/// therefore holds the UI for about a minute.
		/// </summary>
		public void ViewPause(int len) {
			Cursor.Current = Cursors.WaitCursor;
			for (int i = 0; i < len; i++) {
				Application.DoEvents();
				Thread.Sleep(1000);
			}//for
			Cursor.Current = Cursors.Default;
			Application.DoEvents();
		}//public void ViewPause(int len)

		/// <summary>
		/// Reverses ViewInfo: shows the grid, stops timer3, hides infoLabel and restores the menu
		/// texts in the current language. The splash labels stay hidden.
		/// </summary>
		private void HideInfo() {
			if(mayActiveForm) this.Activate();
			Application.DoEvents();
			pictureActive.Visible = pictureExit.Visible = picturePersNumber.Visible = pictureTypeConnect.Visible = 
					pictureHelp.Visible = pictureRegister.Visible = labelExit.Visible = labelActive.Visible = labelRegister.Visible = labelHelp.Visible = 
					labelPersNum.Visible = labelTypeConnect.Visible = true;
			timer3.Enabled = false;
			infoLabel.Visible = false;
			Application.DoEvents();
			menuItem1.Text = funClass.GVFP("Form1", "Fservice");
			menuItem2.Text = funClass.GVFP("Form1", "Fmanage");
			menuItem1.Enabled = menuItem2.Enabled = true; 
			Cursor.Current = Cursors.Default;
		}//private void HideInfo()

		private void HideInfoInvoke() {
			HideInfoDelegate	deleg = new HideInfoDelegate(HideInfo);
			IAsyncResult		res;
			res = this.BeginInvoke(deleg, new object[] { });
			this.EndInvoke(res);
		}//private void HideInfoInvoke()

		/// <summary>
		/// Normalizes a dialed number to bare digits. It strips one international prefix ('+', else
		/// "00", else "011") and drops every non-digit character. Example: "+7 (916) 123-45-67"
		/// becomes "79161234567", and "0044 20 7946" becomes "44207946".
		/// </summary>
		public string TruncateSendPhoneCall(string str) {
			if (str.Length > 0 && str[0] == '+') str = str.Substring(1);
			else if (str.Length > 1 && str[0] == '0' && str[1] == '0') str = str.Substring(2);
			else if (str.Length > 2 && str[0] == '0' && str[1] == '1' && str[2] == '1') str = str.Substring(3);
			string digits = "";
			foreach (char c in str) if (c > 47 && c < 58) digits += c;
			return digits;
		}//public string TruncateSendPhoneCall(string str)

		private string TruncateSendPhoneCallInvoke(string str) {
			TruncateSendPhoneCallDelegate	deleg = new TruncateSendPhoneCallDelegate(TruncateSendPhoneCall);
			IAsyncResult					res;
			res = this.BeginInvoke(deleg, new object[] { str });
			return (string)this.EndInvoke(res);
		}//private string TruncateSendPhoneCallInvoke(string str)

		/// <summary>
		/// Decides whether an outgoing call is rerouted. Numbers with fewer than eight digits are
		/// never taken. With roaming on, every other call is taken. With roaming off, only numbers
		/// dialed with an international prefix are taken, and only when GetCodeFromNumber returns a
		/// different code for them than for the own number. A number dialed without a prefix, such
		/// as "84951234567", is not taken.
		/// </summary>
		private bool IsIntersept(string str, string ownNumber) {
			string str2 = TruncateSendPhoneCall(str);
			if (str2.Length < 8 || str2[str2.Length - 1] == '#') return false;
			//при включённом роуминге - интерсептить любой вызов
			if (funClass.IsRoamingOn()) return true;
			//при выключенном роуминге - смотрим, нужен ли нам этот вызов
			bool international = false;
			//посмотрим не наш ли это номер
			if (str.Length > 0 && str[0] == '+') international = true;
			else if (str.Length > 1 && str[0] == '0' && str[1] == '0') international = true;
			else if (str.Length > 2 && str[0] == '0' && str[1] == '1' && str[2] == '1') international = true;
			// At this point international is false, so this returns false.
			if (!international) return international;	//звонок на городской - не интерсептим
			string ownCode = funClass.GetCodeFromNumber(ownNumber);
			string tCode = funClass.GetCodeFromNumber(str2);
			if (ownCode == tCode) return false;	//звонок в роуминге - не интерсептим
			return true;
		}//private bool IsIntersept(string str)

		private bool IsInterseptInvoke(string str, string ownNumber) {
			IsInterseptDelegate	deleg = new IsInterseptDelegate(IsIntersept);
			IAsyncResult		res;
			res = this.BeginInvoke(deleg, new object[2] { str, ownNumber });
			return (bool)this.EndInvoke(res);
		}//private bool IsInterseptInvoke

		/// <summary>
		/// Vibrates for one second and blocks the calling thread for that time.
		/// </summary>
		private void Vibrator() {
			WindowsAPI.Vibrate(0, IntPtr.Zero, uint.MaxValue, uint.MaxValue);
			Thread.Sleep(1000);
			WindowsAPI.VibrateStop();
		}//private void Vibrator()

		private void VibratorInvoke() {
			VibratorDelegate deleg = new VibratorDelegate(Vibrator);
			IAsyncResult	 res;
			res = this.BeginInvoke(deleg, new object[] { });
			this.EndInvoke(res);
		}//private void VibratorInvoke()

		/// <summary>
		/// Brings the phone's call window to the front. It walks the windows that GetWindow returns
		/// from the desktop and, for each untitled one, its inner windows. It stops at the first
		/// inner window whose caption contains the Russian or English connected text or the
		/// operator name, and activates the outer window. If nothing matches, nothing changes.
		/// </summary>
		private void ActiveCallInfoWindow() {
			const int nMaxCount = 512;//длина строки для символов окна
			IntPtr desk = WindowsAPI.GetDesktopWindow();
			IntPtr wind = WindowsAPI.GetWindow(desk, 0);
			while (wind != IntPtr.Zero){
				System.Text.StringBuilder windowText = new System.Text.StringBuilder(nMaxCount);
				WindowsAPI.GetWindowText(wind, windowText, nMaxCount);
				string title = windowText.ToString();
				if (title.Length == 0) {
					IntPtr wind2 = WindowsAPI.GetWindow(wind, 5);
					while (wind2 != IntPtr.Zero){
						windowText = new System.Text.StringBuilder(nMaxCount);
						WindowsAPI.GetWindowText(wind2, windowText, nMaxCount);
						title = windowText.ToString();
						// Each length test only requires the caption to be at least as long as the
						// text it is searched for. For example, "Connected" has nine characters,
						// hence > 8.
						if ((title.Length > 22 && title.IndexOf("Подключение установлено") != -1) ||
							(systemInfo.operatorName != "" && title.Length > systemInfo.operatorName.Length - 1 && title.IndexOf(systemInfo.operatorName) != -1) ||
							(title.Length > 8 && title.IndexOf("Connected") != -1)){
							WindowsAPI.SetForegroundWindow(wind);
							WindowsAPI.SetActiveWindow(wind);
							return;
						}//if
						wind2 = WindowsAPI.GetWindow(wind2, 2);
					}//while
				}//if
				wind = WindowsAPI.GetWindow(wind, 2);
			}//while
		}//private void ActiveCallInfo()

		private void ActiveCallInfoWindowInvoke() {
			ActiveCallInfoWindowDelegate deleg = new ActiveCallInfoWindowDelegate(ActiveCallInfoWindow);
			IAsyncResult	 res;
			res = this.BeginInvoke(deleg, new object[] { });
			this.EndInvoke(res);
		}//private void ActiveCallInfoInvoke()

		/// <summary>
		/// TAPI callback. It reacts to three events: caller ID on an incoming call (answer the
		/// service's call), the CONNECTED state (send the queued DTMF digits) and PROCEEDING of an
		/// outgoing call (reroute it through the service). Form updates still go through the
		/// *Invoke wrappers, and the method blocks with Thread.Sleep between steps.
		/// </summary>
		private void LineCallBack(int hDevice, int dwMsg, int dwCallbackInstance, int dwParam1, int dwParam2, int dwParam3) {
			//Вызывается автоматически при возникновении событий:
			//dwMessage	
			// 1 LINE_CALLINFO				изменилась информация о вызове
			// 2 LINE_CALLSTATE				изменилось состояние вызова
			//dwParam1 при LINE_CALLINFO
			// 32768 LINECALLINFOSTATE_CALLERID	определился номер звонящего
			//dwParam1 при LINE_CALLSTATE
			// 16384 LINECALLSTATE_DISCONNECTED	вызов закончился
			// 256 	LINECALLSTATE_CONNECTED		соединение установлено
			// 512	LINECALLSTATE_PROCEEDING	набирается исходящий вызов

			int	res;
			switch(dwMsg) {	//размышляем
				case NativeTapi.LINE_CALLINFO:
					if (dwParam1 == NativeTapi.LINECALLINFOSTATE_CALLERID) {	//определился номер звонящего
						WriteToLogInvoke("Отловили входящий звонок");
						// Without a pending request, an incoming call is left to the phone.
						if (dtmfAction == DTMFAction.none) {
							WriteToLogInvoke("Нет заказанных действий. Ничего не делаем");
							return;
						}//if
						// For call events hDevice is the call handle. Owner privilege is taken
						// before the call is read or answered.
						lphCall = (IntPtr)hDevice;
						res = NativeTapi.lineSetCallPrivilege(lphCall, (int)CALL_PRIVILEGE.OWNER);
						if (res < 0) WriteToLogInvoke("lineSetCallPrivilege вернул 0x" + res.ToString("X"));
						// LINECALLINFO is read into a 1024-byte buffer whose first four bytes
						// state its size. If the read fails, the next four bytes hold the size
						// needed, and the read is repeated once with a buffer that large; a needed
						// size of 0 or a second failure stops here.
						int size = 1024;
						byte[] buf = new byte[size];
						byte[] sz = BitConverter.GetBytes(size);
						for (int i = 0; i < sz.Length; i++) buf[i] = sz[i];
						res = NativeTapi.lineGetCallInfo(lphCall, buf);
						if (res < 0) {          // Буфер недостаточно большой
							int neededSize = BitConverter.ToInt32(buf, 4);
							if (neededSize == 0) {
								WriteToLogInvoke("При получении lineGetCallInfo neededSize равен 0");
								return;
							}//if(0)
							buf = new byte[neededSize];
							sz = BitConverter.GetBytes(neededSize);
							for (int i = 0; i < sz.Length; i++) buf[i] = sz[i];
							res = NativeTapi.lineGetCallInfo(lphCall, buf);
							if (res < 0) {
								WriteToLogInvoke("При повторном получении lineGetCallInfo result равен 0x" + res.ToString("X"));
								return;
							}//if(res)
						}//if(res<0)
						// Caller ID length and offset are read at 112 and 116, and the UTF-16 text
						// is cut at its first NUL.
						int callerLen = BitConverter.ToInt32(buf, 112);//длина информации о номере звонящего
						int callerOff = BitConverter.ToInt32(buf, 116);//смещение информации о номере от начала структуры
						string callerNumber = System.Text.Encoding.Unicode.GetString(buf, callerOff, callerLen);
						if (callerNumber.Length > 0) callerNumber = callerNumber.Substring(0, callerNumber.IndexOf('\0'));
						if (string.IsNullOrEmpty(callerNumber)) WriteToLogInvoke("Не смогли определить его номер");
						else WriteToLogInvoke("Определили его номер:" + callerNumber);
						flag = false;
						// In SMS or GPRS mode, only the service's call back for an intercepted
						// call (makeCall) is answered: the call is picked up, the phone vibrates,
						// and 3 s later the call window is raised. In DTMF mode, any call with a
						// pending request is answered, and the request digits are queued for the
						// CONNECTED event.
						if (typeConnect == TypeConnection.gprs || typeConnect == TypeConnection.sms) {
							if (dtmfAction == DTMFAction.makeCall) {
								dtmfAction = DTMFAction.none;
								HideInfoInvoke();
								SetLabelInvoke(funClass.GVFP("Form1", "FIntersept"));
								NativeTapi.lineAnswer(lphCall, null, 0);
								Application.DoEvents();
								VibratorInvoke();
								Thread.Sleep(3000);
								ActiveCallInfoWindowInvoke();
								WriteToLogInvoke("Ответили на этот звонок");
							}//if(makeCall)
							else WriteToLogInvoke("Не отвечаем на этот звонок. Метод передачи данных: GPRS, заказанное действие: " + dtmfAction.ToString());
						}//if(gprs/sms)
						else {
							SetLabelInvoke(funClass.GVFP("Form1", "FIntersept"));
							dtmfDigits = CreateOutputMessage(dtmfAction);
							flag = true;
							WriteToLogInvoke("Подготовили dtmf для передачи");
							NativeTapi.lineAnswer(lphCall, null, 0);
							isConnected = true;
						}//else(dtmf)
						if (flag && !isConnected) interseptCall = true;
					}//if(callerid)
					break;
				case NativeTapi.LINE_CALLSTATE:
					switch(dwParam1) {
						case NativeTapi.LINECALLSTATE_DISCONNECTED:			//вызов закончился
							// Only disconnects reported with dwParam2 equal to 32 are cleaned up:
							// owner privilege, a 1 s pause, then lineDeallocateCall. Failures are
							// only logged.
							if (dwParam2 == 32) {
								WriteToLogInvoke("Перехватили окончание звонка");

								try {
									res = NativeTapi.lineSetCallPrivilege(lphCall, (int)CALL_PRIVILEGE.OWNER);
									if(res<0) WriteToLogInvoke("lineSetCallPrivilege вернул 0x" + res.ToString("X"));
									Thread.Sleep(1000);
									res = NativeTapi.lineDeallocateCall(lphCall);
									if(res<0) WriteToLogInvoke("lineDeallocateCall вернул 0x" + res.ToString("X"));
								}//try
								catch {
									WriteToLogInvoke("lineDeallocateCall вылетел");
								}//catch
							}//if
							break;
						case NativeTapi.LINECALLSTATE_CONNECTED:			//соединение установлено - передаём данные парно-тональным набором
							// Runs once per answered DTMF call, because isConnected is cleared
							// first. After about 3 s of waits, the digits are sent one at a time
							// with lineGenerateDigits.
							if (isConnected) {
								interseptCall = false;
								isConnected = false;
								WriteToLogInvoke("Подождали установления соединения");
								Thread.Sleep(1000);
								ViewInfoInvoke(funClass.GVFP("Form1", "FsendingQuery"), Cursors.Default, 0);
								Thread.Sleep(2000);
								// j counts failures of the current digit. A failing digit is
								// retried up to twice (i-- repeats it), and after the third
								// failure it is skipped. A sent '0' is followed by 600 ms and any
								// other digit by 300 ms, so "0300#" spends 600+300+600+600+300 =
								// 2400 ms in pauses.
								int j = 0;
								for (int i = 0; i < dtmfDigits.Length; i++) {
									string digit = "" + dtmfDigits[i];
									res = NativeTapi.lineGenerateDigits(lphCall, (int)DIGIT_MODE.DIGITMODE_DTMF, digit, 0);
									if(res<0){
										string s = "Ошибка при передаче символа " + digit + " позиция " + i + " код ошибки: 0x" + res.ToString("X");
										WriteToLogInvoke(s);
										if(j < 2){
											i--;
											j++;
										}//if
										else j = 0;
									}//if
									else{
										if (digit == "0") Thread.Sleep(600);
										else Thread.Sleep(300);
										j = 0;
									}//else
								}//for
								WriteToLogInvoke("Передали dtmf: " + dtmfDigits);
								dtmfAction = DTMFAction.none;
								// Unless the digits start with "0022" or "0055", the call is
								// dropped 3 s after sending and the Fwaitsms text shows for 3 s.
								// For those two prefixes the call stays open and the call window
								// is raised.
								if (!dtmfDigits.StartsWith("0022") && !dtmfDigits.StartsWith("0055")) {
									Thread.Sleep(3000);
									NativeTapi.lineDrop(lphCall, null, 0);
									WriteToLogInvoke("Завершили соединение");
									ViewInfoInvoke(funClass.GVFP("Form1", "Fwaitsms"), Cursors.Default, 3000);
								}//if(1)
								else {
									HideInfoInvoke();
									VibratorInvoke();
									Application.DoEvents();
									ActiveCallInfoWindowInvoke();
								}//else
								dtmfDigits = "";
								if (flag) interseptCall = true;
							}//if
							break;
						case NativeTapi.LINECALLSTATE_PROCEEDING:			//набирается исходящий вызов
							// An outgoing call is rerouted only with interception on, the program
							// switched on, a known own number, no USSD and automatic call mode.
							if (interseptCall && activeProgram && systemInfo.OwnNumber != "" && !useUSSD 
									&& funClass.typeMakeCall == TypeMakeCall.auto) {
								lphCall = (IntPtr)hDevice;
								res = NativeTapi.lineSetCallPrivilege(lphCall, (int)CALL_PRIVILEGE.OWNER);
								if (res < 0) WriteToLogInvoke("lineSetCallPrivilege вернул 0x" + res.ToString("X"));
								Thread.Sleep(1000);
								int size2 = 1024;
								byte[] buf2 = new byte[size2];
								byte[] s2 = BitConverter.GetBytes(size2);
								for (int i = 0; i < s2.Length; i++) buf2[i] = s2[i];
								res = NativeTapi.lineGetCallInfo(lphCall, buf2);
								if (res != 0) break;
								// The dialed number is read at offsets 132 and 136 of the same
								// structure, which hold its length and offset. Any nonzero result
								// from lineGetCallInfo abandons the reroute, and there is no retry
								// with a larger buffer here.
								int calledLen = BitConverter.ToInt32(buf2, 132);//длина информации о номере
								int calledOff = BitConverter.ToInt32(buf2, 136);//смещение информации о номере от начала структуры
								sendPhoneCall = System.Text.Encoding.Unicode.GetString(buf2, calledOff, calledLen);
								if(sendPhoneCall.Length > 0) sendPhoneCall = sendPhoneCall.Substring(0, sendPhoneCall.IndexOf('\0'));

								// Calls rejected by IsIntersept continue as dialed.
								if(!IsInterseptInvoke(sendPhoneCall, systemInfo.OwnNumber)){
									if (sendPhoneCall != "") WriteToLogInvoke("Не перехватываем этот вызов: " + sendPhoneCall);
									break;
								}//if
								WriteToLogInvoke("Перехватили этот вызов: " + sendPhoneCall);

								// The number is normalized, the original call is dropped, and
								// after 3 s a makeCall request goes out on the current channel
								// with the number in sendPhoneCall.
								sendPhoneCall = TruncateSendPhoneCallInvoke(sendPhoneCall);
								res = NativeTapi.lineDrop(lphCall, null, 0);
								if(res<0) WriteToLogInvoke("lineDrop вернул 0x" + res.ToString("X"));
								Thread.Sleep(3000);
								CallQueryInvoke(DTMFAction.makeCall);
							}//if
							break;
					}//switch
					break;
			}//switch
		}//private void LineCallBack(int hDevice, int dwMsg, int dwCallbackInstance, int dwParam1, int dwParam2, int dwParam3)

		/// <summary>
		/// Loops until GPRS setup succeeds or the user leaves GPRS. On failure ErrorGPRSForm sets
		/// gprsAction. Repeat waits 5 s and tries again. Setting opens RegisterGPRSForm; if
		/// settings were applied it waits a minute and tries once more, returning true on success
		/// or when the user stays on GPRS, and a cancelled form loops back. Any other choice opens
		/// the channel dialog and returns false, and callers then release GPRS.
		/// </summary>
		private bool InitializeGPRS(){				//производим инициализацию gprs
			while (true) {
				WriteToLog("Попытка инициализации GPRS соединения");
				ViewInfo(funClass.GVFP("RegisterGPRSF", "gprsProcieding"), Cursors.Default, 0);
				bool result = gprsConn.Setup(systemInfo.OwnNumber, systemInfo.login);
				HideInfo();
				if (!result) {	//GPRS соединение не инициализировалось
					WriteToLog("gprsConn.Setup вернул false. Предлагаем выбрать дальнейшие действия");
					//предложим выбрать дальнейшие действия
					ErrorGPRSForm gprsForm = new ErrorGPRSForm(this);
					gprsForm.ShowDialog();
					switch (gprsAction) {
						case GPRSAction.repeat:
							WriteToLog("Выбран повтор тестового запроса");
							Thread.Sleep(5000);
							break;
						case GPRSAction.setting:
							WriteToLog("Выбрана ручная настройка GPRS");
							RegisterGPRSForm registerGPRSForm = new RegisterGPRSForm(this, gprsConn);
							registerGPRSForm.ShowDialog();
							if (isRegisterGPRS) {
								// timer3 is stopped during the one-minute wait so it cannot hide
								// the info screen halfway, then started again.
								timer3.Enabled = false;
								ViewPause(60);	//дадим минуту на завершение соединения
								timer3.Enabled = true;
								if (!gprsConn.Setup(systemInfo.OwnNumber, systemInfo.login)) {
									HideInfo();
									if (funClass.ViewMessage(funClass.GVFP("Form1", "FmoveToDTMF"), TypeMess.quest) == DialogResult.Yes) {	//согласились уйти с gprs
										SelectTypeConnectForm selTypeForm = new SelectTypeConnectForm(this, false);
										selTypeForm.ShowDialog();
										return false;
									}//if
									else return true;	//остаёмся на gprs
								}//if
								else {									//инициализировалось
									HideInfo();
									return true;
								}//else
							}//if(setting)
							else break;
						default:	//Можно и переключиться
							WriteToLog("Выбрана смена типа подключения");
							SelectTypeConnectForm selTypeForm1 = new SelectTypeConnectForm(this, false);
							selTypeForm1.ShowDialog();
							return false;
					}//switch
				}//if(result)
				else return true;
			}//while(true)
		}//private bool InitializeGPRS()

		private void DeinitializeGPRS() {			//прекращаем GPRS
			try {
				gprsConn.ReleaseAll();
			}//try
			catch{
			}//catch
		}//private void DeinitializeGPRS()

		/// <summary>
		/// Opens TAPI with LineCallBack as callback. It calls lineInitializeEx with the
		/// hidden-window option, negotiates a version for device 0 within the given range, then
		/// opens device 0 with monitor and owner privileges for interactive voice. Any step that
		/// does not return SUCCESS makes it return false.
		/// </summary>
		private bool InitializeTAPI() {		//вызывается для инициализации TAPI
			WriteToLog("Попытка инициализации DTMF соединения");
			// The delegate is stored before its function pointer is taken; see callBackDelegate.
			callBackDelegate	= new CallBackDelegate (LineCallBack);
			callBackPointer		= Marshal.GetFunctionPointerForDelegate(callBackDelegate);
			int				dwNumDevs;
			int				result;
			int				dwAPIVersion	= 0x00020000;
			LINEINITIALIZEEXPARAMS lineInitializeExParams = new LINEINITIALIZEEXPARAMS();
			lineInitializeExParams.dwTotalSize = (uint) Marshal.SizeOf(lineInitializeExParams);
			lineInitializeExParams.dwNeededSize = lineInitializeExParams.dwTotalSize;
			lineInitializeExParams.dwUsedSize = 0x00000200;
			lineInitializeExParams.dwOptions = (uint)(LINEINITIALIZEEXOPTION.USEHIDDENWINDOW);

			result = NativeTapi.lineInitializeEx(
						out hLineApp,
						IntPtr.Zero,
						callBackPointer
						,null
						,out dwNumDevs,
						ref dwAPIVersion,
						ref lineInitializeExParams);
			if(result != (int)TAPIRESULT.SUCCESS) return false;

			int dwTAPILineDeviceID;
			int dwAPILowVersion		= 0x00010004;
			int dwAPIHighVersion	= 0x00040000;
			LINEEXTENSIONID lpExtensionID;
			result = NativeTapi.lineNegotiateAPIVersion(
						hLineApp,
						0,
						dwAPILowVersion,
						dwAPIHighVersion,
						out dwTAPILineDeviceID,
						out lpExtensionID);

			if(result != (int)TAPIRESULT.SUCCESS) return false;

			result = NativeTapi.lineOpen(
							hLineApp,
							0,
							out hLine,
							dwTAPILineDeviceID,
							0,
							0, (int)(CALL_PRIVILEGE.MONITOR|CALL_PRIVILEGE.OWNER), 
							(int)MEDIAMODE.INTERACTIVEVOICE,IntPtr.Zero);

			if(result != (int)TAPIRESULT.SUCCESS) return false;
			return true;
		}//private bool InitializeTAPI()

		private void DeinitializeTAPI() {	//вызывается для деактивации TAPI
			try{
				NativeTapi.lineClose(hLine);
				NativeTapi.lineShutdown(hLineApp);
			}
			catch{
			}
		}//private void DeinitializeTAPI()

		/// <summary>
		/// Gathers startup data. Callers detect failure through an empty IMEI or IMSI rather than a
		/// return value. It opens TAPI (failure closes the form), reads IMEI and IMSI through
		/// lineGetGeneralInfo, chooses USSD mode from the IMSI, then loads registry settings, the
		/// channel, the log and activity flags and the gateway lists.
		/// </summary>
		private void GetSystemInfo() {		//получение системной информации
			try {
				Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();
				if (!InitializeTAPI()) {
					funClass.ViewMessage(funClass.GVFP("Form1", "FnotCall"), TypeMess.error);
					Close();
					return;
				}//if(!InitializeTAPI())
				// Same two-step buffer pattern as for call info: the size goes in the first four
				// bytes, and the needed size is read back from the next four if the buffer is too
				// small.
				uint size = 512;
				byte[] buf = new byte[size];
				byte[] s = BitConverter.GetBytes(size);
				for (int i = 0; i < s.Length; i++) buf[i] = s[i];

				int res = NativeTapi.lineGetGeneralInfo(hLine, buf);
				if (res < 0) {          // Буфер недостаточно большой
					uint requiredSize = BitConverter.ToUInt32(buf, 4);
					if (requiredSize == 0) {
						WriteToLog("При получении lineGetGeneralInfo neededSize равен 0");
						return;
					}//if(0)
					buf = new byte[requiredSize];              // Выделить буфер требуемого размера
					s = BitConverter.GetBytes(requiredSize);
					for (int i = 0; i < s.Length; i++) buf[i] = s[i];
					res = NativeTapi.lineGetGeneralInfo(hLine, buf);
					if (res < 0) {
						WriteToLog("При повторном получении lineGetGeneralInfo result равен 0x" + res.ToString("X"));
						return;
					}//if(res)
				}//if(res<0)
				systemInfo.GetIMEIAndIMSI(buf);
				// A missing IMEI returns silently and leaves the message to timerStart_Tick. A
				// missing IMSI shows FNoSim here.
				if (string.IsNullOrEmpty(systemInfo.IMEI)) return;
				if (string.IsNullOrEmpty(systemInfo.IMSI)) {
					funClass.ViewMessage(funClass.GVFP("Form1", "FNoSim"), TypeMess.error);
					return;
				}//if(systemInfo.IMSI)
				// useUSSD is assigned inside the condition. In USSD mode interception is switched
				// off at once, which also starts timer1, and the operator name is set to a fixed
				// text. Otherwise the operator name is read from the line.
				if ((useUSSD = funClass.IsSimEston(systemInfo.IMSI))) {
					SetLabel(funClass.GVFP("Form1", "FnotIntersept"));
					systemInfo.operatorName = "EvveNo";
				}//if(sim)
				else systemInfo.GetOperatorName(hLine);
				string regValue = "";
				Microsoft.Win32.RegistryKey _rKey;
				string RegVers;
				try {
					//читаем версию программы чтобы сравнить с текущей
					_rKey = Microsoft.Win32.Registry.CurrentUser;
					_rKey = _rKey.CreateSubKey(funClass.registryPath);
					RegVers = (string)_rKey.GetValue("VersNum", regValue);
				}//try
				catch {
					// A registry failure clears the IMSI, so timerStart_Tick then closes the
					// program.
					systemInfo.IMSI = "";
					funClass.ViewMessage(funClass.GVFP("Form1", "FNoRegistry"), TypeMess.error);
					return;
				}//catch
				systemInfo.LoadParameters(funClass.registryPath);	//грузим остальную инфу из реестра
				_rKey = Microsoft.Win32.Registry.CurrentUser;
				_rKey = _rKey.CreateSubKey(funClass.registryPath);
				if(!useUSSD){
					regValue = "";
					// Without USSD, the stored channel is "gprs" or "sms"; anything else,
					// including a missing value, means DTMF.
					regValue = (string)_rKey.GetValue("typeConnect", regValue);
					if(regValue == "gprs") typeConnect = TypeConnection.gprs;
					else if(regValue == "sms") typeConnect = TypeConnection.sms;
					else typeConnect = TypeConnection.dtmf;
				}//if(!useUSSD)
				// writeLog is read only while it is still true, so a value already turned off
				// stays off.
				if(writeLog){
					regValue	= "";
					regValue = (string)_rKey.GetValue("writeLog", regValue);
					if (regValue == "False") writeLog = false;
					else writeLog = true;
				}//if(writeLog)
				regValue	= "";
				regValue = (string)_rKey.GetValue("activeProgram", regValue);
				if (regValue == "False") activeProgram = false;
				else activeProgram = true;
				regValue = "";
				tempEMail = (string)_rKey.GetValue("tempEMail", regValue);
				if (tempEMail == null) tempEMail = "";
				// label8 holds the program version text. When the stored VersNum differs, the
				// gateway loaders get true instead of false.
				if (RegVers == label8.Text) {	//версии-то совпадают и это замечательно
					systemInfo.GetSmsGateway(funClass.registryPath, false);
					systemInfo.GetGsmGateway(funClass.registryPath, false);
				}//if(RegVers)
				else {							//а теперь создадим новые записи для старых и подправим некоторые данные
					systemInfo.GetSmsGateway(funClass.registryPath, true);
					systemInfo.GetGsmGateway(funClass.registryPath, true);
				}//else
				systemInfo.GetDNGateway(funClass.registryPath);
				systemInfo.GetDNTarifGateway(funClass.registryPath);
				systemInfo.SelectGSMGateway();
				systemInfo.GetOwnNumber();
			}//try
			finally {
				Cursor.Current = Cursors.Default;
			}//finally
		}//private void GetSystemInfo()

		/// <summary>
		/// Returns true when the SIM changed since registration (RegIMSI differs) or when own
		/// number, login, password or redirect number is missing. A changed SIM also clears
		/// OwnNumber and, when insertGPRS is set in GPRS mode, first asks for the own number. Only
		/// the false path refreshes the interception picture. Because Select calls this too, moving
		/// the cursor after a SIM change clears OwnNumber.
		/// </summary>
		private bool IsNeedRegister(bool insertGPRS) {
			if (systemInfo.IMSI != systemInfo.RegIMSI) {
				if (typeConnect == TypeConnection.gprs && insertGPRS) {
					SetOwnNumberForm sonForm = new SetOwnNumberForm(this, "");
					sonForm.ShowDialog();
				}//if
				systemInfo.OwnNumber = "";
				return true;
			}//if(IMSI)
			if(string.IsNullOrEmpty(systemInfo.OwnNumber) || string.IsNullOrEmpty(systemInfo.login) 
				|| string.IsNullOrEmpty(systemInfo.password) || string.IsNullOrEmpty(systemInfo.redirectNumber)) return true;
			SetInterseptPicture();
			return false;
		}//private bool IsNeedRegister()

		/// <summary>
		/// Applies the current language to the menus and labels and lays out the two icon columns
		/// from the form width. For a width of 240, left labels start at 5 and right ones at 125,
		/// each 110 wide, and the 40-pixel pictures start at 40 and 160.
		/// </summary>
		private void InitName() {
			menuItem1.Text = funClass.GVFP("Form1", "Fservice");
			menuItem2.Text = funClass.GVFP("Form1", "Fmanage");
			labelPersNum.Left = labelRegister.Left = labelTypeConnect.Left = 5;
			labelExit.Left = labelActive.Left = labelHelp.Left = this.Width / 2 + 5;
			labelPersNum.Width = labelRegister.Width = labelTypeConnect.Width = 
					labelExit.Width = labelActive.Width = labelHelp.Width = this.Width / 2 - 10;
			labelPersNum.TextAlign = labelRegister.TextAlign = labelTypeConnect.TextAlign = 
					labelExit.TextAlign = labelActive.TextAlign = labelHelp.TextAlign = ContentAlignment.TopCenter;
			pictureTypeConnect.Left = pictureRegister.Left = 
					picturePersNumber.Left = this.Width / 4 - pictureTypeConnect.Width / 2;
			pictureExit.Left = pictureActive.Left = pictureHelp.Left = 
					3 * this.Width / 4 - pictureTypeConnect.Width / 2;
			labelPersNum.Text = funClass.GVFP("Form1", "FpersNumber");
			labelExit.Text = funClass.GVFP("Form1", "FlabelExit");
			labelHelp.Text = funClass.GVFP("Form1", "FlabelHelp");
			label2.Text = funClass.GVFP("Form1", "FlabelCorporate");
			label1.Text = funClass.GVFP("Form1", "FlabelConnect");
			label7.Text = funClass.GVFP("Form1", "FlabelFuckInfo");
			this.Select();
			Application.DoEvents();
		}//private void InitName()

		/// <summary>
		/// Unless showExitQuestion was cleared, a No answer cancels closing. GPRS is released only
		/// in GPRS mode; TAPI is always shut down.
		/// </summary>
		private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e) {	//деинитим TAPI и записываем в лог о выходе
			if (showExitQuestion) {
				if (funClass.ViewMessage(funClass.GVFP("Form1", "FexitQuestion"), TypeMess.quest) == DialogResult.No) {
					e.Cancel = true;
					return;
				}//if(1)
			}//if(showExitQuestion)
			//если закрываемся деинитим GPRS
			if(typeConnect == TypeConnection.gprs) DeinitializeGPRS();
			DeinitializeTAPI();
			WriteToLog("Вышли из программы.");
		}//private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)

		/// <summary>
		/// Fires 90 s after SetLabel switched interception off. It retries GPRS registration if
		/// needed, restores the grid and switches interception back on, which also stops timer1. If
		/// the own number is known but no channel is set, the user is shown FneedOneMore.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e) {
			RegisterGPRS();
			WriteToLog("Разрешаем перехват звонков после полутора минут ожидания");
			HideInfo();
			SetLabel(funClass.GVFP("Form1", "FIntersept"));
			if (systemInfo.OwnNumber != "" && typeConnect == TypeConnection.none) {
				Vibrator();
				funClass.ViewMessage(funClass.GVFP("Form1", "FneedOneMore"), TypeMess.info);
			}//if
		}//private void timer1_Tick(object sender, System.EventArgs e)

		/// <summary>
		/// Fires 90 s after an info screen opened with len 0. It restores the grid and switches
		/// interception back on.
		/// </summary>
		private void timer3_Tick(object sender, System.EventArgs e) {
			this.HideInfo();
			SetLabel(funClass.GVFP("Form1", "FIntersept"));
			WriteToLog("timer3 вызвал HideInfo");
		}//private void timer3_Tick(object sender, System.EventArgs e)

		/// <summary>
		/// Runs every 200 s. It stops its own timer once IsNeedRegister is false, skips a round
		/// while a request waits for its answer, and otherwise calls CallRegister.
		/// </summary>
		private void timer2_Tick(object sender, System.EventArgs e) {
			WriteToLog("Попали в таймер с отслеживанием регистрации в сети");
			if (!IsNeedRegister(false)) {
				WriteToLog("Cчитаем, что телефон зарегистрирован");
				timer2.Enabled = false;
				return;
			}//if
			WriteToLog("Регистрируемся");
			if (!interseptCall) {
				WriteToLog("Сейчас система ожидает перезвона. Не будем мешать...");
				return;
			}//if
			CallRegister();
		}//private void timer2_Tick(object sender, System.EventArgs e)

		/// <summary>
		/// Image pairs per channel in imageList are 12/13 for DTMF (also used for none), 14/15 for
		/// GPRS and 16/17 for SMS. The odd index is the highlighted image, used while the cursor is
		/// on this icon at (0, 2). Errors are ignored.
		/// </summary>
		private void SetTypeConnectPicture() {
			try {
				if (typeConnect == TypeConnection.none || typeConnect == TypeConnection.dtmf) {
					if (posX == 0 && posY == 2) pictureTypeConnect.Image = imageList.Images[13];
					else pictureTypeConnect.Image = imageList.Images[12];
					labelTypeConnect.Text = funClass.GVFP("Form1", "FDTMF");
				}//if(dtmf)
				else if (typeConnect == TypeConnection.gprs) {
					if (posX == 0 && posY == 2) pictureTypeConnect.Image = imageList.Images[15];
					else pictureTypeConnect.Image = imageList.Images[14];
					labelTypeConnect.Text = funClass.GVFP("Form1", "FGPRS");
				}//if(gprs)
				else if (typeConnect == TypeConnection.sms) {
					if (posX == 0 && posY == 2) pictureTypeConnect.Image = imageList.Images[17];
					else pictureTypeConnect.Image = imageList.Images[16];
					labelTypeConnect.Text = funClass.GVFP("Form1", "FSMS");
				}//if(sms)
				Application.DoEvents();
			}//try
			catch {
			}//catch
		}//private void SetTypeConnectPicture()

		/// <summary>
		/// Uses images 8/9 while interception is active and 10/11 otherwise; the odd index is used
		/// while the cursor is at (1, 1). The inactive state shows the operator name when it is
		/// known.
		/// </summary>
		private void SetInterseptPicture() {
			try {
				if (interseptCall && systemInfo.OwnNumber != "" && activeProgram) {
					if (posX == 1 && posY == 1) pictureActive.Image = imageList.Images[9];
					else pictureActive.Image = imageList.Images[8];
					labelActive.Text = funClass.GVFP("Form1", "FIntersept");
				}//if(intersept)
				else {
					if (posX == 1 && posY == 1) pictureActive.Image = imageList.Images[11];
					else pictureActive.Image = imageList.Images[10];
					if (systemInfo.operatorName != "") labelActive.Text = systemInfo.operatorName;
					else labelActive.Text = funClass.GVFP("Form1", "FnotIntersept");
				}//else
				Application.DoEvents();
			}//try
			catch {
			}//catch
		}//private void SetInterseptPicture()

		/// <summary>
		/// One-shot startup, fired 200 ms after the form is created; it disables its own timer
		/// first so it never runs twice. The order matters: language before InitName, system info
		/// before any request, gprsConn before InitializeGPRS or CallRegister, and timer2 only
		/// after registration has been started. Answering No to the start question, or a missing
		/// IMEI or IMSI, closes the form without the exit question.
		/// </summary>
		private void timerStart_Tick(object sender, System.EventArgs e) {
			timerStart.Enabled = false;
			// The code must exist before any registration request, since both the URL and the
			// request string include it.
			gprsRegisterCode = funClass.CreateGPRSRegisterCode();
			try {
				WriteToLog("Запуск программы: " + label8.Text);
			}//try
			catch {
				writeLog = false;
				funClass.ViewMessage(funClass.GVFP("Form1", "FerrorWriteLog"), TypeMess.error);
			}//catch
			Microsoft.Win32.RegistryKey _rKey = Microsoft.Win32.Registry.CurrentUser;
			_rKey = _rKey.CreateSubKey(funClass.registryPath);
			string languageFromReg = "";
			languageFromReg = (string)_rKey.GetValue("curLanguage", languageFromReg);
			// Without a stored choice, the UI language decides: 1049 selects Russian and anything
			// else English.
			if (string.IsNullOrEmpty(languageFromReg)) {
				if (WindowsAPI.GetUserDefaultUILanguage() == 1049) curLanguage = Language.russian;
				else curLanguage = Language.english;
			}//if
			else {
				if (languageFromReg == "russian") curLanguage = Language.russian;
				else curLanguage = Language.english;
			}//else
			funClass.LoadPlugin(curLanguage);
			InitName();
			label8.Visible = true;
			Application.DoEvents();
			// The splash stays for 3 s before the grid replaces it.
			Thread.Sleep(3000);
			pictureBox1.Visible = label8.Visible = label7.Visible = label1.Visible = label2.Visible = false;
			pictureActive.Visible = pictureExit.Visible = picturePersNumber.Visible = pictureTypeConnect.Visible = 
				pictureHelp.Visible = pictureRegister.Visible = labelExit.Visible = labelActive.Visible = 
				labelHelp.Visible = labelRegister.Visible = labelPersNum.Visible = labelTypeConnect.Visible = true;
			if (funClass.ViewMessage(funClass.GVFP("Form1", "FstartProgram"), TypeMess.quest) 
					== DialogResult.No) {
				showExitQuestion = false;
				Close();
				return;
			}//if
			Application.DoEvents();
			dtmfAction = DTMFAction.none;
			GetSystemInfo();
			InitName();
			if (string.IsNullOrEmpty(systemInfo.IMEI)) {
				funClass.ViewMessage(funClass.GVFP("Form1", "FerrorGetInfo"), TypeMess.error);
				showExitQuestion = false;
				Close();
				return;
			}//if
			if (string.IsNullOrEmpty(systemInfo.IMSI)) {
				showExitQuestion = false;
				Close();
				return;
			}//if
			if (systemInfo.eMail == "" && tempEMail == "") {                   //запросим email адрес
				EMailForm eMailForm = new EMailForm(this, "");
				eMailForm.ShowDialog();
			}//if
			gprsConn = new GPRSConnectionClass(this);
			// A new SIM resets the channel to none, so the channel dialog asks again.
			if (systemInfo.IMSI != systemInfo.RegIMSI) typeConnect = TypeConnection.none;
											//спросим доступен ли GPRS
			if(!useUSSD) {
				// saveTypeConnect keeps the old channel while AvalableGPRSForm may set a new one.
				saveTypeConnect = typeConnect;
				AvalableGPRSForm avaForm = new AvalableGPRSForm(this);
				avaForm.ShowDialog();
			}//if
			else typeConnect = TypeConnection.dtmf;
			Application.DoEvents();
			if (typeConnect == TypeConnection.gprs)	{	//выбран GPRS
				if (!InitializeGPRS()) {
					// A failed GPRS setup falls back to SMS only if SMS was the previous channel
					// and an SMS number is known; otherwise it falls back to DTMF.
					if (saveTypeConnect == TypeConnection.sms && systemInfo.smsNumber != "" && systemInfo.smsNumber != null) 
						typeConnect = TypeConnection.sms;
					else typeConnect = TypeConnection.dtmf;
					DeinitializeGPRS();
				}//if(!InitializeGPRS())
			}//if(gprs)
			menuItem1.Enabled = menuItem2.Enabled = true;
			SetTypeConnectPicture();
			// If registration is needed, the notice shows for 20 s, the stored credentials are
			// cleared, and CallRegister starts on the chosen channel.
			if (IsNeedRegister(true)) {
				ViewInfo(funClass.GVFP("Form1", "FStartRegister"), Cursors.Default, 0);
				Application.DoEvents();
				ViewPause(20);
				WriteToLog("Определили, что нужна регистрация\r\nsystemInfo.IMSI=" + systemInfo.IMSI
						+ "\r\nsystemInfo.OwnNumber=" + systemInfo.OwnNumber);
				systemInfo.login = systemInfo.password = systemInfo.redirectNumber = "";
				Application.DoEvents();
				CallRegister();
			}//if(register)
			SetInterseptPicture();
			posX = posY = 0;
			this.Select();
			timer2.Enabled = true;
			funClass.SaveParameters(label8.Text);
		}//private void timerStart_Tick(object sender, System.EventArgs e)

		/// <summary>
		/// Shows GeneralForm on the given page. The dialog records the user's choice in
		/// selectAction, and RunSelectAction then executes it. Manage and PersNum do the same for
		/// their menus.
		/// </summary>
		private void Service(int page) {
			selectAction = SelectAction.none;
			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();
			GeneralForm queryForm = new GeneralForm(page, MyTypeForm.service, funClass.typeMakeCall, this);
			Cursor.Current = Cursors.Default;
			queryForm.ShowDialog();
			RunSelectAction();
		}//private void Service(int page)

		private void Manage(int page) {
			selectAction = SelectAction.none;
			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();
			GeneralForm queryForm = new GeneralForm(page, MyTypeForm.manageCall, funClass.typeMakeCall, this);
			Cursor.Current = Cursors.Default;
			queryForm.ShowDialog();
			RunSelectAction();
		}//private void Manage(int page)

		private void PersNum(int page) {
			selectAction = SelectAction.none;
			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();
			GeneralForm queryForm = new GeneralForm(page, MyTypeForm.persNumber, funClass.typeMakeCall, this);
			Cursor.Current = Cursors.Default;
			queryForm.ShowDialog();
			RunSelectAction();
		}//private void PersNum(int page)

		private void Service_Click(object sender, System.EventArgs e) {
			Service(0);
		}//private void Service_Click(object sender, System.EventArgs e)

		private void Manage_Click(object sender, System.EventArgs e) {
			Manage(0);
		}//private void Manage_Click(object sender, System.EventArgs e)

		/// <summary>
		/// Asks the service to mail the call report to the pending or stored address. In GPRS mode
		/// it calls the mail URL with login, own number and the URI-escaped address. Otherwise it
		/// sends "service=mail;email=..." by SMS. An empty start sends no period, and nothing
		/// happens without a channel.
		/// </summary>
		private void SendEMail(string start, string stop) {
			if (typeConnect == TypeConnection.none) return;
			SetLabel(funClass.GVFP("Form1", "FnotIntersept"));
			ViewInfo(funClass.GVFP("Form1", "FsendQuery"), Cursors.Default, 0);
			string temp_query;
			string email_adrr;
			if(tempEMail != "" && tempEMail != "noemail") email_adrr = tempEMail;
			else email_adrr = systemInfo.eMail;
			if (typeConnect == TypeConnection.gprs) {
				temp_query = "/travel.php?v_service=mail&v_code=" + systemInfo.login 
							+ "&v_phone=" + systemInfo.OwnNumber + "&v_email=" + System.Uri.EscapeUriString(email_adrr);
				if (start != "") temp_query += "&v_start=" + System.Uri.EscapeUriString(start) 
														+ "&v_stop=" + System.Uri.EscapeUriString(stop);
				ShowResult(gprsConn.SendGPRS(temp_query));
			}//if
			else {
				temp_query = "service=mail;email=" + System.Uri.EscapeUriString(email_adrr);
				if (start != "") temp_query += ";start=" + System.Uri.EscapeUriString(start) + ";stop=" 
									+ System.Uri.EscapeUriString(stop);
				SendSMS(temp_query);
			}//else
		}//private void SendEMail(string start, string stop)

		/// <summary>
		/// SetActiveForm sets activeProgram; the new state is logged and saved.
		/// </summary>
		private void ChangeActiveProgramm() {
			SetActiveForm aForm = new SetActiveForm(this);
			aForm.ShowDialog();
			WriteToLog("Изменили статус программы. Он теперь равен: " + activeProgram.ToString());
			funClass.SaveParameters(label8.Text);
			this.Select();
		}//private void ChangeActiveProgramm()

		/// <summary>
		/// Refused while a request waits. After the dialog, leaving GPRS releases it, and switching
		/// to GPRS runs InitializeGPRS; if that fails, the previous channel is restored. The result
		/// is saved.
		/// </summary>
		private void ChangeTypeConnect() {
			if (!interseptCall) {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionInpossible2"), TypeMess.error);
				return;
			}//if(overrided)
			TypeConnection previousType = typeConnect;
			SelectTypeConnectForm dForm = new SelectTypeConnectForm(this, true);
			dForm.ShowDialog();
			if(typeConnect == previousType) return;
			if (typeConnect != TypeConnection.gprs) DeinitializeGPRS();
			else if (!InitializeGPRS()) {
				typeConnect = previousType;
				DeinitializeGPRS();
			}//else if
			SetTypeConnectPicture();
			WriteToLog("Изменили способ передачи данных на " + typeConnect.ToString());
			funClass.SaveParameters(label8.Text);
		}//private void ChangeTypeConnect()

		/// <summary>
		/// General help opens HelpForm only. Section help afterwards reopens that section's menu:
		/// personal numbers and manage on page 1, service on page 0.
		/// </summary>
		private void HelpWindow(PageName section) {
			if (section == PageName.GeneralPage) {
				HelpForm helpForm = new HelpForm(this);
				helpForm.ShowDialog();
			}//if
			else {
				HelpSectionForm someForm = new HelpSectionForm(this, section);
				someForm.ShowDialog();
				if (section == PageName.PersNumPage) PersNum(1);
				else if (section == PageName.ManagePage) Manage(1);
				else Service(0);
			}//else
		}//private void HelpWindow(PageName section)

		/// <summary>
		/// With interception off or no own number, it only shows the registration notice, which
		/// timer3 later hides. Otherwise it calls CallRegister.
		/// </summary>
		private void HandRegister() {
			if (!interseptCall || systemInfo.OwnNumber == "") {
				ViewInfo(funClass.GVFP("Form1", "FStartRegister"), Cursors.Default, 0);
				return;
			}//if(overrided)
			CallRegister();
		}//private void HandRegister()

		private void CheckBalance() {
			// This guard is repeated in most actions: while a request waits, or before the own
			// number is known, the action is refused with a message.
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionImpossible"), TypeMess.warning);
				return;
			}//if(overrided)
			WriteToLog("Проверка баланса");
			CallQuery(DTMFAction.needBalance);
		}//private void CheckBalance()

		/// <summary>
		/// AddBalanceForm fills sendSimNumber and sendPin. If either is empty, the manage menu
		/// reopens instead.
		/// </summary>
		private void AddBalance() {
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionImpossible"), TypeMess.warning);
				return;
			}//if(overrided)
			WriteToLog("Пополнение баланса");
			AddBalanceForm	addBalance = new AddBalanceForm(this);
			addBalance.ShowDialog();
			if (sendSimNumber != "" && sendPin != "") CallQuery(DTMFAction.addBalance);
			else Manage(0);
		}//private void AddBalance()

		private void TechSuppCall() {
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionImpossible"), TypeMess.warning);
				return;
			}//if(overrided)
			WriteToLog("Звонок в тех. поддержку");
			CallQuery(DTMFAction.techSuppCall);
		}//private void TechSuppCall()

		/// <summary>
		/// ForciblyForm fills sendPhoneCall. The number is normalized and sent as makeCall, whose
		/// incoming call LineCallBack answers.
		/// </summary>
		private void MakeCall() {
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionImpossible"), TypeMess.warning);
				return;
			}//if(overrided)
			ForciblyForm	forciblyForm = new ForciblyForm(this, "Call");
			forciblyForm.ShowDialog();
			if (sendPhoneCall != "") {
				WriteToLog("Принудительно звоним на " + sendPhoneCall);
				sendPhoneCall = TruncateSendPhoneCall(sendPhoneCall);
				CallQuery(DTMFAction.makeCall);
			}//if
			else Manage(0);
		}//private void MakeCall()

		/// <summary>
		/// Needs a known e-mail, pending or stored, and a channel. OrderReportForm sets the period,
		/// and an empty dateStart reopens the service menu.
		/// </summary>
		private void OrderReportCall(){
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionImpossible"), TypeMess.warning);
				return;
			}//if(overrided)
			if (tempEMail == "" || tempEMail == "noemail") {
				if (systemInfo.eMail == "") {
					funClass.ViewMessage(funClass.GVFP("Form1", "FnoEmail"), TypeMess.error);
					return;
				}//if
			}//if
			if (typeConnect == TypeConnection.none) {
				funClass.ViewMessage(funClass.GVFP("Form1", "FbadTypeConnect"), TypeMess.error);
				return;
			}//if
			dateStart = dateStop = "";
			OrderReportForm orderForm = new OrderReportForm(this);
			orderForm.ShowDialog();
			if (dateStart != "") SendEMail(dateStart, dateStop);
			else Service(0);
		}//private void OrderReportCall()

		/// <summary>
		/// Sends a message through the first Pocket Outlook account whose name starts with a fixed
		/// prefix, synchronizing before and after sending. If no such account exists, it tries to
		/// create one with RegisterEMail and reopens service page 1 on success. Returns whether the
		/// message went out.
		/// </summary>
		public bool SendEmail(string text, string subject, string to, string attachmentPath) {
			EmailMessage mess = new EmailMessage();

			String[] adresses = to.Split(' ');
			foreach (string adress in adresses) {
				Recipient rec = new Recipient(adress.Trim());
				mess.To.Add(rec);
			}//foreach

			mess.Subject = subject;
			mess.BodyText = text;

			if (attachmentPath != null && attachmentPath != "") {
				Microsoft.WindowsMobile.PocketOutlook.Attachment att = 
					new Microsoft.WindowsMobile.PocketOutlook.Attachment(attachmentPath);
				mess.Attachments.Add(att);
			}//if

			bool sent = false;
			using (OutlookSession session = new OutlookSession()) {
				try {
					for (int i = 0; i < session.EmailAccounts.Count; i++) {
						if (session.EmailAccounts[i].Name.StartsWith("BelvoniaMAIL")) {
							MessagingApplication.SwitchToAccount(session.EmailAccounts[i]);
							MessagingApplication.Synchronize(session.EmailAccounts[i]);
							session.EmailAccounts[i].Send(mess);
							MessagingApplication.Synchronize(session.EmailAccounts[i]);
							sent = true;
							break;
						}//if
					}//for
				}//try
				finally {
					session.Dispose();
				}//finally
			}//using
			if(sent){
				if(mayActiveForm) this.Activate();
				WriteToLog("Отправили email: " + text + "\r\nадресату(ам): " + to + "\r\nс темой: " + subject + "\r\nattachmentPath=" + attachmentPath);
				funClass.ViewMessage(funClass.GVFP("Form1", "FemailSendOk"), TypeMess.info);
			}//if
			else if (ProcessXMLClass.RegisterEMail(systemInfo.login, systemInfo.password, false, funClass)) {
				funClass.ViewMessage(funClass.GVFP("Form1", "FemailAccauntCreateOk"), TypeMess.info);
				Service(1);
			}//else if
			else funClass.ViewMessage(funClass.GVFP("Form1", "FemailAccauntCreateError"), TypeMess.error);
			return sent;
		}//public bool SendEmail(string text, string subject, string to, string attachmentPath)

		/// <summary>
		/// GPRS only. The fields are cleared after a successful send. An empty text or address
		/// reopens service page 1.
		/// </summary>
		private void SendEMailMessage() {
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionImpossible"), TypeMess.warning);
				return;
			}//if(overrided)
			if (typeConnect != TypeConnection.gprs) {
				funClass.ViewMessage(funClass.GVFP("Form1", "FbadTypeConnect1"), TypeMess.error);
				return;
			}//if
			EMailMessageForm eMailMessageForm = new EMailMessageForm(this);
			eMailMessageForm.ShowDialog();
			if (emText != "" && emTo != "") {
				if (SendEmail(emText, emSubj, emTo, "")) {
					emTo = emText = emSubj = "";
				}//if(SendEmail)
			}//if
			else Service(1);
		}//private void SendEMailMessage()

		/// <summary>
		/// EMailForm sets tempEMail. If it is "noemail" after the dialog, the previous value is
		/// restored and the menu reopens. Otherwise the address goes to the service through
		/// SendEMail without a period.
		/// </summary>
		private void ChangeEmail() {
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionImpossible"), TypeMess.warning);
				return;
			}//if(overrided)
			string emailForSet;
			string temp = tempEMail;
			if (tempEMail != "noemail" && tempEMail != "") emailForSet = tempEMail;
			else emailForSet = systemInfo.eMail;
			EMailForm	mailForm = new EMailForm(this, emailForSet);
			mailForm.ShowDialog();
			if (tempEMail != "noemail") SendEMail("", "");
			else {
				tempEMail = temp;
				Manage(1);
			}//else
		}//private void ChangeEmail()

		/// <summary>
		/// GPRS only. Space-separated numbers become a ';' list of digit strings, so "+7916 8(495)"
		/// gives "7916;8495". Both text and numbers must be non-empty before anything is sent.
		/// </summary>
		private void InsertTextSMS() {
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionImpossible"), TypeMess.warning);
				return;
			}//if(overrided)
			if (typeConnect != TypeConnection.gprs) {
				funClass.ViewMessage(funClass.GVFP("Form1", "FgprsOnly"), TypeMess.info);
				return;
			}//if
			sendTextSMS		= "";
			sendNumbersSMS	= "";
			InsertTextSMSForm	smsForm = new InsertTextSMSForm(this);
			smsForm.ShowDialog();
			string[] arr = sendNumbersSMS.Split(new char[] { ' ' });
			sendNumbersSMS = "";
			for(int i = 0; i < arr.Length; i++){
				string h = TruncateSendPhoneCall(arr[i]);
				if (h != "") sendNumbersSMS += h + ';';
			}//for
			if (sendNumbersSMS.Length > 0) sendNumbersSMS = sendNumbersSMS.Substring(0, sendNumbersSMS.Length - 1);
			if (sendTextSMS != "" && sendNumbersSMS != "") ShowResult(gprsConn.SendGPRS(DTMFAction.sendSMS, systemInfo));
		}//private void InsertTextSMS()

		/// <summary>
		/// CheckCostForm fills sendNumber. After normalization, an empty number reopens the manage
		/// menu instead of sending.
		/// </summary>
		private void CheckCost() {
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionImpossible"), TypeMess.warning);
				return;
			}//if(overrided)
			WriteToLog("Проверка стоимости");
			CheckCostForm	costForm = new CheckCostForm(this);
			costForm.ShowDialog();
			sendNumber = TruncateSendPhoneCall(sendNumber);
			if (sendNumber != "") CallQuery(DTMFAction.needCost);
			else Manage(0);
		}//private void CheckCost()

		private void SystemInfoView() {
			SystemForm	sForm = new SystemForm(systemInfo, this);
			sForm.ShowDialog();
			Manage(0);
		}//private void SystemInfoView()

		/// <summary>
		/// Numbers longer than ten digits go to the service as needCost. Shorter non-empty numbers
		/// get a local zero-cost notice, and an empty number reopens the personal-number menu.
		/// </summary>
		private void PNCostRedirect() {
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionImpossible"), TypeMess.warning);
				return;
			}//if(overrided)
			DirNumCostRedirectForm dirNumCostForm = new DirNumCostRedirectForm(this);
			dirNumCostForm.ShowDialog();
			sendNumber = TruncateSendPhoneCall(sendNumber);
			WriteToLog("Проверка стоимости звонка на персональный номер: " + sendNumber);
			if (sendNumber.Length > 10) CallQuery(DTMFAction.needCost);
			else if (sendNumber != "") {
				selectAction = SelectAction.none;
				funClass.ViewMessage(funClass.GVFP("Form1", "FpnCostInfo1") + "0" 
						+ funClass.GVFP("Form1", "FcostInfo5"), TypeMess.info);
			}//else if
			else PersNum(0);
		}//private void PNCostRedirect()

		/// <summary>
		/// LogForm sets writeLog. The change is logged (only if logging is still on) and saved,
		/// then service page 1 reopens.
		/// </summary>
		private void LogFile() {
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionImpossible"), TypeMess.warning);
				return;
			}//if(overrided)
			LogForm	logForm = new LogForm(this);
			logForm.ShowDialog();
			try{
				WriteToLog("Изменили управление логом на " + writeLog.ToString());
			}//try
			catch {
				writeLog = false;
				funClass.ViewMessage(funClass.GVFP("Form1", "FerrorWriteLog"), TypeMess.error);
			}//catch
			funClass.SaveParameters(label8.Text);
			Service(1);
		}//private void LogFile()

		/// <summary>
		/// Shows the splash labels for 10 s with the menu disabled, blocking the UI, then restores
		/// the grid and reopens service page 1.
		/// </summary>
		private void ProgrammInfoView() {
			pictureBox1.Visible = label8.Visible = label7.Visible = label1.Visible = label2.Visible = true;
			pictureActive.Visible = pictureExit.Visible = picturePersNumber.Visible = pictureTypeConnect.Visible = 
					pictureHelp.Visible = pictureRegister.Visible = labelExit.Visible = labelActive.Visible = 
					labelRegister.Visible = labelHelp.Visible = labelPersNum.Visible = labelTypeConnect.Visible = 
					menuItem1.Enabled = menuItem2.Enabled = false;
			Application.DoEvents();
			Thread.Sleep(10 * 1000);
			pictureBox1.Visible = label8.Visible = label7.Visible = label1.Visible = label2.Visible = false;
			pictureActive.Visible = pictureExit.Visible = picturePersNumber.Visible = pictureTypeConnect.Visible = 
					pictureHelp.Visible = pictureRegister.Visible = labelExit.Visible = labelActive.Visible = 
					labelRegister.Visible = labelHelp.Visible = labelPersNum.Visible = 
					labelTypeConnect.Visible = menuItem1.Enabled = menuItem2.Enabled = true;
			Service(1);
		}//private void ProgrammInfoView()

		/// <summary>
		/// The registration notice is shown before the guard is checked, so a refused attempt
		/// leaves the notice up until timer3 hides it.
		/// </summary>
		private void RecoveryLoginPassw() {
			ViewInfo(funClass.GVFP("Form1", "FStartRegister"), Cursors.Default, 0);
			Application.DoEvents();
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionInpossible2"), TypeMess.error);
				return;
			}//if(overrided)
			CallRegister();
		}//private void RecoveryLoginPassw()

		/// <summary>
		/// dtmfActionSave marks the request as a cost view, so the number reply (SMS code 15, GPRS
		/// code 16) shows prices instead of offering a purchase.
		/// </summary>
		private void PNCost() {
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionInpossible2"), TypeMess.error);
				return;
			}//if(overrided)
			DirNumAddForm	dnForm = new DirNumAddForm(funClass.GVFP("DirectNumberAdd", "captionView"), 
					funClass.GVFP("DirectNumberAdd", "label1View"), this);
			dnForm.ShowDialog();
			dnAdd = TruncateSendPhoneCall(dnAdd);
			if (dnAdd != "") {
				WriteToLog("Хотим узнать стоимость прямого номера в " + dnAdd);
				dtmfActionSave = DTMFAction.dnViewQuery;
				CallQuery(DTMFAction.dnViewQuery);
			}//if
			else PersNum(0);
		}//private void PNCost()

		/// <summary>
		/// Refused once MaxCountDirectNumbers numbers are held. The reply to dnAddQuery asks for
		/// confirmation, and Yes sends dnRegister.
		/// </summary>
		private void PNBuy() {	//добавление прямого номера
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionInpossible2"), TypeMess.error);
				return;
			}//if(overrided)
			if (systemInfo.directNumber.Length >= systemInfo.MaxCountDirectNumbers) {
				funClass.ViewMessage(funClass.GVFP("DirectNumber", "errorCntNumber1") 
						+ systemInfo.MaxCountDirectNumbers.ToString() + funClass.GVFP("DirectNumber", "errorCntNumber2"), TypeMess.warning);
				return;	//больше не купить
			}//if(MaxCount)
			DirNumAddForm	dForm = new DirNumAddForm(funClass.GVFP("DirectNumberAdd", "captionAdd"), 
					funClass.GVFP("DirectNumberAdd", "label1Add"), this);
			dForm.ShowDialog();
			dnAdd = TruncateSendPhoneCall(dnAdd);
			if (dnAdd != "") {
				WriteToLog("Хотим купить прямой номер в " + dnAdd);
				CallQuery(DTMFAction.dnAddQuery);
			}//if
			else PersNum(0);
		}//private void PNBuy()

		/// <summary>
		/// DirNumForm in delete mode puts the chosen number into dnDelete. An empty value reopens
		/// the personal-number menu.
		/// </summary>
		private void PNRefuse() {	//удалить прямой номер
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionInpossible2"), TypeMess.error);
				return;
			}//if(overrided)
			if (systemInfo.directNumber.Length == 0) {
				funClass.ViewMessage(funClass.GVFP("DirectNumber", "errorNotNumber"), TypeMess.warning);
				return;
			}//if(overrided)
			dnAction = DNAction.delete;			//для окна со списком и выбором номера прямого
			DirNumForm		dnForm = new DirNumForm(dnAction, this);
			dnForm.ShowDialog();
			if (dnDelete != "") {
				WriteToLog("Хотим отцепить прямой номер " + dnDelete);
				CallQuery(DTMFAction.dnDelete);
			}//if
			else PersNum(0);
		}//private void PNRefuse()

		private void PNList() {
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionInpossible2"), TypeMess.error);
				return;
			}//if(overrided)
			if (systemInfo.directNumber.Length == 0) {
				funClass.ViewMessage(funClass.GVFP("DirectNumber", "errorNotNumber"), TypeMess.warning);
				return;
			}//if(overrided)
			dnAction = DNAction.none;			//для окна со списком и выбором номера прямого
			DirNumForm		dnForm = new DirNumForm(dnAction, this);
			dnForm.ShowDialog();
			PersNum(0);
		}//private void PNList()

		/// <summary>
		/// The new target is normalized. It is sent only if it is non-empty and differs from the
		/// stored redirect number.
		/// </summary>
		private void PNRedirection() {
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionInpossible2"), TypeMess.error);
				return;
			}//if(overrided)
			if (systemInfo.directNumber.Length == 0) {
				funClass.ViewMessage(funClass.GVFP("Form1", "FnoDirectNumber"), TypeMess.warning);
				return;
			}//if(overrided)
			SetRedirectForm redirectForm = new SetRedirectForm(this);
			redirectForm.ShowDialog();
			sendRedirectNumber = TruncateSendPhoneCall(sendRedirectNumber);
			if (sendRedirectNumber == "") {
				PersNum(0);
				return;
			}//if
			if (sendRedirectNumber == systemInfo.redirectNumber) {
				funClass.ViewMessage(funClass.GVFP("Form1", "FredirectAlreadyComplete"), TypeMess.info);
				PersNum(0);
				return;
			}//if
			WriteToLog("Запрос переадресации на телефон MellaVio. Текущая переадресация: " 
					+ systemInfo.redirectNumber + ". Новая переадресация: " + sendRedirectNumber);
			CallQuery(DTMFAction.needRedirect);
		}//PNRedirection

		/// <summary>
		/// DirNumForm in change mode puts the number into dnChange, then DirNumChangeTarifForm
		/// rewrites dnChange, which is read here as "number*tariff". The old tariff is looked up
		/// first, and an exception during the lookup leaves it empty. An unchanged tariff sends
		/// nothing.
		/// </summary>
		private void PNChangePlan() {
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionInpossible2"), TypeMess.error);
				return;
			}//if(overrided)
			if (systemInfo.directNumber.Length == 0) {
				funClass.ViewMessage(funClass.GVFP("DirectNumber", "errorNotNumber"), TypeMess.warning);
				return;
			}//if(overrided)
			dnAction = DNAction.change;			//для окна со списком и выбором номера прямого
			DirNumForm		dnForm = new DirNumForm(dnAction, this);
			dnForm.ShowDialog();
			if (dnChange != "") {
				WriteToLog("Хотим изменить тарифный план для прямого номера " + dnChange);
				string oldTarif = "";
				try {
					for (int i = 0; i < systemInfo.directNumber.Length; i++) {
						if (systemInfo.directNumber[i] == dnChange) {
							oldTarif = systemInfo.directNumberTarif[i];
							break;
						}//if
					}//for
				}//try
				catch { }//nothing to do
				DirNumChangeTarifForm	dnForm1 = new DirNumChangeTarifForm(this);
				dnForm1.ShowDialog();
				if (dnChange != "") {
					string[] newTarif = dnChange.Split(new char[] { '*' });
					if (newTarif.Length > 1 && oldTarif == newTarif[1]) {
						WriteToLog("Тариф не изменился " + dnChange);
						return;
					}//if
					WriteToLog("Выбрали новый тарифный план для прямого номера " + dnChange);
					CallQuery(DTMFAction.dnChangeTarif);
				}//if
				else {
					WriteToLog("Передумали изменять тариф");
					PersNum(1);
				}//else
			}//if
			else PersNum(1);
		}//private void PNChangePlan()

		private void ContactTransform() {
			ConvertNumberForm convertNumberForm = new ConvertNumberForm(this);
			convertNumberForm.ShowDialog();
			Service(0);
		}//private void ContactTransform()

		/// <summary>
		/// SetLangForm sets curLanguage. The plugin is reloaded before InitName so that the new
		/// texts are applied, and the choice is saved.
		/// </summary>
		private void ChangeLanguage() {
			SetLangForm langForm = new SetLangForm(this);
			langForm.ShowDialog();
			WriteToLog("Изменили язык на " + curLanguage.ToString());
			funClass.LoadPlugin(curLanguage);
			InitName();
			funClass.SaveParameters(label8.Text);
			Service(0);
		}//private void ChangeLanguage()

		/// <summary>
		/// Same manual setup as in InitializeGPRS, but a failure only offers the channel dialog,
		/// and the dialog's outcome is not checked here.
		/// </summary>
		private void SettingGPRS() {
			if (!interseptCall || systemInfo.OwnNumber == "") {
				funClass.ViewMessage(funClass.GVFP("Form1", "FactionInpossible2"), TypeMess.error);
				return;
			}//if(overrided)
			WriteToLog("Попытка вручную настроить GPRS");
			RegisterGPRSForm registerGPRSForm = new RegisterGPRSForm(this, gprsConn);
			registerGPRSForm.ShowDialog();
			if (isRegisterGPRS) {
				ViewPause(60);	//дадим минуту на завершение соединения
				if (!gprsConn.Setup(systemInfo.OwnNumber, systemInfo.login)) {
					HideInfo();
					if (funClass.ViewMessage(funClass.GVFP("Form1", "FmoveToDTMF"), TypeMess.quest) == DialogResult.Yes) {	//согласились уйти с gprs
						SelectTypeConnectForm selTypeForm = new SelectTypeConnectForm(this, false);
						selTypeForm.ShowDialog();
					}//if
				}//if
				else {									//инициализировалось
					HideInfo();
				}//else
			}//if(setting)
			else Service(0);
		}//private void SettingGPRS()

		/// <summary>
		/// Redraws the icon grid for the cursor. Every icon first gets its normal image (an even
		/// index), then the icon under posX/posY gets the highlighted image at the next odd index.
		/// isBlock prevents re-entry, and exceptions are swallowed. It calls IsNeedRegister twice,
		/// with that method's side effects.
		/// </summary>
		private void Select(){			//выделяет необходимый участок
			try {
				if (isBlock) return;
				isBlock = true;
				try {
					picturePersNumber.Image = imageList.Images[0];
					pictureExit.Image = imageList.Images[2];
					pictureHelp.Image = imageList.Images[18];
					if (IsNeedRegister(false)) {
						pictureRegister.Image = imageList.Images[6];
						labelRegister.Text = funClass.GVFP("Form1", "FnotRegister");
					}//if
					else {
						pictureRegister.Image = imageList.Images[4];
						labelRegister.Text = funClass.GVFP("Form1", "FRegister");
					}//else
					if (interseptCall && systemInfo.OwnNumber != "" && systemInfo.OwnNumber != null 
							&& activeProgram) {
						pictureActive.Image = imageList.Images[8];
						labelActive.Text = funClass.GVFP("Form1", "FIntersept");
					}//if
					else {
						pictureActive.Image = imageList.Images[10];
						if (systemInfo.operatorName != "" && systemInfo.operatorName != null) {
							labelActive.Text = systemInfo.operatorName;
						}//if
						else labelActive.Text = funClass.GVFP("Form1", "FnotIntersept");
					}//else
					if (typeConnect == TypeConnection.sms) {
						pictureTypeConnect.Image = imageList.Images[16];
						labelTypeConnect.Text = funClass.GVFP("Form1", "FSMS");
					}//if
					else if (typeConnect == TypeConnection.gprs) {
						pictureTypeConnect.Image = imageList.Images[14];
						labelTypeConnect.Text = funClass.GVFP("Form1", "FGPRS");
					}//else if
					else {
						pictureTypeConnect.Image = imageList.Images[12];
						labelTypeConnect.Text = funClass.GVFP("Form1", "FDTMF");
					}//else
					if (posX == 0 && posY == 0) {
						picturePersNumber.Image = imageList.Images[1];
					}//if(0)
					else if (posX == 1 && posY == 0) {
						pictureExit.Image = imageList.Images[3];
					}//if(1)
					else if (posX == 0 && posY == 1) {
						if (IsNeedRegister(false)) pictureRegister.Image = imageList.Images[7];
						else pictureRegister.Image = imageList.Images[5];
					}//if(2)
					else if (posX == 1 && posY == 1) {
						if (activeProgram && systemInfo.OwnNumber != "" && interseptCall) 
							pictureActive.Image = imageList.Images[9];
						else pictureActive.Image = imageList.Images[11];
					}//if(3)
					else if (posX == 0 && posY == 2) {
						if (typeConnect == TypeConnection.sms) pictureTypeConnect.Image = imageList.Images[17];
						else if (typeConnect == TypeConnection.gprs) pictureTypeConnect.Image = imageList.Images[15];
						else pictureTypeConnect.Image = imageList.Images[13];
					}//if(4)
					else {
						pictureHelp.Image = imageList.Images[19];
					}//if(5)
				}//try
				catch {
				}//catch
				isBlock = false;
			}//try
			catch {
			}//catch
		}//private void Select()

		/// <summary>
		/// Grid actions: (0,0) personal numbers, (1,0) exit, (0,1) re-registration after
		/// confirmation, (1,1) on/off only in automatic call mode, (0,2) channel, (1,2) sending an
		/// SMS.
		/// </summary>
		private void Action() {		//выполняет действие в зависимости от выделенного участка
			if (posX == 0 && posY == 0) {			//действия с персональными номерами
				PersNum(0);
			}//if(a1)
			else if (posX == 1 && posY == 0) {		//выход из программы
				showExitQuestion = true;
				this.Close();
			}//else if(a2)
			else if (posX == 0 && posY == 1) {		//повторная регистрация
				if (funClass.ViewMessage(funClass.GVFP("Form1", "FregisterOneMore"), TypeMess.quest) == DialogResult.Yes) 
					HandRegister();
			}//else if(a3)
			else if (posX == 1 && posY == 1) {		//состояние программы
				if(funClass.typeMakeCall == TypeMakeCall.auto) ChangeActiveProgramm();
			}//else if(a4)
			else if (posX == 0 && posY == 2) {		//способ передачи данных
				ChangeTypeConnect();
			}//else if(a5)
			else {									//отправка sms
				InsertTextSMS();
			}//else
		}//private void Action()

		/// <summary>
		/// Arrow keys move the cursor with wrap-around, so Up from row 0 goes to row 2 and Right
		/// from column 1 goes to column 0. Return runs the selected action.
		/// </summary>
		private void Form1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if (e.KeyCode == Keys.Up) {		//перемещение по пунктам вверх
				if (posY > 0) posY--;
				else posY = 2;
				Select();
			}//if(up)
			else if (e.KeyCode == Keys.Down) {	//перемещение по пунктам вниз
				if (posY < 2) posY++;
				else posY = 0;
				Select();
			}//else if(dn)
			else if (e.KeyCode == Keys.Left) {	//перемещение по пунктам влево
				if (posX > 0) posX--;
				else posX = 1;
				Select();
			}//else if(lf)
			else if (e.KeyCode == Keys.Right) {	//перемещение по пунктам вправо
				if (posX < 1) posX++;
				else posX = 0;
				Select();
			}//else if(rt)
			else if (e.KeyCode == Keys.Return) {	//ОК - нажали кнопку вызова действия
				Action();
			}//if(cr)
			else if (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9 || e.KeyCode == Keys.F8 || e.KeyCode == Keys.F9) {
				if (!isBlock) {
					isBlock = true;
					WindowsAPI.keybd_event((byte)Keys.F3, 0, 0, 0);
					Thread.Sleep(200);
					WindowsAPI.keybd_event((byte)Keys.F3, 0, 0x0002, 0);
					Thread.Sleep(300);
					Application.DoEvents();
					WindowsAPI.keybd_event((byte)e.KeyValue, 0, 0, 0);
					Thread.Sleep(200);
					WindowsAPI.keybd_event((byte)e.KeyValue, 0, 0x0002, 0);
					Application.DoEvents();
					isBlock = false;
				}//if
			}//if(цифры)
		}//private void Form1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)

		/// <summary>
		/// Runs the action chosen in a GeneralForm. Many actions reopen a menu on cancel, which
		/// calls RunSelectAction again, so menus and actions nest on the stack. selectAction is
		/// then reset, except for pnCostRedirect.
		/// </summary>
		private void RunSelectAction() {
			if (mayActiveForm) this.Activate();
			Application.DoEvents();
			switch (selectAction) {
				case SelectAction.checkBalance:
					CheckBalance();
					break;
				case SelectAction.addBalance:
					AddBalance();
					break;
				case SelectAction.makeCall:
					MakeCall();
					break;
				case SelectAction.costCall:
					CheckCost();
					break;
				case SelectAction.techSuppCall:
					TechSuppCall();
					break;
				case SelectAction.info:
					SystemInfoView();
					break;
				case SelectAction.changeEMail:
					ChangeEmail();
					break;
				case SelectAction.helpManage:
					HelpWindow(PageName.ManagePage);
					break;
				case SelectAction.logFile:
					LogFile();
					break;
				case SelectAction.registerHand:
					HandRegister();
					break;
				case SelectAction.tuningGPRS:
					SettingGPRS();
					break;
				case SelectAction.contactTransform:
					ContactTransform();
					break;
				case SelectAction.recoveryLoginPassw:
					RecoveryLoginPassw();
					break;
				case SelectAction.language:
					ChangeLanguage();
					break;
				case SelectAction.reportToEMail:
					OrderReportCall();
					break;
				case SelectAction.sendSMS:
					InsertTextSMS();
					break;
				case SelectAction.aboutProgramm:
					ProgrammInfoView();
					break;
				case SelectAction.sendEMail:
					SendEMailMessage();
					break;
				case SelectAction.helpService:
					HelpWindow(PageName.ServicePage);
					break;
				case SelectAction.pnCost:
					PNCost();
					break;
				case SelectAction.pnBuy:
					PNBuy();
					break;
				case SelectAction.pnRefuse:
					PNRefuse();
					break;
				case SelectAction.pnList:
					PNList();
					break;
				case SelectAction.pnRedirection:
					PNRedirection();
					break;
				case SelectAction.pnCostRedirect:
					PNCostRedirect();
					break;
				case SelectAction.pnChangePlan:
					PNChangePlan();
					break;
				case SelectAction.pnHelp:
					HelpWindow(PageName.PersNumPage);
					break;
			}//switch
			if(selectAction != SelectAction.pnCostRedirect)
				selectAction = SelectAction.none;
		}//private void RunSelectAction()

		/// <summary>
		/// Maps a picture to its grid cell by control name; any name not listed maps to (1,2).
		/// </summary>
		private void SetPosition(PictureBox picBox) {
			if (picBox.Name == "picturePersNumber") posX = posY = 0;
			else if (picBox.Name == "pictureExit") {
				posX = 1;
				posY = 0;
			}//else if
			else if (picBox.Name == "pictureRegister") {
				posX = 0;
				posY = 1;
			}//else if
			else if (picBox.Name == "pictureActive") posX = posY = 1;
			else if (picBox.Name == "pictureTypeConnect") {
				posX = 0;
				posY = 2;
			}//else if
			else {
				posX = 1;
				posY = 2;
			}//else
			Select();
			Application.DoEvents();
		}//private void SetPosition(PictureBox picBox)

		/// <summary>
		/// MouseDown has usually moved the cursor already; Click moves it again and runs the
		/// action.
		/// </summary>
		private void picture_Click(object sender, System.EventArgs e) {
			SetPosition((PictureBox)sender);
			Action();
		}//private void picture_Click(object sender, System.EventArgs e)

		private void picture_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			SetPosition((PictureBox)sender);
		}//private void picture_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) components.Dispose();
			base.Dispose(disposing);
		}//protected override void Dispose(bool disposing)

		/// <summary>
		/// Creates the controls and timers. Several settings here drive the behaviour above: timer1
		/// and timer3 run at 90 000 ms, timer2 at 200 000 ms, and timerStart at 200 ms and starts
		/// enabled. The imageList order defines the indices used by Select and the picture setters.
		/// label8's text is the version compared with the registry, and KeyPreview lets
		/// Form1_KeyDown see keys first.
		/// </summary>
		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
			this.mainMenu1						= new MainMenu();
			this.menuItem2						= new MenuItem();
			this.menuItem1						= new MenuItem();
			this.timer1							= new Timer();
			this.timer2							= new Timer();
			this.label7							= new Label();
			this.label8							= new Label();
			this.pictureBox1					= new PictureBox();
			this.timerStart						= new Timer();
			this.infoLabel						= new Label();
			this.labelActive					= new Label();
			this.labelTypeConnect				= new Label();
			this.labelExit						= new Label();
			this.labelPersNum					= new Label();
			this.pictureActive					= new PictureBox();
			this.pictureTypeConnect				= new PictureBox();
			this.pictureExit					= new PictureBox();
			this.picturePersNumber				= new PictureBox();
			this.imageList						= new ImageList();
			this.pictureRegister				= new PictureBox();
			this.pictureHelp					= new PictureBox();
			this.labelRegister					= new Label();
			this.labelHelp						= new Label();
			this.label1							= new Label();
			this.label2							= new Label();
			this.timer3							= new Timer();
			this.label3							= new Label();
			this.SuspendLayout();

			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			// 
			// menuItem2
			// 
			this.menuItem2.Enabled				= false;
			this.menuItem2.Text					= "";
			this.menuItem2.Click				+= new System.EventHandler(this.Manage_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Enabled				= false;
			this.menuItem1.Text					= "";
			this.menuItem1.Click				+= new System.EventHandler(this.Service_Click);
			// 
			// timer1
			// 
			this.timer1.Interval				= 90000;
			this.timer1.Tick					+= new System.EventHandler(this.timer1_Tick);
			// 
			// timer2
			// 
			this.timer2.Interval				= 200000;
			this.timer2.Tick					+= new System.EventHandler(this.timer2_Tick);
			// 
			// label7
			// 
			this.label7.Location				= new Point(3, 153);
			this.label7.Name					= "label7";
			this.label7.Size					= new Size(237, 55);
			this.label7.TextAlign				= ContentAlignment.TopCenter;
			// 
			// label8
			// 
			this.label8.Font					= new Font("Tahoma", 12F,
												  System.Drawing.FontStyle.Bold);
			this.label8.Location				= new Point(3, 98);
			this.label8.Name					= "label8";
			this.label8.Size					= new Size(234, 22);
			this.label8.Text					= "PC v. 2.47";
			this.label8.TextAlign				= ContentAlignment.TopCenter;
			this.label8.Visible					= false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image				= ((Image)(resources.GetObject(
												  "pictureBox1.Image")));
			this.pictureBox1.Location			= new System.Drawing.Point(3, 65);
			this.pictureBox1.Name				= "pictureBox1";
			this.pictureBox1.Size				= new System.Drawing.Size(234, 32);
			this.pictureBox1.SizeMode			= PictureBoxSizeMode.CenterImage;
			// 
			// timerStart
			// 
			this.timerStart.Enabled				= true;
			this.timerStart.Interval			= 200;
			this.timerStart.Tick				+= new System.EventHandler(this.timerStart_Tick);
			// 
			// infoLabel
			// 
			this.infoLabel.Font					= new Font("Segoe Condensed", 12F, 
												  System.Drawing.FontStyle.Bold);
			this.infoLabel.Location				= new System.Drawing.Point(3, 42);
			this.infoLabel.Name					= "infoLabel";
			this.infoLabel.Size					= new System.Drawing.Size(237, 135);
			this.infoLabel.TextAlign			= ContentAlignment.TopCenter;
			this.infoLabel.Visible				= false;
			// 
			// labelActive
			// 
			this.labelActive.Font				= new Font("Tahoma", 10F,
												  System.Drawing.FontStyle.Regular);
			this.labelActive.Location			= new System.Drawing.Point(149, 131);
			this.labelActive.Name				= "labelActive";
			this.labelActive.Size				= new System.Drawing.Size(86, 36);
			this.labelActive.TextAlign			= ContentAlignment.TopCenter;
			this.labelActive.Visible			= false;
			// 
			// labelTypeConnect
			// 
			this.labelTypeConnect.Font			= new Font("Tahoma", 10F, 
												  System.Drawing.FontStyle.Regular);
			this.labelTypeConnect.Location		= new System.Drawing.Point(3, 223);
			this.labelTypeConnect.Name			= "labelTypeConnect";
			this.labelTypeConnect.Size			= new System.Drawing.Size(118, 36);
			this.labelTypeConnect.TextAlign		= ContentAlignment.TopCenter;
			this.labelTypeConnect.Visible		= false;
			// 
			// labelExit
			// 
			this.labelExit.Font					= new Font("Tahoma", 10F,
												  System.Drawing.FontStyle.Regular);
			this.labelExit.Location				= new System.Drawing.Point(155, 43);
			this.labelExit.Name					= "labelExit";
			this.labelExit.Size					= new System.Drawing.Size(70, 36);
			this.labelExit.TextAlign			= ContentAlignment.TopCenter;
			this.labelExit.Visible				= false;
			// 
			// labelPersNum
			// 
			this.labelPersNum.Font				= new Font("Tahoma", 10F,
												  System.Drawing.FontStyle.Regular);
			this.labelPersNum.Location			= new System.Drawing.Point(6, 43);
			this.labelPersNum.Name				= "labelPersNum";
			this.labelPersNum.Size				= new System.Drawing.Size(115, 36);
			this.labelPersNum.TextAlign			= ContentAlignment.TopCenter;
			this.labelPersNum.Visible			= false;
			// 
			// pictureActive
			// 
			this.pictureActive.Image			= ((Image)(resources.GetObject(
												  "pictureActive.Image")));
			this.pictureActive.Location			= new System.Drawing.Point(169, 91);
			this.pictureActive.Name				= "pictureActive";
			this.pictureActive.Size				= new System.Drawing.Size(40, 40);
			this.pictureActive.SizeMode			= PictureBoxSizeMode.CenterImage;
			this.pictureActive.Visible			= false;
			this.pictureActive.Click			+= new System.EventHandler(this.picture_Click);
			this.pictureActive.MouseDown		+= new System.Windows.Forms.MouseEventHandler(
													   this.picture_MouseDown);
			// 
			// pictureTypeConnect
			// 
			this.pictureTypeConnect.Image		= ((Image)(resources.GetObject(
												  "pictureTypeConnect.Image")));
			this.pictureTypeConnect.Location	= new System.Drawing.Point(39, 180);
			this.pictureTypeConnect.Name		= "pictureTypeConnect";
			this.pictureTypeConnect.Size		= new System.Drawing.Size(40, 40);
			this.pictureTypeConnect.SizeMode	= PictureBoxSizeMode.CenterImage;
			this.pictureTypeConnect.Visible		= false;
			this.pictureTypeConnect.Click		+= new System.EventHandler(this.picture_Click);
			this.pictureTypeConnect.MouseDown	+= new System.Windows.Forms.MouseEventHandler(
													   this.picture_MouseDown);
			// 
			// pictureExit
			// 
			this.pictureExit.Image				= ((Image)(resources.GetObject("pictureExit.Image")));
			this.pictureExit.Location			= new System.Drawing.Point(169, 3);
			this.pictureExit.Name				= "pictureExit";
			this.pictureExit.Size				= new System.Drawing.Size(40, 40);
			this.pictureExit.SizeMode			= PictureBoxSizeMode.CenterImage;
			this.pictureExit.Visible			= false;
			this.pictureExit.Click				+= new System.EventHandler(this.picture_Click);
			this.pictureExit.MouseDown			+= new System.Windows.Forms.MouseEventHandler(
													   this.picture_MouseDown);
			// 
			// picturePersNumber
			// 
			this.picturePersNumber.Image		= ((Image)(resources.GetObject(
												  "picturePersNumber.Image")));
			this.picturePersNumber.Location		= new System.Drawing.Point(39, 3);
			this.picturePersNumber.Name			= "picturePersNumber";
			this.picturePersNumber.Size			= new System.Drawing.Size(40, 40);
			this.picturePersNumber.SizeMode		= PictureBoxSizeMode.CenterImage;
			this.picturePersNumber.Visible		= false;
			this.picturePersNumber.Click		+= new System.EventHandler(this.picture_Click);
			this.picturePersNumber.MouseDown	+= new System.Windows.Forms.MouseEventHandler(
													   this.picture_MouseDown);
			// 
			// imageList
			// 
			this.imageList.ImageSize			= new System.Drawing.Size(40, 40);
			this.imageList.Images.Clear();
			this.imageList.Images.Add((Image)(resources.GetObject("resource")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource1")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource2")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource3")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource4")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource5")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource6")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource7")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource8")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource9")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource10")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource11")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource12")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource13")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource14")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource15")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource16")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource17")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource18")));
			this.imageList.Images.Add((Image)(resources.GetObject("resource19")));
			// 
			// pictureRegister
			// 
			this.pictureRegister.Image			= ((Image)(resources.GetObject(
												  "pictureRegister.Image")));
			this.pictureRegister.Location		= new System.Drawing.Point(39, 91);
			this.pictureRegister.Name			= "pictureRegister";
			this.pictureRegister.Size			= new System.Drawing.Size(40, 40);
			this.pictureRegister.SizeMode		= PictureBoxSizeMode.CenterImage;
			this.pictureRegister.Visible		= false;
			this.pictureRegister.Click			+= new System.EventHandler(this.picture_Click);
			this.pictureRegister.MouseDown		+= new System.Windows.Forms.MouseEventHandler(
													   this.picture_MouseDown);
			// 
			// pictureHelp
			// 
			this.pictureHelp.Image				= ((Image)(resources.GetObject(
												  "pictureHelp.Image")));
			this.pictureHelp.Location			= new System.Drawing.Point(169, 180);
			this.pictureHelp.Name				= "pictureHelp";
			this.pictureHelp.Size				= new System.Drawing.Size(40, 40);
			this.pictureHelp.SizeMode			= PictureBoxSizeMode.CenterImage;
			this.pictureHelp.Visible			= false;
			this.pictureHelp.Click				+= new System.EventHandler(this.picture_Click);
			this.pictureHelp.MouseDown			+= new System.Windows.Forms.MouseEventHandler(
													   this.picture_MouseDown);
			// 
			// labelRegister
			// 
			this.labelRegister.Font				= new Font("Tahoma", 10F, 
												  System.Drawing.FontStyle.Regular);
			this.labelRegister.Location			= new System.Drawing.Point(0, 131);
			this.labelRegister.Name				= "labelRegister";
			this.labelRegister.Size				= new System.Drawing.Size(135, 36);
			this.labelRegister.TextAlign		= ContentAlignment.TopCenter;
			this.labelRegister.Visible			= false;
			// 
			// labelHelp
			// 
			this.labelHelp.Font					= new Font("Tahoma", 10F,
												  System.Drawing.FontStyle.Regular);
			this.labelHelp.Location				= new System.Drawing.Point(127, 223);
			this.labelHelp.Name					= "labelHelp";
			this.labelHelp.Size					= new System.Drawing.Size(110, 36);
			this.labelHelp.TextAlign			= ContentAlignment.TopCenter;
			this.labelHelp.Visible				= false;
			// 
			// label1
			// 
			this.label1.ForeColor				= System.Drawing.SystemColors.Highlight;
			this.label1.Location				= new System.Drawing.Point(6, 208);
			this.label1.Name					= "label1";
			this.label1.Size					= new System.Drawing.Size(234, 22);
			this.label1.TextAlign				= ContentAlignment.TopCenter;
			// 
			// label2
			// 
			this.label2.Font					= new Font("Tahoma", 12F, 
												  System.Drawing.FontStyle.Bold);
			this.label2.Location				= new System.Drawing.Point(0, 6);
			this.label2.Name					= "label2";
			this.label2.Size					= new System.Drawing.Size(237, 41);
			this.label2.TextAlign				= ContentAlignment.TopCenter;
			// 
			// timer3
			// 
			this.timer3.Interval				= 90000;
			this.timer3.Tick					+= new System.EventHandler(this.timer3_Tick);
			// 
			// label3
			// 
			this.label3.ForeColor				= System.Drawing.SystemColors.InactiveBorder;
			this.label3.Location				= new System.Drawing.Point(21, 180);
			this.label3.Name					= "label3";
			this.label3.Size					= new System.Drawing.Size(214, 20);
			this.label3.Visible					= false;
			// 
			// Form1
			// 
			this.AutoScaleDimensions			= new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode					= System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll						= true;
			this.ClientSize						= new System.Drawing.Size(240, 268);
			this.Controls.Add(this.pictureActive);
			this.Controls.Add(this.pictureRegister);
			this.Controls.Add(this.labelHelp);
			this.Controls.Add(this.labelTypeConnect);
			this.Controls.Add(this.labelExit);
			this.Controls.Add(this.labelPersNum);
			this.Controls.Add(this.pictureExit);
			this.Controls.Add(this.picturePersNumber);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labelActive);
			this.Controls.Add(this.labelRegister);
			this.Controls.Add(this.pictureHelp);
			this.Controls.Add(this.pictureTypeConnect);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.infoLabel);
			this.KeyPreview						= true;
			this.Menu							= this.mainMenu1;
			this.Name							= "Form1";
			this.Text							= "Belvonia";
			this.Closing						+= new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
			this.KeyDown						+= new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
			this.ResumeLayout(false);
		}//private void InitializeComponent()

	}//public class Form1 : System.Windows.Forms.Form
}//namespace MellaVio
