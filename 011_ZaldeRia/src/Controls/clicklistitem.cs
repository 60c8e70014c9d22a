/*
 * Draws one row of a click list into a private back-buffer bitmap and copies that bitmap onto the
 * caller's Graphics, repainting the bitmap only when state has been marked modified. Row text
 * comes from ClickListItemData as three parts, and the middle part is drawn underlined as the
 * link. CalculateTextFormat turns the part lengths into character ranges, and CalculateAndCache
 * measures one rectangle per part; drawing and the hit tests both reuse these rectangles. Two
 * dirty flags drive the work: CLID.Modified triggers a new text layout, and m_modified triggers a
 * repaint. The hit tests rely on bounds and m_xmargin cached by the last Draw call.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace ZaldeRia.Controls
{
	internal class ClickListItem : IDisposable
	{
		// My CLIDs (forever!)
		private ClickListItemData m_clid;

		// Fonts for standard and underlined text
		private Font m_tfnt;
		/// <summary>
		/// Used only for text part 1 and for row height in MeasureHeight.
		/// </summary>
		private Font m_ufnt;

		// Bitmaps visible to this object
		private Bitmap m_image;
		/// <summary>
		/// Read only through Checked, which reports false whenever the CheckBox flag is clear.
		/// </summary>
		private bool m_checked;
		private Bitmap m_backbuffer;

		// Selection state
		private bool m_selected;

		// Indentation
		private int m_indent;
		/// <summary>
		/// The visible-clip X of the Graphics from the last Draw; hit tests add it to the incoming
		/// x.
		/// </summary>
		private int m_xmargin;
		private ClickListItemFlags m_flags;
		private ClickListHandler m_parenthandler;
		private int m_radiogroup;

		// Quick access cached rectangles
		private Rectangle m_fullbounds = new Rectangle(0,0,1000,32);
		/// <summary>
		/// After Draw this is the row inset 4 pixels on each side, with Y made relative to the row
		/// (always 0).
		/// </summary>
		private Rectangle m_bounds = new Rectangle(0,0,1000,32);

		// Quick access to text positions
		private Rectangle[] m_textbounds = new Rectangle[3];
		/// <summary>
		/// One entry per text part, in the order of TrimTextParts.
		/// </summary>
		private CharacterRange[] m_charranges = new CharacterRange[3];
		private StringFormat m_sf = new StringFormat(StringFormat.GenericDefault);

		// On-the-fly flags
		private bool m_modified = true;
		private bool m_summarymode;
		/// <summary>
		/// Shared scratch array: TrimTextParts and, in summary mode, TextParts return this same
		/// array, so the values in a returned array change on the next call.
		/// </summary>
		private string[] m_textparts = new string[3];
		private string m_summaryprefix = string.Empty;

		// Constructors
		public ClickListItem(ClickListItemData clid)
		{
			m_clid = clid;
			// Forces the first CalculateTextFormat to build the character ranges.
			CLID.Modified = true;
			ResetFont();
		}
		public ClickListItem(ClickListItemData clid, ClickListItemFlags clif)
		{
			m_clid = clid;
			CLID.Modified = true;
			// Flags are set before ResetFont so that BoldText picks the bold fonts.
			m_flags = clif;
			ResetFont();
		}
		public ClickListItem(ClickListItemData clid, ClickListItemFlags clif, Bitmap bmp)
		{
			m_clid = clid;
			CLID.Modified = true;
			m_flags = clif;
			ResetFont();
			// Img stores a copy of bmp, not bmp itself.
			Img = bmp;
		}
		public ClickListItem(ClickListItemData clid, ClickListItemFlags clif, int iradiogroup)
		{
			m_clid = clid;
			CLID.Modified = true;
			m_flags = clif;
			ResetFont();
			RadioGroup = iradiogroup;
		}

		// Called by handler when position changes, must do nothing but update internal structures
		public virtual void UpdateItemVerticalPosition(int y)
		{
			// Only Y changes here; the next Draw replaces both cached rectangles with the passed
			// bounds.
			m_fullbounds.Y = y;
		}

		// Called by handler when it's ready to draw
		public virtual void Draw(Graphics g, Rectangle bounds, bool bselected)
		{
			// Did the width/height rectangle change?  Change buffer size accordingly
			if(m_backbuffer == null || m_fullbounds.Width!=bounds.Width || m_fullbounds.Height!=bounds.Height)
			{
				if(m_backbuffer != null)
				{
					m_backbuffer.Dispose();
					m_backbuffer = null;
				}
				m_backbuffer = new Bitmap(bounds.Width,bounds.Height,g);
				m_modified = true;
			}

			m_fullbounds = bounds;
			m_bounds = bounds;
			m_bounds.Inflate(-4,0);
			// Example: bounds (0,40,300,20) gives m_bounds (4,0,292,20), in the buffer's own
			// coordinates.
			m_bounds.Y -= m_fullbounds.Y;

			if(m_backbuffer == null) return;

			// Check for modification of our elements and recalculate if necessary
			CalculateTextFormat();

			// What's the X offset of our buffer on the containing *real* graphic?
			m_xmargin = (int)g.VisibleClipBounds.X;

			// Toggle selection highlights the item
			if(bselected != m_selected)
			{
				m_selected = bselected;
				m_modified = true;
			}

			// Redraw item if modified
			if(m_modified)
			{
				using(Graphics b = Graphics.FromImage(m_backbuffer))
				{
					CalculateAndCache(b);
					DrawToBackBuffer(b);
				}
				m_modified = false;
			}

			// Copy to front buffer
			g.DrawImageUnscaled(m_backbuffer,m_fullbounds.X,m_fullbounds.Y);
		}

		// Draw to our internal buffer
		private void DrawToBackBuffer(Graphics g)
		{
			g.TextRenderingHint = TextRenderingHint.SystemDefault;
			g.CompositingMode = CompositingMode.SourceOver;
			g.CompositingQuality = CompositingQuality.HighQuality;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.PixelOffsetMode = PixelOffsetMode.HighQuality;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			// Draw background
			Rectangle r, br = m_bounds;
			if(m_selected)
			{
				// The highlight starts after the indent, checkbox and image. It is narrowed to the
				// text width plus 6 when that is smaller: parts 40, 60 and 0 pixels wide give 106.
				br.Y++;
				br.Height -= 2;
				br.X += Indentation + CheckBoxWidth + ImageWidth + 1;
				br.Width -= Indentation + CheckBoxWidth + ImageWidth + 1;

				int iwid = 0;
				for(int num = 0;num < TrimTextParts.Length;num++)
					if(TrimTextParts[num]!=string.Empty)
						iwid += m_textbounds[num].Width;
				if(iwid>0)
				{
					iwid += 6;
					if(iwid<br.Width)
						br.Width = iwid;
				}
			}
			// Clears the whole buffer so pixels from the previous paint never show through.
			g.FillRectangle(SystemBrushes.Window,0,0,m_backbuffer.Width,m_backbuffer.Height);

			// Full row selection
			if(m_selected && this.IsFlagSet(ClickListItemFlags.FullRowSelect))
			{
				r = br;
				g.FillRectangle(SystemBrushes.Highlight,r);
			}

			// Separator
			if(this.IsFlagSet(ClickListItemFlags.Separator))
			{
				r = new Rectangle(m_bounds.Left,m_bounds.Bottom-1,m_bounds.Width,1);
				LinearGradientBrush b = new LinearGradientBrush(r,SystemColors.ControlDark,SystemColors.Window,LinearGradientMode.Horizontal);
				g.FillRectangle(b,r);
			}

			// Draw check box / radio symbol
			if(this.IsFlagSet(ClickListItemFlags.CheckBox))
			{
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;
				g.SmoothingMode = SmoothingMode.AntiAlias;
				// Every mark is drawn as concentric shapes in a 16x16 box. The box shrinks to 14,
				// then 12 (dark ring), 10 (face) and 6 (the check mark).
				r = new Rectangle(m_bounds.Left + m_indent + 1,m_bounds.Top + 1,16,16);
				if(m_selected)
				{
					if(this.IsFlagSet(ClickListItemFlags.RadioType))
						g.FillEllipse(SystemBrushes.Highlight,r);
					else
						g.FillRectangle(SystemBrushes.Highlight,r);
				}
				r.Inflate(-1,-1);
				if(this.IsFlagSet(ClickListItemFlags.RadioType))
				{
					r.Inflate(-1,-1);
					g.FillEllipse(SystemBrushes.ControlDark,r);
					r.Inflate(-1,-1);
					g.FillEllipse(SystemBrushes.Control,r);
					r.Inflate(-2,-2);
					if(this.Checked)
						g.FillEllipse(SystemBrushes.ControlText,r);
				}
				else
				{
					r.Inflate(-1,-1);
					g.FillRectangle(SystemBrushes.ControlDark,r);
					r.Inflate(-1,-1);
					g.FillRectangle(SystemBrushes.Control,r);
					r.Inflate(-2,-2);
					if(this.Checked)
						g.FillRectangle(SystemBrushes.ControlText,r);
				}
			}

			// Draw image
			if(m_image != null)
				g.DrawImage(m_image,m_bounds.Left+CheckBoxWidth+m_indent+1,m_bounds.Top+1,ImageWidth,16);

			// Fake link highlight
			if(m_selected && !this.IsFlagSet(ClickListItemFlags.FullRowSelect) && this.HasLink)
			{
				g.PixelOffsetMode = PixelOffsetMode.Default;
				g.SmoothingMode = SmoothingMode.Default;

				// With the link selected but no full-row highlight, a dotted 50% hatch rectangle
				// frames the link part.
				r = m_textbounds[1];
				r.Inflate(2,1);
				r.Width -= 1;
				r.Height -= 1;

				HatchBrush hb = new HatchBrush(HatchStyle.Percent50,SystemColors.WindowText,Color.FromArgb(0,0,0,0));
				Pen p = new Pen(hb,1);

				g.DrawRectangle(p,r);
			}

			// Draw text
			if(this.FullText == string.Empty) return;
			// Every part is drawn from one origin, the first non-empty part's rectangle. The full
			// string is drawn each time, and the per-part clip shows only that part, so part 1 can
			// take its own font and colour.
			r = m_textbounds[0];
			for(int i=0;i<TrimTextParts.Length;i++)
			{
				if(TrimTextParts[i] != string.Empty)
				{
					r = m_textbounds[i];
					r.Width = 1000;
					break;
				}
			}
			Region ro = g.Clip;
			for(int i=0;i<TrimTextParts.Length;i++)
			{
				// Stops when a measured part starts left of the one before it, or starts past the
				// right edge.
				if((i>0 && m_textbounds[i].Left < m_textbounds[i-1].Left) || m_textbounds[i].Left > m_bounds.Right) break;
				if(TrimTextParts[i] != string.Empty)
				{
					g.Clip = new Region(m_textbounds[i]);
					Font f = (i==1) ? m_ufnt : m_tfnt;
					Brush normal = SystemBrushes.WindowText;

					if(m_selected && this.IsFlagSet(ClickListItemFlags.FullRowSelect))
						normal = SystemBrushes.HighlightText;
					else if(i==1)
						normal = SystemBrushes.HotTrack;

					g.DrawString(TrimFullText,f,normal,r.Left-2,r.Top+r.Height/2,m_sf);
				}
			}
			// Restores the clip so later drawing on this Graphics is not confined to the last
			// part.
			g.Clip = ro;
		}

		// Virtual routines
		public virtual int MeasureHeight(Graphics g)
		{
			int iheight = 0;
			// Example: an underline font 15 high gives 19. A 24-pixel image raises it to 26, and a
			// separator adds 3 for 29.
			if(FullText != string.Empty) iheight = (int)(m_ufnt.GetHeight() + 4);
			if(m_image != null && m_image.Height > iheight) iheight = m_image.Height + 2;
			if(IsFlagSet(ClickListItemFlags.Separator)) iheight += 3;
			return iheight;
		}
		public static int FixedHeight
		{
			get
			{
				// At least 16, the checkbox and image size, plus 2.
				return Math.Max((int)ClickListGlobals.RegularUnderline.GetHeight(),16) + 2;
			}
		}
		public virtual int GetWidth()
		{
			if(this.FullText == string.Empty) return m_fullbounds.Width;
			CalculateTextFormat();
			// Sum of measured part widths plus 10 pixels of margin, the indent, the image and the
			// checkbox widths.
			return m_textbounds[0].Width + m_textbounds[1].Width + m_textbounds[2].Width + 10 + m_indent + ImageWidth + CheckBoxWidth;
		}
		public virtual bool HitTestLink(int x,int y)
		{
			if(m_clid.LinkText == string.Empty) return false;
			if(IsFlagSet(ClickListItemFlags.NoLinkClick)) return false;
			// Text rectangles have row-relative Y, so the row's Y is added to bring them into the
			// caller's coordinates.
			Rectangle r = m_textbounds[1];
			r.Y += m_fullbounds.Y;
			return (r.Contains(x+m_xmargin,y));
		}
		public virtual bool HitTestImage(int x,int y)
		{
			if(m_image == null) return false;
			if(!this.WantImageClicks) return false;
			// The image hit area is where the image is drawn: after the checkbox, scaled to 16 high.
			Rectangle r = new Rectangle(m_bounds.Left + CheckBoxWidth + m_indent + 1,m_bounds.Top + 1,ImageWidth,16);
			r.Y += m_fullbounds.Y;
			return (r.Contains(x+m_xmargin,y));
		}
		public virtual bool HitTestCheckBox(int x,int y)
		{
			if(!IsFlagSet(ClickListItemFlags.CheckBox)) return false;
			// One pixel inside the 16x16 box drawn for the checkbox.
			Rectangle r = new Rectangle(m_bounds.Left + m_indent + 2,m_bounds.Top + 2,14,14);
			r.Y += m_fullbounds.Y;
			return (r.Contains(x+m_xmargin,y));
		}

		// Shows associated properties
		public virtual void ShowProperties(bool bcontext)
		{
			m_clid.ShowProperties(bcontext);
			// Once the data reports itself initialized, a checkbox item becomes checked.
			if(m_clid.Initialized && IsFlagSet(ClickListItemFlags.CheckBox))
				this.Checked = true;
		}

		// Handlers called when they click on the image or checkbox
		public virtual void OnImageClick(bool bcontext)
		{
			m_clid.OnImageClick(bcontext);
		}
		public virtual void OnCheckBoxClick(bool bcontext)
		{
			// Toggles first, so the handler notification from Checked comes before the data
			// object's click handler.
			ToggleCheckState();
			m_clid.OnCheckBoxClick(bcontext);
		}

		// Routines that calculate and cache positions and format
		private void CalculateAndCache(Graphics g)
		{
			if(this.FullText == string.Empty) return;
			if(g==null && m_backbuffer==null) return;
			// With no wrapping and the width padded by 1000, a part is never cut off by the row
			// edge while it is measured.
			m_sf.FormatFlags = StringFormatFlags.NoWrap;
			m_sf.HotkeyPrefix = HotkeyPrefix.None;
			m_sf.Trimming = StringTrimming.None;
			m_sf.Alignment = StringAlignment.Near;
			m_sf.LineAlignment = StringAlignment.Center;

			Rectangle r = m_bounds;
			r.X += this.ImageWidth + m_indent + CheckBoxWidth;
			r.Width += 1000;
			// Without a Graphics the back buffer is used. If there is neither, the earlier
			// rectangles stay as they were, and so they do for empty text.
			if(g == null)
			{
				using(Graphics b = Graphics.FromImage(m_backbuffer))
				{
					// Returns one region per character range set on m_sf, so there are three
					// rectangles.
					Region[] ar = b.MeasureCharacterRanges(this.TrimFullText,m_tfnt,r,m_sf);
					for(int i=0;i<ar.Length;i++)
						m_textbounds[i] = Rectangle.Round(ar[i].GetBounds(b));
				}
			}
			else
			{
				Region[] ar = g.MeasureCharacterRanges(this.TrimFullText,m_tfnt,r,m_sf);
				for(int i=0;i<ar.Length;i++)
					m_textbounds[i] = Rectangle.Round(ar[i].GetBounds(g));
			}
		}
		private void CalculateTextFormat()
		{
			CalculateTextFormat(null,false);
		}
		internal void CalculateTextFormat(Graphics g,bool bforcecalc)
		{
			// Unless forced, layout is redone only when the data is marked modified; the flag is
			// cleared here. Example: parts "See ", "docs" and " now" give ranges (0,4), (4,4) and
			// (8,4).
			if(!bforcecalc)
			{
				if(!m_clid.Modified) return;
				m_clid.Modified = false;
			}
			int cpos = 0;
			for(int i=0;i<TrimTextParts.Length;i++)
			{
				int clen = TrimTextParts[i].Length;
				m_charranges[i] = new CharacterRange(cpos,clen);
				cpos += clen;
			}
			m_sf.SetMeasurableCharacterRanges(m_charranges);
			// New layout means the buffer must be repainted.
			m_modified = true;
			CalculateAndCache(g);
		}

		// Retrieves full text with our modified parts
		public string TrimFullText
		{
			get
			{
				return string.Join(string.Empty,TrimTextParts);
			}
		}

		// Retrieves blended text from this and clid
		public string FullText
		{
			get
			{
				return string.Join(string.Empty,TextParts);
			}
		}

		// Abuse ToString to get the full text
		public override string ToString()
		{
			return this.FullText;
		}

		// Quickly resets the font according to flags
		private void ResetFont()
		{
			if(this.IsFlagSet(ClickListItemFlags.BoldText))
			{
				// The fonts are shared globals; this item only refers to them and does not dispose
				// them.
				m_tfnt = ClickListGlobals.Bold;
				m_ufnt = ClickListGlobals.BoldUnderline;
			}
			else
			{
				m_tfnt = ClickListGlobals.Regular;
				m_ufnt = ClickListGlobals.RegularUnderline;
			}
			m_modified = true;
		}

		// Managed properties
		protected Bitmap Img
		{
			get
			{
				return m_image;
			}
			set
			{
				if(m_image != null)
				{
					m_image.Dispose();
					m_image = null;
				}
				// Stores a copy, so the caller keeps ownership of its bitmap while this item
				// disposes its own copy.
				if(value != null) m_image = new Bitmap(value);
				m_modified = true;
			}
		}
		protected int ImageWidth
		{
			get
			{
				if(m_image == null) return 0;
				// Width scaled for a 16-pixel height, plus 2: a 32x32 image gives 18. A
				// zero-height image uses its raw width.
				return (m_image.Height > 0 ? (m_image.Width*16/m_image.Height) : m_image.Width) + 2;
			}
		}
		public bool HasLink
		{
			get
			{
				return m_clid.LinkText != string.Empty;
			}
		}
		protected int CheckBoxWidth
		{
			get
			{
				if(!IsFlagSet(ClickListItemFlags.CheckBox)) return 0;
				return 18;
			}
		}
		protected void ToggleCheckState()
		{
			if(!IsFlagSet(ClickListItemFlags.CheckBox)) return;
			// A checked radio item stays checked when clicked.
			if(IsFlagSet(ClickListItemFlags.RadioType) && this.Checked) return;
			this.Checked = !this.Checked;
		}
		public bool Checked
		{
			get
			{
				if(!IsFlagSet(ClickListItemFlags.CheckBox)) return false;
				return m_checked;
			}
			set
			{
				// The parent handler is notified on every set, even when the value does not
				// change.
				if(!IsFlagSet(ClickListItemFlags.CheckBox)) return;
				m_checked = value;
				m_modified = true;
				if(this.ParentHandler != null)
					this.ParentHandler.OnCheckedChangeHandler(this);
			}
		}
		public bool WantImageClicks
		{
			get
			{
				if(m_image == null) return false;
				return IsFlagSet(ClickListItemFlags.ClickableImage);
			}
		}
		public bool Selectable
		{
			get
			{
				// Rows with nothing clickable and no full-row highlight cannot be selected.
				return IsFlagSet(ClickListItemFlags.FullRowSelect) || this.HasLink || IsFlagSet(ClickListItemFlags.CheckBox) || WantImageClicks;
			}
		}
		public int Indentation
		{
			get
			{
				return m_indent;
			}
			set
			{
				m_indent = value;
			}
		}
		public Rectangle FullBounds
		{
			get
			{
				return m_fullbounds;
			}
		}
		public bool IsFlagSet(ClickListItemFlags clif)
		{
			// Every bit of clif must be set, so a combined mask is true only when all its flags
			// are on.
			return ((m_flags & clif) == clif);
		}
		public void SetFlag(ClickListItemFlags clif,bool bset)
		{
			if(bset)
				m_flags |= clif;
			else
				m_flags &= ~clif;
			m_modified = true;
		}
		public ClickListHandler ParentHandler
		{
			get
			{
				return m_parenthandler;
			}
			set
			{
				m_parenthandler = value;
			}
		}
		public int RadioGroup
		{
			get
			{
				return m_radiogroup;
			}
			set
			{
				m_radiogroup = value;
			}
		}
		public ClickListItemData CLID
		{
			get
			{
				return m_clid;
			}
		}
		public bool SummaryMode
		{
			get
			{
				return m_summarymode;
			}
			set
			{
				m_summarymode = value;
				// Prefix and summary changes alter the text, so the layout is remeasured at the
				// next Draw.
				CLID.Modified = true;
			}
		}
		public string SummaryPrefix
		{
			get
			{
				return m_summaryprefix;
			}
			set
			{
				m_summaryprefix = value;
				CLID.Modified = true;
			}
		}
		public string[] TrimTextParts
		{
			get
			{
				if(m_summarymode)
				{
					m_textparts[0] = m_summaryprefix + CLID.TextParts[0];
					m_textparts[1] = CLID.TextParts[1];
					m_textparts[2] = CLID.TextParts[2];
				}
				else
				{
					m_textparts[0] = CLID.TextParts[0];
					m_textparts[1] = CLID.TextParts[1];
					m_textparts[2] = CLID.TextParts[2];
				}
				// Only the link part is capped: a 70-character link becomes its first 64
				// characters plus "...". Measuring and drawing both use this trimmed text.
				if(m_textparts[1].Length > 64) m_textparts[1] = m_textparts[1].Substring(0,64) + "...";
				return m_textparts;
			}
		}
		public string[] TextParts
		{
			get
			{
				if(m_summarymode)
				{
					m_textparts[0] = m_summaryprefix + CLID.TextParts[0];
					m_textparts[1] = CLID.TextParts[1];
					m_textparts[2] = CLID.TextParts[2];
					return m_textparts;
				}
				// Outside summary mode the data object's own array is returned, not the scratch
				// copy.
				return CLID.TextParts;
			}
		}
		public void Dispose()
		{
			// The fonts are not disposed here because they come from ClickListGlobals.
			if(m_sf != null) m_sf.Dispose();
			if(m_image != null) m_image.Dispose();
			if(m_backbuffer != null) m_backbuffer.Dispose();
			m_sf = null;
			m_image = null;
			m_backbuffer = null;
		}
	}
}
