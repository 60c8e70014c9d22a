/*
 * Item model for an XPToolBar: it holds an image, text, tooltip, toggle and enabled state and a
 * click handler, while the owning toolbar draws it. The toolbar sets m_container and m_bounds,
 * uses HitTest to find the button under a point and calls OnClickHandler on a click. Setters that
 * change appearance call back into the container to repaint, recalculating layout only when the
 * text changes. Setting Image also builds a grayed, half-transparent copy used as DisabledImage,
 * which the button frees in Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZaldeRia.Controls
{
	#region XPToolBarButton

	public class XPToolBarButton : IDisposable
	{
	
		/// <summary>
		/// Set by the owning toolbar; while null, property changes cause no repaint and Enabled
		/// depends only on m_enabled.
		/// </summary>
		internal XPToolBar m_container = null;
	
		private EventHandler m_buttonclickhandler = null;

		#region Public Members

		/// <summary>
		/// A button built with no arguments is a separator: it has no image and HitTest never
		/// reports it.
		/// </summary>
		public XPToolBarButton()
		{
			m_separator = true;
		}
		
		public XPToolBarButton(Image img)
		{
			Image = img;
		}
		
		public XPToolBarButton(Image img, string stext)
		{
			Image = img;
			m_text = stext;
		}
		
		public XPToolBarButton(Image img, string stext, EventHandler clickhandler)
		{
			Image = img;
			m_text = stext;
			m_buttonclickhandler = clickhandler;
		}
		
		/// <summary>
		/// Searches the manifest resources of the assembly containing this class for the first name
		/// ending with simageresourcename, ignoring case, so save.png matches x.Images.Save.PNG; if
		/// none matches it throws and no button is created.
		/// </summary>
		public XPToolBarButton(string simageresourcename, string stext, EventHandler clickhandler)
		{
			// try to find corresponding resource in this assembly
			foreach(string simg in System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames())
				if (simg.ToLower().EndsWith(simageresourcename.ToLower()))
				{
					Image = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(simg));
					m_text = stext;
					m_buttonclickhandler = clickhandler;
					return;
				}

			throw new Exception("Resource not found.");
		}

		#endregion

		#region Codice di Services

		private void UpdateContainer( bool bcalculatebounds )
		{
			if (m_container == null) return;

			if (bcalculatebounds) m_container.CalculateBounds();
			m_container.Invalidate();
		}

		public EventHandler ButtonClickHandler
		{
			set { m_buttonclickhandler = value; }
		}

		/// <summary>
		/// With no handler set the click is ignored entirely, so a toggle button without a handler
		/// keeps its Checked state; otherwise the state flips before the handler runs, letting it
		/// read the new value.
		/// </summary>
		internal void OnClickHandler()
		{
			if (m_buttonclickhandler == null) return;

			if (m_togglebutton) Checked = !Checked;

			m_buttonclickhandler( this, new EventArgs() );
		}

		#endregion

		#region Codice delle Properties

		public object Tag
		{
			get { return m_tag; }
			set { m_tag = value; }
		}
		object m_tag = null;

		public bool Separator
		{
			get { return m_separator; }
			set { m_separator = value; }
		}
		bool m_separator = false;

		public bool ToggleButton
		{
			get { return m_togglebutton; }
			set { m_togglebutton = value; }
		}
		bool m_togglebutton = false;

		public bool Checked
		{
			get { return m_checked; }
			set { 
				if (m_checked == value) 
					return;

				m_checked = value;
				UpdateContainer(false);

			}
		}
		bool m_checked = false;

		/// <summary>
		/// Reports false whenever the container is disabled, but the setter and HitTest use only
		/// the button's own flag.
		/// </summary>
		public bool Enabled
		{
			get 
			{ 
				if (m_container != null && !m_container.Enabled) return false;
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
		bool m_enabled = true;

		internal Image DisabledImage
		{
			get { return m_disabledbuttonimg; }
		}
		Bitmap m_disabledbuttonimg = null;

		public Image Image
		{
			get { return m_buttonimg; }
			set 
			{ 
				// The previous disabled copy is disposed before being rebuilt; the source image is
				// copied into a new Bitmap and not altered, and unlike the other setters this one
				// does not repaint the container.
				m_buttonimg = value;

				// build DisabledImage from this
				if (m_disabledbuttonimg != null) m_disabledbuttonimg.Dispose();
				m_disabledbuttonimg = new Bitmap(m_buttonimg);
				Color clr;
				int gray;
				int alpha;

				// gray out and fade by 50%
				for (int i=0;i<m_disabledbuttonimg.Height;i++)
					for (int j=0;j<m_disabledbuttonimg.Width;j++)
					{
						// Each pixel becomes gray at its brightness scaled to 0..255, with half
						// its alpha: opaque pure red (255,0,0, alpha 255) has brightness 0.5 and
						// becomes gray 127 with alpha 127.
						clr = m_disabledbuttonimg.GetPixel(j, i);
						gray = (int)(255.0f * clr.GetBrightness());
						alpha = (int)(clr.A * 0.5f); 
						m_disabledbuttonimg.SetPixel(j, i, Color.FromArgb(alpha, gray, gray, gray));
					}
			}
		}
		Image m_buttonimg = null;

		public string Text
		{
			get { return m_text; }
			set 
			{ 
				if (m_text == value) 
					return;

				m_text = value;
				UpdateContainer(true);
			}		
		}
		string m_text = string.Empty;
		
		/// <summary>
		/// Falls back to Text while no tooltip is set; assigning null restores that fallback.
		/// </summary>
		public string ToolTip
		{
			get 
			{ 
				if (m_tooltip == null) 
					return m_text;

				return m_tooltip;
			}
			set 
			{ 
				m_tooltip = value;
			}
		}
		string m_tooltip = null;
		
		/// <summary>
		/// Assigned by the toolbar during layout; Rectangle.Empty makes HitTest miss the button.
		/// </summary>
		internal Rectangle m_bounds = Rectangle.Empty;

		#endregion

		#region Codice di HitTest
		internal bool HitTest(Point pnt)
		{			
			// check if this is a separator
			if (Separator)
				return false;

			// if out of toolbar bounds ignore this
			if (m_bounds == Rectangle.Empty)
				return false;

			// check if disabled
			if (!m_enabled)
				return false;

			// test
			return m_bounds.Contains(pnt);			
		}
		#endregion	

		#region IDisposable implementation


		public void Dispose() 
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the generated disabled bitmap is released; the Image supplied by the caller is not
		/// disposed here.
		/// </summary>
		protected virtual void Dispose(bool disposing) 
		{
			if (disposing) 
			{
				if (m_disabledbuttonimg != null) m_disabledbuttonimg.Dispose();
				m_disabledbuttonimg = null;
			}
		}

		#endregion
	}

	#endregion
}
