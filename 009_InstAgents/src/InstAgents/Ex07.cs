/*
 * Holds a snapshot of Exchange anti-spam settings and DNS list providers, and writes them to a
 * diagnostic log. CExchangeProps carries flags, action levels, text values, a domain list, DNS
 * server addresses and a list of CDNSProvider entries. Its Trace writes one line per value at
 * WDEV_INF level, then walks the domain list and the addresses, and calls each provider's own
 * Trace. All fields are public and are filled by other code; nothing here validates them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation; 
using System.Management.Automation.Runspaces; 
using System.Net; 
using Microsoft.Win32; 
using ZaldeRia.Diagnostics; 


namespace InstAgents
{
    // -----------------------------------------------------------------------
    // Get Exchange Properties:
    // -----------------------------------------------------------------------
    class CExchangeProps
    {
        public string           sQBox = "";
        public string           sRejectTxt = "";
        public bool             bAgentInst;
        public bool             bAgentOn;
        public bool             bIMFOn;
        public bool             bQuarOn;
        public bool             bRejOn;
        public bool             bDelOn;
        public bool             bAdaptorDns;
        public int              iQuarLevel;
        public int              iRejLevel;
        public int              iDelLevel;
        /// <summary>
        /// Has no initializer, so it stays null until assigned; Trace reports a null list as length
        /// 0 rather than failing.
        /// </summary>
        public ICollection<IPAddress>  dnsIPs;
        public string           sAdaptorGUID = "";

        /// <summary>
        /// Untyped list: Trace casts each item to string in its foreach, so a non-string entry
        /// would throw InvalidCastException while logging.
        /// </summary>
        public ArrayList        DomList = new ArrayList();

        // DNS Providers:
        public List<CDNSProvider> dnsProv = new List<CDNSProvider>();

        /// <summary>
        /// Output comes in groups (scalar values, domains, DNS addresses, providers), each followed
        /// by a blank line so the groups can be told apart in the log.
        /// </summary>
        public void Trace(LogHelper log)
        {
            log.LogMessage(LogType.WDEV_INF, "bAgentInst   = " + bAgentInst.ToString());
            log.LogMessage(LogType.WDEV_INF, "bAgentOn     = " + bAgentOn.ToString());
            log.LogMessage(LogType.WDEV_INF, "bIMFOn       = " + bIMFOn.ToString());
            log.LogMessage(LogType.WDEV_INF, "bQuarOn      = " + bQuarOn.ToString());
            log.LogMessage(LogType.WDEV_INF, "bRejOn       = " + bRejOn.ToString());
            log.LogMessage(LogType.WDEV_INF, "bDelOn       = " + bDelOn.ToString());
            log.LogMessage(LogType.WDEV_INF, "bAdaptorDns  = " + bAdaptorDns.ToString());
            log.LogMessage(LogType.WDEV_INF, "iQuarLevel   = " + iQuarLevel.ToString());
            log.LogMessage(LogType.WDEV_INF, "iRejLevel    = " + iRejLevel.ToString());
            log.LogMessage(LogType.WDEV_INF, "iDelLevel    = " + iDelLevel.ToString());
            log.LogMessage(LogType.WDEV_INF, "sQBox        = " + sQBox);
            log.LogMessage(LogType.WDEV_INF, "sRejectTxt   = " + sRejectTxt);
            log.LogMessage(LogType.WDEV_INF, "sAdaptorGUID = " + sAdaptorGUID);
            log.LogMessage(LogType.WDEV_INF, "");

            log.LogMessage(LogType.WDEV_INF, "Domain List Len = " + DomList.Count.ToString());
            foreach (string sDom in DomList)
            {
                log.LogMessage(LogType.WDEV_INF, "  " + sDom);
            }
            log.LogMessage(LogType.WDEV_INF, "");

            log.LogMessage(LogType.WDEV_INF, "DNS List Len = " +
                ((dnsIPs == null) ? "0" : dnsIPs.Count.ToString()));
            if (dnsIPs != null)
            {
                foreach (IPAddress ip in dnsIPs)
                {
                    log.LogMessage(LogType.WDEV_INF, "  " + ip.ToString());
                }
            }
            log.LogMessage(LogType.WDEV_INF, "");

            // dnsProv starts as an empty list but is public and can be set to null, so it is
            // checked before use like dnsIPs.
            log.LogMessage(LogType.WDEV_INF, "DNS Provider List Len = " +
                ((dnsProv == null) ? "0" : dnsProv.Count.ToString()));
            if (dnsProv != null)
            {
                foreach (CDNSProvider prov in dnsProv)
                {
                    // Each provider writes its lines indented by two spaces, and a blank line
                    // follows each provider.
                    prov.Trace(log);
                    log.LogMessage(LogType.WDEV_INF, "");
                }
            }
        }
    }

    // -----------------------------------------------------------------------
    // DNS Provider Info:
    // -----------------------------------------------------------------------
    class CDNSProvider
    {
        /// <summary>
        /// A new provider starts with bAnyMatch true and scl at the black value; pCodes stays null
        /// until assigned.
        /// </summary>
        public bool bAnyMatch = true;
        public string sProviderName;
        public string sProviderZone;
        public bool bEnabled;
        public int iPriority;
        public wdbnet20.WDBSCL scl = wdbnet20.WDBSCL.WDBVAL_SCL_BLACK;
        public ICollection<IPAddress> pCodes;

        public void Trace(LogHelper log)
        {
            log.LogMessage(LogType.WDEV_INF, "  sProviderName   = " + sProviderName);
            log.LogMessage(LogType.WDEV_INF, "  sProviderZone   = " + sProviderZone);
            log.LogMessage(LogType.WDEV_INF, "  bAnyMatch       = " + bAnyMatch.ToString());
            log.LogMessage(LogType.WDEV_INF, "  bEnabled        = " + bEnabled.ToString());
            log.LogMessage(LogType.WDEV_INF, "  iPriority       = " + iPriority.ToString());
            log.LogMessage(LogType.WDEV_INF, "  scl             = " + scl.ToString());
            log.LogMessage(LogType.WDEV_INF, "");

            // Same null handling as the outer lists: a null pCodes logs length 0 and no address
            // lines.
            log.LogMessage(LogType.WDEV_INF, "  Code List Len = " +
                ((pCodes == null) ? "0" : pCodes.Count.ToString()));
            if (pCodes != null)
            {
                foreach (IPAddress ip in pCodes)
                {
                    log.LogMessage(LogType.WDEV_INF, "    " + ip.ToString());
                }
            }
        }
    }
}
