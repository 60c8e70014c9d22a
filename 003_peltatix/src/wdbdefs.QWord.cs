using System;
using wdbnet20;

namespace peltatix
{
    public partial class wdbdefs
    {
        /// <summary>
        /// Reads element index of a QWORD list. The engine keeps QWORDs as decimal, which is
        /// converted, not unboxed.
        /// </summary>
        public static void ReadQWORD(IWDBCollection col, uint index, ref ulong value)
        {
            value = Convert.ToUInt64(col[(int)index]);
        }
    }
}
