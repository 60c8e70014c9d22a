using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalriTia;
using wdbnet20;
using Xunit;

namespace TalriTia.Tests
{
    /// <summary>
    /// The expression builder's match kinds and the IP ranges of the exception lists, from the
    /// console's start across Apply and a restart (with ListPagesTests' console driver).
    /// </summary>
    public class ExpressionTests
    {
        static object Lp(object target, string name, params object[] args)
        {
            return typeof(ListPagesTests).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).Invoke(target, args);
        }

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Builder(object page, string handler, Action<ExpressionBuilderForm> act)
        {
            typeof(ListPagesTests).GetMethod("Dialog", BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(typeof(ExpressionBuilderForm)).Invoke(null, new object[] { page, handler, act });
        }

        static void Add(ExpressionBuilderForm f, string kind, string text)
        {
            Field<TextBox>(f, "m_txt" + kind).Text = text;
            Field<Button>(f, "m_btnAdd" + kind).PerformClick();
        }

        [Fact]
        public void ExpressionPartsKeepTheirMatchKind()
        {
            const string expr = "::EB_EXCT::\"free money\" cheap ::EB_ONE::pills ::EB_NONE::news";
            using (ListPagesTests lp = new ListPagesTests())
            {
                Lp(lp, "RunConsole", (Action<MainForm>)delegate (MainForm m)
                {
                    object sbj = Lp(null, "List", m, UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.Subjects);
                    Builder(sbj, "toolbtnAddExpressionClick", f =>
                    {
                        Add(f, "MatchExact", "free money");
                        Add(f, "MatchAll", "cheap");
                        Add(f, "MatchOnce", "pills");
                        Add(f, "NoMatch", "news");
                        Field<Button>(f, "m_btnOK").Focus();
                        Field<Button>(f, "m_btnOK").PerformClick();
                    });
                    m.Apply();
                });
                Lp(lp, "RunConsole", (Action<MainForm>)delegate (MainForm m)
                {
                    object sbj = Lp(null, "List", m, UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.Subjects);
                    ListView lv = Field<ListView>(sbj, "m_lvitems");
                    Assert.Equal(expr, lv.Items.Cast<ListViewItem>().Single().Text);
                    lv.Items[0].Selected = true;
                    Builder(sbj, "toolbtnEditExpressionClick", f =>
                        Assert.Equal(new[] { "::EB_EXCT::\"free money\"", "cheap", "::EB_ONE::pills", "::EB_NONE::news" },
                            Field<ListBox>(f, "m_lstExpressionParts").Items.Cast<string>()));
                });
            }
        }

        [Fact]
        public void ExceptionListsKeepRangesAsRangeComposites()
        {
            using (ListPagesTests lp = new ListPagesTests())
            {
                Lp(lp, "RunConsole", (Action<MainForm>)delegate (MainForm m)
                {
                    object bl = Lp(null, "Except", m, ExceptFormType.ExceptDNSBLIP);
                    Lp(null, "Entries", bl, "toolbtnAddClick", "10.2.0.1-10.2.0.9");
                    Assert.Equal("10.2.0.1-10.2.0.9", Field<ListView>(bl, "m_lvExcept").Items.Cast<ListViewItem>().Single().Text);
                    m.Apply();
                });
                Lp(lp, "RunConsole", (Action<MainForm>)delegate (MainForm m)
                {
                    object bl = Lp(null, "Except", m, ExceptFormType.ExceptDNSBLIP);
                    Assert.Equal("10.2.0.1 (10.2.0.9)", Field<ListView>(bl, "m_lvExcept").Items.Cast<ListViewItem>().Single().Text);
                    Assert.Equal(new object[] { (decimal)CWdbIP.IP2COMP(0x0A020001, 0x0A020009) },
                        ((IWDBCollection)DBMan.MainCfg[WDBID.WDBREC_IMF_CFG_ID].get_PropDat(WDBID.WP_EXCEPT_DNSBL_IP_LIST)).Cast<object>());
                });
            }
        }
    }
}
