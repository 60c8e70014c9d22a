/*
 * Names three button states: normal, pushed and hover.
 */
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Media;
using WDBUIHlps.Log;
namespace WDBUIHlps.Controls {
    public enum XPToolBarButtonStates {
        Normal,
        Pushed,
        Hover
    }
}
