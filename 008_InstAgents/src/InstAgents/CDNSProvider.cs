/*
 * Holds the settings of one DNS-based provider: name, zone, enabled flag, priority, match mode, a
 * confidence level and a list of result addresses. Trace writes them to a log. The object is a
 * plain field bag with no checks, so callers fill and read every field directly.
 */
using System;
using System.Net;
using System.Collections.Generic;

using System.Management.Automation;

using ZaldeRia.Diagnostics;

using wdb64net20;


namespace InstAgents
{
    class CDNSProvider
    {
        // SPAM Confidence Level
        //
        public bool bAnyMatch = true;
        /// <summary>
        /// Starts as WDBSCL_NOT_DEF until a caller assigns a level.
        /// </summary>
        public WDBSCL scl = WDBSCL.WDBSCL_NOT_DEF;

        public String sProviderName;
        public String sProviderZone;
        public Boolean bEnabled;
        public Int32 iPriority;
        /// <summary>
        /// Null means no result codes; Trace then reports a length of 0 and lists nothing.
        /// </summary>
        public ICollection<IPAddress> pCodes = null;


        public void Trace(LogHelper log)
        {
            log.LogMessage(LogType.WDEV_INF, "  sProviderName   = " + sProviderName);
            log.LogMessage(LogType.WDEV_INF, "  sProviderZone   = " + sProviderZone);
            log.LogMessage(LogType.WDEV_INF, "  bAnyMatch       = " + bAnyMatch.ToString());
            log.LogMessage(LogType.WDEV_INF, "  bEnabled        = " + bEnabled.ToString());
            log.LogMessage(LogType.WDEV_INF, "  iPriority       = " + iPriority.ToString());
            log.LogMessage(LogType.WDEV_INF, "  scl             = " + scl.ToString());
            log.LogMessage(LogType.WDEV_INF, "");
            log.LogMessage(LogType.WDEV_INF, "  Code List Len = " + (pCodes == null ? "0" : pCodes.Count.ToString()));
            if (pCodes != null)
            {
                foreach (IPAddress i in pCodes)
                    log.LogMessage(LogType.WDEV_INF, "    " + i.ToString());
            }
        }
    }
}
