using System.Windows.Forms;

namespace WDBUIHlps.UI.Helpers {
    /// <summary>
    /// Message boxes under the program's caption.
    /// </summary>
    public static class MsgBoxHlps {
        private static string s_caption;

        /// <summary>
        /// Until a program sets it, the caption is the program's product name.
        /// </summary>
        public static string Caption {
            get { return s_caption ?? Application.ProductName; }
            set { s_caption = value; }
        }

        public static void MsgBoxError(string stext) {
            MessageBox.Show(stext, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void MsgBoxInfo(string stext) {
            MessageBox.Show(stext, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// True for Yes.
        /// </summary>
        public static bool MsgBoxQuestion(string stext) {
            return MessageBox.Show(stext, Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// True for Yes; asked with the warning icon, for a step that loses data.
        /// </summary>
        public static bool MsgBoxQuestionWarning(string stext) {
            return MessageBox.Show(stext, Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        /// <summary>
        /// Yes, No or Cancel.
        /// </summary>
        public static DialogResult MsgBoxQuestionCancel(string stext) {
            return MessageBox.Show(stext, Caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }
    }
}
