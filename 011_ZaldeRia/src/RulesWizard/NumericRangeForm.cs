/*
 * Edits a ConditionRangeData in place: the user picks one of four comparison kinds and one or two
 * numeric values, each limited to the data's Minimum and Maximum by a NumericTextBoxHandler. The
 * constructor stores the data, fills the combo box and sets the bounds; Load then selects the
 * stored condition and loads the stored values. The second value box is shown only while the last
 * combo entry, the range option, is selected. OK validates and writes back into the same object;
 * Cancel leaves it as it was.
 */
#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZaldeRia.Controls;
using WDBUIHlps.Controls;

#endregion

namespace ZaldeRia.RulesWizard
{
	/// <summary>
	/// Summary description for NumericRangeForm.
	/// </summary>
	public class NumericRangeForm : System.Windows.Forms.Form
	{
		private ConditionRangeData m_rangedata = null;

		private System.Windows.Forms.ComboBox ConditionCBX;
		private System.Windows.Forms.TextBox Value1Box;
		private System.Windows.Forms.Label ToLabel;
		private System.Windows.Forms.TextBox Value2Box;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Label MainLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private ClickListItemData m_clid = null;

		private NumericTextBoxHandler m_value1handler = null;
		private NumericTextBoxHandler m_value2handler = null;

		public NumericRangeForm(ClickListItemData clid,ConditionRangeData crd,string slabeltext)
		{
			m_clid = clid;

			// Set before the handlers read Minimum and Maximum; a null crd fails when those bounds
			// are read.
			RangeData = crd;

			InitializeComponent();

			// Order matters: ConditionCBX_SelectedIndexChanged treats the last entry as the range
			// option.
			ConditionCBX.Items.Add(new ConditionOption("Is Equal to:",wdbnet20.WDBCondType.WDB_COND_EQ));
			ConditionCBX.Items.Add(new ConditionOption("Is Less or Equal to:",wdbnet20.WDBCondType.WDB_COND_LE));
			ConditionCBX.Items.Add(new ConditionOption("Is Greater or Equal to:",wdbnet20.WDBCondType.WDB_COND_GE));
			ConditionCBX.Items.Add(new ConditionOption("Is within range. From:",wdbnet20.WDBCondType.WDB_COND_BT));

			m_value1handler = new NumericTextBoxHandler(Value1Box);
			m_value2handler = new NumericTextBoxHandler(Value2Box);

			// Both boxes share the same bounds taken from the range data.
			m_value1handler.Maximum = RangeData.Maximum;
			m_value1handler.Minimum = RangeData.Minimum;

			m_value2handler.Maximum = RangeData.Maximum;
			m_value2handler.Minimum = RangeData.Minimum;

			// The designer text stays when the label text is null or empty.
			if( slabeltext != null && slabeltext != string.Empty )
			{
				MainLabel.Text = slabeltext;
			}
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
			this.ConditionCBX = new System.Windows.Forms.ComboBox();
			this.ToLabel = new System.Windows.Forms.Label();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.OKBtn = new System.Windows.Forms.Button();
			this.MainLabel = new System.Windows.Forms.Label();
			this.Value1Box = new System.Windows.Forms.TextBox();
			this.Value2Box = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// ConditionCBX
			// 
			this.ConditionCBX.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ConditionCBX.Location = new System.Drawing.Point(24, 48);
			this.ConditionCBX.Name = "ConditionCBX";
			this.ConditionCBX.Size = new System.Drawing.Size(144, 21);
			this.ConditionCBX.TabIndex = 1;
			this.ConditionCBX.SelectedIndexChanged += new System.EventHandler(this.ConditionCBX_SelectedIndexChanged);
			// 
			// ToLabel
			// 
			this.ToLabel.Location = new System.Drawing.Point(32, 84);
			this.ToLabel.Name = "ToLabel";
			this.ToLabel.Size = new System.Drawing.Size(136, 16);
			this.ToLabel.TabIndex = 3;
			this.ToLabel.Text = "To:";
			this.ToLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.CancelBtn.Location = new System.Drawing.Point(200, 120);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(90, 24);
			this.CancelBtn.TabIndex = 6;
			this.CancelBtn.Text = "&Cancel";
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// OKBtn
			// 
			this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OKBtn.Location = new System.Drawing.Point(104, 120);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(90, 24);
			this.OKBtn.TabIndex = 5;
			this.OKBtn.Text = "&OK";
			this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
			// 
			// MainLabel
			// 
			this.MainLabel.Location = new System.Drawing.Point(17, 16);
			this.MainLabel.Name = "MainLabel";
			this.MainLabel.Size = new System.Drawing.Size(272, 29);
			this.MainLabel.TabIndex = 0;
			this.MainLabel.Text = "Specify numeric condition:";
			this.MainLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// Value1Box
			// 
			this.Value1Box.Location = new System.Drawing.Point(176, 48);
			this.Value1Box.Name = "Value1Box";
			this.Value1Box.TabIndex = 2;
			this.Value1Box.Text = "0";
			// 
			// Value2Box
			// 
			this.Value2Box.Location = new System.Drawing.Point(176, 80);
			this.Value2Box.Name = "Value2Box";
			this.Value2Box.TabIndex = 4;
			this.Value2Box.Text = "0";
			// 
			// NumericRangeForm
			// 
			this.AcceptButton = this.OKBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(304, 159);
			this.Controls.Add(this.Value1Box);
			this.Controls.Add(this.Value2Box);
			this.Controls.Add(this.MainLabel);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.ToLabel);
			this.Controls.Add(this.ConditionCBX);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NumericRangeForm";
			this.ShowInTaskbar = false;
			this.Text = "Numeric Condition";
			this.Load += new System.EventHandler(this.NumericRangeForm_Load);
			this.ResumeLayout(false);
		}

		private void NumericRangeForm_Load(object sender, System.EventArgs e)
		{
			CenterToParent();
			// Starts hidden; selecting the range entry below raises SelectedIndexChanged, which
			// shows it again.
			ToLabel.Enabled = Value2Box.Enabled = false;
			ToLabel.Visible = Value2Box.Visible = false;
			foreach( ConditionOption co in ConditionCBX.Items )
			{
				if( co.CondType == RangeData.CondType )
				{
					ConditionCBX.SelectedItem = co;
					break;
				}
			}
			// A stored CondType matching none of the four entries falls back to the first, "Is
			// Equal to".
			if( ConditionCBX.SelectedIndex < 0 )
			{
				ConditionCBX.SelectedIndex = 0;
			}
			// Values are assigned after the bounds were set in the constructor.
			m_value1handler.Value = RangeData.Value1;
			m_value2handler.Value = RangeData.Value2;
		}

		private void ConditionCBX_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Decides by position, not by CondType, so the range entry must stay last.
			if( ConditionCBX.SelectedIndex == (ConditionCBX.Items.Count - 1) )
			{
				ToLabel.Enabled = Value2Box.Enabled = true;
				ToLabel.Visible = Value2Box.Visible = true;
			}
			else
			{
				ToLabel.Enabled = Value2Box.Enabled = false;
				ToLabel.Visible = Value2Box.Visible = false;
			}
		}
		/// <summary>
		/// Returns range data after a successfull user driven dialog exchange.
		/// </summary>
		public ConditionRangeData RangeData
		{
			get
			{
				return m_rangedata;
			}
			set
			{
				m_rangedata = value;
			}
		}

		private void OKBtn_Click(object sender, System.EventArgs e)
		{
			switch( ((ConditionOption) ConditionCBX.SelectedItem).CondType )
			{
				case wdbnet20.WDBCondType.WDB_COND_GT:
					if( m_value1handler.Value <= RangeData.Minimum )
					{
						MessageBox.Show("Value cannot be equal to minimum as condition would be invalid.");
						return;
					}
					break;
				case wdbnet20.WDBCondType.WDB_COND_LT:
					if( m_value1handler.Value >= RangeData.Maximum )
					{
						MessageBox.Show("Value cannot be equal to maximum as condition would be invalid.");
						return;
					}
					break;
				case wdbnet20.WDBCondType.WDB_COND_BT:
					// For a range the second value must be strictly larger: from 10 to 10 is
					// rejected, from 10 to 11 accepted.
					if( m_value2handler.Value <= m_value1handler.Value )
					{
						MessageBox.Show("Second value must be greater than the first value.");
						return;
					}
					break;
			}
			// Writes into the object passed to the constructor, so the caller's reference sees the
			// new values.
			RangeData.CondType = ((ConditionOption) ConditionCBX.SelectedItem).CondType;
			RangeData.Value1 = m_value1handler.Value;
			// Value2 is stored as 0 when the second box is hidden, so a non-range condition
			// carries no stale upper value.
			RangeData.Value2 = (Value2Box.Enabled ? m_value2handler.Value : 0);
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

		private void CancelBtn_Click(object sender, System.EventArgs e)
		{
			// Nothing is written to RangeData, so the caller's data keeps its earlier values.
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
	}
}
