/*
 * A folder page that shows one toolbar button for each node in a given tree node collection whose
 * Tag is an IUIForm, using that form's large image and title. Clicking a button selects the
 * matching node in its TreeView. The constructor builds the text section name and picks the large
 * image from a picture box, both chosen by the ImgSel value. RootTreeNodes must be set before
 * OnActivate, which fills the toolbar only while it is still empty. Title and Description read
 * from a string section that is looked up once and then cached.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using WDBUIHlps;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Data;
using WDBUIHlps.Controls;

namespace TalriTia
{
	public class UIFormRootFolder : System.Windows.Forms.Form, WDBUIHlps.UI.Helpers.IUIForm
	{
		#region Run-time variables

		private XPToolBar m_mainpanel;
		private System.Windows.Forms.PictureBox m_img0;
		private System.Windows.Forms.PictureBox m_img2;
		private System.Windows.Forms.PictureBox m_img1;
		private System.Windows.Forms.PictureBox m_img3;
		private System.Windows.Forms.PictureBox m_img4;
		private System.Windows.Forms.PictureBox m_img5;
		private System.Windows.Forms.PictureBox m_img6;
		private System.Windows.Forms.PictureBox m_img7;
		private System.Windows.Forms.PictureBox m_img8;
		private System.Windows.Forms.PictureBox m_img9;
		private System.ComponentModel.Container components = null;

		private TreeNodeCollection m_treenodes;

		private string m_sresname;
		private IniSection m_res;
		private System.Drawing.Image m_largeimage;

		#endregion

		#region Construction

		/// <summary>
		/// InitializeComponent must run first because the switch reads images from the picture
		/// boxes it creates. The enum name becomes part of the section name, so ImgSel.DNS gives
		/// "UIFormRootFolder_DNS".
		/// </summary>
		public UIFormRootFolder( UIFormRootFolder.ImgSel imgidx )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Form resource section name
			//
			m_sresname = String.Format( "UIFormRootFolder_{0}", imgidx.ToString() );

			//
			// Find large icon
			//
			switch( imgidx )
			{
				case UIFormRootFolder.ImgSel.Application:
					m_largeimage = m_img1.Image;
					break;

				case UIFormRootFolder.ImgSel.DiskMaintenance:
					m_largeimage = m_img2.Image;
					break;

				case UIFormRootFolder.ImgSel.Whitelists:
					m_largeimage = m_img3.Image;
					break;

				case UIFormRootFolder.ImgSel.Blacklists:
					m_largeimage = m_img4.Image;
					break;

				case UIFormRootFolder.ImgSel.SCLRules:
					m_largeimage = m_img5.Image;
					break;

				case UIFormRootFolder.ImgSel.ExchangeSysMan:
					m_largeimage = m_img6.Image;
					break;

				case UIFormRootFolder.ImgSel.Licensing:
					m_largeimage = m_img7.Image;
					break;

				case UIFormRootFolder.ImgSel.Quarantine:
					m_largeimage = m_img8.Image;
					break;

				case UIFormRootFolder.ImgSel.DNS:
					m_largeimage = m_img9.Image;
					break;

				// Covers ImgSel.None and any integer cast to ImgSel outside the named members.
				default:
					m_largeimage = m_img0.Image;
					break;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIFormRootFolder));
			this.m_mainpanel = new WDBUIHlps.Controls.XPToolBar();
			this.m_img8 = new System.Windows.Forms.PictureBox();
			this.m_img0 = new System.Windows.Forms.PictureBox();
			this.m_img2 = new System.Windows.Forms.PictureBox();
			this.m_img1 = new System.Windows.Forms.PictureBox();
			this.m_img3 = new System.Windows.Forms.PictureBox();
			this.m_img4 = new System.Windows.Forms.PictureBox();
			this.m_img5 = new System.Windows.Forms.PictureBox();
			this.m_img6 = new System.Windows.Forms.PictureBox();
			this.m_img7 = new System.Windows.Forms.PictureBox();
			this.m_img9 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.m_img8)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img0)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img7)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img9)).BeginInit();
			this.SuspendLayout();
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.BackColor = System.Drawing.SystemColors.Window;
			this.m_mainpanel.BackColor2 = System.Drawing.SystemColors.Control;
			this.m_mainpanel.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.m_mainpanel.BorderFixedSingle = true;
			this.m_mainpanel.GradientType = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
			this.m_mainpanel.ImageSize = new System.Drawing.Size(32, 32);
			this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(448, 120);
			this.m_mainpanel.TabIndex = 1;
			this.m_mainpanel.UniformWidth = true;
			this.m_mainpanel.Vertical = false;
			this.m_mainpanel.WrapButtons = true;
			// 
			// m_img8
			// 
			this.m_img8.Image = global::TalriTia.Properties.Resources.Quarantine_48x48;
			this.m_img8.Location = new System.Drawing.Point(24, 198);
			this.m_img8.Name = "m_img8";
			this.m_img8.Size = new System.Drawing.Size(48, 48);
			this.m_img8.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_img8.TabIndex = 3;
			this.m_img8.TabStop = false;
			// 
			// m_img0
			// 
			this.m_img0.Image = ((System.Drawing.Image)(resources.GetObject("m_img0.Image")));
			this.m_img0.Location = new System.Drawing.Point(24, 144);
			this.m_img0.Name = "m_img0";
			this.m_img0.Size = new System.Drawing.Size(48, 48);
			this.m_img0.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_img0.TabIndex = 2;
			this.m_img0.TabStop = false;
			// 
			// m_img2
			// 
			this.m_img2.Image = ((System.Drawing.Image)(resources.GetObject("m_img2.Image")));
			this.m_img2.Location = new System.Drawing.Point(136, 144);
			this.m_img2.Name = "m_img2";
			this.m_img2.Size = new System.Drawing.Size(48, 48);
			this.m_img2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_img2.TabIndex = 2;
			this.m_img2.TabStop = false;
			// 
			// m_img1
			// 
			this.m_img1.Image = ((System.Drawing.Image)(resources.GetObject("m_img1.Image")));
			this.m_img1.Location = new System.Drawing.Point(80, 144);
			this.m_img1.Name = "m_img1";
			this.m_img1.Size = new System.Drawing.Size(48, 48);
			this.m_img1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_img1.TabIndex = 2;
			this.m_img1.TabStop = false;
			// 
			// m_img3
			// 
			this.m_img3.Image = ((System.Drawing.Image)(resources.GetObject("m_img3.Image")));
			this.m_img3.Location = new System.Drawing.Point(192, 144);
			this.m_img3.Name = "m_img3";
			this.m_img3.Size = new System.Drawing.Size(48, 48);
			this.m_img3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_img3.TabIndex = 2;
			this.m_img3.TabStop = false;
			// 
			// m_img4
			// 
			this.m_img4.Image = ((System.Drawing.Image)(resources.GetObject("m_img4.Image")));
			this.m_img4.Location = new System.Drawing.Point(248, 144);
			this.m_img4.Name = "m_img4";
			this.m_img4.Size = new System.Drawing.Size(48, 48);
			this.m_img4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_img4.TabIndex = 2;
			this.m_img4.TabStop = false;
			// 
			// m_img5
			// 
			this.m_img5.Image = ((System.Drawing.Image)(resources.GetObject("m_img5.Image")));
			this.m_img5.Location = new System.Drawing.Point(304, 144);
			this.m_img5.Name = "m_img5";
			this.m_img5.Size = new System.Drawing.Size(48, 48);
			this.m_img5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_img5.TabIndex = 2;
			this.m_img5.TabStop = false;
			// 
			// m_img6
			// 
			this.m_img6.Image = ((System.Drawing.Image)(resources.GetObject("m_img6.Image")));
			this.m_img6.Location = new System.Drawing.Point(360, 144);
			this.m_img6.Name = "m_img6";
			this.m_img6.Size = new System.Drawing.Size(48, 48);
			this.m_img6.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_img6.TabIndex = 2;
			this.m_img6.TabStop = false;
			// 
			// m_img7
			// 
			this.m_img7.Image = ((System.Drawing.Image)(resources.GetObject("m_img7.Image")));
			this.m_img7.Location = new System.Drawing.Point(416, 144);
			this.m_img7.Name = "m_img7";
			this.m_img7.Size = new System.Drawing.Size(48, 48);
			this.m_img7.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_img7.TabIndex = 2;
			this.m_img7.TabStop = false;
			// 
			// m_img9
			// 
			this.m_img9.Image = global::TalriTia.Properties.Resources.dns_48x48;
			this.m_img9.Location = new System.Drawing.Point(80, 198);
			this.m_img9.Name = "m_img9";
			this.m_img9.Size = new System.Drawing.Size(48, 48);
			this.m_img9.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_img9.TabIndex = 4;
			this.m_img9.TabStop = false;
			// 
			// UIFormRootFolder
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(496, 295);
			this.Controls.Add(this.m_img9);
			this.Controls.Add(this.m_img8);
			this.Controls.Add(this.m_img0);
			this.Controls.Add(this.m_mainpanel);
			this.Controls.Add(this.m_img2);
			this.Controls.Add(this.m_img1);
			this.Controls.Add(this.m_img3);
			this.Controls.Add(this.m_img4);
			this.Controls.Add(this.m_img5);
			this.Controls.Add(this.m_img6);
			this.Controls.Add(this.m_img7);
			this.Name = "UIFormRootFolder";
			this.Text = "UIFormRootFolder";
			((System.ComponentModel.ISupportInitialize)(this.m_img8)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img0)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img7)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_img9)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Properties

		//
		// Get \ set root tree nodes
		//
		public TreeNodeCollection RootTreeNodes
		{
			// Until this is set, the getter returns null and OnActivate adds no buttons.
			set
			{
				if( value == null )
				{
					throw new System.ArgumentNullException();
				}

				m_treenodes = value;
			}
			get
			{
				return m_treenodes;
			}
		}

		//
		// Resource section
		//
		public IniSection Res
		{
			get
			{
				// On first access the section is looked up under the name built in the constructor
				// and cached for later calls.
				if( m_res == null )
				{
					m_res = IniConfig.FormStrings[ m_sresname ];
				}
				return m_res;
			}
		}

		//
		// Form title
		//
		public string Title
		{
			get
			{
				//
				// Return form caption
				//
				return Res["Title"].Value;
			}
		}

		//
		// Form link text
		//
		public string Description
		{
			get
			{
				//
				// Return form description
				//
				return Res["Description"].Value;
			}
		}

		//
		// Large image
		//
		public Image LargeImage{ get{ return m_largeimage; } }

		// Get main pane
		public Control MainPanel{ get{ return m_mainpanel; } }

		#endregion

		#region Form auto link enum

		//
		// Input image selector
		//
		public enum ImgSel : int
		{
			/// <summary>
			/// The members after None take the values 1 to 9 in order. Their names, not their
			/// numbers, go into the section name.
			/// </summary>
			None = 0,
			Application,
			DiskMaintenance,
			Whitelists,
			Blacklists,
			SCLRules,
			ExchangeSysMan,
			Licensing,
			Quarantine,
			DNS
		}

		#endregion

		#region Form activation

		/// <summary>
		/// The toolbar is filled only when it has no buttons yet, so repeated activations do not
		/// add duplicates. Nodes added to the collection after the first fill never get buttons.
		/// </summary>
		public bool OnActivate()
		{
			//
			// Create panels and buttons (m_treenodes must be valid)
			//
			if( m_mainpanel.Count <= 0 && m_treenodes != null )
			{
				//
				// Add buttons
				//
				foreach( TreeNode tn in m_treenodes )
				{
					// Nodes whose Tag is not an IUIForm get no button.
					if( tn.Tag != null && tn.Tag is IUIForm )
					{
						IUIForm uif = (IUIForm)tn.Tag;
						XPToolBarButton btn = new XPToolBarButton
							( uif.LargeImage,
							  uif.Title, new EventHandler( ToolBtnClick ) );
						// The button keeps its node so that ToolBtnClick can find which node to
						// select.
						btn.Tag = tn;
						m_mainpanel.AddButton( btn );
					}
				}			
			}

			// Always returns true, whether or not any buttons were added.
			return true;
		}

		//
		// Handle form deactivation
		//
		public bool OnDeactivate()
		{
			return true;
		}

		//
		// Called on attach
		//
		public void OnAttach()
		{
		}

		//
		// Tool bar buttons
		//
		private void ToolBtnClick( object sender, EventArgs e )
		{
			// Ignores senders that are not toolbar buttons, and buttons whose Tag is not a
			// TreeNode.
			if( !( sender is XPToolBarButton ) )		
			{
				return;
			}

			XPToolBarButton gtbtn = (XPToolBarButton)sender;

			if( null == gtbtn.Tag || !( gtbtn.Tag is TreeNode ) )
			{
				return;
			}

			TreeNode tn = (TreeNode)gtbtn.Tag;
			// Selecting the node through its own TreeView assumes the node is attached to one.
			tn.TreeView.SelectedNode = tn;
		}

		#endregion
	}
}
