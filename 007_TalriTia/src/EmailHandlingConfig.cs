/*
 * Three small holder classes for email handling settings. EmailHandlingItem wraps a WDBRecClass
 * record and starts with an accept action and -1. EmailActionItem pairs a display string with a
 * WDBEmailAction. EmailSCLItem pairs an int id with an action. EmailActionItem and EmailSCLItem
 * override ToString, so list controls holding them show the display text or the id.
 */
using System.Windows.Forms;
using wdbnet20;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps;
using WDBUIHlps.Data;

namespace TalriTia
{
    public class EmailHandlingItem
    {
        public WDBRecClass m_dbrec;
        public WDBEmailAction m_prioraction = WDBEmailAction.wdbEmailActionAccept;
        /// <summary>
        /// Starts at -1 until some caller assigns a value.
        /// </summary>
        public int m_sclhi = -1;
        /// <summary>The list's state icons, one per action.</summary>
        public enum ImgIndex { eEHI_ACCEPT, eEHI_REROUTE, eEHI_DELETE, eEHI_REJECT }
        public EmailHandlingItem(WDBRecClass dbrec)
        {
            m_dbrec = dbrec;
        }
    }
    public class EmailActionItem 
    {
        private string m_sdisplay;
        private WDBEmailAction m_emlaction;

        public EmailActionItem(string sdisplay, WDBEmailAction emlaction)
        {
            m_sdisplay = sdisplay;
            m_emlaction = emlaction;
        }
        public string Display
        {
            get { return m_sdisplay; }
        }
        public WDBEmailAction WDBEmailAction
        {
            get { return m_emlaction; }
        }

        /// <summary>
        /// List and combo controls call ToString to draw an item, so they show the display text
        /// rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return m_sdisplay;
        }
    }
    public class EmailSCLItem
    {
        public int m_sclid = -1;
        public WDBEmailAction m_prioraction = WDBEmailAction.wdbEmailActionAccept;

        public EmailSCLItem(int sclid)
        {
            m_sclid = sclid;
        }
        /// <summary>
        /// Shows the numeric id, for example "-1" when the constructor was given -1.
        /// </summary>
        public override string ToString()
        {
            return m_sclid.ToString();
        }
    }
}
