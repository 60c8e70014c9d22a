using System.Collections;
using System.Windows.Forms;

namespace WDBUIHlps.UI.Helpers {
    /// <summary>
    /// Orders list view items by the text of one column, ignoring case. Column 0 is the item's
    /// own text; an item without that column sorts as empty text.
    /// </summary>
    public class ListViewItemComparer : IComparer {
        private int m_column = 0;

        public int Column {
            get { return m_column; }
            set { m_column = value; }
        }

        public int Compare(object x, object y) {
            return string.Compare(ColumnText((ListViewItem)x), ColumnText((ListViewItem)y), true);
        }

        private string ColumnText(ListViewItem lvi) {
            return m_column < lvi.SubItems.Count ? lvi.SubItems[m_column].Text : string.Empty;
        }
    }
}
