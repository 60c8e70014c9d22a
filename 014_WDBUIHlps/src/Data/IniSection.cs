using System;
using System.Collections;
using System.Collections.Generic;

namespace WDBUIHlps.Data {
    /// <summary>
    /// One section of a strings file. Enumerates its values in file order.
    /// </summary>
    public class IniSection : IEnumerable<IniValue> {
        private List<IniValue> m_values = new List<IniValue>();
        private Dictionary<string, IniValue> m_keys = new Dictionary<string, IniValue>(StringComparer.OrdinalIgnoreCase);

        internal IniSection() {
        }

        /// <summary>
        /// The value of the key, or null when the section has no such key.
        /// </summary>
        public IniValue this[string skey] {
            get { return FindKey(skey); }
        }

        public IniValue FindKey(string skey) {
            IniValue val;
            if (m_keys.TryGetValue(skey, out val)) {
                return val;
            }
            return null;
        }

        /// <summary>
        /// A key given twice keeps its first place and takes the later value.
        /// </summary>
        internal void Set(string skey, string svalue) {
            IniValue val;
            if (m_keys.TryGetValue(skey, out val)) {
                val.Value = svalue;
                return;
            }
            val = new IniValue(skey, svalue);
            m_keys.Add(skey, val);
            m_values.Add(val);
        }

        public IEnumerator<IniValue> GetEnumerator() {
            return m_values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return m_values.GetEnumerator();
        }
    }
}
