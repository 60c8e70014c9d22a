using System;
using System.Windows.Forms;
using System.Threading;

namespace BackupRestore {
    static class Program {
        static Mutex s_singleinstance = null;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() {
            // Only one per app instance
            if (s_singleinstance == null) {
                bool bnew;
                try {
                    // bnew is false when the named mutex already exists, meaning another instance
                    // holds it. The static field keeps the mutex referenced for the life of the
                    // process.
                    s_singleinstance = new Mutex(true, "IMFTuneBackupRestore", out bnew);
                } catch (Exception) {
                    // Just let the program continue
                    bnew = false;
                    // If the mutex cannot be created, the single-instance check is skipped and the
                    // wizard runs anyway.
                    s_singleinstance = null;
                }
                if (s_singleinstance != null) {
                    if (!bnew) {
                        // Another instance is already running, bail out
                        return;
                    }
                }
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainWizardForm());
        }
    }
}
