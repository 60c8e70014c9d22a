/*
 * A toolbar button model: it holds an image, text, tooltip, click handler and toggle, checked and
 * enabled state, and builds a half-transparent gray copy of its image for drawing when disabled.
 * Setters that change how the button looks call back into the owning XPToolBar. Text changes make
 * it recalculate layout, and other changes only repaint it. Clicks are routed through HitTest and
 * OnClickHandler. Images can also be loaded from embedded resources matched by name suffix.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace WDBUIHlps.Controls
{
    public class XPToolBarButton : IDisposable
    {
        /// <summary>
        /// Stays null until the button is attached to a toolbar. While it is null, UpdateContainer
        /// does nothing and Enabled reports only m_enabled.
        /// </summary>
        internal XPToolBar m_container = null;
        EventHandler m_buttonclickhandler;
        object m_tag = null;
        bool m_separator = false;

        bool m_togglebutton = false;
        bool m_checked = false;

        bool m_enabled = true;
        Bitmap m_disabledbuttonimg = null;
        Image m_buttonimg;
        string m_tooltip;
        string m_text = String.Empty;
        /// <summary>
        /// Rectangle.Empty means the button has not been laid out yet, and HitTest treats it as
        /// never hit.
        /// </summary>
        internal Rectangle m_bounds = Rectangle.Empty;

        /// <summary>
        /// A button made without arguments is a separator with no image, so HitTest always rejects
        /// it.
        /// </summary>
        public XPToolBarButton()
        {
            m_separator = true;
        }
        public XPToolBarButton(Image img)
        {
            this.Image = img;
        }
        public XPToolBarButton(Image img, string stext)
        {
            this.Image = img;
            this.m_text = stext;
        }
        public XPToolBarButton(Image img, string stext, EventHandler clickhandler)
        {
            this.Image = img;
            this.m_text = stext;
            this.m_buttonclickhandler = clickhandler;
        }
        /// <summary>
        /// NoInlining keeps this constructor in its own stack frame, so GetCallingAssembly reports
        /// the assembly that invoked the constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPToolBarButton(string simageresourcename, string stext, EventHandler clickhandler)
        {
            Stream s = GetResourceStream(Assembly.GetCallingAssembly(), simageresourcename);
            if (s == null)
                throw new Exception("Resource not found.");
            Image = new Bitmap(s);
            this.m_text = stext;
            this.m_buttonclickhandler = clickhandler;
        }

        /// <summary>
        /// Returns the first match found, searching the entry assembly, then the caller, then this
        /// library. It returns null when none of them has the resource.
        /// </summary>
        private Stream GetResourceStream(Assembly callingassembly, string sresourcename)
        {
            Stream ss;
            if ((ss = GetResourceStreamFromAssembly(Assembly.GetEntryAssembly(), sresourcename)) != null)
                return ss;
            if ((ss = GetResourceStreamFromAssembly(callingassembly, sresourcename)) != null)
                return ss;
            if ((ss = GetResourceStreamFromAssembly(Assembly.GetExecutingAssembly(), sresourcename)) != null)
                return ss;
            return null;
        }

        /// <summary>
        /// Matching is a case-insensitive suffix test, so "open.png" finds "App.Images.open.png".
        /// When several names match, the first in GetManifestResourceNames order wins.
        /// </summary>
        private Stream GetResourceStreamFromAssembly(Assembly ass, string sresourcename)
        {
            foreach (string s in ass.GetManifestResourceNames())
            {
                if (s.EndsWith(sresourcename, StringComparison.OrdinalIgnoreCase))
                    return ass.GetManifestResourceStream(s);
            }
            return null;
        }
        /// <summary>
        /// Passing true re-runs the container's layout before repainting, for changes that can
        /// alter button sizes.
        /// </summary>
        private void UpdateContainer(bool bcalculatebounds)
        {
            if (m_container == null)
                return;
            if (bcalculatebounds)
                m_container.CalculateBounds();
            m_container.Invalidate();
        }
        public EventHandler ButtonClickHandler
        {
            set
            {
                m_buttonclickhandler = value;
            }
        }

        /// <summary>
        /// With no handler the click is ignored entirely, so a toggle button without a handler
        /// never flips. The toggle flips before the handler runs, so the handler sees the new
        /// Checked value.
        /// </summary>
        internal void OnClickHandler()
        {
            if (m_buttonclickhandler == null)
                return;
            if (m_togglebutton)
                this.Checked = !this.Checked;
            m_buttonclickhandler(this, new EventArgs());
        }
        public object Tag
        {
            get
            {
                return m_tag;
            }
            set
            {
                m_tag = value;
            }
        }
        public bool Separator
        {
            get
            {
                return m_separator;
            }
            set
            {
                m_separator = value;
            }
        }

        public bool ToggleButton
        {
            get
            {
                return m_togglebutton;
            }
            set
            {
                m_togglebutton = value;
            }
        }

        public bool Checked
        {
            get
            {
                return m_checked;
            }
            set
            {
                // Skips the repaint when the value is unchanged.
                if (m_checked == value)
                    return;
                m_checked = value;
                UpdateContainer(false);
            }
        }

        public bool Enabled
        {
            get
            {
                // A disabled toolbar reports every one of its buttons as disabled, whatever
                // m_enabled holds.
                if (m_container != null && !m_container.Enabled)
                    return false;
                return m_enabled;
            }
            set
            {
                if (m_enabled == value)
                    return;
                m_enabled = value;
                UpdateContainer(false);
            }
        }
        internal Image DisabledImage
        {
            get
            {
                return m_disabledbuttonimg;
            }
        }
        public Image Image
        {
            get
            {
                return m_buttonimg;
            }
            set
            {
                m_buttonimg = value;

                // The previous gray copy is released before a new one is built from the new image.
                if (m_disabledbuttonimg != null)
                    m_disabledbuttonimg.Dispose();
                m_disabledbuttonimg = new Bitmap(m_buttonimg);

                Color pixelcolor;
                int gray;
                int newalpha;
                // Each pixel becomes a gray taken from its HSL brightness, with its alpha halved.
                // For example, opaque red (A 255, R 255, G 0, B 0) has brightness 0.5, which gives
                // gray 127 and alpha 127.
                for (int y = 0; y < m_disabledbuttonimg.Height; y++)
                {
                    for (int x = 0; x < m_disabledbuttonimg.Width; x++)
                    {
                        pixelcolor = m_disabledbuttonimg.GetPixel(x, y);

                        gray = (int)(pixelcolor.GetBrightness() * 255);
                        newalpha = (int)(pixelcolor.A * .5f);

                        m_disabledbuttonimg.SetPixel(x, y, Color.FromArgb(newalpha, gray, gray, gray));
                    }
                }
            }
        }
        public string Text
        {
            get
            {
                return m_text;
            }
            set
            {
                if (m_text == value)
                    return;
                m_text = value;
                // Text width affects layout, so bounds are recalculated and not just repainted.
                UpdateContainer(true);
            }
        }

        public string ToolTip
        {
            get
            {
                // Falls back to the button text while no tooltip is set, and setting it back to
                // null restores that fallback.
                if (m_tooltip == null)
                    return this.m_text;
                return m_tooltip;
            }
            set
            {
                m_tooltip = value;
            }
        }


        /// <summary>
        /// Rejects separators, buttons not yet placed, and buttons whose own enabled flag is off.
        /// Otherwise it tests the point against the stored bounds.
        /// </summary>
        internal bool HitTest(Point pnt)
        {
            if (Separator)
                return false;
            if (m_bounds == Rectangle.Empty)
                return false;
            if (!m_enabled)
                return false;
            return m_bounds.Contains(pnt);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the generated gray bitmap is released. Setting the field to null means a second
        /// Dispose call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_disabledbuttonimg != null)
                    m_disabledbuttonimg.Dispose();
                m_disabledbuttonimg = null;
            }

        }

    }
}
