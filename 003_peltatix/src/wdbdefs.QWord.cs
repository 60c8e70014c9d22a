using System;
using wdbnet20;

namespace peltatix
{
    /// <summary>
    /// The readers of QWORD values. The engine keeps QWORDs as decimal, which is converted, not
    /// unboxed.
    /// </summary>
    public partial class wdbdefs
    {
        /// <summary>Reads element index of a QWORD list.</summary>
        public static void ReadQWORD(IWDBCollection col, uint index, ref ulong value)
        {
            value = Convert.ToUInt64(col[(int)index]);
        }

        /// <summary>Reads a QWORD field of a record (an IP composite, for example).</summary>
        public static void ReadRecQWORD(IWDBRec rec, WDBID id, ref ulong value)
        {
            value = Convert.ToUInt64(rec.get_PropDat(id));
        }

        /// <summary>Reads a QWORD field of a record as a signed value (a FILETIME, for example).</summary>
        public static void ReadRecQWORD(IWDBRec rec, WDBID id, out long value)
        {
            value = Convert.ToInt64(rec[id]);
        }
    }
}
