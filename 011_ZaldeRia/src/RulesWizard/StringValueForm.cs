/*
 * Collects one string value for a rule step, either by picking from a fixed list or by typing free
 * text, depending on the mode of the SelItems passed in. The constructor fills the list and caps
 * the text length. The Load handler then shows only the control for that mode and preloads it from
 * StringValue. The OK handler validates the typed text, rejects conflicting values, and stores the
 * result in StringValue. Callers may set StringValue before showing the form to pre-fill it, and
 * read it back after an OK result.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZaldeRia.RulesWizard
{
	/// <summary>
	/// StringValueForm allows users to enter a string value
	/// for a particular rule step.
	/// </summary>
	public class StringValueForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.TextBox ValueTB;
		private System.Windows.Forms.ComboBox ValueCB;
		private System.Windows.Forms.Label MainLabel;

		private System.ComponentModel.Container components = null;

		private ZaldeRia.Controls.ClickListItemData m_clid;
		private string m_strvalue = string.Empty;
		private SelItems m_sel;

		//======================================================================
		public StringValueForm( ZaldeRia.Controls.ClickListItemData clid,
								string slabeltext,
								SelItems si )
		{
			// The selection mode drives the constructor and every handler, so a missing SelItems
			// is rejected before anything else runs.
			if(si == null)
			{
				throw new ArgumentNullException();
			}
	
			m_clid = clid;

			InitializeComponent();

			// This must come after InitializeComponent, because ValueTB is created there.
			ValueTB.MaxLength = m_clid.TextMaxLen;

			m_sel = si;
			if(m_sel.Mode == SelMode.SelectionList)
			{
				foreach( string str in si.Items )
				{
					ValueCB.Items.Add(str);
				}		
			}
			
			if(slabeltext != null && slabeltext != string.Empty)
			{
				MainLabel.Text = slabeltext;
			}


		}

		//======================================================================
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

		#region Windows Form Designer generated code
		//======================================================================
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.CancelBtn = new System.Windows.Forms.Button();
			this.OKBtn = new System.Windows.Forms.Button();
			this.MainLabel = new System.Windows.Forms.Label();
			this.ValueTB = new System.Windows.Forms.TextBox();
			this.ValueCB = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.CancelBtn.Location = new System.Drawing.Point(200, 88);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(90, 24);
			this.CancelBtn.TabIndex = 3;
			this.CancelBtn.Text = "&Cancel";
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// OKBtn
			// 
			this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OKBtn.Location = new System.Drawing.Point(104, 88);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(90, 24);
			this.OKBtn.TabIndex = 2;
			this.OKBtn.Text = "&OK";
			this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
			// 
			// MainLabel
			// 
			this.MainLabel.Location = new System.Drawing.Point(16, 16);
			this.MainLabel.Name = "MainLabel";
			this.MainLabel.Size = new System.Drawing.Size(272, 29);
			this.MainLabel.TabIndex = 0;
			this.MainLabel.Text = "Enter text string value:";
			this.MainLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// ValueTB
			// 
			this.ValueTB.Location = new System.Drawing.Point(16, 48);
			this.ValueTB.Name = "ValueTB";
			this.ValueTB.Size = new System.Drawing.Size(272, 20);
			this.ValueTB.TabIndex = 1;
			this.ValueTB.Text = "";
			// 
			// ValueCB
			// 
			this.ValueCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ValueCB.Location = new System.Drawing.Point(16, 48);
			this.ValueCB.Name = "ValueCB";
			this.ValueCB.Size = new System.Drawing.Size(256, 21);
			this.ValueCB.TabIndex = 1;
			// 
			// StringValueForm
			// 
			this.AcceptButton = this.OKBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(304, 122);
			this.Controls.Add(this.ValueTB);
			this.Controls.Add(this.MainLabel);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.ValueCB);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StringValueForm";
			this.ShowInTaskbar = false;
			this.Text = "Text value";
			this.Load += new System.EventHandler(this.StringValueForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		//======================================================================
		private void StringValueForm_Load(object sender, System.EventArgs e)
		{
			this.CenterToParent();
			ValueCB.Visible = ValueCB.Enabled = ( m_sel.Mode == SelMode.SelectionList );
			ValueTB.Visible = ValueTB.Enabled = ( m_sel.Mode == SelMode.ManualEntry );
			if(m_sel.Mode == SelMode.SelectionList)
			{
				if(StringValue != string.Empty)
				{
					// A non-empty preset value is matched against the list items added in the
					// constructor.
					ValueCB.SelectedItem = StringValue;
				}
				else
				{
					// With no preset value the first item is chosen, which requires the list to
					// hold at least one item.
					ValueCB.SelectedIndex = 0;
				}
			}
			else
			if(m_sel.Mode == SelMode.ManualEntry)
			{
				ValueTB.Text = StringValue;
				// Selecting all the text lets the first keystroke replace the preloaded value.
				ValueTB.Select(0, ValueTB.Text.Length);
			}
		}

		
		//======================================================================
		public string StringValue
		{
			get{ return m_strvalue; }
			set{ m_strvalue = value; }
		}

		//======================================================================
		private void OKBtn_Click(object sender, System.EventArgs e)
		{
			if(m_sel.Mode == SelMode.SelectionList)
			{
				m_strvalue = (string)ValueCB.SelectedItem;
			}
			else
			if(m_sel.Mode == SelMode.ManualEntry)
			{
				bool valid_content = false;
				// Validate may rewrite the text, and that result is what is shown, checked for
				// conflicts and stored.
				ValueTB.Text = m_clid.Validate( ValueTB.Text, out valid_content );
				if(valid_content == false)
				{
					// On invalid input the dialog stays open and DialogResult is not set.
					return;
				}
				
				// A value that Exists reports as already taken is refused, and the dialog stays
				// open for another try.
				if(m_sel.Exists(ValueTB.Text))
				{
					WDBUIHlps.UI.Helpers.MsgBoxHlps.
						MsgBoxError( m_sel.ConflictErrorMessage );
					
					return;
				}
				
				StringValue = ValueTB.Text;
			}

			DialogResult = DialogResult.OK;
			
			// A modal dialog is only hidden, so the caller can still read StringValue after it
			// returns.
			if(Modal)
			{
				Hide();
			}
			else
			{
				Close();
			}
		}

		//======================================================================
		private void CancelBtn_Click(object sender, System.EventArgs e)
		{
			// Cancel leaves StringValue as it was before the dialog opened.
			DialogResult = DialogResult.Cancel;

			if(Modal)
			{
				Hide();
			}
			else
			{
				Close();
			}
		}

		
	}
}
