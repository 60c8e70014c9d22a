using System.Net;
using System.Windows.Forms;

namespace WDBUIHlps.Controls {
    /// <summary>
    /// Makes a text box take an IPv4 address in dotted form: only digits and dots can be typed.
    /// </summary>
    public class IPTextBoxHandler {
        private TextBox m_textbox;

        public IPTextBoxHandler(TextBox textbox) {
            m_textbox = textbox;
            m_textbox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
        }

        /// <summary>
        /// The address shown, or null unless the text is four numbers of 0..255 joined by dots.
        /// </summary>
        public IPAddress IP {
            get {
                string[] parts = m_textbox.Text.Trim().Split('.');
                if (parts.Length != 4) {
                    return null;
                }
                byte[] bytes = new byte[4];
                for (int ii = 0; ii < 4; ii++) {
                    if (parts[ii].Length == 0 || parts[ii].Length > 3 || !byte.TryParse(parts[ii], out bytes[ii])) {
                        return null;
                    }
                    foreach (char c in parts[ii]) {
                        if (c < '0' || c > '9') {
                            return null;
                        }
                    }
                }
                return new IPAddress(bytes);
            }
        }

        private void TextBox_KeyPress(object sender, KeyPressEventArgs e) {
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != '.' && !char.IsControl(e.KeyChar)) {
                e.Handled = true;
            }
        }
    }
}
