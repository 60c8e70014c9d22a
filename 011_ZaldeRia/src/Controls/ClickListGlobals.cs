/*
 * Holds four shared variants of one base font (regular, underlined, bold, bold underlined) that
 * SetFont builds together. Each property returns null until SetFont has run, and a later call
 * replaces all four.
 */
using System.Drawing;

namespace ZaldeRia.Controls {
	internal class ClickListGlobals {
		private static Font s_rfnt;
		private static Font s_rufnt;
		private static Font s_bfnt;
		private static Font s_bufnt;

		static ClickListGlobals() { }

		public static void SetFont(Font fnt) {
			s_rfnt = new Font(fnt, FontStyle.Regular);
			s_rufnt = new Font(fnt, FontStyle.Underline);
			s_bfnt = new Font(fnt, FontStyle.Bold);
			s_bufnt = new Font(fnt, FontStyle.Bold | FontStyle.Underline);
		}

		public static Font Regular {
			get { return s_rfnt; }
		}

		public static Font RegularUnderline {
			get { return s_rufnt; }
		}

		public static Font Bold {
			get { return s_bfnt; }
		}

		public static Font BoldUnderline {
			get { return s_bufnt; }
		}
	}
}
