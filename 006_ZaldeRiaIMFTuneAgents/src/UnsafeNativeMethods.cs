/*
 * Declares the ole32 CreateStreamOnHGlobal import, which returns a COM IStream backed by global
 * memory, plus an HRESULT.
 */
namespace ZaldeRia.IMFTune.Agents {
    using System;
    using System.Runtime.InteropServices;

    sealed class UnsafeNativeMethods {

        [DllImport("ole32.dll", CharSet = CharSet.Unicode)]
        internal static extern int CreateStreamOnHGlobal(
          IntPtr hGlobal,
          bool fDeleteOnRelease,
          out System.Runtime.InteropServices.ComTypes.IStream pStream);
    }
}
