using System;
using System.Windows.Forms;

namespace WDBUIHlps.Controls {
    /// <summary>
    /// Makes a text box take a whole number between Minimum and Maximum: only digits can be
    /// typed, and on leaving the box its text is brought into the range.
    /// </summary>
    public class NumericTextBoxHandler {
        private TextBox m_textbox;
        private int m_minimum = 0;
        private int m_maximum = int.MaxValue;

        public NumericTextBoxHandler(TextBox textbox) {
            m_textbox = textbox;
            m_textbox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
            m_textbox.Leave += new EventHandler(TextBox_Leave);
        }

        /// <summary>
        /// A value already shown that falls outside the new range is brought into it.
        /// </summary>
        public int Minimum {
            get { return m_minimum; }
            set {
                m_minimum = value;
                if (m_textbox.Text.Length > 0) {
                    Value = Value;
                }
            }
        }

        public int Maximum {
            get { return m_maximum; }
            set {
                m_maximum = value;
                if (m_textbox.Text.Length > 0) {
                    Value = Value;
                }
            }
        }

        /// <summary>
        /// The number shown, held to Minimum..Maximum; an empty or unreadable text reads as
        /// Minimum.
        /// </summary>
        public int Value {
            get {
                long lval;
                if (!long.TryParse(m_textbox.Text.Trim(), out lval)) {
                    return m_minimum;
                }
                return (int)Math.Max(m_minimum, Math.Min(m_maximum, lval));
            }
            set {
                m_textbox.Text = Math.Max(m_minimum, Math.Min(m_maximum, value)).ToString();
            }
        }

        private void TextBox_KeyPress(object sender, KeyPressEventArgs e) {
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar)) {
                e.Handled = true;
            }
        }

        private void TextBox_Leave(object sender, EventArgs e) {
            Value = Value;
        }
    }
}
