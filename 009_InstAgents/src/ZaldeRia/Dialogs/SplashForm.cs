/*
 * Shows a borderless splash window with a status line and a marquee progress bar on its own
 * background thread, and lets other threads update it. The static SplashScreen class starts that
 * thread, which creates the single SplashForm, shows it, releases the starter through an event and
 * then runs the form's message loop. When called from another thread, SplashForm's public methods
 * re-post themselves with BeginInvoke, so each change runs on the splash thread. A warning
 * enlarges the window to fit its text and adds an icon and an OK button;
 * SplashScreen.UdpateWarningText blocks its caller until that button sets m_evtWrnOK. The form
 * cancels every close except one requested through CloseSplashScreen.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ZaldeRia.Diagnostics;

namespace ZaldeRia.Dialogs
{
    public partial class SplashForm : Form
    {
        /// <summary>
        /// The OK button sets this; SplashScreen resets it before a warning and waits on it
        /// afterwards.
        /// </summary>
        public ManualResetEvent m_evtWrnOK = new ManualResetEvent(false);
        /// <summary>
        /// FormClosing checks this flag, and only CloseSplashScreen sets it, so any other close
        /// request is cancelled.
        /// </summary>
        private bool m_AllowClose;
        /// <summary>
        /// Graphics for this form, kept for measuring warning text.
        /// </summary>
        private Graphics m_grph;
        /// <summary>
        /// Room for warning text between the icon and the OK button, less a 20-pixel gap.
        /// </summary>
        private int m_iWarnTxtWidth;
        /// <summary>
        /// Together with m_maxHeight, bounds the image-band height when a warning resizes the
        /// window: from 40 pixels up to the background image's full height.
        /// </summary>
        private int m_minHeight;
        private int m_maxHeight;
        /// <summary>
        /// Status text shown before the current warning, restored when OK is clicked.
        /// </summary>
        private string m_lastStatus = "";

        public SplashForm() : this("splashwindow.jpg")
        {
        }

        /// <summary>
        /// Needs a manifest resource whose name ends with sBkImgName, because the layout below
        /// reads BackgroundImage's size. The first text band is 1.5 times the font height, e.g. 19
        /// pixels for a 13-pixel font, placed at (40 - 19) / 2 = 10 in the 40-pixel strip.
        /// </summary>
        public SplashForm(string sBkImgName)
        {
            this.InitializeComponent();
            this.InitBackground(sBkImgName);

            this.statusText.BackColor = Color.Transparent;
            this.statusText.ForeColor = Color.Black;
            this.statusText.Text = "";
            this.buttonOK.Visible = false;

            Bitmap bmp = SystemIcons.Warning.ToBitmap();
            this.warnIcon.Image = bmp;
            this.warnIcon.Size = bmp.Size;
            this.warnIcon.Visible = false;

            this.m_maxHeight = this.BackgroundImage.Height;
            this.m_minHeight = 40;
            this.m_grph = this.CreateGraphics();

            this.PositionControls(this.m_minHeight, this.statusText.Font.Height * 3 / 2);
            m_iWarnTxtWidth = this.buttonOK.Left - this.warnIcon.Right - 20;
        }

        /// <summary>
        /// Takes the first resource whose name ends with the given name; if none matches,
        /// BackgroundImage is left unchanged.
        /// </summary>
        private void InitBackground(string sBkImgName)
        {
            string[] resourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

            // find image
            foreach (string resource in resourceNames)
            {
                if (resource.EndsWith(sBkImgName) == false)
                    continue;

                System.IO.Stream imgIoStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource);
                this.BackgroundImage = new Bitmap(imgIoStream);
                break;
            }
        }

        /// <summary>
        /// Makes the window as wide as the image and iImgHeight plus a 15-pixel progress bar tall,
        /// with the bar along the bottom. Within the iImgHeight band it centres the status text and
        /// vertically centres the icon at the left and the OK button at the right.
        /// </summary>
        private void PositionControls(int iImgHeight, int iTxtHeight)
        {
            progressBar1.Top = iImgHeight;        // below the image
            progressBar1.Left = 0;
            progressBar1.Height = 15;
            progressBar1.Width = this.BackgroundImage.Width;

            this.Size = new Size(this.BackgroundImage.Width, iImgHeight);
            this.Height += progressBar1.Height;

            statusText.Top = (iImgHeight - iTxtHeight) / 2;
            statusText.Left = 20;
            statusText.Width = this.BackgroundImage.Width - 40;
            statusText.Height = iTxtHeight;

            buttonOK.Top = iImgHeight/2 - buttonOK.Height/2;
            buttonOK.Left = this.BackgroundImage.Width - buttonOK.Width -10;

            warnIcon.Top = iImgHeight / 2 - warnIcon.Height / 2;
            warnIcon.Left = 10;
        }

        private delegate void NoParameterDelegate();

        private delegate void StringParameterDelegate(string Text);

        private delegate void ObjectParameterDelegate(Object objEvt);

        /// <summary>
        /// This is first called on the splash thread before the window handle exists, so it runs
        /// directly. Show creates the window on this thread, the event then releases
        /// OpenSplashThread, and Application.Run keeps this thread in the form's message loop until
        /// the form closes.
        /// </summary>
        public void OpenSplashScreen(Object objEvt)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ObjectParameterDelegate(this.OpenSplashScreen), new object[] { objEvt });
            }
            else
            {
                m_AllowClose = false;
                this.Show();
                ((ManualResetEvent)objEvt).Set();
                Application.Run(this);
            }
        }

        /// <summary>
        /// The request is posted asynchronously, so the window may still be visible when the call
        /// returns.
        /// </summary>
        public void CloseSplashScreen()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(
                    new NoParameterDelegate(this.CloseSplashScreen));
            }
            else
            {
                m_AllowClose = true;
                this.Close();
            }
        }

        public void UdpateStatusText(string Text)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new StringParameterDelegate(this.UdpateStatusText), new object[] { Text });
            }
            else
            {
                this.statusText.Text = Text;
            }
        }

        public void UdpateWarningText(string Text)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new StringParameterDelegate(this.UdpateWarningText), new object[] { Text });
            }
            else
            {
                this.buttonOK.Visible = true;
                this.warnIcon.Visible = true;

                // The text is wrapped to m_iWarnTxtWidth, and the band becomes its height plus 40,
                // held within the limits; a 30-pixel measure gives 70.
                Size szNew = this.m_grph.MeasureString(Text, statusText.Font, m_iWarnTxtWidth).ToSize();
                int newHeight = szNew.Height + 40;
                if (newHeight < m_minHeight) newHeight = m_minHeight;
                else if (newHeight > m_maxHeight) newHeight = m_maxHeight;

                this.PositionControls(newHeight, szNew.Height);

                // After the centred layout, the text moves right of the icon and stretches down to
                // the bottom of the image band.
                statusText.Left += warnIcon.Right;
                statusText.Width = m_iWarnTxtWidth;
                statusText.Height = newHeight - statusText.Top;

                // Saved before the text is replaced, so buttonOK_Click can put the status back.
                m_lastStatus = statusText.Text;
                statusText.Text = Text;
                this.Cursor = Cursors.Arrow;
                buttonOK.Focus();
            }
        }

        private void SplashForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_AllowClose == false)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Undoes the warning layout and restores the saved status and the wait cursor. It then
        /// releases the thread blocked in SplashScreen.UdpateWarningText.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            buttonOK.Visible = false;
            warnIcon.Visible = false;
            this.Cursor = Cursors.WaitCursor;
            statusText.Text = m_lastStatus;
            PositionControls(m_minHeight, statusText.Font.Height * 3 / 2);
            m_evtWrnOK.Set();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (m_evtWrnOK != null)
                {
                    m_evtWrnOK.Close();
                }
                components = null;
                m_evtWrnOK = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Holds the one splash form and its thread; every update is ignored while no form exists.
    /// </summary>
    public static class SplashScreen
    {
        private static SplashForm m_sf = null;
        private static Thread m_thread = null;

        public static void OpenSplashThread()
        {
            ManualResetEvent evtReadyToShow = new ManualResetEvent(false);

            if (m_thread == null)
            {
                evtReadyToShow.Reset();
                m_thread = new Thread(new ParameterizedThreadStart(SplashScreen.OpenSplashScreen));
                // A background thread does not keep the process running once the foreground
                // threads end.
                m_thread.IsBackground = true;
                m_thread.Start(evtReadyToShow);
                // Waits until the form is shown, so later update calls already find m_sf set.
                evtReadyToShow.WaitOne();
            }
        }

        private static void OpenSplashScreen(Object objEvt)
        {
            if (m_sf == null)
            {
                // Created on the splash thread, so its window and message loop belong to that
                // thread.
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
            // Both statics are cleared at once while the close is still pending on the splash
            // thread, so a later OpenSplashThread starts a new thread and form.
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
                // Reset first so a click from an earlier warning cannot release this wait; WaitOne
                // then blocks until OK is clicked.
                m_sf.m_evtWrnOK.Reset();
                m_sf.UdpateWarningText(Text);
                m_sf.m_evtWrnOK.WaitOne();
            }
        }
    }
}
