using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace WDBUIHlps.UI.Helpers {
    public static class ListViewHelpers {
        /// <summary>
        /// Writes one line per item, its columns separated by tabs: all items, or only the
        /// selected ones. A file that cannot be created is reported.
        /// </summary>
        public static void ExportItemsToFile(string sfilepath, ListView lv, bool bselectedonly = false) {
            StreamWriter sw;
            try {
                sw = new StreamWriter(sfilepath);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) {
                MsgBoxHlps.MsgBoxError(Data.IniConfig.FormStrings["common"]["errorExportError"].Value);
                return;
            }
            using (sw) {
                IEnumerable items = bselectedonly ? (IEnumerable)lv.SelectedItems : lv.Items;
                foreach (ListViewItem lvi in items) {
                    string[] cols = new string[lvi.SubItems.Count];
                    for (int ii = 0; ii < cols.Length; ii++) {
                        cols[ii] = lvi.SubItems[ii].Text;
                    }
                    sw.WriteLine(string.Join("\t", cols));
                }
            }
        }
    }
}
