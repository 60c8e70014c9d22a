/*
 * One bool-returning hook for forms that can be refreshed.
 */
using System.Windows.Forms;
using WDBUIHlps.Data;

namespace WDBUIHlps.UI.Helpers {
    public interface IUIRefreshForm {
        bool OnRefresh();
    }
}
