namespace BackupRestore
{
    partial class RestoreOptionsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestoreOptionsForm));
            this.m_mainpanel = new System.Windows.Forms.Panel();
            this.m_chkReplicate = new System.Windows.Forms.CheckBox();
            this.m_lblWarning = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.m_imglarge = new System.Windows.Forms.PictureBox();
            this.m_mainpanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
            this.SuspendLayout();
            // 
            // m_mainpanel
            // 
            this.m_mainpanel.AutoScroll = true;
            this.m_mainpanel.Controls.Add(this.m_chkReplicate);
            this.m_mainpanel.Controls.Add(this.m_lblWarning);
            this.m_mainpanel.Controls.Add(this.pictureBox1);
            this.m_mainpanel.Location = new System.Drawing.Point(12, 12);
            this.m_mainpanel.Name = "m_mainpanel";
            this.m_mainpanel.Size = new System.Drawing.Size(544, 207);
            this.m_mainpanel.TabIndex = 0;
            // 
            // m_chkReplicate
            // 
            this.m_chkReplicate.AutoSize = true;
            this.m_chkReplicate.Location = new System.Drawing.Point(21, 25);
            this.m_chkReplicate.Name = "m_chkReplicate";
            this.m_chkReplicate.Size = new System.Drawing.Size(89, 17);
            this.m_chkReplicate.TabIndex = 6;
            this.m_chkReplicate.Text = "chkReplicate";
            this.m_chkReplicate.UseVisualStyleBackColor = true;
            // 
            // m_lblWarning
            // 
            this.m_lblWarning.Location = new System.Drawing.Point(38, 57);
            this.m_lblWarning.Name = "m_lblWarning";
            this.m_lblWarning.Size = new System.Drawing.Size(467, 68);
            this.m_lblWarning.TabIndex = 3;
            this.m_lblWarning.Text = "lblWarning";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::BackupRestore.Properties.Resources.warning_16x16;
            this.pictureBox1.Location = new System.Drawing.Point(21, 57);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(16, 16);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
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
            // RestoreOptionsForm
            // 
            this.ClientSize = new System.Drawing.Size(622, 237);
            this.Controls.Add(this.m_imglarge);
            this.Controls.Add(this.m_mainpanel);
            this.Name = "RestoreOptionsForm";
            this.Text = "RestoreOptionsForm";
            this.m_mainpanel.ResumeLayout(false);
            this.m_mainpanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel m_mainpanel;
        private System.Windows.Forms.PictureBox m_imglarge;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label m_lblWarning;
        private System.Windows.Forms.CheckBox m_chkReplicate;
    }

    partial class RestoreSelectionForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestoreSelectionForm));
            this.m_mainpanel = new System.Windows.Forms.Panel();
            this.m_lblWarning = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_chklstSelItems = new System.Windows.Forms.CheckedListBox();
            this.m_radSelect = new System.Windows.Forms.RadioButton();
            this.m_radAll = new System.Windows.Forms.RadioButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.m_imglarge = new System.Windows.Forms.PictureBox();
            this.m_mainpanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
            this.SuspendLayout();
            // 
            // m_mainpanel
            // 
            this.m_mainpanel.AutoScroll = true;
            this.m_mainpanel.Controls.Add(this.m_lblWarning);
            this.m_mainpanel.Controls.Add(this.pictureBox1);
            this.m_mainpanel.Controls.Add(this.m_chklstSelItems);
            this.m_mainpanel.Controls.Add(this.m_radSelect);
            this.m_mainpanel.Controls.Add(this.m_radAll);
            this.m_mainpanel.Location = new System.Drawing.Point(12, 12);
            this.m_mainpanel.Name = "m_mainpanel";
            this.m_mainpanel.Size = new System.Drawing.Size(544, 207);
            this.m_mainpanel.TabIndex = 0;
            // 
            // m_lblWarning
            // 
            this.m_lblWarning.AutoSize = true;
            this.m_lblWarning.Location = new System.Drawing.Point(38, 180);
            this.m_lblWarning.Name = "m_lblWarning";
            this.m_lblWarning.Size = new System.Drawing.Size(57, 13);
            this.m_lblWarning.TabIndex = 3;
            this.m_lblWarning.Text = "lblWarning";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::BackupRestore.Properties.Resources.warning_16x16;
            this.pictureBox1.Location = new System.Drawing.Point(21, 180);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(16, 16);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            // 
            // m_chklstSelItems
            // 
            this.m_chklstSelItems.CheckOnClick = true;
            this.m_chklstSelItems.FormattingEnabled = true;
            this.m_chklstSelItems.Location = new System.Drawing.Point(41, 46);
            this.m_chklstSelItems.Name = "m_chklstSelItems";
            this.m_chklstSelItems.Size = new System.Drawing.Size(449, 124);
            this.m_chklstSelItems.TabIndex = 2;
            // 
            // m_radSelect
            // 
            this.m_radSelect.AutoSize = true;
            this.m_radSelect.Location = new System.Drawing.Point(21, 26);
            this.m_radSelect.Name = "m_radSelect";
            this.m_radSelect.Size = new System.Drawing.Size(70, 17);
            this.m_radSelect.TabIndex = 1;
            this.m_radSelect.Text = "radSelect";
            this.m_radSelect.UseVisualStyleBackColor = true;
            this.m_radSelect.CheckedChanged += new System.EventHandler(this.m_radSelect_CheckedChanged);
            // 
            // m_radAll
            // 
            this.m_radAll.AutoSize = true;
            this.m_radAll.Location = new System.Drawing.Point(21, 3);
            this.m_radAll.Name = "m_radAll";
            this.m_radAll.Size = new System.Drawing.Size(51, 17);
            this.m_radAll.TabIndex = 0;
            this.m_radAll.Text = "radAll";
            this.m_radAll.UseVisualStyleBackColor = true;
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
            // RestoreSelectionForm
            // 
            this.ClientSize = new System.Drawing.Size(622, 237);
            this.Controls.Add(this.m_imglarge);
            this.Controls.Add(this.m_mainpanel);
            this.Name = "RestoreSelectionForm";
            this.Text = "RestoreSelectionForm";
            this.m_mainpanel.ResumeLayout(false);
            this.m_mainpanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel m_mainpanel;
        private System.Windows.Forms.PictureBox m_imglarge;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.CheckedListBox m_chklstSelItems;
        private System.Windows.Forms.RadioButton m_radSelect;
        private System.Windows.Forms.RadioButton m_radAll;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label m_lblWarning;
    }
    partial class RestoreChooseFileForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestoreChooseFileForm));
            this.m_mainpanel = new System.Windows.Forms.Panel();
            this.m_lblSourceFile = new System.Windows.Forms.Label();
            this.m_btnBrowse = new System.Windows.Forms.Button();
            this.m_txtSourceFile = new System.Windows.Forms.TextBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.m_imglarge = new System.Windows.Forms.PictureBox();
            this.m_mainpanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
            this.SuspendLayout();
            // 
            // m_mainpanel
            // 
            this.m_mainpanel.AutoScroll = true;
            this.m_mainpanel.Controls.Add(this.m_lblSourceFile);
            this.m_mainpanel.Controls.Add(this.m_btnBrowse);
            this.m_mainpanel.Controls.Add(this.m_txtSourceFile);
            this.m_mainpanel.Location = new System.Drawing.Point(12, 12);
            this.m_mainpanel.Name = "m_mainpanel";
            this.m_mainpanel.Size = new System.Drawing.Size(544, 207);
            this.m_mainpanel.TabIndex = 0;
            // 
            // m_lblSourceFile
            // 
            this.m_lblSourceFile.AutoSize = true;
            this.m_lblSourceFile.Location = new System.Drawing.Point(26, 28);
            this.m_lblSourceFile.Name = "m_lblSourceFile";
            this.m_lblSourceFile.Size = new System.Drawing.Size(67, 13);
            this.m_lblSourceFile.TabIndex = 2;
            this.m_lblSourceFile.Text = "lblSourceFile";
            // 
            // m_btnBrowse
            // 
            this.m_btnBrowse.Location = new System.Drawing.Point(375, 45);
            this.m_btnBrowse.Name = "m_btnBrowse";
            this.m_btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.m_btnBrowse.TabIndex = 1;
            this.m_btnBrowse.Text = "btnBrowse";
            this.m_btnBrowse.UseVisualStyleBackColor = true;
            this.m_btnBrowse.Click += new System.EventHandler(this.m_btnBrowse_Click);
            // 
            // m_txtSourceFile
            // 
            this.m_txtSourceFile.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.m_txtSourceFile.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.m_txtSourceFile.Location = new System.Drawing.Point(26, 47);
            this.m_txtSourceFile.Name = "m_txtSourceFile";
            this.m_txtSourceFile.Size = new System.Drawing.Size(343, 20);
            this.m_txtSourceFile.TabIndex = 0;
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
            // RestoreChooseFileForm
            // 
            this.ClientSize = new System.Drawing.Size(622, 237);
            this.Controls.Add(this.m_imglarge);
            this.Controls.Add(this.m_mainpanel);
            this.Name = "RestoreChooseFileForm";
            this.Text = "RestoreChooseFileForm";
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
        private System.Windows.Forms.Button m_btnBrowse;
        private System.Windows.Forms.TextBox m_txtSourceFile;
        private System.Windows.Forms.Label m_lblSourceFile;
    }
}
