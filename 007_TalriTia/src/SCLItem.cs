/*
 * Pairs shown text with an integer SCLID, both fixed at construction. ToString returns the text,
 * so the number travels with the item while only the text is displayed.
 */
namespace TalriTia
{
    public class SCLItem
    {
        private string m_sdisplay;
        private int m_sclid;

        public SCLItem(string sdisplay, int sclid)
        {
            m_sdisplay = sdisplay;
            m_sclid = sclid;
        }
        public string Display
        {
            get
            {
                return m_sdisplay;
            }
        }
        public int SCLID
        {
            get
            {
                return m_sclid;
            }
        }
        public override string ToString()
        {
            return m_sdisplay;
        }
    }
}
