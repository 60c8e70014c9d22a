using System;
using System.Text;

using wdbnet20;

namespace ZaldeRia.RulesWizard
{
	/// <summary>
	/// A numeric condition: the comparison, its one or two values and the limits they must keep.
	/// Values are entered in units of Multiplier (e.g. KB for 1024) and stored multiplied.
	/// </summary>
	public class ConditionRangeData
	{
		private int m_min;
		private int m_max = int.MaxValue;
		private int m_value1;
		private int m_value2;
		private WDBCondType m_condtype = WDBCondType.WDB_COND_EQ;
		private string m_sizeentitylabel = string.Empty;
		private int m_multiplier = 1;

		public int Minimum { get { return m_min; } set { m_min = value; } }
		public int Maximum { get { return m_max; } set { m_max = value; } }
		public int Value1 { get { return m_value1; } set { m_value1 = value; } }
		public int Value2 { get { return m_value2; } set { m_value2 = value; } }
		public WDBCondType CondType { get { return m_condtype; } set { m_condtype = value; } }
		public string SizeEntityLabel { get { return m_sizeentitylabel; } set { m_sizeentitylabel = value; } }
		public int Multiplier { get { return m_multiplier; } set { m_multiplier = value; } }

		/// <summary>The condition as words, e.g. "between 1 and 5 KB".</summary>
		public override string ToString()
		{
			string sunit = (m_sizeentitylabel != string.Empty) ? " " + m_sizeentitylabel : string.Empty;
			switch (m_condtype)
			{
				case WDBCondType.WDB_COND_LE: return string.Format("at most {0}{1}", m_value1, sunit);
				case WDBCondType.WDB_COND_GE: return string.Format("at least {0}{1}", m_value1, sunit);
				case WDBCondType.WDB_COND_BT: return string.Format("between {0} and {1}{2}", m_value1, m_value2, sunit);
				default: return string.Format("equal to {0}{1}", m_value1, sunit);
			}
		}
	}

	/// <summary>An action: how the SCL is changed and by which value.</summary>
	public class ActionData
	{
		private WDBOperationType m_operation;
		private int m_value;

		public ActionData(WDBOperationType operation, int ivalue)
		{
			m_operation = operation;
			m_value = ivalue;
		}

		public WDBOperationType Operation { get { return m_operation; } }
		public int Value { get { return m_value; } }
	}

	/// <summary>A list entry holding one phrase.</summary>
	public class PhraseEntry
	{
		private string m_phrase;

		public PhraseEntry(string sphrase)
		{
			m_phrase = sphrase;
		}

		public string Phrase { get { return m_phrase; } }

		public override string ToString()
		{
			return m_phrase;
		}

		public static string ToDisplayStringOR(string[] aphrases)
		{
			return Join(aphrases, " OR ");
		}

		public static string ToDisplayStringAND(string[] aphrases)
		{
			return Join(aphrases, " AND ");
		}

		private static string Join(string[] aphrases, string ssep)
		{
			if (aphrases == null)
				return string.Empty;
			StringBuilder sb = new StringBuilder();
			foreach (string s in aphrases)
			{
				if (sb.Length > 0)
					sb.Append(ssep);
				sb.Append('"').Append(s).Append('"');
			}
			return sb.ToString();
		}
	}
}
