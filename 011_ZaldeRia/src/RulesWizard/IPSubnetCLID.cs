/*
 * A click-list item that holds 64-bit address composites and their pair type. It loads them from a
 * database record, writes them back to one, and edits them through AddIPsForm. Its link text is
 * rebuilt through CWdbIP.ToDisplayString after each load or accepted edit.
 */
using System.Windows.Forms;

using ZaldeRia.Controls;
using ZaldeRia.RulesWizard;

using wdbnet20;
using peltatix;

namespace ZaldeRia.RulesWizard
{
    internal class IPSubnetCLID : ClickListItemData
    {
        ulong[] m_addresslist = null;
        WDBIPPair m_ptype = WDBIPPair.wdbippClusterName;

        public IPSubnetCLID(string sform) : base(sform)
        {
        }

        public override bool PopulateFromRecord(IWDBRec wdbrec)
        {
            string stype = (string)wdbrec.get_PropDat(WDBID.wdbidDataType);
            // Only the two IP data types pass, compared ignoring case. When a UI type is set, the
            // record's UI type must also match.
            if (string.Compare("::IP::", stype, true) != 0 && string.Compare("::IPRANGE::", stype, true) != 0)
                return false;
            if (UIID != RecordUIType.wdbuiInvalid && (RecordUIType)System.Convert.ToInt32(wdbrec.get_PropDat(
                WDBID.wdbidUIType)) != UIID)
                return false;

            IWDBCollection props = (IWDBCollection)wdbrec.get_PropDat(WDBID.wdbidProps);
            int iCount = props.Count;
            m_addresslist = new ulong[iCount];
            for (int idat = 0; idat < iCount; idat++)
                wdbdefs.ReadQWORD(props, (uint)idat, ref m_addresslist[idat]);

            // ::IP:: maps to the cluster-name pair and ::IPRANGE:: to the interval pair.
            m_ptype = (string.Compare(stype, "::IP::", true) == 0) ? WDBIPPair.wdbippClusterName : WDBIPPair.wdbippInterval;
            LinkText = CWdbIP.ToDisplayString(m_addresslist, m_ptype);
            return true;
        }
        public override bool ToRecord(WDBRecClass wdbrec)
        {
            wdbrec.set_PropDat(WDBID.wdbidDataType, (m_ptype == WDBIPPair.wdbippClusterName) ? "::IP::" : "::IPRANGE::");
            // Cluster-name pairs are stored with a greater-or-equal condition and intervals with a
            // between condition.
            wdbrec.set_PropDat(WDBID.wdbidCondition, (m_ptype == WDBIPPair.wdbippClusterName) ? WDBCondType.wdbcondGTE : WDBCondType.wdbcondBT);

            if (UIID != RecordUIType.wdbuiInvalid)
                wdbrec.set_PropDat(WDBID.wdbidUIType, (uint)UIID);

            IWDBCollection props = (IWDBCollection)wdbrec.get_PropDat(WDBID.wdbidProps);
            // Entries are appended to the record's existing props. m_addresslist must already be
            // set by a load or an accepted dialog. Each ulong converts to decimal without loss.
            foreach (ulong l in m_addresslist)
                props.Add((decimal)l);

            return true;
        }
        public override void ShowProperties(bool bcontext)
        {
            using (AddIPsForm dlgIps = new AddIPsForm(this))
            {
                dlgIps.LoadIPData(m_addresslist, m_ptype);
                // A cancelled dialog leaves the list, type and link text as they were and skips
                // the base call.
                if (dlgIps.ShowDialog() != DialogResult.OK)
                    return;

                // The edited values are copied out before the using block disposes the form.
                m_addresslist = dlgIps.IPListData;
                m_ptype = dlgIps.IPPairType;
            }

            LinkText = CWdbIP.ToDisplayString(m_addresslist, m_ptype);

            Initialized = true;
            base.ShowProperties(bcontext);
        }
    }
}
