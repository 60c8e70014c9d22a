/*
 * Collects mail-server settings as public fields: agent and filter on/off flags, quarantine,
 * reject and delete levels, a quarantine mailbox, reject text, an adapter identifier, a domain
 * list, DNS server addresses and a list of DNS providers. Trace writes every field to the given
 * log as name = value lines, then hands each provider to its own Trace, with blank lines between
 * the sections. Nothing is validated; the object only keeps what callers put in it.
 */
using System;
using System.Net;
using System.Collections;
using System.Collections.Generic;

using System.Management.Automation;
using System.Management.Automation.Runspaces;


using ZaldeRia.Diagnostics;

namespace InstAgents
{
    class CExchangeProps
    {
        public Boolean bAgentInst;
        public Boolean bAgentOn;
        public Boolean bIMFOn;
        public Boolean bQuarOn;
        public Boolean bRejOn;
        public Boolean bDelOn;
        public Boolean bAdaptorDns;
        public Int32 iQuarLevel;
        public Int32 iRejLevel;
        public Int32 iDelLevel;
        /// <summary>
        /// Untyped list: Trace casts each element to String in its foreach, so any other kind of
        /// element stored here makes Trace throw an InvalidCastException.
        /// </summary>
        public ArrayList DomList = new ArrayList();
        /// <summary>
        /// Left null until assigned; Trace reports a length of 0 for null and skips the address
        /// list.
        /// </summary>
        public ICollection<IPAddress> dnsIPs;
        /// <summary>
        /// Starts empty rather than null, but Trace still tolerates a null list if a caller
        /// replaces it.
        /// </summary>
        public List<CDNSProvider> dnsProv = new List<CDNSProvider>();

        public String sQBox = "";
        public String sRejectTxt = "";
        public String sAdaptorGUID = "";

        public CExchangeProps()
        {
        }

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
            // An empty list logs only the length line, "Domain List Len = 0", and no entries.
            foreach (String i in DomList)
            {
                log.LogMessage(LogType.WDEV_INF, "  " + i);
            }
            log.LogMessage(LogType.WDEV_INF, "");
            log.LogMessage(LogType.WDEV_INF, "DNS List Len = " + (dnsIPs == null ? "0" : dnsIPs.Count.ToString()));
            if (dnsIPs != null)
            {
                foreach (IPAddress i in dnsIPs)
                    log.LogMessage(LogType.WDEV_INF, "  " + i.ToString());
            }
            log.LogMessage(LogType.WDEV_INF, "");
            log.LogMessage(LogType.WDEV_INF, "DNS Provider List Len = " + (dnsProv == null ? "0" : dnsProv.Count.ToString()));
            if (dnsProv != null)
            {
                foreach (CDNSProvider i in dnsProv)
                {
                    // Each provider logs its own indented block, so the blank line after it keeps
                    // the providers apart in the log.
                    i.Trace(log);
                    log.LogMessage(LogType.WDEV_INF, "");
                }
            }
        }
    }
}
