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
        WDEV_INF = 4
    }
}
