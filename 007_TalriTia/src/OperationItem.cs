/*
 * Pairs a wdbnet20.WDBOperationType with the text shown for it, both set once by the constructor.
 * ToString returns the text, so the item displays as text while still yielding its operation type.
 */
namespace TalriTia
{
    public class OperationItem
    {
        private string m_sdisplay;
        private wdbnet20.WDBOperationType m_opertype;

        public OperationItem(string sdisplay, wdbnet20.WDBOperationType opertype)
        {
            m_sdisplay = sdisplay;
            m_opertype = opertype;
        }

        public string Display 
        {
            get
            {
                return m_sdisplay;
            }
        }
        public wdbnet20.WDBOperationType WDBOperationType
        {
            get
            {
                return m_opertype;
            }
        }
        public override string ToString()
        {
            return m_sdisplay;
        }
    }
}
