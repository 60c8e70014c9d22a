using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace wdbnet20
{
    public enum WDBCommitFail
    {
        WDBCOMM_FAIL_GENER = 0,
        WDBCOMM_FAIL_USN = 1,
        WDBCOMM_FAIL_NEWDB = 2,
        WDBCOMM_FAIL_NEWVER = 3,
    }
    public enum WDBDnsListTyp
    {
        WDBVAL_DNSTYP_IPBLOCK = 0,
        WDBVAL_DNSTYP_IPALLOW = 1,
        WDBVAL_DNSTYP_URIBLOCK = 2,
        /// <summary>
        /// DEF shares the value 0 with IPBLOCK, so an unset field reads as an IP block list and the
        /// two cannot be told apart once converted.
        /// </summary>
        WDBVAL_DNSTYP_DEF = 0,
    }
    public enum WDBDnsMatch
    {
        WDBVAL_DNSMATCH_ALL = 0,
        WDBVAL_DNSMATCH_THESE = 1,
        WDBVAL_DNSMATCH_EXCEPT = 2,
        WDBVAL_DNSMATCH_DEF = 0,
    }
    public enum WDBEmailAction
    {
        WDBVAL_EMAIL_ACCEPT = 0,
        WDBVAL_EMAIL_REROUTE = 1,
        WDBVAL_EMAIL_DELETE = 2,
        WDBVAL_EMAIL_REJECT = 3,
        WDBVAL_EMAIL_DEF = 0,
    }
    public enum WDBEmlSubmitType
    {
        WDBVAL_SUBMIT_PICKUPAUTO = 0,
        WDBVAL_SUBMIT_PICKUP = 1,
        WDBVAL_SUBMIT_RELAY = 2,
        WDBVAL_SUBMIT_DEF = 0,
    }
    /// <summary>
    /// Member order fixes the vtable slots of an IUnknown interface; reordering, inserting or
    /// removing a method calls the wrong native entry.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("1DA3AC99-ED28-46E0-97DC-FF64717A3F2E")]
    public interface IWDBRecList
    {
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetCount([In] WDBID PropID);
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void AddNew([In] WDBID PropID, [In][MarshalAs(UnmanagedType.Struct)] object newVal);
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Remove([In] WDBID PropID, [In] int index);
    }
    [ComImport]
    [Guid("2A84024E-C566-43F4-9CE1-F806AF90CE10")]
    public interface IWDBRec
    {
        /// <summary>
        /// PropData is exposed as an indexer keyed by WDBID, and DispId 0 makes it the default
        /// member; get_PropDat and set_PropDat below are the same property as plain methods.
        /// </summary>
        [DispId(0)]
        object this[[In] WDBID PropID]
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)] [MethodImplAttribute(MethodImplOptions.InternalCall)] get;
            [DispId(0)] [param: In] [param: MarshalAs(UnmanagedType.Struct)] [MethodImplAttribute(MethodImplOptions.InternalCall)] set;
        }
        [DispId(1)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetType([In] WDBID Type);
        [DispId(2)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Clear();
        object get_PropDat([In] WDBID PropID);
        void set_PropDat([In] WDBID PropID, [In] object newVal);
    }
}
