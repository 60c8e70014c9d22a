/*
 * Condition and action items for the rules wizard, each built on ClickListItemData.
 * PopulateFromRecord first lets the base check the header id and UI type, and only then reads the
 * item's own list from the record. ToRecord writes the base fields, then appends its values.
 * ShowProperties opens a dialog. After OK it refreshes LinkText, sets Initialized and lets the
 * base mark the row Modified. After Cancel it returns with the item unchanged.
 */
using System;
using System.Windows.Forms;

using ZaldeRia.Controls;
using wdbnet20;

namespace ZaldeRia.RulesWizard
{
	/// <summary>
	/// Condition item matching on a list of words or phrases, stored in the record's string
	/// list; shown joined with OR.
	/// </summary>
	internal class WordsCLID : ClickListItemData
	{
		/// <summary>
		/// Stays null until PopulateFromRecord or an OK in the dialog sets it.
		/// </summary>
		private string[] m_words;
		/// <summary>
		/// Protected so that FilenamesCLID can replace the dialog title and label in its
		/// constructor.
		/// </summary>
		protected string m_title = "Words";
		protected string m_labeltext = "Specify &word or phrase:";

		public WordsCLID(string sform) : base(sform)
		{
		}

		public override bool PopulateFromRecord(IWDBRec wdbrec)
		{
			// False means the record belongs to another item, and the words already held are left
			// untouched.
			if (!base.PopulateFromRecord(wdbrec))
				return false;

			IWDBCollection wdbcol = (IWDBCollection)wdbrec[WDBID.phheaders];
			m_words = new string[wdbcol.Count];
			for (int i = 0; i < m_words.Length; i++)
				m_words[i] = (string)wdbcol[i];

			// For example, {"free", "win"} shows as "free" OR "win", each word in quotes. An empty
			// list joins to an empty string, so the LinkText setter shows the form text's link
			// again.
			LinkText = PhraseEntry.ToDisplayStringOR(m_words);
			return true;
		}

		public override bool ToRecord(WDBRecClass wdbrec)
		{
			if (!base.ToRecord(wdbrec))
				return false;

			IWDBCollection wdbcol = (IWDBCollection)wdbrec[WDBID.phheaders];
			// Words are appended to whatever the record's list already holds; nothing is cleared
			// first.
			foreach (string s in m_words)
				wdbcol.Add(s);
			return true;
		}

		public override void ShowProperties(bool bcontext)
		{
			using (WordsForm frm = new WordsForm(this, m_title, m_labeltext))
			{
				frm.WordsList = m_words;
				// Cancel returns before Initialized or Modified are touched, so the previous words
				// and link stay as they were.
				if (frm.ShowDialog() != DialogResult.OK)
					return;
				m_words = frm.WordsList;
			}

			LinkText = PhraseEntry.ToDisplayStringOR(m_words);
			Initialized = true;
			base.ShowProperties(bcontext);
		}

		public string[] WordsList
		{
			get { return m_words; }
			set { m_words = value; }
		}
	}

	/// <summary>Condition item matching attachment names exactly or by wildcard pattern.</summary>
	internal class FilenamesCLID : WordsCLID
	{
		public FilenamesCLID(string sform) : base(sform)
		{
			m_title = "File Names";
			m_labeltext = "Specify file &name or pattern (e.g. *.exe):";
		}
	}

	/// <summary>
	/// Item without properties: a condition that holds or not, written with its fixed string
	/// value, or an action whose ActionData is in CustomObj.
	/// </summary>
	internal class NoPropCLID : ClickListItemData
	{
		private string m_strvalue = string.Empty;

		public NoPropCLID(string sform) : base(sform)
		{
			// With nothing to ask the user, the item counts as set up from the start.
			Initialized = true;
		}

		public override bool PopulateFromRecord(IWDBRec wdbrec)
		{
			if (!base.PopulateFromRecord(wdbrec))
				return false;

			IWDBCollection wdbcol = (IWDBCollection)wdbrec[WDBID.pidStringValue];
			// An empty list keeps the current string value rather than clearing it.
			if (wdbcol.Count >= 1)
				m_strvalue = (string)wdbcol[0];
			return true;
		}

		public override bool ToRecord(WDBRecClass wdbrec)
		{
			if (!base.ToRecord(wdbrec))
				return false;

			((IWDBCollection)wdbrec[WDBID.pidStringValue]).Add(m_strvalue);
			return true;
		}

		public string StringValue
		{
			get { return m_strvalue; }
			set { m_strvalue = value; }
		}
	}

	/// <summary>
	/// Numeric condition (EQ, LE, GE or a range); the values are stored multiplied by the
	/// range data's Multiplier in the record's QWORD list.
	/// </summary>
	internal class NumericRangeCLID : ClickListItemData
	{
		private ConditionRangeData m_rangedata = new ConditionRangeData();
		private string m_labeltext = string.Empty;

		public NumericRangeCLID(string sform) : base(sform)
		{
		}

		public void SetLabelText(string slabel)
		{
			m_labeltext = slabel;
		}

		public override bool PopulateFromRecord(IWDBRec wdbrec)
		{
			if (!base.PopulateFromRecord(wdbrec))
				return false;

			IWDBCollection props = (IWDBCollection)wdbrec[WDBID.wdbidProps];
			m_rangedata.CondType = CondType;
			// Stored values are divided back into units of Multiplier, which keeps its default of
			// 1 unless set beforehand. Integer division drops the remainder: 5120 with Multiplier
			// 1024 reads 5, but 5000 reads 4.
			m_rangedata.Value1 = (props.Count > 0) ? (int)(Convert.ToInt64(props[0]) / m_rangedata.Multiplier) : 0;
			m_rangedata.Value2 = (props.Count > 1) ? (int)(Convert.ToInt64(props[1]) / m_rangedata.Multiplier) : 0;
			LinkText = m_rangedata.ToString();
			return true;
		}

		public override bool ToRecord(WDBRecClass wdbrec)
		{
			// Copied first so that the base writes the comparison chosen in the dialog, not the
			// one last read from a record.
			CondType = m_rangedata.CondType;
			if (!base.ToRecord(wdbrec))
				return false;

			IWDBCollection props = (IWDBCollection)wdbrec[WDBID.wdbidProps];
			// Widening to long before multiplying keeps large entries from overflowing int:
			// 3,000,000 × 1024 needs more than 32 bits.
			props.Add((decimal)((long)m_rangedata.Value1 * m_rangedata.Multiplier));
			// Only a "between" condition has a second value.
			if (m_rangedata.CondType == WDBCondType.WDB_COND_BT)
				props.Add((decimal)((long)m_rangedata.Value2 * m_rangedata.Multiplier));
			return true;
		}

		public override void ShowProperties(bool bcontext)
		{
			// The form gets m_rangedata itself, so no values are copied back here. After OK only
			// the link text and flags are refreshed.
			using (NumericRangeForm frm = new NumericRangeForm(this, m_rangedata, m_labeltext))
			{
				if (frm.ShowDialog() != DialogResult.OK)
					return;
			}

			LinkText = m_rangedata.ToString();
			Initialized = true;
			base.ShowProperties(bcontext);
		}

		public ConditionRangeData RangeData
		{
			get { return m_rangedata; }
		}
	}

	/// <summary>
	/// Received-time condition: a time-of-day range, stored as its start and end minute in the
	/// record's QWORD list.
	/// </summary>
	internal class DateTimeRangeCLID : ClickListItemData
	{
		private int m_from;
		private int m_to;
		private string m_labeltext = string.Empty;

		public DateTimeRangeCLID(string sform) : base(sform)
		{
			// A time range always compares with "between", whatever the record holds.
			CondType = WDBCondType.WDB_COND_BT;
		}

		public void SetLabelText(string slabel)
		{
			m_labeltext = slabel;
		}

		public override bool PopulateFromRecord(IWDBRec wdbrec)
		{
			if (!base.PopulateFromRecord(wdbrec))
				return false;

			IWDBCollection props = (IWDBCollection)wdbrec[WDBID.wdbidProps];
			// Values are minutes since midnight, read back without any multiplier.
			m_from = (props.Count > 0) ? Convert.ToInt32(props[0]) : 0;
			m_to = (props.Count > 1) ? Convert.ToInt32(props[1]) : 0;
			LinkText = ToDisplayString();
			return true;
		}

		public override bool ToRecord(WDBRecClass wdbrec)
		{
			if (!base.ToRecord(wdbrec))
				return false;

			IWDBCollection props = (IWDBCollection)wdbrec[WDBID.wdbidProps];
			props.Add((decimal)m_from);
			props.Add((decimal)m_to);
			return true;
		}

		public override void ShowProperties(bool bcontext)
		{
			using (DateTimeRangeForm frm = new DateTimeRangeForm(m_labeltext, m_from, m_to))
			{
				if (frm.ShowDialog() != DialogResult.OK)
					return;
				m_from = frm.FromMinute;
				m_to = frm.ToMinute;
			}

			LinkText = ToDisplayString();
			Initialized = true;
			base.ShowProperties(bcontext);
		}

		private string ToDisplayString()
		{
			// For example, 545 and 1050 give "between 09:05 and 17:30": 545/60 = 9 and 545%60 = 5,
			// while 1050/60 = 17 and 1050%60 = 30.
			return string.Format("between {0:00}:{1:00} and {2:00}:{3:00}", m_from / 60, m_from % 60, m_to / 60, m_to % 60);
		}
	}

	/// <summary>
	/// Action item with one value between ValueData's Minimum and Maximum (kept in Value1); its
	/// ActionData in CustomObj says how the value changes the SCL.
	/// </summary>
	internal class NumericValueCLID : ClickListItemData
	{
		private ConditionRangeData m_valuedata = new ConditionRangeData();

		public NumericValueCLID(string sform) : base(sform)
		{
		}

		/// <summary>
		/// Shared by the dialog path and by callers that preset a value; either way the row then
		/// counts as set up and shows the number as its link.
		/// </summary>
		public void SetValue(int ivalue)
		{
			m_valuedata.Value1 = ivalue;
			LinkText = ivalue.ToString();
			Initialized = true;
		}

		public override void ShowProperties(bool bcontext)
		{
			using (NumericValueForm frm = new NumericValueForm(m_valuedata))
			{
				if (frm.ShowDialog() != DialogResult.OK)
					return;
				SetValue(frm.Value);
			}
			base.ShowProperties(bcontext);
		}

		public ConditionRangeData ValueData
		{
			get { return m_valuedata; }
		}
	}
}
