using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using WDBUIHlps.Helpers;

namespace WDBUIHlps.UI.Helpers {
    /// <summary>
    /// Keeps a form's place, size and maximized state between runs, in the current user's
    /// registry under Software\WDBUIHlps\&lt;program&gt;\FormState\&lt;form class&gt;.
    /// </summary>
    public static class FormStatePersist {
        internal static RegistryKey OpenKey(string ssubkey, bool bcreate) {
            string skey = @"Software\WDBUIHlps\" + Path.GetFileNameWithoutExtension(PathHelpers.ProgramFile(".ini")) + @"\" + ssubkey;
            return bcreate ? Registry.CurrentUser.CreateSubKey(skey) : Registry.CurrentUser.OpenSubKey(skey);
        }

        public static void SaveState(Form frm) {
            Rectangle rc = frm.WindowState == FormWindowState.Normal ? frm.Bounds : frm.RestoreBounds;
            using (RegistryKey key = OpenKey(@"FormState\" + frm.GetType().FullName, true)) {
                key.SetValue("Bounds", string.Format("{0},{1},{2},{3}", rc.X, rc.Y, rc.Width, rc.Height));
                key.SetValue("Maximized", frm.WindowState == FormWindowState.Maximized ? 1 : 0);
            }
        }

        /// <summary>
        /// False when no state was saved for this form; the form is then left as it is.
        /// </summary>
        public static bool LoadState(Form frm) {
            using (RegistryKey key = OpenKey(@"FormState\" + frm.GetType().FullName, false)) {
                if (key == null || key.GetValue("Bounds") == null) {
                    return false;
                }
                string[] parts = ((string)key.GetValue("Bounds")).Split(',');
                frm.StartPosition = FormStartPosition.Manual;
                frm.Bounds = new Rectangle(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]));
                if (Convert.ToInt32(key.GetValue("Maximized", 0)) != 0) {
                    frm.WindowState = FormWindowState.Maximized;
                }
                return true;
            }
        }
    }
}
