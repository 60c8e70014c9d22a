/*
 * Holds three modal dialogs of the rules wizard that each return one kind of condition value: a
 * list of words, one bounded number, or a time-of-day range. Each dialog is filled before it is
 * shown and its properties are read after it returns DialogResult.OK. WordsForm and
 * DateTimeRangeForm check their input in an OK handler and set DialogResult only when that input
 * passes, so a failed check leaves the dialog open. NumericValueForm needs no check, because its
 * control already limits the value to the range.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ZaldeRia.Controls;
using WDBUIHlps.UI.Helpers;

namespace ZaldeRia.RulesWizard
{
	/// <summary>
	/// Edits a list of words, phrases or file names: entries are added at the top, removed with
	/// Remove or Delete; OK needs at least one entry.
	/// </summary>
	internal class WordsForm : Form
	{
		private TextBox WordEdit = new TextBox();
		private ListBox WordsLB = new ListBox();
		private Button AddBtn = new Button();
		private Button RemoveBtn = new Button();
		private Button OKBtn = new Button();
		private Button CancelBtn = new Button();
		/// <summary>
		/// This item supplies the entry length limit and the Validate rules applied to each entry.
		/// </summary>
		private ClickListItemData m_clid;
		/// <summary>
		/// This stays null until OK succeeds, and only then is it copied from the list.
		/// </summary>
		private string[] m_words;

		public WordsForm(ClickListItemData clid, string stitle, string slabeltext)
		{
			m_clid = clid;
			Text = stitle;
			ClientSize = new Size(418, 204);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Controls.Add(new Label { Text = slabeltext, Location = new Point(16, 12), Size = new Size(288, 16) });
			WordEdit.SetBounds(16, 32, 288, 21);
			WordEdit.MaxLength = m_clid.TextMaxLen;
			Controls.Add(new Label { Text = "&List:", Location = new Point(16, 58), Size = new Size(288, 14) });
			WordsLB.SetBounds(16, 74, 288, 88);
			// The handler ignores its sender, so pressing Delete in the list acts exactly like the
			// Remove button.
			WordsLB.KeyDown += delegate(object s, KeyEventArgs e) { if (e.KeyCode == Keys.Delete) RemoveBtn_Click(s, e); };
			AddBtn.SetBounds(312, 32, 90, 24);
			AddBtn.Text = "&Add";
			AddBtn.Click += AddBtn_Click;
			RemoveBtn.SetBounds(312, 74, 90, 24);
			RemoveBtn.Text = "&Remove";
			RemoveBtn.Click += RemoveBtn_Click;
			OKBtn.SetBounds(216, 170, 90, 24);
			OKBtn.Text = "&OK";
			OKBtn.Click += OKBtn_Click;
			CancelBtn.SetBounds(312, 170, 90, 24);
			CancelBtn.Text = "&Cancel";
			// Only Cancel closes by itself. OK has no DialogResult, so OKBtn_Click decides whether
			// the dialog closes.
			CancelBtn.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { WordEdit, AddBtn, WordsLB, RemoveBtn, OKBtn, CancelBtn });
			// With OK as the AcceptButton, Enter typed in the edit box also runs OKBtn_Click,
			// which is why that handler checks WordEdit.Focused.
			AcceptButton = OKBtn;
			CancelButton = CancelBtn;
		}

		private void AddBtn_Click(object sender, EventArgs e)
		{
			bool bvalid;
			// Validate returns the trimmed text even when it is refused, so "  spam  " is shown
			// back as "spam" and an invalid entry stays in the box for correction.
			WordEdit.Text = m_clid.Validate(WordEdit.Text, out bvalid);
			if (bvalid)
			{
				// Inserting at index 0 puts the newest entry at the top.
				WordsLB.Items.Insert(0, new PhraseEntry(WordEdit.Text));
				WordEdit.Text = string.Empty;
			}
			WordEdit.Focus();
		}

		private void RemoveBtn_Click(object sender, EventArgs e)
		{
			int isel = WordsLB.SelectedIndex;
			if (isel < 0)
				return;
			WordsLB.Items.RemoveAt(isel);
			// This keeps the selection at the same position, or on the new last row. With three
			// rows, removing index 2 leaves two rows and selects index 1.
			if (WordsLB.Items.Count > 0)
				WordsLB.SelectedIndex = Math.Min(isel, WordsLB.Items.Count - 1);
		}

		private void OKBtn_Click(object sender, EventArgs e)
		{
			// Enter in the edit box with text adds the entry and keeps the dialog open.
			if (WordEdit.Focused && WordEdit.Text.Trim() != string.Empty)
			{
				AddBtn_Click(sender, e);
				return;
			}
			if (WordsLB.Items.Count <= 0)
			{
				MsgBoxHlps.MsgBoxError("Please add some entries into list");
				return;
			}
			// Words are copied in list order from top to bottom, so the newest added entry comes
			// first.
			m_words = new string[WordsLB.Items.Count];
			for (int i = 0; i < m_words.Length; i++)
				m_words[i] = ((PhraseEntry)WordsLB.Items[i]).Phrase;
			DialogResult = DialogResult.OK;
		}

		/// <summary>Set before showing; read after OK.</summary>
		public string[] WordsList
		{
			get { return m_words; }
			set
			{
				if (value == null)
					return;
				// Walking backwards while inserting at 0 keeps the given order: {"a","b"} inserts
				// "b" and then "a", so the list shows a, b above any existing rows. The setter
				// does not change m_words.
				for (int i = value.Length - 1; i >= 0; i--)
					WordsLB.Items.Insert(0, new PhraseEntry(value[i]));
			}
		}
	}

	/// <summary>Asks for one whole number within the value data's Minimum and Maximum.</summary>
	internal class NumericValueForm : Form
	{
		/// <summary>Takes the typed text into Value when read (Mono's NumericUpDown does not before OK).</summary>
		private class TypedUpDown : NumericUpDown
		{
			public decimal TypedValue { get { ValidateEditText(); return Value; } }
		}

		private TypedUpDown ValueUD = new TypedUpDown();

		public NumericValueForm(ConditionRangeData valuedata)
		{
			Text = "Value";
			ClientSize = new Size(304, 112);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Controls.Add(new Label { Text = string.Format("Enter a value from {0} to {1}:", valuedata.Minimum, valuedata.Maximum), Location = new Point(16, 16), Size = new Size(272, 16) });
			ValueUD.SetBounds(16, 40, 100, 21);
			// Minimum and Maximum are set before Value, and Value1 is clamped, because
			// NumericUpDown throws when Value falls outside its range. For example, with a range
			// of 0 to 9, a Value1 of 12 becomes 9.
			ValueUD.Minimum = valuedata.Minimum;
			ValueUD.Maximum = valuedata.Maximum;
			ValueUD.Value = Math.Max(valuedata.Minimum, Math.Min(valuedata.Maximum, valuedata.Value1));
			Button okbtn = new Button { Text = "&OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(104, 76, 90, 24) };
			Button cancelbtn = new Button { Text = "&Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(200, 76, 90, 24) };
			Controls.AddRange(new Control[] { ValueUD, okbtn, cancelbtn });
			AcceptButton = okbtn;
			CancelButton = cancelbtn;
		}

		public int Value
		{
			// This casts the decimal to int. With the default of zero decimal places, the control
			// holds only whole numbers.
			get { return (int)ValueUD.TypedValue; }
		}
	}

	/// <summary>Asks for a time-of-day range; the end must be later than the start.</summary>
	internal class DateTimeRangeForm : Form
	{
		private DateTimePicker FromDTP = new DateTimePicker();
		private DateTimePicker ToDTP = new DateTimePicker();

		public DateTimeRangeForm(string slabeltext, int ifrom, int ito)
		{
			Text = "Time Range";
			ClientSize = new Size(304, 136);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Controls.Add(new Label { Text = slabeltext, Location = new Point(16, 16), Size = new Size(272, 16) });
			Controls.Add(new Label { Text = "&From:", Location = new Point(16, 44), Size = new Size(40, 16) });
			Controls.Add(new Label { Text = "&To:", Location = new Point(160, 44), Size = new Size(30, 16) });
			foreach (DateTimePicker dtp in new DateTimePicker[] { FromDTP, ToDTP })
			{
				dtp.Format = DateTimePickerFormat.Custom;
				dtp.CustomFormat = "HH:mm";
				dtp.ShowUpDown = true;
			}
			FromDTP.SetBounds(60, 40, 80, 21);
			ToDTP.SetBounds(194, 40, 80, 21);
			// Values are minutes after midnight, so 90 shows as 01:30. Only the hour and minute
			// are read back.
			FromDTP.Value = DateTime.Today.AddMinutes(ifrom);
			ToDTP.Value = DateTime.Today.AddMinutes(ito);
			// OK has no DialogResult of its own, so OKBtn_Click can keep the dialog open.
			Button okbtn = new Button { Text = "&OK", Bounds = new Rectangle(104, 100, 90, 24) };
			okbtn.Click += OKBtn_Click;
			Button cancelbtn = new Button { Text = "&Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(200, 100, 90, 24) };
			Controls.AddRange(new Control[] { FromDTP, ToDTP, okbtn, cancelbtn });
			AcceptButton = okbtn;
			CancelButton = cancelbtn;
		}

		private void OKBtn_Click(object sender, EventArgs e)
		{
			// Equal times are refused, and so are ranges that cross midnight: 22:00 to 02:00 gives
			// 120 <= 1320.
			if (ToMinute <= FromMinute)
			{
				MsgBoxHlps.MsgBoxError("The end of the time range must be later than its start.");
				return;
			}
			DialogResult = DialogResult.OK;
		}

		public int FromMinute
		{
			// For example, 13:45 gives 13 * 60 + 45 = 825.
			get { return FromDTP.Value.Hour * 60 + FromDTP.Value.Minute; }
		}

		public int ToMinute
		{
			get { return ToDTP.Value.Hour * 60 + ToDTP.Value.Minute; }
		}
	}
}
