using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalriTia;
using wdbnet20;
using WDBUIHlps.UI.Helpers;
using Xunit;

namespace TalriTia.Tests
{
    /// <summary>
    /// Starts the console as the program does (MainForm.Main) on an empty configuration (empty
    /// configv8 folders in the program folder) and works its tree. The splash's warnings and the
    /// message boxes are noted and answered.
    /// </summary>
    public class ConsoleTests : ConsoleHarness
    {
        public ConsoleTests() : base("No")
        {
        }

        static IEnumerable<TreeNode> Nodes(TreeNodeCollection tnc)
        {
            foreach (TreeNode n in tnc)
            {
                yield return n;
                foreach (TreeNode c in Nodes(n.Nodes))
                    yield return c;
            }
        }

        /// <summary>
        /// Answers the dialogs from a pool thread, since the splash blocks the form's thread while
        /// it waits for OK: the splash's OK, and the message box button named m_answer (or OK). Unlike
        /// the shared one, it answers every form but the main window and notes the splash's text.
        /// </summary>
        protected override void Answer(object state)
        {
            Form[] forms;
            try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
            catch (InvalidOperationException) { return; }
            foreach (Form f in forms)
            {
                if (f is MainForm || !f.Visible || !f.IsHandleCreated)
                    continue;
                Button b = f.Controls.OfType<Button>().Where(x => x.Visible).FirstOrDefault(x =>
                    x.Text.Replace("&", "") == m_answer || x.Text.Replace("&", "") == "OK" || x.Name == "buttonOK");
                if (b == null)
                    continue;
                FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                string text = fi != null ? (string)fi.GetValue(f)
                    : string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text).ToArray());
                f.BeginInvoke((MethodInvoker)delegate
                {
                    if (b.Visible)
                    {
                        lock (m_msgs) m_msgs.Add(text);
                        b.PerformClick();
                    }
                });
            }
        }

        static IUIForm Current(MainForm m)
        {
            return (IUIForm)m.GetType().GetProperty("CurrentForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m);
        }

        /// <summary>A click on a button of the main toolbar, through its handler.</summary>
        static void Click(MainForm m, string handler)
        {
            m.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m, new object[] { null, EventArgs.Empty });
            Pump(50);
        }

        static bool ApplyEnabled(MainForm m)
        {
            return Field<WDBUIHlps.Controls.XPToolBarButton>(m, "m_toolbtnApply").Enabled;
        }

        [Fact]
        public void StartShowsTheTreeOnTheLicensePageAndOpensEveryPage()
        {
            RunConsole(delegate (MainForm m)
            {
                TreeView tree = Field<TreeView>(m, "m_formtree");
                List<TreeNode> nodes = Nodes(tree.Nodes).ToList();
                Assert.Equal(47, nodes.Count);
                Assert.Equal(24, nodes.Select(n => n.Tag.GetType()).Distinct().Count());
                // the license check refuses on an empty configuration
                Assert.IsType<UIFormLicenseKey>(tree.SelectedNode.Tag);
                Assert.Contains(m_msgs, s => s.Contains("icense"));

                foreach (TreeNode n in nodes)
                {
                    tree.SelectedNode = n;
                    Pump(50);
                    Assert.Same(n.Tag, Current(m));
                    Assert.True(((IUIForm)n.Tag).MainPanel.Visible, n.Text);
                }

                Click(m, "toolbtnBackClick");
                Assert.Same(nodes[nodes.Count - 2].Tag, Current(m));
                Click(m, "toolbtnForwardClick");
                Assert.Same(nodes[nodes.Count - 1].Tag, Current(m));
                TreeNode simple = nodes.First(n => n.Tag is UIFormSCLRulesSimple);
                tree.SelectedNode = simple;
                Pump(50);
                Click(m, "toolbtnFolderUpClick");
                Assert.Same(simple.Parent.Tag, Current(m));
                Click(m, "toolbtnHomeClick");
                Assert.Same(tree.Nodes[0].Tag, Current(m));
                Field<WDBUIHlps.Controls.XPToolBarButton>(m, "m_toolbtnCategories").Checked = false;
                Click(m, "toolbtnCategoriesClick");
                Assert.False(tree.Visible);
            });
        }

        [Fact]
        public void ApplyWritesTheChangeToTheStore()
        {
            RunConsole(delegate (MainForm m)
            {
                TreeView tree = Field<TreeView>(m, "m_formtree");
                tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Tag is UIFormDetails);
                Pump(50);
                Assert.False(ApplyEnabled(m));
                Field<TextBox>(tree.SelectedNode.Tag, "m_txtComment").Text = "changed on the page";
                Assert.True(ApplyEnabled(m));
                m.Apply();
                Assert.False(ApplyEnabled(m));
                Assert.Equal("changed on the page", Stored());
                // visiting a page without an edit changes nothing
                foreach (TreeNode n in new[] {
                    Nodes(tree.Nodes).First(x => x.Tag is UIFormSCLZero),
                    Nodes(tree.Nodes).First(x => x.Tag is UIFormWLBL && ((UIFormWLBL)x.Tag).DataType == UIFormWLBL.DataTypes.Senders),
                    Nodes(tree.Nodes).First(x => x.Tag is UIFormDetails) })
                {
                    tree.SelectedNode = n;
                    Pump(50);
                }
                Assert.False(ApplyEnabled(m));
                // a change left at closing is saved when the question is answered Yes
                Field<TextBox>(tree.SelectedNode.Tag, "m_txtComment").Text = "changed again";
                m_answer = "Yes";
            });

            Assert.Contains(m_msgs, s => s.Contains("Save the changes?"));
            Assert.Equal("changed again", Stored());
        }

        static object Stored()
        {
            WDBFileClass db = new WDBFileClass();
            db.Initialize(Path.Combine(Config, "wdbimftdat.dat"), WDBInitFlags.WDBFLAG_READ);
            WDBRecClass rec = new WDBRecClass();
            db.ReadFirst(rec, WDBID.WDBREC_IMF_CFG_ID, 0);
            db.Close();
            return rec.get_PropDat(WDBID.WDBFLD_SET_STR3_ID);
        }
    }
}
