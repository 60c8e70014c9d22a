/*
 * Rebuilds the local WDB configuration store from the mail server's current anti-spam settings
 * when the stored config record calls for it. AutoInitEx2007 opens the data file under the given
 * path and reads the first config record. Unless forced or flagged, it only refreshes the pickup
 * and queue paths through AutoInitPickup. Otherwise it wipes the store, reads settings through
 * Ex07 into CExchangeProps and CForefrontProps, then appends the config record, the DNS provider
 * records and one set of score threshold records before committing. The same IWDB handle and
 * config record pass through every helper, and only AutoInitEx2007 closes the handle.
 */
using System;
using System.Collections.Generic;
using wdb64net20;

namespace InstAgents
{
    class CInitEx2007
    {
        /// <summary>
        /// Logger used by both public methods; each run writes a Begin and a Ready line, plus
        /// exception details when something fails.
        /// </summary>
        private ZaldeRia.Diagnostics.LogHelper m_log = new ZaldeRia.Diagnostics.LogHelper(Program.ModuleFileName(), true, true);

        public CInitEx2007()
        {
        }

        /// <summary>
        /// Both factories return the 64-bit concrete types. ReadCfgRec and AppendRec cast records
        /// to WDBRec64, so any record passed to them must come from NewWDBRec.
        /// </summary>
        private wdb64net20.IWDBRec NewWDBRec()
        {
            return new WDBRec64();
        }

        private wdb64net20.IWDB NewWDB()
        {
            return new WDBFile64();
        }

        /// <summary>
        /// Outcome of AutoInitEx2007. SUCCESS_NOINIT means no config record exists or no import was
        /// done. SUCCESS_INIT means a full import. SUCCESS_FPE_QUAR means an import whose FPE
        /// thresholds included a quarantine level. FAILED means an exception was caught.
        /// </summary>
        public enum AIRET
        {
            SUCCESS_NOINIT  = 0,
            SUCCESS_INIT    = 1,
            SUCCESS_FPE_QUAR = 2,
            FAILED          = 3
        }

        /// <summary>
        /// Loads the first record of the config type into rec. It returns false only for the
        /// not-found COM error, so a missing config record is a normal case for the caller. Any
        /// other failure propagates to AutoInitEx2007's catch.
        /// </summary>
        private bool ReadCfgRec(IWDB wdb, IWDBRec rec)
        {
            try
            {
                wdb.ReadFirst((WDBRec64)rec, WDBID.IWC_IMF_PROP_BASE, 0);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                const int WDB_E_NOT_FOUND = unchecked((int)0x80070490);
                if (e.ErrorCode == WDB_E_NOT_FOUND)
                {
                    return false;
                }
                else
                {
                    throw;
                }
            }
            return true;
        }

        /// <summary>
        /// Keeps the WDBRec64 cast in one place for every append in this class.
        /// </summary>
        private void AppendRec(IWDB wdb, IWDBRec rec)
        {
            wdb.Append((WDBRec64)rec);
        }

        /// <summary>
        /// Writes score threshold records from CForefrontProps. A level is used only when its
        /// switch is on and it lies in 1..9. A quarantine level is kept only below any enabled
        /// reject and delete level, and a reject level only below an enabled delete level. Example:
        /// quarantine 4, reject 6, delete 8 yields records for 4, 6 and 8; quarantine 7 with reject
        /// 6 drops the quarantine record. bQuar reports whether a quarantine record was written.
        /// </summary>
        private void ImportFPEThresholds(IWDB wdb, CForefrontProps fpeProps, out bool bQuar)
        {
            IWDBRec rct = null;
            bQuar = false;

            // Create a threhsold record
            rct = NewWDBRec();
            // The record type and the starting email action are set once; the three boundary
            // records that follow differ only in category: NONE, MAX and 0.
            rct.SetType(WDBID.IWC_IMF_SCL_RC_BASE);
            rct.set_PropDat(WDBID.IWC_IMF_SCL_EMLACT, WDBEmailAction.IMF_EA_NONE);

            // Write lower limit threshold
            rct.set_PropDat(WDBID.IWC_IMF_SCL_CAT, WDBSCL.IMF_SCL_NONE);
            AppendRec(wdb, rct);

            // Write highest threshold
            rct.set_PropDat(WDBID.IWC_IMF_SCL_CAT, WDBSCL.IMF_SCL_MAX);
            AppendRec(wdb, rct);

            // Write lowest threshold
            rct.set_PropDat(WDBID.IWC_IMF_SCL_CAT, 0);
            AppendRec(wdb, rct);

            // FPE Quarantine (must be done before reject and deletes)
            if (fpeProps.bQuarOn && fpeProps.iQuarLevel > 0 && fpeProps.iQuarLevel <= 9)
            {
                // Strict less-than: a quarantine level equal to an enabled reject level is
                // skipped, so quarantine 6 with reject 6 writes only the reject record.
                if (!fpeProps.bRejOn || fpeProps.iQuarLevel < fpeProps.iRejLevel)
                {
                    if (!fpeProps.bDelOn || fpeProps.iQuarLevel < fpeProps.iDelLevel)
                    {
                        // Set only when the quarantine record is actually appended, not merely
                        // when quarantine is switched on.
                        bQuar = true;
                        rct.set_PropDat(WDBID.IWC_IMF_SCL_CAT, fpeProps.iQuarLevel);
                        AppendRec(wdb, rct);
                    }
                }
            }

            // FPE Reject
            if (fpeProps.bRejOn && fpeProps.iRejLevel > 0 && fpeProps.iRejLevel <= 9)
            {
                // Same rule as for quarantine: reject 8 with delete 8 skips the reject record and
                // leaves only the delete record.
                if (!fpeProps.bDelOn || fpeProps.iRejLevel < fpeProps.iDelLevel)
                {
                    rct.set_PropDat(WDBID.IWC_IMF_SCL_CAT, fpeProps.iRejLevel);
                    rct.set_PropDat(WDBID.IWC_IMF_SCL_EMLACT, WDBEmailAction.IMF_EA_REJECT);
                    AppendRec(wdb, rct);
                }
            }

            // FPE Delete
            if (fpeProps.bDelOn && fpeProps.iDelLevel > 0 && fpeProps.iDelLevel <= 9)
            {
                rct.set_PropDat(WDBID.IWC_IMF_SCL_CAT, fpeProps.iDelLevel);
                rct.set_PropDat(WDBID.IWC_IMF_SCL_EMLACT, WDBEmailAction.IMF_EA_DELETE);
                AppendRec(wdb, rct);
            }

            // FPE Accept
            rct.set_PropDat(WDBID.IWC_IMF_SCL_CAT, WDBSCL.IMF_SCL_NORMAL);
            // The NORMAL category record is appended unconditionally, so every run writes at least
            // four threshold records.
            AppendRec(wdb, rct);
        }

        /// <summary>
        /// Same threshold layout and level rules as ImportFPEThresholds, but taken from
        /// CExchangeProps, with one extra condition on quarantine. Quarantine needs a non-null
        /// sQBox containing '@', and that address is stored on the record as the postmaster
        /// address. Nothing reports back whether quarantine was written.
        /// </summary>
        private void ImportCFThresholds(IWDB wdb, CExchangeProps exchProps)
        {
            IWDBRec rct = null;

            // Create threshold record
            rct = NewWDBRec();
            rct.SetType(WDBID.IWC_IMF_SCL_RC_BASE);
            rct.set_PropDat(WDBID.IWC_IMF_SCL_EMLACT, WDBEmailAction.IMF_EA_NONE);

            // write lowest possible threshold
            rct.set_PropDat(WDBID.IWC_IMF_SCL_CAT, WDBSCL.IMF_SCL_NONE);
            AppendRec(wdb, rct);

            // write highest possible threshold
            rct.set_PropDat(WDBID.IWC_IMF_SCL_CAT, WDBSCL.IMF_SCL_MAX);
            AppendRec(wdb, rct);

            // write required NORMAL threshold
            rct.set_PropDat(WDBID.IWC_IMF_SCL_CAT, 0);
            AppendRec(wdb, rct);

            // EX Quarantine (must be done before reject and deletes
            if (exchProps.bQuarOn && exchProps.iQuarLevel > 0 && exchProps.iQuarLevel <= 9)
            {
                if (!exchProps.bRejOn || exchProps.iQuarLevel < exchProps.iRejLevel)
                {
                    if (!exchProps.bDelOn || exchProps.iQuarLevel < exchProps.iDelLevel)
                    {
                        // A quarantine mailbox without '@', such as a bare alias, skips the
                        // quarantine record entirely even when the level is valid.
                        if (exchProps.sQBox != null && exchProps.sQBox.IndexOf('@') != -1)
                        {
                            rct.set_PropDat(WDBID.IWC_IMF_SCL_CAT, exchProps.iQuarLevel);
                            rct.set_PropDat(WDBID.IWC_IMF_SCL_EMLACT, WDBEmailAction.IMF_EA_QUARANTINE);
                            rct.set_PropDat(WDBID.IWC_IDP_IMF_POSTMASTER_EMLADR1, exchProps.sQBox);
                            AppendRec(wdb, rct);
                        }
                    }
                }
            }

            // EX Reject
            if (exchProps.bRejOn && exchProps.iRejLevel > 0 && exchProps.iRejLevel <= 9)
            {
                if (!exchProps.bDelOn || exchProps.iRejLevel < exchProps.iDelLevel)
                {
                    rct.set_PropDat(WDBID.IWC_IMF_SCL_CAT, exchProps.iRejLevel);
                    rct.set_PropDat(WDBID.IWC_IMF_SCL_EMLACT, WDBEmailAction.IMF_EA_REJECT);
                    AppendRec(wdb, rct);
                }
            }

            // EX Delete
            if (exchProps.bDelOn && exchProps.iDelLevel > 0 && exchProps.iDelLevel <= 9)
            {
                rct.set_PropDat(WDBID.IWC_IMF_SCL_CAT, exchProps.iDelLevel);
                rct.set_PropDat(WDBID.IWC_IMF_SCL_EMLACT, WDBEmailAction.IMF_EA_DELETE);
                AppendRec(wdb, rct);
            }

            // EX Accept
            rct.set_PropDat(WDBID.IWC_IMF_SCL_CAT, WDBSCL.IMF_SCL_NORMAL);
            AppendRec(wdb, rct);
        }

        /// <summary>
        /// Replaces the config record's domain list with the entries of exchProps.DomList.
        /// </summary>
        private void SetDomainList(IWDBRec cfgRec, CExchangeProps exchProps)
        {
            IWDBRecList rl = (IWDBRecList)cfgRec;

            // Removes from the highest index down so each Remove leaves the lower indexes
            // unchanged; with three entries it removes index 2, then 1, then 0.
            for (int i = rl.GetCount(WDBID.IWC_IMF_PROP_DOM_LIST_ID); i > 0; i--)
            {
                rl.Remove(WDBID.IWC_IMF_PROP_DOM_LIST_ID, i - 1);
            }
            // A null DomList throws here, and AutoInitEx2007 catches that as FAILED.
            foreach (String d in exchProps.DomList)
            {
                rl.AddNew(WDBID.IWC_IMF_PROP_DOM_LIST_ID, d);
            }
        }

        private uint IP2UINT(System.Net.IPAddress ipIn)
        {
            byte[] iparray = ipIn.GetAddressBytes();
            uint intIp = 0;

            for (int i = 0; i < 4; i++)
            {
                intIp <<= 8;
                // The mask widens the byte to uint before the OR; the shift just before it has
                // already cleared the low eight bits to receive it.
                intIp |= iparray[i] & 0xffu;
            }

            return intIp;
        }

        /// <summary>
        /// Stores the adaptor DNS mode, the adaptor GUID and the DNS server list on the config
        /// record. With adaptor DNS off it stores ALL and an empty GUID. With it on and the GUID
        /// equal to the literal in the test, it stores NONE and an empty GUID. With any other GUID
        /// it stores ONLY and that GUID.
        /// </summary>
        private void SetDNSConfig(IWDBRec cfgRec, CExchangeProps exchProps)
        {
            IWDBRecList rl = (IWDBRecList)cfgRec;

            if (exchProps.bAdaptorDns && exchProps.sAdaptorGUID.CompareTo("{00000000-0000-0000-0000-000000000000}") == 0)
            {
                cfgRec.set_PropDat(WDBID.IWC_IMF_PROP_ADAPTOR_DNS, (uint)e_IMF_ADAPTOR_DNS.IMF_ADAPTORDNS_NONE);
                cfgRec.set_PropDat(WDBID.IWC_IMF_PROP_ADAPTOR_GUID, "");
            }
            else if (exchProps.bAdaptorDns)
            {
                cfgRec.set_PropDat(WDBID.IWC_IMF_PROP_ADAPTOR_DNS, (uint)e_IMF_ADAPTOR_DNS.IMF_ADAPTORDNS_ONLY);
                cfgRec.set_PropDat(WDBID.IWC_IMF_PROP_ADAPTOR_GUID, exchProps.sAdaptorGUID);
            }
            else
            {
                cfgRec.set_PropDat(WDBID.IWC_IMF_PROP_ADAPTOR_DNS, (uint)e_IMF_ADAPTOR_DNS.IMF_ADAPTORDNS_ALL);
                cfgRec.set_PropDat(WDBID.IWC_IMF_PROP_ADAPTOR_GUID, "");
            }

            // Cleared from the end like the domain list, then rebuilt with each address packed by
            // IP2UINT.
            for (int i = rl.GetCount(WDBID.IWC_IMF_PROP_DNS_SERVERS_ID); i > 0; i--)
            {
                rl.Remove(WDBID.IWC_IMF_PROP_DNS_SERVERS_ID, i - 1);
            }
            foreach (System.Net.IPAddress ip in exchProps.dnsIPs)
            {
                rl.AddNew(WDBID.IWC_IMF_PROP_DNS_SERVERS_ID, IP2UINT(ip));
            }
        }

        /// <summary>
        /// Appends one record per configured DNS list provider; a null dnsProv writes none. Every
        /// provider record gets the same timestamp, taken once before the loop, as both its created
        /// and modified time.
        /// </summary>
        private void SetDNSListConfig(IWDB wdb, CExchangeProps exchProps)
        {
            // Windows file time in UTC, cast to ulong here and to decimal for the time properties.
            ulong ul = (ulong)System.DateTime.Now.ToFileTimeUtc();
            IWDBRec rec = NewWDBRec();
            rec.SetType(WDBID.IWC_IMF_DNSPROV_BASE);

            if (exchProps.dnsProv != null)
            {
                foreach (CDNSProvider dnsProvider in exchProps.dnsProv)
                {
                    rec.Clear();

                    rec.set_PropDat(WDBID.IWC_IMF_DNSPROV_ENABLED, dnsProvider.bEnabled);
                    rec.set_PropDat(WDBID.IWC_IMF_DNSPROV_NAME_STR, dnsProvider.sProviderName);
                    rec.set_PropDat(WDBID.IWC_IMF_DNSPROV_ZONE_STR, dnsProvider.sProviderZone);
                    rec.set_PropDat(WDBID.IWC_IMF_DNSPROV_MATCHING, dnsProvider.bAnyMatch ? WDBDnsMatch.IMF_DNS_MATCHANY : WDBDnsMatch.IMF_DNS_MATCHALL);
                    // An scl of exactly 999 selects the block-list type and any other value the
                    // allow-list type; the scl itself is stored unchanged as MODSCL.
                    rec.set_PropDat(WDBID.IWC_IMF_DNSPROV_TYPE, ((int)dnsProvider.scl == 999 ? WDBDnsListTyp.IMF_DNS_LTYP_BL : WDBDnsListTyp.IMF_DNS_LTYP_WL));
                    // Negative priorities are clamped to 0 before the uint cast, so -3 is stored
                    // as 0 instead of wrapping to a large value.
                    rec.set_PropDat(WDBID.IWC_IMF_DNSPROV_PRIO, (uint)(dnsProvider.iPriority < 0 ? 0 : dnsProvider.iPriority));
                    rec.set_PropDat(WDBID.IWC_IMF_DNSPROV_OPTYPE, WDBOperationType.IMF_WDBOP_NONE);
                    rec.set_PropDat(WDBID.IWC_IMF_DNSPROV_MODSCL, dnsProvider.scl);
                    rec.set_PropDat(WDBID.IWC_OBJ_CREATED_TIME, (decimal)ul);
                    rec.set_PropDat(WDBID.IWC_OBJ_MODIFIED_TIME, (decimal)ul);

                    IWDBRecList rl = (IWDBRecList)rec;
                    foreach (System.Net.IPAddress ip in dnsProvider.pCodes)
                    {
                        ulong ul2 = IP2UINT(ip);
                        ul2 <<= 32;
                        ul2 |= IP2UINT(ip);
                        rl.AddNew(WDBID.IWC_IMF_DNSPROV_RETCODES_LI, (decimal)ul2);
                    }
                    AppendRec(wdb, rec);
                }
            }
        }

        /// <summary>
        /// sPathIn is the install directory, and bForce imports even when the stored INIT flag is
        /// false. Every exception is logged and swallowed, leaving retVal FAILED. Early returns
        /// still pass through finally, so the file is closed and the Ready line is logged in every
        /// case.
        /// </summary>
        public AIRET AutoInitEx2007(Ex07 exch, string sPathIn, bool bForce)
        {
            AIRET retVal = AIRET.FAILED;
            bool bFPEQ = false;

            IWDB wdb = null;
            IWDBRec cfgRec = null;

            CExchangeProps exchProps = new CExchangeProps();
            CForefrontProps fpeProps = new CForefrontProps();

            string sDBFile;
            string pickupPath = null;
            string queuePath = null;

            try
            {
                m_log.LogMessage(ZaldeRia.Diagnostics.LogType.WDEV_INF, "Begin AutoInitEx2007('" + sPathIn + "'," + bForce.ToString() + ")");

                // Create dbfile name
                if (sPathIn[sPathIn.Length - 1] != '\\' && sPathIn[sPathIn.Length - 1] != '/')
                {
                    // A separator is added only when sPathIn ends in neither slash: C:\App gives
                    // C:\App\configv8\wdbimftdat.dat. An empty sPathIn throws on the index and
                    // ends as FAILED.
                    sDBFile = sPathIn + "\\" + "configv8\\wdbimftdat.dat";
                }
                else
                {
                    sDBFile = sPathIn + "configv8\\wdbimftdat.dat";
                }

                // Open config records
                wdb = NewWDB();
                wdb.Initialize(sDBFile, WDBInitFlags.WDB_INIT_NORMAL | WDBInitFlags.WDB_INIT_IGNORE_LOCK);

                cfgRec = NewWDBRec();

                // Check if we already are configured
                if (ReadCfgRec(wdb, cfgRec) == false)
                {
                    // With no config record there is nothing to seed from, so nothing is written.
                    retVal = AIRET.SUCCESS_NOINIT;
                    return retVal;
                }

                // Check if we already are auto-initialized
                if (bForce == false && (bool)cfgRec.get_PropDat(WDBID.IWC_IMF_PROP_INIT) == false)
                {
                    // Not forced and INIT false: only the pickup and queue paths are refreshed.
                    // The result is still SUCCESS_NOINIT even if AutoInitPickup logged an error.
                    AutoInitPickup(exch, wdb, cfgRec);
                    retVal = AIRET.SUCCESS_NOINIT;
                    return retVal;
                }

                // Everything is deleted, but cfgRec still holds the values read earlier and is
                // appended again below, so its properties not overwritten here carry over.
                wdb.DeleteAll();

                // Read all (relevant) Exchange properties
                exch.ReadExContentFilterCfg(exchProps);
                exch.ReadLocalDomains(exchProps);
                exch.ReadDNSConfig(exchProps);
                // Called twice, with true for enabled and false for disabled lists, and both calls
                // fill the same exchProps.
                exch.ReadDNSListConfig(exchProps, true);    // enabled
                exch.ReadDNSListConfig(exchProps, false);   // disabled

                exchProps.Trace(m_log);

                exch.ReadFPEContentFilterCfg(fpeProps);
                fpeProps.Trace(m_log);

                // Paths apply only when the read succeeds, and each only when non-null. Unlike
                // AutoInitPickup, the queue path here overwrites any existing value.
                if (exch.ReadPickupPath(ref pickupPath, ref queuePath))
                {
                    if (pickupPath != null)
                    {
                        cfgRec.set_PropDat(WDBID.IWC_IMF_PROP_INP_SUBMIT_TYPE, WDBEmlSubmitType.IMF_Submit_PickupPath);
                        cfgRec.set_PropDat(WDBID.IWC_IMF_PROP_PCKUP_PATH, pickupPath);
                    }
                    if (queuePath != null)
                    {
                        cfgRec.set_PropDat(WDBID.IWC_CFG_IMF_QUARANTINE_PATH, queuePath);
                    }
                }

                ulong ul = (ulong)System.DateTime.Now.ToFileTimeUtc();
                cfgRec.set_PropDat(WDBID.IWC_OBJ_CREATED_TIME, (decimal)ul);
                cfgRec.set_PropDat(WDBID.IWC_OBJ_MODIFIED_TIME, (decimal)ul);

                // INIT is cleared after an import, so later unforced runs take the pickup-only
                // branch instead of wiping the store again.
                cfgRec.set_PropDat(WDBID.IWC_IMF_PROP_INIT, false);

                // Domain and DNS settings go onto cfgRec before it is appended; nothing changes it
                // after AppendRec.
                SetDomainList(cfgRec, exchProps);
                SetDNSConfig(cfgRec, exchProps);
                AppendRec(wdb, cfgRec);

                SetDNSListConfig(wdb, exchProps);

                // Write thresholds
                if (fpeProps.bFPE_CFOn || (fpeProps.bAgentInst && !exchProps.bIMFOn))
                {
                    // FPE thresholds are used when the FPE content filter is on, or when the FPE
                    // agent is installed and the native filter is off; otherwise the native
                    // thresholds are used. Only the FPE path can set bFPEQ.
                    ImportFPEThresholds(wdb, fpeProps, out bFPEQ);
                }
                else
                {
                    ImportCFThresholds(wdb, exchProps);
                }

                // Set on the store before Commit, so it is written in the same commit as the
                // records.
                wdb.set_PropDat(WDBID.IWC_CFG_IMF_POPULATE, true);

                wdb.Commit(true);

                // A quarantine level found in the FPE settings is reported apart from plain
                // success.
                if (bFPEQ)
                {
                    retVal = AIRET.SUCCESS_FPE_QUAR;
                }
                else
                {
                    retVal = AIRET.SUCCESS_INIT;
                }
            }
            catch (Exception ex)
            {
                m_log.LogMessage(ZaldeRia.Diagnostics.LogType.WDEV_ERR, "EXCEPTION!!");
                m_log.LogMessage(ZaldeRia.Diagnostics.LogType.WDEV_ERR, "  Message:  " + ex.Message);
                m_log.LogMessage(ZaldeRia.Diagnostics.LogType.WDEV_ERR, "  Source:   " + ex.Source);
            }
            finally
            {
                if (wdb != null)
                {
                    wdb.Close();
                }
                m_log.LogMessage(ZaldeRia.Diagnostics.LogType.WDEV_INF, "Ready AutoInitEx2007() = " + retVal.ToString());
            }

            return retVal;
        }

        /// <summary>
        /// Refreshes the pickup and queue paths on a config record that is already loaded. It
        /// writes the record back by deleting the record with its stored RECID, appending the
        /// updated one, and committing. It neither opens nor closes wdb, because the caller owns
        /// the handle. Exceptions are logged and swallowed.
        /// </summary>
        public void AutoInitPickup(Ex07 exch, IWDB wdb, IWDBRec cfgRec)
        {
            string pickupPath = null;
            string queuePath = null;
            try
            {
                m_log.LogMessage(ZaldeRia.Diagnostics.LogType.WDEV_INF, "Begin AutoInitPickup()");

                if (exch.ReadPickupPath(ref pickupPath, ref queuePath))
                {
                    if (pickupPath != null)
                    {
                        cfgRec.set_PropDat(WDBID.IWC_IMF_PROP_INP_SUBMIT_TYPE, WDBEmlSubmitType.IMF_Submit_PickupPath);
                        cfgRec.set_PropDat(WDBID.IWC_IMF_PROP_PCKUP_PATH, pickupPath);
                    }

                    // Let's not mess with the queue path if defined.
                    if (queuePath != null && string.Compare((string)cfgRec.get_PropDat(WDBID.IWC_CFG_IMF_QUARANTINE_PATH), "") == 0)
                    {
                        // Reached only when the stored quarantine path is exactly the empty
                        // string, so an existing path is kept.
                        cfgRec.set_PropDat(WDBID.IWC_CFG_IMF_QUARANTINE_PATH, queuePath);
                    }
                }

                // The update is a delete plus an append, so the id is read from cfgRec before
                // Delete.
                int recid = (int)cfgRec.get_PropDat(WDBID.IWC_OBJ_RECID);

                wdb.Delete((uint)recid);
                AppendRec(wdb, cfgRec);

                wdb.Commit(true);
            }
            catch (Exception ex)
            {
                m_log.LogMessage(ZaldeRia.Diagnostics.LogType.WDEV_ERR, "EXCEPTION!!");
                m_log.LogMessage(ZaldeRia.Diagnostics.LogType.WDEV_ERR, "  Message:  " + ex.Message);
                m_log.LogMessage(ZaldeRia.Diagnostics.LogType.WDEV_ERR, "  Source:   " + ex.Source);
            }
            finally
            {
                m_log.LogMessage(ZaldeRia.Diagnostics.LogType.WDEV_INF, "Ready AutoInitPickup()");
            }
        }
    }
}
