/*
 * Shows a rules wizard over one record, either handed in by a COM caller or taken from a file.
 * ShowWizard wraps a native window handle as a WinForms owner and passes the record to
 * MainForm.Run. ShowWizardFile reads the first WDBID_GPREMOTEFILTERFILE record from an existing
 * file, or builds a new one. It runs the same form and, only if the user approves, writes that
 * record back to the path.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ZaldeRia.RulesWizard;
using wdbnet20;

namespace RulWizCom {
    [Guid("33546D52-7A7D-4d9f-99C1-8A2D0D3613FF")]
    public interface IRulWizCom {
        bool ShowWizard(IntPtr parentwnd, IWDBRec dbrec, bool bnewrule);
        bool ShowWizardFile(string spath);
    }

    [Guid("889CA8CA-E54A-40d8-BB99-66205E92AF6A")]
    [ClassInterface(ClassInterfaceType.None)]
    public class RulWizCom : IRulWizCom {
        public RulWizCom() {}

        public bool ShowWizard(IntPtr parentwnd, IWDBRec dbrec, bool bnewrule) {
            IWin32Window parent = 
                (parentwnd == IntPtr.Zero) ? null : new WindowWrapper(parentwnd);
            return MainForm.Run(parent, dbrec, bnewrule);
        }

        public bool ShowWizardFile(string spath) {

            // Either grab an existing db file or create one from scratch

            WDBRec dbrec;
            bool bnewrule;
            if (File.Exists(spath)) {
                dbrec = new WDBRecClass();

                WDBFileClass dbfile = new WDBFileClass();
                dbfile.Initialize(spath, WDBInitFlags.WDB_CFLAG_READ);
                dbfile.ReadFirst(dbrec, WDBID.WDBID_GPREMOTEFILTERFILE, 0);

                bnewrule = false;
            }
            else {
                dbrec = new WDBRecClass();
                dbrec.SetType(WDBID.WDBID_GPREMOTEFILTERFILE);
                // A record created from scratch starts with WDBID_FlrInvertRule set to true.
                dbrec.set_PropDat(WDBID.WDBID_FlrInvertRule, true);
                bnewrule = true;
            }

            // Prompt the user to edit it; see if they approve

            bool bok = MainForm.Run(null, dbrec, bnewrule);
            // On cancel nothing is written, so a path that did not exist is not created.
            if (!bok)
                return false;

            WDBFileClass dbfileout = new WDBFileClass();
            dbfileout.Initialize(spath, 
                WDBInitFlags.WDB_CFLAG_MODIFY | 
                WDBInitFlags.WDB_CFLAG_CREATE);
            // Deleting first lets the edited record replace the file's earlier contents instead of
            // being added beside them.
            dbfileout.DeleteAll();
            dbfileout.Append(dbrec);

            return true;
        }
    }

    [ComVisible(false)]
    public class WindowWrapper : IWin32Window {
        private IntPtr m_hwnd;
        public WindowWrapper(IntPtr handle) {
            m_hwnd = handle;
        }
        public IntPtr Handle {
            get {return m_hwnd;}
        }
    }

}
