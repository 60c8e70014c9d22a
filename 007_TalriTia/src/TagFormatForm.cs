/*
 * A dialog for choosing how a tag is added to a text: either before or after it, and either an SCL
 * field wrapped in optional pre/post text or a fixed string. Every radio or text change calls
 * GenerateSample, which rebuilds the read-only sample box from the current choices. The option
 * controls are public fields, so whoever opens the dialog reads the settings straight from them.
 * OK trims the text boxes and refuses an empty fixed text. Cancel, or the Escape key through
 * CancelButton, closes with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

namespace TalriTia
{
	public class TagFormatForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.Button m_btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label m_lblInsertionType;
		private System.Windows.Forms.Label m_lblInsertedText;
		public System.Windows.Forms.RadioButton m_radPrefix;
		public System.Windows.Forms.RadioButton m_radAppend;
		public System.Windows.Forms.RadioButton m_radIncludeSCL;
		public System.Windows.Forms.RadioButton m_radFixedText;
		private System.Windows.Forms.Label m_lblSCLfield;
		private System.Windows.Forms.Label m_lblSample;
		public System.Windows.Forms.TextBox m_txtSCLpre;
		public System.Windows.Forms.TextBox m_txtSCLpost;
		public System.Windows.Forms.TextBox m_txtFixedText;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		public System.Windows.Forms.TextBox m_txtSample;
		private IniSection m_res;
		/// <summary>
		/// Looks up the form's string section on first use and caches it; the constructor relies on
		/// it for the title and the control captions.
		/// </summary>
		public IniSection Res
		{
			get
			{
				if(m_res==null)
				{
					m_res=IniConfig.FormStrings["TagFormatForm"];
				}
				return m_res;
			}
		}

		public TagFormatForm()
		{
			InitializeComponent();

			this.Text=Res["Title"].Value;
			ResourceHelpers.SetTextFromResource(Res,this.Controls);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( this.components != null )
				{
					this.components.Dispose();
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
			this.m_lblInsertionType = new System.Windows.Forms.Label();
			this.m_lblInsertedText = new System.Windows.Forms.Label();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_txtSample = new System.Windows.Forms.TextBox();
			this.m_radPrefix = new System.Windows.Forms.RadioButton();
			this.m_radAppend = new System.Windows.Forms.RadioButton();
			this.m_radIncludeSCL = new System.Windows.Forms.RadioButton();
			this.m_radFixedText = new System.Windows.Forms.RadioButton();
			this.m_lblSCLfield = new System.Windows.Forms.Label();
			this.m_txtSCLpre = new System.Windows.Forms.TextBox();
			this.m_txtSCLpost = new System.Windows.Forms.TextBox();
			this.m_txtFixedText = new System.Windows.Forms.TextBox();
			this.m_lblSample = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_lblInsertionType
			// 
			this.m_lblInsertionType.Location = new System.Drawing.Point(16, 16);
			this.m_lblInsertionType.Name = "m_lblInsertionType";
			this.m_lblInsertionType.Size = new System.Drawing.Size(248, 19);
			this.m_lblInsertionType.TabIndex = 0;
			this.m_lblInsertionType.Text = "lblInsertionType";
			this.m_lblInsertionType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblInsertedText
			// 
			this.m_lblInsertedText.Location = new System.Drawing.Point(16, 80);
			this.m_lblInsertedText.Name = "m_lblInsertedText";
			this.m_lblInsertedText.Size = new System.Drawing.Size(248, 19);
			this.m_lblInsertedText.TabIndex = 2;
			this.m_lblInsertedText.Text = "lblInsertedText";
			this.m_lblInsertedText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_btnOK
			// 
			this.m_btnOK.Location = new System.Drawing.Point(112, 264);
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.TabIndex = 6;
			this.m_btnOK.Text = "btnOK";
			this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Location = new System.Drawing.Point(192, 264);
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.TabIndex = 7;
			this.m_btnCancel.Text = "btnCancel";
			this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
			// 
			// m_txtSample
			// 
			this.m_txtSample.Location = new System.Drawing.Point(24, 232);
			this.m_txtSample.Name = "m_txtSample";
			this.m_txtSample.ReadOnly = true;
			this.m_txtSample.Size = new System.Drawing.Size(240, 20);
			this.m_txtSample.TabIndex = 5;
			this.m_txtSample.Text = "";
			// 
			// m_radPrefix
			// 
			this.m_radPrefix.Location = new System.Drawing.Point(8, 0);
			this.m_radPrefix.Name = "m_radPrefix";
			this.m_radPrefix.Size = new System.Drawing.Size(120, 24);
			this.m_radPrefix.TabIndex = 0;
			this.m_radPrefix.Text = "radPrefix";
			this.m_radPrefix.CheckedChanged += new System.EventHandler(this.m_radPrefix_CheckedChanged);
			// 
			// m_radAppend
			// 
			this.m_radAppend.Location = new System.Drawing.Point(128, 0);
			this.m_radAppend.Name = "m_radAppend";
			this.m_radAppend.Size = new System.Drawing.Size(120, 24);
			this.m_radAppend.TabIndex = 1;
			this.m_radAppend.Text = "radAppend";
			this.m_radAppend.CheckedChanged += new System.EventHandler(this.m_radAppend_CheckedChanged);
			// 
			// m_radIncludeSCL
			// 
			this.m_radIncludeSCL.Location = new System.Drawing.Point(8, 0);
			this.m_radIncludeSCL.Name = "m_radIncludeSCL";
			this.m_radIncludeSCL.Size = new System.Drawing.Size(240, 24);
			this.m_radIncludeSCL.TabIndex = 0;
			this.m_radIncludeSCL.Text = "radIncludeSCL";
			this.m_radIncludeSCL.CheckedChanged += new System.EventHandler(this.m_radIncludeSCL_CheckedChanged);
			// 
			// m_radFixedText
			// 
			this.m_radFixedText.Location = new System.Drawing.Point(8, 48);
			this.m_radFixedText.Name = "m_radFixedText";
			this.m_radFixedText.Size = new System.Drawing.Size(240, 24);
			this.m_radFixedText.TabIndex = 4;
			this.m_radFixedText.Text = "radFixedText";
			this.m_radFixedText.CheckedChanged += new System.EventHandler(this.m_radFixedText_CheckedChanged);
			// 
			// m_lblSCLfield
			// 
			this.m_lblSCLfield.Location = new System.Drawing.Point(104, 24);
			this.m_lblSCLfield.Name = "m_lblSCLfield";
			this.m_lblSCLfield.Size = new System.Drawing.Size(64, 19);
			this.m_lblSCLfield.TabIndex = 2;
			this.m_lblSCLfield.Text = "lblSCLfield";
			this.m_lblSCLfield.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_txtSCLpre
			// 
			this.m_txtSCLpre.Location = new System.Drawing.Point(24, 24);
			this.m_txtSCLpre.Name = "m_txtSCLpre";
			this.m_txtSCLpre.Size = new System.Drawing.Size(80, 20);
			this.m_txtSCLpre.TabIndex = 1;
			this.m_txtSCLpre.Text = "";
			this.m_txtSCLpre.TextChanged += new System.EventHandler(this.m_txtSCLpre_TextChanged);
			// 
			// m_txtSCLpost
			// 
			this.m_txtSCLpost.Location = new System.Drawing.Point(168, 24);
			this.m_txtSCLpost.Name = "m_txtSCLpost";
			this.m_txtSCLpost.Size = new System.Drawing.Size(80, 20);
			this.m_txtSCLpost.TabIndex = 3;
			this.m_txtSCLpost.Text = "";
			this.m_txtSCLpost.TextChanged += new System.EventHandler(this.m_txtSCLpost_TextChanged);
			// 
			// m_txtFixedText
			// 
			this.m_txtFixedText.Location = new System.Drawing.Point(24, 72);
			this.m_txtFixedText.Name = "m_txtFixedText";
			this.m_txtFixedText.Size = new System.Drawing.Size(224, 20);
			this.m_txtFixedText.TabIndex = 5;
			this.m_txtFixedText.Text = "";
			this.m_txtFixedText.TextChanged += new System.EventHandler(this.m_txtFixedText_TextChanged);
			// 
			// m_lblSample
			// 
			this.m_lblSample.Location = new System.Drawing.Point(16, 208);
			this.m_lblSample.Name = "m_lblSample";
			this.m_lblSample.Size = new System.Drawing.Size(248, 19);
			this.m_lblSample.TabIndex = 4;
			this.m_lblSample.Text = "lblSample";
			this.m_lblSample.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.m_radAppend);
			this.panel1.Controls.Add(this.m_radPrefix);
			this.panel1.Location = new System.Drawing.Point(16, 40);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(256, 32);
			this.panel1.TabIndex = 1;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.m_lblSCLfield);
			this.panel2.Controls.Add(this.m_txtSCLpost);
			this.panel2.Controls.Add(this.m_radIncludeSCL);
			this.panel2.Controls.Add(this.m_txtSCLpre);
			this.panel2.Controls.Add(this.m_txtFixedText);
			this.panel2.Controls.Add(this.m_radFixedText);
			this.panel2.Location = new System.Drawing.Point(16, 104);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(256, 96);
			this.panel2.TabIndex = 3;
			// 
			// TagFormatForm
			// 
			this.AcceptButton = m_btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = m_btnCancel;
			this.ClientSize = new System.Drawing.Size(282, 299);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.m_txtSample);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnOK);
			this.Controls.Add(this.m_lblInsertionType);
			this.Controls.Add(this.m_lblInsertedText);
			this.Controls.Add(this.m_lblSample);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TagFormatForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "TagFormatForm";
			this.Load += new System.EventHandler(this.TagFormatForm_Load);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void TagFormatForm_Load(object sender, System.EventArgs e)
		{
			// The handlers ignore sender and e, so calling them with nulls brings the enabled
			// state of the dependent controls in line with the initial radio choices before the
			// first sample is built.
			m_radIncludeSCL_CheckedChanged(null,null);
			m_radFixedText_CheckedChanged(null,null);
			this.GenerateSample();
		}

		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			if(this.m_radFixedText.Checked)
			{
				// The trimmed value is written back so the caller sees it; whitespace-only input
				// becomes empty, shows the error and keeps the dialog open with focus on the box.
				m_txtFixedText.Text=m_txtFixedText.Text.Trim();
				if(m_txtFixedText.Text==string.Empty)
				{
					MsgBoxHlps.MsgBoxError(Res["errorFixedText"].Value);
					m_txtFixedText.Focus();
					return;
				}
			}
			// Pre/post text is trimmed even when fixed text is selected, so the stored values are
			// always trimmed after OK.
			m_txtSCLpre.Text=m_txtSCLpre.Text.Trim();
			m_txtSCLpost.Text=m_txtSCLpost.Text.Trim();
			
			this.DialogResult=DialogResult.OK;
			this.Close();
		}

		private void m_btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult=DialogResult.Cancel;
			this.Close();
		}

		private void m_radIncludeSCL_CheckedChanged(object sender, System.EventArgs e)
		{
			// Chained assignment: the label and both text boxes are enabled exactly when the SCL
			// option is checked.
			m_lblSCLfield.Enabled=m_txtSCLpre.Enabled=m_txtSCLpost.Enabled=m_radIncludeSCL.Checked;
			this.GenerateSample();
		}

		private void m_radFixedText_CheckedChanged(object sender, System.EventArgs e)
		{
			m_txtFixedText.Enabled=m_radFixedText.Checked;
			this.GenerateSample();
		}

		private void GenerateSample()
		{
			string strSub;
			if(m_radFixedText.Checked)
			{
				strSub=m_txtFixedText.Text;
			}
			else
			{
				// The SCL part is pre + " 7" + post, e.g. pre "[" and post "]" give "[ 7]".
				strSub=m_txtSCLpre.Text + " 7" + m_txtSCLpost.Text;
			}
			// Append puts the sample string first: sample "S" and "[ 7]" give "S [ 7]". Any other
			// state, including neither radio checked, uses the prefix order "[ 7] S".
			if(m_radAppend.Checked)
			{
				m_txtSample.Text=string.Format("{0} {1}",Res["strSampleSubject"].Value,strSub);
			}
			else
			{
				m_txtSample.Text=string.Format("{1} {0}",Res["strSampleSubject"].Value,strSub);
			}
		}

		private void m_txtSCLpre_TextChanged(object sender, System.EventArgs e)
		{
			this.GenerateSample();
		}

		private void m_txtSCLpost_TextChanged(object sender, System.EventArgs e)
		{
			this.GenerateSample();
		}

		private void m_txtFixedText_TextChanged(object sender, System.EventArgs e)
		{
			this.GenerateSample();
		}

		private void m_radPrefix_CheckedChanged(object sender, System.EventArgs e)
		{
			this.GenerateSample();
		}

		private void m_radAppend_CheckedChanged(object sender, System.EventArgs e)
		{
			this.GenerateSample();
		}
	}
}
