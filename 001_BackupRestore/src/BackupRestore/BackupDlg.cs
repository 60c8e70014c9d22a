namespace BackupRestore
{
    /// <summary>
    /// The wizard's mode values: g_backupmode holds 1 for a backup (Export), 0 for a restore.
    /// </summary>
    public class BackupDlg
    {
        public enum BackupModeEnum
        {
            Import = 0,
            Export = 1,
        }
    }
}
