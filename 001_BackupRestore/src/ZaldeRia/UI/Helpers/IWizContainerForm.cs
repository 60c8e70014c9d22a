using System.Windows.Forms;
using WDBUIHlps.Data;

namespace WDBUIHlps.UI.Helpers {
    public interface IUIWizardContainer {
        void SetTitle(string stitle);
        /// <summary>
        /// Named values shared by every page. The wizard returns null for a name never set.
        /// </summary>
        object this[string svar] {
            get;
            set;
        }
        void EnableFinish(bool benable);
        void EnableBack(bool benable);
        void EnableNext(bool benable);
        void EnableCancel(bool benable);
        void GoFinish();
        void GoBack();
        void GoNext();
    }

    public interface IUIWizardForm : IUIFormEx {
        // The following functions return false to stop the wizard from moving to the
        // Provisionally next page.
        bool OnBack();
        bool OnNext();
        bool OnFinish();
        /// <summary>
        /// Checked on Cancel, on window close and on Finish. False keeps the wizard open.
        /// </summary>
        bool CanClose {
            get;
        }
        /// <summary>
        /// Skipped pages are passed over by Next and Back and left out of Finish validation.
        /// </summary>
        bool Skip {
            get;
        }
        void SetParent(IUIWizardContainer parent);
    }
}
