namespace WDBUIHlps
{
    partial class EmailAddressesForm
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpiar los recursos que se estén utilizando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben eliminar; false en caso contrario, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de Windows Forms

        /// <summary>
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido del método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_mainpanel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_lvitems = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.m_tbMain = new System.Windows.Forms.ToolStrip();
            this.m_toolbtnAdd = new System.Windows.Forms.ToolStripButton();
            this.m_toolbtnRemove = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_toolbtnEdit = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_toolbtnImport = new System.Windows.Forms.ToolStripButton();
            this.m_imglarge = new System.Windows.Forms.PictureBox();
            this.m_mainpanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.m_tbMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
            this.SuspendLayout();
            // 
            // m_mainpanel
            // 
            this.m_mainpanel.AutoScroll = true;
            this.m_mainpanel.Controls.Add(this.panel1);
            this.m_mainpanel.Location = new System.Drawing.Point(12, 12);
            this.m_mainpanel.Name = "m_mainpanel";
            this.m_mainpanel.Size = new System.Drawing.Size(544, 300);
            this.m_mainpanel.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.m_lvitems);
            this.panel1.Controls.Add(this.m_tbMain);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(8);
            this.panel1.Size = new System.Drawing.Size(538, 294);
            this.panel1.TabIndex = 0;
            //
            // m_lvitems
            //
            this.m_lvitems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.m_lvitems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_lvitems.FullRowSelect = true;
            this.m_lvitems.HideSelection = false;
            this.m_lvitems.Location = new System.Drawing.Point(8, 39);
            this.m_lvitems.Name = "m_lvitems";
            this.m_lvitems.Size = new System.Drawing.Size(522, 247);
            this.m_lvitems.TabIndex = 1;
            this.m_lvitems.UseCompatibleStateImageBehavior = false;
            this.m_lvitems.View = System.Windows.Forms.View.Details;
            this.m_lvitems.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.m_lvitems_AfterLabelEdit);
            this.m_lvitems.SelectedIndexChanged += new System.EventHandler(this.m_lvitems_SelectedIndexChanged);
            this.m_lvitems.DoubleClick += new System.EventHandler(this.m_lvitems_DoubleClick);
            this.m_lvitems.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_lvitems_ColumnClick);
            this.m_lvitems.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_lvitems_KeyDown);
            //
            // columnHeader1
            //
            this.columnHeader1.Width = 450;
            //
            // m_tbMain - Main ToolStrip
            //
            this.m_tbMain.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.m_tbMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_toolbtnAdd,
            this.m_toolbtnRemove,
            this.toolStripSeparator1,
            this.m_toolbtnEdit,
            this.toolStripSeparator2,
            this.m_toolbtnImport});
            this.m_tbMain.Location = new System.Drawing.Point(8, 8);
            this.m_tbMain.Name = "m_tbMain";
            this.m_tbMain.Size = new System.Drawing.Size(522, 31);
            this.m_tbMain.TabIndex = 0;
            this.m_tbMain.Text = "tbMain";
            //
            // m_toolbtnAdd
            //
            this.m_toolbtnAdd.Image = global::WDBUIHlps.Properties.Resources.new_24x24;
            this.m_toolbtnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_toolbtnAdd.Name = "m_toolbtnAdd";
            this.m_toolbtnAdd.Size = new System.Drawing.Size(96, 28);
            this.m_toolbtnAdd.Text = "toolbtnAdd";
            this.m_toolbtnAdd.Click += new System.EventHandler(this.m_toolbtnAdd_Click);
            //
            // m_toolbtnRemove
            //
            this.m_toolbtnRemove.Image = global::WDBUIHlps.Properties.Resources.remove_24x24;
            this.m_toolbtnRemove.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_toolbtnRemove.Name = "m_toolbtnRemove";
            this.m_toolbtnRemove.Size = new System.Drawing.Size(117, 28);
            this.m_toolbtnRemove.Text = "toolbtnRemove";
            this.m_toolbtnRemove.Click += new System.EventHandler(this.m_toolbtnRemove_Click);
            //
            // toolStripSeparator1
            //
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            //
            // m_toolbtnEdit
            //
            this.m_toolbtnEdit.Image = global::WDBUIHlps.Properties.Resources.edit_24x24;
            this.m_toolbtnEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_toolbtnEdit.Name = "m_toolbtnEdit";
            this.m_toolbtnEdit.Size = new System.Drawing.Size(94, 28);
            this.m_toolbtnEdit.Text = "toolbtnEdit";
            this.m_toolbtnEdit.Click += new System.EventHandler(this.m_toolbtnEdit_Click);
            //
            // toolStripSeparator2
            //
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 31);
            //
            // m_toolbtnImport
            //
            this.m_toolbtnImport.Image = global::WDBUIHlps.Properties.Resources.import_24x24;
            this.m_toolbtnImport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_toolbtnImport.Name = "m_toolbtnImport";
            this.m_toolbtnImport.Size = new System.Drawing.Size(110, 28);
            this.m_toolbtnImport.Text = "toolbtnImport";
            this.m_toolbtnImport.Click += new System.EventHandler(this.m_toolbtnImport_Click);
            //
            // m_imglarge
            //
            this.m_imglarge.Image = global::WDBUIHlps.Properties.Resources.Users_48x48;
            this.m_imglarge.Location = new System.Drawing.Point(562, 264);
            this.m_imglarge.Name = "m_imglarge";
            this.m_imglarge.Size = new System.Drawing.Size(48, 48);
            this.m_imglarge.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.m_imglarge.TabIndex = 3;
            this.m_imglarge.TabStop = false;
            //
            // EmailAddressesForm
            //
            this.ClientSize = new System.Drawing.Size(622, 402);
            this.Controls.Add(this.m_imglarge);
            this.Controls.Add(this.m_mainpanel);
            this.Name = "EmailAddressesForm";
            this.Text = "EmailAddressesForm";
            this.m_mainpanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.m_tbMain.ResumeLayout(false);
            this.m_tbMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel m_mainpanel;
        private System.Windows.Forms.PictureBox m_imglarge;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ListView m_lvitems;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ToolStrip m_tbMain;
        private System.Windows.Forms.ToolStripButton m_toolbtnEdit;
        private System.Windows.Forms.ToolStripButton m_toolbtnAdd;
        private System.Windows.Forms.ToolStripButton m_toolbtnRemove;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton m_toolbtnImport;
    }
}
