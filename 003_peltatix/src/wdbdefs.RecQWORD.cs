using System;
using wdbnet20;

namespace peltatix
{
    public partial class wdbdefs
    {
        /// <summary>
        /// Reads a QWORD field of a record (a FILETIME, for example). The engine keeps QWORDs as
        /// decimal, which is converted, not unboxed.
        /// </summary>
        public static void ReadRecQWORD(IWDBRec rec, WDBID id, out long value)
        {
            value = Convert.ToInt64(rec[id]);
        }
    }
}
