using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WDBUIHlps.Helpers;

namespace WDBUIHlps.Data {
    /// <summary>
    /// A strings file in INI form: "[section]" lines, then "key=value" lines. Lines starting with
    /// ';' or '#' are comments. Section and key names ignore case; a section name may hold '|'
    /// (for example "QuarUsers|Roles"). "\n" in a value stands for a line break.
    /// </summary>
    public class IniConfig {
        private static IniConfig s_formstrings;
        private Dictionary<string, IniSection> m_sections = new Dictionary<string, IniSection>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The program's strings: the file named after the program with the extension ".ini",
        /// beside it (BackupRestore.exe reads BackupRestore.ini). Loaded on first use.
        /// </summary>
        public static IniConfig FormStrings {
            get {
                if (s_formstrings == null) {
                    s_formstrings = new IniConfig(PathHelpers.ProgramFile(".ini"));
                }
                return s_formstrings;
            }
        }

        private IniConfig(string sfilepath) {
            IniSection cursect = null;
            foreach (string sline in File.ReadAllLines(sfilepath, Encoding.UTF8)) {
                string s = sline.Trim();
                if (s.Length == 0 || s[0] == ';' || s[0] == '#') {
                    continue;
                }
                if (s[0] == '[' && s[s.Length - 1] == ']') {
                    string sname = s.Substring(1, s.Length - 2).Trim();
                    if (!m_sections.TryGetValue(sname, out cursect)) {
                        cursect = new IniSection();
                        m_sections.Add(sname, cursect);
                    }
                    continue;
                }
                int ieq = s.IndexOf('=');
                if (ieq <= 0 || cursect == null) {
                    continue;
                }
                cursect.Set(s.Substring(0, ieq).Trim(), s.Substring(ieq + 1).Trim().Replace("\\n", "\n"));
            }
        }

        /// <summary>
        /// A section that the file does not hold is returned empty, so each of its keys reads as
        /// missing (null).
        /// </summary>
        public IniSection this[string ssection] {
            get {
                IniSection sect;
                if (m_sections.TryGetValue(ssection, out sect)) {
                    return sect;
                }
                return new IniSection();
            }
        }
    }
}
