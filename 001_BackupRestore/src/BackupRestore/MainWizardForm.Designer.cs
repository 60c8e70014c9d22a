namespace BackupRestore {
    partial class MainWizardForm {
        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnFinish = new System.Windows.Forms.Button();
            this.m_btnNext = new System.Windows.Forms.Button();
            this.m_lblTitle = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_iconPage = new System.Windows.Forms.PictureBox();
            this.m_lblDescription = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.m_panelPageContainer = new System.Windows.Forms.Panel();
            this.m_btnBack = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_iconPage)).BeginInit();
            this.SuspendLayout();
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Location = new System.Drawing.Point(456, 279);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
            this.m_btnCancel.TabIndex = 7;
            this.m_btnCancel.Text = "btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_btnFinish
            // 
            this.m_btnFinish.Location = new System.Drawing.Point(375, 279);
            this.m_btnFinish.Name = "m_btnFinish";
            this.m_btnFinish.Size = new System.Drawing.Size(75, 23);
            this.m_btnFinish.TabIndex = 6;
            this.m_btnFinish.Text = "btnFinish";
            this.m_btnFinish.UseVisualStyleBackColor = true;
            this.m_btnFinish.Click += new System.EventHandler(this.m_btnFinish_Click);
            // 
            // m_btnNext
            // 
            this.m_btnNext.Location = new System.Drawing.Point(294, 279);
            this.m_btnNext.Name = "m_btnNext";
            this.m_btnNext.Size = new System.Drawing.Size(75, 23);
            this.m_btnNext.TabIndex = 5;
            this.m_btnNext.Text = "btnNext";
            this.m_btnNext.UseVisualStyleBackColor = true;
            this.m_btnNext.Click += new System.EventHandler(this.m_btnNext_Click);
            // 
            // m_lblTitle
            // 
            this.m_lblTitle.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.m_lblTitle.Location = new System.Drawing.Point(12, 0);
            this.m_lblTitle.Name = "m_lblTitle";
            this.m_lblTitle.Size = new System.Drawing.Size(466, 32);
            this.m_lblTitle.TabIndex = 0;
            this.m_lblTitle.Text = "lblTitle";
            this.m_lblTitle.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.m_iconPage);
            this.panel1.Controls.Add(this.m_lblDescription);
            this.panel1.Controls.Add(this.m_lblTitle);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(544, 62);
            this.panel1.TabIndex = 0;
            // 
            // m_iconPage
            // 
            this.m_iconPage.Location = new System.Drawing.Point(484, 7);
            this.m_iconPage.Name = "m_iconPage";
            this.m_iconPage.Size = new System.Drawing.Size(48, 48);
            this.m_iconPage.TabIndex = 4;
            this.m_iconPage.TabStop = false;
            // 
            // m_lblDescription
            // 
            this.m_lblDescription.Location = new System.Drawing.Point(32, 32);
            this.m_lblDescription.Name = "m_lblDescription";
            this.m_lblDescription.Size = new System.Drawing.Size(446, 23);
            this.m_lblDescription.TabIndex = 1;
            this.m_lblDescription.Text = "lblDescription";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 62);
            this.panel2.Margin = new System.Windows.Forms.Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(544, 4);
            this.panel2.TabIndex = 1;
            // 
            // m_panelPageContainer
            // 
            this.m_panelPageContainer.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_panelPageContainer.Location = new System.Drawing.Point(0, 66);
            this.m_panelPageContainer.Margin = new System.Windows.Forms.Padding(0);
            this.m_panelPageContainer.Name = "m_panelPageContainer";
            this.m_panelPageContainer.Size = new System.Drawing.Size(544, 207);
            this.m_panelPageContainer.TabIndex = 2;
            // 
            // m_btnBack
            // 
            this.m_btnBack.Location = new System.Drawing.Point(213, 279);
            this.m_btnBack.Name = "m_btnBack";
            this.m_btnBack.Size = new System.Drawing.Size(75, 23);
            this.m_btnBack.TabIndex = 4;
            this.m_btnBack.Text = "btnBack";
            this.m_btnBack.UseVisualStyleBackColor = true;
            this.m_btnBack.Click += new System.EventHandler(this.m_btnBack_Click);
            // 
            // MainWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(544, 314);
            this.Controls.Add(this.m_panelPageContainer);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.m_btnBack);
            this.Controls.Add(this.m_btnNext);
            this.Controls.Add(this.m_btnFinish);
            this.Controls.Add(this.m_btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "MainWizardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MainWizardForm";
            this.Load += new System.EventHandler(this.MainWizardForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainWizardForm_FormClosing);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_iconPage)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button m_btnCancel;
        private System.Windows.Forms.Button m_btnFinish;
        private System.Windows.Forms.Button m_btnNext;
        private System.Windows.Forms.Label m_lblTitle;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label m_lblDescription;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel m_panelPageContainer;
        private System.Windows.Forms.PictureBox m_iconPage;
        private System.Windows.Forms.Button m_btnBack;
    }
}
