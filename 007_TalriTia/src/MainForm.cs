/*
 * Hosts a settings shell: a tree of settings pages on the left and the active page's panel on the
 * right, under a header and a toolbar. Main lets only one process run by using a named mutex.
 * Form1_Load then builds the tree with FormAdd, storing each page in its node's Tag, and
 * FormContainerStart selects the start page. Every tree selection first runs PreSelect, which
 * deactivates the old page and records history, and then PostSelect, which activates the new page
 * through FormActivate. Pages call back through the static s_mainform to enable Apply, jump to a
 * page or flag a service restart, and both Apply and closing commit through DBMan.
 */
using System;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;

using WDBUIHlps;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Controls;

namespace TalriTia
{
	/// <summary>
	/// The layout comes from the designer; navigation, history, activation and committing are
	/// driven by tree and toolbar events on the UI thread.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
        #region Members

        /// <summary>
        /// String section for this form from the INI configuration; it supplies the control
        /// captions and the save question asked on closing.
        /// </summary>
        private IniSection m_res = IniConfig.FormStrings["MainForm"];
        /// <summary>
        /// Pages whose MainPanel has already been placed in m_uiformcontainer; FormActivate checks
        /// this list so each panel is added once, on its first activation, and stays there
        /// afterwards.
        /// </summary>
        private System.Collections.ArrayList m_uiforms = new System.Collections.ArrayList();
        /// <summary>
        /// Set in the constructor; the static accessors below all go through it, so they need the
        /// form to exist first.
        /// </summary>
        private static MainForm s_mainform = null;
        /// <summary>
        /// Set by pages through ServiceNeedsRestart; SaveAllChanges reads it after a commit,
        /// requests the restart and clears it, so one restart follows any number of flagged changes
        /// made before a save.
        /// </summary>
        private bool m_serviceneedsrestart = false;

        #endregion

        #region Dispose

        /// <summary>
        /// Besides the designer container, the seven toolbar buttons built in InitializeToolbar are
        /// disposed here by hand, since they are not created through components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                if (m_toolbtnBack != null)
                    m_toolbtnBack.Dispose();
                if (m_toolbtnForward != null)
                    m_toolbtnForward.Dispose();
                if (m_toolbtnCategories != null)
                    m_toolbtnCategories.Dispose();
                if (m_toolbtnFolderUp != null)
                    m_toolbtnFolderUp.Dispose();
                if (m_toolbtnHome != null)
                    m_toolbtnHome.Dispose();
                if (m_toolbtnApply != null)
                    m_toolbtnApply.Dispose();
                if (m_toolbtnRefresh != null)
                    m_toolbtnRefresh.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Designer

		/// <summary>
		/// panel2 is an 8-pixel gap below the toolbar, panel3 is the 58-pixel header holding the
		/// large image, title and description, and panel5 is an 8-pixel gap between that image and
		/// the text.
		/// </summary>
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel5;
		private WDBUIHlps.Controls.XPToolBar m_maintoolbar;
		private System.Windows.Forms.Label m_labeldescription;
		private System.Windows.Forms.Label m_labeltitle;
        private System.Windows.Forms.PictureBox m_imagelarge;
        private System.Windows.Forms.Panel m_uiformcontainer;
		private System.Windows.Forms.TreeView m_formtree;
		private System.Windows.Forms.ImageList m_imglistformtree;
        private System.Windows.Forms.Splitter m_mainsplitter;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

		/// <summary>
		/// Docked controls are laid out from the last added to the first, so the toolbar is added
		/// last and takes the top edge first, followed by the gap, the tree on the left, the
		/// splitter, the header, and finally the container, which fills what is left. The tree's
		/// 16-pixel item height matches its 16x16 image list, and turning HideSelection off keeps
		/// the current page highlighted when the tree loses focus.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
            this.m_maintoolbar = new WDBUIHlps.Controls.XPToolBar();
            this.panel2 = new System.Windows.Forms.Panel();
            this.m_formtree = new System.Windows.Forms.TreeView();
            this.m_imglistformtree = new System.Windows.Forms.ImageList(this.components);
            this.m_mainsplitter = new System.Windows.Forms.Splitter();
            this.panel3 = new System.Windows.Forms.Panel();
            this.m_labeldescription = new System.Windows.Forms.Label();
            this.m_labeltitle = new System.Windows.Forms.Label();
            this.panel5 = new System.Windows.Forms.Panel();
            this.m_imagelarge = new System.Windows.Forms.PictureBox();
            this.m_uiformcontainer = new System.Windows.Forms.Panel();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_maintoolbar
            // 
            this.m_maintoolbar.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.m_maintoolbar.BackColor2 = System.Drawing.SystemColors.Control;
            this.m_maintoolbar.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_maintoolbar.BorderFixedSingle = false;
            this.m_maintoolbar.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_maintoolbar.GradientType = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.m_maintoolbar.ImageSize = new System.Drawing.Size( 24, 24 );
            this.m_maintoolbar.Location = new System.Drawing.Point( 2, 2 );
            this.m_maintoolbar.Name = "m_maintoolbar";
            this.m_maintoolbar.Size = new System.Drawing.Size( 688, 34 );
            this.m_maintoolbar.TabIndex = 0;
            this.m_maintoolbar.UniformWidth = false;
            this.m_maintoolbar.Vertical = false;
            this.m_maintoolbar.WrapButtons = false;
            // 
            // panel2
            // 
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point( 2, 36 );
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size( 688, 8 );
            this.panel2.TabIndex = 1;
            // 
            // m_formtree
            // 
            this.m_formtree.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_formtree.HideSelection = false;
            this.m_formtree.ImageList = this.m_imglistformtree;
            this.m_formtree.ItemHeight = 16;
            this.m_formtree.Location = new System.Drawing.Point( 2, 44 );
            this.m_formtree.Name = "m_formtree";
            this.m_formtree.ShowRootLines = false;
            this.m_formtree.Size = new System.Drawing.Size( 206, 467 );
            this.m_formtree.TabIndex = 2;
            this.m_formtree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler( this.m_formtree_AfterSelect );
            this.m_formtree.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler( this.m_formtree_BeforeSelect );
            // 
            // m_imglistformtree
            // 
            this.m_imglistformtree.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.m_imglistformtree.ImageSize = new System.Drawing.Size( 16, 16 );
            this.m_imglistformtree.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // m_mainsplitter
            // 
            this.m_mainsplitter.Location = new System.Drawing.Point( 208, 44 );
            this.m_mainsplitter.Name = "m_mainsplitter";
            this.m_mainsplitter.Size = new System.Drawing.Size( 3, 467 );
            this.m_mainsplitter.TabIndex = 3;
            this.m_mainsplitter.TabStop = false;
            // 
            // panel3
            // 
            this.panel3.Controls.Add( this.m_labeldescription );
            this.panel3.Controls.Add( this.m_labeltitle );
            this.panel3.Controls.Add( this.panel5 );
            this.panel3.Controls.Add( this.m_imagelarge );
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.DockPadding.All = 4;
            this.panel3.Location = new System.Drawing.Point( 211, 44 );
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size( 479, 58 );
            this.panel3.TabIndex = 4;
            // 
            // m_labeldescription
            // 
            this.m_labeldescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_labeldescription.Location = new System.Drawing.Point( 60, 27 );
            this.m_labeldescription.Name = "m_labeldescription";
            this.m_labeldescription.Size = new System.Drawing.Size( 415, 27 );
            this.m_labeldescription.TabIndex = 2;
            // 
            // m_labeltitle
            // 
            this.m_labeltitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_labeltitle.Font = new System.Drawing.Font( "Arial", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.m_labeltitle.Location = new System.Drawing.Point( 60, 4 );
            this.m_labeltitle.Name = "m_labeltitle";
            this.m_labeltitle.Size = new System.Drawing.Size( 415, 23 );
            this.m_labeltitle.TabIndex = 1;
            // 
            // panel5
            // 
            this.panel5.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel5.Location = new System.Drawing.Point( 52, 4 );
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size( 8, 50 );
            this.panel5.TabIndex = 0;
            // 
            // m_imagelarge
            // 
            this.m_imagelarge.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_imagelarge.Location = new System.Drawing.Point( 4, 4 );
            this.m_imagelarge.Name = "m_imagelarge";
            this.m_imagelarge.Size = new System.Drawing.Size( 48, 50 );
            this.m_imagelarge.TabIndex = 0;
            this.m_imagelarge.TabStop = false;
            // 
            // m_uiformcontainer
            // 
            this.m_uiformcontainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_uiformcontainer.Location = new System.Drawing.Point( 211, 102 );
            this.m_uiformcontainer.Name = "m_uiformcontainer";
            this.m_uiformcontainer.Size = new System.Drawing.Size( 479, 409 );
            this.m_uiformcontainer.TabIndex = 5;
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
            this.ClientSize = new System.Drawing.Size( 692, 519 );
            this.Controls.Add( this.m_uiformcontainer );
            this.Controls.Add( this.panel3 );
            this.Controls.Add( this.m_mainsplitter );
            this.Controls.Add( this.m_formtree );
            this.Controls.Add( this.panel2 );
            this.Controls.Add( this.m_maintoolbar );
            this.DockPadding.Bottom = 8;
            this.DockPadding.Left = 2;
            this.DockPadding.Right = 2;
            this.DockPadding.Top = 2;
            this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
            this.MinimumSize = new System.Drawing.Size( 700, 550 );
            this.Name = "MainForm";
            this.Text = "ZaldeRia IMF Tune Configuration";
            this.Closing += new System.ComponentModel.CancelEventHandler( this.MainForm_Closing );
            this.Load += new System.EventHandler( this.Form1_Load );
            this.panel3.ResumeLayout( false );
            this.ResumeLayout( false );
        }

        #endregion

		#region Application_Start

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on its UI thread.
		/// </summary>
		[STAThread]
		static void Main() 
		{
            #region Single instance

            if (s_singleinstance == null)
            {
              bool bFirstInstance = false;
              try
              {
                // The named mutex is requested already owned; bFirstInstance comes back false when
                // another process created it first, and that second process returns before any
                // window opens. Storing it in a static field keeps it referenced for the whole
                // run.
                s_singleinstance = new System.Threading.Mutex(true, "IMFTuneConfig", out bFirstInstance);
              }
              catch (Exception)
              {
                // If the mutex cannot be created at all, the check is dropped and the application
                // starts anyway.
                bFirstInstance = false;
                s_singleinstance = null;
              }
              if (s_singleinstance != null && bFirstInstance == false)
                return; // Multiple instances are about to start.
            }

            #endregion

            Application.EnableVisualStyles();
            Application.DoEvents();
            Application.Run(new MainForm());
		}

		#endregion

        #region Members - access

        /// <summary>
        /// Gives pages access to the single instance; it is null until the constructor has run.
        /// </summary>
        public static MainForm Form
        {
            get { return s_mainform; }
        }

        /// <summary>
        /// Pages call this when a value changes. It only ever enables Apply, and it does nothing
        /// while FormActivate has m_activating set, so calls made during a page's activation do not
        /// enable Apply.
        /// </summary>
        public static void Modified()
        {
            if (s_mainform.m_activating)
                return;

            s_mainform.m_toolbtnApply.Enabled = true;
        }

        /// <summary>
        /// Selects the first node, in tree order, whose page has the given type; the selection then
        /// runs the normal PreSelect and PostSelect path. If no node matches, nothing happens.
        /// </summary>
        public static void SelectCategory(Type typ)
        {
            s_mainform.r_Select(typ, s_mainform.m_formtree.Nodes);
        }

        public static void ServiceNeedsRestart(bool bflag)
        {
            s_mainform.m_serviceneedsrestart = bflag;
        }

        #endregion

        #region Toolbar

        private WDBUIHlps.Controls.XPToolBarButton m_toolbtnBack;
        private WDBUIHlps.Controls.XPToolBarButton m_toolbtnForward;
        private WDBUIHlps.Controls.XPToolBarButton m_toolbtnCategories;
        private WDBUIHlps.Controls.XPToolBarButton m_toolbtnFolderUp;
        private WDBUIHlps.Controls.XPToolBarButton m_toolbtnHome;
        private WDBUIHlps.Controls.XPToolBarButton m_toolbtnApply;
        private WDBUIHlps.Controls.XPToolBarButton m_toolbtnRefresh;

        /// <summary>
        /// Builds the toolbar in display order: Back and Forward, Categories, Folder up and Home,
        /// then Apply and Refresh. A button made without an image, text or handler is placed
        /// between these groups. Only Categories is a toggle, and Form1_Load checks it so the tree
        /// starts out visible.
        /// </summary>
        private void InitializeToolbar()
        {
            m_toolbtnBack       = new XPToolBarButton("back_24x24.png", "Back", new EventHandler(toolbtnBackClick));
            m_maintoolbar.AddButton(m_toolbtnBack);
            m_toolbtnForward    = new XPToolBarButton("forward_24x24.png", "Forward", new EventHandler(toolbtnForwardClick));
            m_maintoolbar.AddButton(m_toolbtnForward);
            
            m_maintoolbar.AddButton(new XPToolBarButton());

            m_toolbtnCategories = new XPToolBarButton("treeview_24x24.png", "Categories", new EventHandler(toolbtnCategoriesClick));
            m_toolbtnCategories.ToggleButton = true;
            m_maintoolbar.AddButton(m_toolbtnCategories);

            m_maintoolbar.AddButton(new XPToolBarButton());

            m_toolbtnFolderUp   = new XPToolBarButton("folder_up_24x24.png", "Folder up", new EventHandler(toolbtnFolderUpClick));
            m_maintoolbar.AddButton(m_toolbtnFolderUp);

            m_toolbtnHome       = new XPToolBarButton("home_24x24.png", "Home", new EventHandler(toolbtnHomeClick));
            m_maintoolbar.AddButton(m_toolbtnHome);

            m_maintoolbar.AddButton(new XPToolBarButton());

            m_toolbtnApply      = new XPToolBarButton("floppy_24x24.png", "Apply", new EventHandler(toolbtnApplyClick));
            m_maintoolbar.AddButton(m_toolbtnApply);

            m_toolbtnRefresh    = new XPToolBarButton("refresh_24x24.png", "Refresh", new EventHandler(toolbtnRefreshClick));
            m_maintoolbar.AddButton(m_toolbtnRefresh);
        }

        private void toolbtnBackClick(object sender, EventArgs e)
        {
            // Moves the current node onto the forward stack and reselects the popped node. m_back
            // tells PreSelect, which runs during that selection, not to record it as new history;
            // PreSelect then clears the flag. Example: starting at root R and selecting A then B
            // leaves the back stack holding R and A; Back pushes B onto the forward stack and
            // selects A.
            if (m_nodehistorystack_back.Count <= 0)
                return;

            m_back = true;
            m_nodehistorystack_frwd.Push(this.SelectedForm);
            this.SelectedForm = m_nodehistorystack_back.Pop() as TreeNode;
            m_toolbtnBack.Enabled = m_nodehistorystack_back.Count > 0;
            m_toolbtnForward.Enabled = m_nodehistorystack_frwd.Count > 0;
        }

        private void toolbtnForwardClick(object sender, EventArgs e)
        {
            // Mirror of Back: the current node goes onto the back stack and the top of the forward
            // stack is reselected, while m_frwd keeps PreSelect from clearing the forward stack.
            if (m_nodehistorystack_frwd.Count <= 0)
                return;

            m_frwd = true;
            m_nodehistorystack_back.Push(this.SelectedForm);
            this.SelectedForm = m_nodehistorystack_frwd.Pop() as TreeNode;
            m_toolbtnBack.Enabled = m_nodehistorystack_back.Count > 0;
            m_toolbtnForward.Enabled = m_nodehistorystack_frwd.Count > 0;
        }

        /// <summary>
        /// Hiding also disables the tree and splitter and removes their tab stops, so the keyboard
        /// cannot move focus into controls the user cannot see.
        /// </summary>
        private void toolbtnCategoriesClick(object sender, EventArgs e)
        {
            // Show/hide tree and splitter
            if (m_toolbtnCategories.Checked)
            {
                m_formtree.Enabled = true;
                m_formtree.Visible = true;
                m_formtree.TabStop = true;
                m_mainsplitter.Enabled = true;
                m_mainsplitter.Visible = true;
                m_mainsplitter.TabStop = true;
            }
            else
            {
                m_formtree.Enabled = false;
                m_formtree.Visible = false;
                m_formtree.TabStop = false;
                m_mainsplitter.Enabled = false;
                m_mainsplitter.Visible = false;
                m_mainsplitter.TabStop = false;
            }
        }

        private void toolbtnFolderUpClick(object sender, EventArgs e)
        {
            // A top-level node has no parent to go to, so the button is only disabled; otherwise
            // selecting the parent runs the usual selection path.
            if (this.SelectedForm.Parent == null)
                m_toolbtnFolderUp.Enabled = false;
            else
                this.SelectedForm = this.SelectedForm.Parent;
        }

        private void toolbtnHomeClick(object sender, EventArgs e)
        {
            // Selects the first top-level node, which Form1_Load makes the application root
            // folder.
            this.SelectedForm = m_formtree.Nodes[0];
        }

        /// <summary>
        /// Public entry point to the same commit that the Apply button performs.
        /// </summary>
        public void Apply()
        {
            this.toolbtnApplyClick(null, null);
        }

        private void toolbtnApplyClick(object sender, EventArgs e)
        {
            // The current page is remembered and then deactivated; the page can refuse, in which
            // case nothing is saved. After the commit the page is activated again, so the user
            // stays on the same page.
            IUIForm frm = this.CurrentForm;
            if (FormDeactivate(null) == false)
                return;

            SaveAllChanges(false);

            FormActivate(frm);
        }

        /// <summary>
        /// bPurge is passed on to DBMan.CommitAll; it is true only when saving from CheckClosing
        /// and false when called from Apply.
        /// </summary>
        private void SaveAllChanges(bool bPurge)
        {
            // Commit all
            DBMan.CommitAll(true, bPurge);

            // Disable apply after successful commit
            m_toolbtnApply.Enabled = false;

            // Service needs restart?
            if (m_serviceneedsrestart)
            {
                configtypes.cfgdefs.LicSrvcRestart();
                m_serviceneedsrestart = false;
            }
        }

        private void toolbtnRefreshClick(object sender, EventArgs e)
        {
            // Refresh is forwarded only when an active page implements IUIRefreshForm; the
            // CurrentForm setter uses the same test to enable the button.
            if (this.CurrentForm == null)
                return;
            if (this.CurrentForm is IUIRefreshForm == false)
                return;

            ((IUIRefreshForm)this.CurrentForm).OnRefresh();
        }

        #endregion

		#region Main form

        /// <summary>
        /// Values that DBMan.GetStartPage may return. FormContainerStart maps each one to the page
        /// type it selects, and any other value, including c_startpage_empty, selects the root.
        /// </summary>
        private const int c_startpage_empty = 0;
        private const int c_startpage_scfmailhandling = 1;
        private const int c_startpage_unprocessedemails = 2;
        private const int c_startpage_licensekey = 5;
        private const int c_startpage_licensedomains = 6;
        private const int c_startpage_quarantinedb = 7;
        private const int c_startpage_awl = 8;

        /// <summary>
        /// m_activating suppresses Modified during FormActivate; m_back and m_frwd mark a selection
        /// made by the Back or Forward button so PreSelect leaves history alone; m_terminating
        /// makes CheckClosing skip the deactivation and the save question.
        /// </summary>
        private bool m_activating = false;
        private bool m_back = false;
        private bool m_frwd = false;
        private bool m_terminating = false;
        /// <summary>
        /// Navigation history stored as tree nodes: the top of the back stack is the page left most
        /// recently, and the forward stack is filled only by Back and emptied by any other new
        /// selection.
        /// </summary>
        private System.Collections.Stack m_nodehistorystack_back = new System.Collections.Stack();
        private System.Collections.Stack m_nodehistorystack_frwd = new System.Collections.Stack();

        /// <summary>
        /// Folder pages whose RootTreeNodes holds their child node collection, so that Form1_Load
        /// can add pages beneath them.
        /// </summary>
        private UIFormRootFolder m_uifrm_root;
        private UIFormRootFolder m_uifrm_diskmaint;
        private UIFormRootFolder m_uifrm_whitelists;
        private UIFormRootFolder m_uifrm_blacklists;
        private UIFormRootFolder m_uifrm_sclrules;
        private UIFormRootFolder m_uifrm_quarantinedb;

        /// <summary>
        /// The page whose panel is active; it is changed through the CurrentForm property so that
        /// the Apply and Refresh buttons are updated.
        /// </summary>
        private IUIForm m_currentform = null;

        /// <summary>
        /// Registers the instance in s_mainform before building any controls, then adds the toolbar
        /// buttons and applies captions from m_res.
        /// </summary>
        public MainForm()
		{
            s_mainform = this;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            InitializeToolbar();

            ResourceHelpers.SetTextFromResource(m_res, this.Controls);
		}

        /// <summary>
        /// Restores the saved window placement, or centers the window when none is loaded, then
        /// builds the page tree and selects the start page. Apply is disabled last, because the
        /// start-up selection may already have enabled it through DBMan.AnyChanges.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            MsgBoxHlps.Caption = this.Text;
            ResourceHelpers.SetTextFromResource(m_res, this.Controls);

            if (FormStatePersist.LoadState(this) == false)
                this.CenterToParent();

            #region Form structure

            m_uifrm_root = new UIFormRootFolder(UIFormRootFolder.ImgSel.Application);
            // FormAdd returns the new node's child collection; keeping it in RootTreeNodes lets
            // later calls add pages under this folder.
            m_uifrm_root.RootTreeNodes = FormAdd(m_formtree.Nodes, m_uifrm_root);

            FormAdd(m_uifrm_root.RootTreeNodes, new UIFormEmailHandling());
            FormAdd(m_uifrm_root.RootTreeNodes, new UIFormArchiving());
            FormAdd(m_uifrm_root.RootTreeNodes, new UIFormLogging());
            FormAdd(m_uifrm_root.RootTreeNodes, new UIFormAutoReply());

            m_uifrm_quarantinedb = new UIFormRootFolder(UIFormRootFolder.ImgSel.Quarantine);
            m_uifrm_quarantinedb.RootTreeNodes = FormAdd(m_uifrm_root.RootTreeNodes, m_uifrm_quarantinedb);
            FormAdd(m_uifrm_quarantinedb.RootTreeNodes, new UIFormQuarantineDB());
            FormAdd(m_uifrm_quarantinedb.RootTreeNodes, new UIFormQuarantineUsers());

            m_uifrm_diskmaint = new UIFormRootFolder(UIFormRootFolder.ImgSel.DiskMaintenance);
            m_uifrm_diskmaint.RootTreeNodes = FormAdd(m_uifrm_root.RootTreeNodes, m_uifrm_diskmaint);
            FormAdd(m_uifrm_diskmaint.RootTreeNodes, new UIFormArchives());
            FormAdd(m_uifrm_diskmaint.RootTreeNodes, new UIFormLogsReports());

            // Nesting the FormAdd calls places the AWL exception list as a child of the AWL page
            // rather than beside it.
            FormAdd(FormAdd(m_uifrm_root.RootTreeNodes, new UIFormAWL()), new UIFormExceptList(ExceptFormType.ExceptAWL));

            m_uifrm_whitelists = new UIFormRootFolder(UIFormRootFolder.ImgSel.Whitelists);
            m_uifrm_whitelists.RootTreeNodes = FormAdd(m_uifrm_root.RootTreeNodes, m_uifrm_whitelists);
            FormAdd(m_uifrm_whitelists.RootTreeNodes, new UIFormWLBL(UIFormWLBL.ActionTypes.Accept, UIFormWLBL.DataTypes.IPs));
            FormAdd(m_uifrm_whitelists.RootTreeNodes, new UIFormWLBL(UIFormWLBL.ActionTypes.Accept, UIFormWLBL.DataTypes.Senders));
            FormAdd(m_uifrm_whitelists.RootTreeNodes, new UIFormWLBL(UIFormWLBL.ActionTypes.Accept, UIFormWLBL.DataTypes.Recipients));
            FormAdd(m_uifrm_whitelists.RootTreeNodes, new UIFormWLBL(UIFormWLBL.ActionTypes.Accept, UIFormWLBL.DataTypes.Subjects));
            FormAdd(m_uifrm_whitelists.RootTreeNodes, new UIFormWLBL(UIFormWLBL.ActionTypes.Accept, UIFormWLBL.DataTypes.Bodies));
            FormAdd(m_uifrm_whitelists.RootTreeNodes, new UIFormWLBL(UIFormWLBL.ActionTypes.Accept, UIFormWLBL.DataTypes.SubjectsBodies));
            FormAdd(m_uifrm_whitelists.RootTreeNodes, new UIFormWLBL(UIFormWLBL.ActionTypes.Accept, UIFormWLBL.DataTypes.Attachments));

            m_uifrm_blacklists = new UIFormRootFolder(UIFormRootFolder.ImgSel.Blacklists);
            m_uifrm_blacklists.RootTreeNodes = FormAdd(m_uifrm_root.RootTreeNodes, m_uifrm_blacklists);
            FormAdd(m_uifrm_blacklists.RootTreeNodes, new UIFormWLBL(UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.IPs));
            FormAdd(m_uifrm_blacklists.RootTreeNodes, new UIFormWLBL(UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.Senders));
            FormAdd(m_uifrm_blacklists.RootTreeNodes, new UIFormWLBL(UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.Recipients));
            FormAdd(m_uifrm_blacklists.RootTreeNodes, new UIFormWLBL(UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.Subjects));
            FormAdd(m_uifrm_blacklists.RootTreeNodes, new UIFormWLBL(UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.Bodies));
            FormAdd(m_uifrm_blacklists.RootTreeNodes, new UIFormWLBL(UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.SubjectsBodies));
            FormAdd(m_uifrm_blacklists.RootTreeNodes, new UIFormWLBL(UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.Attachments));
            FormAdd(m_uifrm_blacklists.RootTreeNodes, new UIFormForeignLanguages());

            // Each DNS list page gets its own exception-list page as a child, using the same
            // nesting.
            System.Windows.Forms.TreeNodeCollection dnsnodes = FormAdd(m_uifrm_root.RootTreeNodes, new UIFormDNS());
            FormAdd(FormAdd(dnsnodes, new UIFormDNSList(DnsActTypes.Accept, DnsListTypes.IPs)), new UIFormExceptList(ExceptFormType.ExceptDNSWLIP));
            FormAdd(FormAdd(dnsnodes, new UIFormDNSList(DnsActTypes.Block, DnsListTypes.IPs)), new UIFormExceptList(ExceptFormType.ExceptDNSBLIP));
            FormAdd(FormAdd(dnsnodes, new UIFormDNSList(DnsActTypes.Block, DnsListTypes.URIs)), new UIFormExceptList(ExceptFormType.ExceptDNSBLURI));

            m_uifrm_sclrules = new UIFormRootFolder(UIFormRootFolder.ImgSel.SCLRules);
            m_uifrm_sclrules.RootTreeNodes = FormAdd(m_uifrm_root.RootTreeNodes, m_uifrm_sclrules);
            FormAdd(m_uifrm_sclrules.RootTreeNodes, new UIFormSCLRulesSimple());
            FormAdd(m_uifrm_sclrules.RootTreeNodes, new UIFormSCLRulesAdvanced());
            FormAdd(m_uifrm_sclrules.RootTreeNodes, new UIFormSCLRulesExternal());
            FormAdd(m_uifrm_root.RootTreeNodes, new UIFormKeywordReporting());
            FormAdd(m_uifrm_root.RootTreeNodes, new UIFormSCLZero());

            FormAdd(m_uifrm_root.RootTreeNodes, new UIFormDetails());
            FormAdd(m_uifrm_root.RootTreeNodes, new UIFormLicenseKey());
            FormAdd(m_uifrm_root.RootTreeNodes, new UIFormLicenseDomains());
            FormAdd(m_uifrm_root.RootTreeNodes, new UIFormAbout());
            #endregion

            // Checking the toggle shows the tree at start; FormContainerStart then selects the
            // first page.
            m_toolbtnCategories.Checked = true;
            FormContainerStart();

            m_toolbtnApply.Enabled = false;
        }

        /// <summary>
        /// Reads or writes the tree's selection; setting it raises BeforeSelect and AfterSelect, so
        /// it drives PreSelect, PostSelect and page activation.
        /// </summary>
        private TreeNode SelectedForm
        {
            get { return m_formtree.SelectedNode; }
            set { m_formtree.SelectedNode = value; }
        }

        /// <summary>
        /// Setting a page refreshes the toolbar. Apply is only ever turned on here, when DBMan
        /// reports pending changes, and never off. Refresh is enabled just for pages implementing
        /// IUIRefreshForm, so setting the page to null disables it.
        /// </summary>
        private IUIForm CurrentForm
        {
            get { return m_currentform; }
            set
            {
                m_currentform = value;

                if (m_toolbtnApply.Enabled == false)
                    m_toolbtnApply.Enabled = DBMan.AnyChanges();

                m_toolbtnRefresh.Enabled = m_currentform != null && m_currentform is IUIRefreshForm;
            }
        }

        /// <summary>
        /// Returns true without doing anything when uinewfrm is already current or no page is
        /// active. Otherwise the page may refuse deactivation, and false is returned so the caller
        /// stops; on success CurrentForm becomes null.
        /// </summary>
        private bool FormDeactivate(IUIForm uinewfrm)
        {
            if (this.CurrentForm == uinewfrm)
                return true;

            if (this.CurrentForm == null)
                return true;

            if (UIFormHelpers.Deactivate(this.CurrentForm) == false)
                return false;

            this.CurrentForm = null;

            return true;
        }

        /// <summary>
        /// Refuses a null page and succeeds at once if the page is already current. Otherwise it
        /// deactivates the old page, places the new panel in the container on first use, and
        /// activates the page. A failed activation is tried once more, and a second failure selects
        /// the root node and returns false. The header and CurrentForm are updated only on success.
        /// </summary>
        private bool FormActivate(IUIForm uifrm)
        {
            if (uifrm == null)
                throw new ArgumentNullException();

            if (this.CurrentForm == uifrm)
                return true;

            if (FormDeactivate(uifrm) == false)
                return false;

            if (m_uiforms.Contains(uifrm) == false)
            {
                m_uiforms.Add(uifrm);
                m_uiformcontainer.Controls.Add(uifrm.MainPanel);
            }

            try
            {
                // While this is true, Modified ignores calls, so the page's own activation does
                // not turn on Apply.
                m_activating = true;

                if (UIFormHelpers.Activate(uifrm) == false)
                {
                    m_activating = false;

                    if (ValidateConfiguration() == false)
                        return false;
                    if (UIFormHelpers.Activate(uifrm) == false)
                    {
                        // Selecting the root starts a nested selection, which goes through
                        // PreSelect and PostSelect for that node.
                        this.SelectedForm = m_formtree.Nodes[0];
                        return false;
                    }
                }

                m_activating = false;
            }
            catch (Exception e)
            {
                m_activating = false;
                // An exception whose message is "terminate" closes the application without the
                // save prompt, through m_terminating; any other leaves the page inactive.
                if (e.Message.ToLower().Trim() == "terminate")
                    Terminate();
                return false;
            }

            m_labeltitle.Text = uifrm.Title;
            m_labeldescription.Text = uifrm.Description;
            m_imagelarge.Image = uifrm.LargeImage;
            this.CurrentForm = uifrm;
            // Focus moves to the page's panel so keyboard input lands in the new page.
            uifrm.MainPanel.Focus();

            return true;
        }

        /// <summary>
        /// Runs after the tree has changed selection. If activation failed, CurrentForm is left
        /// null and the header shows placeholder text. Home and Folder up are both enabled only
        /// below the top level.
        /// </summary>
        private void PostSelect(IUIForm frm)
        {
            FormActivate(frm);

            if (this.CurrentForm == null)
            {
                m_labeltitle.Text = "n/a";
                m_labeldescription.Text = string.Empty;
                m_imagelarge.Image = null;
            }

            m_toolbtnHome.Enabled = m_toolbtnFolderUp.Enabled = (this.SelectedForm.Parent != null);
        }

        /// <summary>
        /// Runs before the tree changes selection; returning false cancels the change and the old
        /// page stays active. A user selection records the node being left unless that node already
        /// tops the back stack, which avoids adjacent duplicates, and it empties the forward stack.
        /// The finally block resets the Back and Forward flags and the button states even when
        /// deactivation refuses or throws.
        /// </summary>
        private bool PreSelect(IUIForm frm)
        {
            try
            {
                if (FormDeactivate(frm) == false)
                    return false;

                if (m_back == false && m_frwd == false)
                {
                    if (m_nodehistorystack_back.Count <= 0 || m_nodehistorystack_back.Peek() != this.SelectedForm)
                        m_nodehistorystack_back.Push(this.SelectedForm);
                    m_nodehistorystack_frwd.Clear();
                }
            }
            finally
            {
                m_toolbtnBack.Enabled = m_nodehistorystack_back.Count > 0;
                m_toolbtnForward.Enabled = m_nodehistorystack_frwd.Count > 0;

                m_back = false;
                m_frwd = false;
            }

            return true;
        }

        /// <summary>
        /// Closes without the save question: CheckClosing sees m_terminating and goes straight to
        /// saving the window state and disposing DBMan.
        /// </summary>
        private void Terminate()
        {
            m_terminating = true;
            this.Close();
        }

        /// <summary>
        /// Unless terminating, deactivates the page and, when DBMan has pending changes, asks
        /// whether to save. Yes commits with purge, No closes without committing, and Cancel
        /// reactivates the page and keeps the window open. A page that refuses deactivation also
        /// keeps the window open. On every path that returns true, the window state is saved and
        /// DBMan is disposed.
        /// </summary>
        private bool CheckClosing()
        {
            if (m_terminating == false)
            {
                IUIForm frm = this.CurrentForm;
                if (FormDeactivate(null) == false)
                    return false;

                if (DBMan.AnyChanges())
                {
                    DialogResult dr = MsgBoxHlps.MsgBoxQuestionCancel( m_res["questionCommit"].Value ); // Save changes ?
                    if (dr == DialogResult.Yes)
                        SaveAllChanges(true);
                    else if (dr == DialogResult.Cancel)
                    {
                        FormActivate(frm);
                        return false;
                    }
                }
            }

            FormStatePersist.SaveState(this);

            DBMan.Dispose();

            return true;
        }

        /// <summary>
        /// Depth-first search in tree order: each node's own page is compared by full type name
        /// before its children are searched, so the first match wins. Among several UIFormWLBL
        /// nodes, for example, the Accept IPs node is found. Returns false when no node matches,
        /// leaving the selection unchanged.
        /// </summary>
        private bool r_Select(Type typ, TreeNodeCollection tnc)
        {
            foreach (TreeNode nod in tnc)
            {
                if (nod.Tag.GetType().FullName == typ.FullName)
                {
                    this.SelectedForm = nod;
                    return true;
                }
                else
                    if (r_Select(typ, nod.Nodes))
                        return true;
            }

            return false;
        }

        private bool ValidateConfiguration()
        {
            return true;
        }

        /// <summary>
        /// Expands the whole tree and selects the start page reported by DBMan, then shows any
        /// error it returned. That selection passes through PreSelect, which records whatever was
        /// selected before it, so the back stack is cleared afterwards and the toolbar buttons are
        /// set from the clean history.
        /// </summary>
        private void FormContainerStart()
        {
            // An empty tree would make Nodes[0] below out of range, so it fails here with an
            // exception instead.
            if (m_formtree.Nodes.Count <= 0)
                throw new Exception("No configuration nodes added.");

            m_formtree.ExpandAll();

            string error = null;
            switch( DBMan.GetStartPage( out error ) )
            {
                case c_startpage_quarantinedb:
                    r_Select(typeof(UIFormQuarantineDB), m_formtree.Nodes);
                    break;
                case c_startpage_scfmailhandling:
                    r_Select(typeof(UIFormEmailHandling), m_formtree.Nodes);
                    break;
                case c_startpage_unprocessedemails:
                    r_Select(typeof(UIFormUnprocessedEmails), m_formtree.Nodes);
                    break;
                case c_startpage_licensekey:
                    r_Select(typeof(UIFormLicenseKey), m_formtree.Nodes);
                    break;
                case c_startpage_licensedomains:
                    r_Select(typeof(UIFormLicenseDomains), m_formtree.Nodes);
                    break;
                case c_startpage_awl:
                    r_Select(typeof(UIFormAWL), m_formtree.Nodes);
                    break;
                case c_startpage_empty:
                default:
                    this.SelectedForm = m_formtree.Nodes[0];
                    break;
            }
            // a start page that is not in the tree falls back to the root
            if (this.SelectedForm == null)
                this.SelectedForm = m_formtree.Nodes[0];
            if (error != null)
                MsgBoxHlps.MsgBoxError(error);

            m_nodehistorystack_back.Clear();
            m_toolbtnFolderUp.Enabled = (this.SelectedForm.Parent != null);
 			m_toolbtnBack.Enabled = m_nodehistorystack_back.Count > 0;
			m_toolbtnForward.Enabled = m_nodehistorystack_frwd.Count > 0;
		}

		/// <summary>
		/// Registers a page: attaches it, appends its large image to the tree's image list, and
		/// adds a node titled with the page, tagged with it and using that image. The index is
		/// Count - 1 because the image was just appended, so the third page added gets index 2.
		/// Returning the node's children lets callers nest pages.
		/// </summary>
		private System.Windows.Forms.TreeNodeCollection FormAdd(System.Windows.Forms.TreeNodeCollection tnc, IUIForm uifrm)
		{
            UIFormHelpers.InitialAttach(uifrm);

            VS2003ImagelistAddFix.AddToImageList(uifrm.LargeImage, m_imglistformtree, SystemColors.Window);
			int imgind = m_imglistformtree.Images.Count - 1;

			TreeNode tn = tnc.Add(uifrm.Title);
			tn.Tag = uifrm;
			tn.ImageIndex = imgind;
			tn.SelectedImageIndex = imgind;
		    return tn.Nodes;
        }

		#endregion

		#region Events

        // Main form
		private void m_formtree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// The node's Tag is the page that FormAdd stored.
			PostSelect( e.Node.Tag as IUIForm );
		}

		private void m_formtree_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			if (PreSelect( e.Node.Tag as IUIForm ) == false)
                e.Cancel = true;
		}

        /// <summary>
        /// Setting Cancel keeps the window open when CheckClosing refuses.
        /// </summary>
        private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (CheckClosing() == false)
                e.Cancel = true;
        }

        #endregion

        #region Single instance

        /// <summary>
        /// A Mutex is used to enable only one instance of the app
        /// </summary>
        private static Mutex s_singleinstance = null;

        #endregion
    }
}
