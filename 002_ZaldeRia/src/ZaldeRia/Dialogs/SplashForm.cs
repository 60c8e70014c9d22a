/*
 * Shows a borderless splash window with a marquee progress bar and a status line, and can switch
 * to a warning mode with an icon and an OK button that a caller waits on. Each public method may
 * be called from any thread, because it re-posts itself to the form's thread with BeginInvoke.
 * PositionControls recomputes the layout whenever the mode changes. Clicking OK restores the saved
 * status and sets m_evtWrnOK, which releases the waiting caller.
 */
namespace ZaldeRia.Dialogs
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;

    public partial class SplashForm : Form
    {
        /// <summary>
        /// SplashForm_FormClosing cancels every close until CloseSplashScreen sets this, so the
        /// user cannot close the splash.
        /// </summary>
        private bool m_AllowClose;
        /// <summary>
        /// Created once in the constructor and kept for the form's lifetime; it is used only to
        /// measure warning text.
        /// </summary>
        private Graphics m_grph;
        /// <summary>
        /// Width left for warning text between the icon and the OK button; it is set once in the
        /// constructor.
        /// </summary>
        private int m_iWarnTxtWidth;
        private int m_minHeight;
        /// <summary>
        /// The tallest the picture area may grow for a warning, which is the background image's
        /// height.
        /// </summary>
        private int m_maxHeight;
        /// <summary>
        /// Set by the OK click and waited on by SplashScreen.UdpateWarningText, which resets it
        /// first.
        /// </summary>
        public ManualResetEvent m_evtWrnOK = new ManualResetEvent(false);
        /// <summary>
        /// Holds the status text shown before a warning, so that buttonOK_Click can restore it.
        /// </summary>
        private string m_lastStatus = "";

        private delegate void NoParameterDelegate();
        private delegate void ObjectParameterDelegate(object objEvt);
        private delegate void StringParameterDelegate(string Text);

        public SplashForm() : this("splashwindow.jpg")
        {
        }

        public SplashForm(string sBkImgName)
        {
            InitializeComponent();
            // A resource matching the name must exist, because the lines below read
            // BackgroundImage.
            InitBackground(sBkImgName);
            statusText.BackColor = Color.Transparent;
            statusText.ForeColor = Color.Black;
            statusText.Text = "";
            buttonOK.Visible = false;
            Bitmap warnBmp = SystemIcons.Warning.ToBitmap();
            warnIcon.Image = warnBmp;
            warnIcon.Size = warnBmp.Size;
            warnIcon.Visible = false;
            m_maxHeight = this.BackgroundImage.Height;
            m_minHeight = 40;
            m_grph = this.CreateGraphics();
            // Layout starts at the 40-pixel minimum; with a 13-pixel font the text band is 13*3/2
            // = 19 pixels high, at top (40-19)/2 = 10.
            PositionControls(m_minHeight, statusText.Font.Height * 3 / 2);
            // Measured after the first layout, so the button and icon positions are already final.
            m_iWarnTxtWidth = buttonOK.Left - warnIcon.Right - 20;
        }

        private void InitBackground(string sBkImgName)
        {
            // Uses the first embedded resource whose name ends with sBkImgName; if none matches,
            // BackgroundImage is left unchanged.
            string[] resNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            foreach (string resName in resNames)
            {
                if (resName.EndsWith(sBkImgName))
                {
                    Stream imgStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resName);
                    this.BackgroundImage = new Bitmap(imgStream);
                    return;
                }
            }
        }

        private void PositionControls(int iImgHeight, int iTxtHeight)
        {
            // The form is as wide as the image and as tall as iImgHeight plus the 15-pixel bar, so
            // with iImgHeight 40 it is 55 high and the bar starts at 40. Text, button and icon are
            // centred vertically in the top iImgHeight pixels.
            progressBar1.Top = iImgHeight;
            progressBar1.Left = 0;
            progressBar1.Height = 15;
            progressBar1.Width = this.BackgroundImage.Width;
            this.Size = new Size(this.BackgroundImage.Width, iImgHeight);
            this.Height += progressBar1.Height;
            statusText.Top = (iImgHeight - iTxtHeight) / 2;
            statusText.Left = 20;
            statusText.Width = this.BackgroundImage.Width - 40;
            statusText.Height = iTxtHeight;
            buttonOK.Top = iImgHeight / 2 - buttonOK.Height / 2;
            buttonOK.Left = this.BackgroundImage.Width - buttonOK.Width - 10;
            warnIcon.Top = iImgHeight / 2 - warnIcon.Height / 2;
            warnIcon.Left = 10;
        }

        public void OpenSplashScreen(object objEvt)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke queues the call on the form's thread and returns at once without
                // waiting.
                this.BeginInvoke(new ObjectParameterDelegate(OpenSplashScreen), new object[] { objEvt });
                return;
            }
            m_AllowClose = false;
            base.Show();
            ManualResetEvent evtShown = (ManualResetEvent)objEvt;
            // Signals only after Show, so the opener's WaitOne returns once the window is visible;
            // Application.Run then pumps messages on this thread until the form closes.
            evtShown.Set();
            Application.Run(this);
        }

        public void CloseSplashScreen()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new NoParameterDelegate(CloseSplashScreen));
                return;
            }
            // Must be set before Close, or SplashForm_FormClosing cancels the close.
            m_AllowClose = true;
            Close();
        }

        public void UdpateStatusText(string Text)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new StringParameterDelegate(UdpateStatusText), new object[] { Text });
                return;
            }
            statusText.Text = Text;
        }

        public void UdpateWarningText(string Text)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new StringParameterDelegate(UdpateWarningText), new object[] { Text });
                return;
            }
            buttonOK.Visible = true;
            warnIcon.Visible = true;
            // Wraps the text at m_iWarnTxtWidth. The picture area is the text height plus 40, kept
            // within m_minHeight..m_maxHeight, so 26 pixels of text gives 66.
            Size txtSize = m_grph.MeasureString(Text, statusText.Font, m_iWarnTxtWidth).ToSize();
            int iImgHeight = txtSize.Height + 40;
            if (iImgHeight < m_minHeight)
            {
                iImgHeight = m_minHeight;
            }
            else if (iImgHeight > m_maxHeight)
            {
                iImgHeight = m_maxHeight;
            }
            PositionControls(iImgHeight, txtSize.Height);
            // PositionControls placed the label for status mode, so it is moved right of the icon
            // and narrowed to the warning width.
            statusText.Left += warnIcon.Right;
            statusText.Width = m_iWarnTxtWidth;
            statusText.Height = iImgHeight - statusText.Top;
            // Saved before the warning replaces it, so that buttonOK_Click can put it back.
            m_lastStatus = statusText.Text;
            statusText.Text = Text;
            this.Cursor = Cursors.Arrow;
            buttonOK.Focus();
        }

        private void SplashForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!m_AllowClose)
            {
                e.Cancel = true;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            buttonOK.Visible = false;
            warnIcon.Visible = false;
            this.Cursor = Cursors.WaitCursor;
            statusText.Text = m_lastStatus;
            PositionControls(m_minHeight, statusText.Font.Height * 3 / 2);
            // Set last, after the layout is restored, to release the thread blocked in
            // SplashScreen.UdpateWarningText.
            m_evtWrnOK.Set();
        }
    }
}
