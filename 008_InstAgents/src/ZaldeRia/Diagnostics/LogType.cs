/*
 * Severity levels for the log helper, from critical (1) to informational (4).
 */
namespace ZaldeRia.Diagnostics
{
    public enum LogType
    {
        WDEV_CRI = 1,
        WDEV_ERR = 2,
        WDEV_WRN = 3,
        WDEV_INF = 4,
    }
}
