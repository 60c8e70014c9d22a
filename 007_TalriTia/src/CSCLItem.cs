namespace TalriTia
{
    /*
     *  CSCLItem
     *  --------
     *  This class is a container for a scl item.  It holds the displayname and the SCLID.
     */ 
    public class CSCLItem
    {
        private string m_sdisplay;
        private int m_sclid;
        /// <summary>
        /// The SCLID is stored as given, with no range check.
        /// </summary>
        public CSCLItem(string sdisplay, int sclid)
        {
            m_sdisplay = sdisplay;
            m_sclid = sclid;
        }
        #region Properties
        public string Display
        {
            get { return m_sdisplay;}
        }
        public int SCLID
        {
            get { return m_sclid;}
        }
        #endregion
        /// <summary>
        /// List controls show the display name rather than the numeric SCLID.
        /// </summary>
        public override string ToString()
        {
            return m_sdisplay;
        }
    }
}
