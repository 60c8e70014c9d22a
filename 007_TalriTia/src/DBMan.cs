/*
 * Keeps a process-wide cache of nineteen database stores, plus a loaded user-list record and a
 * settings record, and adds validation and rule import/export helpers for the UI. Each store
 * property opens its DBEntity from a fixed relative path under configv8 on first access and keeps
 * it in a shared static array. CommitAll, AnyChanges and Dispose walk that array and act only on
 * stores that have been opened. MainCfg supplies the provider type, provider and path used to read
 * and write the user list, and CommitAll stamps its configuration record with a modification time.
 * Import and export move rules between a ListView and a standalone database file, and a stamp
 * value keeps files of another rule kind out.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using QDBUsers;
using configtypes;
using wdbnet20;
using peltatix;
using WDBUIHlps;
using WDBUIHlps.Data;
using WDBUIHlps.Helpers;
using WDBUIHlps.UI.Helpers;

namespace TalriTia
{
    public sealed class DBMan
    {
        /// <summary>
        /// One slot per store property, indexed 0 to 18, and a null slot means that store has not
        /// been opened yet. Adding a store needs a larger array, or its index throws
        /// IndexOutOfRangeException.
        /// </summary>
        static DBEntity[] s_awdb = new DBEntity[19];

        /// <summary>
        /// The trimmed string is written back through ref, so the caller gets it even when false is
        /// returned. A null argument throws on Trim.
        /// </summary>
        public static bool ValidateEmailAddress(ref string semail)
        {
            semail = semail.Trim();

            if (semail == string.Empty)
                return false;

            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("^[A-Z0-9._%+-]+@[A-Z0-9.-]+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return reg.IsMatch(semail);
        }

        /// <summary>
        /// Checking is done by wdbdefs.ValidateTextData, and its return code is mapped here. On
        /// DATA_OK the returned text replaces sdata. DATA_CORRECTED shows the message and then runs
        /// the DATA_OK branch, so the corrected text is stored. Any other code shows the message
        /// and leaves sdata unchanged.
        /// </summary>
        public static bool ValidateTextData(string sheaderid, ref string sdata)
        {
            string sret;
            string serrorid;
            switch (wdbdefs.ValidateTextData(sheaderid, sdata, out sret, out serrorid))
            {
                case RETCODE.DATA_OK:
                    sdata = sret;
                    // Whitespace-only text counts as invalid even though it has already been
                    // written back to sdata.
                    if (sdata.Trim() == string.Empty)
                        return false;
                    return true;

                case RETCODE.DATA_CORRECTED:
                    MsgBoxHlps.MsgBoxError(serrorid);
                    // C# allows no implicit fall-through between cases, so goto case is how the
                    // corrected result reuses the DATA_OK handling.
                    goto case RETCODE.DATA_OK;

                default:
                    MsgBoxHlps.MsgBoxError(serrorid);
                    return false;
            }
        }

        /// <summary>
        /// The start page is read into a 1024-character buffer whose capacity is passed as the
        /// limit. An empty or whitespace-only result comes back as null, so callers can test for
        /// its absence, and StartPage's int is returned unchanged.
        /// </summary>
        public static int GetStartPage(out string sreport)
        {
            StringBuilder sb = new StringBuilder(1024);
            int nret = configtypes.cfgdefs.StartPage(MainCfg.WDB, sb, sb.Capacity);
            sreport = sb.ToString().Trim();
            if (sreport == string.Empty)
                sreport = null;
            return nret;
        }

        public static DBEntity MainCfg
        {
            // Slot 0. Besides being opened lazily like the other stores, it is passed once to
            // wdbdefs.CfgDBCheck right after opening. GetStartPage, CommitAll, QuarantineUserList
            // and ReadESM all go through this property, so any of them opens the main store.
            get
            {
                if (s_awdb[0] == null)
                {
                    // The paths are relative, so where the stores are found depends on the
                    // process's current directory.
                    s_awdb[0] = new DBEntity(Path.Combine(
                        "configv8\\", "wdbimftdat.dat"));
                    wdbdefs.CfgDBCheck(s_awdb[0].WDB);
                }
                return s_awdb[0];
            }
        }

        // user's Rule-store
        public static DBEntity RuleStore
        {
            // Every list property below follows the same pattern: test its own slot, create the
            // entity from its fixed path on first use, then return the cached instance on later
            // calls.
            get
            {
                if (s_awdb[1] == null)
                {
                    s_awdb[1] = new DBEntity(Path.Combine(
                        "configv8\\lists\\", "imftkeys.dat"));
                }
                return s_awdb[1];
            }
        }

        // user's Advanced Rules
        public static DBEntity AdvRules
        {
            get
            {
                if (s_awdb[2] == null)
                {
                    s_awdb[2] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "advrules.dat"));
                }
                return s_awdb[2];
            }
        }

        // Subject Accept List
        public static DBEntity SbjAccept
        {
            get
            {
                if (s_awdb[3] == null)
                {
                    s_awdb[3] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "wdbsbjaccept.dat"));
                }
                return s_awdb[3];
            }
        }

        // Body Accept List
        public static DBEntity BdyAccept
        {
            get
            {
                if (s_awdb[4] == null)
                {
                    s_awdb[4] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "wdbbdyaccept.dat"));
                }
                return s_awdb[4];
            }
        }

        // Body & Subject Accept List
        public static DBEntity BdySbjAccept
        {
            get
            {
                if (s_awdb[5] == null)
                {
                    s_awdb[5] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "wdbbdysbjaccept.dat"));
                }
                return s_awdb[5];
            }
        }

        // From Accept List
        public static DBEntity FromAccept
        {
            get
            {
                if (s_awdb[6] == null)
                {
                    s_awdb[6] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "wdbfromaccept.dat"));
                }
                return s_awdb[6];
            }
        }

        // To Accept List
        public static DBEntity ToAccept
        {
            get
            {
                if (s_awdb[7] == null)
                {
                    s_awdb[7] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "wdbtoaccept.dat"));
                }
                return s_awdb[7];
            }
        }

        // IP Accept List
        public static DBEntity IPAccept
        {
            get
            {
                if (s_awdb[8] == null)
                {
                    s_awdb[8] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "wdbipaccept.dat"));
                }
                return s_awdb[8];
            }
        }

        // Subject Deny List
        public static DBEntity SbjDeny
        {
            get
            {
                if (s_awdb[9] == null)
                {
                    s_awdb[9] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "wdbsbjdeny.dat"));
                }
                return s_awdb[9];
            }
        }

        // Body Deny List
        public static DBEntity BdyDeny
        {
            get
            {
                if (s_awdb[10] == null)
                {
                    s_awdb[10] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "wdbbdydeny.dat"));
                }
                return s_awdb[10];
            }
        }

        // Body & Subject Deny List
        public static DBEntity BdySbjDeny
        {
            get
            {
                if (s_awdb[11] == null)
                {
                    s_awdb[11] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "wdbbdysbjdeny.dat"));
                }
                return s_awdb[11];
            }
        }

        // From Deny List
        public static DBEntity FromDeny
        {
            get
            {
                if (s_awdb[12] == null)
                {
                    s_awdb[12] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "wdbfromdeny.dat"));
                }
                return s_awdb[12];
            }
        }

        // To Deny List
        public static DBEntity ToDeny
        {
            get
            {
                if (s_awdb[13] == null)
                {
                    s_awdb[13] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "wdbtodeny.dat"));
                }
                return s_awdb[13];
            }
        }

        // IP Deny List
        public static DBEntity IPDeny
        {
            get
            {
                if (s_awdb[14] == null)
                {
                    s_awdb[14] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "wdbipdeny.dat"));
                }
                return s_awdb[14];
            }
        }

        // Character Deny List
        public static DBEntity CharDeny
        {
            get
            {
                if (s_awdb[15] == null)
                {
                    s_awdb[15] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "wdbchardeny.dat"));
                }
                return s_awdb[15];
            }
        }

        // Key sets list
        public static DBEntity KeySets
        {
            get
            {
                // Each property owns a distinct index. Reusing an index would make two properties
                // return the same store and leave one file never opened.
                if (s_awdb[16] == null)
                {
                    s_awdb[16] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "keysets.dat"));
                }
                return s_awdb[16];
            }
        }

        // Attach file accept list
        public static DBEntity AttachAccept
        {
            get
            {
                if (s_awdb[17] == null)
                {
                    s_awdb[17] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "wdbfileaccept.dat"));
                }
                return s_awdb[17];
            }
        }

        // Attach file deny list
        public static DBEntity AttachDeny
        {
            get
            {
                if (s_awdb[18] == null)
                {
                    s_awdb[18] = new DBEntity(Path.Combine(
                         "configv8\\lists\\", "wdbfiledeny.dat"));
                }
                return s_awdb[18];
            }
        }

        /// <summary>
        /// Flushes and commits every opened store, then writes the user list back if it was loaded
        /// and marked modified. bforce goes to each Commit, and bPurge purges each opened store
        /// first.
        /// </summary>
        public static void CommitAll(bool bforce, bool bPurge)
        {
            // update modification time_date
            MainCfg[WDBID.WDBREC_IMF_CFG_ID].set_PropDat(WDBID.CFG_DATE_TIME_MOD, DateTime.Now.ToFileTime());

            // The timestamp line above opens the main store if it was not open yet, so slot 0 is
            // always non-null by this loop.
            foreach (DBEntity e in s_awdb)
            {
                if (e != null)
                {
                    // Flushing comes before the IsChanged test, both here and in AnyChanges, so
                    // the test sees edits still held in the cache.
                    e.SaveCachedRecords();
                    // Purge runs on every opened store whether or not it changed, and before
                    // Commit.
                    if (bPurge)
                        e.WDB.Purge();
                    if (e.IsChanged)
                        e.WDB.Commit(bforce);
                }
            }

            if (s_userlistrec != null && s_userlistrecmodified)
            {
                QRET qr = QUSRCFG.WriteQDBUserList(
                    (QDBTyp)(int)MainCfg[WDBID.QTNSAV_TYP_PROVIDER].get_PropDat(WDBID.QTNSAV_TYP_PROVIDER),
                    (string)MainCfg[WDBID.QTNSAV_PROVIDER].get_PropDat(WDBID.QTNSAV_PROVIDER),
                    (string)MainCfg[WDBID.QTNSAV_PATH].get_PropDat(WDBID.QTNSAV_PATH),
                    s_userlistrec);
                // On a failed write the error is shown and the method returns with the flag still
                // set and the record kept. A later CommitAll therefore tries again, and AnyChanges
                // keeps reporting true.
                if (qr != QRET.OK)
                {
                    MsgBoxHlps.MsgBoxError(
                            QuarantineUserHlps.QRETError(qr,
                            "QuarUsers"));
                    return;
                }
                s_userlistrecmodified = false;
                // After a successful write the next QuarantineUserList access reads the list again
                // from its provider.
                s_userlistrec = null; // memory cleanup
            }
        }

        /// <summary>
        /// This is not read-only: it flushes cached records of each opened store in slot order and
        /// stops at the first changed one, so later stores stay unflushed. Unopened stores count as
        /// unchanged.
        /// </summary>
        public static bool AnyChanges()
        {
            foreach (DBEntity e in s_awdb)
            {
                if (e != null)
                {
                    e.SaveCachedRecords();
                    if (e.IsChanged)
                        return true;
                }
            }
            if (s_userlistrecmodified) return true;
            return false;
        }

        public static void Dispose()
        {
            // Slots are not cleared here, so a property accessed afterwards returns the disposed
            // entity rather than reopening its file. The user-list and settings records are left
            // as they are.
            foreach (DBEntity e in s_awdb)
                if (e != null)
                    e.Dispose();
        }

        // autocreated
        public static IWDBRec QuarantineUserList
        {
            get
            {
                // Loaded on first access using the provider type, provider name and path from
                // MainCfg, with the provider type stored as an int and cast to QDBTyp. On a failed
                // read the error is shown and null is returned, and the next access tries again.
                if (s_userlistrec == null)
                {
                    s_userlistrec = new WDBRecClass();
                    QRET qr = QUSRCFG.ReadQDBUserList(
                        (QDBTyp)(int)MainCfg[WDBID.QTNSAV_TYP_PROVIDER].get_PropDat(WDBID.QTNSAV_TYP_PROVIDER),
                        (string)MainCfg[WDBID.QTNSAV_PROVIDER].get_PropDat(WDBID.QTNSAV_PROVIDER),
                        (string)MainCfg[WDBID.QTNSAV_PATH].get_PropDat(WDBID.QTNSAV_PATH),
                        s_userlistrec);
                    if (qr != QRET.OK)
                    {
                        MsgBoxHlps.MsgBoxError(
                            QuarantineUserHlps.QRETError(qr,
                            "QuarUsers"));
                        s_userlistrec = null; // memory cleanup
                    }
                }
                return s_userlistrec;
            }
        }
        /// <summary>
        /// Null until loaded, and null again after a failed read or a successful write in
        /// CommitAll.
        /// </summary>
        static WDBRecClass s_userlistrec = null;

        /// <summary>
        /// Callers must set this after editing the list, since CommitAll and AnyChanges look only
        /// at this flag and not at the record's contents.
        /// </summary>
        public static bool QuarantineUserListModified
        {
            get { return s_userlistrecmodified; }
            set { s_userlistrecmodified = value; }
        }
        static bool s_userlistrecmodified = false;

        /// <summary>
        /// The Exchange settings that the ESM pages show: the Exchange configuration record of
        /// the main store, read on first use and again by ESMRefresh.
        /// </summary>
        public static WDBRecClass ESM
        {
            get
            {
                // Read once and cached; only ESMRefresh replaces it.
                if (s_esm == null)
                    s_esm = ReadESM();
                return s_esm;
            }
        }
        static WDBRecClass s_esm = null;

        /// <summary>True once ESMRefresh has read the settings again.</summary>
        public static bool ESMRefreshed
        {
            get { return s_esmrefreshed; }
        }
        static bool s_esmrefreshed = false;

        /// <summary>
        /// Builds a new record instead of updating the old one, so references taken from ESM
        /// earlier no longer match it. The refreshed flag is never reset.
        /// </summary>
        public static void ESMRefresh()
        {
            s_esm = ReadESM();
            s_esmrefreshed = true;
        }

        /// <summary>
        /// Reads the first record of the settings type from the main store. If that read throws a
        /// COMException, the record is still given that type and returned, so ESM is never null.
        /// </summary>
        static WDBRecClass ReadESM()
        {
            WDBRecClass rec = new WDBRecClass();
            try
            {
                MainCfg.WDB.ReadFirst(rec, WDBID.WDBREC_EXCH_CFG_ID, 0);
            }
            catch (COMException)
            {
                rec.SetType(WDBID.WDBREC_EXCH_CFG_ID);
            }
            return rec;
        }

        /// <summary>
        /// Given a copied record, it adds an item for it to the list view and returns that item so
        /// the import can select it.
        /// </summary>
        public delegate ListViewItem AddRuleDelegate(WDBRecClass wdbrec);
        /// <summary>
        /// Returns -1 when the dialog is cancelled or the file is inside configv8, unreadable or
        /// stamped differently from swdbstamp. Otherwise it returns the number of records of type
        /// wdbidtype added, which may be 0. Records whose search text is already listed are skipped
        /// and counted as duplicates.
        /// </summary>
        public static int ListViewSCLRulesImport(ListView lv, string swdbstamp, WDBID wdbidtype, AddRuleDelegate addrulecallback)
        {
            using (OpenFileDialog o = new OpenFileDialog())
            {
                o.Filter = "Database files (*.wdb)|*.wdb|All files (*.*)|*.*||";
                if (o.ShowDialog() != DialogResult.OK)
                    return -1;

                // quick check if chosen file is part of the program - this isn't full directory exclusion
                string s = PathHelpers.NormalizePath(".\\configv8\\");
                if (o.FileName.StartsWith(s, StringComparison.InvariantCultureIgnoreCase))
                {
                    MsgBoxHlps.MsgBoxError(IniConfig.FormStrings["common"]["errorImportFromConfigDir"].Value);
                    return -1;
                }

                WDBFile wdbfileimport = new WDBFile();
                try
                {
                    wdbfileimport.Initialize(o.FileName, WDBInitFlags.Init_ReadOnly);
                }
                catch (COMException)
                {
                    MsgBoxHlps.MsgBoxError(IniConfig.FormStrings["common"]["errorImportInvalidFile"].Value);
                    return -1;
                }

                if ((string)wdbfileimport.get_PropDat(WDBID.SCL_ARRAY_STAMP) != swdbstamp)
                {
                    MsgBoxHlps.MsgBoxError(IniConfig.FormStrings["common"]["errorImportRulesMismatch"].Value);
                    return -1;
                }

                // Existing search texts are sorted so that each incoming entry can be looked up by
                // binary search.
                List<string> alvdata = new List<string>();
                foreach (ListViewItem i in lv.Items)
                    alvdata.Add((string)((WDBRec)i.Tag).get_PropDat(WDBID.SCL_WLBL_SEARCH_TEXT));
                alvdata.Sort();

                int nAdded = 0;
                int nDuplicates = 0;
                WDBRec wdbrecimport = new WDBRec();
                try
                {
                    // If ReadFirst throws, or anything in the loop outside ReadNext throws (the
                    // callback included), the outer catch ends the import quietly with the counts
                    // reached so far.
                    wdbfileimport.ReadFirst(wdbrecimport, wdbidtype);
                    while (true)
                    {
                        string sentry = (string)wdbrecimport.get_PropDat(WDBID.SCL_WLBL_SEARCH_TEXT);
                        int i = alvdata.BinarySearch(sentry);
                        if (i < 0)
                        {
                            // Inserting at the complement keeps the list sorted, so duplicates
                            // within the imported file are caught too. With "a","c" listed, "b"
                            // gets -2, ~(-2) = 1, and goes between them, and a second "b" then
                            // finds index 1.
                            alvdata.Insert(~i, sentry);
                            // The old selection is cleared only when the first new item arrives,
                            // so an import that adds nothing leaves it alone.
                            if (nAdded == 0)
                                lv.SelectedItems.Clear();
                            ++nAdded;
                            // A fresh copy is needed because ReadNext reuses wdbrecimport for the
                            // next record.
                            WDBRecClass wdbrectmplnew = new WDBRecClass();
                            wdbrectmplnew.Copy(wdbrecimport);
                            ListViewItem lvi = addrulecallback(wdbrectmplnew);
                            lvi.Selected = true;
                        }
                        else
                        {
                            ++nDuplicates;
                        }

                        try
                        {
                            // Any exception here ends the loop and is treated as the end of the
                            // records.
                            wdbfileimport.ReadNext(wdbrecimport, wdbidtype);
                        }
                        catch
                        {
                            break;
                        }
                    }
                }
                catch
                {
                    // no records at all
                }

                wdbfileimport.Close();
                lv.Sort();
                lv.Focus();

                // The report uses the {importeditems} placeholder. The duplicates line is added
                // only when there are duplicates, after a line break if the first part is
                // non-empty, and nothing is shown when both parts are empty.
                string sreport = IniConfig.FormStrings["common"]["infoImportReport"].Value.Replace("{importeditems}", nAdded.ToString());
                if (nDuplicates > 0)
                {
                    if (!string.IsNullOrEmpty(sreport))
                        sreport += "\r\n";
                    sreport += IniConfig.FormStrings["common"]["infoImportDuplicates"].Value.Replace("{duplicates}", nDuplicates.ToString());
                }
                if (!string.IsNullOrEmpty(sreport))
                    MsgBoxHlps.MsgBoxInfo(sreport);

                return nAdded;
            }
        }

        /// <summary>
        /// When items are selected, the user is asked whether to export only those. A save path is
        /// then chosen, configv8 is refused, an existing file is deleted and a new database is
        /// created there. Each item's record is appended and the stamp is set so that import
        /// accepts the file.
        /// </summary>
        public static void ListViewSCLRulesExport(ListView lv, string swdbstamp)
        {
            bool bonlyselected = false;
            if (lv.SelectedItems.Count > 0 && MsgBoxHlps.MsgBoxQuestion(IniConfig.FormStrings["common"]["questionWLBLExport"].Value))
            {
                bonlyselected = true;
            }

            using (SaveFileDialog o = new SaveFileDialog())
            {
                o.Filter = "Database files (*.wdb)|*.wdb|All files (*.*)|*.*||";
                if (o.ShowDialog() != DialogResult.OK)
                    return;

                // quick check if chosen file is part of the program - this isn't full directory exclusion
                string s = PathHelpers.NormalizePath(".\\configv8\\");
                if (o.FileName.StartsWith(s, StringComparison.InvariantCultureIgnoreCase))
                {
                    MsgBoxHlps.MsgBoxError(IniConfig.FormStrings["common"]["errorExportToConfigDir"].Value);
                    return;
                }

                if (System.IO.File.Exists(o.FileName))
                    System.IO.File.Delete(o.FileName);

                WDBFile wdbfileexport = new WDBFile();
                try
                {
                    wdbfileexport.Initialize(o.FileName, WDBInitFlags.Init_CreateNew);
                }
                catch (COMException)
                {
                    MsgBoxHlps.MsgBoxError(IniConfig.FormStrings["common"]["errorExportError"].Value);
                    return;
                }

                int nExported = 0;
                ICollection coll = !bonlyselected ? (ICollection)lv.Items : (ICollection)lv.SelectedItems;
                foreach (ListViewItem i in coll)
                {
                    // Each item's Tag must be a WDBRec, the same cast import uses, or this throws.
                    wdbfileexport.Append((WDBRec)i.Tag);
                    ++nExported;
                }

                // The stamp is written after the records and before Close, and a file without it
                // fails import's stamp check.
                wdbfileexport.set_PropDat(WDBID.SCL_ARRAY_STAMP, swdbstamp);
                wdbfileexport.Close();
                lv.Sort();
                lv.Focus();
                // The count covers only the collection chosen above, all items or the selected
                // ones, and an empty report string shows no box.
                string sreport = IniConfig.FormStrings["common"]["infoExportReport"].Value.Replace("{exporteditems}", nExported.ToString());
                if (!string.IsNullOrEmpty(sreport))
                    MsgBoxHlps.MsgBoxInfo(sreport);
            }
        }
    }

}
