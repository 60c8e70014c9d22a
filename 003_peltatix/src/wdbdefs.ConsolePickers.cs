using System;
using System.Text;
using System.Windows.Forms;

namespace peltatix
{
    /// <summary>
    /// The console's pickers. The folder picker is the framework's folder dialog. There is no
    /// directory to pick users from here, so the user picker asks for the address in a small
    /// dialog. Both return 0 when a value was chosen, 1 when cancelled.
    /// </summary>
    public partial class wdbdefs
    {
        class Owner : IWin32Window
        {
            public IntPtr Handle { get; set; }
        }

        public static uint HrFolderPicker(ulong hwnd, string title, string start, StringBuilder sb, int cap)
        {
            using (FolderBrowserDialog d = new FolderBrowserDialog())
            {
                d.Description = title;
                d.SelectedPath = start ?? "";
                if (d.ShowDialog(new Owner { Handle = (IntPtr)(long)hwnd }) != DialogResult.OK)
                    return 1;
                Put(sb, cap, d.SelectedPath);
                return 0;
            }
        }

        public static uint HrUserPicker(ulong hwnd, string start, StringBuilder sb, int cap)
        {
            using (Form f = new Form())
            using (TextBox t = new TextBox())
            using (Button ok = new Button(), cancel = new Button())
            {
                f.Text = "Select user";
                f.FormBorderStyle = FormBorderStyle.FixedDialog;
                f.StartPosition = FormStartPosition.CenterParent;
                f.ClientSize = new System.Drawing.Size(320, 70);
                f.MinimizeBox = f.MaximizeBox = false;
                t.SetBounds(10, 10, 300, 20);
                t.Text = start ?? "";
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(154, 40, 75, 23);
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.SetBounds(235, 40, 75, 23);
                f.Controls.AddRange(new Control[] { t, ok, cancel });
                f.AcceptButton = ok;
                f.CancelButton = cancel;
                if (f.ShowDialog(new Owner { Handle = (IntPtr)(long)hwnd }) != DialogResult.OK || t.Text.Trim().Length == 0)
                    return 1;
                Put(sb, cap, t.Text.Trim());
                return 0;
            }
        }
    }
}
