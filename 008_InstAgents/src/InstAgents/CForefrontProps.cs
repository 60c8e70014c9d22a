/*
 * Stores the Forefront content filter state as public fields: whether the agent is installed and
 * on, whether the filter is on, the quarantine, reject and delete switches with their levels, and
 * the reject text. Trace writes each value to the log as one name = value line and ends with a
 * blank line.
 */
using System;

using System.Management.Automation;
using System.Management.Automation.Runspaces;


using ZaldeRia.Diagnostics;

namespace InstAgents
{
    class CForefrontProps
    {
        public Boolean bAgentInst;
        public Boolean bAgentOn;
        public Boolean bFPE_CFOn;
        public Boolean bQuarOn;
        public Boolean bRejOn;
        public Boolean bDelOn;
        public Int32   iQuarLevel;
        public Int32   iRejLevel;
        public Int32   iDelLevel;

        /// <summary>
        /// Starts as an empty string, so Trace logs an empty value when no text was set.
        /// </summary>
        public String sRejectTxt = "";

        public CForefrontProps() {}

        public void Trace(LogHelper log)
        {
            // The padding after each name lines the equals signs up in the log.
            log.LogMessage(LogType.WDEV_INF, "bAgentInst  = " + bAgentInst.ToString());
            log.LogMessage(LogType.WDEV_INF, "bAgentOn    = " + bAgentOn.ToString());
            log.LogMessage(LogType.WDEV_INF, "bFPE_CFOn   = " + bFPE_CFOn.ToString());
            log.LogMessage(LogType.WDEV_INF, "bQuarOn     = " + bQuarOn.ToString());
            log.LogMessage(LogType.WDEV_INF, "bRejOn      = " + bRejOn.ToString());
            log.LogMessage(LogType.WDEV_INF, "bDelOn      = " + bDelOn.ToString());
            log.LogMessage(LogType.WDEV_INF, "iQuarLevel  = " + iQuarLevel.ToString());
            log.LogMessage(LogType.WDEV_INF, "iRejLevel   = " + iRejLevel.ToString());
            log.LogMessage(LogType.WDEV_INF, "iDelLevel   = " + iDelLevel.ToString());
            log.LogMessage(LogType.WDEV_INF, "sRejectTxt  = " + sRejectTxt);
            log.LogMessage(LogType.WDEV_INF, "");
        }
    }
}
