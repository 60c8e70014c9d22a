using System.Windows.Forms;

namespace WDBUIHlps.UI.Helpers {
    /// <summary>
    /// Hosts a page's MainPanel in a container form: the page is attached once, then shown and
    /// hidden as the host moves between pages.
    /// </summary>
    public static class UIFormHelpers {
        /// <summary>
        /// The panel fills the container it is added to and stays hidden until Activate. Its
        /// controls take their texts from the page's strings before OnAttach runs, so OnAttach
        /// can still set texts of its own.
        /// </summary>
        public static void InitialAttach(IUIForm uifrm) {
            uifrm.MainPanel.Visible = false;
            uifrm.MainPanel.Dock = DockStyle.Fill;
            if (uifrm.Res != null) {
                ResourceHelpers.SetTextFromResource(uifrm.Res, uifrm.MainPanel.Controls);
            }
            uifrm.OnAttach();
        }

        /// <summary>
        /// A page whose OnActivate refuses stays hidden and the result is false.
        /// </summary>
        public static bool Activate(IUIForm uifrm) {
            if (!uifrm.OnActivate()) {
                return false;
            }
            uifrm.MainPanel.Visible = true;
            uifrm.MainPanel.BringToFront();
            if (uifrm is IUIFormEx) {
                ((IUIFormEx)uifrm).OnActivated();
            }
            return true;
        }

        /// <summary>
        /// A page whose OnDeactivate refuses stays shown and the result is false.
        /// </summary>
        public static bool Deactivate(IUIForm uifrm) {
            if (!uifrm.OnDeactivate()) {
                return false;
            }
            uifrm.MainPanel.Visible = false;
            if (uifrm is IUIFormEx) {
                ((IUIFormEx)uifrm).OnDeactivated();
            }
            return true;
        }
    }
}
