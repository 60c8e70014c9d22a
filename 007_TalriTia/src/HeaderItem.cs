/*
 * Holds a fixed pairing of shown text, a header string and a HeaderType, all set by one of the
 * constructors and read through getters. ToString returns the shown text, so any code that formats
 * the item shows that text while the header and type travel with it.
 */
namespace TalriTia
{
    public class HeaderItem
    {
        private string m_sdisplay;
        private string m_sheader;
        private HeaderType m_htype;

        public HeaderItem(string sdisplay)
        {
            // One string serves as both display text and header, and the type defaults to
            // HeaderType.Expression.
            m_sdisplay = m_sheader = sdisplay;
            m_htype = HeaderType.Expression;
        }
        public HeaderItem(string sdisplay, HeaderType htype)
        {
            m_sdisplay = m_sheader = sdisplay;
            m_htype = htype;
        }
        /// <summary>
        /// Use this overload when the header differs from the shown text.
        /// </summary>
        public HeaderItem(string sdisplay, string sheader)
        {
            m_sdisplay = sdisplay;
            m_sheader = sheader;
            m_htype = HeaderType.Expression;
        }
        public HeaderItem(string sdisplay, string sheader, HeaderType htype)
        {
            m_sdisplay = sdisplay;
            m_sheader = sheader;
            m_htype = htype;
        }

        public string Display
        {
            get { return m_sdisplay; }
        }
        public string Header
        {
            get { return m_sheader; }
        }
        public HeaderType HeaderType
        {
            get
            {
                return m_htype;
            }
        }

        public override string ToString()
        {
            return m_sdisplay;
        }
    }
}
