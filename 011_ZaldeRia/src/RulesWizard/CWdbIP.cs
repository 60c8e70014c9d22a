/*
 * Holds a pair of IPv4 addresses, a pair type and a display string built once at construction. A
 * pair comes either from two addresses or from a 64-bit composite whose low word is the first
 * address and high word the second. IPComposite packs the same way, so the two round-trip.
 * ToDisplayString formats a list of composites through the 64-bit constructor.
 */
using System;
using System.Text;
using System.Net;
using wdbnet20;

namespace ZaldeRia.RulesWizard
{
    //This class isn't designed to demand a valid address sequence, or really any address at all.
    // Performing input & output checks is a client responsibility.

    internal class CWdbIP
    {
        IPAddress m_ip1;
        IPAddress m_ip2;
        WDBIPPair m_type;

        public CWdbIP(ulong dataIP, WDBIPPair ptype)
        {
            byte[] ipsplit = new byte[4] { 0, 0, 0, 0 };
            int idx;

            // The low 32 bits hold the first address
            for (idx = 3; idx >= 0; idx--)
            {
                ipsplit[idx] = (byte)(dataIP & 0xFF);
                dataIP >>= 8;
            }

            m_ip1 = IPAddress.Parse(string.Format("{0}.{1}.{2}.{3}", ipsplit[0], ipsplit[1], ipsplit[2], ipsplit[3]));

            // Continue extracting
            for (idx = 3; idx >= 0; idx--)
            {
                ipsplit[idx] = (byte)(dataIP & 0xFF);
                dataIP >>= 8;
            }

            m_ip2 = IPAddress.Parse(string.Format("{0}.{1}.{2}.{3}", ipsplit[0], ipsplit[1], ipsplit[2], ipsplit[3]));

            m_type = ptype;
            ConstructDisplayPhrase();
        }

        public CWdbIP(IPAddress ip1, IPAddress ip2, WDBIPPair ptype)
        {
            m_ip1 = ip1;
            m_ip2 = ip2;
            m_type = ptype;
            ConstructDisplayPhrase();
        }
        /// <summary>
        /// A null source leaves both addresses null and the phrase empty.
        /// </summary>
        public CWdbIP(CWdbIP ipCopy)
        {
            if (ipCopy != null)
            {
                m_ip1 = ipCopy.m_ip1;
                m_ip2 = ipCopy.m_ip2;
                m_type = ipCopy.m_type;
                m_displayphrase = ipCopy.m_displayphrase;
            }
        }

        /// <summary>
        /// Field initializers run before any constructor body, so this empty default never
        /// overwrites the phrase that the constructors build.
        /// </summary>
        string m_displayphrase = string.Empty;
        private void ConstructDisplayPhrase()
        {
            if (m_type == WDBIPPair.wdbippClusterName)
            {
                m_displayphrase = (CWdbIP.IP2UINT(m_ip2) == uint.MaxValue ? 
                    m_ip1.ToString() : string.Format("{0} ({1})", m_ip1.ToString(), m_ip2.ToString()));
            }
            else
            {
                m_displayphrase = (CWdbIP.IP2UINT(m_ip1) == CWdbIP.IP2UINT(m_ip2)) ? m_ip1.ToString() :
                    string.Format("{0}/{1}", m_ip1.ToString(), m_ip2.ToString());
            }
        }

        /// <summary>
        /// Joins at most the first ten entries with OR and drops the rest without marking them. An
        /// empty array gives an empty string.
        /// </summary>
        public static string ToDisplayString(ulong[] addresslist, WDBIPPair ptype)
        {
            StringBuilder strDisplay = new StringBuilder();
            int iCount = 0;    // compulsive fixed size restriction

            foreach (ulong l in addresslist)
            {
                if (iCount >= 10)
                    break;
                iCount++;

                if (strDisplay.Length > 0)
                    strDisplay.Append(" OR ");

                strDisplay.Append((new CWdbIP(l, ptype)).ToString());
            }
            return strDisplay.ToString();
        }


        public static UInt32 IP2UINT(IPAddress ipIn)
        {
            byte[] ip_addrbytes = ipIn.GetAddressBytes();

            UInt32 u32ip = 0;
            // Msb's are always in the first byte regardless of system byte order
            for (int idx = 0; idx < 4; idx++)
            {
                u32ip <<= 8;
                u32ip |= (UInt32)(ip_addrbytes[idx] & 0xFF);
            }
            return u32ip;
        }

        public ulong IPComposite
        {
            get
            {
                ulong uip = 0;
                // Big endian layout for proper sorting ..
                uip = IP2UINT(m_ip2);
                uip <<= 32;
                uip |= IP2UINT(m_ip1);
                return uip;
            }
        }
        public IPAddress IP1 { get { return m_ip1; } }
        public IPAddress IP2 { get { return m_ip2; } }
        public WDBIPPair PType { get { return m_type; } }
        public override string ToString()
        {
            return m_displayphrase;
        }
    }
}
