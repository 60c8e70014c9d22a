using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace peltatix
{
    /// <summary>
    /// The console's DNS tests: real queries over UDP port 53 to the server that is given, or to
    /// the servers added with HrTestAddDNS_HOST. HrTestDNS takes its server in network byte order.
    /// </summary>
    public partial class wdbdefs
    {
        const uint DNS_E_TIMEOUT = 0x800705B4;      // no answer from the server
        const uint DNS_E_NOSERVER = 0x80070057;     // no server to ask
        const uint DNS_E_FORMAT = 0x8007000D;       // the answer is not a DNS answer
        const uint DNS_E_RCODE = 0x80004005;        // the server failed the query

        /// <summary>Match codes of the list tests: the name is listed / is not listed.</summary>
        const uint DNS_MATCH_LISTED = 5, DNS_MATCH_NOTLISTED = 6;

        static List<uint> s_testdns = new List<uint>();

        public static void HrTestClearDNS()
        {
            s_testdns.Clear();
        }

        /// <summary>Adds a server given as a number, first octet highest (CWdbIP.IP2UINT).</summary>
        public static void HrTestAddDNS_HOST(uint ip)
        {
            s_testdns.Add((uint)IPAddress.HostToNetworkOrder((int)ip));
        }

        /// <summary>Asks the server for the root's name servers; 0 when it answers.</summary>
        public static uint HrTestDNS(uint ipNet)
        {
            int rcode;
            List<uint> answers;
            return DnsQuery(ipNet, ".", 2, out rcode, out answers);
        }

        /// <summary>Looks the address up in an IP list zone (d.c.b.a.zone).</summary>
        public static uint HrTestDNS_IPList(string zone, uint ipNet, ref uint match, ref string msg)
        {
            byte[] b = BitConverter.GetBytes(ipNet);
            string ip = string.Format("{0}.{1}.{2}.{3}", b[0], b[1], b[2], b[3]);
            string name = string.Format("{0}.{1}.{2}.{3}.{4}", b[3], b[2], b[1], b[0], zone.Trim('.'));
            return ListLookup(name, ip, zone, ref match, ref msg);
        }

        /// <summary>Looks the host name of a URI up in a URI list zone (host.zone).</summary>
        public static uint HrTestDNS_URIList(string zone, string uri, ref uint match, ref string msg)
        {
            string host = uri.Trim();
            Uri u;
            if (host.Contains("://") && Uri.TryCreate(host, UriKind.Absolute, out u))
                host = u.Host;
            host = host.Split('/')[0].Trim('.');
            return ListLookup(host + "." + zone.Trim('.'), host, zone, ref match, ref msg);
        }

        /// <summary>Checks that the zone itself resolves (it has name servers).</summary>
        public static uint HrTestDNS_Provider(string zone, ref uint match, ref string msg)
        {
            uint hr = DNS_E_NOSERVER;
            foreach (uint srv in s_testdns)
            {
                int rcode;
                List<uint> answers;
                hr = DnsQuery(srv, zone.Trim('.'), 2, out rcode, out answers);
                if (hr != 0) continue;
                if (rcode != 0)
                {
                    match = DNS_MATCH_NOTLISTED;
                    msg = string.Format("The zone {0} does not resolve.", zone);
                    return DNS_E_RCODE;
                }
                match = DNS_MATCH_LISTED;
                msg = string.Format("The zone {0} resolves.", zone);
                return 0;
            }
            msg = string.Format("No DNS server answered for the zone {0}.", zone);
            return hr;
        }

        static uint ListLookup(string name, string item, string zone, ref uint match, ref string msg)
        {
            uint hr = DNS_E_NOSERVER;
            foreach (uint srv in s_testdns)
            {
                int rcode;
                List<uint> answers;
                hr = DnsQuery(srv, name, 1, out rcode, out answers);
                if (hr != 0) continue;
                if (rcode == 3 || (rcode == 0 && answers.Count == 0))
                {
                    match = DNS_MATCH_NOTLISTED;
                    msg = string.Format("{0} is not listed in {1}.", item, zone);
                    return 0;
                }
                if (rcode != 0)
                {
                    msg = string.Format("The DNS server failed the query for {0} (code {1}).", name, rcode);
                    return DNS_E_RCODE;
                }
                match = DNS_MATCH_LISTED;
                List<string> codes = answers.ConvertAll(a => new IPAddress((long)a).ToString());
                msg = string.Format("{0} is listed in {1} ({2}).", item, zone, string.Join(", ", codes.ToArray()));
                return 0;
            }
            msg = string.Format("No DNS server answered the query for {0}.", name);
            return hr;
        }

        /// <summary>
        /// Sends one recursive query (qtype 1 = A, 2 = NS) and reads the answer: the response
        /// code and the A records (network byte order).
        /// </summary>
        static uint DnsQuery(uint serverNet, string name, ushort qtype, out int rcode, out List<uint> answers)
        {
            rcode = -1;
            answers = new List<uint>();
            ushort id = (ushort)new Random().Next(1, 0xFFFF);
            List<byte> q = new List<byte> { (byte)(id >> 8), (byte)id, 0x01, 0x00, 0, 1, 0, 0, 0, 0, 0, 0 };
            foreach (string label in name.Trim('.').Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                byte[] l = System.Text.Encoding.ASCII.GetBytes(label);
                q.Add((byte)l.Length);
                q.AddRange(l);
            }
            q.AddRange(new byte[] { 0, (byte)(qtype >> 8), (byte)qtype, 0, 1 });

            byte[] r;
            try
            {
                using (UdpClient udp = new UdpClient())
                {
                    udp.Client.ReceiveTimeout = 3000;
                    IPEndPoint ep = new IPEndPoint(new IPAddress((long)serverNet), 53);
                    udp.Send(q.ToArray(), q.Count, ep);
                    r = udp.Receive(ref ep);
                }
            }
            catch (SocketException)
            {
                return DNS_E_TIMEOUT;
            }
            if (r.Length < 12 || r[0] != (byte)(id >> 8) || r[1] != (byte)id || (r[2] & 0x80) == 0)
                return DNS_E_FORMAT;
            rcode = r[3] & 0x0F;
            int qd = (r[4] << 8) | r[5], an = (r[6] << 8) | r[7];
            int p = 12;
            try
            {
                for (int i = 0; i < qd; i++) p = SkipName(r, p) + 4;
                for (int i = 0; i < an; i++)
                {
                    p = SkipName(r, p);
                    int type = (r[p] << 8) | r[p + 1];
                    int len = (r[p + 8] << 8) | r[p + 9];
                    p += 10;
                    if (type == 1 && len == 4)
                        answers.Add(BitConverter.ToUInt32(r, p));
                    p += len;
                }
            }
            catch (IndexOutOfRangeException)
            {
                return DNS_E_FORMAT;
            }
            return 0;
        }

        static int SkipName(byte[] r, int p)
        {
            while (r[p] != 0)
            {
                if ((r[p] & 0xC0) == 0xC0) return p + 2;
                p += r[p] + 1;
            }
            return p + 1;
        }
    }
}
