/*
 * A Windows Forms settings page that edits one of four exception lists. The ExceptFormType given
 * to the constructor fixes the resource section, the validation header, the configuration field
 * and whether wildcards are refused. OnActivate loads the stored list into the ListView. Toolbar
 * buttons, keys, double-click and label edits change the items and set m_modified. OnDeactivate
 * writes the items back only when m_modified is set. The IP forms keep a CWdbIP in each item's Tag
 * and store its composite value, while the other forms store the item text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WDBUIHlps.Controls;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;
using wdbnet20;
using peltatix;

namespace TalriTia
{
	/// <summary>
	/// Configuration page listing exception entries.
	/// </summary>
	public class UIFormExceptList : System.Windows.Forms.Form, IUIForm
	{
		private XPToolBar m_utilitytoolbar;
		private XPToolBarButton m_toolbtnAdd;
		private XPToolBarButton m_toolbtnRemove;
		private XPToolBarButton m_toolbtnEdit;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ListView m_lvExcept;
		private System.Windows.Forms.Panel m_mainpanel;
		/// <summary>
		/// Section name used by Res for strings, and also the key under which the ListView state is
		/// loaded and saved.
		/// </summary>
		private String m_sresname;
		/// <summary>
		/// Set only for the DNSBL URI form; CheckEntryHandler then refuses entries containing ? or
		/// *.
		/// </summary>
		private bool m_bBlockWild;
		private System.Windows.Forms.PictureBox m_imglargeAWL;
		private ExceptFormType m_formtype;
		private System.Windows.Forms.PictureBox m_imglargeDNSBL;
		private System.Windows.Forms.PictureBox m_imglargeDNSWL;
		private System.ComponentModel.Container components = null;
		private IniSection m_res = null;
		/// <summary>
		/// Header handed to DBMan.ValidateTextData for every entry checked; the initial values
		/// match the AWL case.
		/// </summary>
		private String m_header_id = "::AWL::";
		private WDBID m_wdbfld_list = WDBID.WP_EXCEPT_AWL_LIST;
		/// <summary>
		/// Set by every add, remove or accepted edit; OnActivate clears it and OnDeactivate
		/// rewrites the stored list only when it is true.
		/// </summary>
		private bool m_modified = false;

		public UIFormExceptList(ExceptFormType ft)
		{
			m_formtype = ft;
			switch (ft)
			{
				// Any type not listed below falls through to the AWL settings by way of default.
				case ExceptFormType.ExceptAWL:
				default:
					m_sresname = "UIFormAWLExcept";
					m_header_id = "::AWL::";
					m_wdbfld_list = WDBID.WP_EXCEPT_AWL_LIST;
					m_bBlockWild = false;
					break;

				case ExceptFormType.ExceptDNSBLIP:
					m_sresname = "UIFormDNSBLIPExcept";
					m_header_id = "::IPRANGE::";
					m_wdbfld_list = WDBID.WP_EXCEPT_DNSBL_IP_LIST;
					m_bBlockWild = false;
					break;

				case ExceptFormType.ExceptDNSWLIP:
					m_sresname = "UIFormDNSWLIPExcept";
					m_header_id = "::IPRANGE::";
					m_wdbfld_list = WDBID.WP_EXCEPT_DNSWL_IP_LIST;
					m_bBlockWild = false;
					break;

				case ExceptFormType.ExceptDNSBLURI:
					m_sresname = "UIFormDNSBLURIExcept";
					m_header_id = "::DBLURI::";
					m_wdbfld_list = WDBID.WP_EXCEPT_DNSBL_HOST_LIST;
					m_bBlockWild = true;
					break;
			}

			InitializeComponent();
			InitializeToolbar();
			// m_lvExcept_ColumnClick casts the sorter back to ListViewItemComparer, so it must
			// stay of that type.
			m_lvExcept.ListViewItemSorter = new ListViewItemComparer();
		}

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				// The toolbar buttons are created in InitializeToolbar rather than added to
				// components, so they are disposed here by hand.
				if (m_toolbtnAdd != null) m_toolbtnAdd.Dispose();
				if (m_toolbtnRemove != null) m_toolbtnRemove.Dispose();
				if (m_toolbtnEdit != null) m_toolbtnEdit.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIFormExceptList));
			this.m_lvExcept = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.m_utilitytoolbar = new WDBUIHlps.Controls.XPToolBar();
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.m_imglargeAWL = new System.Windows.Forms.PictureBox();
			this.m_imglargeDNSBL = new System.Windows.Forms.PictureBox();
			this.m_imglargeDNSWL = new System.Windows.Forms.PictureBox();
			this.m_mainpanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imglargeAWL)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_imglargeDNSBL)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_imglargeDNSWL)).BeginInit();
			this.SuspendLayout();
			// 
			// m_lvExcept
			// 
			this.m_lvExcept.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.m_lvExcept.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_lvExcept.FullRowSelect = true;
			this.m_lvExcept.HideSelection = false;
			this.m_lvExcept.Location = new System.Drawing.Point(3, 43);
			this.m_lvExcept.Name = "m_lvExcept";
			this.m_lvExcept.Size = new System.Drawing.Size(498, 302);
			this.m_lvExcept.TabIndex = 1;
			this.m_lvExcept.UseCompatibleStateImageBehavior = false;
			this.m_lvExcept.View = System.Windows.Forms.View.Details;
			this.m_lvExcept.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.m_lvExcept_AfterLabelEdit);
			this.m_lvExcept.DoubleClick += new System.EventHandler(this.m_lvExcept_DoubleClick);
			this.m_lvExcept.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_lvExcept_KeyDown);
			this.m_lvExcept.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_lvExcept_ColumnClick);
			this.m_lvExcept.SelectedIndexChanged += new System.EventHandler(this.m_lvExcept_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 430;
			// 
			// m_utilitytoolbar
			// 
			this.m_utilitytoolbar.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.m_utilitytoolbar.BackColor2 = System.Drawing.SystemColors.Control;
			this.m_utilitytoolbar.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
			this.m_utilitytoolbar.BorderFixedSingle = false;
			this.m_utilitytoolbar.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_utilitytoolbar.GradientType = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.m_utilitytoolbar.ImageSize = new System.Drawing.Size(24, 24);
			this.m_utilitytoolbar.Location = new System.Drawing.Point(3, 3);
			this.m_utilitytoolbar.Name = "m_utilitytoolbar";
			this.m_utilitytoolbar.Size = new System.Drawing.Size(498, 34);
			this.m_utilitytoolbar.TabIndex = 0;
			this.m_utilitytoolbar.UniformWidth = false;
			this.m_utilitytoolbar.Vertical = false;
			this.m_utilitytoolbar.WrapButtons = false;
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.Controls.Add(this.m_lvExcept);
			this.m_mainpanel.Controls.Add(this.m_utilitytoolbar);
			this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
			this.m_mainpanel.Margin = new System.Windows.Forms.Padding(0);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(504, 348);
			this.m_mainpanel.TabIndex = 3;
			// 
			// m_imglargeAWL
			// 
			this.m_imglargeAWL.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglargeAWL.Image = ((System.Drawing.Image)(resources.GetObject("m_imglargeAWL.Image")));
			this.m_imglargeAWL.Location = new System.Drawing.Point(531, 24);
			this.m_imglargeAWL.Name = "m_imglargeAWL";
			this.m_imglargeAWL.Size = new System.Drawing.Size(50, 50);
			this.m_imglargeAWL.TabIndex = 4;
			this.m_imglargeAWL.TabStop = false;
			// 
			// m_imglargeDNSBL
			// 
			this.m_imglargeDNSBL.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglargeDNSBL.Image = global::TalriTia.Properties.Resources.dnsbl_icon;
			this.m_imglargeDNSBL.Location = new System.Drawing.Point(531, 80);
			this.m_imglargeDNSBL.Name = "m_imglargeDNSBL";
			this.m_imglargeDNSBL.Size = new System.Drawing.Size(50, 50);
			this.m_imglargeDNSBL.TabIndex = 5;
			this.m_imglargeDNSBL.TabStop = false;
			// 
			// m_imglargeDNSWL
			// 
			this.m_imglargeDNSWL.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglargeDNSWL.Image = global::TalriTia.Properties.Resources.dnswl_icon;
			this.m_imglargeDNSWL.Location = new System.Drawing.Point(531, 136);
			this.m_imglargeDNSWL.Name = "m_imglargeDNSWL";
			this.m_imglargeDNSWL.Size = new System.Drawing.Size(50, 50);
			this.m_imglargeDNSWL.TabIndex = 6;
			this.m_imglargeDNSWL.TabStop = false;
			// 
			// UIFormExceptList
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(590, 378);
			this.Controls.Add(this.m_imglargeDNSWL);
			this.Controls.Add(this.m_imglargeDNSBL);
			this.Controls.Add(this.m_imglargeAWL);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "UIFormExceptList";
			this.Text = "UIFormExceptList";
			this.m_mainpanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_imglargeAWL)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_imglargeDNSBL)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_imglargeDNSWL)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Looks up the section in IniConfig.FormStrings on first use and caches it for later
		/// calls.
		/// </summary>
		public IniSection Res
		{
			get
			{
				if (m_res == null) m_res = IniConfig.FormStrings[m_sresname];
				return m_res;
			}
		}

		#region IUIForm members

		public string Title { get { return Res["Title"].Value; } }
		
		public string Description { get { return Res["Description"].Value; } }
		
		public Image LargeImage 
		{ 
			get 
			{ 
				switch (m_formtype)
				{
					case ExceptFormType.ExceptDNSBLIP:
						return m_imglargeDNSBL.Image;

					case ExceptFormType.ExceptDNSWLIP:
						return m_imglargeDNSWL.Image;

					// The URI form shares the DNSBL image.
					case ExceptFormType.ExceptDNSBLURI:
						return m_imglargeDNSBL.Image;

					case ExceptFormType.ExceptAWL:
					default:
						return m_imglargeAWL.Image;
				}
			}
		}
		
		public Control MainPanel { get { return m_mainpanel; } }

		/// <summary>
		/// Rebuilds the ListView from the configuration each time the page is shown and resets the
		/// modified flag.
		/// </summary>
		public bool OnActivate() 
		{
			m_modified = false;

			IWDBCollection lst = (IWDBCollection)DBMan.MainCfg[WDBID.WP_CONFIGURATION].get_PropDat(m_wdbfld_list);

			m_lvExcept.Items.Clear();
			if (m_formtype == ExceptFormType.ExceptDNSBLIP || m_formtype == ExceptFormType.ExceptDNSWLIP)
			{
				ulong qword = 0;
				int count = lst.Count;
				int itcount = 0;
				// Sized to the stored count and filled slot by slot, so AddRange receives no empty
				// slots.
				ListViewItem[] group = new ListViewItem[count];
				for (int i = 0; i < count; ++i)
				{
					// Each stored entry is a 64-bit value whose high 32 bits are tested as a mask
					// against the low 32 bits.
					wdbdefs.ReadQWORD(lst, (uint)i, ref qword);
					// a network holds its mask; a range's end is no mask over its start
					uint m = (uint)(qword >> 32);
					// A range is chosen when m is not a mask or when the low word has bits set
					// outside m; otherwise the entry is shown as a single network.
					CWdbIP ip = new CWdbIP(qword, !wdbdefs.IsMask(m) || ((uint)qword & ~m) != 0 ? WDBIPPair.IPPR_IPADDRRANGE : WDBIPPair.IPPR_IPADDR);
					ListViewItem lvi = new ListViewItem(ip.ToString());
					lvi.Tag = ip;
					group[itcount] = lvi;
					itcount++;
				}
				if (itcount > 0) m_lvExcept.Items.AddRange(group);
				group = null;
			}
			else
			{
				int itcount = 0;
				ListViewItem[] group = new ListViewItem[lst.Count];
				foreach (String t in lst)
				{
					group[itcount] = new ListViewItem(t);
					++itcount;
				}
				if (itcount > 0) m_lvExcept.Items.AddRange(group);
				group = null;

				// For the AWL list, the toolbar and list are usable only while the WP_EXCEPT_AWL
				// setting is true.
				if (m_formtype == ExceptFormType.ExceptAWL)
				{
					// AWL bypass
					m_utilitytoolbar.Enabled = m_lvExcept.Enabled = ((bool)DBMan.MainCfg[WDBID.WP_CONFIGURATION].get_PropDat(WDBID.WP_EXCEPT_AWL));
				}
			}
			UpdateEnablement();
			return true;
		}
		
		public bool OnDeactivate() 
		{
			if (m_modified)
			{
				// The stored collection is emptied by repeatedly removing index 0 and then
				// refilled in the ListView's current order.
				IWDBCollection lst = (IWDBCollection)DBMan.MainCfg[WDBID.WP_CONFIGURATION].get_PropDat(m_wdbfld_list);

				while (lst.Count > 0) lst.Remove(0);

				if (m_formtype == ExceptFormType.ExceptDNSBLIP || m_formtype == ExceptFormType.ExceptDNSWLIP)
				{
					foreach (ListViewItem lvi in m_lvExcept.Items)
					{
						CWdbIP t = (CWdbIP)lvi.Tag;
						// IP items are saved from their Tag, not their text, so the Tag must
						// always match the shown entry.
						lst.Add((Decimal)(t.IPComposite));
					}
				}
				else
				{
					foreach (ListViewItem lvi in m_lvExcept.Items)
					{
						lst.Add(lvi.Text);
					}
				}
			}

			// The ListView state is saved whether or not the list changed.
			ListViewStatePersist.SaveState(m_sresname, m_lvExcept);

			return true;
		}
		
		public void OnAttach() 
		{
			ListViewStatePersist.LoadState(m_sresname, m_lvExcept);
		}
		#endregion

		#region Util Funcs
		private void InitializeToolbar() 
		{
			m_toolbtnAdd = new XPToolBarButton("new_24x24.png", "Add", new EventHandler(toolbtnAddClick));
			m_utilitytoolbar.AddButton(m_toolbtnAdd);
			m_toolbtnRemove = new XPToolBarButton("remove_24x24.png", "Remove", new EventHandler(toolbtnRemoveClick));
			m_utilitytoolbar.AddButton(m_toolbtnRemove);
			// The parameterless buttons carry no image, text or handler.
			m_utilitytoolbar.AddButton(new XPToolBarButton());
			m_toolbtnEdit = new XPToolBarButton("edit_24x24.png", "Edit", new EventHandler(toolbtnEditClick));
			m_utilitytoolbar.AddButton(m_toolbtnEdit);
			m_utilitytoolbar.AddButton(new XPToolBarButton());
		}

		/// <summary>
		/// Serves both as the MultipleEntryForm entry check and as the check after a label edit.
		/// ValidateTextData may rewrite sentry, so callers use the string after the call.
		/// </summary>
		private bool CheckEntryHandler(ref String sentry)
		{
			if (m_bBlockWild)
			{
				if (sentry.IndexOfAny(new char[] {'?', '*'}) != -1)
				{
					MsgBoxHlps.MsgBoxError(Res["noWildCards"].Value);
					return false;
				}
			}

			return DBMan.ValidateTextData(m_header_id, ref sentry);
		}
		
		/// <summary>
		/// Matches case-insensitively, so a duplicate never becomes a second item. For example,
		/// adding "Foo.com" while "foo.com" exists only changes that item's casing and returns it.
		/// </summary>
		private ListViewItem AddExceptionEntry(String str)
		{
			foreach (ListViewItem lvi in m_lvExcept.Items)
			{
				if (String.Compare(lvi.Text, str, true) == 0)
				{
					lvi.Text = str;
					return lvi;
				}
			}
			
			return m_lvExcept.Items.Add(str);
		}

		/// <summary>
		/// Returns null when a different item already has the text, ignoring case. The item being
		/// edited may match itself, so a change of case alone is accepted.
		/// </summary>
		private ListViewItem EditExceptionEntry(ListViewItem lvi, String str)
		{
			foreach (ListViewItem tlvi in m_lvExcept.Items)
			{
				if (String.Compare(tlvi.Text, str, true) == 0 &&
					!Object.ReferenceEquals(tlvi, lvi))
				{
					return null;
				}
			}
			
			lvi.Text = str;
			return lvi;
		}

		#endregion

		#region Events

		private void toolbtnAddClick(object sender, EventArgs e)
		{
			if (m_formtype == ExceptFormType.ExceptDNSBLIP || m_formtype == ExceptFormType.ExceptDNSWLIP)
			{
				using (MultipleEntryForm mef = new MultipleEntryForm("IPAddressesRangeForm", new MultipleEntryForm.CheckEntryEvent(CheckEntryHandler)))
				{
					if (mef.ShowDialog() != DialogResult.OK) return;

					m_modified = true;
					MainForm.Modified();

					m_lvExcept.SelectedItems.Clear();
					foreach (String t in mef.Entries)
					{
						String l = "";
						ulong iql = 0;
						
						// A single IP is tried first, then a range. l receives the text shown for
						// the item and iql the value kept in its Tag. Entries that pass neither
						// check are dropped without a message.
						if (wdbdefs.ValidateGeneral(WDBValidType.WV_IP, t, ref l, 1, ref iql) == 0 || wdbdefs.ValidateGeneral(WDBValidType.IpRange, t, ref l, 1, ref iql) == 0)
						{
							ListViewItem lvi = AddExceptionEntry(l);
							lvi.Tag = new CWdbIP(iql);
							lvi.Selected = true;
						}
					}
					// Sorting happens once after all entries are added, so the new selections stay
					// on the added items.
					m_lvExcept.Sort();
					m_lvExcept.Focus();
				}
			}
			else
			{
				String sressection = (m_formtype == ExceptFormType.ExceptDNSBLURI) ? "URIsForm" : "AddressesForm";

				using (MultipleEntryForm mef = new MultipleEntryForm(sressection, new MultipleEntryForm.CheckEntryEvent(CheckEntryHandler)))
				{
					if (mef.ShowDialog() != DialogResult.OK) return;

					m_modified = true;
					MainForm.Modified();

					m_lvExcept.SelectedItems.Clear();
					foreach (String t in mef.Entries)
					{
						AddExceptionEntry(t).Selected = true;
					}
					m_lvExcept.Sort();
					m_lvExcept.Focus();
				}
			}
		}

		private void toolbtnRemoveClick(object sender, EventArgs e)
		{
			// Does nothing without a selection or if the user declines the confirmation.
			if (m_lvExcept.SelectedItems.Count <= 0) return;
			if (!MsgBoxHlps.MsgBoxQuestion(Res["questionDelete"].Value)) return;
			
			foreach (ListViewItem lvi in m_lvExcept.SelectedItems)
			{
				lvi.Remove();
				m_modified = true;
				MainForm.Modified();
			}			
		}

		private void toolbtnEditClick(object sender, EventArgs e)
		{
			if (m_lvExcept.SelectedItems.Count != 1) return;
			
			ListViewItem lvi = m_lvExcept.SelectedItems[0];
			// Label editing is turned on only for this edit; m_lvExcept_AfterLabelEdit turns it
			// off again.
			m_lvExcept.LabelEdit = true;
			lvi.BeginEdit();
		}

		private void m_lvExcept_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			m_lvExcept.LabelEdit = false;
			// A null label means the user cancelled the edit.
			if (e.Label == null) return;
			String str = e.Label;
			// The ListView is never allowed to apply e.Label itself. The text changes only through
			// EditExceptionEntry, using the validated str or l.
			e.CancelEdit = true;

			if (!CheckEntryHandler(ref str))
			{
				// Do not allow editing if validation fails
				return;
			}

			if (m_formtype == ExceptFormType.ExceptDNSBLIP || m_formtype == ExceptFormType.ExceptDNSWLIP)
			{
				String l = "";
				ulong ip = 0;
				
				// The edit is dropped silently if the text is neither an IP nor a range.
				if (wdbdefs.ValidateGeneral(WDBValidType.WV_IP, str, ref l, 1, ref ip) != 0 && wdbdefs.ValidateGeneral(WDBValidType.IpRange, str, ref l, 1, ref ip) != 0)
					return;

				if (EditExceptionEntry(m_lvExcept.Items[e.Item], l) == null)
				{
					MsgBoxHlps.MsgBoxError(Res["errorSameItem"].Value);
					// Stop editing without allowing the user to save
					return;
				}
				
				// The Tag is replaced only after the text change is accepted, keeping text and
				// stored value in step.
				m_lvExcept.Items[e.Item].Tag = new CWdbIP(ip);
			}
			else
			{
				if (EditExceptionEntry(m_lvExcept.Items[e.Item], str) == null)
				{
					MsgBoxHlps.MsgBoxError(Res["errorSameItem"].Value);
					return;
				}
			}

			m_modified = true;
			MainForm.Modified();
			m_lvExcept.Sort();
		}

		private void m_lvExcept_KeyDown(object sender, KeyEventArgs e)
		{
			// F2 without modifiers and Return both start an edit; Delete asks to remove the
			// selection.
			if (e.KeyCode == Keys.F2 && !e.Alt && !e.Control && !e.Shift)
			{
				toolbtnEditClick(null, null);
			}
			else if (e.KeyCode == Keys.Return)
			{
				toolbtnEditClick(null, null);
			}
			else if (e.KeyCode == Keys.Delete)
			{
				toolbtnRemoveClick(null, null);
			}
		}

		private void m_lvExcept_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			ListViewItemComparer lisorter = (ListViewItemComparer)m_lvExcept.ListViewItemSorter;
			// Changes the column on the shared comparer set in the constructor, then re-sorts.
			lisorter.Column = e.Column;
			m_lvExcept.Sort();
		}

		private void m_lvExcept_DoubleClick(object sender, EventArgs e)
		{
			toolbtnEditClick(sender, e);
		}

		private void m_lvExcept_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateEnablement();
		}

		private void UpdateEnablement()
		{
			// Edit needs exactly one selected item, the same rule toolbtnEditClick checks.
			m_toolbtnEdit.Enabled = (m_lvExcept.SelectedItems.Count == 1);
			m_toolbtnRemove.Enabled = (m_lvExcept.SelectedItems.Count > 0);
		}
		#endregion
	}
}
