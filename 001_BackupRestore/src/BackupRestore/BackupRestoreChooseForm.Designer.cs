namespace BackupRestore {
    partial class BackupRestoreChooseForm {
        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupRestoreChooseForm));
            this.m_mainpanel = new System.Windows.Forms.Panel();
            this.m_radRestore = new System.Windows.Forms.RadioButton();
            this.m_radBackup = new System.Windows.Forms.RadioButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.m_imglarge = new System.Windows.Forms.PictureBox();
            this.m_mainpanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
            this.SuspendLayout();
            // 
            // m_mainpanel
            // 
            this.m_mainpanel.AutoScroll = true;
            this.m_mainpanel.Controls.Add(this.m_radRestore);
            this.m_mainpanel.Controls.Add(this.m_radBackup);
            this.m_mainpanel.Location = new System.Drawing.Point(12, 12);
            this.m_mainpanel.Name = "m_mainpanel";
            this.m_mainpanel.Size = new System.Drawing.Size(544, 207);
            this.m_mainpanel.TabIndex = 0;
            // 
            // m_radRestore
            // 
            this.m_radRestore.AutoSize = true;
            this.m_radRestore.Location = new System.Drawing.Point(21, 82);
            this.m_radRestore.Name = "m_radRestore";
            this.m_radRestore.Size = new System.Drawing.Size(77, 17);
            this.m_radRestore.TabIndex = 1;
            this.m_radRestore.TabStop = true;
            this.m_radRestore.Text = "radRestore";
            this.m_radRestore.UseVisualStyleBackColor = true;
            // 
            // m_radBackup
            // 
            this.m_radBackup.AutoSize = true;
            this.m_radBackup.Location = new System.Drawing.Point(21, 41);
            this.m_radBackup.Name = "m_radBackup";
            this.m_radBackup.Size = new System.Drawing.Size(77, 17);
            this.m_radBackup.TabIndex = 0;
            this.m_radBackup.TabStop = true;
            this.m_radBackup.Text = "radBackup";
            this.m_radBackup.UseVisualStyleBackColor = true;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "file_attachment_16x16.png");
            // 
            // m_imglarge
            // 
            this.m_imglarge.Image = global::BackupRestore.Properties.Resources.IMFTuneBackupRestore_48x48;
            this.m_imglarge.Location = new System.Drawing.Point(562, 171);
            this.m_imglarge.Name = "m_imglarge";
            this.m_imglarge.Size = new System.Drawing.Size(48, 48);
            this.m_imglarge.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.m_imglarge.TabIndex = 3;
            this.m_imglarge.TabStop = false;
            // 
            // BackupRestoreChooseForm
            // 
            this.ClientSize = new System.Drawing.Size(622, 237);
            this.Controls.Add(this.m_imglarge);
            this.Controls.Add(this.m_mainpanel);
            this.Name = "BackupRestoreChooseForm";
            this.Text = "BackupRestoreChooseForm";
            this.m_mainpanel.ResumeLayout(false);
            this.m_mainpanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel m_mainpanel;
        private System.Windows.Forms.PictureBox m_imglarge;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.RadioButton m_radRestore;
        private System.Windows.Forms.RadioButton m_radBackup;
    }
}
