/*
 * Declares the ole32 CreateStreamOnHGlobal import, which creates a COM IStream over global memory
 * and returns its HRESULT as int.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ZaldeRia.IMFTune.Agents
{
    sealed class UnsafeNativeMethods
    {
        [DllImport("ole32.dll", CharSet = CharSet.Unicode)]
        internal static extern int CreateStreamOnHGlobal(
            IntPtr hGlobal,
            bool fDeleteOnRelease,
            out IStream pStream);
    }
}
