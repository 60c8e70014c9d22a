/*
 * Windows Forms form that exposes a picture box and an empty panel through IUIForm. Its title and
 * description are read lazily from an ini section named in the constructor. The image comes from
 * the form's embedded resources. Activation and deactivation always return true.
 */
#region ================ Namespaces

using System.Drawing;
using System.Windows.Forms;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Data;

#endregion

namespace TalriTia
{	
	public class UIFormEmptyTemplate : System.Windows.Forms.Form, IUIForm
	{
		#region ================ Variables
		/// <summary>
		/// Its image, loaded from resources under "m_imglarge.Image", is returned by LargeImage.
		/// </summary>
		private System.Windows.Forms.PictureBox m_imglarge;
		private System.Windows.Forms.Panel m_mainpanel;
		
		private System.ComponentModel.Container components = null;
		
		private string m_sresname;
		/// <summary>
		/// Null until Res first looks the section up in IniConfig.FormStrings; later reads reuse
		/// it.
		/// </summary>
		private IniSection m_res;
		#endregion

		#region ================ Constructor / Destructor

		/// <summary>
		/// Only the name is stored here; the section is not looked up until Res is first read.
		/// </summary>
		public UIFormEmptyTemplate(string sressectionname)
		{
			// Init
			m_sresname = sressectionname;
	
			// Init user interface
			InitializeComponent();
		}

		// Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{
			// The components container is released only when disposing is true.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region ================ Designer generated code

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UIFormEmptyTemplate));
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// m_imglarge
			// 
			this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglarge.Image = ((System.Drawing.Image)(resources.GetObject("m_imglarge.Image")));
			this.m_imglarge.Location = new System.Drawing.Point(312, 176);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(50, 50);
			this.m_imglarge.TabIndex = 2;
			this.m_imglarge.TabStop = false;
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(280, 208);
			this.m_mainpanel.TabIndex = 1;
			// 
			// UIFormEmptyTemplate
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(376, 239);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "UIFormEmptyTemplate";
			this.Text = "UIFormEmptyTemplate";
			this.ResumeLayout(false);
		}
		#endregion

		#region ================ Interface
		
		// Resource section
		public IniSection Res { get { if(m_res == null) m_res = IniConfig.FormStrings[m_sresname]; return m_res; } }
		
		// Title
		public string Title { get { return Res["Title"].Value; } }

		// Description
		public string Description { get { return Res["Description"].Value; } }
		
		// Large image
		public Image LargeImage { get { return m_imglarge.Image; } }
		
		// Mainpanel
		public Control MainPanel { get { return m_mainpanel; } }
		
		// Activate
		public bool OnActivate() { return true; }
		
		// Deactivate
		public bool OnDeactivate() { return true; }
		
		/// <summary>
		/// Attaching needs no work.
		/// </summary>
		public void OnAttach() { }
		#endregion
	}	
}
