using System;
using System.IO;
using System.Runtime.InteropServices;
using wdbnet20;

namespace peltatix
{
    /// <summary>
    /// Backup and restore of the configuration stores (the configv8 files below the program
    /// folder). A backup is one engine file (.ibak) holding a WDBREC_BAKSTORE_ID record per store:
    /// its IMFBackup item, its path and its bytes.
    /// </summary>
    public partial class wdbdefs
    {
        /// <summary>Progress text for the caller; the return value is ignored.</summary>
        public delegate uint BackProgress(string stext, IntPtr lParam);

        public const string BAK_FILE_EXT = ".ibak";

        private static readonly object[,] s_bakstores =
        {
            { IMFBackup.IMFBackup_Settings, CFGDAT_CFGDIRV8 + WDB_MAINCFG_FILE },
            { IMFBackup.IMFBackup_Rules, CFGDAT_LISTSDIRV8 + WDB_KEYSETS_FILE },
            { IMFBackup.IMFBackup_Rules, CFGDAT_LISTSDIRV8 + WDB_RULESTORE_FILE },
            { IMFBackup.IMFBackup_AdvRules, CFGDAT_LISTSDIRV8 + WDB_ADVRULES_FILE },
            { IMFBackup.IMFBackup_AcceptLists, CFGDAT_LISTSDIRV8 + WDB_SBJACCEPT_FILE },
            { IMFBackup.IMFBackup_AcceptLists, CFGDAT_LISTSDIRV8 + WDB_BDYACCEPT_FILE },
            { IMFBackup.IMFBackup_AcceptLists, CFGDAT_LISTSDIRV8 + WDB_BDYSBJACCEPT_FILE },
            { IMFBackup.IMFBackup_AcceptLists, CFGDAT_LISTSDIRV8 + WDB_FROMACCEPT_FILE },
            { IMFBackup.IMFBackup_AcceptLists, CFGDAT_LISTSDIRV8 + WDB_TOACCEPT_FILE },
            { IMFBackup.IMFBackup_AcceptLists, CFGDAT_LISTSDIRV8 + WDB_IPACCEPT_FILE },
            { IMFBackup.IMFBackup_AcceptLists, CFGDAT_LISTSDIRV8 + WDB_FILEACCEPT_FILE },
            { IMFBackup.IMFBackup_DenyLists, CFGDAT_LISTSDIRV8 + WDB_SBJDENY_FILE },
            { IMFBackup.IMFBackup_DenyLists, CFGDAT_LISTSDIRV8 + WDB_BDYDENY_FILE },
            { IMFBackup.IMFBackup_DenyLists, CFGDAT_LISTSDIRV8 + WDB_BDYSBJDENY_FILE },
            { IMFBackup.IMFBackup_DenyLists, CFGDAT_LISTSDIRV8 + WDB_FROMDENY_FILE },
            { IMFBackup.IMFBackup_DenyLists, CFGDAT_LISTSDIRV8 + WDB_TODENY_FILE },
            { IMFBackup.IMFBackup_DenyLists, CFGDAT_LISTSDIRV8 + WDB_IPDENY_FILE },
            { IMFBackup.IMFBackup_DenyLists, CFGDAT_LISTSDIRV8 + WDB_CHARDENY_FILE },
            { IMFBackup.IMFBackup_DenyLists, CFGDAT_LISTSDIRV8 + WDB_FILEDENY_FILE },
        };

        /// <summary>The program folder, which holds configv8\ (as wdbcompact's ModulePath).</summary>
        private static string BakStorePath(string srelpath)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                srelpath.Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Writes every configuration store that exists into a new .ibak file in the existing
        /// folder backupDir; rollbackFile gets that file's path. Returns 0 with errorMessage set on
        /// failure.
        /// </summary>
        public static uint DoBackup(string backupDir, ref string rollbackFile, ref string errorMessage, BackProgress cb, IntPtr lParam)
        {
            string sbakfile = Path.Combine(backupDir, "config-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + BAK_FILE_EXT);
            WDBFileClass bak = new WDBFileClass();
            try
            {
                cb("Backup file: " + sbakfile + "\r\n", lParam);
                bak.Initialize(sbakfile, WDBInitFlags.WDBFLAG_WRITE | WDBInitFlags.WDBFLAG_CREATE | WDBInitFlags.WDBFLAG_EXCLUSIVE);
                int nstores = 0;
                for (int i = 0; i < s_bakstores.GetLength(0); i++)
                {
                    string srel = (string)s_bakstores[i, 1];
                    string spath = BakStorePath(srel);
                    if (!File.Exists(spath))
                    {
                        cb(srel + ": not found, skipped\r\n", lParam);
                        continue;
                    }
                    byte[] data;
                    using (FileStream fs = new FileStream(spath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        data = new byte[fs.Length];
                        int nread = 0;
                        while (nread < data.Length)
                            nread += fs.Read(data, nread, data.Length - nread);
                    }
                    WDBRecClass rec = new WDBRecClass();
                    rec.SetType(WDBID.WDBREC_BAKSTORE_ID);
                    rec.set_PropDat(WDBID.WDBFLD_BAKSTORE_ITEM_ID, (int)s_bakstores[i, 0]);
                    rec.set_PropDat(WDBID.WDBFLD_BAKSTORE_PATH_ID, srel);
                    rec.set_PropDat(WDBID.WDBFLD_BAKSTORE_DATA_ID, Convert.ToBase64String(data));
                    bak.Append(rec);
                    nstores++;
                    cb(srel + ": " + data.Length + " bytes\r\n", lParam);
                }
                bak.Commit(true);
                bak.Close();
                rollbackFile = sbakfile;
                cb("Backup completed: " + nstores + " stores.\r\n", lParam);
                return 1;
            }
            catch (Exception ex)
            {
                bak.Close();
                errorMessage = "Backup failed: " + ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Puts back from the .ibak file every store of the items chosen (IMFBackup bits). With
        /// replicate set, a store of a chosen item that the backup does not hold is removed too, so
        /// that those items are an exact copy of the backup. Returns 0 with errorMessage set on
        /// failure, such as a file that is no backup.
        /// </summary>
        public static uint DoRestore(string file, int items, uint replicate, ref string errorMessage, BackProgress cb, IntPtr lParam)
        {
            WDBFileClass bak = new WDBFileClass();
            try
            {
                WDBRecClass rec = new WDBRecClass();
                try
                {
                    bak.Initialize(file, WDBInitFlags.WDBFLAG_READ);
                    bak.ReadFirst(rec, WDBID.WDBREC_BAKSTORE_ID, 0);
                }
                catch (COMException ex)
                {
                    bak.Close();
                    errorMessage = "Not a backup file: " + file + "\r\n" + ex.Message;
                    return 0;
                }
                cb("Restoring from " + file + "\r\n", lParam);
                System.Collections.Generic.List<string> restored = new System.Collections.Generic.List<string>();
                while (true)
                {
                    string srel = (string)rec.get_PropDat(WDBID.WDBFLD_BAKSTORE_PATH_ID);
                    if (((int)rec.get_PropDat(WDBID.WDBFLD_BAKSTORE_ITEM_ID) & items) != 0)
                    {
                        byte[] data = Convert.FromBase64String((string)rec.get_PropDat(WDBID.WDBFLD_BAKSTORE_DATA_ID));
                        string spath = BakStorePath(srel);
                        Directory.CreateDirectory(Path.GetDirectoryName(spath));
                        // The engine's exclusive lock fails while the console or the engine holds the
                        // store; the store is not read, so a damaged one is replaced.
                        int fd = WDBFileClass.LockFile(spath, true);
                        try
                        {
                            File.WriteAllBytes(spath, data);
                        }
                        finally
                        {
                            WDBFileClass.UnlockFile(fd);
                        }
                        restored.Add(srel);
                        cb(srel + ": restored, " + data.Length + " bytes\r\n", lParam);
                    }
                    try
                    {
                        bak.ReadNext(rec, WDBID.WDBREC_BAKSTORE_ID);
                    }
                    catch (COMException)
                    {
                        break;
                    }
                }
                bak.Close();
                if (replicate != 0)
                {
                    for (int i = 0; i < s_bakstores.GetLength(0); i++)
                    {
                        string srel = (string)s_bakstores[i, 1];
                        string spath = BakStorePath(srel);
                        if (((int)s_bakstores[i, 0] & items) != 0 && !restored.Contains(srel) && File.Exists(spath))
                        {
                            File.Delete(spath);
                            cb(srel + ": not in the backup, removed\r\n", lParam);
                        }
                    }
                }
                cb("Restore completed: " + restored.Count + " stores.\r\n", lParam);
                return 1;
            }
            catch (Exception ex)
            {
                bak.Close();
                errorMessage = "Restore failed: " + ex.Message;
                return 0;
            }
        }
    }
}
