/*
 * Describes one selectable match condition: shown text, a wdbnet20.WDBCondType, a second
 * WDBCondType exposed as WDBCondTypeDesc, a header id string and an Exception flag. All are set
 * once at construction and then only read, and ToString returns the shown text.
 */
using System;

namespace TalriTia
{
    public class MatchTypeItem
    {
        private bool m_bexception;
        private string m_sheaderid;
        private string m_sdisplay;
        private wdbnet20.WDBCondType m_condtype;
        private wdbnet20.WDBCondType m_condtypedesc;

        public MatchTypeItem(string sdisplay, wdbnet20.WDBCondType condtype, string sheaderid)
        {
            m_sdisplay = sdisplay;
            // The descriptive condition type copies the main one here; only the five-argument
            // constructor can give it a different value.
            m_condtype = m_condtypedesc = condtype;
            m_sheaderid = sheaderid;
            // Exception defaults to false in this overload.
            m_bexception = false;
        }
        public MatchTypeItem(string sdisplay, wdbnet20.WDBCondType condtype, string sheaderid, bool bexception)
        {
            m_sdisplay = sdisplay;
            m_condtype = m_condtypedesc = condtype;
            m_sheaderid = sheaderid;
            m_bexception = bexception;
        }
        /// <summary>
        /// This is the only overload in which WDBCondTypeDesc can differ from WDBCondType.
        /// </summary>
        public MatchTypeItem(string sdisplay, wdbnet20.WDBCondType condtype, string sheaderid, bool bexception, wdbnet20.WDBCondType condtypedesc)
        {
            m_sdisplay = sdisplay;
            m_condtype = condtype;
            m_sheaderid = sheaderid;
            m_bexception = bexception;
            m_condtypedesc = condtypedesc;
        }

        public bool Exception
        {
            get
            {
                return m_bexception;
            }
        }
        public string HeaderID
        {
            get
            {
                return m_sheaderid;
            }
        }
        public string Display
        {
            get
            {
                return m_sdisplay;
            }
        }
        public wdbnet20.WDBCondType WDBCondType
        {
            get
            {
                return m_condtype;
            }
        }
        /// <summary>
        /// This equals WDBCondType for items built with either of the two shorter constructors.
        /// </summary>
        public wdbnet20.WDBCondType WDBCondTypeDesc
        {
            get
            {
                return m_condtypedesc;
            }
        }
        public override string ToString()
        {
            return m_sdisplay;
        }
    }
}
