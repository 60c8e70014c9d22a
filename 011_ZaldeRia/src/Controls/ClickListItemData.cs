using System;

using wdbnet20;
using WDBUIHlps.UI.Helpers;

namespace ZaldeRia.Controls
{
	/// <summary>
	/// The data behind one click-list row. The form text holds the link between %%..%%, e.g.
	/// "Received from %%addresses or domains%%": the parts before and after it are plain text.
	/// The base class reads and writes the fields every condition record has: its header id,
	/// condition type, UI type and category.
	/// </summary>
	public class ClickListItemData
	{
		private string[] m_textparts = new string[3] { string.Empty, string.Empty, string.Empty };
		private string m_deflink = string.Empty;
		private bool m_initialized;
		private bool m_modified = true;
		private int m_textmaxlen = 32767;
		private string m_headerid = string.Empty;
		private string m_validationheaderid = string.Empty;
		private RecordUIType m_uiid = RecordUIType.None;
		private WDBCondType m_condtype;
		private WDBCategoryType m_categorytype;
		private object m_customobj;

		public ClickListItemData(string sform)
		{
			int istart = sform.IndexOf("%%");
			int iend = (istart >= 0) ? sform.IndexOf("%%", istart + 2) : -1;
			if (iend < 0)
			{
				m_textparts[0] = sform;
				return;
			}
			m_textparts[0] = sform.Substring(0, istart);
			m_deflink = m_textparts[1] = sform.Substring(istart + 2, iend - istart - 2);
			m_textparts[2] = sform.Substring(iend + 2);
		}

		/// <summary>
		/// A record belongs to this item when it has the item's header id (if the item has one)
		/// and the item's UI type.
		/// </summary>
		public virtual bool PopulateFromRecord(IWDBRec wdbrec)
		{
			if (m_headerid != string.Empty && string.Compare((string)wdbrec[WDBID.phid], m_headerid, true) != 0)
				return false;
			if ((RecordUIType)Convert.ToInt32(wdbrec[WDBID.wdbidUIType]) != m_uiid)
				return false;
			m_condtype = (WDBCondType)Convert.ToInt32(wdbrec[WDBID.wdbidCondition]);
			m_categorytype = (WDBCategoryType)Convert.ToInt32(wdbrec[WDBID.WDBFLD_CATEGORY_ID]);
			return true;
		}

		public virtual bool ToRecord(WDBRecClass wdbrec)
		{
			wdbrec[WDBID.phid] = m_headerid;
			wdbrec[WDBID.wdbidCondition] = m_condtype;
			wdbrec[WDBID.wdbidUIType] = m_uiid;
			wdbrec[WDBID.WDBFLD_CATEGORY_ID] = m_categorytype;
			return true;
		}

		/// <summary>Items that write several records override this and ToRecordCount.</summary>
		public virtual bool ToRecord(WDBRecClass wdbrec, int irecordindex)
		{
			return ToRecord(wdbrec);
		}

		public virtual int ToRecordCount()
		{
			return 1;
		}

		/// <summary>Subclasses open their dialog first; the row is then measured again.</summary>
		public virtual void ShowProperties(bool bcontext)
		{
			m_modified = true;
		}

		public virtual void OnImageClick(bool bcontext)
		{
			ShowProperties(bcontext);
		}

		public virtual void OnCheckBoxClick(bool bcontext)
		{
			m_modified = true;
		}

		/// <summary>
		/// Trims the text; an empty text, or the header id reserved for the item's own records,
		/// is refused.
		/// </summary>
		public virtual string Validate(string stext, out bool bvalid)
		{
			stext = stext.Trim();
			bvalid = false;
			if (stext == string.Empty)
				MsgBoxHlps.MsgBoxError("Please enter a value.");
			else if (m_validationheaderid != string.Empty && string.Compare(stext, m_validationheaderid, true) == 0)
				MsgBoxHlps.MsgBoxError(string.Format("The name '{0}' is reserved.", stext));
			else
				bvalid = true;
			return stext;
		}

		/// <summary>An empty link text shows the link of the form text again.</summary>
		public string LinkText
		{
			get { return m_textparts[1]; }
			set
			{
				m_textparts[1] = (value == null || value == string.Empty) ? m_deflink : value;
				m_modified = true;
			}
		}

		public string[] TextParts
		{
			get { return m_textparts; }
		}

		public bool Initialized
		{
			get { return m_initialized; }
			set { m_initialized = value; }
		}

		public bool Modified
		{
			get { return m_modified; }
			set { m_modified = value; }
		}

		public int TextMaxLen
		{
			get { return m_textmaxlen; }
			set { m_textmaxlen = value; }
		}

		public string HeaderID
		{
			get { return m_headerid; }
			set { m_headerid = value; }
		}

		public string ValidationHeaderID
		{
			get { return m_validationheaderid; }
			set { m_validationheaderid = value; }
		}

		public RecordUIType UIID
		{
			get { return m_uiid; }
			set { m_uiid = value; }
		}

		public WDBCondType CondType
		{
			get { return m_condtype; }
			set { m_condtype = value; }
		}

		public WDBCategoryType CategoryType
		{
			get { return m_categorytype; }
			set { m_categorytype = value; }
		}

		public object CustomObj
		{
			get { return m_customobj; }
			set { m_customobj = value; }
		}
	}
}
