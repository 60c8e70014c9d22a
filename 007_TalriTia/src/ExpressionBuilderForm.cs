/*
 * A modal dialog that builds a text match expression from parts of four kinds. Load fills captions
 * from the "ExpressionBuilderForm" ini section and splits any preset Expression into list entries
 * with ClassifyExpression. Each Add button checks its text box through ValidateTextData, using a
 * header id picked by m_bbody, and appends the returned tab-separated parts to the list. OK joins
 * the entries with spaces and passes the result to the optional check delegate, which may rewrite
 * or refuse it. Set Expression before showing the dialog and read it after an OK result.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

namespace TalriTia
{
    public class ExpressionBuilderForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.Button m_btnCancel;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Label m_lblMatchAll;
		private System.Windows.Forms.Label m_Description;
		private System.Windows.Forms.Button m_btnAddMatchAll;
		private System.Windows.Forms.TextBox m_txtMatchExact;
		private System.Windows.Forms.Label m_lblMatchExact;
		private System.Windows.Forms.TextBox m_txtMatchAll;
		private System.Windows.Forms.Button m_btnAddMatchExact;
		private System.Windows.Forms.TextBox m_txtMatchOnce;
		private System.Windows.Forms.Label m_lblMatchOnce;
		private System.Windows.Forms.Button m_btnAddMatchOnce;
		private System.Windows.Forms.TextBox m_txtNoMatch;
		private System.Windows.Forms.Label m_lblNoMatch;
		private System.Windows.Forms.Button m_btnAddNoMatch;
		private System.Windows.Forms.Button m_btnRemove;
		private System.Windows.Forms.Label m_lblExpressionParts;
		private System.Windows.Forms.ListBox m_lstExpressionParts;
		private System.Windows.Forms.PictureBox pictureBox1;
		private IniSection m_res = null;

		public IniSection Res
		{
			get
			{
				// The section is looked up once, on first use, and then cached in m_res.
				if (m_res == null)
				{
					m_res = IniConfig.FormStrings["ExpressionBuilderForm"];
				}
				return m_res;
			}
		}

		#region Constructors and Destructors

		/// <summary>
		/// The handler and the body flag are stored before InitializeComponent, and Load reads them
		/// later.
		/// </summary>
		public ExpressionBuilderForm(bool bbody, CheckEntryEvent cehandler)
		{
			m_checkentryhandler = cehandler;
			m_bbody = bbody;
			InitializeComponent();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region VS Designer
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExpressionBuilderForm));
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_lblMatchAll = new System.Windows.Forms.Label();
			this.m_txtMatchExact = new System.Windows.Forms.TextBox();
			this.m_lblMatchExact = new System.Windows.Forms.Label();
			this.m_Description = new System.Windows.Forms.Label();
			this.m_txtMatchAll = new System.Windows.Forms.TextBox();
			this.m_btnAddMatchAll = new System.Windows.Forms.Button();
			this.m_btnAddMatchExact = new System.Windows.Forms.Button();
			this.m_txtMatchOnce = new System.Windows.Forms.TextBox();
			this.m_lblMatchOnce = new System.Windows.Forms.Label();
			this.m_btnAddMatchOnce = new System.Windows.Forms.Button();
			this.m_txtNoMatch = new System.Windows.Forms.TextBox();
			this.m_lblNoMatch = new System.Windows.Forms.Label();
			this.m_btnAddNoMatch = new System.Windows.Forms.Button();
			this.m_btnRemove = new System.Windows.Forms.Button();
			this.m_lblExpressionParts = new System.Windows.Forms.Label();
			this.m_lstExpressionParts = new System.Windows.Forms.ListBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// m_btnOK
			// 
			this.m_btnOK.Location = new System.Drawing.Point(256, 416);
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.TabIndex = 16;
			this.m_btnOK.Text = "btnOK";
			this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Location = new System.Drawing.Point(336, 416);
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.TabIndex = 17;
			this.m_btnCancel.Text = "btnCancel";
			this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
			// 
			// m_lblMatchAll
			// 
			this.m_lblMatchAll.Location = new System.Drawing.Point(16, 56);
			this.m_lblMatchAll.Name = "m_lblMatchAll";
			this.m_lblMatchAll.Size = new System.Drawing.Size(392, 19);
			this.m_lblMatchAll.TabIndex = 1;
			this.m_lblMatchAll.Text = "lblMatchAll";
			this.m_lblMatchAll.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_txtMatchExact
			// 
			this.m_txtMatchExact.Location = new System.Drawing.Point(16, 128);
			this.m_txtMatchExact.Name = "m_txtMatchExact";
			this.m_txtMatchExact.Size = new System.Drawing.Size(312, 20);
			this.m_txtMatchExact.TabIndex = 5;
			this.m_txtMatchExact.Text = "";
			this.m_txtMatchExact.TextChanged += new System.EventHandler(this.m_txtMatchExact_TextChanged);
			// 
			// m_lblMatchExact
			// 
			this.m_lblMatchExact.Location = new System.Drawing.Point(16, 104);
			this.m_lblMatchExact.Name = "m_lblMatchExact";
			this.m_lblMatchExact.Size = new System.Drawing.Size(392, 19);
			this.m_lblMatchExact.TabIndex = 4;
			this.m_lblMatchExact.Text = "lblMatchExact";
			this.m_lblMatchExact.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_Description
			// 
			this.m_Description.Location = new System.Drawing.Point(48, 11);
			this.m_Description.Name = "m_Description";
			this.m_Description.Size = new System.Drawing.Size(360, 40);
			this.m_Description.TabIndex = 0;
			this.m_Description.Text = "Description";
			this.m_Description.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_txtMatchAll
			// 
			this.m_txtMatchAll.Location = new System.Drawing.Point(16, 80);
			this.m_txtMatchAll.Name = "m_txtMatchAll";
			this.m_txtMatchAll.Size = new System.Drawing.Size(312, 20);
			this.m_txtMatchAll.TabIndex = 2;
			this.m_txtMatchAll.Text = "";
			this.m_txtMatchAll.TextChanged += new System.EventHandler(this.m_txtMatchAll_TextChanged);
			// 
			// m_btnAddMatchAll
			// 
			this.m_btnAddMatchAll.Location = new System.Drawing.Point(336, 80);
			this.m_btnAddMatchAll.Name = "m_btnAddMatchAll";
			this.m_btnAddMatchAll.TabIndex = 3;
			this.m_btnAddMatchAll.Text = "btnAddMatchAll";
			this.m_btnAddMatchAll.Click += new System.EventHandler(this.m_btnAddMatchAll_Click);
			// 
			// m_btnAddMatchExact
			// 
			this.m_btnAddMatchExact.Location = new System.Drawing.Point(336, 128);
			this.m_btnAddMatchExact.Name = "m_btnAddMatchExact";
			this.m_btnAddMatchExact.TabIndex = 6;
			this.m_btnAddMatchExact.Text = "btnAddMatchExact";
			this.m_btnAddMatchExact.Click += new System.EventHandler(this.m_btnAddMatchExact_Click);
			// 
			// m_txtMatchOnce
			// 
			this.m_txtMatchOnce.Location = new System.Drawing.Point(16, 176);
			this.m_txtMatchOnce.Name = "m_txtMatchOnce";
			this.m_txtMatchOnce.Size = new System.Drawing.Size(312, 20);
			this.m_txtMatchOnce.TabIndex = 8;
			this.m_txtMatchOnce.Text = "";
			this.m_txtMatchOnce.TextChanged += new System.EventHandler(this.m_txtMatchOnce_TextChanged);
			// 
			// m_lblMatchOnce
			// 
			this.m_lblMatchOnce.Location = new System.Drawing.Point(16, 152);
			this.m_lblMatchOnce.Name = "m_lblMatchOnce";
			this.m_lblMatchOnce.Size = new System.Drawing.Size(392, 19);
			this.m_lblMatchOnce.TabIndex = 7;
			this.m_lblMatchOnce.Text = "lblMatchOnce";
			this.m_lblMatchOnce.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_btnAddMatchOnce
			// 
			this.m_btnAddMatchOnce.Location = new System.Drawing.Point(336, 176);
			this.m_btnAddMatchOnce.Name = "m_btnAddMatchOnce";
			this.m_btnAddMatchOnce.TabIndex = 9;
			this.m_btnAddMatchOnce.Text = "btnAddMatchOnce";
			this.m_btnAddMatchOnce.Click += new System.EventHandler(this.m_btnAddMatchOnce_Click);
			// 
			// m_txtNoMatch
			// 
			this.m_txtNoMatch.Location = new System.Drawing.Point(16, 224);
			this.m_txtNoMatch.Name = "m_txtNoMatch";
			this.m_txtNoMatch.Size = new System.Drawing.Size(312, 20);
			this.m_txtNoMatch.TabIndex = 11;
			this.m_txtNoMatch.Text = "";
			this.m_txtNoMatch.TextChanged += new System.EventHandler(this.m_txtNoMatch_TextChanged);
			// 
			// m_lblNoMatch
			// 
			this.m_lblNoMatch.Location = new System.Drawing.Point(16, 200);
			this.m_lblNoMatch.Name = "m_lblNoMatch";
			this.m_lblNoMatch.Size = new System.Drawing.Size(392, 19);
			this.m_lblNoMatch.TabIndex = 10;
			this.m_lblNoMatch.Text = "lblNoMatch";
			this.m_lblNoMatch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_btnAddNoMatch
			// 
			this.m_btnAddNoMatch.Location = new System.Drawing.Point(336, 224);
			this.m_btnAddNoMatch.Name = "m_btnAddNoMatch";
			this.m_btnAddNoMatch.TabIndex = 12;
			this.m_btnAddNoMatch.Text = "btnAddNoMatch";
			this.m_btnAddNoMatch.Click += new System.EventHandler(this.m_btnAddNoMatch_Click);
			// 
			// m_btnRemove
			// 
			this.m_btnRemove.Location = new System.Drawing.Point(336, 272);
			this.m_btnRemove.Name = "m_btnRemove";
			this.m_btnRemove.TabIndex = 15;
			this.m_btnRemove.Text = "btnRemove";
			this.m_btnRemove.Click += new System.EventHandler(this.m_btnRemove_Click);
			// 
			// m_lblExpressionParts
			// 
			this.m_lblExpressionParts.Location = new System.Drawing.Point(16, 248);
			this.m_lblExpressionParts.Name = "m_lblExpressionParts";
			this.m_lblExpressionParts.Size = new System.Drawing.Size(392, 19);
			this.m_lblExpressionParts.TabIndex = 13;
			this.m_lblExpressionParts.Text = "lblExpressionParts";
			this.m_lblExpressionParts.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lstExpressionParts
			// 
			this.m_lstExpressionParts.Location = new System.Drawing.Point(16, 272);
			this.m_lstExpressionParts.Name = "m_lstExpressionParts";
			this.m_lstExpressionParts.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.m_lstExpressionParts.Size = new System.Drawing.Size(312, 121);
			this.m_lstExpressionParts.TabIndex = 14;
			this.m_lstExpressionParts.SelectedIndexChanged += new System.EventHandler(this.m_lstExpressionParts_SelectedIndexChanged);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(16, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 18;
			this.pictureBox1.TabStop = false;
			// 
			// ExpressionBuilderForm
			// 
			this.AcceptButton = this.m_btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new System.Drawing.Size(426, 449);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.m_lstExpressionParts);
			this.Controls.Add(this.m_lblMatchExact);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnOK);
			this.Controls.Add(this.m_lblMatchAll);
			this.Controls.Add(this.m_txtMatchExact);
			this.Controls.Add(this.m_txtMatchAll);
			this.Controls.Add(this.m_txtMatchOnce);
			this.Controls.Add(this.m_txtNoMatch);
			this.Controls.Add(this.m_Description);
			this.Controls.Add(this.m_btnAddMatchAll);
			this.Controls.Add(this.m_btnAddMatchExact);
			this.Controls.Add(this.m_lblMatchOnce);
			this.Controls.Add(this.m_btnAddMatchOnce);
			this.Controls.Add(this.m_lblNoMatch);
			this.Controls.Add(this.m_btnAddNoMatch);
			this.Controls.Add(this.m_btnRemove);
			this.Controls.Add(this.m_lblExpressionParts);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExpressionBuilderForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ExpressionBuilderForm";
			this.Load += new System.EventHandler(this.ExpressionBuilderForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region FormOperations

		private void ExpressionBuilderForm_Load(object sender, System.EventArgs e)
		{
			// Set Text from Cfg
			this.Text = Res["Title"].Value;
			m_Description.Text = Res["Description"].Value;
			m_lblMatchAll.Text = Res["MatchAll"].Value;
			m_lblMatchExact.Text = Res["MatchExact"].Value;
			m_lblMatchOnce.Text = Res["MatchOnce"].Value;
			m_lblNoMatch.Text = Res["NoMatch"].Value;
			m_lblExpressionParts.Text = Res["ExpressionParts"].Value;
			m_btnAddMatchAll.Text = Res["btnAdd"].Value;
			m_btnAddMatchExact.Text = Res["btnAdd"].Value;
			m_btnAddMatchOnce.Text = Res["btnAdd"].Value;
			m_btnAddNoMatch.Text = Res["btnAdd"].Value;
			m_btnOK.Text = Res["btnOK"].Value;
			m_btnCancel.Text = Res["btnCancel"].Value;
			m_btnRemove.Text = Res["btnRemove"].Value;

			m_lstExpressionParts.Items.Clear();
			string sparts;
			// A null expression, or one that is only whitespace, leaves the list empty.
			if (m_sexpression != null && m_sexpression.Trim() != string.Empty)
			{
				peltatix.wdbdefs.ClassifyExpression(m_sexpression.Trim(), out sparts);
				AddItems(sparts);
			}
			// Calling the handlers with null arguments sets the first Enabled state of the Remove
			// and Add buttons, which TextChanged alone would not set for empty boxes.
			m_lstExpressionParts_SelectedIndexChanged(null, null);
			m_txtMatchExact_TextChanged(null, null);
			m_txtMatchOnce_TextChanged(null, null);
			m_txtNoMatch_TextChanged(null, null);
			m_txtMatchAll_TextChanged(null, null);
		}

		public string Expression
		{
			get
			{
				return m_sexpression;
			}
			set
			{
				m_sexpression = value;
			}
		}

		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			// OK is the AcceptButton, so Enter inside a text box lands here. In that case it acts
			// as that box's Add button and returns without closing the dialog.
			if (m_txtMatchAll.Focused )
			{
				m_btnAddMatchAll_Click(sender, e);
				return;
			}
			else
			{
				if (m_txtMatchExact.Focused)
				{
					m_btnAddMatchExact_Click(sender, e);
					return;
				}
				else
				{
					if (m_txtMatchOnce.Focused)
					{
						m_btnAddMatchOnce_Click(sender, e);
						return;
					}
					else
					{
						if (m_txtNoMatch.Focused)
						{
							m_btnAddNoMatch_Click(sender, e);
							return;
						}
					}
				}
			}
			// With no entries, OK does nothing and the dialog stays open.
			if (m_lstExpressionParts.Items.Count <= 0)
			{
				return;
			}

			StringBuilder sb = new StringBuilder(1024);
			// Entries are trimmed and joined by single spaces. For example, "a" and " b " give "a
			// b".
			foreach (string _s in m_lstExpressionParts.Items)
			{
				if (sb.Length > 0)
				{
					sb.Append(' ');
				}
				sb.Append(_s.Trim());
			} 

			m_sexpression = sb.ToString();
			// Check if we TN matcher has bugs which we can identify upfront
			if (m_checkentryhandler != null && m_checkentryhandler(ref m_sexpression) == false)
			{
				return;
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		private void m_btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void m_btnAddMatchAll_Click(object sender, System.EventArgs e)
		{
			// m_bbody chooses the body header ids over the plain ones. Focus goes back to the box
			// so the next part can be typed at once.
			AddItems(this.m_txtMatchAll, m_bbody ? "::EB_BDY_ALL::" : "::EB_ALL::");
			m_txtMatchAll.Focus();
		}

		private void m_btnAddMatchExact_Click(object sender, System.EventArgs e)
		{
			AddItems(this.m_txtMatchExact, m_bbody ? "::EB_BDY_EXCT::" : "::EB_EXCT::");
			m_txtMatchExact.Focus();
		}

		private void m_btnAddMatchOnce_Click(object sender, System.EventArgs e)
		{
			AddItems(this.m_txtMatchOnce, m_bbody ? "::EB_BDY_ONE::" : "::EB_ONE::");
			m_txtMatchOnce.Focus();
		}

		private void m_btnAddNoMatch_Click(object sender, System.EventArgs e)
		{
			AddItems(this.m_txtNoMatch, m_bbody ? "::EB_BDY_NONE::" : "::EB_NONE::");
			m_txtNoMatch.Focus();
		}

		private void m_btnRemove_Click(object sender, System.EventArgs e)
		{
			if (m_lstExpressionParts.SelectedItems.Count <= 0)
			{
				return;
			}
			// Each Remove shrinks SelectedItems, so the loop runs from the last selected entry
			// back to the first to keep the indexes valid.
			for (int i = m_lstExpressionParts.SelectedItems.Count - 1; i >= 0; --i)
			{
				m_lstExpressionParts.Items.Remove(m_lstExpressionParts.SelectedItems[i]);
			} 
		}

		/// <summary>
		/// sheaderid tells the validator which kind of part the text is. svalid comes back as
		/// tab-separated parts for AddItems(string).
		/// </summary>
		private void AddItems(TextBox txtbox, string sheaderid)
		{
			string svalid, serror;
			// DATA_OK adds the parts and clears the box. DATA_CORRECTED shows the message, then
			// does the same. Any other result shows the message and leaves the text for editing.
			switch (peltatix.wdbdefs.ValidateTextData(sheaderid, txtbox.Text, out svalid, out serror))
			{
				case peltatix.RETCODE.DATA_OK:
					AddItems(svalid);
					txtbox.Text = string.Empty;
					break;
				case peltatix.RETCODE.DATA_CORRECTED:
					MsgBoxHlps.MsgBoxError(serror);
					goto case peltatix.RETCODE.DATA_OK;
				default: // ERR
					MsgBoxHlps.MsgBoxError(serror);
					break;
			}
		}

		private void m_txtMatchExact_TextChanged(object sender, System.EventArgs e)
		{
			// Text that is empty or only whitespace disables Add, so blank parts cannot be
			// submitted.
			m_btnAddMatchExact.Enabled = (m_txtMatchExact.Text.Trim() != string.Empty);
		}

		private void m_txtMatchOnce_TextChanged(object sender, System.EventArgs e)
		{
			m_btnAddMatchOnce.Enabled = (m_txtMatchOnce.Text.Trim() != string.Empty);
		}

		private void m_txtNoMatch_TextChanged(object sender, System.EventArgs e)
		{
			m_btnAddNoMatch.Enabled = (m_txtNoMatch.Text.Trim() != string.Empty);
		}
		private void m_txtMatchAll_TextChanged(object sender, System.EventArgs e)
		{
			m_btnAddMatchAll.Enabled = (m_txtMatchAll.Text.Trim() != string.Empty);
		}

		private void m_lstExpressionParts_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Remove is enabled only while at least one entry is selected. The list allows
			// extended multi-selection.
			m_btnRemove.Enabled = (m_lstExpressionParts.SelectedItems.Count > 0);
		}

		#endregion

		private void AddItems(string validatedstring)
		{
			// Each tab-separated piece becomes one list entry as it stands. Trimming happens only
			// when OK joins the entries.
			string [] sparts = validatedstring.Split('\t');
			foreach (string s in sparts)
			{
				m_lstExpressionParts.Items.Add( s );
			}
		}

		private void m_btnOK_Check()
		{
			// Enables OK only when the list has at least one entry.
			m_btnOK.Enabled = m_lstExpressionParts.Items.Count > 0;
		}

		#region Tune number on EmailHandlingHelpController

		/// <summary>
		/// Returns false to keep the dialog open. It may replace the entry text through the ref
		/// parameter.
		/// </summary>
		public delegate bool CheckEntryEvent( ref string sentry);

		#endregion
		private CheckEntryEvent m_checkentryhandler = null;
		private bool m_bbody;
		/// <summary>
		/// Holds the value passed to the Expression setter until OK replaces it with the joined
		/// entries.
		/// </summary>
		private string m_sexpression;
	}
}
