/*
 * Presents a checkable list of languages, each tagged with a flag bit of a 64-bit charset mask
 * stored in the CharDeny database, plus an enable flag for the whole setting. OnAttach must run
 * before OnActivate, because it builds the tagged items that OnActivate then checks against the
 * stored mask. Checking or unchecking an item refreshes the read-only description and marks the
 * page modified when the item differs from the stored mask. OnDeactivate writes the enable flag,
 * refuses an enabled setting with no language, writes the mask only if something changed, and
 * persists the list view layout.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using wdbnet20;
using peltatix;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Data;


namespace TalriTia
{
	public class UIFormForeignLanguages : System.Windows.Forms.Form, IUIForm
	{
		private System.Windows.Forms.Panel m_mainpanel;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.CheckBox m_chkEnable;
		private System.Windows.Forms.PictureBox m_imglargeWL;
		private System.Windows.Forms.PictureBox m_imglargeBL;
		private System.Windows.Forms.TextBox m_txtDescription;
		private System.Windows.Forms.ListView m_lvitems;
		private System.Windows.Forms.ColumnHeader columnHeader1;

		private System.ComponentModel.Container components = null;				// Required designer variable.
		/// <summary>
		/// Charset mask read from the database in OnActivate; ItemCheck compares each new check
		/// state against it to decide whether the page is modified.
		/// </summary>
		private ulong m_initialSets;
		private IniSection m_res = null;
		/// <summary>
		/// Set by ItemCheck once any item differs from m_initialSets; OnDeactivate writes the mask
		/// only when this is true.
		/// </summary>
		private bool	   m_modified = false;
		
		public UIFormForeignLanguages()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_lvitems.ListViewItemSorter = new ListViewItemComparer();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UIFormForeignLanguages));
            this.m_imglargeWL = new System.Windows.Forms.PictureBox();
            this.m_mainpanel = new System.Windows.Forms.Panel();
            this.m_lvitems = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.m_txtDescription = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_chkEnable = new System.Windows.Forms.CheckBox();
            this.m_imglargeBL = new System.Windows.Forms.PictureBox();
            this.m_mainpanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_imglargeWL
            // 
            this.m_imglargeWL.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_imglargeWL.Image = ((System.Drawing.Image)(resources.GetObject("m_imglargeWL.Image")));
            this.m_imglargeWL.Location = new System.Drawing.Point(24, 312);
            this.m_imglargeWL.Name = "m_imglargeWL";
            this.m_imglargeWL.Size = new System.Drawing.Size(50, 50);
            this.m_imglargeWL.TabIndex = 2;
            this.m_imglargeWL.TabStop = false;
            // 
            // m_mainpanel
            // 
            this.m_mainpanel.Controls.Add(this.m_lvitems);
            this.m_mainpanel.Controls.Add(this.m_txtDescription);
            this.m_mainpanel.Controls.Add(this.panel1);
            this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
            this.m_mainpanel.Name = "m_mainpanel";
            this.m_mainpanel.Size = new System.Drawing.Size(504, 288);
            this.m_mainpanel.TabIndex = 1;
            // 
            // m_lvitems
            // 
            this.m_lvitems.CheckBoxes = true;
            this.m_lvitems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                         this.columnHeader1});
            this.m_lvitems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_lvitems.FullRowSelect = true;
            this.m_lvitems.HideSelection = false;
            this.m_lvitems.Location = new System.Drawing.Point(0, 40);
            this.m_lvitems.Name = "m_lvitems";
            this.m_lvitems.Size = new System.Drawing.Size(504, 184);
            this.m_lvitems.TabIndex = 2;
            this.m_lvitems.View = System.Windows.Forms.View.Details;
            this.m_lvitems.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.m_lvitems_ItemCheck);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 300;
            // 
            // m_txtDescription
            // 
            this.m_txtDescription.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_txtDescription.Location = new System.Drawing.Point(0, 224);
            this.m_txtDescription.Multiline = true;
            this.m_txtDescription.Name = "m_txtDescription";
            this.m_txtDescription.ReadOnly = true;
            this.m_txtDescription.Size = new System.Drawing.Size(504, 64);
            this.m_txtDescription.TabIndex = 3;
            this.m_txtDescription.Text = "";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.m_chkEnable);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(504, 40);
            this.panel1.TabIndex = 0;
            // 
            // m_chkEnable
            // 
            this.m_chkEnable.Location = new System.Drawing.Point(8, 8);
            this.m_chkEnable.Name = "m_chkEnable";
            this.m_chkEnable.Size = new System.Drawing.Size(480, 24);
            this.m_chkEnable.TabIndex = 0;
            this.m_chkEnable.Text = "Enable";
            this.m_chkEnable.CheckedChanged += new System.EventHandler(this.m_chkEnable_CheckedChanged);
            // 
            // m_imglargeBL
            // 
            
            this.m_imglargeBL.Image = ((System.Drawing.Image)(resources.GetObject("m_imglargeBL.Image")));
            this.m_imglargeBL.Location = new System.Drawing.Point(80, 312);
            this.m_imglargeBL.Name = "m_imglargeBL";
            this.m_imglargeBL.Size = new System.Drawing.Size(48, 48);
            this.m_imglargeBL.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.m_imglargeBL.TabIndex = 3;
            this.m_imglargeBL.TabStop = false;
            // 
            // UIFormForeignLanguages
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(552, 383);
            this.Controls.Add(this.m_imglargeBL);
            this.Controls.Add(this.m_imglargeWL);
            this.Controls.Add(this.m_mainpanel);
            this.Name = "UIFormForeignLanguages";
            this.Text = "UIFormForeignLanguages";
            this.m_mainpanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		#region IUIForm Members

		public IniSection Res
		{
			// Looked up on first use and cached, so later reads skip the FormStrings lookup.
			get { return m_res == null ? m_res = IniConfig.FormStrings["UIFormForeignLanguages"] : m_res; }
		}

		public string Title
		{
			get { return Res["Title"].Value; }
		}

		public string Description
		{
			get { return Res["Description"].Value; }
		}

		public System.Drawing.Image LargeImage
		{
			get { return m_imglargeBL.Image; }
		}

		public Control MainPanel
		{
			get { return m_mainpanel; }
		}

		public bool OnActivate()
		{
			//get the ENABLED flag from the database
			m_modified = false;
			m_chkEnable.Checked = (bool)DBMan.CharDeny.WDB.get_PropDat((WDBID)CharDenyPropIds.ForeignLang);

			//get the value from the database
			ulong ui64 = 0;
	
			WDBRecClass rec = DBMan.CharDeny[WDBIDValues.WDB_ID( WDBCHARDENY.WDB_IDC_SET )];
			
			// m_initialSets is read before any item is checked below, so the ItemCheck events
			// raised by the loop see states matching the stored mask and leave m_modified false.
			// Any return other than 1 is treated as a failure.
			if( 1 != wdbdefs.ReadCharsetRec( rec, ref m_initialSets ) )
			{
				MsgBoxHlps.MsgBoxError( Res["errorCodepage"].Value ); 
				return false;
			}

			foreach(ListViewItem item in m_lvitems.Items)
			{
				ui64 = (ulong)item.Tag;
				// An item is checked only when all bits of its tag are set in the mask, e.g. mask
				// 0b0110 checks tag 0b0100 but not tag 0b1000.
				item.Checked = ((m_initialSets & ui64) == ui64);
			}

			SetDescriptionPane( 0,0 );
			
			// Called directly because setting Checked to its current value raises no
			// CheckedChanged, and the list and description still need their enabled state set.
			m_chkEnable_CheckedChanged(null, null);
			
			return true;
		}

		public bool OnDeactivate()
		{
			//save the enable flag
			if ((bool)DBMan.CharDeny.WDB.get_PropDat((WDBID)CharDenyPropIds.ForeignLang) != m_chkEnable.Checked)
				DBMan.CharDeny.WDB.set_PropDat((WDBID)CharDenyPropIds.ForeignLang, m_chkEnable.Checked);
			
			//save list of languages
			ulong sel_flags = 0;
			foreach(ListViewItem item in m_lvitems.Items)
			{
				if ( item.Checked ) sel_flags |= (ulong)item.Tag;
			}

			// An enabled setting with no language selected is refused, and false keeps the user on
			// the page.
			if (m_chkEnable.Checked && sel_flags == 0)
			{
				MsgBoxHlps.MsgBoxError( Res["errorNoSelection"].Value );
				return false;			
			}
			
			if (m_modified)
			{
				WDBRecClass rec = DBMan.CharDeny[WDBIDValues.WDB_ID( WDBCHARDENY.WDB_IDC_SET )];
			
				if( 1 != wdbdefs.WriteCharsetRec(sel_flags, rec ) )
				{
					MsgBoxHlps.MsgBoxError( Res["errorCodepage"].Value ); 
					return false;
				}
			}
			
			//save the state of this form
			ListViewStatePersist.SaveState(this, m_lvitems);

			return true;
		}

		public void OnAttach()
		{
			ListViewStatePersist.LoadState(this, m_lvitems);
			
			m_lvitems.Items.Clear();

			IniValue ini;
			ListViewItem item;
			string szName;
			
			foreach (WDBCharset langid in Enum.GetValues(typeof(WDBCharset)) )
			{
				// Enum names become resource keys by dropping the WDBVAL_LANG_ prefix and
				// lowercasing; an enum value with no matching lang.<name> entry in Res gets no
				// list item.
				szName = langid.ToString().Replace("WDBVAL_LANG_","").ToLower();
				
				if ( null != ( ini = Res[String.Format("lang.{0}", szName)]) )
				{
					item = new ListViewItem(ini.Value);
					item.Tag = (ulong)(int)langid;
					m_lvitems.Items.Add(item);
				}
			}
		}

		#endregion

		private void m_chkEnable_CheckedChanged(object sender, System.EventArgs e)
		{
			// Change the enable state of the list and the description
			m_txtDescription.Enabled = m_lvitems.Enabled = m_chkEnable.Checked;
			TalriTia.MainForm.Modified();
		}
	
	
		/// <summary>
		/// ItemCheck fires before the item's Checked property changes, so the caller passes the
		/// pending change: ui64flagsadd is ORed into the current checked tags and ui64flagsremove
		/// is cleared afterward. With tags 1 and 4 checked, unchecking 4 gives (1|4) &amp; ~4 = 1.
		/// </summary>
		private void SetDescriptionPane(ulong ui64flagsadd, ulong ui64flagsremove)
		{
			ulong ui64 = ui64flagsadd;

			string szText = null;

			foreach (ListViewItem item in m_lvitems.Items)
			{
				if (item.Checked) ui64 |= (ulong)item.Tag;
			}

			ui64 &= ~ui64flagsremove;

			wdbdefs.LangTxtDesc(ui64, ref szText);

			m_txtDescription.Text = szText;
		}

		private void m_lvitems_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			ulong ui64 = (ulong)m_lvitems.Items[e.Index].Tag;

			if (e.NewValue == CheckState.Checked)
			{
				SetDescriptionPane(ui64, 0);
			}
			else
			{
				SetDescriptionPane(0,ui64);
			}

			//check if something is changed
			if ((e.NewValue == CheckState.Checked && (m_initialSets & ui64) == 0) ||
				(e.NewValue == CheckState.Unchecked && ((m_initialSets & ui64) == ui64)) )
			{
				// A change means checking a flag absent from m_initialSets or unchecking one fully
				// present in it; unchecking back to the stored state does not clear m_modified.
				m_modified = true;
				TalriTia.MainForm.Modified();
			}

		}
	}
}
