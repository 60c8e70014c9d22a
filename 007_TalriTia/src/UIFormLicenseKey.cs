/*
 * Shows the stored license key and license details, and lets the user enter a new key through a
 * dialog. OnActivate fills the two text boxes from strings that wdbdefs.LicenseInfo writes into
 * buffers. The button handler opens ProductLicensingForm. On OK with a changed key it clears the
 * licensed flags, stores and saves the new key, then calls OnActivate again to refresh the
 * display.
 */
using System.Text;
using wdbnet20;
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using peltatix;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;
using System.Drawing.Drawing2D;

namespace TalriTia
{
	public class UIFormLicenseKey : Form, IUIForm
	{		
		private PictureBox m_imglarge;
		private Panel m_mainpanel;
		private TextBox m_txtDetails;
		private TextBox m_txtLicenseKey;
		private Button m_btnLicense;
		private Label m_lblDetails;
		private System.ComponentModel.Container components;
		
		private string m_sresname;
		private IniSection m_res;

		
		public UIFormLicenseKey()
		{
			m_sresname="UIFormLicenseKey";
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UIFormLicenseKey));
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.m_lblDetails = new System.Windows.Forms.Label();
			this.m_txtDetails = new System.Windows.Forms.TextBox();
			this.m_txtLicenseKey = new System.Windows.Forms.TextBox();
			this.m_btnLicense = new System.Windows.Forms.Button();
			this.m_mainpanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_imglarge
			// 
			this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglarge.Image = ((System.Drawing.Image)(resources.GetObject("m_imglarge.Image")));
			this.m_imglarge.Location = new System.Drawing.Point(512, 16);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(50, 50);
			this.m_imglarge.TabIndex = 2;
			this.m_imglarge.TabStop = false;
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.Controls.Add(this.m_lblDetails);
			this.m_mainpanel.Controls.Add(this.m_txtDetails);
			this.m_mainpanel.Controls.Add(this.m_txtLicenseKey);
			this.m_mainpanel.Controls.Add(this.m_btnLicense);
			this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(480, 240);
			this.m_mainpanel.TabIndex = 0;
			// 
			// m_lblDetails
			// 
			this.m_lblDetails.Location = new System.Drawing.Point(32, 64);
			this.m_lblDetails.Name = "m_lblDetails";
			this.m_lblDetails.Size = new System.Drawing.Size(368, 16);
			this.m_lblDetails.TabIndex = 2;
			this.m_lblDetails.Text = "lblDetails";
			// 
			// m_txtDetails
			// 
			this.m_txtDetails.Location = new System.Drawing.Point(32, 80);
			this.m_txtDetails.Multiline = true;
			this.m_txtDetails.Name = "m_txtDetails";
			this.m_txtDetails.ReadOnly = true;
			this.m_txtDetails.Size = new System.Drawing.Size(416, 88);
			this.m_txtDetails.TabIndex = 3;
			this.m_txtDetails.Text = "";
			// 
			// m_txtLicenseKey
			// 
			this.m_txtLicenseKey.Location = new System.Drawing.Point(112, 32);
			this.m_txtLicenseKey.Name = "m_txtLicenseKey";
			this.m_txtLicenseKey.ReadOnly = true;
			this.m_txtLicenseKey.Size = new System.Drawing.Size(336, 20);
			this.m_txtLicenseKey.TabIndex = 1;
			this.m_txtLicenseKey.Text = "";
			// 
			// m_btnLicense
			// 
			this.m_btnLicense.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnLicense.Location = new System.Drawing.Point(32, 30);
			this.m_btnLicense.Name = "m_btnLicense";
			this.m_btnLicense.TabIndex = 0;
			this.m_btnLicense.Text = "btnLicense";
			this.m_btnLicense.Click += new System.EventHandler(this.m_btnLicense_Click);
			// 
			// UIFormLicenseKey
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(576, 287);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "UIFormLicenseKey";
			this.Text = "UIFormLicenseKey";
			this.m_mainpanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		public IniSection Res
		{
			get
			{
				// Looks up the section on first use and caches it, so later reads reuse the same
				// section.
				if(m_res==null)
					m_res=IniConfig.FormStrings[m_sresname];
				return m_res;
			}
		}
	
		#region IUIForm
		public string Title
		{
			get { return Res["Title"].Value; }
		}
		public string Description
		{
			get { return Res["Description"].Value; }
		}
		public Image LargeImage
		{
			get { return m_imglarge.Image; }
		}
		public Control MainPanel
		{
			get { return m_mainpanel; }
		}
		public bool OnActivate()
		{
			m_txtLicenseKey.Text=(string)DBMan.MainCfg[CFGID.Licensing].get_PropDat(CFGCTRLPROP.LicenseKey);
			StringBuilder sb=new StringBuilder(512);
			StringBuilder sbg=new StringBuilder(1024);
			// Each buffer's capacity is passed as its size limit: 512 for the key text and 1024
			// for the details text.
			wdbdefs.LicenseInfo(DBMan.MainCfg.WDB,sb,sb.Capacity,sbg,sbg.Capacity);
			m_txtLicenseKey.Text=sb.ToString();
			m_txtDetails.Text=sbg.ToString();
			return true;
		}
		public bool OnDeactivate()
		{
			return true;
		}
		public void OnAttach()
		{
		}
		#endregion

		private void m_btnLicense_Click(object sender, System.EventArgs e)
		{
			using(ProductLicensingForm f=new ProductLicensingForm())
			{
				string sold=(string)DBMan.MainCfg[CFGID.Licensing].get_PropDat(CFGCTRLPROP.LicenseKey);
				f.m_txtLicenseKey.Text=sold;
				if(f.ShowDialog()!=DialogResult.OK)
					return;
				
				// Only a changed key resets the licensed flags and saves, so pressing OK without
				// an edit leaves the configuration untouched.
				if(sold!=f.m_txtLicenseKey.Text)
				{
					DBMan.MainCfg.WDB[CFGPROP.Licensed]=false;
					DBMan.MainCfg.WDB[CFGPROP.DomLic]=false;

					DBMan.MainCfg[CFGID.Licensing].set_PropDat(CFGCTRLPROP.LicenseKey,f.m_txtLicenseKey.Text);
					// NoDomLic is set and a service restart requested only when it is not already
					// true.
					if(f.DomLic && !(bool)DBMan.MainCfg[CFGID.Licensing][CFGCTRLPROP.NoDomLic])
					{
						DBMan.MainCfg[CFGID.Licensing][CFGCTRLPROP.NoDomLic]=true;
						MainForm.ServiceNeedsRestart(true);
					}
					MainForm.Modified();
					DBMan.MainCfg.SaveCachedRecords();	//Save now
					OnActivate();
				}

				// Runs whether or not the key changed.
				if(f.DomLic)
					MainForm.SelectCategory(typeof(UIFormLicenseDomains));
			}
		}
	}
}
