/*
 * Edits a list of header rules, each a WordsCLID shown in the list box through a ClickListHandler
 * that manages the list box items. The caller hands in an ArrayList of WordsCLID through
 * HeadersList before showing; Load wraps each in a ClickListItem and opens the add prompt when the
 * list is empty. Add asks for a header name with StringValueForm, rejects names already present
 * regardless of case, builds a WordsCLID from the format string and lets the handler set it up. OK
 * requires every item to pass the handler's check, then refills the ArrayList in display order and
 * empties the list box.
 */
#region Using directives

using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using ZaldeRia.Controls;
using WDBUIHlps.UI.Helpers;

#endregion

namespace ZaldeRia.RulesWizard
{
	/// <summary>
	/// HeaderListWordsForm
	/// </summary>
	public class HeaderListWordsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.ListBox HeadersLB;
		private System.Windows.Forms.Button AddBtn;
		private System.Windows.Forms.Button RemoveBtn;
		private System.Windows.Forms.Label label1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private ClickListItemData m_clid = null;
		private ClickListHandler m_handler = null;
		/// <summary>
		/// The setter stores the caller's ArrayList reference, so OK's clear-and-refill is visible
		/// through it; Cancel leaves it untouched.
		/// </summary>
		private ArrayList m_headerslist = new ArrayList();
		/// <summary>
		/// Used with string.Format, where {0} receives the upper-cased header name: a format
		/// "X-{0}" with the name "subject" gives "X-SUBJECT".
		/// </summary>
		private string m_formformat = string.Empty;
		private string m_labeltext = string.Empty;
		private SelItems m_sel = null;
		/// <summary>
		/// Constructor
		/// </summary>
		public HeaderListWordsForm(ClickListItemData clid,string slabeltext,SelItems si,string sformformat)
		{
			if( si == null )
			{
				throw ( new System.ArgumentNullException() );
			}
			m_clid = clid;
			m_labeltext = slabeltext;
			m_sel = si;
			m_formformat = sformformat;
			InitializeComponent();
			// Created after InitializeComponent because it needs the list box to exist.
			m_handler = new ClickListHandler(HeadersLB);
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.HeadersLB = new System.Windows.Forms.ListBox();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.OKBtn = new System.Windows.Forms.Button();
			this.AddBtn = new System.Windows.Forms.Button();
			this.RemoveBtn = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// HeadersLB
			// 
			this.HeadersLB.Location = new System.Drawing.Point(16, 56);
			this.HeadersLB.Name = "HeadersLB";
			this.HeadersLB.Size = new System.Drawing.Size(400, 160);
			this.HeadersLB.TabIndex = 1;
			this.HeadersLB.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HeadersLB_KeyDown);
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.CancelBtn.Location = new System.Drawing.Point(424, 224);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(90, 24);
			this.CancelBtn.TabIndex = 5;
			this.CancelBtn.Text = "&Cancel";
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// OKBtn
			// 
			this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OKBtn.Location = new System.Drawing.Point(328, 224);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(90, 24);
			this.OKBtn.TabIndex = 4;
			this.OKBtn.Text = "&OK";
			this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
			// 
			// AddBtn
			// 
			this.AddBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.AddBtn.Location = new System.Drawing.Point(424, 64);
			this.AddBtn.Name = "AddBtn";
			this.AddBtn.Size = new System.Drawing.Size(90, 24);
			this.AddBtn.TabIndex = 2;
			this.AddBtn.Text = "&Add";
			this.AddBtn.Click += new System.EventHandler(this.AddBtn_Click);
			// 
			// RemoveBtn
			// 
			this.RemoveBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.RemoveBtn.Location = new System.Drawing.Point(424, 96);
			this.RemoveBtn.Name = "RemoveBtn";
			this.RemoveBtn.Size = new System.Drawing.Size(90, 24);
			this.RemoveBtn.TabIndex = 3;
			this.RemoveBtn.Text = "&Remove";
			this.RemoveBtn.Click += new System.EventHandler(this.RemoveBtn_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(400, 32);
			this.label1.TabIndex = 0;
			this.label1.Text = "Press the Add button to add a new header rule. Then configure the individual rule" +
				"s.";
			// 
			// HeaderListWordsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(528, 256);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.AddBtn);
			this.Controls.Add(this.RemoveBtn);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.HeadersLB);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HeaderListWordsForm";
			this.ShowInTaskbar = false;
			this.Text = "Header List";
			this.Load += new System.EventHandler(this.HeaderListWordsForm_Load);
			this.ResumeLayout(false);
		}

		private void HeaderListWordsForm_Load(object sender, System.EventArgs e)
		{
			CenterToParent();
			// Every element is cast to WordsCLID; any other element type throws here.
			foreach( WordsCLID wc in m_headerslist )
			{
				m_handler.Add(new ClickListItem(wc,ClickListItemFlags.FullRowSelect));
			}
			if( m_headerslist.Count == 0 )
			{
				AddBtn_Click(sender,e);
			}
		}
		/// <summary>
		/// Add button Click
		/// </summary>
		private void AddBtn_Click(object sender, System.EventArgs e)
		{
			using( StringValueForm svf = new StringValueForm(m_clid,m_labeltext,m_sel) )
			{
				for(;;)
				{
					if( svf.ShowDialog() != DialogResult.OK )
					{
						return;
					}
					bool validentry = true;
					foreach ( ClickListItem cli in HeadersLB.Items )
					{
						// Duplicates are detected on each item's HeaderID, which Add stores
						// upper-cased.
						if( cli.CLID.HeaderID.ToUpper() == svf.StringValue.ToUpper() )
						{
							MsgBoxHlps.MsgBoxError("Entry with same name exists.");
							validentry = false;
							break;
						}
					}
					if( validentry )
					{
						break;
					}
				}
				// HeaderID keeps the bare upper-cased name for duplicate checks, while the
				// constructor receives the formatted text.
				WordsCLID wclid = new WordsCLID(string.Format(m_formformat,svf.StringValue.ToUpper()));
				wclid.HeaderID = svf.StringValue.ToUpper();
				wclid.UIID = m_clid.UIID;
				ClickListItem cli2 = new ClickListItem(wclid,ClickListItemFlags.FullRowSelect);
				m_handler.Add(cli2);
				// Setup is run right away so the new rule can be configured; OK checks it again
				// through CheckAndSetup.
				m_handler.Setup(cli2);
				HeadersLB.SelectedItem = cli2;
				HeadersLB.Focus();
			}
		}
		/// <summary>
		/// Headers list
		/// </summary>
		public ArrayList HeadersList
		{
			get
			{
				return m_headerslist;
			}
			set
			{
				m_headerslist = value;
			}
		}
		/// <summary>
		/// OK button Clicked.
		/// </summary>
		private void OKBtn_Click(object sender, System.EventArgs e)
		{
			if( HeadersLB.Items.Count <= 0 )
			{
				MsgBoxHlps.MsgBoxError("Please add some header entries.");
				return;
			}
			// Stops at the first item that fails, keeping the dialog open and the caller's list
			// untouched.
			foreach( ClickListItem cli in HeadersLB.Items )
			{
				if( m_handler.CheckAndSetup(cli) == false )
				{
					return;
				}
			}
			// Clearing only after every check has passed means a refused OK loses nothing.
			m_headerslist.Clear();
			foreach( ClickListItem cli2 in HeadersLB.Items )
			{
				m_headerslist.Add((WordsCLID)cli2.CLID);
			}
			// The list box is emptied after copying, so a later Load rebuilds it from the refilled
			// list.
			m_handler.RemoveAll();
			DialogResult = DialogResult.OK;
			if( Modal )
			{
				this.Hide();
			}
			else
			{
				this.Close();
			}
		}
		/// <summary>
		/// Cancel button click
		/// </summary>
		private void CancelBtn_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			if( Modal )
			{
				this.Hide();
			}
			else
			{
				this.Close();
			}
		}
		/// <summary>
		/// Remove button clicked.
		/// </summary>
		private void RemoveBtn_Click(object sender, System.EventArgs e)
		{
			try
			{
				int oldix = HeadersLB.SelectedIndex;
				if( oldix >= 0 )
				{
					// Removal goes through the handler rather than Items directly; selection is
					// then clamped as in the Remove logic of the header list dialog.
					m_handler.Remove(oldix);
					int newmax = HeadersLB.Items.Count - 1;
					if( newmax >= 0 )
					{
						if( oldix > newmax )
						{
							oldix = newmax;
						}
						HeadersLB.SelectedIndex = oldix;
					}
				}
			}
			finally
			{
				HeadersLB.Focus();
			}
		}

		private void HeadersLB_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if( e.KeyCode == Keys.Delete )
			{
				RemoveBtn_Click(sender,e);
				e.Handled = true;
			}
		}
	}
}
