/*
 * Turns a WinForms ListBox into an owner-drawn list of ClickListItem objects. Install sets the
 * draw mode and hooks the mouse, key, draw and selection events, and each handler casts items to
 * ClickListItem and forwards drawing, hit tests and clicks to them. Add marks an item as owned
 * through ParentHandler, and the Remove methods clear that mark. After an item acts, the code
 * redraws its bounds and calls Update to recompute the horizontal scroll extent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using WDBUIHlps.UI.Helpers;

namespace ZaldeRia.Controls {
	internal class ClickListHandler {
		private ListBox m_lb;
		/// <summary>
		/// Last point seen by lb_MouseMove, so repeated move events at the same point skip hit
		/// testing.
		/// </summary>
		private Point m_lastmousepos = new Point(0, 0);
		/// <summary>
		/// Index of the last selectable item chosen, or -1 before any; lb_SelectedIndexChanged
		/// compares against it to tell which way the selection moved.
		/// </summary>
		private int m_lastselectedindex = -1;

		public ClickListHandler() { }

		public ClickListHandler(ListBox lb) {
			Install(lb, true);
		}

		/// <summary>
		/// Every other member reads m_lb, so Install must run first; the parameterless constructor
		/// leaves it null.
		/// </summary>
		public void Install(ListBox lb, bool bfixed) {
			m_lb = lb;
			if (bfixed) {
				m_lb.DrawMode = DrawMode.OwnerDrawFixed;
				m_lb.IntegralHeight = true;
				m_lb.ItemHeight = ClickListItem.FixedHeight;
			} else {
				m_lb.DrawMode = DrawMode.OwnerDrawVariable;
			}
			m_lb.MouseDown += new MouseEventHandler(this.lb_MouseDown);
			// MeasureItem is wired only in variable mode; in fixed mode every row uses
			// ClickListItem.FixedHeight.
			if (!bfixed) {
				m_lb.MeasureItem += new MeasureItemEventHandler(this.lb_MeasureItem);
			}
			m_lb.MouseMove += new MouseEventHandler(this.lb_MouseMove);
			m_lb.DrawItem += new DrawItemEventHandler(this.lb_DrawItem);
			m_lb.SelectedIndexChanged += new EventHandler(this.lb_SelectedIndexChanged);
			m_lb.KeyDown += new KeyEventHandler(this.lb_KeyDown);
		}

		private void lb_KeyDown(object sender, KeyEventArgs e) {
			bool bhandled = false;

			ClickListItem cli = (ClickListItem)m_lb.SelectedItem;
			if (cli == null)
				return;

			// Space prefers checkbox, then image, then link, while Return tries the link first; a
			// key matching none leaves e.Handled false so the ListBox handles it normally.
			if (e.KeyCode == Keys.Space) {
				bhandled = true;
				if (cli.IsFlagSet(ClickListItemFlags.CheckBox)) {
					cli.OnCheckBoxClick(false);
				} else if (cli.WantImageClicks) {
					cli.OnImageClick(false);
				} else if (cli.HasLink) {
					cli.ShowProperties(false);
				} else {
					bhandled = false;
				}
			} else if (e.KeyCode == Keys.Return) {
				bhandled = true;
				if (cli.HasLink) {
					cli.ShowProperties(false);
				} else if (cli.IsFlagSet(ClickListItemFlags.CheckBox)) {
					cli.OnCheckBoxClick(false);
				} else if (cli.WantImageClicks) {
					cli.OnImageClick(false);
				} else {
					bhandled = false;
				}
			}

			if (bhandled) {
				e.Handled = true;
				// Redraws only this item, then refreshes the scroll extent because the action may
				// have changed its width.
				m_lb.Invalidate(cli.FullBounds);
				this.Update();
			}
		}

		/// <summary>
		/// Uses a Graphics from the list to recompute every item's text format, so widths are
		/// current before Update reads them.
		/// </summary>
		public void ForceUpdate() {
			Graphics gfx = m_lb.CreateGraphics();
			foreach (ClickListItem cli in m_lb.Items) {
				cli.CalculateTextFormat(gfx, true);
			}
			this.Update();
		}

		/// <summary>
		/// The widest item decides: widths 120, 340 and 90 in a 300-pixel client area turn the
		/// scrollbar on with extent 340; at 300 or less it is turned off.
		/// </summary>
		public void Update() {
			int xmax = 0;
			int xs;
			foreach (ClickListItem cli in m_lb.Items) {
				xs = cli.GetWidth();
				if (xs > xmax) xmax = xs;
			}

			if (xmax > m_lb.ClientRectangle.Width) {
				m_lb.HorizontalScrollbar = true;
				m_lb.HorizontalExtent = xmax;
			} else {
				m_lb.HorizontalScrollbar = false;
			}
		}

		private void lb_DrawItem(object sender, DrawItemEventArgs e) {
			// An index of -1 means there is no item to draw, for example when the list is empty.
			if (e.Index < 0) return;
			ClickListItem cli = (ClickListItem)m_lb.Items[e.Index];
			cli.Draw(e.Graphics, e.Bounds, (e.State & DrawItemState.Selected) == DrawItemState.Selected);
		}

		private void lb_MouseMove(object sender, MouseEventArgs e) {
			if (e.X == m_lastmousepos.X && e.Y == m_lastmousepos.Y) return;
			m_lastmousepos.X = e.X;
			m_lastmousepos.Y = e.Y;

			int index = m_lb.IndexFromPoint(e.X, e.Y);
			if (index >= 0) {
				ClickListItem cli = (ClickListItem)m_lb.Items[index];
				// The row's current top is passed to the item before HitTestLink and HitTestImage,
				// which receive raw list coordinates.
				cli.UpdateItemVerticalPosition(m_lb.GetItemRectangle(index).Y);
				if (cli.HitTestLink(e.X, e.Y)) {
					m_lb.Cursor = Cursors.Hand;
					return;
				} else if (cli.HitTestImage(e.X, e.Y)) {
					m_lb.Cursor = Cursors.Hand;
					return;
				}
			}
			// Reached over plain item areas and over empty space below the last row.
			m_lb.Cursor = Cursors.Default;
		}

		private void lb_MeasureItem(object sender, MeasureItemEventArgs e) {
			ClickListItem cli = (ClickListItem)m_lb.Items[e.Index];
			e.ItemHeight = cli.MeasureHeight(e.Graphics);
		}

		private void lb_MouseDown(object sender, MouseEventArgs e) {
			// Only the left and right buttons act, and bright tells the item which one was used.
			// Link beats image, which beats checkbox; a click on none of them returns without
			// redrawing.
			if ((e.Button & (MouseButtons.Left | MouseButtons.Right)) == 0) return;
			bool bright = (e.Button & MouseButtons.Right) == MouseButtons.Right;

			int index = m_lb.IndexFromPoint(e.X, e.Y);
			if (index >= 0) {
				ClickListItem cli = (ClickListItem)m_lb.Items[index];
				cli.UpdateItemVerticalPosition(m_lb.GetItemRectangle(index).Y);
				if (cli.HitTestLink(e.X, e.Y)) {
					cli.ShowProperties(bright);
				} else if (cli.HitTestImage(e.X, e.Y)) {
					cli.OnImageClick(bright);
				} else if (cli.HitTestCheckBox(e.X, e.Y)) {
					cli.OnCheckBoxClick(bright);
				} else {
					return;
				}
				m_lb.Invalidate(cli.FullBounds);
				this.Update();
			}
		}

		private void lb_SelectedIndexChanged(object sender, EventArgs e) {
			ClickListItem cli = (ClickListItem)m_lb.SelectedItem;
			if (cli == null) return;
			int index = m_lb.SelectedIndex;
			// A non-selectable item was picked, so the code searches onward from it in the
			// direction of travel for the next selectable one. With the last selection at 2 and a
			// move down to an unselectable 3, selection jumps to 4 if that item is selectable.
			if (!cli.Selectable) {
				if (m_lastselectedindex != -1) {
					if (m_lastselectedindex < index) {
						for (; index < m_lb.Items.Count; ++index) {
							if (((ClickListItem)m_lb.Items[index]).Selectable) {
								m_lastselectedindex = index;
								m_lb.SelectedIndex = index;
								return;
							}
						}
					} else if (m_lastselectedindex > index) {
						for (; index >= 0; --index) {
							if (((ClickListItem)m_lb.Items[index]).Selectable) {
								m_lastselectedindex = index;
								m_lb.SelectedIndex = index;
								return;
							}
						}
					}
					m_lb.SelectedIndex = m_lastselectedindex;
				} else {
					// With no earlier selection, the first selectable item is taken; if there is
					// none, the unselectable item stays selected.
					index = 0;
					for (; index < m_lb.Items.Count; ++index) {
						if (((ClickListItem)m_lb.Items[index]).Selectable) {
							m_lastselectedindex = index;
							m_lb.SelectedIndex = index;
							return;
						}
					}
				}
				return;
			}
			m_lastselectedindex = m_lb.SelectedIndex;
		}

		/// <summary>
		/// When a radio-type item becomes checked, every other checked radio item with the same
		/// RadioGroup is unchecked and redrawn. Unchecking an item changes nothing else.
		/// </summary>
		public void OnCheckedChangeHandler(ClickListItem cli) {
			if (cli.IsFlagSet(ClickListItemFlags.RadioType) && cli.Checked) {
				foreach (ClickListItem li in m_lb.Items) {
					if (li != cli && li.IsFlagSet(ClickListItemFlags.RadioType) && li.RadioGroup == cli.RadioGroup && li.Checked) {
						li.Checked = false;
						m_lb.Invalidate(li.FullBounds);
					}
				}
			}
		}

		/// <summary>
		/// ParentHandler marks ownership, so an item may sit in only one handler's list; a
		/// duplicate or an item owned elsewhere raises ApplicationException.
		/// </summary>
		public void Add(ClickListItem cli) {
			if (m_lb.Items.Contains(cli)) {
				throw new ApplicationException("Item already contained in same list.");
			}
			if (cli.ParentHandler != null) {
				throw new ApplicationException("Item can only be added in one list at a time.");
			}
			cli.ParentHandler = this;
			m_lb.Items.Add(cli);
		}

		/// <summary>
		/// Opens the properties once if CLID is not yet Initialized, then returns whether it is
		/// initialized. Throws if another handler owns the item.
		/// </summary>
		public bool Setup(ClickListItem cli) {
			if (cli.ParentHandler != this) {
				throw new ApplicationException("Item is not child of handler.");
			}
			if (!cli.CLID.Initialized) {
				cli.ShowProperties(false);
				m_lb.Invalidate(cli.FullBounds);
				this.Update();
			}
			if (!cli.CLID.Initialized) return false;
			return true;
		}

		public bool CheckAndSetup(ClickListItem cli) {
			if (cli.ParentHandler != this) {
				throw new ApplicationException("Item is not child of handler.");
			}
			bool bfirst = true;
			// Keeps asking until the item is initialized or the user declines; after the first
			// round the question says "still not set up".
			while (!cli.CLID.Initialized) {
				if (!MsgBoxHlps.MsgBoxQuestion(string.Format(
					"Item '{0}' is {1}not set up. Do you want to set it up now?",
					cli.ToString(), bfirst ? "" : "still "
				))) {
					return false;
				}
				bfirst = false;
				cli.ShowProperties(false);
				m_lb.Invalidate(cli.FullBounds);
				this.Update();
			}
			if (!cli.CLID.Initialized) {
				if (!MsgBoxHlps.MsgBoxQuestion(string.Format(
					"You did not set up item '{0}'", cli.ToString()
				))) {
					return false;
				}
			}
			return true;
		}

		public void Remove(ClickListItem cli) {
			if (!m_lb.Items.Contains(cli)) {
				throw new ApplicationException("Item not in this list.");
			}
			// Clearing ownership lets the item be added to a list again.
			cli.ParentHandler = null;
			m_lb.Items.Remove(cli);
		}

		public void Remove(int index) {
			if (index < 0 || index >= m_lb.Items.Count) {
				throw new ArgumentOutOfRangeException("Specified index is not in range.");
			}
			ClickListItem cli = (ClickListItem)m_lb.Items[index];
			cli.ParentHandler = null;
			m_lb.Items.RemoveAt(index);
		}

		public void RemoveAll() {
			foreach (ClickListItem cli in m_lb.Items) {
				cli.ParentHandler = null;
			}
			m_lb.Items.Clear();
		}

		/// <summary>
		/// Joins item texts with CRLF, indenting each by one space per three units of Indentation,
		/// so 7 gives 2 spaces.
		/// </summary>
		public override string ToString() {
			if (m_lb.Items.Count <= 0) {
				return string.Empty;
			}
			StringBuilder sb = new StringBuilder();;
			foreach (ClickListItem cli in m_lb.Items) {
				if (sb.Length > 0) {
					sb.Append("\r\n");
				}

				if (cli.Indentation > 0) {
					for (int i = 0; i < cli.Indentation / 3; i++) {
						sb.Append(' ');
					}
				}
				sb.Append(cli.ToString());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Same layout as ToString(), but each line over linetruncate is cut to linetruncate - 3
		/// characters plus "...". With 10, "abcdefghijkl" becomes "abcdefg...".
		/// </summary>
		public string ToString(int linetruncate, int maxtruncate) {
			// A minimum of 4 keeps at least one real character before the ellipsis.
			if (linetruncate < 4) {
				throw new ArgumentException("Line truncate value too small", "linetruncate");
			}
			if (maxtruncate < linetruncate) {
				throw new ArgumentException("Max truncate value too small", "maxtruncate");
			}
			if (m_lb.Items.Count <= 0) {
				return string.Empty;
			}
			StringBuilder sb = new StringBuilder();
			string tmp;
			foreach (ClickListItem cli in m_lb.Items) {
				if (sb.Length > 0) {
					sb.Append("\r\n");
				}
				if (cli.Indentation > 0) {
					for (int i = 0; i < cli.Indentation / 3; i++) {
						sb.Append(' ');
					}
				}
				tmp = cli.ToString();
				if (tmp.Length > linetruncate) {
					sb.Append(tmp.Substring(0, linetruncate - 3));
					sb.Append("...");
				} else {
					sb.Append(tmp);
				}
				// Stops adding items once the text exceeds maxtruncate.
				if (sb.Length > maxtruncate) {
					break;
				}
			}
			// With maxtruncate 20 and 26 characters built, 17 are kept and "..." is added, giving
			// exactly 20.
			if (sb.Length > maxtruncate) {
				sb.Length = maxtruncate - 3;
				sb.Append("...");
			}
			return sb.ToString();
		}
	}
}
