/*
 * Holds a fixed pairing of display text, a header string and a HeaderType, set only at
 * construction and read back through properties. ToString returns the display text, so an instance
 * placed in a list shows that text.
 */
namespace TalriTia
{
    public class CHeaderItem
    {
        private string m_sdisplay;
        private string m_sheader;
        private HeaderType m_htype;
        /// <summary>
        /// With one argument, the same text serves as both display and header, and the type
        /// defaults to Expression.
        /// </summary>
        public CHeaderItem(string sdisplay)
        {
            m_sdisplay = m_sheader = sdisplay;
            m_htype = TalriTia.HeaderType.Expression;
        }
        /// <summary>
        /// Keeps display and header separate but still defaults the type to Expression.
        /// </summary>
        public CHeaderItem(string sdisplay, string sheader)
        {
            m_sdisplay = sdisplay;
            m_sheader = sheader;
            m_htype = TalriTia.HeaderType.Expression;
        }
        /// <summary>
        /// The only constructor that lets the caller choose a HeaderType other than Expression.
        /// </summary>
        public CHeaderItem(string sdisplay, string sheader, HeaderType htype)
        {
            m_sdisplay = sdisplay;
            m_sheader = sheader;
            m_htype = htype;
        }
        #region Properties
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
            get { return m_htype; }
        }
        #endregion
        public override string ToString()
        {
            return m_sdisplay;
        }
    }
}
