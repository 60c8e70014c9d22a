/*
 * Lets the user build a list of unique header names in a fixed dialog. Each new name is asked for
 * through a StringValueForm, compared case-insensitively with the entries already in the list box,
 * upper-cased and inserted at the top. A caller can seed the list through HeadersList before
 * showing the form. If the list is still empty at load, the add prompt opens at once. OK copies
 * the entries, in display order, into the array HeadersList returns; the Remove button and the
 * Delete key share one removal path.
 */
#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZaldeRia.Controls;
using WDBUIHlps.UI.Helpers;

#endregion

namespace ZaldeRia.RulesWizard
{
	/// <summary>
	/// HeaderListForm
	/// </summary>
	public class HeaderListForm : System.Windows.Forms.Form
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
		/// <summary>
		/// Result array; stays null until OK succeeds, because the HeadersList setter only fills
		/// the list box and never this field.
		/// </summary>
		private string [] m_headerslist = null;
		private string m_labeltext = string.Empty;
		private SelItems m_sel = null;
		/// <summary>
		/// Constructor
		/// </summary>
		public HeaderListForm(ClickListItemData clid,string slabeltext,SelItems si)
		{
			// Only si is checked; clid and the label text are passed on to StringValueForm as
			// given.
			if( si == null )
			{
				throw ( new System.ArgumentNullException() );
			}
			m_clid = clid;
			m_labeltext = slabeltext;
			m_sel = si;
			InitializeComponent();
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
			this.HeadersLB.Size = new System.Drawing.Size(288, 121);
			this.HeadersLB.TabIndex = 1;
			this.HeadersLB.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HeadersLB_KeyDown);
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.CancelBtn.Location = new System.Drawing.Point(312, 184);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(90, 24);
			this.CancelBtn.TabIndex = 5;
			this.CancelBtn.Text = "&Cancel";
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// OKBtn
			// 
			this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OKBtn.Location = new System.Drawing.Point(216, 184);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(90, 24);
			this.OKBtn.TabIndex = 4;
			this.OKBtn.Text = "&OK";
			this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
			// 
			// AddBtn
			// 
			this.AddBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.AddBtn.Location = new System.Drawing.Point(312, 64);
			this.AddBtn.Name = "AddBtn";
			this.AddBtn.Size = new System.Drawing.Size(90, 24);
			this.AddBtn.TabIndex = 2;
			this.AddBtn.Text = "&Add";
			this.AddBtn.Click += new System.EventHandler(this.AddBtn_Click);
			// 
			// RemoveBtn
			// 
			this.RemoveBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.RemoveBtn.Location = new System.Drawing.Point(312, 96);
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
			this.label1.Size = new System.Drawing.Size(296, 32);
			this.label1.TabIndex = 0;
			this.label1.Text = "Press the Add button to add a new header.";
			this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// HeaderListForm
			// 
			this.AcceptButton = this.OKBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(418, 218);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.AddBtn);
			this.Controls.Add(this.RemoveBtn);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.HeadersLB);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HeaderListForm";
			this.ShowInTaskbar = false;
			this.Text = "Header List";
			this.Load += new System.EventHandler(this.HeaderListForm_Load);
			this.ResumeLayout(false);
		}

		private void HeaderListForm_Load(object sender, System.EventArgs e)
		{
			CenterToParent();
			// Seeding through HeadersList happens before the form is shown, so the add prompt only
			// opens when the caller supplied nothing.
			if( HeadersLB.Items.Count == 0 )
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
				// Repeats the prompt until the user cancels, which returns with the list
				// unchanged, or enters a name not already listed.
				for(;;)
				{
					if( svf.ShowDialog() != DialogResult.OK )
					{
						return;
					}
					bool validentry = true;
					foreach( PhraseEntry pe in HeadersLB.Items )
					{
						// Both sides are upper-cased, so "Subject" is rejected when "SUBJECT" is
						// present; stored phrases are already upper-case.
						if( pe.Phrase.ToUpper() == svf.StringValue.ToUpper() )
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
				// The newest entry goes to index 0 and is selected, so it appears first.
				HeadersLB.Items.Insert(0,new PhraseEntry(svf.StringValue.ToUpper()));
				HeadersLB.SelectedIndex = 0;
				HeadersLB.Focus();
			}
		}
		/// <summary>
		/// Phrases list
		/// </summary>
		public string [] HeadersList
		{
			get
			{
				return m_headerslist;
			}
			set
			{
				// A null array is ignored and leaves the list as it was.
				if( value == null )
				{
					return;
				}
				// Walking backwards while inserting at 0 keeps the array order: {"A","B"} inserts
				// B, then A, giving A, B above any existing entries.
				for( int ix=value.Length-1;ix>=0;ix-- )
				{
					HeadersLB.Items.Insert(0,new PhraseEntry(value[ix].ToUpper()));
				}
			}
		}
		/// <summary>
		/// OK button Clicked
		/// </summary>
		private void OKBtn_Click(object sender, System.EventArgs e)
		{
			// OK is refused on an empty list, so a successful OK never yields an empty array.
			if( HeadersLB.Items.Count <= 0 )
			{
				MsgBoxHlps.MsgBoxError("Please add some header entries.");
				return;
			}
			m_headerslist = new string[HeadersLB.Items.Count];
			for( int ix=0;ix<HeadersLB.Items.Count;ix++ )
			{
				m_headerslist[ix] = ((PhraseEntry) HeadersLB.Items[ix]).Phrase;
			}
			DialogResult = DialogResult.OK;
			// When shown modally, hiding ends ShowDialog with the DialogResult just set; otherwise
			// the form is closed.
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
		/// Cancel button Clicked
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
				// Selection stays at the removed position, clamped to the new end: with 3 items,
				// removing index 2 gives newmax 1 and selects index 1; removing index 0 selects
				// the item that moved into 0. Removing the last item leaves no selection.
				int oldix = HeadersLB.SelectedIndex;
				if( oldix >= 0 )
				{
					HeadersLB.Items.RemoveAt(oldix);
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
				// Focus returns to the list even when nothing was selected.
				HeadersLB.Focus();
			}
		}
		private void HeadersLB_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if( e.KeyCode == Keys.Delete )
			{
				RemoveBtn_Click(sender,e);
				// Marking the key handled stops further processing of Delete by the list box.
				e.Handled = true;
			}
		}
	}
}
