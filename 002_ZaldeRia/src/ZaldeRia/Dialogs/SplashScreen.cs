/*
 * Provides a static front for one SplashForm that runs on a background thread. OpenSplashThread
 * starts that thread and waits until the form is shown, and the update methods forward to the form
 * only when one exists. CloseSplashScreen clears both fields, so a later open starts afresh. A
 * warning call blocks until the user clicks OK.
 */
namespace ZaldeRia.Dialogs
{
    using System.Threading;

    public static class SplashScreen
    {
        private static SplashForm m_sf;
        private static Thread m_thread;

        static SplashScreen()
        {
        }

        public static void OpenSplashThread()
        {
            ManualResetEvent evtShown = new ManualResetEvent(false);
            if (m_thread == null)
            {
                evtShown.Reset();
                m_thread = new Thread(new ParameterizedThreadStart(OpenSplashScreen));
                // A background thread does not keep the process alive after the main thread ends.
                m_thread.IsBackground = true;
                m_thread.Start(evtShown);
                // Returns after SplashForm.OpenSplashScreen signals, by which time m_sf is already
                // assigned.
                evtShown.WaitOne();
            }
        }

        private static void OpenSplashScreen(object objEvt)
        {
            if (m_sf == null)
            {
                m_sf = new SplashForm();
                m_sf.OpenSplashScreen(objEvt);
            }
        }

        public static void CloseSplashScreen()
        {
            if (m_sf != null)
            {
                m_sf.CloseSplashScreen();
            }
            m_sf = null;
            m_thread = null;
        }

        public static void UdpateStatusText(string Text)
        {
            if (m_sf != null)
            {
                m_sf.UdpateStatusText(Text);
            }
        }

        public static void UdpateWarningText(string Text)
        {
            if (m_sf != null)
            {
                // Reset first, so that an earlier OK does not release this wait at once.
                m_sf.m_evtWrnOK.Reset();
                m_sf.UdpateWarningText(Text);
                m_sf.m_evtWrnOK.WaitOne();
            }
        }
    }
}
