using System.Windows.Forms;
using WDBUIHlps.Data;

namespace WDBUIHlps.UI.Helpers {
    public static class ResourceHelpers {
        /// <summary>
        /// Sets each control's text from the key that is its name without the "m_" prefix
        /// (m_btnNext reads "btnNext"), through child controls and tool strip items too. A control
        /// whose key the section lacks keeps its text.
        /// </summary>
        public static void SetTextFromResource(IniSection res, Control.ControlCollection ctrls) {
            foreach (Control ctrl in ctrls) {
                SetText(res, ctrl.Name, ctrl);
                if (ctrl is ToolStrip) {
                    foreach (ToolStripItem item in ((ToolStrip)ctrl).Items) {
                        SetText(res, item.Name, item);
                    }
                }
                SetTextFromResource(res, ctrl.Controls);
            }
        }

        private static void SetText(IniSection res, string sname, object ctrl) {
            if (string.IsNullOrEmpty(sname)) {
                return;
            }
            if (sname.StartsWith("m_")) {
                sname = sname.Substring(2);
            }
            IniValue val = res[sname];
            if (val == null) {
                return;
            }
            if (ctrl is Control) {
                ((Control)ctrl).Text = val.Value;
            }
            else {
                ((ToolStripItem)ctrl).Text = val.Value;
            }
        }
    }
}
