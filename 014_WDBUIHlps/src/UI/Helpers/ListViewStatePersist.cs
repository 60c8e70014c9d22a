using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WDBUIHlps.UI.Helpers {
    /// <summary>
    /// Keeps a list view's column widths between runs. The owner names the place: a string is
    /// used as it is, any other owner (a page) by its class name.
    /// </summary>
    public static class ListViewStatePersist {
        private static string KeyName(object owner, ListView lv) {
            string sowner = owner as string ?? owner.GetType().FullName;
            return @"ListViewState\" + sowner + @"\" + lv.Name;
        }

        public static void SaveState(object owner, ListView lv) {
            string[] widths = new string[lv.Columns.Count];
            for (int ii = 0; ii < widths.Length; ii++) {
                widths[ii] = lv.Columns[ii].Width.ToString();
            }
            using (RegistryKey key = FormStatePersist.OpenKey(KeyName(owner, lv), true)) {
                key.SetValue("Columns", string.Join(",", widths));
            }
        }

        /// <summary>
        /// Widths saved for another number of columns are not used.
        /// </summary>
        public static void LoadState(object owner, ListView lv) {
            using (RegistryKey key = FormStatePersist.OpenKey(KeyName(owner, lv), false)) {
                if (key == null || key.GetValue("Columns") == null) {
                    return;
                }
                string[] widths = ((string)key.GetValue("Columns")).Split(',');
                if (widths.Length != lv.Columns.Count) {
                    return;
                }
                for (int ii = 0; ii < widths.Length; ii++) {
                    lv.Columns[ii].Width = int.Parse(widths[ii]);
                }
            }
        }
    }
}
