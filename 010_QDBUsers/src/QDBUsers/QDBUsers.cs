using System;
using System.Runtime.InteropServices;

namespace QDBUsers
{
    /// <summary>
    /// Success is the first member, so it has the value 0; the error members after it take 1 onward
    /// in the order listed, and inserting a member shifts every later value.
    /// </summary>
    public enum QRET
    {
        Success,
        InvalidParam,
        InvalidData,
        ErrDBOpen,
        ErrReadServers,
        ErrReadUsers,
        ErrReadUserEmls,
        ErrReadObjEmls,
        ErrReadUserObjs,
        ErrDeleteUser,
        ErrDeleteUserSubRec,
        ErrAddUser,
        ErrEditUser,
        ErrAddUsrSrv,
        ErrAddUsrObj,
        ErrAddUsrEml,
        ErrObjNotFound,
        ErrUsrCancel,
        ErrPicker,
        ERR_INTERNAL,

        // the callers' other names for Success: the wizard and the console (OK), the quarantine
        // server library (ok); each error keeps its one name, the key of its message
        ok = Success,
        OK = Success
    };  // enum QRET

    internal static class NativeMethods
    {
        /// <summary>
        /// The return value is an HRESULT in unsigned form, so 0 means success and failure codes
        /// have the top bit set.
        /// </summary>
        [DllImport("ValiDat.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 HrReadADLargeInt([MarshalAs(UnmanagedType.Interface), In] Object ADLarge,
            out Int32 iHi, out Int32 iLo);

        /// <summary>
        /// The window handle is passed widened to 64 bits on every platform; the chosen user's
        /// distinguished name comes back as a BSTR.
        /// </summary>
        [DllImport("ValiDat.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 HrUserIDPicker(UInt64 hWnd, [MarshalAs(UnmanagedType.BStr)] out string sADDN);
    }
}
