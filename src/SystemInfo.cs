/*
 * Holds a phone's identity, operator and routing settings, reading the identity from native
 * telephony buffers and persisting the settings as '#'-joined strings under a current-user
 * registry key. The Get*Gateway loaders and LoadParameters must run before SaveParameters, which
 * reads every array and list without null checks. GetIMEIAndIMSI must set IMSI before
 * SelectGSMGateway runs. SelectGSMGateway then picks callNumber and smsNumber from gsmGateway by
 * matching IMSI prefixes. GetOwnNumber asks the SIM only when LoadParameters left OwnNumber empty.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace MellaVio
{
	public class SystemInfo
	{

		public string IMSI;					
		public string IMEI;
		/// <summary>
		/// IMSI as last stored by SaveParameters, which writes the current IMSI under this name.
		/// </summary>
		public string RegIMSI;
		public string operatorName;	
		public string operatorNumber;
		public string OwnNumber;                

		/// <summary>
		/// Each element is a string[2]: [0] is the number to dial, [1] is a ';'-separated list of
		/// IMSI prefixes.
		/// </summary>
		public ArrayList gsmGateway;
		public string[] directNumber;
		public string[] directNumberTarif;
		public string[] smsGateway;			
		public string callNumber;
		public string smsNumber;
		public string login;
		public string password;
		public string redirectNumber;
		public string eMail;

		string defCallNumberConst = "+10000000001";			  // по умолчанию звонок в мир и через систему		
		string defRusCallNumberConst = "+10000000002";		  // по умолчанию звонок в Россиию и через систему		
		string defUSACallNumberConst = "+10000000001";	      // по умолчанию звонок в Канаду и через систему
		string defChinaCallNumberConst = "+10000000003";

		/// <summary>
		/// Used by GetSmsGateway when the stored list is empty or defaults are requested.
		/// </summary>
		string[] defSMSGatewayFromConst	= {"10000000001", "BELVONIA", "10000000004"};

		/// <summary>
		/// Upper bounds applied when splitting stored lists; extra entries are dropped.
		/// </summary>
		int MaxCountSmsGatewayFromConst = 3;
		int MaxCountDirectNumbersConst = 5;

		public string defCallNumber
		{
			get { return this.defCallNumberConst ; }
		}
		public string defRusCallNumber
		{
			get { return this.defRusCallNumberConst ; }
		}
		public string defUSACallNumber
		{
			get { return this.defUSACallNumberConst ; }
		}
		public string defChinaCallNumber
		{
			get { return this.defChinaCallNumberConst ; }
		}

		public string[] defSMSGatewayFrom
		{
			get { return this.defSMSGatewayFromConst ; }
		}

		public int MaxCountSmsGatewayFrom
		{
			get { return this.MaxCountSmsGatewayFromConst ; }
		}
		public int MaxCountDirectNumbers
		{
			get { return this.MaxCountDirectNumbersConst ; }
		}

		/// <summary>
		/// Номер оператора, при отсутствии сети на входе равен "".
		/// </summary>
		public void GetOperatorName(IntPtr hLine)
		{
			operatorName	= operatorNumber = "";
			// 140-byte buffer: the name is read from bytes 12..75 (32 UTF-16 chars) and the number
			// from bytes 108..139 (16 chars).
			byte[] operatorBuffer	= new byte[12+64+32+32];
			// The first Int32 is set to -1 before the native call fills the buffer.
			BitConverter.GetBytes(-1).CopyTo(operatorBuffer , 0);
			int res;
			try
			{
				res						= NativeTapi.lineGetCurrentOperator(hLine, operatorBuffer); 
				if(res < 0)
				{
					// A negative result or an exception leaves both fields as "".
					return;
				}
			}
			catch
			{
				return;
			}
			operatorName	= System.Text.Encoding.Unicode.GetString(operatorBuffer , 12 , 64);
			// The fixed-width field is zero-padded, so the text is cut at the first NUL.
			int indexEos	= operatorName.IndexOf('\x0000' );
			if(indexEos > -1)
			{
				operatorName	= operatorName.Substring(0 , indexEos);
			}
			operatorNumber	= System.Text.Encoding.Unicode.GetString(operatorBuffer , 108 , 32);
			indexEos		= operatorNumber.IndexOf('\x0000' );
			if(indexEos > -1)
			{
				operatorNumber	= operatorNumber.Substring(0 , indexEos);
			}
		}

		public void GetIMEIAndIMSI(byte[] bytes)
		{

			// Each string is described by a byte size and byte offset pair (IMEI at 36/40, IMSI at
			// 44/48) that point into the same buffer; the caller must pass an already filled
			// buffer.
			int size	= BitConverter.ToInt32(bytes , 36);
			int offset	= BitConverter.ToInt32(bytes , 40);
			IMEI		= System.Text.Encoding.Unicode.GetString(bytes , offset , size);
			int indexEos = IMEI.IndexOf('\x0000');
			if(indexEos > -1)
			{
				IMEI = IMEI.Substring(0 , indexEos);
			}

			size		= BitConverter.ToInt32(bytes , 44);
			offset		= BitConverter.ToInt32(bytes , 48);
			IMSI		= System.Text.Encoding.Unicode.GetString(bytes , offset , size);
			indexEos	= IMSI.IndexOf('\x0000' );
			if(indexEos > -1)
			{
				IMSI = IMSI.Substring(0 , indexEos);
			}
		}

		public void SaveParameters(string registryPath)
		{
			Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
			currentUser = currentUser.CreateSubKey(registryPath);
			// Each list is built as "#a#b" and the leading '#' is then removed, so {"a","b"} is
			// stored as "a#b". A single empty item stays "#", which GetDNTarifGateway treats as
			// empty.
			string strSMSGateway = "";
			string strGSMGateway = "";
			string strDirNumbers = "";
			string strDNTarif    = "";
			for(int i = 0; i < smsGateway.Length; i++)
			{
				strSMSGateway = strSMSGateway + "#" + smsGateway[i];
			}
			if(strSMSGateway.Length >1)
			{
				strSMSGateway = strSMSGateway.Substring(1);
			}
			for(int i = 0; i < directNumber.Length; i++)
			{
				strDirNumbers = strDirNumbers + "#" + directNumber[i];
			}
			if(strDirNumbers.Length >1)
			{
				strDirNumbers = strDirNumbers.Substring(1);
			}
			for(int i = 0; i < directNumberTarif.Length; i++)
			{
				strDNTarif = strDNTarif + "#" + directNumberTarif[i];
			}
			if(strDNTarif.Length >1)
			{
				strDNTarif = strDNTarif.Substring(1);
			}
			
			for(int k = 0; k < gsmGateway.Count; k++)
			{
				string[] tempGate = (string[])gsmGateway[k];
				// Pairs are stored as number*prefixes, for example "N1*310;311#N2*250", the format
				// GetGsmGateway parses back.
				strGSMGateway = strGSMGateway + "#" + tempGate[0] + "*" + tempGate[1];
			}
			if(strGSMGateway.Length >1)
			{
				strGSMGateway = strGSMGateway.Substring(1);
			}
			currentUser.SetValue("smsGateway", strSMSGateway);
			// The value name must match the one GetGsmGateway reads.
			currentUser.SetValue("gmsGateway", strGSMGateway);
			currentUser.SetValue("directNumber", strDirNumbers);
			currentUser.SetValue("directNumberTarif", strDNTarif);
			currentUser.SetValue("RegIMSI", IMSI);
			currentUser.SetValue("OwnNumber", OwnNumber);
			currentUser.SetValue("login", login);
			currentUser.SetValue("password", password);
			currentUser.SetValue("redirectNumber", redirectNumber);
			currentUser.SetValue("EMail", eMail);
			currentUser.Close();
			
		}

		public void LoadParameters(string registryPath)
		{
			Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
			currentUser = currentUser.CreateSubKey(registryPath);
			string defParam = "";
			// A missing value falls back to "", so every field loaded here is non-null afterwards.
			RegIMSI = (string)currentUser.GetValue("RegIMSI", defParam);
			if(RegIMSI == null)
			{
				RegIMSI = "";
			}
			OwnNumber = (string)currentUser.GetValue("OwnNumber", defParam);
			if(OwnNumber == null)
			{
				OwnNumber = "";
			}
			login = (string)currentUser.GetValue("login", defParam);
			if(login == null)
			{
				login = "";
			}
			password = (string)currentUser.GetValue("password", defParam);
			if(password == null)
			{
				password = "";
			}
			redirectNumber = (string)currentUser.GetValue("redirectNumber", defParam);
			if(redirectNumber == null)
			{
				redirectNumber = "";
			}
			eMail = (string)currentUser.GetValue("EMail", defParam);
			if(eMail == null)
			{
				eMail = "";
			}
			currentUser.Close();
		}


		public void GetOwnNumber()
		{
			try
			{
				// Only queries the SIM when nothing was loaded, so LoadParameters should run
				// first.
				if(OwnNumber == "")
				{
						PhoneAddress param = new PhoneAddress();
						IntPtr hSimProvider;
						IntPtr hr = NativeTapi.SimInitialize(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, out hSimProvider);
						// A non-zero result from initialization means no SIM handle to release, so
						// it returns without deinitializing.
						if( hr != IntPtr.Zero )
							return;
						byte[] bytes = new byte[516];
						unsafe
						{
							fixed(byte *pB = bytes)
							{
								hr = NativeTapi.SmsGetPhoneNumber((IntPtr)pB);
								if( hr != IntPtr.Zero )
								{
									NativeTapi.SimDeinitialize(hSimProvider);
									return;
								}

								byte *pBTarg = pB;
								// The buffer starts with an Int32 address type, and the UTF-16
								// address begins right after it at byte 4.
								param.AddressType  = (AddressType)Marshal.ReadInt32((IntPtr)pBTarg);
								pBTarg			  += Marshal.SizeOf((int)param.AddressType);
								param.Address	    = Marshal.PtrToStringUni((IntPtr)pBTarg);
							}
						}
						// Releases the SIM handle on the success path, matching the release on the
						// failed-query path above.
						NativeTapi.SimDeinitialize(hSimProvider);
						if(param.Address != null)
						{
							OwnNumber = param.Address;
						}
				}
			}
			catch
			{}
		}

		public void GetSmsGateway(string registryPath, bool isDefault)
		{
			Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
			currentUser = currentUser.CreateSubKey(registryPath);
			string strSMSGateway = "" ;
			this.smsGateway = new string[0];
			strSMSGateway	= (string)currentUser.GetValue("smsGateway", strSMSGateway);
			// A null, empty or forced-default value copies the three default gateways.
			if(string.IsNullOrEmpty(strSMSGateway) || isDefault)
			{
				smsGateway = new string[this.defSMSGatewayFrom.Length];
				for(int i = 0; i < this.defSMSGatewayFrom.Length; i++)
				{
					smsGateway[i] = defSMSGatewayFrom[i];
				}
			}
			else
			{
				string[] gateway =  strSMSGateway.Split('#');
				// Keeps at most MaxCountSmsGatewayFrom items: "a#b#c#d" yields {"a","b","c"}.
				if(gateway.Length <= this.MaxCountSmsGatewayFrom)
				{
					smsGateway = new string[gateway.Length];
				}
				else
				{
					smsGateway = new string[MaxCountSmsGatewayFrom];
				}
				for(int i = 0; i < smsGateway.Length; i++)
				{
					smsGateway[i] = gateway[i];
				}
			}
			currentUser.Close();
		}
	
		public void GetDNGateway(string registryPath)
		{
			Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
			currentUser						= currentUser.CreateSubKey(registryPath);
			string strDNGateway			= "";
			this.directNumber				= new string[0];
			strDNGateway					= (string)currentUser.GetValue("directNumber", strDNGateway);
			// Without a stored value directNumber stays an empty array, never null.
			if(strDNGateway != "" && strDNGateway != null)
			{
				string[] gateway	= strDNGateway.Split('#');
				// Capped at MaxCountDirectNumbers (5), the cap also used for tariffs, so both
				// arrays stay within the same bound.
				if(gateway.Length <= this.MaxCountDirectNumbers)
				{
					directNumber = new string[gateway.Length];
				}
				else
				{
					directNumber = new string[MaxCountDirectNumbers];
				}
				for(int i = 0; i < directNumber.Length; i++)
				{
					directNumber[i] = gateway[i];
				}
			}
			currentUser.Close();
		}

		public void GetDNTarifGateway(string registryPath)
		{
			Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
			currentUser						= currentUser.CreateSubKey(registryPath);
			
			string strDNGatewayTarif		= "";
			this.directNumberTarif			= new string[0];
			strDNGatewayTarif				= (string)currentUser.GetValue("directNumberTarif", strDNGatewayTarif);
			// Both "" and the bare "#" that SaveParameters writes for a single empty item leave
			// the array empty.
			if(strDNGatewayTarif != "" && strDNGatewayTarif != "#")
			{
				string[] gateway	= strDNGatewayTarif.Split('#');

				
				if(gateway.Length <= this.MaxCountDirectNumbers)
				{
					directNumberTarif = new string[gateway.Length];
				}
				else
				{
					directNumberTarif = new string[MaxCountDirectNumbers];
				}
				for(int i = 0; i < directNumberTarif.Length; i++)
				{
					directNumberTarif[i] = gateway[i];
				}
			}
			currentUser.Close();
		}

		public void GetGsmGateway(string registryPath, bool isDefault)
		{
			Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
			currentUser						= currentUser.CreateSubKey(registryPath);
			string[]							gsmGate			= new string[2];
			gsmGateway							= new ArrayList();
			string strGSMGateway			= "";
			strGSMGateway					= (string)currentUser.GetValue("gmsGateway", strGSMGateway);
			// Defaults produce three entries, each pairing a default number with its prefix list.
			if(strGSMGateway == "" || isDefault)
			{
				gsmGate						= new string[2];
				gsmGate[0]					= this.defUSACallNumber;
				gsmGate[1]					= "310;311;312;313;314;315;316";
				gsmGateway.Add(gsmGate);

				gsmGate						= new string[2];
				gsmGate[0]					= this.defRusCallNumber;
				gsmGate[1]					= "250";
				gsmGateway.Add(gsmGate);

				gsmGate						= new string[2];
				gsmGate[0]					= this.defChinaCallNumber;
				gsmGate[1]					= "460";
				gsmGateway.Add(gsmGate);

			}
			else
			{
				// Hand parser: "N1*310;311#N2*250" gives ["N1","310;311"] and ["N2","250"]. If a
				// segment starts with '*', element [0] stays null.
				for(int i = 0; i < strGSMGateway.Length;)
				{
					gsmGate				= new string[2];
					while(i < strGSMGateway.Length && strGSMGateway[i] != '*')
					{
						gsmGate[0]		= gsmGate[0] + strGSMGateway[i];
						i++;
					}
					// Steps past the '*' separator, or past the end when a segment has none.
					i++;
					gsmGate[1]			= "";
					while(i < strGSMGateway.Length && strGSMGateway[i] != '#')
					{
						gsmGate[1]		= gsmGate[1] + strGSMGateway[i];
						i++;
					}
					// Steps past the '#' that ends the pair, so the next segment starts cleanly.
					i++;
					gsmGateway.Add(gsmGate);
				}
			}
			currentUser.Close();
		}

		public void SelectGSMGateway()
		{
			int desiredChoice = -1;
			int currLen = 0;
			for(int k = 0; k < this.gsmGateway.Count; k++)
			{
				string[] tempGate = (string[])gsmGateway[k];
				string[] arrPref =  tempGate[1].Split(';');
				int tempCurrLen = 0;
				for(int i = 0; i < arrPref.Length; i++)
				{
					// Longest matching prefix wins. An empty prefix from a trailing ';' has length
					// 0 and never counts. For IMSI "25001…", "250" gives length 3.
					if(this.IMSI.StartsWith(arrPref[i]) && arrPref[i].Length > tempCurrLen)
					{
						tempCurrLen = arrPref[i].Length;
					}
				}
				// The strict comparison keeps the earlier entry on ties.
				if(tempCurrLen > currLen)
				{
					currLen = tempCurrLen;
					desiredChoice = k;
				}

			}
			if(desiredChoice > -1)
			{
				string[] tempGate = (string[])gsmGateway[desiredChoice];
				this.smsNumber = this.callNumber = tempGate[0];
			}
			else
			{
				// With no match, SMS has no number and calls fall back to defCallNumber.
				this.smsNumber = "";
				this.callNumber = this.defCallNumber;
			}
		}
	}
}
