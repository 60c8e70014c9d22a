using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using peltatix;
using TalriTia;
using wdbnet20;
using WDBUIHlps.UI.Helpers;
using Xunit;

namespace TalriTia.Tests
{
    /// <summary>
    /// What the console tests share: an empty configuration (configv8 folders in the program
    /// folder, made for each test and removed after it), the program started as it starts
    /// (MainForm.Main) with its message boxes and splash noted and answered from a pool thread,
    /// and the helpers that work its tree, pages and dialogs and read its stores back.
    /// </summary>
    public abstract class ConsoleHarness : IDisposable
    {
        protected static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
        protected static readonly string Config = Path.Combine(Base, "configv8");
        protected readonly List<string> m_msgs = new List<string>();
        /// <summary>The button the message boxes are answered with (else OK).</summary>
        protected string m_answer;
        /// <summary>When set, m_answer once the script has run, for the closing.</summary>
        readonly string m_closeAnswer;

        protected ConsoleHarness(string answer, string closeAnswer = null)
        {
            m_answer = answer;
            m_closeAnswer = closeAnswer;
            if (Directory.Exists(Config))
                Directory.Delete(Config, true);
            Directory.CreateDirectory(Path.Combine(Config, "lists"));
        }

        public virtual void Dispose()
        {
            Directory.Delete(Config, true);
        }

        protected static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        protected static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        protected static void Call(object o, string name)
        {
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { null, EventArgs.Empty });
        }

        protected static IEnumerable<Control> All(Control c)
        {
            foreach (Control x in c.Controls)
            {
                yield return x;
                foreach (Control y in All(x)) yield return y;
            }
        }

        /// <summary>Notes the message boxes and answers them (m_answer, else OK), and the splash.</summary>
        protected virtual void Answer(object state)
        {
            Form[] forms;
            try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
            catch (InvalidOperationException) { return; }
            foreach (Form f in forms)
            {
                FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if ((fi == null && f.GetType().Name != "SplashForm") || !f.Visible || !f.IsHandleCreated)
                    continue;
                Button[] bs = f.Controls.OfType<Button>().Where(x => x.Visible).ToArray();
                Button b = bs.FirstOrDefault(x => x.Text.Replace("&", "") == m_answer)
                    ?? bs.FirstOrDefault(x => x.Text.Replace("&", "") == "OK" || x.Name == "buttonOK");
                if (b != null)
                    f.BeginInvoke((MethodInvoker)delegate
                    {
                        if (!b.Visible) return;
                        lock (m_msgs) m_msgs.Add(fi != null ? (string)fi.GetValue(f) : "splash");
                        b.PerformClick();
                    });
            }
        }

        /// <summary>Starts the program (MainForm.Main); once a page shows, runs the script, then closes.</summary>
        protected void RunConsole(Action<MainForm> script)
        {
            // the stores of an earlier run in this process are closed: open them again
            typeof(DBMan).GetField("s_awdb", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new DBEntity[19]);
            Exception err = null;
            bool done = false;
            using (System.Threading.Timer answer = new System.Threading.Timer(Answer, null, 200, 200))
            using (System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 200 })
            {
                t.Tick += delegate
                {
                    MainForm m = MainForm.Form;
                    if (done || m == null || !m.Visible || m.GetType().GetProperty("CurrentForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m) == null)
                        return;
                    done = true;
                    try { Pump(300); script(m); }
                    catch (Exception ex) { err = ex; }
                    if (m_closeAnswer != null)
                        m_answer = m_closeAnswer;
                    m.Close();
                };
                t.Start();
                AppDomain.CurrentDomain.ExecuteAssembly(typeof(MainForm).Assembly.Location);
            }
            if (err != null)
                ExceptionDispatchInfo.Capture(err).Throw();
            Assert.True(done);
        }

        /// <summary>Runs open (which shows a modal form that fits) and works that form once it shows.</summary>
        protected static void WithForm(Func<Form, bool> fits, Action open, Action<Form> act)
        {
            Exception err = null;
            using (System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 100 })
            {
                t.Tick += delegate
                {
                    Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && fits(x));
                    if (f == null) return;
                    t.Stop();
                    try { act(f); }
                    catch (Exception ex) { err = ex; }
                    if (f.Visible) f.Close();
                };
                t.Start();
                open();
            }
            if (err != null)
                ExceptionDispatchInfo.Capture(err).Throw();
        }

        /// <summary>Runs open (which shows a dialog T) and works the dialog with act once it shows.</summary>
        protected static void WithDialog<T>(Action open, Action<T> act) where T : Form
        {
            WithForm(f => f is T, open, f => act((T)f));
        }

        protected static void Dialog<T>(object owner, string handler, Action<T> act) where T : Form
        {
            WithDialog(() => Call(owner, handler), act);
        }

        /// <summary>Enters the entries in MultipleEntryForm, opened by the page's handler.</summary>
        protected static void Entries(object page, string handler, string lines)
        {
            Dialog<MultipleEntryForm>(page, handler, f =>
            {
                Field<TextBox>(f, "m_txtEntries").Text = lines;
                Field<Button>(f, "m_btnOK").PerformClick();
            });
        }

        /// <summary>Names the file in the open or save dialog that the handler shows.</summary>
        protected static void FileDialog(object owner, string handler, string path)
        {
            WithForm(f => f.GetType().Name == "DialogForm", () => Call(owner, handler), f =>
            {
                All(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open" || b.Text.Replace("&", "") == "Save").PerformClick();
            });
        }

        /// <summary>Selects the first page in the tree that fits, as a click does.</summary>
        protected static T Page<T>(MainForm m, Func<T, bool> fits = null) where T : class
        {
            TreeView tree = Field<TreeView>(m, "m_formtree");
            Stack<TreeNode> s = new Stack<TreeNode>(tree.Nodes.Cast<TreeNode>().Reverse());
            while (s.Count > 0)
            {
                TreeNode n = s.Pop();
                T p = n.Tag as T;
                if (p != null && (fits == null || fits(p)))
                {
                    tree.SelectedNode = n;
                    Pump(100);
                    return p;
                }
                foreach (TreeNode c in n.Nodes.Cast<TreeNode>().Reverse()) s.Push(c);
            }
            throw new InvalidOperationException(typeof(T).Name);
        }

        protected static UIFormWLBL List(MainForm m, UIFormWLBL.ActionTypes at, UIFormWLBL.DataTypes dt)
        {
            return Page<UIFormWLBL>(m, p => p.ActionType == at && p.DataType == dt);
        }

        protected static UIFormExceptList Except(MainForm m, ExceptFormType ft)
        {
            return Page<UIFormExceptList>(m, p => Field<ExceptFormType>(p, "m_formtype") == ft);
        }

        protected static WDBRecClass Home
        {
            get { return DBMan.MainCfg[WDBID.WDBREC_IMF_CFG_ID]; }
        }

        /// <summary>The stored records of a type, read from the file as a restart reads them.</summary>
        protected static List<WDBRecClass> Records(string file, WDBID type)
        {
            WDBFileClass f = new WDBFileClass();
            f.Initialize(Path.Combine(Config, file), WDBInitFlags.WDBINIT_DEFAULTS);
            List<WDBRecClass> l = new List<WDBRecClass>();
            try
            {
                WDBRecClass r = new WDBRecClass();
                f.ReadFirst(r, type, 0);
                for (;;)
                {
                    l.Add(r);
                    r = new WDBRecClass();
                    f.ReadNext(r, type);
                }
            }
            catch (System.Runtime.InteropServices.COMException) { }
            f.Close();
            return l;
        }
    }
}
