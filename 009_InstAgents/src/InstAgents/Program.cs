/*
 * Runs a command-line tool that maps one switch to an InstallJob operation and returns that
 * operation's result as the process exit code. Main passes the arguments to a foreground worker
 * thread through a shared ThrdData, then pumps Windows messages until the worker signals its ready
 * event. The worker shows a splash window unless -noprogress is given and runs ProcessMain. On a
 * CNST.RET_FAILED result it shows a warning that waits for the user's OK, and then it closes the
 * splash. ParamTyp and HasParam turn each argument into a PARAMTYP, which ProcessMain uses to
 * choose the command and its optional path argument.
 */
using System;
using System.Windows.Forms;
using ZaldeRia.Dialogs;
using System.Threading;

namespace InstAgents
{
    // *********************************************************************

    class ThrdData : IDisposable
    {
        /// <summary>
        /// ConsoleThread sets this as its last step, and Main polls it to know that m_iMainRet
        /// holds the final result.
        /// </summary>
        public ManualResetEvent m_evtReady = new ManualResetEvent(false);
        public string[] m_args;
        /// <summary>
        /// Starts as failure, so the exit code stays CNST.RET_FAILED until ConsoleThread stores
        /// ProcessMain's result.
        /// </summary>
        public int m_iMainRet = CNST.RET_FAILED;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the ready event and nulls it, so a second call finds nothing left to close.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_evtReady != null)
                {
                    m_evtReady.Close();
                }
                m_evtReady = null;
            }
        }
    }

    // *********************************************************************

    static class Program
    {
        /// <summary>
        /// These are the switch kinds ParamTyp recognises. TYP_UNKNOWN also marks any argument that
        /// is not a known switch, which ProcessMain may take as a path. NOPROGRESS and EX13SP1 are
        /// modifiers that may appear anywhere.
        /// </summary>
        private enum PARAMTYP 
        {
            TYP_INSTREQ,     // = 0,
            TYP_UNINSTREQ,   // = 1,
            TYP_INSTALL,     // = 2,
            TYP_UNINSTALL,   // = 3,
            TYP_UNINSTUPG,   // = 4,
            TYP_AUTO,        // = 5,
            TYP_AUTOFORCE,   // = 6,
            TYP_DIAG,        // = 7,
            TYP_PRIORITY,    // = 8,
            TYP_NOPROGRESS,  // = 9,
            TYP_EX13SP1,     // = 10,
            TYP_UNKNOWN      // = 11
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            Thread mainThrd = null;
            ThrdData ThrdDat = new ThrdData();

            // With no arguments the tool exits at once with the failure code, before any window or
            // thread exists.
            if (args.Length == 0)
                return CNST.RET_FAILED;
            Application.EnableVisualStyles();

            ThrdDat.m_args = args;
            ThrdDat.m_iMainRet = CNST.RET_FAILED;
            ThrdDat.m_evtReady.Reset();
            // The loop starts the worker on its first pass only. After that it wakes every 10 ms
            // to pump messages with DoEvents until the worker sets m_evtReady.
            do
            {
                Application.DoEvents();
                if (mainThrd == null)
                {
                    mainThrd = new Thread(new ParameterizedThreadStart(ConsoleThread));
                    mainThrd.IsBackground = false;	
                    mainThrd.Start(ThrdDat);
                }

            } while (ThrdDat.m_evtReady.WaitOne(10, false) == false);

            // Holds the value ProcessMain returned, stored by ConsoleThread before it set the
            // event.
            return ThrdDat.m_iMainRet;
        }

        /// <summary>
        /// A switch needs at least two characters, a leading '-' or '/', and a case-insensitive
        /// match of the whole rest. So "/Install" and "-INSTALL" give TYP_INSTALL, while "install",
        /// "-" or null give TYP_UNKNOWN, and "-autoforce" does not match "auto".
        /// </summary>
        private static PARAMTYP ParamTyp(string sParam)
        {
            string sCheck;

            if (sParam == null || sParam.Length < 2)
                return PARAMTYP.TYP_UNKNOWN;
            if (sParam[0] != '-' && sParam[0] != '/')
                return PARAMTYP.TYP_UNKNOWN;

            sCheck = sParam.Substring(1);

            if (String.Compare(sCheck, "instreq", true) == 0)
                return PARAMTYP.TYP_INSTREQ;
            if (String.Compare(sCheck, "uninstreq", true) == 0)
                return PARAMTYP.TYP_UNINSTREQ;
            if (String.Compare(sCheck, "install", true) == 0)
                return PARAMTYP.TYP_INSTALL;
            if (String.Compare(sCheck, "uninstall", true) == 0)
                return PARAMTYP.TYP_UNINSTALL;
            if (String.Compare(sCheck, "uninstupg", true) == 0)
                return PARAMTYP.TYP_UNINSTUPG;
            if (String.Compare(sCheck, "priority", true) == 0)
                return PARAMTYP.TYP_PRIORITY;
            if (String.Compare(sCheck, "auto", true) == 0)
                return PARAMTYP.TYP_AUTO;
            if (String.Compare(sCheck, "autoforce", true) == 0)
                return PARAMTYP.TYP_AUTOFORCE;
            if (String.Compare(sCheck, "diag", true) == 0)
                return PARAMTYP.TYP_DIAG;
            if (String.Compare(sCheck, "noprogress", true) == 0)
                return PARAMTYP.TYP_NOPROGRESS;
            if (String.Compare(sCheck, "ex13sp1", true) == 0)            
                return PARAMTYP.TYP_EX13SP1;

            return PARAMTYP.TYP_UNKNOWN;
        }

        /// <summary>
        /// True when any argument, in any position, parses to the given type.
        /// </summary>
        private static bool HasParam(string[] args, PARAMTYP typ)
        {
            foreach (string s in args)
                if (ParamTyp(s) == typ)
                    return true;

            return false;
        }

        /// <summary>
        /// Runs on the worker thread started by Main and receives the ThrdData passed to
        /// Thread.Start.
        /// </summary>
        private static void ConsoleThread(Object objThrdDat)
        {
            ThrdData ThrdDat = (ThrdData)objThrdDat;

            // Without the splash window the SplashScreen calls below do nothing, so -noprogress
            // also skips the blocking failure warning.
            if (!HasParam(ThrdDat.m_args, PARAMTYP.TYP_NOPROGRESS))
                SplashScreen.OpenSplashThread();
        
            SplashScreen.UdpateStatusText("Starting IMF Tune Agent Management... ");
            ThrdDat.m_iMainRet = ProcessMain(ThrdDat.m_args);

            // This call blocks until the user clicks OK on the warning, so the worker cannot
            // finish while the message is shown.
            if (ThrdDat.m_iMainRet == CNST.RET_FAILED)
                SplashScreen.UdpateWarningText("Operation Failed!");

            SplashScreen.CloseSplashScreen();
            // Must come last, because Main returns m_iMainRet as soon as this is set.
            ThrdDat.m_evtReady.Set();    
        }

        private static int ProcessMain(string[] args)
        {
            InstallJob job = new InstallJob();
            PARAMTYP typ = PARAMTYP.TYP_UNKNOWN;
            // The -ex13sp1 modifier counts wherever it appears, and only InstReq and InstAgent
            // receive it.
            bool bEx13Sp1 = HasParam(args, PARAMTYP.TYP_EX13SP1);
            int pcnt = 0;

            // The first argument that is not a modifier picks the command; pcnt then indexes the
            // argument after it, taken as the path unless it is a switch. For example
            // "-noprogress -install X" passes X to InstAgent, "-install -ex13sp1" passes none.
            foreach (string s in args)
            {
                typ = ParamTyp(s);
                pcnt++;
                if (typ != PARAMTYP.TYP_NOPROGRESS && typ != PARAMTYP.TYP_EX13SP1)
                    break;
            }

            // If every argument is a modifier, typ keeps the last one's type and falls to default.
            // For example "-noprogress" alone returns CNST.RET_FAILED, and so does a first
            // non-modifier argument that is not a known switch.
            switch (typ)
            {
                case PARAMTYP.TYP_INSTREQ:
                    SplashScreen.UdpateStatusText("Verifying installation requirements... ");
                    return job.InstReq(bEx13Sp1);

                case PARAMTYP.TYP_UNINSTREQ:
                    SplashScreen.UdpateStatusText("Verifying un-installation requirements... ");
                    return job.UnInstReq();

                case PARAMTYP.TYP_INSTALL:
                    SplashScreen.UdpateStatusText("Installing IMF Tune Transport Agents... ");
                    return job.InstAgent((args.Length > pcnt && ParamTyp(args[pcnt]) == PARAMTYP.TYP_UNKNOWN) ? args[pcnt] : null,bEx13Sp1);

                case PARAMTYP.TYP_UNINSTALL:
                    SplashScreen.UdpateStatusText("Un-Installing IMF Tune Transport Agents... ");
                    // UnInstAgent gets true for -uninstall and false for -uninstupg.
                    return job.UnInstAgent(true);

                case PARAMTYP.TYP_UNINSTUPG:
                    SplashScreen.UdpateStatusText("Un-Installing IMF Tune Transport Agents (upgrade mode)... ");
                    return job.UnInstAgent(false);

                case PARAMTYP.TYP_AUTO:
                    SplashScreen.UdpateStatusText("Auto-initialization of IMF Tune configuration settings... ");
                    // AutoInit takes the same optional path as -install; its flag is false here
                    // and true for -autoforce.
                    return job.AutoInit((args.Length > pcnt && ParamTyp(args[pcnt]) == PARAMTYP.TYP_UNKNOWN) ? args[pcnt] : null, false);

                case PARAMTYP.TYP_AUTOFORCE:
                    SplashScreen.UdpateStatusText("Auto-initialization of IMF Tune configuration settings (forced)... ");
                    return job.AutoInit((args.Length > pcnt && ParamTyp(args[pcnt]) == PARAMTYP.TYP_UNKNOWN) ? args[pcnt] : null, true);

                case PARAMTYP.TYP_DIAG:
                    SplashScreen.UdpateStatusText("Diagnostics. Verifying Exchange configuration for potential problems... ");
                    return job.Diagnose();

                case PARAMTYP.TYP_PRIORITY:
                    SplashScreen.UdpateStatusText("Agent Priority. Updating IMF Tune Transport Agent priority settings... ");
                    return job.UpdatePriority();

                default:
                    return CNST.RET_FAILED;
            }
        }

        /// <summary>
        /// Returns the executing assembly's file location, or null if reading it throws.
        /// </summary>
        public static String ModuleFileName()
        {
            string s;

            try
            {
                s = System.Reflection.Assembly.GetExecutingAssembly().Location;
            }
            catch (Exception)
            {
                s = null;
            }

            return s;
        }
    }
}
