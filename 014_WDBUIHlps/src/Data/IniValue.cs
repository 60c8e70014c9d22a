/*
 * Pairs a key fixed at construction with a value; only this assembly can create a pair or replace
 * its value, others just read both.
 */
namespace WDBUIHlps.Data {
    /// <summary>
    /// One "key=value" line of a strings file.
    /// </summary>
    public class IniValue {
        private string m_key;
        private string m_value;

        internal IniValue(string skey, string svalue) {
            m_key = skey;
            m_value = svalue;
        }

        public string Key {
            get { return m_key; }
        }

        public string Value {
            get { return m_value; }
            internal set { m_value = value; }
        }
    }
}
