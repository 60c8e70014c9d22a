using Microsoft.Win32;
using System.Security.Policy;

namespace ZaldeRia.Diagnostics
{
    /// <summary>
    /// Severity levels, where a lower number means more severe.
    /// </summary>
    public enum LogType
    {
        WDEV_CRI = 1,
        WDEV_ERR = 2,
        WDEV_WRN = 3,
        WDEV_INF = 4,

        // quarantine server library (012 FenraLor): its classes' names for these levels
        LTERROR = WDEV_ERR, LTINFO = WDEV_INF,
        logERROR = WDEV_ERR, logINFO = WDEV_INF,
        wdlogERROR = WDEV_ERR, wdlogWARNING = WDEV_WRN, wdlogNOTICE = WDEV_INF,

        // quarantine user list (010 QDBUsers): QUSRCFG's, QUSR_READ's and QUSR_WRITE's names
        logDETAIL = WDEV_INF, logWARNING = WDEV_WRN,
        Info = WDEV_INF, Warning = WDEV_WRN, Error = WDEV_ERR,
        logLogFile = WDEV_INF, logError = WDEV_ERR,
    }
}
