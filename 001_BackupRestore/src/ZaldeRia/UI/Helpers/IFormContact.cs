/*
 * Defines what a hosted page supplies: header title, description and image, the panel to embed,
 * its resource section, and attach, activate and deactivate hooks. The extended interface adds two
 * more no-argument hooks.
 */
using System.Windows.Forms;
using System.Drawing;
using WDBUIHlps.Data;

namespace WDBUIHlps.UI.Helpers {
    public interface IUIForm {
        string Title {
            get;
        }
        string Description {
            get;
        }
        Image LargeImage {
            get;
        }
        Control MainPanel {
            get;
        }
        IniSection Res {
            get;
        }
        void OnAttach();
        bool OnActivate();
        bool OnDeactivate();
    }

    public interface IUIFormEx : IUIForm {
        void OnActivated();
        void OnDeactivated();
    }
}
