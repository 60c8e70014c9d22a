/*
 * Defines three rule-wizard item types. HeaderListCLID keeps header names as a string array, read
 * from and written to a record's phheaders collection and edited in HeaderListForm; its link text
 * joins the names with AND. HeaderListWordsCLID keeps a list of WordsCLID items and writes one
 * record per item through the indexed ToRecord. ConditionOption pairs a display label with a
 * condition type.
 */
using System;

using ZaldeRia.Controls;
using wdbnet20;

namespace ZaldeRia.RulesWizard
{
	internal class HeaderListCLID: ClickListItemData
	{
		private String[] m_headerslist;
		private String m_labeltext = String.Empty;
		/// <summary>
		/// Starts as manual entry with no items until SelectionItems replaces it.
		/// </summary>
		private SelItems m_sel = new SelItems(null, SelMode.ManualEntry);

		public HeaderListCLID(String sform): base(sform)
		{
		}

		public override bool PopulateFromRecord(IWDBRec wdbrec)
		{
			// The base must load first; for an empty phheaders collection the array is empty and
			// the link text comes from zero names.
			if (base.PopulateFromRecord(wdbrec) == false) return false;

			IWDBCollection propheaders = (IWDBCollection) wdbrec[WDBID.phheaders];

			int ic = propheaders.Count;
			m_headerslist = new String[ic];
			for (int i = 0; i < ic; i++)
			{
				m_headerslist[i] = (String) propheaders[i];
			}

			LinkText = PhraseEntry.ToDisplayStringAND(m_headerslist);

			return true;
		}

		public override bool ToRecord(WDBRecClass wdbrec)
		{
			if (base.ToRecord(wdbrec) == false) return false;

			IWDBCollection propheaders = (IWDBCollection) wdbrec[WDBID.phheaders];
			// Items are appended to whatever the record's collection already holds.
			foreach(String sh in m_headerslist)
			{
				propheaders.Add(sh);
			}

			return true;
		}

		public override void ShowProperties(bool bcontext)
		{
			using (HeaderListForm rfm = new HeaderListForm(this, m_labeltext, m_sel))
			{
				rfm.HeadersList = HeadersList;
				// On cancel the list, link text and Initialized stay as they were, and the base
				// ShowProperties is skipped.
				if (rfm.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

				HeadersList = rfm.HeadersList;
			}

			LinkText = PhraseEntry.ToDisplayStringAND(HeadersList);
			Initialized = true;
			base.ShowProperties(bcontext);
		}



		public String[] HeadersList
		{
			get { return m_headerslist; }
			set { m_headerslist = value; }
		}

		public void SetLabelText(String slabel)
		{
			m_labeltext = slabel;
		}

		public SelItems SelectionItems
		{
			set
			{
				// Null is rejected, so the form always receives a SelItems.
				if (value == null) throw new ArgumentNullException();
				m_sel = value;
			}
		}
	}

	internal class HeaderListWordsCLID: ClickListItemData
	{
		private String m_labeltext = String.Empty;
		private System.Collections.ArrayList m_headerslist = new System.Collections.ArrayList();
		private String m_formformat = String.Empty;
		private SelItems m_sel = new SelItems(null, SelMode.ManualEntry);

		public HeaderListWordsCLID(String sform): base(sform)
		{
		}

		public override bool PopulateFromRecord(IWDBRec wdbrec)
		{
			if (base.PopulateFromRecord(wdbrec) == false) return false;
			IWDBCollection propheaders = (IWDBCollection) wdbrec[WDBID.phheaders];
			// Each call adds at most one WordsCLID. A record with no headers, or one the WordsCLID
			// fails to load, adds nothing but still returns true.
			if (propheaders.Count >= 1)
			{
				String sheaderid = (String) wdbrec[WDBID.phid];
				// The header id fills m_formformat, so FormFormat must be set before records are
				// loaded.
				WordsCLID wc = new WordsCLID(String.Format(m_formformat, sheaderid));
				wc.HeaderID = sheaderid;
				wc.UIID = UIID;
				if (wc.PopulateFromRecord(wdbrec))
				{
					wc.Initialized = true;
					m_headerslist.Add(wc);
				}
			}

			return true;
		}

		public override int ToRecordCount()
		{
			// Callers use this count to call the indexed ToRecord with indexes 0 through Count-1.
			return m_headerslist.Count;
		}

		public override bool ToRecord(WDBRecClass wdbrec)
		{
			return false;
		}

		public override bool ToRecord(WDBRecClass wdbrec, int irecordindex)
		{
			// Every element must be a WordsCLID, or the cast throws.
			return ((WordsCLID) (m_headerslist[irecordindex])).ToRecord(wdbrec);
		}

		public override void ShowProperties(bool bcontext)
		{
			using (HeaderListWordsForm rfm = new HeaderListWordsForm(this, m_labeltext, m_sel, m_formformat))
			{
				rfm.HeadersList = HeadersList;
				if (rfm.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

				HeadersList = rfm.HeadersList;
			}

			Initialized = true;
			base.ShowProperties(bcontext);
		}

		public void SetLabelText(String slabel)
		{
			m_labeltext = slabel;
		}

		public String FormFormat
		{
			set { m_formformat = value; }
		}

		public System.Collections.ArrayList HeadersList
		{
			get { return m_headerslist; }
			set { m_headerslist = value; }
		}

		public SelItems SelectionItems
		{
			set
			{
				if (value == null) throw new ArgumentNullException();
				m_sel = value;
			}
		}
	}




	internal class ConditionOption
	{
		private String m_label;
		private WDBCondType m_condtype;

		public ConditionOption(String slabel, WDBCondType condtype)
		{
			m_label = slabel;
			m_condtype = condtype;
		}

		public override String ToString()
		{
			// Returns the label, so a list holding these options shows the label text.
			return m_label;
		}

		public WDBCondType CondType
		{
			get { return m_condtype; }
		}
	}
}
