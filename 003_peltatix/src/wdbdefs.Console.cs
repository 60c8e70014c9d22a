/*
 * Gives the configuration console its helpers. They check and normalise list entries, turn stored
 * values into readable sentences, build default and per-machine folder paths, import list files
 * into rule records, and read the configuration and license state. ValidateTextData and ListImport
 * share the IPv4 checks in ValidateGeneral, ParseIPv4 and IsMask. Those checks produce a 64-bit
 * composite (second value in the high half, address in the low half), which IPTxtDesc reads back.
 * Entries are split on line breaks and tabs and, once checked, joined with tabs again. The path
 * helpers fill a caller's StringBuilder through Put, which cuts the text to the capacity the
 * caller gives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using wdbnet20;

namespace peltatix
{
    /// <summary>Result of ValidateTextData.</summary>
    public enum RETCODE
    {
        DATA_OK = 0,            // the text is valid as it is
        DATA_CORRECTED = 1,     // the text was corrected; the message says how
        DATA_INVALID = 2,       // the text cannot be used
    }

    /// <summary>
    /// The configuration console's helpers: validation, descriptions, paths, list import and
    /// the configuration check.
    /// </summary>
    public partial class wdbdefs
    {
        /// <summary>
        /// Reads the record's character-set bits into sets. Returns 0 and leaves sets untouched for
        /// a null record, 1 otherwise.
        /// </summary>
        public static int ReadCharsetRec(WDBRecClass rec, ref ulong sets)
        {
            if (rec == null) return 0;
            // Convert.ToUInt64 takes whatever numeric type the property returns, such as the
            // decimal that WriteCharsetRec stores.
            sets = Convert.ToUInt64(rec.get_PropDat(WDBID.WDBFLD_CHARSET_SET_ID));
            return 1;
        }

        /// <summary>
        /// Stores the character-set bits on the record; the counterpart of ReadCharsetRec. Returns
        /// 0 for a null record, 1 otherwise.
        /// </summary>
        public static int WriteCharsetRec(ulong sets, WDBRecClass rec)
        {
            if (rec == null) return 0;
            // The 64 bits are stored as a decimal, which holds every ulong value exactly.
            rec.set_PropDat(WDBID.WDBFLD_CHARSET_SET_ID, (decimal)sets);
            return 1;
        }

        /// <summary>
        /// Makes sure the main configuration holds its configuration record, stamped with its
        /// creation time and the quarantine registration (-1: not registered).
        /// </summary>
        public static int CfgDBCheck(WDBFileClass wdb)
        {
            // Counts the records added, so a file that already has its configuration record
            // returns 0 and is left unchanged.
            int added = 0;
            if (!Exists(wdb, WDBID.WDBREC_IMF_CFG_ID))
            {
                WDBRecClass rec = new WDBRecClass();
                rec.SetType(WDBID.WDBREC_IMF_CFG_ID);
                rec.set_PropDat(WDBID.WDBFLD_CREATEDATE_ID, (decimal)DateTime.Now.ToFileTime());
                rec.set_PropDat(WDBID.WDBFLD_QDB_SRVREC_ID, -1);
                wdb.Append(rec);
                added++;
            }
            // Commits only when something was appended, so a check on a complete file writes
            // nothing.
            if (added > 0) wdb.Commit(true);
            return added;
        }

        /// <summary>
        /// True when at least one record of the type exists. A not-found error from ReadFirst means
        /// false; any other COM error goes to the caller.
        /// </summary>
        static bool Exists(WDBFileClass wdb, WDBID type)
        {
            try
            {
                wdb.ReadFirst(new WDBRecClass(), type, 0);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Only the engine's not-found code is read as absence; any other failure is
                // rethrown rather than taken for an empty file.
                if (ex.ErrorCode != WDBFileClass.WDB_E_NOT_FOUND) throw;
                return false;
            }
        }

        static readonly char[] s_listsep = { '\t' };

        /// <summary>
        /// Checks one entry for a list or rule with the given header: addresses for the sender,
        /// recipient and auto-whitelist headers, an IP address for IPSIMPLE, an address, network
        /// or range for IPRANGE, host names for zones and URIs, printable text otherwise. The
        /// expression builder's exact, once and none parts carry their "::EB_..::" token.
        /// Several entries may be given on separate lines; the valid text joins them with tabs.
        /// </summary>
        public static RETCODE ValidateTextData(string hdrId, string data, out string valid, out string errText)
        {
            valid = "";
            errText = "";
            List<string> parts = new List<string>();
            bool corrected = false;
            foreach (string line in (data ?? "").Split(new[] { '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                StringBuilder sb = new StringBuilder();
                // Any other control character is dropped and marks the result as corrected.
                // Trimming spaces alone does not.
                foreach (char c in line)
                    if (c >= ' ') sb.Append(c); else corrected = true;
                string s = sb.ToString().Trim();
                if (s.Length == 0) continue;
                switch (hdrId)
                {
                    case WDBVAL_HEADER_SENDER:
                    case WDBVAL_HEADER_RECIPIENT:
                    case WDBVAL_HEADER_SIMPLEADDR:
                    case WDBVAL_HEADER_AWL:
                        // Accepts "*" or a local part before "@domain", or a bare domain with at
                        // least one dot and an optional leading "*" or "@". For example,
                        // "*@example.com" and "example.com" pass, while "localhost" fails.
                        if (!System.Text.RegularExpressions.Regex.IsMatch(s, @"^(\*|[A-Z0-9._%+*-]+)@[A-Z0-9.*-]+$|^\*?@?[A-Z0-9-]+(\.[A-Z0-9-]+)+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            errText = string.Format("\"{0}\" is not an email address or domain.", s);
                            return RETCODE.DATA_INVALID;
                        }
                        break;
                    case WDBVAL_HEADER_IPSIMPLE:
                    case WDBVAL_HEADER_IPRANGE:
                        uint ip; string n = ""; ulong v = 0;
                        // IPSIMPLE needs a plain dotted address. IPRANGE is invalid only when both
                        // the address/network form and the range form fail. The entry is kept as
                        // typed, not normalised.
                        if (hdrId == WDBVAL_HEADER_IPSIMPLE ? !ParseIPv4(s, out ip)
                            : ValidateGeneral(WDBValidType.WV_IP, s, ref n, 1, ref v) != 0 && ValidateGeneral(WDBValidType.IpRange, s, ref n, 1, ref v) != 0)
                        {
                            errText = string.Format(hdrId == WDBVAL_HEADER_IPSIMPLE ? "\"{0}\" is not an IP address." : "\"{0}\" is not an IP address, network or range.", s);
                            return RETCODE.DATA_INVALID;
                        }
                        break;
                    case WDBVAL_HEADER_DNSZONE:
                    case WDBVAL_HEADER_DBLURI:
                    case WDBVAL_HEADER_LICDOM:
                        // Leading and trailing dots are cut and the name is lowercased. For
                        // example, "Example.COM." becomes "example.com" and is flagged as
                        // corrected.
                        string h = s.Trim('.').ToLowerInvariant();
                        if (!System.Text.RegularExpressions.Regex.IsMatch(h, @"^[a-z0-9_-]+(\.[a-z0-9_-]+)+$"))
                        {
                            errText = string.Format("\"{0}\" is not a host or domain name.", s);
                            return RETCODE.DATA_INVALID;
                        }
                        if (h != s) corrected = true;
                        s = h;
                        break;
                    case WDBVAL_HEADER_EXACT:
                    case WDBVAL_HEADER_BDY_EXACT:
                        // The header token is put before the text, which gets exactly one pair of
                        // quotes. For example, "free" becomes the token followed by "free" in
                        // quotes.
                        s = hdrId + "\"" + s.Trim('"') + "\"";
                        break;
                    case WDBVAL_HEADER_ONEOF: case WDBVAL_HEADER_NONEOF:
                    case WDBVAL_HEADER_BDY_ONEOF: case WDBVAL_HEADER_BDY_NONEOF:
                        // Each word or quoted phrase becomes its own tab-separated part, and every
                        // part gets the header token. One line can therefore yield several parts.
                        ClassifyExpression(s, out s);
                        s = hdrId + s.Replace("\t", "\t" + hdrId);
                        break;
                }
                parts.Add(s);
            }
            // Reached when the input was null, blank, or only separators and control characters.
            if (parts.Count == 0)
            {
                errText = "The entry is empty.";
                return RETCODE.DATA_INVALID;
            }
            // Several entries come back as one tab-separated string. The corrected message shows
            // them separated by spaces instead.
            valid = string.Join("\t", parts.ToArray());
            if (corrected)
            {
                errText = "The entry was corrected: " + valid.Replace("\t", " ");
                return RETCODE.DATA_CORRECTED;
            }
            return RETCODE.DATA_OK;
        }

        /// <summary>
        /// Checks an IP entry. WV_IP: an address, "address/mask" or "address/bits"; the value is
        /// the composite of the address (low half) and its mask. IpRange: an address or
        /// "first-last"; the value is the composite of both ends. 0 when valid.
        /// </summary>
        public static int ValidateGeneral(WDBValidType type, string input, ref string normalized, int flags, ref ulong value)
        {
            string s = (input ?? "").Trim().Replace(" ", "");
            // A range splits on '-', an address or network on '/'. More than two pieces is
            // invalid.
            string[] p = s.Split(type == WDBValidType.IpRange ? '-' : '/');
            if (p.Length > 2) return 1;
            uint a, b;
            if (!ParseIPv4(p[0], out a)) return 1;
            if (p.Length == 1)
                b = type == WDBValidType.IpRange ? a : 0xFFFFFFFF;
            else if (type == WDBValidType.WV_IP && !p[1].Contains("."))
            {
                int bits;
                // A number after '/' is a prefix length from 0 to 32.
                if (!int.TryParse(p[1], out bits) || bits < 0 || bits > 32) return 1;
                // A prefix of 0 is handled apart because shifting a uint by 32 leaves it unchanged
                // in C#. For example, /24 gives 0xFFFFFF00.
                b = bits == 0 ? 0 : 0xFFFFFFFF << (32 - bits);
            }
            else if (!ParseIPv4(p[1], out b)) return 1;
            // A range whose last address comes before its first is invalid. A single address is a
            // range of one, since b equals a.
            if (type == WDBValidType.IpRange && b < a) return 1;
            if (type == WDBValidType.WV_IP && !IsMask(b)) return 1;
            if (type == WDBValidType.WV_IP) a &= b;
            normalized = p.Length == 1 && (type == WDBValidType.IpRange || b == 0xFFFFFFFF)
                ? IPText(a)
                : IPText(a) + (type == WDBValidType.IpRange ? "-" : "/") + IPText(b);
            value = ((ulong)b << 32) | a;
            return 0;
        }

        /// <summary>True for a network mask: its set bits are the leading ones.</summary>
        public static bool IsMask(uint m)
        {
            // ~m must be a run of low ones, so adding 1 clears them all. For 0xFFFFFF00: 0xFF &
            // 0x100 = 0, true. For 0xFF00FF00: 0x00FF00FF & 0x00FF0100 = 0x00FF0000, false. For 0,
            // ~m + 1 wraps to 0, so mask 0 is accepted.
            return (~m & (~m + 1)) == 0;
        }

        static bool ParseIPv4(string s, out uint ip)
        {
            ip = 0;
            string[] o = s.Split('.');
            if (o.Length != 4) return false;
            foreach (string x in o)
            {
                byte v;
                if (!byte.TryParse(x, out v)) return false;
                ip = (ip << 8) | v;
            }
            return true;
        }

        /// <summary>
        /// The inverse of ParseIPv4: prints the highest byte first.
        /// </summary>
        static string IPText(uint ip)
        {
            return string.Format("{0}.{1}.{2}.{3}", ip >> 24, (ip >> 16) & 0xFF, (ip >> 8) & 0xFF, ip & 0xFF);
        }

        /// <summary>
        /// Splits a keyword expression into its parts, tab-separated: quoted phrases stay whole,
        /// other words are parts of their own.
        /// </summary>
        public static int ClassifyExpression(string expression, out string parts)
        {
            List<string> l = new List<string>();
            StringBuilder cur = new StringBuilder();
            bool quoted = false;
            foreach (char c in expression ?? "")
            {
                // A quote toggles phrase mode and is kept in the part, so the phrase keeps its
                // quotes.
                if (c == '"') quoted = !quoted;
                // Only spaces outside quotes split. For example, cheap "free money" now gives
                // three parts, the middle one quoted. Runs of spaces give no empty parts.
                if (c == ' ' && !quoted)
                {
                    if (cur.Length > 0) l.Add(cur.ToString());
                    cur.Length = 0;
                }
                else cur.Append(c);
            }
            if (cur.Length > 0) l.Add(cur.ToString());
            // Returns the number of parts; null or empty input gives 0 and an empty string.
            parts = string.Join("\t", l.ToArray());
            return l.Count;
        }

        public static void IPTxtDesc(ulong composite, WDBIPPair type, ref string desc)
        {
            // Reads the composite the way ValidateGeneral builds it: the address or range start is
            // in the low half, and the mask or range end is in the high half.
            string a = IPText((uint)composite), b = IPText((uint)(composite >> 32));
            if (type == WDBIPPair.WDB_IP_PAIR_RANGE)
                desc = a == b ? string.Format("The IP address {0}.", a) : string.Format("The IP addresses from {0} to {1}.", a, b);
            else
                desc = b == "255.255.255.255" ? string.Format("The IP address {0}.", a) : string.Format("The IP addresses of the network {0} with the mask {1}.", a, b);
        }

        public static void AddressTxtDesc(string address, ref string desc)
        {
            // Text that starts with "@" or has no "@" is a domain, with leading "*" and "@" cut.
            // For example, "@example.com" becomes the domain example.com.
            desc = address.StartsWith("@") || !address.Contains("@")
                ? string.Format("Any email address of the domain {0}.", address.TrimStart('*', '@'))
                : string.Format("The email address {0}.", address);
        }

        public static void FilenameTxtDesc(string name, ref string desc)
        {
            desc = name.IndexOfAny(new[] { '*', '?' }) >= 0
                ? string.Format("Attachments whose names match {0}.", name)
                : string.Format("Attachments named {0}.", name);
        }

        public static void ExpressionTxtDesc(string expression, ref string desc)
        {
            string parts;
            ClassifyExpression(expression, out parts);
            desc = string.Format("Text that contains: {0}.", parts.Replace("\t", ", "));
        }

        public static void LangTxtDesc(ulong sets, ref string desc)
        {
            List<string> names = new List<string>();
            // Every charset value whose bits are set in sets is named, with its WDBVAL_LANG_
            // prefix removed and lowercased.
            foreach (WDBCharset c in Enum.GetValues(typeof(WDBCharset)))
                if ((sets & (ulong)(int)c) != 0)
                    names.Add(c.ToString().Replace("WDBVAL_LANG_", "").ToLowerInvariant());
            desc = names.Count == 0
                ? "No character set is blocked."
                : "Email written in these character sets is blocked: " + string.Join(", ", names.ToArray()) + ".";
        }

        public static void SimpleRuleTxtDesc(string header, WDBCondType cond, WDBOperationType oper, int scl, string search, ref string desc)
        {
            // the console's header tokens by the names its rule list shows
            bool ip = header == "::IP::" || header == "::IPRANGE::";
            // Header tokens not listed here are shown as they are.
            switch (header)
            {
                case "::IP::": case "::IPRANGE::": header = "the remote IP"; break;
                case "::MAIL FROM::": header = "the sender"; break;
                case "::RCPT TO::": header = "the recipient"; break;
                case "::BDY::": header = "the body"; break;
                case "::BDYSBJ::": header = "the body or subject"; break;
                case "::FILENAME::": header = "an attachment's name"; break;
            }
            string how;
            // IP headers always read "is", whatever the condition. Unknown conditions read
            // "matches".
            switch (ip ? WDBCondType.WDB_COND_EQ : cond)
            {
                case WDBCondType.WDB_COND_EQ: how = ip ? "is" : "equals"; break;
                case WDBCondType.COND_TYPE_INCLUDE: how = "contains"; break;
                case WDBCondType.COND_TYPE_START: how = "starts with"; break;
                case WDBCondType.eWDB_PNOTMATCH: how = "does not match"; break;
                default: how = "matches"; break;
            }
            string what;
            switch (oper)
            {
                case WDBOperationType.WDBVAL_OPER_ADD: what = "increase the SCL by " + scl; break;
                case WDBOperationType.WDBVAL_OPER_SUB: what = "decrease the SCL by " + scl; break;
                default: what = "set the SCL to " + scl; break;
            }
            // The existence condition uses its own wording and leaves out the search text.
            desc = cond == WDBCondType.eWDB_PEXISTS
                ? string.Format("If {0} is empty, {1}.", header, what)     // SimpleSCLMappingForm's "Is empty"
                : string.Format("If {0} {1} \"{2}\", {3}.", header, how, search, what);
        }

        static string ProgramDir { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        static void Put(StringBuilder sb, int cap, string s)
        {
            sb.Length = 0;
            // The text is cut to cap - 1 characters once it reaches cap. For example, cap 5 and
            // "abcdef" give "abcd".
            sb.Append(s.Length < cap ? s : s.Substring(0, cap - 1));
        }

        public static void DefaultRptPath(StringBuilder sb, int cap) { Put(sb, cap, Path.Combine(ProgramDir, "reports")); }
        public static void DefaultArcPath(StringBuilder sb, int cap) { Put(sb, cap, Path.Combine(ProgramDir, "archive")); }

        /// <summary>The common folder: the configured one, else the program's default.</summary>
        static string Common(object folder, string sub)
        {
            // A folder that is null, empty or not a string falls back to the subfolder of the
            // program folder.
            string f = folder as string;
            return string.IsNullOrEmpty(f) ? Path.Combine(ProgramDir, sub) : f;
        }

        public static void MainArcCmnPath(string folder, StringBuilder sb, int cap) { Put(sb, cap, Common(folder, "archive")); }
        /// <summary>
        /// The archive and log paths add a subfolder named after this machine below the common
        /// folder.
        /// </summary>
        public static void MainArcPath(string folder, StringBuilder sb, int cap) { Put(sb, cap, Path.Combine(Common(folder, "archive"), Environment.MachineName)); }
        public static void MainLogCmnPath(object folder, StringBuilder sb, int cap) { Put(sb, cap, Common(folder, "logs")); }
        public static void MainLogPath(object folder, StringBuilder sb, int cap) { Put(sb, cap, Path.Combine(Common(folder, "logs"), Environment.MachineName)); }
        public static void MainHtmPath(string folder, StringBuilder sb, int cap) { Put(sb, cap, Path.Combine(Common(folder, "reports"), "keywords.htm")); }

        /// <summary>
        /// Imports a text file, one entry a line, into a list rule record: IP entries go to two
        /// condition records (single addresses and networks, then ranges), other entries to the
        /// first condition's text list. Lines that do not validate are written to
        /// ImportReport.log beside the program (none: no report). Returns a WDB_ERROR value.
        /// </summary>
        public static int ListImport(string hdrId, string file, WDBRecClass rec, ref string err)
        {
            string[] lines;
            // A file that cannot be read fails at once, with the exception's message in err.
            try { lines = File.ReadAllLines(file); }
            catch (Exception ex)
            {
                err = ex.Message;
                return (int)WDB_ERROR.FAILED;
            }
            IWDBCollection conds = (IWDBCollection)rec.get_PropDat(WDBID.WDBFLD_CONDLIST_ID);
            WDBRecClass single = new WDBRecClass(), range = new WDBRecClass();
            single.SetType(WDBID.WDBREC_COND_RULE_ID);
            range.SetType(WDBID.WDBREC_COND_RULE_ID);
            bool ip = hdrId == WDBVAL_HEADER_IP || hdrId == WDBVAL_HEADER_IPRANGE;
            // For IP imports the first condition holds single addresses and networks and the
            // second holds ranges. Any other header uses the first condition only.
            single.set_PropDat(WDBID.WDBFLD_HEADER_ID, ip ? WDBVAL_HEADER_IP : hdrId);
            range.set_PropDat(WDBID.WDBFLD_HEADER_ID, WDBVAL_HEADER_IPRANGE);
            List<string> report = new List<string>();
            int added = 0;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                // Blank lines and lines starting with '#' or ';' are comments and are not counted.
                if (line.Length == 0 || line.StartsWith("#") || line.StartsWith(";")) continue;
                if (ip)
                {
                    string norm = "";
                    ulong v = 0;
                    // also as the list shows them: a network "a (mask)", a range "a/b"
                    string t = line.Replace(" (", "/").TrimEnd(')');
                    bool isrange = t.Contains("-") || ValidateGeneral(WDBValidType.WV_IP, t, ref norm, 1, ref v) != 0;
                    if (isrange && ValidateGeneral(WDBValidType.IpRange, t.Replace('/', '-'), ref norm, 1, ref v) != 0)
                    {
                        report.Add(line + "\tnot an IP address, network or range");
                        continue;
                    }
                    ((IWDBCollection)(isrange ? range : single).get_PropDat(WDBID.WDBFLD_QWORDLIST_ID)).Add((decimal)v);
                }
                else
                {
                    string valid, e;
                    // Corrected entries are accepted. An entry that splits into several parts is
                    // stored as one string with spaces between them.
                    if (ValidateTextData(hdrId, line, out valid, out e) == RETCODE.DATA_INVALID)
                    {
                        report.Add(line + "\t" + e);
                        continue;
                    }
                    ((IWDBCollection)single.get_PropDat(WDBID.WDBFLD_STRLIST_ID)).Add(valid.Replace("\t", " "));
                }
                added++;
            }
            // The conditions are added even when no line was imported, so the rule always gets
            // them.
            conds.Add(single);
            if (ip) conds.Add(range);
            string log = Path.Combine(ProgramDir, "ImportReport.log");
            try
            {
                // The report file is rewritten for each import, or deleted when every line
                // converted. Failures writing it are ignored.
                if (report.Count > 0) File.WriteAllLines(log, report.ToArray());
                else File.Delete(log);
            }
            catch (IOException) { }
            // Success means no rejected lines, even when the file held no entries at all.
            if (report.Count == 0) return (int)WDB_ERROR.SUCCESS;
            err = string.Format("{0} entries were imported, {1} lines could not be converted.", added, report.Count);
            // Returns SOMEICONVERTED when at least one line was imported, FAILED when none was.
            // err then gives both counts.
            return added > 0 ? (int)WDB_ERROR.SOMEICONVERTED : (int)WDB_ERROR.FAILED;
        }

        /// <summary>
        /// Describes the stored license key. No key can be checked here (the license checks are
        /// the native ValiDat's), so a stored key is reported as not accepted.
        /// </summary>
        public static int LicenseInfo(WDBFileClass wdb, StringBuilder key, int keycap, StringBuilder details, int detcap)
        {
            string k = "";
            WDBRecClass rec = new WDBRecClass();
            try
            {
                // A missing configuration record or key is not an error; the key then stays empty.
                wdb.ReadFirst(rec, WDBID.WDBREC_IMF_CFG_ID, 0);
                k = (string)rec.get_PropDat(WDBID.WDBFLD_LICENSE_ID);
            }
            catch (System.Runtime.InteropServices.COMException) { }
            Put(key, keycap, k);
            // Whether the key was accepted is taken only from the engine's CFG_LICENSED property.
            bool licensed = (bool)wdb.get_PropDat(WDBID.CFG_LICENSED);
            Put(details, detcap, k.Length == 0 ? "No license key has been entered."
                : licensed ? "The license key has been accepted."
                : "The license key has not been accepted.");
            // Returns 0 when licensed and 1 otherwise, including when no key is stored.
            return licensed ? 0 : 1;
        }

        /// <summary>Non-zero when the license restricts processing to the licensed domains.</summary>
        public static int ForceThisDomain(WDBFileClass wdb)
        {
            return (bool)wdb.get_PropDat(WDBID.CFG_DOMLIC) ? 1 : 0;
        }
    }
}
