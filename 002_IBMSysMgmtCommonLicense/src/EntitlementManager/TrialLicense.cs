/*
 * Tracks a trial period by keeping encoded timestamps in the local machine registry and judging
 * from them whether the trial still holds. Each constructor stores the registry locations and runs
 * InitDateTime, which reads an install time from regpath and a latest-use time from FlagPath. If
 * that read fails, GetLicenseResult returns TrialLicenseInitFail. Otherwise GetLicenseResult
 * compares both times with the current UTC time and with an install flag; on a passing check it
 * writes the current time back as the latest time and creates the flag if it is absent. Stored
 * values are decimal tick counts whose digits go through a substitution table and then Base64;
 * registry access tries HKLM\SOFTWARE first and its Wow6432Node branch second.
 */
#region Namespace
using System;
using Microsoft.Win32;
using System.IO;
using System.Resources;


using IBM.SysMgmt.Common.Log;


#endregion


namespace IBM.SysMgmt.Common.License.EntitlementManager
{
	/// <summary>
	/// Summary description for TrialLicense.
	/// </summary>
	internal class TrialLicense
	{
        #region constants defination area
        /// <summary>
        /// Name handed to LogManager to get this class's logger.
        /// </summary>
        private const string IBM_COMMON_LICENSENTITLEMENT = "IBM.SysMgmt.SC.TrialLicense";
		#endregion

		#region Non-Public Member Area
		/*
		* convert table
		*/
		//char array: '0','1','2','3','4','5','6','7','8','9'
		private char[] CharCode = new char[]{'0','1','2','3','4','5','6','7'
												,'8','9'};
		//encode array '1','5','0','2','6','8','3','9','7','4'
		private char[] EncodeCode = new char[]{'1','5','0','2','6','8','3',
												 '9','7','4'};
		//decode array '2','0','3','6','9','1','4','8','5','7'
		private char[] DecodeCode = new char[]{'2','0','3','6','9','1','4',
												 '8','5','7'};
		/// <summary>
		/// Registry value name, under regpath, that holds the encoded install time.
		/// </summary>
		private string KeyInstallTime = "TrialActivationKey";
		/// <summary>
		/// Base64 of the constructor's flagname and the value name of the install flag under
		/// FlagPath; stays empty with the first two constructors.
		/// </summary>
		private string FlagName = string.Empty;
		/// <summary>
		/// Base64 of flagname with 'E' appended; names the value under FlagPath that holds the
		/// encoded latest-use time.
		/// </summary>
		private string SecondFlagName = string.Empty;
		private string regpath = string.Empty;
		private string FlagPath = string.Empty;
		/// <summary>
		/// Raw Base64 text of the install time as read, kept so CreateInstallFlag can copy it
		/// unchanged and the flag decodes to the same ticks as the install key.
		/// </summary>
		private string KeyFirValue = string.Empty;
		
        /*
		 * start time
		 */
		private DateTime InstallationTime;
		/*
		 * end time
		 */
		private DateTime LatestTime;

		/*
		 * the left days
		 */
		public int Leftdays;
		
		/*
		 * if success to init the start date && end date
		 */
		private bool bInitSuccess;
		private static ILog log = LogManager.GetLogObject(IBM_COMMON_LICENSENTITLEMENT);

		#endregion

		#region Constructor Area

		/// <summary>
		/// Leaves regpath, FlagPath and both flag names empty before reading the times.
		/// </summary>
		public TrialLicense()
		{
			/*
			 * init date time
			 */
			this.bInitSuccess = this.InitDateTime();
					
			if(this.bInitSuccess)
			{
				log.Info("Init time success");
			}
			else
			{
				log.Info("Init time fail");
			}
		}
		public TrialLicense(string path)
		{
			regpath = path;
			/*
			 * init date time
			 */
			this.bInitSuccess = this.InitDateTime();
					
			if(this.bInitSuccess)
			{
				log.Info("Init time success");
			}
			else
			{
				log.Info("Init time fail");
			}
		}
		/// <summary>
		/// Only this constructor sets the flag names, so only here can the latest time and install
		/// flag be found under distinct value names.
		/// </summary>
		public TrialLicense(string path,string flagpath,string flagname)
		{
			regpath = path;
			FlagPath = flagpath;
			// The object from ConverStrToBase64 is already a string, so ToString yields the Base64
			// text itself.
			FlagName= this.ConverStrToBase64(flagname).ToString();
			SecondFlagName= this.ConverStrToBase64(flagname+'E').ToString();
			/*
			 * init date time
			 */
			this.bInitSuccess = this.InitDateTime();
					
			if(this.bInitSuccess)
			{
				log.Info("Init time success");
			}
			else
			{
				log.Info("Init time fail");
			}
		}
		#endregion
	
		#region Methood Defination Area
		/*
		 * function: init the start date and end date
		 * return: true: success, false: fail
		 */
		private bool InitDateTime()
		{
			object regStrValue;
			byte[] firstByte;
			string firstFile,FirstPlane,firststring;
			long  firstdata;
			
				// The install time is stored as Base64 of bytes in the system default code page,
				// whose characters are substituted digits of a tick count. FromBase64String sits
				// outside the try, so a malformed value raises FormatException out of the
				// constructor.
				if (this.TryGetLocalSoftwareRegistryKeyValue(this.regpath,this.KeyInstallTime, out regStrValue))
				{
					KeyFirValue = regStrValue.ToString();
					firstByte=Convert.FromBase64String(KeyFirValue);
					firstFile = System.Text.Encoding.Default.GetString(firstByte);
					
					FirstPlane = "Get the install time "; 
					try
					{
						firststring=this.DecodeString(firstFile);
					
					// Convert.ToInt64 throws on an empty or non-numeric result, and new DateTime
					// throws on ticks out of range; either is caught and leaves bInitSuccess
					// false.
					firstdata = Convert.ToInt64(firststring);
					this.InstallationTime = new DateTime(firstdata);
					log.Info(FirstPlane + this.InstallationTime.ToShortDateString() + InstallationTime.ToShortTimeString());
					}
					catch(Exception e)
					{
						return false;
					}
				}
				else
				{
					log.Info("Get installation time fail");
					return false;
				}
				object secondRegStrValue;
                // Both values must be present and parse; a missing latest time also fails the
                // whole initialisation.
                if (this.TryGetLocalSoftwareRegistryKeyValue(this.FlagPath,this.SecondFlagName, out secondRegStrValue))
				{
					byte[] secondByte=Convert.FromBase64String(secondRegStrValue.ToString());
					string secondFile = System.Text.Encoding.Default.GetString(secondByte);
					string secondPlane = "Get the latest time "; 
					try
					{
						string secondstring=this.DecodeString(secondFile);
						long Seconddata=Convert.ToInt64(secondstring);
						LatestTime = new DateTime(Seconddata);
						log.Info(secondPlane + LatestTime.ToShortDateString() + LatestTime.ToShortTimeString());
					}
					catch(Exception e)
					{
						return false;
					}
				}
				else
				{
					log.Info("Get latestime use fail");
					return false;
				}
			return true;
		}
		/*
		 * function: get the license result
		 */
		public TrialLicense.LicenseResult GetLicenseResult()
		{
			/*
			 * if date time was not initialized, fail
			 */
			if(!this.bInitSuccess)
			{
				return LicenseResult.TrialLicenseInitFail;
			}

			// Tick counts become TimeSpans so the spans between times can be taken by subtraction.
			TimeSpan tsInstallation = new TimeSpan(this.InstallationTime.Ticks);
			TimeSpan tsLatest = new TimeSpan(this.LatestTime.Ticks);

			TimeSpan tsTrialDays;
			TimeSpan tsCurrentDays;
			TimeSpan tsToNow;
			/*
			 * today
			 */
			DateTime dtNow = DateTime.UtcNow;
			// The current time is captured once here; the future-time check below reads UtcNow
			// again.
			tsCurrentDays = new TimeSpan(dtNow.Ticks);
					
			this.Leftdays = 0;

			// GetInstallationflag gives -1 when the flag is absent, 0 when it cannot be read, else
			// its ticks. Any present flag not equal to the install ticks, including an unreadable
			// one, yields TrialLicenseSecondTime. Each call reads the registry anew.
			if(GetInstallationflag() != -1 && GetInstallationflag() != InstallationTime.Ticks)
			{
				return LicenseResult.TrialLicenseSecondTime;
			}
			/*
			 * if the install start time is bigger than the last start time
			 * then there is something wrong
			 */
			if(this.InstallationTime.Ticks > this.LatestTime.Ticks)
			{
				return LicenseResult.TrialLicenseInvalid;
			}

			/*
			 * caculate the trail period
			 */
			tsTrialDays = tsLatest.Subtract(tsInstallation).Duration();
			/*
			 * beyond the maximum days
			 */
			if(tsTrialDays.Days >= TrialMaxDays )
			{
				return LicenseResult.TrialLicenseExpired;
			}
			/*
			 * if the latest time is later than the current time, return TrialLicenseInvalid
			 */
			if(this.LatestTime.Ticks > DateTime.UtcNow.Ticks)
			{
				return LicenseResult.TrialLicenseInvalid;
			}
			/*
			 *  now - start time
			 */
			tsToNow = tsCurrentDays.Subtract(tsInstallation).Duration();
                        /*
                         * for current time beyond the maximum days
                         */
                        if(tsToNow.Days >= TrialMaxDays)
			{
                                // The latest time is still moved to now before reporting expiry,
                                // so the next check sees it.
                                this.UpdateLatestTime();
				return LicenseResult.TrialLicenseExpired;
			}


			// Records this check as the latest use; a failed write is not reflected in the result.
			this.UpdateLatestTime();
			
			// The install flag is written only after the first passing check, tying later checks
			// to this install time.
			if(GetInstallationflag() == -1)
			{
				this.CreateInstallFlag();
			}
			/*
			 * caculate the left days for trial
			 */
			Leftdays = TrialMaxDays - tsToNow.Days;
		
			return LicenseResult.TrialLicenseOK;
		}
		/// <summary>
		/// Copies the raw install-time text into the flag value; returns false without writing when
		/// no install time was read.
		/// </summary>
		private bool CreateInstallFlag()
		{	
			/*
			 * set time value into regestry
			 */
			if(KeyFirValue ==string.Empty)
			{
				return false;
			}
			object regCrrValue =KeyFirValue;
			if(this.TrySetLocalSoftwareRegistryKeyValue(this.FlagPath,this.FlagName, regCrrValue))
			{
				log.Info("Create install flag success");
				return true;
			}
			else
			{
				log.Info("Create install flag fail");
				return false;
			}
		}
		/// <summary>
		/// Writes the current UTC ticks in the same form InitDateTime reads: decimal digits,
		/// substituted by EncodeString, then Base64.
		/// </summary>
		private bool UpdateLatestTime()
		{
			this.LatestTime = DateTime.UtcNow;
			/*
			 * save into the registery
			 */  
			string strCurr = this.LatestTime.Ticks.ToString();
			string Expstr=this.EncodeString(strCurr);
			object secretValue = this.ConverStrToBase64(Expstr);

			if(this.TrySetLocalSoftwareRegistryKeyValue(this.FlagPath,this.SecondFlagName, secretValue))
			{
				log.Info("Update latest time success");
				return true;
			}
			else
			{
				log.Info("Update latest time fail");
				return false;
			}
		}
		/// <summary>
		/// Returns -1 when the flag value is absent, 0 when decoding or parsing throws, else the
		/// decoded tick count.
		/// </summary>
		private long GetInstallationflag()
		{
			
			object regStrValue;
			long Timeflag=-1;
			if(TryGetLocalSoftwareRegistryKeyValue(this.FlagPath,FlagName,out regStrValue))
			{
				string file = regStrValue.ToString();
				try
				{
				byte[] Firstflag=Convert.FromBase64String(file);
				string Oldstring = System.Text.Encoding.Default.GetString(Firstflag);
				string Newstring=this.DecodeString(Oldstring);
				Timeflag=Convert.ToInt64(Newstring);
				log.Info("Get installation flag success");
				}
				catch(Exception e)
				{
					return 0;
				}
				return Timeflag;
			}
			return -1;
		}
		/// <summary>
		/// Each character minus '0' indexes EncodeCode. A character outside '0' to '9' gives an
		/// index out of range, which is caught, so that character is dropped from the result. Empty
		/// input returns empty.
		/// </summary>
		private string EncodeString(string src)
		{
			string strRet = string.Empty;

			for(int i=0;i<src.Length;i++)
			{
				try
				{
					char c = src[i];
					int iTmp  = c - '0';
					strRet += this.EncodeCode[iTmp];
				}
				catch(Exception e)
				{

				}
				
			}

			return strRet;
		}
		/// <summary>
		/// Same lookup as EncodeString but through DecodeCode; non-digit characters are likewise
		/// dropped.
		/// </summary>
		private string DecodeString(string src)
		{
			string strRet = string.Empty;
			for(int i=0;i<src.Length;i++)
			{
				try
				{
					char c = src[i];
					int iTmp  = c - '0';
					strRet += this.DecodeCode[iTmp];
				}
				catch(Exception e)
				{

				}
			}

			return strRet;
		}
		/// <summary>
		/// Bytes come from the system default code page, matching the GetString calls that read
		/// values back.
		/// </summary>
		private object ConverStrToBase64(string strSrc)
		{
			byte[] bytestrtest=System.Text.Encoding.Default.GetBytes(strSrc);
			string encstr = Convert.ToBase64String(bytestrtest);
			object base64str = encstr;
			return base64str;
		}
		#endregion

		#region Non Non Public Member Area
		/*
		 * internal method
		 */
		/// <summary>
		/// get registery key in HKEY_LOCAL_MACHINE\\SOFTWARE and under HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node
		/// </summary>
		/// <param name="regPath">the path under HKEY_LOCAL_MACHINE\\SOFTWARE</param>
		/// <param name="regkeyName">the interested registy key name under regPath</param>
		/// <param name="regkeyValue">returned value</param>
		/// <returns>true for success; false for failure</returns>
		private bool TryGetLocalSoftwareRegistryKeyValue(string regPath, string regkeyName, out object regkeyValue)
		{	regkeyValue = null;

			// The SOFTWARE branch is tried first; the Wow6432Node branch is only consulted when
			// the value is not found there.
			log.Info(@"Trying to get value from ""HKEY_LOCAL_MACHINE\SOFTWARE"".");
			if (this.TryGetLocalSoftwareRegistryKeyValue(regPath, regkeyName, false, out regkeyValue))
			{	log.Info(string.Format(@"Succeed to get value. Path = ""{0}"", Key = ""{1}"", Value = ""{2}"".",
						regPath, regkeyName, regkeyValue));
				return true;
			}

			log.Info(@"Trying to get value from ""HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node"".");
			if (this.TryGetLocalSoftwareRegistryKeyValue(regPath, regkeyName, true, out regkeyValue))
			{	log.Info(string.Format(@"Succeed to get value. Path = ""{0}"", Key = ""{1}"", Value = ""{2}"".",
						regPath, regkeyName, regkeyValue));
				return true;
			}

			log.Error(string.Format(@"Fail to get value. Path = ""{0}"", Key = ""{1}"".", regPath, regkeyName));

			return false;
		}
		/// <summary>
		/// get registery key under HKEY_LOCAL_MACHINE\\SOFTWARE or HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node
		/// </summary>
		/// <param name="regPath">the path under HKEY_LOCAL_MACHINE\\SOFTWARE</param>
		/// <param name="regkeyName">the interested registry key name under regPath</param>
		/// <param name="underWow6432Node">whether regkey is in HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node</param>
		/// <param name="regkeyValue">returned value</param>
		/// <returns>true for success; false for failure</returns>
		private bool TryGetLocalSoftwareRegistryKeyValue(string regPath, string regkeyName,
			bool underWow6432Node, out object regkeyValue)
		{
			regkeyValue = null;
			// Opened read-only, which is enough for GetValue.
			RegistryKey regKeyLocalMachine = Registry.LocalMachine.OpenSubKey(@"SOFTWARE");

			if (regKeyLocalMachine == null)
			{	log.Info(@"What happened to your Registry... ""HKEY_LOCAL_MACHINE\SOFTWARE"" is missing!");
				return false;
			}

			if (underWow6432Node)
			{	regKeyLocalMachine = regKeyLocalMachine.OpenSubKey(@"Wow6432Node");
				if (regKeyLocalMachine == null) return false;
			}

			// regPath is relative to the chosen branch; a missing key or missing value both return
			// false.
			RegistryKey regKey = regKeyLocalMachine.OpenSubKey(regPath);
			if (regKey != null)
			{	object regValue = regKey.GetValue(regkeyName);

				if (regValue != null)
				{	regkeyValue = regValue;

					return true;
				}
			}

			return false;
		}
		private bool TrySetLocalSoftwareRegistryKeyValue(string regPath, string regkeyName, object regkeyValue)
		{	
			// Same order as the read path: SOFTWARE first, then Wow6432Node only if the first
			// attempt returns false.
			log.Info(@"Trying to get value from ""HKEY_LOCAL_MACHINE\SOFTWARE"".");
			if (this.TrySetLocalSoftwareRegistryKeyValue(regPath, regkeyName, false, regkeyValue))
			{	
				log.Info(string.Format(@"Succeed to get value. Path = ""{0}"", Key = ""{1}"", Value = ""{2}"".",                         regPath, regkeyName, regkeyValue));
				return true;
			}

			log.Info(@"Trying to get value from ""HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node"".");
			log.Info(regPath);
			log.Info(regkeyName);
			// The fallback is reached only when the key at regPath could not be opened for writing
			// in the first branch; exceptions from SetValue are not caught here and propagate.
			if (this.TrySetLocalSoftwareRegistryKeyValue(regPath, regkeyName, true, regkeyValue))
			{	log.Info(string.Format(@"Succeed to get value. Path = ""{0}"", Key = ""{1}"", Value = ""{2}"".",
				    regPath, regkeyName, regkeyValue));
				return true;
			}

			log.Error(string.Format(@"Fail to get value. Path = ""{0}"", Key = ""{1}"".", regPath, regkeyName));
			return false;
		}
		private bool TrySetLocalSoftwareRegistryKeyValue(string regPath, string regkeyName,
			bool underWow6432Node, object regkeyValue)
		{	
			RegistryKey regKeyLocalMachine = Registry.LocalMachine.OpenSubKey(@"SOFTWARE");

			if (regKeyLocalMachine == null)
			{	
				log.Info(@"What happened to your Registry... ""HKEY_LOCAL_MACHINE\SOFTWARE"" is missing!");
				return false;
			}

			if (underWow6432Node)
			{	
				regKeyLocalMachine = regKeyLocalMachine.OpenSubKey(@"Wow6432Node");
				if (regKeyLocalMachine == null)
				{
					log.Info("Fail to get software node,it is null");
					return false;
				}

			}
			/*
			 * open for write
			 */
			RegistryKey regKey = regKeyLocalMachine.OpenSubKey(regPath,true);
			
			// OpenSubKey with writable true returns null when regPath does not exist; no key is
			// created, so the path must already be present.
			if (regKey != null)
			{	
				log.Info("Try to set path Value");
					regKey.SetValue(regkeyName, regkeyValue);
				
				return true;
			}
			else
			{
				log.Error("Fail to get path,it is null");
				return false;
			}
		}
		#endregion

		#region enum and constant area
		/// <summary>
		/// Results GetLicenseResult can return; only TrialLicenseOK sets a non-zero Leftdays.
		/// </summary>
		public enum LicenseResult { TrialLicenseOK, TrialLicenseSecondTime,TrialLicenseExpired,
								  TrialLicenseInvalid,TrialLicenseInitFail };
		/// <summary>
		/// Public and mutable, so changing it changes both expiry checks and the Leftdays
		/// calculation for every instance.
		/// </summary>
		public static int TrialMaxDays = 90;
		public static int TrialExpireNotificationDays = 5;
		#endregion
	}
}
