/*
 * Holds the email addresses or domains for one rule condition item and keeps them in step with a
 * database record, an edit dialog and the item's link text. PopulateFromRecord loads them,
 * ShowProperties lets the user replace them and ToRecord writes them back.
 */
using System.Windows.Forms;

using ZaldeRia.Controls;
using WDBConst = WDBNET20.WDBConst;

namespace ZaldeRia.RulesWizard
{
	class EmailDomainsCLID : ClickListItemData
	{
		private string[] m_addrdomainslist;

		public EmailDomainsCLID(string sform)
					: base(sform)
		{
		}

		public override bool PopulateFromRecord(wdbnet20.IWDBRec wdbrec)
		{
			if(!base.PopulateFromRecord(wdbrec))
				return false;

			// Each entry of the address collection is cast to string, so the collection must hold
			// only strings.
			wdbnet20.IWDBCollection wdbcol=(wdbnet20.IWDBCollection)wdbrec[WDBConst.WDB_ID_ADR];
			int count=wdbcol.Count;

			m_addrdomainslist=new string[count];
			for(int i=0;i<count;++i)
				m_addrdomainslist[i]=(string)wdbcol[i];

			// The link text joins the entries as alternatives, so it matches the list that was
			// just loaded.
			LinkText=PhraseEntry.ToDisplayStringOR(m_addrdomainslist);

			return true;
		}
		public override bool ToRecord(wdbnet20.WDBRecClass wdbrec)
		{
			if(!base.ToRecord(wdbrec))
				return false;

			wdbnet20.IWDBCollection wdbcol=(wdbnet20.IWDBCollection)wdbrec[WDBConst.WDB_ID_ADR];
			// Entries are added after whatever base.ToRecord has already put into the collection.
			foreach(string str in m_addrdomainslist)
				wdbcol.Add(str);

			return true;
		}
		public override void ShowProperties(bool bcontext)
		{
			using(EmailDomainsForm frm=new EmailDomainsForm(this))
			{
				frm.AddressDomainsList=m_addrdomainslist;

				// On cancel the method returns here, leaving the list, the link text and
				// Initialized unchanged and skipping the base properties.
				if(frm.ShowDialog()!=DialogResult.OK)
					return;

				// Retrieve informaton
				m_addrdomainslist=frm.AddressDomainsList;
			}

			LinkText=PhraseEntry.ToDisplayStringOR(m_addrdomainslist);
			Initialized=true;

			// Finally show the "fake" properties
			base.ShowProperties(bcontext);
		}

		public string[] AddressDomainsList
		{
			get	{ return m_addrdomainslist; }
			set	{ m_addrdomainslist=value;	}
		}
	}
}
