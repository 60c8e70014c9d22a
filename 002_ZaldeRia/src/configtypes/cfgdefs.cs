/*
 * Runs startup consistency checks on the IMF Tune configuration while a splash screen reports
 * progress, and picks the configuration page to open first. It also wraps licence key processing
 * and the licence service restart, both done by a native DLL. StartPage runs the checks in order:
 * attendant service, Exchange agents, auto-whitelisting, quarantine registration and schema
 * version, then licences. A failing check shows a warning through SplashScreen.UdpateWarningText,
 * which blocks until the user clicks OK, and returns a CFGPAGE_ index that later results may
 * override. Most checks swallow their own exceptions and yield their default result, while
 * QDBInvalidVer turns them into a warning.
 */
namespace configtypes
{
	using System;
	using System.Runtime.InteropServices;
    using System.Diagnostics;
    using System.Reflection;
    using peltatix;
	using wdbnet20;
    using System.Windows.Forms;
    using System.Text;

	using ZaldeRia.Dialogs;
    using FenraLor;

    public class cfgdefs
    {
        #region TUNE-IMF contant strings
        /// <summary>
        /// Page indices that StartPage returns to choose which configuration page opens first.
        /// </summary>
        public const int CFGPAGE_HOME = 0;
        public const int CFGPAGE_EMLHND = 1;
        public const int CFGPAGE_UNPROC = 2;
        public const int CFGPAGE_IMF = 3;
        public const int CFGPAGE_IMFSRV = 4;
        public const int CFGPAGE_LICKEY = 5;
        public const int CFGPAGE_LICDOM = 6;
        public const int CFGPAGE_QUAR = 7;
        public const int CFGPAGE_AWL = 8;
        const string IMFENG_RESTART_NEEDED = "The list of licensed domains was updated. The IMF Tune Engine service must be restarted in order for this to take effect. Do you want to restart IMF Tune Engine now? \r\n\r\nWARNING: If the service is not restarted IMF Tune may report to be out of licenses and stop processing emails.";
        const string IMFENG_RESTART_FAILED = "WARNING: Failed on restarting IMF Tune Engine Service. Restart this through the Service Control Manager under the Control Panel.";
        const string IMFENG_RESTART_READY = "IMF Tune Engine Service restart ready.";
        const string REQUIRED_DOMAINLIST = "WARNING: Your IMF Tune license requires the configuration of Local Domains. If not configured, IMF Tune will not process any emails.";
        const string REQUIRED_DOMAINOFF_AWL = "WARNING: Sender Auto-Whitelisting is enabled however the local domain list is disabled. IMF Tune will now enable this please make sure the Local Domain list is configured correctly.";
        const string REQUIRED_DOMAINLIST_AWL = "WARNING: Sender Auto-Whitelisting is enabled however the local domain list is empty. Configure this under Local Domains. If not configured, Sender Auto-Whitelisting won't work.";
        const string REQUIRED_AWLUSERS = "WARNING: Sender Auto-Whitelisting is configured to only gather addresses for some specific users. However no local users were identified for this purpose. Configure this under Auto-Whitelist Senders, otherwise Auto-Whitelisting won't work.";
        const string QUARANTINE_NOTREG = "Warning IMF Tune is configured to Quarantine emails, however IMF Tune is not registered with a Database server. Configure the database connection at the Quarantine category.";
        const string QUARANTINE_READ_CFG = "Warning unable to read Quarantine Database registration information. Verify that the IMF Tune Quarantine/Reporting system is functioning correctly. If not, you should re-register the IMF Tune server with the Quarantine Database.";
        const string QUARANTINE_ACCESS = "Warning unable to access Quarantine Database Version information. Make sure the Database Server against which IMF Tune was registered is running and the necessary Quarantine Database was correctly created.";
        const string QUARANTINE_OLDIMF = "Warning Your IMF Tune version is older than that required by the Quarantine Database. Please upgrade this IMF Tune server.";
        const string QUARANTINE_NEWIMF = "Warning The Quarantine Database Schema Version is older than that required by this IMF Tune server. Please run the latest Moderator installation to upgrade the Database.";

        /// <summary>
        /// Status lines shown on the splash before each step of StartPage.
        /// </summary>
        const string STATUS_DEFAULT    = "Verifying IMF Tune Components State...";
        const string STATUS_ATTENDANT  = "Verifying IMF Tune Attendant Service Status...";
        const string STATUS_QUARANTINE = "Verifying Quarantine Configuration Consistency...";
        const string STATUS_QCONNECT   = "Verifying Quarantine Database Connectivity...";
        const string STATUS_EXCHANGE   = "Verifying Exchange Settings...";
		#endregion
		#region Constant definition from LicVal.h file
        /// <summary>
        /// Result codes of the native LicenseChecks call; StartPage maps each failure code to a
        /// page.
        /// </summary>
        const uint SCHECK_UNKNOWN =  0; /* Failure, caused by unknown error(s) */
        const uint SCHECK_USERLIMIT = 1; /* Failure, caused by exceeding user license limit */
        const uint SCHECK_EVALPERIOD = 2; /* Failure, caused by exceeding evaluation period */
        const uint SCHECK_LICDOMAIN = 3; /* Failure, caused by no domain listed */
        const uint SCHECK_INVALID = 4; /* Failure, caused by invalid key-number */
        const uint SCHECK_FEWDAYS = 5; /* Failure, caused by less than 30 days to expiry for trial keys */
        const uint SCHECK_SRVRLIMIT = 6; /* Failure, caused by exceeding server license limit */
		#endregion
		#region IMF DLL functions
        /// <summary>
        /// Restarts the licence service; LicSrvcRestart treats any result with the top bit set as a
        /// failure.
        /// </summary>
        [DllImport(@"ValiDat.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "LicDomRestart")]
        extern static uint LicDomRestart();

        /// <summary>
        /// Writes error text into sErrDesc, up to uiErrMax characters, and returns non-zero on
        /// failure. A non-zero uiDomList makes the managed ProcessKey warn that local domains are
        /// required.
        /// </summary>
        [DllImport(@"ValiDat.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "ProcessKey",
            CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        extern static uint ProcessKey([MarshalAs(UnmanagedType.LPStr), In] string sKey, [MarshalAs(UnmanagedType.LPStr), In] string sKeyUpg,
            [MarshalAs(UnmanagedType.LPStr), Out] StringBuilder sErrDesc, int uiErrMax,
            ref uint uiUpgTyp, ref uint uiDomList, ref int iDays, IntPtr lpLVL2);

        /// <summary>
        /// Writes warning text into sWarn and returns one of the SCHECK_ values handled in
        /// StartPage.
        /// </summary>
        [DllImport(@"ValiDat.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "LicenseChecks",
            CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        extern static uint LicenseChecks([MarshalAs(UnmanagedType.Interface), In] object Wdb,
            [MarshalAs(UnmanagedType.LPStr), Out] StringBuilder sWarn, int uiMax);

        /// <summary>
        /// StartPage shows the text in sWarn only when this returns 0 and some text was written.
        /// </summary>
        [DllImport(@"ValiDat.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "AttendantStarted",
            CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        extern static uint AttendantStarted([MarshalAs(UnmanagedType.LPStr), Out] StringBuilder sWarn, int uiMax);
		#endregion
		#region Private functions
        /// <summary>
        /// Returns true when either unprocessed-mail flag is set on the record; an exception while
        /// reading either property yields false.
        /// </summary>
        static bool DoHandleUnpr(WDBRecClass rec)
        {
            try
            {
                if ((bool)rec.get_PropDat((WDBID)GW_PROPID_SYSTAG.SYSTAG_DOMAINUNPROCMON_CFG) ||
                    (bool)rec.get_PropDat((WDBID)GW_PROPID_SYSTAG.SYSTAG_DOMAINUNPROCPOSTMAIL))
                    return true;
            }
            catch
            {
            }
            return false;
        }

        static int Ex07CfgCheck()
        {
            try
            {
                wdbexchver_enum exv = wdbdefs.GetExchVersion(IntPtr.Zero);
                string sFile = null;
                string sOrgPath = Assembly.GetExecutingAssembly().Location;
                // findex must be above 0 so that Substring leaves a directory part.
                int findex = sOrgPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                // Only these Exchange versions have an agent tool; any other version leaves sFile
                // null, so nothing runs.
                if (exv == wdbexchver_enum.WDBEXCHVER_U2003 || exv == wdbexchver_enum.WDBEXCHVER_U2K3_32)
                {
                    sFile = System.IO.Path.DirectorySeparatorChar + "instagents.exe";
                }
                else if (exv == wdbexchver_enum.WDBEXCHVER_E2007)
                {
                    sFile = System.IO.Path.DirectorySeparatorChar + "InstAgents40.exe";
                }
                if (sFile != null && findex > 0)
                {
                    // Keeps the directory of this assembly and appends the tool name, so a
                    // location of D\lib.dll (findex 1) becomes D\InstAgents40.exe for the 2007
                    // version.
                    sOrgPath = sOrgPath.Substring(0, findex);
                    sOrgPath += sFile;
                    Process p = new Process();
                    p.StartInfo.FileName = sOrgPath;
                    p.StartInfo.Arguments = @"-noprogress -diag";
                    // Blocks until the tool exits; a failure to start it is swallowed, and the
                    // method returns 0 in every case.
                    p.Start();
                    p.WaitForExit();
                    p.Close();
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        static int AWLCfgCheck(WDBRecClass rec)
        {
            // Stays 0 unless a check fails, when it becomes CFGPAGE_AWL; an exception keeps
            // whatever value was set before it.
            int retv = 0;
            bool bAWLOn = false; ;
            bool bShowSendersOn = false;
            IWDBRecList recDomList = null;
            int iDoms = 0;
            AWL awlchoice = AWL.AWL_ALL;
            try
            {
                bAWLOn = (bool)rec.get_PropDat((WDBID)GW_PROPID_HOME.HOME_AWL_ON);
                // The checks run only when auto-whitelisting is on; the same record is read as a
                // list to count its entries.
                if (bAWLOn)
                {
                    recDomList = (IWDBRecList)rec;
                    iDoms = recDomList.GetCount((WDBID)GW_COL16840.COL16840_DOMAIN_LIST);
                    bShowSendersOn = (bool)rec.get_PropDat((WDBID)GW_PROPID_HOME.HOME_SHOWSENDERSDOM_ON);
                    // The three checks exclude each other: an empty domain list, then a disabled
                    // local domain list, then an empty user list under AWL_ONLY_USERS; only the
                    // first that applies is warned.
                    if (iDoms < 1)
                    {
                        SplashScreen.UdpateWarningText(cfgdefs.REQUIRED_DOMAINLIST_AWL);
                        retv = cfgdefs.CFGPAGE_AWL;
                    }
                    else if (!bShowSendersOn)
                    {
                        SplashScreen.UdpateWarningText(cfgdefs.REQUIRED_DOMAINOFF_AWL);
                        retv = cfgdefs.CFGPAGE_AWL;
                    }
                    else
                    {
                        awlchoice = (AWL)(int)rec.get_PropDat((WDBID)GW_PROPID_SYSTAG.SYSTAG_AWL_CHOICE);
                        // iDoms is reused here for the number of entries in the auto-whitelist
                        // user list.
                        iDoms = recDomList.GetCount((WDBID)GW_COL16840.COL16840_AWL_USERLIST);
                        if (awlchoice == AWL.AWL_ONLY_USERS && iDoms < 1)
                        {
                            SplashScreen.UdpateWarningText(REQUIRED_AWLUSERS);
                            retv = CFGPAGE_AWL;
                        }
                    }
                }
            }
            catch { }
            return retv;
        }

        static bool InconsistentQuar(IWDBRec lpConfig, IWDB lpWdb)
        {
            bool bQinU = false;
            try
            {
                int iQSrevid = (int)lpConfig.get_PropDat((WDBID)GW_PROPID_HOME.HOME_QSR_ID);
                // A negative HOME_QSR_ID means no quarantine database is registered, and only then
                // are the domain rules scanned for quarantining.
                if (iQSrevid < 0)
                {
                    SplashScreen.UdpateStatusText(cfgdefs.STATUS_QUARANTINE);
                    WDBRecClass srec = new WDBRecClass();
                    lpWdb.ReadFirst(srec, (WDBID)GW_DERIVED_DESKID.DBDESKID_ALLDOMAINRULES, 0);
                    // check all domainrules and their actions
                    while (!bQinU)
                    {
                        // The loop stops when a rule has quarantining on; otherwise it ends only
                        // when reading or a property access throws, and the catch below swallows
                        // that exception.
                        bQinU = (bool)srec.get_PropDat((WDBID)GW_PROPID_SYSTAG.SYSTAG_SRC_QUARANTINE_ON) || bQinU;
                        lpWdb.ReadNext(srec, (WDBID)GW_DERIVED_DESKID.DBDESKID_ALLDOMAINRULES);
                    }
                }
            }
            catch { }
            // The warning appears only when registration is missing and at least one rule
            // quarantines.
            if (bQinU)
                SplashScreen.UdpateWarningText(QUARANTINE_NOTREG);
            return bQinU;
        }

        static bool QDBInvalidVer(IWDBRec lpConfig, IWDB lpWdb)
        {
            // Starts true and is cleared only when every step succeeds, so any exception leaves it
            // true and shows sErrf.
            bool retv = true;
            int iOpen = 0;
            QDBTyp qdbt = QDBTyp.QDB_HOME_QTYP_MSQL; /* these are db_types */
            string sUserCred = "";
            string sPaswdCred = "";
            string sServer = "";
            string sDatabase = "";
            string sErrf = "";
            bool bNT = false;
            int iQSrevid = -1;
            ulong ivernum = 0;
            ISrvQuar iQuarantine = new SrvQuar();
            try
            {
                try
                {
                    qdbt = (QDBTyp)(int)lpConfig.get_PropDat((WDBID)GW_PROPID_HOME.HOME_QTYP);
                    sServer = (string)lpConfig.get_PropDat((WDBID)GW_PROPID_HOME.HOME_QSRV);
                    sDatabase = (string)lpConfig.get_PropDat((WDBID)GW_PROPID_HOME.HOME_QDB);
                    bNT = (bool)lpConfig.get_PropDat((WDBID)GW_PROPID_HOME.HOME_QDBLOGIN_ON);
                    iQSrevid = (int)lpConfig.get_PropDat((WDBID)GW_PROPID_HOME.HOME_QSR_ID);
                }
                catch (Exception)        // usualy corrupt key values
                {
                    sErrf = cfgdefs.QUARANTINE_READ_CFG;
                    throw;               // rethrow it to the outer catch
                }
                // With no registered server (a negative id) the version check is skipped and the
                // method reports no problem.
                if (iQSrevid >= 0)
                {
                    SplashScreen.UdpateStatusText(cfgdefs.STATUS_QCONNECT);
                    // Without integrated login the stored credentials are used; a read failure, an
                    // empty user or an empty password is reported as unreadable registration.
                    if (!bNT)
                    {
                        iOpen = wdbdefs.ReadSrvCred(ref sUserCred, ref sPaswdCred);
                        if (iOpen != 0 || sUserCred.Length == 0 || sPaswdCred.Length == 0)
                        {
                            sErrf = cfgdefs.QUARANTINE_READ_CFG;
                            throw new Exception();
                        }
                    }
                    try
                    {
                        // Connects with the stored type, server and database, using either the
                        // credentials above or integrated login (bNT).
                        iQuarantine.Init((int)qdbt, sServer, sDatabase, sUserCred, sPaswdCred, bNT, false);
                        ivernum = iQuarantine.GetSchemaVer();
                    }
                    catch (Exception)
                    {
                        sErrf = cfgdefs.QUARANTINE_ACCESS;
                        throw;  // rethrow this to outher catch 
                    }
                    // Only the high 32 bits are compared, and they must equal 5. For example,
                    // 0x0000000500000002 gives 5 and passes, while 6 reports this server as too
                    // old and 4 reports the database schema as too old.
                    ivernum >>= 32; //we need the high DWORD of ivernum
                    if (ivernum > 5)
                    {
                        sErrf = cfgdefs.QUARANTINE_OLDIMF;
                        throw new Exception();
                    }
                    if (ivernum < 5)
                    {
                        sErrf = cfgdefs.QUARANTINE_NEWIMF;
                        throw new Exception();
                    }
                }
                retv = false;
            }
            catch { }
            if (retv)
                SplashScreen.UdpateWarningText(sErrf);
            return retv;
        }
		#endregion
		#region Startup Check - splash WinForm thread
        public static int StartPage([MarshalAs(UnmanagedType.Interface), In]object Wdb, [MarshalAs(UnmanagedType.LPStr), Out] StringBuilder sReport, int iMaxR)
        {
            // The page to open; it stays 0 when every check passes.
            int retv = 0;
            int tempv = 0;
            // 512-character buffers that receive warning text from the native calls.
            StringBuilder sWarn = new StringBuilder(512);
            StringBuilder sLicWarn = new StringBuilder(512);
            try
            {

                // Blocks until the splash is visible, so the status and warning updates below
                // reach it.
                SplashScreen.OpenSplashThread();
                SplashScreen.UdpateStatusText(STATUS_DEFAULT);
                IWDB lpWdb = (IWDB)Wdb;
                WDBRecClass recc = new WDBRecClass();
                // config; a configuration without this record reads as an empty one, so that the
                // checks below, the licence check included, still run
                try { lpWdb.ReadFirst(recc, (WDBID)GW_DERIVED_DESKID.DBDESKID_HOME, 0); }
                catch (COMException ex) when (ex.ErrorCode == unchecked((int)0x80070490)) { }
                // step 1 check the attendant started state
                SplashScreen.UdpateStatusText(STATUS_ATTENDANT);
                // Each UdpateWarningText call blocks this thread until the user clicks OK on the
                // splash.
                if (AttendantStarted(sWarn, sWarn.Capacity + 1) == 0 && sWarn.Length > 0)
                    SplashScreen.UdpateWarningText(sWarn.ToString());
                // step 2 check the exchange agents
                SplashScreen.UdpateStatusText(STATUS_EXCHANGE);
                // Ex07CfgCheck returns 0, so AWLCfgCheck's page replaces retv only when that page
                // is non-zero.
                retv = Ex07CfgCheck();
                tempv = AWLCfgCheck(recc);
                if (tempv != 0)
                    retv = tempv;
                // The quarantine checks run only when no earlier check chose a page;
                // InconsistentQuar runs first, and QDBInvalidVer runs only when it passes.
                if (retv == 0)
                {
                    // step 3 if quarantining activated and qdb not reg
                    if (InconsistentQuar(recc, lpWdb))
                    {
                        retv = cfgdefs.CFGPAGE_QUAR;
                    }
                    else if (QDBInvalidVer(recc, lpWdb))
                    {
                        retv = cfgdefs.CFGPAGE_QUAR;
                    }
                }
                // step 4 - license check 
                switch (LicenseChecks(Wdb, sLicWarn, sLicWarn.Capacity + 1))
                {
                    // any problem => open license page
                    case SCHECK_SRVRLIMIT: // Failure, caused by exceeding server license limit
                        // The licence check runs whatever the earlier checks found, and its page
                        // overrides theirs; any value not listed, SCHECK_UNKNOWN included, keeps
                        // retv.
                        retv = cfgdefs.CFGPAGE_LICKEY;
                        break;
                    case SCHECK_USERLIMIT: // Failure, caused by exceeding user license limit
                        retv = cfgdefs.CFGPAGE_LICKEY;
                        break;
                    case SCHECK_EVALPERIOD: // Failure, caused by exceeding evaluation period
                        retv = cfgdefs.CFGPAGE_LICKEY;
                        break;
                    case SCHECK_INVALID: // Failure, caused by invalid key-number
                        retv = cfgdefs.CFGPAGE_LICKEY;
                        break;
                    case SCHECK_FEWDAYS: // Failure, caused by less than 30 days to expiry for trial keys
                        retv = cfgdefs.CFGPAGE_LICKEY;
                        break;
                    case SCHECK_LICDOMAIN: // no local domain listed - open domain page
                        retv = cfgdefs.CFGPAGE_LICDOM;
                        break;
                }
                // The licence warning is shown whenever text came back, whatever the result code
                // was.
                if (sLicWarn.Length != 0)
                    SplashScreen.UdpateWarningText(sLicWarn.ToString());
            }
            catch { }
            finally
            {
                // Runs on every exit, including after a swallowed exception, so the splash window
                // is always asked to close.
                SplashScreen.CloseSplashScreen();
            }
            // For example, an empty AWL domain list sets 8, and an exceeded evaluation period then
            // changes it to 5.
            return retv;
        }
		#endregion
		#region License key processing
        /// <summary>
        /// Returns 1 when the native call accepts the key and 0 otherwise; on failure it shows the
        /// native error text, or a generic message when none was written.
        /// </summary>
        public static uint ProcessKey(string sKey, StringBuilder sKeyUpg, out bool bDomLic)
        {
            uint iRes = 0;
            uint uiUpgTyp = 0;
            uint uiDomList = 0;
            uint iRet = 0;
            int iDays = -1;
            StringBuilder sTmp = new StringBuilder(512);
            bDomLic = false;

            // The argument list matches the native import, so this calls the DLL; an empty string
            // is passed as the second key.
            iRet = ProcessKey(sKey, "", sTmp, sTmp.Capacity + 1, ref uiUpgTyp, ref uiDomList, ref iDays, IntPtr.Zero);

            if (iRet != 0)
            {
                MessageBox.Show(sTmp.Length == 0 ? "License Verification Failed" : sTmp.ToString(), "IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                iRes = 1;   // OK
                // Any non-zero domain-list flag means local domains must be configured, so the
                // user is warned.
                bDomLic = (uiDomList != 0);
                if(bDomLic)
                    MessageBox.Show(REQUIRED_DOMAINLIST, "IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return iRes;
        }
		#endregion
		#region License Service restart
        /// <summary>
        /// Asks before restarting and always returns 0; the outcome is reported only in a message
        /// box.
        /// </summary>
        public static uint LicSrvcRestart()
        {
            uint uiRet = 0;
            string sMFail = null;
            string sMYes = null;
            string sMOk = null;

            sMYes = IMFENG_RESTART_NEEDED;
            sMFail = IMFENG_RESTART_FAILED;
            sMOk = IMFENG_RESTART_READY;
            if(MessageBox.Show(sMYes, "IMF Tune", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // The wait cursor is reset in finally, even if the native call throws.
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    uiRet = LicDomRestart();
                    // A set top bit marks failure, and the code is shown in hex, so a result of
                    // 0x80000001 prints as "Error Code: 0x80000001".
                    if((uiRet & 0x80000000) != 0)
                    {
                        MessageBox.Show(sMFail + @" Error Code: 0x" + uiRet.ToString("X"), "IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        MessageBox.Show(sMOk, "IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
            return 0;
        }
		#endregion
    }
}
