/*
 * Collects entries typed one per line and keeps them only if the caller's check passes every one.
 * Controls are built before their texts are looked up by name in the given strings section. OK
 * either stops at the first rejected line or stores all results and sets DialogResult.OK. Cancel
 * leaves Entries unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WDBUIHlps.Data;

namespace WDBUIHlps.UI.Helpers {
    /// <summary>
    /// Asks for several entries at once, one per line. Its strings are the given section of the
    /// program's strings file (Title, lblDescription, btnOK, btnCancel).
    /// </summary>
    public class MultipleEntryForm : Form {
        /// <summary>
        /// Checks one entry and may rewrite it to its normal form. False rejects it; the check
        /// tells the user why.
        /// </summary>
        public delegate bool CheckEntryEvent(ref string sentry);

        private IniSection m_res;
        private CheckEntryEvent m_checkentry;
        /// <summary>
        /// Starts empty, so Entries is never null, even after Cancel.
        /// </summary>
        private string[] m_entries = new string[0];

        private Label m_lblDescription;
        private TextBox m_txtEntries;
        private Button m_btnOK;
        private Button m_btnCancel;

        public MultipleEntryForm(string sressection, CheckEntryEvent checkentry) {
            InitializeComponent();
            m_checkentry = checkentry;
            m_res = IniConfig.FormStrings[sressection];
            this.Text = m_res["Title"].Value;
            ResourceHelpers.SetTextFromResource(m_res, this.Controls);
        }

        /// <summary>
        /// The entries as the check left them, in the order given; set when OK is accepted.
        /// </summary>
        public string[] Entries {
            get { return m_entries; }
        }

        /// <summary>
        /// Blank lines are passed over. The first entry that the check rejects is selected and
        /// the dialog stays open.
        /// </summary>
        private void m_btnOK_Click(object sender, EventArgs e) {
            List<string> entries = new List<string>();
            string[] lines = m_txtEntries.Lines;
            for (int ii = 0; ii < lines.Length; ii++) {
                string sentry = lines[ii].Trim();
                if (sentry.Length == 0) {
                    continue;
                }
                if (!m_checkentry(ref sentry)) {
                    // WordWrap is off, so line ii of Lines is also the display line this index
                    // counts; the untrimmed line is selected as typed.
                    m_txtEntries.Select(m_txtEntries.GetFirstCharIndexFromLine(ii), lines[ii].Length);
                    m_txtEntries.Focus();
                    return;
                }
                entries.Add(sentry);
            }
            // Example: lines "a", a blank one and " b " give Entries {a, b}, each as the check may
            // have rewritten it.
            m_entries = entries.ToArray();
            this.DialogResult = DialogResult.OK;
        }

        private void InitializeComponent() {
            this.m_lblDescription = new System.Windows.Forms.Label();
            this.m_txtEntries = new System.Windows.Forms.TextBox();
            this.m_btnOK = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_lblDescription
            // 
            this.m_lblDescription.Location = new System.Drawing.Point(12, 9);
            this.m_lblDescription.Name = "m_lblDescription";
            this.m_lblDescription.Size = new System.Drawing.Size(360, 32);
            this.m_lblDescription.TabIndex = 0;
            this.m_lblDescription.Text = "lblDescription";
            // 
            // m_txtEntries
            // 
            this.m_txtEntries.AcceptsReturn = true;
            this.m_txtEntries.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtEntries.Location = new System.Drawing.Point(12, 44);
            this.m_txtEntries.Multiline = true;
            this.m_txtEntries.Name = "m_txtEntries";
            this.m_txtEntries.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.m_txtEntries.Size = new System.Drawing.Size(360, 180);
            this.m_txtEntries.TabIndex = 1;
            this.m_txtEntries.WordWrap = false;
            // 
            // m_btnOK
            // 
            this.m_btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnOK.Location = new System.Drawing.Point(216, 232);
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.Size = new System.Drawing.Size(75, 23);
            this.m_btnOK.TabIndex = 2;
            this.m_btnOK.Text = "btnOK";
            this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Location = new System.Drawing.Point(297, 232);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
            this.m_btnCancel.TabIndex = 3;
            this.m_btnCancel.Text = "btnCancel";
            // 
            // MultipleEntryForm
            // 
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 267);
            this.Controls.Add(this.m_lblDescription);
            this.Controls.Add(this.m_txtEntries);
            this.Controls.Add(this.m_btnOK);
            this.Controls.Add(this.m_btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 200);
            this.Name = "MultipleEntryForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
