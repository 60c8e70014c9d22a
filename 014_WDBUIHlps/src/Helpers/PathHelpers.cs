using System;
using System.IO;

namespace WDBUIHlps.Helpers {
    public static class PathHelpers {
        /// <summary>
        /// Turns a path written the Windows way (".\configv8\lists\") into a full path of this
        /// system; a relative path is taken from the program's folder. A trailing separator is
        /// kept.
        /// </summary>
        public static string NormalizePath(string spath) {
            spath = spath.Replace('\\', Path.DirectorySeparatorChar);
            if (!Path.IsPathRooted(spath)) {
                spath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, spath);
            }
            return Path.GetFullPath(spath);
        }

        /// <summary>
        /// The program's file with another extension (".ini" gives BackupRestore.ini beside
        /// BackupRestore.exe). Taken from the program's configuration file "&lt;program&gt;.config",
        /// which a test host names after the test assembly.
        /// </summary>
        internal static string ProgramFile(string sext) {
            string sconfig = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            return Path.ChangeExtension(sconfig.Substring(0, sconfig.Length - ".config".Length), sext);
        }
    }
}
