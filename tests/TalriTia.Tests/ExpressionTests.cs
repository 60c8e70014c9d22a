/*
 * Checks that the expression builder turns each of its four match kinds into a marked part of one
 * subject expression. It also checks that Apply stores that expression on the block-subjects list,
 * and that a second console start shows the same text and splits it back into its parts in the
 * order they were added. The first run builds and applies, and the second only reads, so the
 * second depends on the first.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TalriTia;
using Xunit;

namespace TalriTia.Tests
{
    /// <summary>
    /// The expression builder's match kinds, from the console's start across Apply and a restart
    /// (with the shared console harness).
    /// </summary>
    public class ExpressionTests : ConsoleHarness
    {
        public ExpressionTests() : base("Yes", "No")
        {
        }

        /// <summary>
        /// Fills the text box of one match kind and presses that kind's add button, both found by
        /// name, e.g. MatchOnce gives m_txtMatchOnce and m_btnAddMatchOnce.
        /// </summary>
        static void Add(ExpressionBuilderForm f, string kind, string text)
        {
            Field<TextBox>(f, "m_txt" + kind).Text = text;
            Field<Button>(f, "m_btnAdd" + kind).PerformClick();
        }

        [Fact]
        public void ExpressionPartsKeepTheirMatchKind()
        {
            // The expected text shows the marks: exact and once parts carry a prefix, the exact
            // phrase keeps its quotes, and the match-all word stands bare.
            const string expr = "::EB_EXCT::\"free money\" cheap ::EB_ONE::pills ::EB_NONE::news";
            RunConsole(delegate (MainForm m)
            {
                object sbj = List(m, UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.Subjects);
                Dialog<ExpressionBuilderForm>(sbj, "toolbtnAddExpressionClick", f =>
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
            RunConsole(delegate (MainForm m)
            {
                object sbj = List(m, UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.Subjects);
                ListView lv = Field<ListView>(sbj, "m_lvitems");
                Assert.Equal(expr, lv.Items.Cast<ListViewItem>().Single().Text);
                lv.Items[0].Selected = true;
                Dialog<ExpressionBuilderForm>(sbj, "toolbtnEditExpressionClick", f =>
                    Assert.Equal(new[] { "::EB_EXCT::\"free money\"", "cheap", "::EB_ONE::pills", "::EB_NONE::news" },
                        Field<ListBox>(f, "m_lstExpressionParts").Items.Cast<string>()));
            });
        }
    }
}
