using System;
using System.IO;
using WDBUIHlps.Helpers;

namespace WDBUIHlps.Log {
    /// <summary>
    /// The program's log: lines appended to "&lt;program&gt;.log" beside the program, each with
    /// its time and a level letter (I information, E error).
    /// </summary>
    public static class Log {
        private static readonly object s_lock = new object();

        public static void I(string sformat, params object[] args) {
            Write("I", sformat, args);
        }

        public static void E(string sformat, params object[] args) {
            Write("E", sformat, args);
        }

        /// <summary>
        /// Without arguments the text is written as it is, so braces in it need no escaping.
        /// </summary>
        private static void Write(string slevel, string sformat, object[] args) {
            string stext = args.Length == 0 ? sformat : string.Format(sformat, args);
            string sline = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}", DateTime.Now, slevel, stext);
            lock (s_lock) {
                File.AppendAllText(PathHelpers.ProgramFile(".log"), sline + Environment.NewLine);
            }
        }
    }
}
