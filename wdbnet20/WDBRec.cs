using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace wdbnet20
{
    /// <summary>
    /// The record object as the callers name it: <c>new WDBRec()</c> makes a WDBRecClass.
    /// </summary>
    [ComImport]
    [Guid("5B1D8E0A-7C2F-4A63-9D41-2E6F0B3C8A17")]
    [CoClass(typeof(WDBRecClass))]
    public interface WDBRec : IWDBRec
    {
    }

    /// <summary>
    /// A list field seen as a collection. It is live: changes show in the record at once.
    /// </summary>
    public interface IWDBCollection : IEnumerable
    {
        int Count { get; }
        object this[int index] { get; }
        void Add(object newVal);
        void Remove(int index);
    }

    /// <summary>
    /// The value kinds carried in bits 16-23 of a WDBID; the top byte 0x01 marks a list whose
    /// elements are of that kind.
    /// </summary>
    internal static class WDBKind
    {
        public const int Number = 0x01, Flag = 0x02, Text = 0x03, WideText = 0x04, QWord = 0x06,
            Record = 0x10, ListObject = 0x11;

        public static int Of(int id) { return (id >> 16) & 0xFF; }
        public static bool IsList(int id) { return ((id >> 24) & 0xFF) == 0x01; }
        public static bool IsListObject(int id) { return !IsList(id) && Of(id) == ListObject; }

        /// <summary>The value that an unset field reads as.</summary>
        public static object Default(int kind)
        {
            switch (kind)
            {
                case Number: return 0;
                case Flag: return false;
                case Text:
                case WideText: return string.Empty;
                case QWord: return 0m;
                default: return null;
            }
        }

        /// <summary>
        /// Stores a value as its field's kind: numbers as int, flags as bool, text as string,
        /// QWORDs as decimal, records as copies. null and DBNull leave the field unset.
        /// </summary>
        public static object Coerce(int kind, object v)
        {
            if (v == null || v is DBNull)
                return null;
            switch (kind)
            {
                case Number:
                    if (v is string)
                        return int.Parse((string)v);
                    if (v is ulong)
                        return unchecked((int)(ulong)v);
                    return unchecked((int)Convert.ToInt64(v));
                case Flag:
                    return Convert.ToBoolean(v);
                case Text:
                case WideText:
                    return Convert.ToString(v);
                case QWord:
                    return Convert.ToDecimal(v);
                case Record:
                    return ((WDBRecClass)v).Clone();
                default:
                    return v is WDBRecClass ? ((WDBRecClass)v).Clone() : v;
            }
        }
    }

    /// <summary>
    /// The values of one list field. Elements are stored as the list's element kind; records
    /// are copied on Add, so one buffer record can be filled and added again and again.
    /// </summary>
    internal class WDBCollection : IWDBCollection
    {
        internal int ElemKind;
        internal readonly List<object> Items = new List<object>();

        public WDBCollection(int elemKind) { ElemKind = elemKind; }

        public int Count { get { return Items.Count; } }
        public object this[int index] { get { return Items[index]; } }
        public void Add(object newVal) { Items.Add(WDBKind.Coerce(ElemKind, newVal)); }
        public void Remove(int index) { Items.RemoveAt(index); }
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }

        internal WDBCollection Clone()
        {
            WDBCollection c = new WDBCollection(ElemKind);
            foreach (object o in Items)
                c.Items.Add(o is WDBRecClass ? ((WDBRecClass)o).Clone() : o);
            return c;
        }
    }

    /// <summary>
    /// A record: typed fields keyed by WDBID. Unset fields read as their kind's default;
    /// record and list fields come back live and are never null.
    /// </summary>
    public class WDBRecClass : WDBRec, IWDBRecList
    {
        private Dictionary<int, object> m_fields = new Dictionary<int, object>();

        public object this[WDBID PropID]
        {
            get { return get_PropDat(PropID); }
            set { set_PropDat(PropID, value); }
        }

        public object get_PropDat(WDBID PropID)
        {
            int id = (int)PropID;
            if (WDBKind.IsList(id) || WDBKind.IsListObject(id))
                return List(id);
            if (id == (int)WDBID.WDBFLD_INTR_MD5_ID)
                return ContentHash();
            object v;
            if (m_fields.TryGetValue(id, out v))
                return v;
            if (WDBKind.Of(id) == WDBKind.Record)
            {
                v = new WDBRecClass();
                m_fields[id] = v;
                return v;
            }
            return WDBKind.Default(WDBKind.Of(id));
        }

        public void set_PropDat(WDBID PropID, object newVal)
        {
            int id = (int)PropID;
            if (WDBKind.IsList(id) || WDBKind.IsListObject(id))
            {
                WDBCollection list = List(id);
                list.Items.Clear();
                if (newVal is IEnumerable && !(newVal is string))
                    foreach (object o in (IEnumerable)newVal)
                        list.Add(o);
                return;
            }
            object v = WDBKind.Coerce(WDBKind.Of(id), newVal);
            if (v == null)
                m_fields.Remove(id);
            else
                m_fields[id] = v;
        }

        public void SetType(WDBID Type)
        {
            m_fields[(int)WDBID.WDBFLD_INTR_RECID_ID] = (int)Type;
        }

        /// <summary>Empties the fields; the record keeps its type.</summary>
        public void Clear()
        {
            object t;
            bool typed = m_fields.TryGetValue((int)WDBID.WDBFLD_INTR_RECID_ID, out t);
            m_fields.Clear();
            if (typed)
                m_fields[(int)WDBID.WDBFLD_INTR_RECID_ID] = t;
        }

        /// <summary>Makes this record a deep copy of another.</summary>
        public void Copy(WDBRec src)
        {
            m_fields = ((WDBRecClass)src).Clone().m_fields;
        }

        public bool Get_NoLock(WDBID PropID)
        {
            return Convert.ToBoolean(get_PropDat(PropID));
        }

        public int GetCount(WDBID PropID) { return List((int)PropID).Count; }
        public void AddNew(WDBID PropID, object newVal) { List((int)PropID).Add(newVal); }
        public void Remove(WDBID PropID, int index) { List((int)PropID).Remove(index); }

        internal int RecType
        {
            get { return (int)get_PropDat(WDBID.WDBFLD_INTR_RECID_ID); }
        }

        internal int Position
        {
            set { m_fields[(int)WDBID.WDBFLD_INTR_POS_ID] = value; }
        }

        internal WDBRecClass Clone()
        {
            WDBRecClass r = new WDBRecClass();
            foreach (KeyValuePair<int, object> f in m_fields)
            {
                object v = f.Value;
                if (v is WDBRecClass)
                    v = ((WDBRecClass)v).Clone();
                else if (v is WDBCollection)
                    v = ((WDBCollection)v).Clone();
                r.m_fields[f.Key] = v;
            }
            return r;
        }

        /// <summary>
        /// The list behind a list id, or behind its _OBJ_ id (the list's low word plus one), made
        /// empty on first use.
        /// </summary>
        private WDBCollection List(int id)
        {
            int low = WDBKind.IsList(id) ? id & 0xFFFF : (id & 0xFFFF) - 1;
            foreach (KeyValuePair<int, object> f in m_fields)
            {
                if (WDBKind.IsList(f.Key) && (f.Key & 0xFFFF) == low)
                {
                    WDBCollection c = (WDBCollection)f.Value;
                    if (WDBKind.IsList(id) && c.ElemKind == 0)
                        c.ElemKind = WDBKind.Of(id);
                    return c;
                }
            }
            int key = WDBKind.IsList(id) ? id : 0x01000000 | low;
            WDBCollection list = new WDBCollection(WDBKind.Of(key));
            m_fields[key] = list;
            return list;
        }

        #region storage

        private enum Tag : byte { Int = 1, Bool, Text, Decimal, Record, List, Long, Double, Bytes, DateTime }

        /// <summary>DID_IN_MD5: the hash of the record's content, by which a caller sees a change.</summary>
        private string ContentHash()
        {
            using (MemoryStream ms = new MemoryStream())
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                Write(new BinaryWriter(ms));
                return Convert.ToBase64String(md5.ComputeHash(ms.ToArray()));
            }
        }

        internal void Write(BinaryWriter w)
        {
            // a field that reads as it reads unset (a list or sub-record made empty on first
            // use, a list holding only empty sub-records, a value written as its default) is no
            // content
            List<KeyValuePair<int, object>> fields = new List<KeyValuePair<int, object>>();
            foreach (KeyValuePair<int, object> f in m_fields)
                if (!IsEmpty(f.Key, f.Value)) fields.Add(f);
            w.Write(fields.Count);
            foreach (KeyValuePair<int, object> f in fields)
            {
                w.Write(f.Key);
                WriteValue(w, f.Value);
            }
        }

        private static bool IsEmpty(int key, object v)
        {
            if (v is WDBCollection)
            {
                foreach (object o in ((WDBCollection)v).Items)
                    if (!(o is WDBRecClass) || !IsEmpty(0, o)) return false;
                return true;
            }
            if (!(v is WDBRecClass)) return Equals(v, WDBKind.Default(WDBKind.Of(key)));
            foreach (KeyValuePair<int, object> f in ((WDBRecClass)v).m_fields)
                if (!IsEmpty(f.Key, f.Value)) return false;
            return true;
        }

        private static void WriteValue(BinaryWriter w, object v)
        {
            if (v is int) { w.Write((byte)Tag.Int); w.Write((int)v); }
            else if (v is bool) { w.Write((byte)Tag.Bool); w.Write((bool)v); }
            else if (v is string) { w.Write((byte)Tag.Text); w.Write((string)v); }
            else if (v is decimal) { w.Write((byte)Tag.Decimal); w.Write((decimal)v); }
            else if (v is WDBRecClass) { w.Write((byte)Tag.Record); ((WDBRecClass)v).Write(w); }
            else if (v is WDBCollection)
            {
                WDBCollection c = (WDBCollection)v;
                w.Write((byte)Tag.List);
                w.Write(c.ElemKind);
                w.Write(c.Items.Count);
                foreach (object o in c.Items)
                    WriteValue(w, o);
            }
            else if (v is double || v is float) { w.Write((byte)Tag.Double); w.Write(Convert.ToDouble(v)); }
            else if (v is byte[]) { w.Write((byte)Tag.Bytes); w.Write(((byte[])v).Length); w.Write((byte[])v); }
            else if (v is DateTime) { w.Write((byte)Tag.DateTime); w.Write(((DateTime)v).ToBinary()); }
            else if (v is Enum || v is IConvertible && !(v is char)) { w.Write((byte)Tag.Long); w.Write(Convert.ToInt64(v)); }
            else { w.Write((byte)Tag.Text); w.Write(Convert.ToString(v)); }
        }

        internal static WDBRecClass Read(BinaryReader r)
        {
            WDBRecClass rec = new WDBRecClass();
            int n = r.ReadInt32();
            for (int i = 0; i < n; i++)
            {
                int id = r.ReadInt32();
                rec.m_fields[id] = ReadValue(r);
            }
            return rec;
        }

        private static object ReadValue(BinaryReader r)
        {
            switch ((Tag)r.ReadByte())
            {
                case Tag.Int: return r.ReadInt32();
                case Tag.Bool: return r.ReadBoolean();
                case Tag.Text: return r.ReadString();
                case Tag.Decimal: return r.ReadDecimal();
                case Tag.Record: return Read(r);
                case Tag.List:
                    WDBCollection c = new WDBCollection(r.ReadInt32());
                    int n = r.ReadInt32();
                    for (int i = 0; i < n; i++)
                        c.Items.Add(ReadValue(r));
                    return c;
                case Tag.Long: return r.ReadInt64();
                case Tag.Double: return r.ReadDouble();
                case Tag.Bytes: return r.ReadBytes(r.ReadInt32());
                case Tag.DateTime: return DateTime.FromBinary(r.ReadInt64());
                default: throw new InvalidDataException("Unknown value in record");
            }
        }

        #endregion
    }
}
