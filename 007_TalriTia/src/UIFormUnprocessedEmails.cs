/*
 * A settings page for the main configuration that shows two checkboxes inside a panel, which a
 * host can take through MainPanel. OnActivate loads two boolean properties from DBMan.MainCfg into
 * the checkboxes. OnDeactivate writes the checkbox states back. Any toggle calls
 * MainForm.Modified(). Title and Description come from a lazily cached string section.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WDBUIHlps;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

using wdbnet20;
using peltatix;
using configtypes;

namespace TalriTia
{
 public partial class UIFormUnprocessedEmails : System.Windows.Forms.Form, IUIForm
 {
  private System.Windows.Forms.PictureBox m_imglarge;
  private System.Windows.Forms.Panel m_mainpanel;
  private System.Windows.Forms.CheckBox m_chkAuthenticated;
  private System.Windows.Forms.CheckBox m_chkUnauthenticated;
  private System.Windows.Forms.Label m_lblInfo;
  private System.Windows.Forms.PictureBox pictureBox1;
  /// <summary>
  /// Required designer variable.
  /// </summary>
  private System.ComponentModel.Container components = null;
  
  /// <summary>
  /// Key into IniConfig.FormStrings; it is set in the constructor so it is ready before Res is
  /// first read.
  /// </summary>
  private string     m_sresname; 
  private IniSection m_res;

   public UIFormUnprocessedEmails()
    {
     m_sresname = "UIFormUnprocessedEmails";
     InitializeComponent();
    }

 protected override void Dispose( bool disposing )
  {
   if ( disposing )
   {
     if (components != null) 
     {
      components.Dispose();
     }
   }
   base.Dispose( disposing );
  }



  #region Windows Form Designer generated code
  private void InitializeComponent() {
   System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UIFormUnprocessedEmails));
   this.m_imglarge = new System.Windows.Forms.PictureBox();
   this.m_mainpanel = new System.Windows.Forms.Panel();
   this.pictureBox1 = new System.Windows.Forms.PictureBox();
   this.m_chkUnauthenticated = new System.Windows.Forms.CheckBox();
   this.m_lblInfo = new System.Windows.Forms.Label();
   this.m_chkAuthenticated = new System.Windows.Forms.CheckBox();
   this.m_mainpanel.SuspendLayout();
   this.SuspendLayout();
   // 
   // m_imglarge
   // 
   this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
   this.m_imglarge.Image = ((System.Drawing.Image)(resources.GetObject("m_imglarge.Image")));
   this.m_imglarge.Location = new System.Drawing.Point(24, 296);
   this.m_imglarge.Name = "m_imglarge";
   this.m_imglarge.Size = new System.Drawing.Size(50, 50);
   this.m_imglarge.TabIndex = 2;
   this.m_imglarge.TabStop = false;
   // 
   // m_mainpanel
   // 
   this.m_mainpanel.Controls.Add(this.pictureBox1);
   this.m_mainpanel.Controls.Add(this.m_chkUnauthenticated);
   this.m_mainpanel.Controls.Add(this.m_lblInfo);
   this.m_mainpanel.Controls.Add(this.m_chkAuthenticated);
   this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
   this.m_mainpanel.Name = "m_mainpanel";
   this.m_mainpanel.Size = new System.Drawing.Size(456, 272);
   this.m_mainpanel.TabIndex = 1;
   // 
   // pictureBox1
   // 
   this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
   this.pictureBox1.Location = new System.Drawing.Point(16, 16);
   this.pictureBox1.Name = "pictureBox1";
   this.pictureBox1.Size = new System.Drawing.Size(32, 32);
   this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
   this.pictureBox1.TabIndex = 13;
   this.pictureBox1.TabStop = false;
   // 
   // m_chkUnauthenticated
   // 
   this.m_chkUnauthenticated.Location = new System.Drawing.Point(56, 80);
   this.m_chkUnauthenticated.Name = "m_chkUnauthenticated";
   this.m_chkUnauthenticated.Size = new System.Drawing.Size(376, 32);
   this.m_chkUnauthenticated.TabIndex = 12;
   this.m_chkUnauthenticated.Text = "chkUnauthenticated";
   this.m_chkUnauthenticated.CheckedChanged += new System.EventHandler(this.m_chkUnauthenticated_CheckedChanged);
   // 
   // m_lblInfo
   // 
   this.m_lblInfo.Location = new System.Drawing.Point(56, 16);
   this.m_lblInfo.Name = "m_lblInfo";
   this.m_lblInfo.Size = new System.Drawing.Size(376, 56);
   this.m_lblInfo.TabIndex = 10;
   this.m_lblInfo.Text = "lblInfo";
   // 
   // m_chkAuthenticated
   // 
   this.m_chkAuthenticated.Location = new System.Drawing.Point(56, 128);
   this.m_chkAuthenticated.Name = "m_chkAuthenticated";
   this.m_chkAuthenticated.Size = new System.Drawing.Size(376, 32);
   this.m_chkAuthenticated.TabIndex = 6;
   this.m_chkAuthenticated.Text = "chkAuthenticated";
   this.m_chkAuthenticated.CheckedChanged += new System.EventHandler(this.m_chkAuthenticated_CheckedChanged);
   // 
   // UIFormUnprocessedEmails
   // 
   this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
   this.ClientSize = new System.Drawing.Size(528, 375);
   this.Controls.Add(this.m_imglarge);
   this.Controls.Add(this.m_mainpanel);
   this.Name = "UIFormUnprocessedEmails";
   this.Text = "UIFormUnprocessedEmails";
   this.m_mainpanel.ResumeLayout(false);
   this.ResumeLayout(false);
  }
  #endregion



  public IniSection Res
  {
   get 
   { 
    // The section is looked up on first use and cached; a null result is looked up again on the
    // next read.
    if (m_res == null) 
     m_res = IniConfig.FormStrings[m_sresname]; 
    return m_res; 
   }
  }
	
  public string Title { get { return Res["Title"].Value; } }
  public string Description { get { return Res["Description"].Value; } }
  public System.Drawing.Image LargeImage {get {return m_imglarge.Image;} }
  public Control MainPanel { get { return m_mainpanel; } }

  public bool OnActivate()
  {
   // The bool casts throw if the stored value is not a bool. A change to Checked here raises
   // CheckedChanged, which calls MainForm.Modified().
   m_chkUnauthenticated.Checked = (bool)DBMan.MainCfg[MainCfgID].get_PropDat(MainCfgWrapper.ProxyAllowUnathenticatedSenders);
   m_chkAuthenticated.Checked = (bool)DBMan.MainCfg[MainCfgID].get_PropDat(MainCfgWrapper.ProxyAllowAuthenticated);
   return true;
  }

  public bool OnDeactivate()
  {
   // Both values are written back on every deactivation, even if the checkboxes were never
   // changed.
   DBMan.MainCfg[MainCfgID].set_PropDat(MainCfgWrapper.ProxyAllowUnathenticatedSenders, m_chkUnauthenticated.Checked);
   DBMan.MainCfg[MainCfgID].set_PropDat(MainCfgWrapper.ProxyAllowAuthenticated, m_chkAuthenticated.Checked);

   return true;
  }   

  public void OnAttach()
  {
  }

  private void m_chkUnauthenticated_CheckedChanged(object sender, System.EventArgs e)
  {
   MainForm.Modified();
  }

  private void m_chkAuthenticated_CheckedChanged(object sender, System.EventArgs e)
  {
   MainForm.Modified();
  }

 }


}
