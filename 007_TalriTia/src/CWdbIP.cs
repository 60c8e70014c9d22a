/*
 * Holds a pair of IPv4 addresses, a pair kind and the text shown for them, and converts the pair
 * to and from a 64-bit composite whose low 32 bits hold the first address and high 32 bits the
 * second. The composite, uint-pair and IPAddress-pair constructors set the addresses and kind,
 * then build the display text. The copy constructor copies that text as is. IPComposite packs with
 * IP2UINT and IP2COMP, mirroring the unpacking loops.
 */
using System;
using System.Net;
using wdbnet20;


namespace TalriTia
{
    public class CWdbIP
    {
        public CWdbIP(UInt64 dataIP, WDBIPPair ptype)
        {
            // Convert Data Format to IP address for displaying.
            byte[] ipnumber = new byte[4];

            // Takes the low 32 bits, filling bytes from last to first so the most significant byte
            // becomes the first octet; 0xC0A8010A gives 192.168.1.10. The shifts leave the high
            // half for the second loop.
            for (int i = 3; i >= 0; i--)
            {
                ipnumber[i] = (byte)(dataIP % 256);
                dataIP >>= 8;
            }
            m_ip1 = IPAddress.Parse(string.Format("{0}.{1}.{2}.{3}", ipnumber[0], ipnumber[1], ipnumber[2], ipnumber[3]));

            // split ulIP into 4 byte chunks.
            for (int i = 3; i >= 0; i--)
            {
                ipnumber[i] = (byte)(dataIP % 256);
                dataIP >>= 8;
            }
            m_ip2 = IPAddress.Parse(string.Format("{0}.{1}.{2}.{3}", ipnumber[0], ipnumber[1], ipnumber[2], ipnumber[3]));

            m_type = ptype;
            ConstructDisplayPhrase();
        }
        public CWdbIP(UInt64 dataIP) : this(dataIP, WDBIPPair.IPPR_IPADDR)
        {
        }
        /// <summary>
        /// Per IP2COMP, ip1 lands in the low half and so becomes IP1.
        /// </summary>
        public CWdbIP(UInt32 ip1, UInt32 ip2, WDBIPPair ptype):this(IP2COMP(ip1, ip2), ptype)
        {

         
        }
        public CWdbIP(System.Net.IPAddress ip1, System.Net.IPAddress ip2, WDBIPPair ptype)
        {
            m_ip1 = ip1;
            m_ip2 = ip2;
            m_type = ptype;
            ConstructDisplayPhrase();

        }
        public CWdbIP(CWdbIP ipCopy)
        {
            // A null source leaves both addresses null and the display text empty.
            if (ipCopy != null)
            {
                m_ip1 = ipCopy.m_ip1;
                m_ip2 = ipCopy.m_ip2;
                m_type = ipCopy.m_type;
                m_displayphrase = ipCopy.m_displayphrase;
            }

        }

        private void ConstructDisplayPhrase()
        {
            if (m_type == WDBIPPair.IPDestinationRanges)
            {
                // An all-ones second address shows the first address alone; otherwise the second
                // follows it in parentheses.
                m_displayphrase = string.Compare(m_ip2.ToString(), "255.255.255.255") == 0 ? m_ip1.ToString() : string.Format("{0} ({1})", m_ip1.ToString(), m_ip2.ToString());
            }
            else
            {
                // Equal addresses collapse to one; otherwise they are shown as "first/second".
                m_displayphrase = string.Compare(m_ip1.ToString(), m_ip2.ToString()) == 0 ? m_ip1.ToString() : string.Format("{0}/{1}", m_ip1.ToString(), m_ip2.ToString());

            }
        }

        public static UInt32 IP2UINT(System.Net.IPAddress ipIn)
        {
            byte[] ip = ipIn.GetAddressBytes();
            UInt32 uiret = 0;

            for (int i = 0; i < 4; i++)
            {
                uiret = uiret <<8;
                uiret = (ip[i]&0xFFu) | uiret;
            
            }
           
            return uiret;
        }
        public static UInt32 IP2NET(System.Net.IPAddress ipIn)
        {
            UInt32 ui = IP2UINT(ipIn);
            // On a little-endian host this reverses the bytes, turning 0x0A000001 into 0x0100000A;
            // on a big-endian host the value is unchanged.
            Int32 iTmp = System.Net.IPAddress.HostToNetworkOrder((Int32)ui);
            return (UInt32)iTmp;
  
        }
        public static UInt64 IP2COMP(UInt32 ip1, UInt32 ip2)
        {
            UInt64 ret = 0;
            // ip2 is shifted into the upper 32 bits and ip1 is ORed into the lower, matching the
            // constructor's unpacking order.
            ret = ip2;
            ret <<= 32;
            ret = ret | ip1;
            return ret;

        }
        public UInt64 IPComposite
        {
            get
            {
                return CWdbIP.IP2COMP(CWdbIP.IP2UINT(this.IP1), CWdbIP.IP2UINT(this.IP2));
            }
        }


        public System.Net.IPAddress IP1
        {
            get
            {
                return m_ip1;
            }
        }

        public System.Net.IPAddress IP2
        {
            get
            {
                return m_ip2;
            }
        }
        public WDBIPPair PType
        {
            get
            {
                return m_type;
            }
        }
        public override string ToString()
        {
            return m_displayphrase;
        }
        private IPAddress m_ip1;
        private IPAddress m_ip2;
        private WDBIPPair m_type;
        private string m_displayphrase = string.Empty;

    }


}
