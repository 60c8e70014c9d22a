/*
 * Pairs display text with a WDBOperationType, both fixed at construction and read-only afterward.
 * ToString returns the display text, so lists show it rather than the type name.
 */
using wdbnet20;

namespace TalriTia
{
    public class COperationItem
    {
        private string m_sdisplay;
        private WDBOperationType m_opertype;
        public COperationItem(string sdisplay, WDBOperationType opertype)
        {
            m_sdisplay = sdisplay;
            m_opertype = opertype;
        }
        #region Properties
        public string Display
        {
            get { return m_sdisplay; }
        }
        public WDBOperationType WDBOperationType
        {
            get { return m_opertype; }
        }
        #endregion
        public override string ToString()
        {
            return m_sdisplay;
        }
    }
}
