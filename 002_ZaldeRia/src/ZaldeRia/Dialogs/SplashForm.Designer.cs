namespace ZaldeRia.Dialogs
{
    partial class SplashForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (m_evtWrnOK != null)
                {
                    m_evtWrnOK.Close();
                }
                components = null;
                m_evtWrnOK = null;
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.statusText = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.warnIcon = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.warnIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(1, 185);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(100, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 0;
            // 
            // statusText
            // 
            this.statusText.BackColor = System.Drawing.Color.Transparent;
            this.statusText.Location = new System.Drawing.Point(66, 89);
            this.statusText.Name = "statusText";
            this.statusText.Size = new System.Drawing.Size(89, 12);
            this.statusText.TabIndex = 1;
            this.statusText.Text = "Status Text";
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(189, 150);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "&OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Visible = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // warnIcon
            // 
            this.warnIcon.BackColor = System.Drawing.Color.Transparent;
            this.warnIcon.Location = new System.Drawing.Point(0, 0);
            this.warnIcon.Name = "warnIcon";
            this.warnIcon.Size = new System.Drawing.Size(100, 50);
            this.warnIcon.TabIndex = 3;
            this.warnIcon.TabStop = false;
            this.warnIcon.Visible = false;
            // 
            // SplashForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Controls.Add(this.warnIcon);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.statusText);
            this.Controls.Add(this.progressBar1);
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SplashForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "IMF Tune Diagnostics";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SplashForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.warnIcon)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label statusText;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.PictureBox warnIcon;
    }
}
