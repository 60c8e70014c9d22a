/*
 * A dialog that collects a list of email addresses or domains. Text typed in the edit box goes
 * through the validator in ClickListItemData, which can rewrite it. On success the text is
 * inserted at the top of the list. Remove or the Delete key drops the selected entry. The
 * AddressDomainsList setter can preload entries before the dialog is shown, and OK copies the
 * list's phrases into an array that the same property's getter returns.
 */
#region ================== NAMESPACES

using System;
using System.Windows.Forms;

using ZaldeRia.Controls;
using WDBUIHlps.UI.Helpers;

#endregion

namespace ZaldeRia.RulesWizard
{
    public class EmailDomainsForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox EmailDomainsEdit;
        private System.Windows.Forms.Label EmailDomainsEditLabel;
        private System.Windows.Forms.ListBox EmailDomainsList;
        private System.Windows.Forms.Label EmailDomainsListLabel;
        private System.Windows.Forms.Button AddBtn;
        private System.Windows.Forms.Button RemoveBtn;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.Button OKBtn;
        private System.ComponentModel.Container components = null;

        public EmailDomainsForm(ClickListItemData clid)
        {
            m_clid = clid;

            InitializeComponent();

            // This needs both m_clid and the text box created by InitializeComponent, so it must
            // stay after that call.
            EmailDomainsEdit.MaxLength = m_clid.TextMaxLen;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.EmailDomainsEdit = new System.Windows.Forms.TextBox();
            this.EmailDomainsEditLabel = new System.Windows.Forms.Label();
            this.AddBtn = new System.Windows.Forms.Button();
            this.EmailDomainsList = new System.Windows.Forms.ListBox();
            this.EmailDomainsListLabel = new System.Windows.Forms.Label();
            this.RemoveBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.OKBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // EmailDomainsEdit
            // 
            this.EmailDomainsEdit.Location = new System.Drawing.Point(16, 32);
            this.EmailDomainsEdit.Name = "EmailDomainsEdit";
            this.EmailDomainsEdit.Size = new System.Drawing.Size(288, 21);
            this.EmailDomainsEdit.TabIndex = 1;
            this.EmailDomainsEdit.Text = "";
            // 
            // EmailDomainsEditLabel
            // 
            this.EmailDomainsEditLabel.Location = new System.Drawing.Point(16, 16);
            this.EmailDomainsEditLabel.Name = "EmailDomainsEditLabel";
            this.EmailDomainsEditLabel.Size = new System.Drawing.Size(280, 14);
            this.EmailDomainsEditLabel.TabIndex = 0;
            this.EmailDomainsEditLabel.Text = "Specify &address or domain:";
            // 
            // AddBtn
            // 
            this.AddBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.AddBtn.Location = new System.Drawing.Point(312, 32);
            this.AddBtn.Name = "AddBtn";
            this.AddBtn.Size = new System.Drawing.Size(90, 24);
            this.AddBtn.TabIndex = 2;
            this.AddBtn.Text = "&Add";
            this.AddBtn.Click += new System.EventHandler(this.AddBtn_Click);
            // 
            // EmailDomainsList
            // 
            this.EmailDomainsList.ItemHeight = 14;
            this.EmailDomainsList.Location = new System.Drawing.Point(16, 72);
            this.EmailDomainsList.Name = "EmailDomainsList";
            this.EmailDomainsList.Size = new System.Drawing.Size(288, 88);
            this.EmailDomainsList.TabIndex = 4;
            this.EmailDomainsList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.EmailDomainsList_KeyDown);
            // 
            // EmailDomainsListLabel
            // 
            this.EmailDomainsListLabel.Location = new System.Drawing.Point(16, 56);
            this.EmailDomainsListLabel.Name = "EmailDomainsListLabel";
            this.EmailDomainsListLabel.Size = new System.Drawing.Size(280, 14);
            this.EmailDomainsListLabel.TabIndex = 3;
            this.EmailDomainsListLabel.Text = "Address/Domain &list:";
            // 
            // RemoveBtn
            // 
            this.RemoveBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.RemoveBtn.Location = new System.Drawing.Point(312, 88);
            this.RemoveBtn.Name = "RemoveBtn";
            this.RemoveBtn.Size = new System.Drawing.Size(90, 24);
            this.RemoveBtn.TabIndex = 5;
            this.RemoveBtn.Text = "&Remove";
            this.RemoveBtn.Click += new System.EventHandler(this.RemoveBtn_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.CancelBtn.Location = new System.Drawing.Point(312, 168);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(90, 24);
            this.CancelBtn.TabIndex = 7;
            this.CancelBtn.Text = "&Cancel";
            // 
            // OKBtn
            // 
            this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.OKBtn.Location = new System.Drawing.Point(216, 168);
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.Size = new System.Drawing.Size(90, 24);
            this.OKBtn.TabIndex = 6;
            this.OKBtn.Text = "&OK";
            this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
            // 
            // EmailDomainsForm
            // 
            this.AcceptButton = this.OKBtn;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(418, 204);
            this.Controls.Add(this.EmailDomainsList);
            this.Controls.Add(this.AddBtn);
            this.Controls.Add(this.EmailDomainsEditLabel);
            this.Controls.Add(this.EmailDomainsEdit);
            this.Controls.Add(this.EmailDomainsListLabel);
            this.Controls.Add(this.RemoveBtn);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OKBtn);
            this.Font = new System.Drawing.Font("Arial", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EmailDomainsForm";
            this.ShowInTaskbar = false;
            this.Text = "Addresses or Domains";
            this.Load += new System.EventHandler(this.EmailDomainsForm_Load);
            this.ResumeLayout(false);
        }
        #endregion

        #region ================== EVENT HANDLERS
        private void EmailDomainsForm_Load(object sender, System.EventArgs e)
        {
            this.CenterToParent();
        }
        private void AddBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                bool fvalidation;

                // The validator's returned text replaces the edit box content even when validation
                // fails. On failure nothing is added, and the finally block still returns focus to
                // the edit box.
                EmailDomainsEdit.Text = m_clid.Validate(EmailDomainsEdit.Text, out fvalidation);
                if (fvalidation == false) return;

                // Inserting at index 0 puts the newest entry first. Duplicates are not checked
                // here.
                EmailDomainsList.Items.Insert(0, new PhraseEntry(EmailDomainsEdit.Text.Trim()));
                EmailDomainsEdit.Text = string.Empty;
            }
            finally
            {
                EmailDomainsEdit.Focus();
            }
        }
        private void RemoveBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                int SelInd = EmailDomainsList.SelectedIndex;
                if (SelInd >= 0)
                {
                    EmailDomainsList.Items.RemoveAt(SelInd);
                    // Cnt is the last valid index after removal. For example, removing index 2
                    // from three items leaves Cnt 1, so SelInd clamps to 1 and the new last item
                    // is selected. An emptied list gives Cnt -1, and no selection is set.
                    int Cnt = EmailDomainsList.Items.Count - 1;
                    if (Cnt >= 0)
                    {
                        if (SelInd > Cnt) SelInd = Cnt;
                        EmailDomainsList.SelectedIndex = SelInd;
                    }
                }
            }
            finally
            {
                EmailDomainsList.Focus();
            }
        }
        private void EmailDomainsList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Reuses the Remove logic. Setting Handled stops further processing of the key.
                RemoveBtn_Click(sender, e);
                e.Handled = true;
            }
        }
        private void OKBtn_Click(object sender, System.EventArgs e)
        {
            // Because OK is the AcceptButton, pressing Enter while typing in the edit box adds the
            // pending text instead of closing the dialog.
            if (EmailDomainsEdit.Focused && EmailDomainsEdit.Text.Trim() != string.Empty)
            {
                AddBtn_Click(sender, e);
                return;
            }
            if (EmailDomainsList.Items.Count <= 0)
            {
                MsgBoxHlps.MsgBoxError("Please add some addresses/domains into list");
                return;
            }

            // The array keeps the list's display order, with the most recently added entry first.
            m_addrdomainslist = new string[EmailDomainsList.Items.Count];
            for (int i = 0; i < EmailDomainsList.Items.Count; i++)
                m_addrdomainslist[i] = ((PhraseEntry)EmailDomainsList.Items[i]).Phrase;

            DialogResult = DialogResult.OK;
            if (Modal) Hide();
            else Close();
        }
        #endregion

        #region ================== DATA PROPERTIES
        private ClickListItemData m_clid;
        private string[] m_addrdomainslist;
        /// <summary>
        /// The getter returns null until OK has succeeded at least once.
        /// </summary>
        public string[] AddressDomainsList
        {
            get
            {
                return m_addrdomainslist;
            }
            set
            {
                // A null value is ignored. Entries are inserted at index 0 from last to first, so
                // they keep the array's order ahead of any existing items. For example, {"a","b"}
                // inserts "b", then "a", and the list reads a, b.
                if (value == null) return;
                for (int i = value.Length - 1; i >= 0; i--)
                    EmailDomainsList.Items.Insert(0, new PhraseEntry(value[i]));
            }
        }
        #endregion
    }
}
