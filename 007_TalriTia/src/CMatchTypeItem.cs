/*
 * Holds display text, a WDBCondType, a header id string and an exception flag, all fixed at
 * construction and exposed read-only. A second, descriptive condition type equals the main one
 * unless the five-argument constructor supplies a different value. ToString returns the display
 * text for use in lists.
 */
using System;
using wdbnet20;

namespace TalriTia
{
    public class CMatchTypeItem
    {
        private bool m_bexception;
        private string m_sheaderid;
        private string m_sdisplay;
        private WDBCondType m_condtype;
        private WDBCondType m_condtypedesc;             // Actual (or descriptive) match type
        public CMatchTypeItem(string sdisplay, WDBCondType condtype, string sheaderid)
        {
            m_sdisplay = sdisplay;
            // Both condition types get the same value, so WDBCondTypeDesc matches WDBCondType
            // here.
            m_condtype = m_condtypedesc = condtype;
            m_sheaderid = sheaderid;
            // The exception flag defaults to false when the caller gives none.
            m_bexception = false;
        }
        public CMatchTypeItem(string sdisplay, WDBCondType condtype, string sheaderid, bool bexception)
        {
            m_sdisplay = sdisplay;
            m_condtype = m_condtypedesc = condtype;
            m_sheaderid = sheaderid;
            m_bexception = bexception;
        }
        /// <summary>
        /// The only constructor where the descriptive type can differ from the condition type.
        /// </summary>
        public CMatchTypeItem(string sdisplay, WDBCondType condtype, string sheaderid, bool bexception, WDBCondType condtypedesc)
        {
            m_sdisplay = sdisplay;
            m_condtype = condtype;
            m_sheaderid = sheaderid;
            m_bexception = bexception;
            m_condtypedesc = condtypedesc;
        }
        #region Properties
        public bool Exception
        {
            get { return m_bexception; }
        }
        public string HeaderID
        {
            get { return m_sheaderid; }
        }
        public string Display
        {
            get { return m_sdisplay; }
        }
        public WDBCondType WDBCondType
        {
            get { return m_condtype; }
        }
        /// <summary>
        /// Returns the same value as WDBCondType unless the five-argument constructor was used.
        /// </summary>
        public WDBCondType WDBCondTypeDesc
        {
            get { return m_condtypedesc; }
        }
        #endregion
        public override string ToString()
        {
            return m_sdisplay;
        }
    }
}
