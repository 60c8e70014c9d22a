/*
 * One bool-returning hook for forms that take an apply step.
 */
using System.Windows.Forms;
using WDBUIHlps.Data;

namespace WDBUIHlps.UI.Helpers {
    public interface IUIApplyForm {
        bool OnApply();
    }
}
