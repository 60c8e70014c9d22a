/*
 * Presents a wizard page where the DNS servers are chosen from three sources: every supported
 * network adapter, one selected adapter, or a custom list of IPv4 addresses kept in a list view.
 * OnActivate copies the stored source, adapter id and server list from the main configuration into
 * the controls. OnDeactivate validates them and writes them back, rewriting the server list only
 * when the list was edited since activation. The Test button gathers the servers of the chosen
 * source as unsigned integers and hands them to a test dialog. CAdapterInfo wraps each network
 * interface that passes its filter, supplying the adapter combo box entries and each adapter's
 * IPv4 DNS addresses.
 */
using global::System;
using global::System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using WDBUIHlps.Controls;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

using wdbnet20;


namespace TalriTia
{
   /// <summary>
   /// This class implements the UIFormDNS Form Wizard UI interface.
   /// </summary>
   public class UIFormDNS : Form, IUIForm
   {
      /// <summary>
      /// The toolbar buttons are kept as fields so UpdateEnablement can switch Edit and Remove on
      /// the current selection and Dispose can release them.
      /// </summary>
      private XPToolBarButton m_toolbtnAdd;
      private XPToolBarButton m_toolbtnRemove;
      private XPToolBarButton m_toolbtnEdit;

      /// <summary>
      /// Key of the section in IniConfig.FormStrings that holds this page's title, description and
      /// message texts.
      /// </summary>
      private string m_sresname;
      /// <summary>
      /// Filled lazily by Res on first use and cached afterwards.
      /// </summary>
      private IniSection m_res;
      /// <summary>
      /// Set only by adding, removing or editing custom server entries, and cleared in OnActivate.
      /// OnDeactivate rewrites the stored server list only when it is true, so changing the source
      /// or adapter alone leaves the list untouched.
      /// </summary>
      private bool m_modified;

      private IContainer components;
      private PictureBox m_imglarge;
      private TableLayoutPanel m_mainpanel;
      private Panel panel1;
      private RadioButton m_radCustomDns;
      private ComboBox m_listAdapters;
      private RadioButton m_radThisAdapter;
      private RadioButton m_radAllAdapters;
      private Label m_lblDNSSelection;
      private XPToolBar m_utilitytoolbar;
      private ListView m_lvDNSips;
      private ColumnHeader columnHeader1;
      private Button m_btnTest;

      public UIFormDNS()
      {
         m_sresname = "UIFormDNS";
         // InitializeComponent has to run first, since the adapter list and toolbar setup both use
         // the controls it creates.
         InitializeComponent();
         InitializeAdapterList();
         InitializeToolbar();

         // Set List View Sorter
         m_lvDNSips.ListViewItemSorter = new ListViewItemComparer();
      }


      /////////////////////////////////////////////////////////////
      // IUIForm methods
      /////////////////////////////////////////////////////////////
      /// <summary>
      /// This gets the form resources.
      /// </summary>
      public IniSection Res
      {
         get
         {
            if (m_res == null)
            {
               // The section is looked up once; later calls reuse it.
               m_res = IniConfig.FormStrings[m_sresname];
            }
            return m_res;
         }
      }
      /// <summary>
      /// This gets the form main title.
      /// </summary>
      public string Title
      {
         get
         {
            return Res[ "Title" ].Value;
         }
      }
      /// <summary>
      /// This gets the form side description.
      /// </summary>
      public string Description
      {
         get
         {
            return Res[ "Description" ].Value;
         }
      }
      /// <summary>
      /// This gets the form large image. Image is 48 x 48.
      /// </summary>
      public Image LargeImage
      {
         get
         {
            return m_imglarge.Image;
         }
      }
      /// <summary>
      /// This gets the form panel control.
      /// </summary>
      public Control MainPanel
      {
         get
         {
            return m_mainpanel;
         }
      }
      /// <summary>
      /// This is called when the form is going to be activated.
      /// </summary>
      /// <returns></returns>
      public bool OnActivate()
      {
         // Starts a fresh edit session. Loading the stored list below goes through AddDnsIP, which
         // does not set the flag, so only later user edits mark the list as changed.
         m_modified = false;

         WDBDnsSrc oSrc = (WDBDnsSrc)DBMan.MainCfg[ (WDBID)WDBIDs.IMF
            ].get_PropDat( (WDBID)WDBIDs.IMF_DnsSrc
            );

         // Name Server Selections
         m_radAllAdapters.Checked = false;
         m_radThisAdapter.Checked = false;
         m_radCustomDns.Checked = false;
         // Exactly one radio button ends up checked; a stored value outside the three known
         // sources falls back to all adapters.
         switch( oSrc )
         {
            case WDBDnsSrc.WDBDnsSrc_AllAdapters:
               m_radAllAdapters.Checked = true;
               break;
            case WDBDnsSrc.WDBDnsSrc_ThisAdapter:
               m_radThisAdapter.Checked = true;
               break;
            case WDBDnsSrc.WDBDnsSrc_Custom:
               m_radCustomDns.Checked = true;
               break;
            default:
               m_radAllAdapters.Checked = true;
               break;
         }

         // Adapter Selection
         SelectAdapter( (string)DBMan.MainCfg[ (WDBID)WDBIDs.IMF
            ].get_PropDat( (WDBID)WDBIDs.IMF_DnsAdapter
            ) );

         // Custom Server IPs
         m_lvDNSips.Items.Clear();
         IWDBCollection oips = (IWDBCollection)DBMan.MainCfg[ (WDBID)WDBIDs.IMF
            ].get_PropDat( (WDBID)WDBIDs.IMF_DnsServList
            );
         // Each stored entry is an int holding a packed IPv4 address. IP2String turns it into
         // dotted text, and AddDnsIP skips text that is already present.
         foreach( int uip in oips )
         {
            AddDnsIP( IP2String( uip ) );
         }

         // Update Enablement
         UpdateEnablement();

         return true;
      }
      /// <summary>
      /// This is called when the form is going to be deactivated.
      /// </summary>
      /// <returns></returns>
      public bool OnDeactivate()
      {
         // Validate Configuration
         if( !IsValidConfig() )
         {
            // Leaving the page is refused while the custom list is empty or no adapter is chosen
            // for the single-adapter source; IsValidConfig has already shown the message.
            return false;
         }


         // Selection Method 
         if( m_radThisAdapter.Checked )
         {
            // The stored source follows the checked radio button, with all adapters as the
            // fallback when neither of the other two is checked.
            DBMan.MainCfg[ (WDBID)WDBIDs.IMF
            ].set_PropDat( (WDBID)WDBIDs.IMF_DnsSrc, WDBDnsSrc.WDBDnsSrc_ThisAdapter );
         }
         else if( m_radCustomDns.Checked )
         {
            DBMan.MainCfg[ (WDBID)WDBIDs.IMF
            ].set_PropDat( (WDBID)WDBIDs.IMF_DnsSrc, WDBDnsSrc.WDBDnsSrc_Custom );
         }
         else
         {
            DBMan.MainCfg[ (WDBID)WDBIDs.IMF
            ].set_PropDat( (WDBID)WDBIDs.IMF_DnsSrc, WDBDnsSrc.WDBDnsSrc_AllAdapters);
         }


         // Adapter Id
         CAdapterInfo ainfo = (CAdapterInfo)m_listAdapters.SelectedItem;
         // The adapter id is saved for every source, so an earlier choice survives switching to
         // another source. The placeholder entry, or no selection, stores an empty string.
         DBMan.MainCfg[ (WDBID)WDBIDs.IMF
         ].set_PropDat( (WDBID)WDBIDs.IMF_DnsAdapter, ( ainfo == null ) ? "" : ainfo.AdapterId );


         // Save only if Modified
         if( m_modified )
         {
            // Custom Server IPs
            IWDBCollection oips = (IWDBCollection)DBMan.MainCfg[ (WDBID)WDBIDs.IMF
               ].get_PropDat( (WDBID)WDBIDs.IMF_DnsServList
               );
            // The stored collection is emptied one entry at a time from the front, then refilled
            // in list view order.
            while( oips.Count > 0 )
            {
               oips.Remove( 0 );
            }
            foreach( ListViewItem lvitem in m_lvDNSips.Items )
            {
               // Text that does not parse becomes 0 through String2IP; the uint result is cast
               // back to the int form the collection holds.
               oips.Add( (int)String2IP( lvitem.Text ) );
            }
         }


         // Save ListView State
         ListViewStatePersist.SaveState( this, m_lvDNSips );


         return true;
      }
      /// <summary>
      /// This is called when the form is attached to the main form.
      /// </summary>
      public void OnAttach()
      {
         // Load ListView State
         ListViewStatePersist.LoadState( this, m_lvDNSips );
      }


      /////////////////////////////////////////////////////////////
      // Private form management
      /////////////////////////////////////////////////////////////
      private void InitializeToolbar()
      {
         // Each button is bound to its click handler here; the parameterless buttons follow Remove
         // and Edit in the toolbar's order.
         m_toolbtnAdd = new XPToolBarButton(
            "new_24x24.png", "Add", new EventHandler( toolbtnAddClick )
            );
         m_utilitytoolbar.AddButton( m_toolbtnAdd );

         m_toolbtnRemove = new XPToolBarButton(
            "remove_24x24.png", "Remove", new EventHandler( toolbtnRemoveClick )
            );
         m_utilitytoolbar.AddButton( m_toolbtnRemove );
         m_utilitytoolbar.AddButton( new XPToolBarButton() );

         m_toolbtnEdit = new XPToolBarButton(
            "edit_24x24.png", "Edit", new EventHandler( toolbtnEditClick )
            );
         m_utilitytoolbar.AddButton( m_toolbtnEdit );
         m_utilitytoolbar.AddButton( new XPToolBarButton() );
      }
      /// <summary>
      /// Index 0 is always a placeholder built from null, which has an empty id and displays the
      /// select prompt. Only interfaces passing CAdapterInfo.IsSupported follow it.
      /// </summary>
      private void InitializeAdapterList()
      {
         // First Item is just a "<Select a Network Adapter>"
         m_listAdapters.Items.Add( new CAdapterInfo( null));

         // Query network adapter information
         NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
         foreach( NetworkInterface adapter in adapters )
         {
            if( CAdapterInfo.IsSupported( adapter ) )
            {
               m_listAdapters.Items.Add( new CAdapterInfo( adapter ) );
            }
         }
      }
      /// <summary>
      /// Falls back to the placeholder at index 0, then picks the first entry whose id matches sId
      /// ignoring case. An empty id matches the placeholder itself. The id of an adapter no longer
      /// present or no longer supported leaves the placeholder selected, which IsValidConfig then
      /// rejects for the single-adapter source.
      /// </summary>
      private void SelectAdapter( string sId )
      {
         m_listAdapters.SelectedIndex = 0;
         foreach( CAdapterInfo ai in m_listAdapters.Items )
         {
            if( String.Compare( ai.AdapterId, sId, true ) == 0 )
            {
               m_listAdapters.SelectedItem = ai;
               break;
            }
         }
      }
      /// <summary>
      /// Checks only what the checked source needs: a non-empty list for custom servers, or a real
      /// adapter rather than the placeholder with its empty id for the single-adapter source. On
      /// failure it shows the matching message from Res, focuses the control at fault and returns
      /// false; the all-adapters source always passes.
      /// </summary>
      private bool IsValidConfig()
      {
         // Custom list is not empty
         if( m_radCustomDns.Checked && ( m_lvDNSips.Items.Count <= 0 ) )
         {
            MsgBoxHlps.MsgBoxError( Res[ "errorDNSListEmpty" ].Value );
            m_lvDNSips.Focus();
            return false;
         }

         // Adapter selected
         CAdapterInfo ainfo = (CAdapterInfo)m_listAdapters.SelectedItem;
         if( m_radThisAdapter.Checked )
         {
            if( ( ainfo == null ) || ( ainfo.AdapterId.Length == 0 ) )
            {
               MsgBoxHlps.MsgBoxError( Res[ "errorSelectAdapter" ].Value );
               m_listAdapters.Focus();
               return false;
            }
         }

         return true;
      }
      /// <summary>
      /// Unpacks the int from the lowest byte upward into ip4[3] down to ip4[0], so the highest
      /// byte prints first. For example, bits 0xC0A80001 give bytes 192, 168, 0, 1 and the text
      /// 192.168.0.1. A negative int is sign-extended into the long, but each step keeps only the
      /// low eight bits, so the four bytes are unaffected.
      /// </summary>
      private string IP2String( int uIP )
      {
         byte [] ip4 = new byte [ 4 ];
         long longIP = uIP;
         for( int i = 3; i >= 0; i-- )
         {
            ip4[ i ] = (byte)( longIP & 0xFF );
            longIP >>= 8;
         }
         return String.Format( "{0}.{1}.{2}.{3}", ip4[ 0 ], ip4[ 1 ], ip4[ 2 ], ip4[ 3 ] );
      }
      /// <summary>
      /// Any text IPAddress.Parse rejects, null included, is caught and yields 0 instead of an
      /// exception; otherwise CWdbIP.IP2UINT packs the parsed address.
      /// </summary>
      private uint String2IP( string sIP )
      {
         IPAddress ipaddr = null;

         try
         {
            ipaddr = IPAddress.Parse( sIP );
         }
         catch
         {
            ipaddr = null;
         }
         if( ipaddr != null )
         {
            return CWdbIP.IP2UINT( ipaddr );
         }
         return 0;
      }
      /// <summary>
      /// Keeps the list free of duplicates. When an item with the same text, ignoring case, already
      /// exists, its text is replaced by sIP and that item is returned so the caller can still
      /// select it; otherwise a new item is appended.
      /// </summary>
      private ListViewItem AddDnsIP( string sIP )
      {
         // Look for duplicate
         foreach( ListViewItem lvitem in m_lvDNSips.Items )
         {
            if( String.Compare( lvitem.Text, sIP, true ) == 0 )
            {
               lvitem.Text = sIP;
               return lvitem;
            }
         }

         // Not found
         return m_lvDNSips.Items.Add( sIP );
      }
      /// <summary>
      /// Returns null when another item already has the same text ignoring case. The item being
      /// edited is skipped, so changing only the letter case of its own text is allowed.
      /// </summary>
      private ListViewItem EditDnsIP( ListViewItem lvi, string str )
      {
         // Look for duplicate
         foreach( ListViewItem lvitem in m_lvDNSips.Items )
         {
            if( ( String.Compare( lvitem.Text, str, true ) == 0 ) && ( lvitem != lvi ) )
            {
               // Found Duplicate
               return null;
            }
         }

         // Not found
         return UpdateDnsIP( lvi, str );
      }
      private ListViewItem UpdateDnsIP( ListViewItem lvi, string str )
      {
         lvi.Text = str;
         return lvi;
      }



      /// <summary>
      /// This is called when the toolbar add option is clicked.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void toolbtnAddClick( object sender, EventArgs e )
      {
         // CheckEntryHandler is handed to the entry dialog as its entry check, and the dialog is
         // disposed when the block ends.
         using( MultipleEntryForm form = new MultipleEntryForm( "IPAddressesForm", new MultipleEntryForm.CheckEntryEvent( CheckEntryHandler ) ) )
         {
            if( form.ShowDialog() != DialogResult.OK )
            {
               return;
            }

            // A confirmed dialog counts as a change even if every entry was already in the list.
            m_modified = true;
            MainForm.Modified();

            // Only the added or matching entries end up selected; the list is then re-sorted with
            // the current comparer.
            m_lvDNSips.SelectedItems.Clear();
            foreach( string sip in form.Entries )
            {
               ListViewItem lvitem = AddDnsIP( sip );
               lvitem.Selected = true;
            }
            m_lvDNSips.Sort();
            m_lvDNSips.Focus();
         }
      }
      /// <summary>
      /// This is called when the toolbar remove option is clicked.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void toolbtnRemoveClick( object sender, EventArgs e )
      {
         // Nothing happens without a selection or when the user declines the confirmation; each
         // removed item marks the list as modified.
         if( m_lvDNSips.SelectedItems.Count <= 0 )
         {
            return;
         }

         // Confirmation dialog box
         if( !MsgBoxHlps.MsgBoxQuestion( Res["questionDelete"].Value ) )
         {
            return;
         }

         // Remove all Items
         foreach( ListViewItem lvitem in m_lvDNSips.SelectedItems )
         {
            lvitem.Remove();
            m_modified = true;
            MainForm.Modified();
         }
      }
      /// <summary>
      /// This is called when the toolbar edit option is clicked.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void toolbtnEditClick( object sender, EventArgs e )
      {
         // Editing needs exactly one selected item. LabelEdit is switched on only for this edit
         // and off again in m_lvDNSips_AfterLabelEdit, so label editing is otherwise disabled.
         if( m_lvDNSips.SelectedItems.Count != 1 )
         {
            return;
         }
         ListViewItem lvitem = m_lvDNSips.SelectedItems[ 0 ];
         m_lvDNSips.LabelEdit = true;
         lvitem.BeginEdit();
      }
      /// <summary>
      /// Validates the entry with the IPSIMPLE rule of DBMan.ValidateTextData, which may rewrite it
      /// through the ref parameter; both the add dialog and in-place edits go through here.
      /// </summary>
      private bool CheckEntryHandler( ref string sentry )
      {
         return DBMan.ValidateTextData( "::IPSIMPLE::", ref sentry );
      }
      private void m_lvDNSips_AfterLabelEdit( object sender, LabelEditEventArgs e )
      {
         // Label editing is turned off again whatever the outcome.
         m_lvDNSips.LabelEdit = false;

         // A null label means the edit ended without new text, so nothing changes.
         if( e.Label == null )
         {
            return;
         }
         string sentry = e.Label;

         // The edit is always cancelled so the list view never applies the raw typed text. When
         // the text passes the check, the possibly rewritten text is applied through EditDnsIP
         // instead. Failing text silently keeps the old label, while a duplicate shows
         // errorSameItem.
         e.CancelEdit = true;
         if( !CheckEntryHandler( ref sentry ) )
         {
            return;
         }

         if( EditDnsIP( m_lvDNSips.Items[ e.Item ], sentry ) == null )
         {
            MsgBoxHlps.MsgBoxError( Res[ "errorSameItem" ].Value );
            return;
         }

         m_modified = true;
         MainForm.Modified();
         m_lvDNSips.Sort();
      }
      private void m_lvDNSips_ColumnClick( object sender, ColumnClickEventArgs e )
      {
         // The comparer set in the constructor is reused; only its Column changes before the list
         // is sorted again.
         ListViewItemComparer _comparer = (ListViewItemComparer)m_lvDNSips.ListViewItemSorter;
         // Set the column that will be sorted.
         _comparer.Column = e.Column;

         // Perform the sort with these new sort options.
         m_lvDNSips.Sort();
      }
      /// <summary>
      /// A double-click behaves like the Edit button.
      /// </summary>
      private void m_lvDNSips_DoubleClick( object sender, EventArgs e )
      {
         toolbtnEditClick( sender, e );
      }
      private void m_lvDNSips_KeyDown( object sender, KeyEventArgs e )
      {
         // F2 with no modifier key and Enter start an edit, and Delete removes the selection after
         // confirmation; the called handlers do not use the null sender and arguments.
         if( ( e.KeyCode == Keys.F2 ) && !e.Alt && !e.Control && !e.Shift )
         {
            toolbtnEditClick( null, null );
         }
         else if( e.KeyCode == Keys.Enter )
         {
            toolbtnEditClick( null, null );
         }
         else if( e.KeyCode == Keys.Delete )
         {
            toolbtnRemoveClick( null, null );
         }
      }
      private void m_lvDNSips_SelectedIndexChanged( object sender, EventArgs e )
      {
         UpdateEnablement();
      }
      /// <summary>
      /// Each radio handler refreshes the enabled controls and reports a change to MainForm; these
      /// handlers also run when OnActivate sets Checked in code.
      /// </summary>
      private void m_radAllAdapters_CheckedChanged( object sender, EventArgs e )
      {
         UpdateEnablement();
         MainForm.Modified();
      }
      private void m_radThisAdapter_CheckedChanged( object sender, EventArgs e )
      {
         UpdateEnablement();
         MainForm.Modified();
      }
      private void m_radCustomDns_CheckedChanged( object sender, EventArgs e )
      {
         UpdateEnablement();
         MainForm.Modified();
      }
      /// <summary>
      /// Reported to MainForm without touching m_modified, since the adapter id is saved on every
      /// deactivation anyway.
      /// </summary>
      private void m_listAdapters_SelectedIndexChanged( object sender, EventArgs e )
      {
         MainForm.Modified();
      }



      #region DNS Queries
      // Note: adapters are already filtered
      private ICollection<uint> GetDNSIP_AllAdapters()
      {
         // Merges the IPv4 DNS servers of every combo box entry, keeping the first occurrence of
         // each; the placeholder contributes nothing because its list is empty. The entries are
         // the snapshots taken when the form was built.
         List<uint> dns = new List<uint>();
         foreach( CAdapterInfo ainfo in m_listAdapters.Items )
         {
            foreach( IPAddress ipaddr in ainfo.DNSIPs )
            {
               uint uip = CWdbIP.IP2UINT( ipaddr );
               if( !dns.Contains( uip ) )
               {
                  dns.Add( uip );
               }
            }
         }
         return dns;
      }
      // Note: adapters are already filtered
      private ICollection<uint> GetDNSIP_ThisAdapters()
      {
         // Returns the selected adapter's servers without repeats, or an empty list when nothing
         // is selected; the placeholder also yields an empty list.
         List<uint> dns = new List<uint>();
         CAdapterInfo ainfo = (CAdapterInfo)m_listAdapters.SelectedItem;
         if( ainfo == null )
         {
            return dns;
         }
         foreach( IPAddress ipaddr in ainfo.DNSIPs )
         {
            uint uip = CWdbIP.IP2UINT( ipaddr );
            if( !dns.Contains( uip ) )
            {
               dns.Add( uip );
            }
         }
         return dns;
      }
      private ICollection<uint> GetDNSIP_Custom()
      {
         // Parses each item's text and drops repeats, keeping list view order.
         List<uint> dns = new List<uint>();
         foreach( ListViewItem lvitem in m_lvDNSips.Items )
         {
            uint uip = CWdbIP.IP2UINT( IPAddress.Parse( lvitem.Text ) );
            if( !dns.Contains( uip ) )
            {
               dns.Add( uip );
            }
         }
         return dns;
      }
      #endregion



      private void m_btnTest_Click( object sender, EventArgs e )
      {
         // IsValidConfig runs first, so an empty custom list or an unselected adapter shows its
         // message and no test dialog opens. The branches follow the radio buttons, with custom as
         // the remaining case.
         if( IsValidConfig() )
         {
            ICollection<uint> dns;
            if( m_radAllAdapters.Checked )
            {
               dns = GetDNSIP_AllAdapters();
            }
            else if( m_radThisAdapter.Checked )
            {
               dns = GetDNSIP_ThisAdapters();
            }
            else
            {
               dns = GetDNSIP_Custom();
            }
            using( UIDNSTest form = new UIDNSTest( dns ) )
            {
               form.ShowDialog();
            }
         }
      }

      private void UpdateEnablement()
      {
         // Everything is disabled first, then only the controls of the checked source are enabled:
         // the adapter combo box for one adapter, the list and toolbar for custom servers.
         m_lvDNSips.Enabled = m_utilitytoolbar.Enabled = m_listAdapters.Enabled = false;
         if( m_radThisAdapter.Checked )
         {
            m_listAdapters.Enabled = true;
         }
         else if( m_radCustomDns.Checked )
         {
            m_lvDNSips.Enabled = m_utilitytoolbar.Enabled = true;
         }

         // Edit needs the toolbar enabled and exactly one selected item, while Remove needs at
         // least one, so with two items selected only Remove is enabled.
         m_toolbtnEdit.Enabled = m_utilitytoolbar.Enabled && ( m_lvDNSips.SelectedItems.Count == 1 );
         m_toolbtnRemove.Enabled = m_utilitytoolbar.Enabled && ( m_lvDNSips.SelectedItems.Count > 0 );
      }

      /// <summary>
      /// This cleans up the form.
      /// </summary>
      /// <param name="disposing"></param>
      protected override void Dispose( bool disposing )
      {
         // The toolbar buttons are created in InitializeToolbar rather than in the designer
         // container, so they are disposed here alongside components.
         if( disposing )
         {
            if( components != null )
            {
               components.Dispose();
            }

            // Toolbar items
            if( m_toolbtnAdd != null ) m_toolbtnAdd.Dispose();
            if( m_toolbtnRemove != null ) m_toolbtnRemove.Dispose();
            if( m_toolbtnEdit != null ) m_toolbtnEdit.Dispose();
         }

         base.Dispose( disposing );
      }

      #region Windows Form Designer generated code
      /// <summary>
      /// Lays out the page in a one-column table: row 0 holds the source options panel, row 1 the
      /// toolbar, and row 2 the server list, which takes the remaining height. The list view, radio
      /// button, combo box and Test button handlers are wired here.
      /// </summary>
      private void InitializeComponent()
      {
         this.m_imglarge = new PictureBox();
         this.m_mainpanel = new TableLayoutPanel();
         this.m_lvDNSips = new ListView();
         this.columnHeader1 = new ColumnHeader();
         this.m_utilitytoolbar = new XPToolBar();
         this.panel1 = new Panel();
         this.m_radCustomDns = new RadioButton();
         this.m_listAdapters = new ComboBox();
         this.m_radThisAdapter = new RadioButton();
         this.m_radAllAdapters = new RadioButton();
         this.m_lblDNSSelection = new Label();
         this.m_btnTest = new Button();
         ( (ISupportInitialize)( this.m_imglarge ) ).BeginInit();
         this.m_mainpanel.SuspendLayout();
         this.panel1.SuspendLayout();
         this.SuspendLayout();
         // 
         // m_imglarge
         // 
         this.m_imglarge.BorderStyle = BorderStyle.FixedSingle;
         this.m_imglarge.Image = global::TalriTia.Properties.Resources.dns_48x48;
         this.m_imglarge.Location = new Point( 531, 27 );
         this.m_imglarge.Name = "m_imglarge";
         this.m_imglarge.Size = new Size( 50, 50 );
         this.m_imglarge.TabIndex = 0;
         this.m_imglarge.TabStop = false;
         // 
         // m_mainpanel
         // 
         this.m_mainpanel.ColumnCount = 1;
         this.m_mainpanel.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100F ) );
         this.m_mainpanel.Controls.Add( this.m_lvDNSips, 0, 2 );
         this.m_mainpanel.Controls.Add( this.m_utilitytoolbar, 0, 1 );
         this.m_mainpanel.Controls.Add( this.panel1, 0, 0 );
         this.m_mainpanel.Location = new Point( 24, 21 );
         this.m_mainpanel.Margin = new Padding( 0 );
         this.m_mainpanel.Name = "m_mainpanel";
         this.m_mainpanel.RowCount = 3;
         this.m_mainpanel.RowStyles.Add( new RowStyle() );
         this.m_mainpanel.RowStyles.Add( new RowStyle() );
         this.m_mainpanel.RowStyles.Add( new RowStyle( SizeType.Percent, 100F ) );
         this.m_mainpanel.Size = new Size( 504, 348 );
         this.m_mainpanel.TabIndex = 1;
         // 
         // m_lvDNSips
         // 
         this.m_lvDNSips.Columns.AddRange( new ColumnHeader[] { this.columnHeader1 } );
         this.m_lvDNSips.Dock = DockStyle.Fill;
         this.m_lvDNSips.FullRowSelect = true;
         this.m_lvDNSips.HideSelection = false;
         this.m_lvDNSips.Location = new Point( 3, 198 );
         this.m_lvDNSips.Name = "m_lvDNSips";
         this.m_lvDNSips.Size = new Size( 498, 147 );
         this.m_lvDNSips.TabIndex = 2;
         this.m_lvDNSips.UseCompatibleStateImageBehavior = false;
         this.m_lvDNSips.View = View.Details;
         this.m_lvDNSips.AfterLabelEdit += new LabelEditEventHandler( this.m_lvDNSips_AfterLabelEdit );
         this.m_lvDNSips.ColumnClick += new ColumnClickEventHandler( this.m_lvDNSips_ColumnClick );
         this.m_lvDNSips.SelectedIndexChanged += new EventHandler( this.m_lvDNSips_SelectedIndexChanged );
         this.m_lvDNSips.DoubleClick += new EventHandler( this.m_lvDNSips_DoubleClick );
         this.m_lvDNSips.KeyDown += new KeyEventHandler( this.m_lvDNSips_KeyDown );
         // 
         // columnHeader1
         // 
         this.columnHeader1.Width = 430;
         // 
         // m_utilitytoolbar
         // 
         this.m_utilitytoolbar.BackColor = SystemColors.ControlLightLight;
         this.m_utilitytoolbar.BackColor2 = SystemColors.Control;
         this.m_utilitytoolbar.BorderColor = SystemColors.ControlDarkDark;
         this.m_utilitytoolbar.BorderFixedSingle = false;
         this.m_utilitytoolbar.Dock = DockStyle.Top;
         this.m_utilitytoolbar.GradientType = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
         this.m_utilitytoolbar.ImageSize = new Size( 24, 24 );
         this.m_utilitytoolbar.Location = new Point( 3, 158 );
         this.m_utilitytoolbar.Name = "m_utilitytoolbar";
         this.m_utilitytoolbar.Size = new Size( 498, 34 );
         this.m_utilitytoolbar.TabIndex = 1;
         this.m_utilitytoolbar.UniformWidth = false;
         this.m_utilitytoolbar.Vertical = false;
         this.m_utilitytoolbar.WrapButtons = false;
         // 
         // panel1
         // 
         this.panel1.Controls.Add( this.m_btnTest );
         this.panel1.Controls.Add( this.m_radCustomDns );
         this.panel1.Controls.Add( this.m_listAdapters );
         this.panel1.Controls.Add( this.m_radThisAdapter );
         this.panel1.Controls.Add( this.m_radAllAdapters );
         this.panel1.Controls.Add( this.m_lblDNSSelection );
         this.panel1.Location = new Point( 3, 3 );
         this.panel1.Name = "panel1";
         this.panel1.Size = new Size( 498, 149 );
         this.panel1.TabIndex = 0;
         // 
         // m_radCustomDns
         // 
         this.m_radCustomDns.AutoSize = true;
         this.m_radCustomDns.Location = new Point( 30, 113 );
         this.m_radCustomDns.Name = "m_radCustomDns";
         this.m_radCustomDns.Size = new Size( 94, 17 );
         this.m_radCustomDns.TabIndex = 4;
         this.m_radCustomDns.TabStop = true;
         this.m_radCustomDns.Text = "radCustomDns";
         this.m_radCustomDns.UseVisualStyleBackColor = true;
         this.m_radCustomDns.CheckedChanged += new EventHandler( this.m_radCustomDns_CheckedChanged );
         // 
         // m_listAdapters
         // 
         this.m_listAdapters.DropDownStyle = ComboBoxStyle.DropDownList;
         this.m_listAdapters.FormattingEnabled = true;
         this.m_listAdapters.Location = new Point( 39, 86 );
         this.m_listAdapters.Name = "m_listAdapters";
         this.m_listAdapters.Size = new Size( 341, 21 );
         this.m_listAdapters.TabIndex = 3;
         this.m_listAdapters.SelectedIndexChanged += new EventHandler( this.m_listAdapters_SelectedIndexChanged );
         // 
         // m_radThisAdapter
         // 
         this.m_radThisAdapter.AutoSize = true;
         this.m_radThisAdapter.Location = new Point( 30, 63 );
         this.m_radThisAdapter.Name = "m_radThisAdapter";
         this.m_radThisAdapter.Size = new Size( 97, 17 );
         this.m_radThisAdapter.TabIndex = 2;
         this.m_radThisAdapter.TabStop = true;
         this.m_radThisAdapter.Text = "radThisAdapter";
         this.m_radThisAdapter.UseVisualStyleBackColor = true;
         this.m_radThisAdapter.CheckedChanged += new EventHandler( this.m_radThisAdapter_CheckedChanged );
         // 
         // m_radAllAdapters
         // 
         this.m_radAllAdapters.AutoSize = true;
         this.m_radAllAdapters.Location = new Point( 30, 40 );
         this.m_radAllAdapters.Name = "m_radAllAdapters";
         this.m_radAllAdapters.Size = new Size( 93, 17 );
         this.m_radAllAdapters.TabIndex = 1;
         this.m_radAllAdapters.TabStop = true;
         this.m_radAllAdapters.Text = "radAllAdapters";
         this.m_radAllAdapters.UseVisualStyleBackColor = true;
         this.m_radAllAdapters.CheckedChanged += new EventHandler( this.m_radAllAdapters_CheckedChanged );
         // 
         // m_lblDNSSelection
         // 
         this.m_lblDNSSelection.AutoSize = true;
         this.m_lblDNSSelection.Location = new Point( 12, 12 );
         this.m_lblDNSSelection.Name = "m_lblDNSSelection";
         this.m_lblDNSSelection.Size = new Size( 84, 13 );
         this.m_lblDNSSelection.TabIndex = 0;
         this.m_lblDNSSelection.Text = "lblDNSSelection";
         // 
         // m_btnTest
         // 
         this.m_btnTest.Location = new Point( 305, 12 );
         this.m_btnTest.Name = "m_btnTest";
         this.m_btnTest.Size = new Size( 75, 23 );
         this.m_btnTest.TabIndex = 2;
         this.m_btnTest.Text = "&Test";
         this.m_btnTest.UseVisualStyleBackColor = true;
         this.m_btnTest.Click += new EventHandler( this.m_btnTest_Click );
         // 
         // UIFormDNS
         // 
         this.AutoScaleMode = AutoScaleMode.Inherit;
         this.ClientSize = new Size( 590, 378 );
         this.Controls.Add( this.m_mainpanel );
         this.Controls.Add( this.m_imglarge );
         this.Name = "UIFormDNS";
         this.Text = "UIFormDNS";
         ( (ISupportInitialize)( this.m_imglarge ) ).EndInit();
         this.m_mainpanel.ResumeLayout( false );
         this.panel1.ResumeLayout( false );
         this.panel1.PerformLayout();
         this.ResumeLayout( false );
      }
      #endregion
   }



   #region CAdapterInfo
   /// <summary>
   /// Snapshot of one network interface taken at construction: trimmed id, display name and IPv4
   /// DNS servers. A null or unsupported adapter leaves the id, name and DNS list empty, which is
   /// how the placeholder entry is built.
   /// </summary>
   internal class CAdapterInfo
   {
      public CAdapterInfo( NetworkInterface adapter )
      {
         if( ( adapter != null ) && IsSupported( adapter ) )
         {
            // The display name prefers Description, then Name, then the id itself.
            m_sAdapterId = NormalizeGUID( adapter.Id );
            if( ( adapter.Description != null ) && ( adapter.Description.Length > 0 ) )
            {
               m_sAdapterName = adapter.Description;
            }
            else if( ( adapter.Name != null ) && ( adapter.Name.Length > 0 ) )
            {
               m_sAdapterName = adapter.Name;
            }
            else
            {
               m_sAdapterName = m_sAdapterId;
            }

            // Get DNS IP list
            IPAddressCollection dnsipsinfo = adapter.GetIPProperties().DnsAddresses;
            // Only IPv4 addresses are kept; any others the interface reports are dropped.
            foreach( IPAddress ipinfo in dnsipsinfo )
            {
               if( ipinfo.AddressFamily == AddressFamily.InterNetwork )
               {
                  m_dnsIPs.Add( ipinfo );
               }
            }
         }
      }

      /// <summary>
      /// Trims surrounding whitespace and maps null to an empty string, so an id is empty exactly
      /// when it is missing or blank.
      /// </summary>
      private static string NormalizeGUID( string sId )
      {
         if( sId != null ) return sId.Trim();
         return "";
      }
      // A supported adapter is NOT "Loopback", is "UP" and supports IPv4 plus has assigned list of DNS server IPv4
      public static bool IsSupported( NetworkInterface adapter )
      {
         // Id must exist.
         if( ( adapter.Id == null ) || ( NormalizeGUID( adapter.Id ).Length == 0 ) )
         {
            return false;
         }

         // Adapter must NOT be "Loopback"
         if( adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback )
         {
            return false;
         }

         // Must be "up"
         if( adapter.OperationalStatus != OperationalStatus.Up )
         {
            return false;
         }

         // Must support IPv4
         if( !adapter.Supports( NetworkInterfaceComponent.IPv4 ) )
         {
            return false;
         }

         // Get IP Properties
         IPInterfaceProperties ipprop = adapter.GetIPProperties();
         if( ipprop == null )
         {
            return false;
         }

         // Assign DNS (Must have at leaste one, which is always supported)
         IPAddressCollection dnscol = ipprop.DnsAddresses;
         if( ( dnscol == null ) || ( dnscol.Count <= 0 ) )
         {
            return false;
         }
         // At least one DNS address must be IPv4. An adapter listing only IPv6 servers is
         // rejected, so an adapter is listed only if it had an IPv4 server when checked.
         bool boolIPv4 = false;
         foreach( IPAddress dnsip in dnscol )
         {
            boolIPv4 = boolIPv4 || ( dnsip.AddressFamily == AddressFamily.InterNetwork );
         }
         if( !boolIPv4 )
         {
            return false;
         }

         return true;
      }


      /// <summary>
      /// The combo box shows this text; an empty name, as on the placeholder, shows the prompt
      /// instead.
      /// </summary>
      public override string ToString()
      {
         if( m_sAdapterName.Length != 0 )
         {
            return m_sAdapterName;
         }
         else
         {
            return "<select a network adapter>";
         }
      }
      public string AdapterId
      {
         get
         {
            return m_sAdapterId;
         }
      }
      public string AdpaterName
      {
         get
         {
            return m_sAdapterName;
         }
      }
      /// <summary>
      /// Returns the internal list itself, so callers see any changes made through it.
      /// </summary>
      public ICollection<IPAddress> DNSIPs
      {
         get
         {
            return m_dnsIPs;
         }
      }

      private string m_sAdapterId = "";
      private string m_sAdapterName = "";
      private List<IPAddress> m_dnsIPs = new List<IPAddress>();
   }
   #endregion // CAdapterInfo


}
