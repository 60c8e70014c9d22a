/*
 * Rebuilds the filter configuration database from the Exchange transport settings. AutoInitEx2007
 * opens the database file under the given directory and reads its configuration record, then takes
 * one of three paths: return with no change, refresh only the pickup paths through AutoInitPickup,
 * or wipe the database and rebuild it. A rebuild fills a CExchangeProps from the Ex07 reader and
 * writes the domain list and DNS settings into the configuration record. It then appends that
 * record, one DNS list record per provider and a ladder of email-handling records keyed by SCL
 * threshold, and commits. Record objects are reused between appends, with only some fields changed
 * each time.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using wdb64net45;
using ZaldeRia.Diagnostics;

namespace InstAgents
{
    class CInitEx2007
    {
        /// <summary>
        /// Both public entry points write their begin, ready and exception lines through this
        /// logger.
        /// </summary>
        private LogHelper m_log = new LogHelper(Program.ModuleFileName(), true, true);

        public CInitEx2007()
        { 
        }

        /// <summary>
        /// ReadCfgRec and AppendRec cast records back to WDBRec64, so every record passed to them
        /// must come from this factory.
        /// </summary>
        IWDBRec NewWDBRec()
        {
            return new WDBRec64();
        }
        IWDB NewWDB()
        {
            return new WDBFile64();
        }

        /// <summary>
        /// Loads the first configuration record into rec. It returns false only for a COM error
        /// whose code is WDB_E_NOT_FOUND; any other COM failure is rethrown to AutoInitEx2007's
        /// catch, which logs it and returns FAILED.
        /// </summary>
        bool ReadCfgRec(IWDB wdb, IWDBRec rec)
        {
            try
            {
                wdb.ReadFirst((WDBRec64)rec, WDBID.WDBREC_IMF_CFG_ID, 0);
            }
            catch (COMException e)
            {
                if (e.ErrorCode == WDBFileClass.WDB_E_NOT_FOUND)
                    return false;
                throw;
            }

            return true;
        }

        void AppendRec(IWDB wdb, IWDBRec rec)
        {
            wdb.Append((WDBRec64)rec);
        }

        /// <summary>
        /// Appends email-handling records in a fixed order: accept records for the unprocessed,
        /// white and zero SCL values, then optional reroute, reject and delete records at the
        /// configured levels, then a record at the black value.
        /// </summary>
        void ImportCFThresholds(IWDB wdb, CExchangeProps exchProps)
        {
            IWDBRec rec = null;         
            rec = NewWDBRec();
            
            // One record object serves every step; each later step overwrites only the SCL field
            // and, where it differs, the action.
            rec.SetType(WDBID.WDBREC_IMF_EMLHND_ID);
            rec[WDBID.WDBFLD_EMLHND_ACTION_ID] = WDBEmailAction.WDBVAL_EMAIL_ACCEPT;
            rec[WDBID.WDBFLD_SCLLO_ID] = WDBSCL.WDBVAL_SCL_UNPRC;
            AppendRec(wdb, rec);

            rec[WDBID.WDBFLD_SCLLO_ID] = WDBSCL.WDBVAL_SCL_WHITE;
            AppendRec(wdb, rec);

            rec[WDBID.WDBFLD_SCLLO_ID] = 0;
            AppendRec(wdb, rec);

            // Add quarantine if set
            if (exchProps.bQuarOn && 
                    exchProps.iQuarLevel > 0 && exchProps.iQuarLevel <= (int)WDBSCL.WDBVAL_TRUESCL_MAX)
            {
                // Quarantine is written only when its level is below every enabled reject or
                // delete level and the quarantine box contains an '@'. Example: quarantine 5,
                // reject on at 7, delete off gives a reroute record at SCL 5; with reject at 4
                // instead, no reroute record is added.
                if(!exchProps.bRejOn || exchProps.iQuarLevel < exchProps.iRejLevel)
                {
                    if(!exchProps.bDelOn || exchProps.iQuarLevel < exchProps.iDelLevel)
                    {
                        if(exchProps.sQBox != null && (exchProps.sQBox.IndexOf('@') != -1) )                        
                        {                    
                            rec[WDBID.WDBFLD_SCLLO_ID] = exchProps.iQuarLevel;
                            rec[WDBID.WDBFLD_EMLHND_ACTION_ID] = WDBEmailAction.WDBVAL_EMAIL_REROUTE;
                            rec[WDBID.WDBFLD_EMLHND_REROUTE_ID] = exchProps.sQBox;

                            AppendRec(wdb, rec);
                        }
                    }
                }
            }

            // Reject must be in 1..WDBVAL_TRUESCL_MAX and below an enabled delete level. Reject 7
            // with delete on at 6 is skipped, because delete already applies from 6.
            if (exchProps.bRejOn && 
                    exchProps.iRejLevel > 0 && exchProps.iRejLevel <= (int)WDBSCL.WDBVAL_TRUESCL_MAX)
            {
                if(!exchProps.bDelOn || exchProps.iRejLevel < exchProps.iDelLevel)
                {
                    rec[WDBID.WDBFLD_SCLLO_ID] = exchProps.iRejLevel;
                    rec[WDBID.WDBFLD_EMLHND_ACTION_ID] = WDBEmailAction.WDBVAL_EMAIL_REJECT;

                    AppendRec(wdb, rec);
                }
            }

            // Delete has no ordering condition; it is written whenever it is on and its level is
            // in range.
            if (exchProps.bDelOn && 
                    exchProps.iDelLevel > 0 && exchProps.iDelLevel <= (int)WDBSCL.WDBVAL_TRUESCL_MAX)
            {
                rec[WDBID.WDBFLD_SCLLO_ID] = exchProps.iDelLevel;
                rec[WDBID.WDBFLD_EMLHND_ACTION_ID] = WDBEmailAction.WDBVAL_EMAIL_DELETE;

                AppendRec(wdb, rec);
            }

            rec[WDBID.WDBFLD_SCLLO_ID] = WDBSCL.WDBVAL_SCL_BLACK;
            AppendRec(wdb, rec);
        }

        /// <summary>
        /// Replaces the licensed-domain list in the configuration record with DomList. Removal runs
        /// from the last index down, so the indexes still to be removed stay valid.
        /// </summary>
        void SetDomainList(IWDBRec cfgRec, CExchangeProps exchProps)
        {
            IWDBRecList recList = (IWDBRecList)cfgRec;

            // First remove all existing domains
            for (int i = recList.GetCount(WDBID.WDBFLD_LICDOMAINS_ID); 
                    i > 0; i--)
            {
                recList.Remove(WDBID.WDBFLD_LICDOMAINS_ID, i-1);
            }

            // DomList is enumerated without a null check, so the reader must always supply a list,
            // even an empty one.
            foreach (string sDomain in exchProps.DomList)
            {
                recList.AddNew(WDBID.WDBFLD_LICDOMAINS_ID, sDomain);
            }

            return;
        }

        uint IP2UINT(IPAddress ipIn)
        {
            byte [] tmpBytes = ipIn.GetAddressBytes();
            uint tmpUInt = 0;
            for(int i=0; i<4; i++)
            {
                tmpUInt <<= 8;
                tmpUInt |= (uint)(tmpBytes[i] & 0xFF);
            }
            
            return tmpUInt;
        }

        void SetDNSConfig(IWDBRec cfgRec, CExchangeProps exchProps)
        {
            IWDBRecList recList = (IWDBRecList)cfgRec;

            // With adapter DNS on, the literal GUID compared here selects all adapters and any
            // other GUID names one adapter. With it off, the custom server list below is used.
            // sAdaptorGUID must be non-null whenever bAdaptorDns is set.
            if(exchProps.bAdaptorDns && exchProps.sAdaptorGUID.CompareTo("{00000000-0000-0000-0000-000000000000}") == 0)
            {
                cfgRec[WDBID.WDBFLD_DNS_SRC_ID] = (uint)WDBDnsSrc.WDBDnsSrc_AllAdapters;
                cfgRec[WDBID.WDBFLD_DNS_NIC_ID] = "";
            }
            else if(exchProps.bAdaptorDns)
            {
                cfgRec[WDBID.WDBFLD_DNS_SRC_ID] = (uint)WDBDnsSrc.WDBDnsSrc_ThisAdapter;
                cfgRec[WDBID.WDBFLD_DNS_NIC_ID] = exchProps.sAdaptorGUID;
            }
            else
            {
                cfgRec[WDBID.WDBFLD_DNS_SRC_ID] = (uint)WDBDnsSrc.WDBDnsSrc_Custom;
                cfgRec[WDBID.WDBFLD_DNS_NIC_ID] = "";
            }

            // First remove all existing addresses 
            for (int i = recList.GetCount(WDBID.WDBFLD_DNS_SRVLIST_ID); i > 0; i--)
            {
                recList.Remove(WDBID.WDBFLD_DNS_SRVLIST_ID, i-1);
            }

            // dnsIPs stays null when the transport service gave no server list.
            if (exchProps.dnsIPs != null)
            foreach (IPAddress ip in exchProps.dnsIPs)
            {
                // Servers are stored as packed 32-bit values from IP2UINT.
                recList.AddNew(WDBID.WDBFLD_DNS_SRVLIST_ID, IP2UINT(ip));
            }
        }

        /// <summary>
        /// Appends one DNS list record per provider. All records carry the same creation and change
        /// time: a FILETIME in 100-nanosecond units since 1601 UTC, taken once and stored as
        /// decimal.
        /// </summary>
        void SetDNSListConfig(IWDB wdb, CExchangeProps exchProps)
        {
            ulong curTime = (ulong)DateTime.Now.ToFileTimeUtc();
            IWDBRec rec = NewWDBRec();
            rec.SetType(WDBID.WDBREC_DNSLIST_ID);

            if (exchProps.dnsProv != null)
            {
                foreach (CDNSProvider prov in exchProps.dnsProv)
                {
                    // Clearing drops the previous provider's fields and return-code list, which
                    // would otherwise carry over to this record; the type set above is reapplied
                    // by the writes that follow.
                    rec.Clear();
                    rec[WDBID.WDBFLD_ENABLED_ID] = prov.bEnabled;
                    rec[WDBID.WDBFLD_DNSLIST_NAME_ID] = prov.sProviderName;
                    rec[WDBID.WDBFLD_DNSLIST_ZONE_ID] = prov.sProviderZone;
                    rec[WDBID.WDBFLD_DNSLIST_MATCHTYP_ID] = (prov.bAnyMatch ? WDBDnsMatch.WDBVAL_DNS_MATCH_ANY : WDBDnsMatch.WDBVAL_DNS_MATCH_ALL);
                    // Only the black SCL value makes a block list; any other SCL makes an allow
                    // list.
                    rec[WDBID.WDBFLD_DNSLIST_TYP_ID] = (prov.scl == WDBSCL.WDBVAL_SCL_BLACK ? WDBDnsListTyp.WDBVAL_DNS_LIST_BL : WDBDnsListTyp.WDBVAL_DNS_LIST_WL);
                    // A negative priority is clamped to 0 before the cast to uint.
                    rec[WDBID.WDBFLD_PRIO_ID] = (uint)((prov.iPriority < 0) ? 0 : prov.iPriority);
                    rec[WDBID.WDBFLD_OPER_ID] = WDBOperationType.WDBVAL_OPER_SET;
                    rec[WDBID.WDBFLD_SCL_ID] = prov.scl;
                    rec[WDBID.WDBFLD_CREATEDATE_ID] = (decimal)curTime;
                    rec[WDBID.WDBFLD_CHANGEDATE_ID] = (decimal)curTime;

                    IWDBRecList recList = (IWDBRecList)rec;
                    // pCodes stays null for a provider without IPAddressesMatch.
                    if (prov.pCodes != null)
                    foreach (IPAddress ip in prov.pCodes)
                    {
                        ulong ulCode = IP2UINT(ip);
                        ulCode <<= 32;
                        ulCode |= IP2UINT(ip);

                        recList.AddNew(WDBID.WDBFLD_DNSLIST_SCODES_ID, (decimal)ulCode);
                    }

                    AppendRec(wdb, rec);
                }
            }
        }
       
        /// <summary>
        /// SUCCESS_NOINIT means the database was not rebuilt (missing configuration or pickup-only
        /// refresh); SUCCESS_INIT means a full rebuild was committed.
        /// </summary>
        public enum AIRET
        {
            SUCCESS_NOINIT = 0,
            SUCCESS_INIT,
            FAILED
        };
        
        /// <summary>
        /// Returns FAILED for any exception, including an empty sPathIn, which throws on the
        /// last-character check. The finally block closes the database and logs the result on every
        /// path.
        /// </summary>
        public AIRET AutoInitEx2007(Ex07 exch, String sPathIn, bool bForce)
        {
            // Starting at FAILED makes the catch block and the finally log report failure without
            // further assignment.
            AIRET aiRet = AIRET.FAILED;
            IWDB wdb = null;
            IWDBRec cfgRec = null;
            CExchangeProps exchProps = new CExchangeProps();
            string sPath;
            string sPickup = null;
            string sResub = null;

            try
            {
                m_log.LogMessage(LogType.WDEV_INF, "Begin AutoInitEx2007('" + sPathIn + "'," + bForce.ToString() + ")");

                // Adds a separator only when the path lacks one, so both "C:\x" and "C:\x\"
                // resolve to the same configv8 file.
                if (sPathIn[sPathIn.Length -1] != '\\' && sPathIn[sPathIn.Length-1] != '/')
                {
                    sPath = sPathIn + @"\configv8\wdbimftdat.dat";
                }
                else
                {
                    sPath = sPathIn + @"configv8\wdbimftdat.dat";
                }

                wdb = NewWDB();
                wdb.Initialize(sPath, WDBInitFlags.WDBINIT_FORWRITE |
                        WDBInitFlags.WDBINIT_SHARED |
                        WDBInitFlags.WDBINIT_FIRSTINST);

                cfgRec = NewWDBRec();
                // No configuration record means there is nothing to rebuild, and the database is
                // left untouched.
                if (!ReadCfgRec(wdb, cfgRec))
                {
                    aiRet = AIRET.SUCCESS_NOINIT;
                    // aiRet is set as well as returned so the finally block logs the real outcome.
                    return AIRET.SUCCESS_NOINIT;
                }
                
                // Unless forced, a cleared auto-init flag limits the run to refreshing the pickup
                // settings.
                if (!bForce)
                {
                    if (!(bool)cfgRec[WDBID.WDBFLD_AUTOINIT_ID])
                    {
                        // Update pickup (only)
                        AutoInitPickup(exch, wdb, cfgRec);

                        aiRet = AIRET.SUCCESS_NOINIT;
                        return AIRET.SUCCESS_NOINIT;
                    }
                }
                // The read configuration record stays in memory after DeleteAll and is appended
                // again below with updated fields.
                wdb.DeleteAll();

                // Read in values
                exch.ReadExContentFilterCfg(exchProps);
                exch.ReadLocalDomains(exchProps);
                exch.ReadDNSConfig(exchProps);
                exch.ReadDNSListConfig(exchProps, true);
                exch.ReadDNSListConfig(exchProps, false);
                exchProps.Trace(m_log);

                if (exch.ReadPickupPath(ref sPickup, ref sResub))
                {
                    if (sPickup != null)
                    {
                        cfgRec[WDBID.WDBFLD_EMLSEND_TYP_ID] = WDBEmlSubmitType.WDBVAL_SUBMIT_PICKUP;
                        cfgRec[WDBID.WDBFLD_EMLSEND_PICKUP_ID] = sPickup;
                    }

                    if (sResub != null)
                    {
                        cfgRec[WDBID.WDBFLD_QDB_RESUBMIT_ID] = sResub;
                    }
                }

                // Set dates.
                ulong curTime = (ulong)DateTime.Now.ToFileTimeUtc();
                cfgRec[WDBID.WDBFLD_CREATEDATE_ID] = (decimal)curTime;
                cfgRec[WDBID.WDBFLD_CHANGEDATE_ID] = (decimal)curTime;
                
                // Clearing the flag makes later non-forced runs take the pickup-only path.
                cfgRec[WDBID.WDBFLD_AUTOINIT_ID] = false;               // Disable AutoInit

                SetDomainList(cfgRec, exchProps);
                SetDNSConfig(cfgRec, exchProps);

                // The configuration record is appended before the DNS list and threshold records.
                AppendRec(wdb, cfgRec);
                SetDNSListConfig(wdb, exchProps);

                // Import the content filter settings
                ImportCFThresholds(wdb, exchProps);
                // Enabling and committing come last, after every record has been appended.
                wdb[WDBID.WDB_CFG_ENABLED] = true;
                wdb.Commit(true);

                aiRet = AIRET.SUCCESS_INIT;
            }

            catch (Exception e)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION!!");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);
                
                // Returning here still runs the finally block, which closes the database and logs
                // FAILED.
                return aiRet;
            }

            finally
            {
                if (wdb != null)
                {
                    wdb.Close();
                }

                m_log.LogMessage(LogType.WDEV_INF, "Ready AutoInitEx2007() = " + aiRet.ToString());
            }

            return aiRet;
        }
        
        /// <summary>
        /// Refreshes the pickup path, and the resubmit path only when the stored one is empty. It
        /// then replaces the stored configuration record by deleting it at its recorded position
        /// and appending the updated copy, and commits. Exceptions are logged and swallowed, so
        /// AutoInitEx2007 still returns SUCCESS_NOINIT.
        /// </summary>
        public void AutoInitPickup(Ex07 exch, IWDB wdb, IWDBRec cfgRec)
        {
            string sPickup=null;
            string sReSub=null;

            try
            {
                m_log.LogMessage(LogType.WDEV_INF, "Begin AutoInitPickup()");

                if(exch.ReadPickupPath(ref sPickup, ref sReSub))
                {
                    if (sPickup != null)
                    {
                        cfgRec[WDBID.WDBFLD_EMLSEND_TYP_ID] = WDBEmlSubmitType.WDBVAL_SUBMIT_PICKUP;
                        cfgRec[WDBID.WDBFLD_EMLSEND_PICKUP_ID] = sPickup;
                    }

                    if (sReSub != null &&
                            string.Compare((string)cfgRec[WDBID.WDBFLD_QDB_RESUBMIT_ID], "") == 0)
                    {
                        cfgRec[WDBID.WDBFLD_QDB_RESUBMIT_ID] = sReSub;
                    }
                }

                // The position comes from the record ReadCfgRec loaded, so cfgRec must be that
                // record and not a new one.
                int iPos = (int)cfgRec[WDBID.WDBFLD_INTR_POS_ID];

                wdb.Delete((uint)iPos);
                AppendRec(wdb, cfgRec);
                wdb.Commit(true);
            }

            catch (Exception e)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION!!");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);
                
                return;
            }

            finally
            {
                m_log.LogMessage(LogType.WDEV_INF, "Ready AutoInitPickup()");
            }
        }
    }
}
