/*
 * Tests a rules wizard (MainForm) and its dialogs. Each test drives the forms through their
 * controls and items, then reads back the WDBRecClass record that Save writes. NewRule builds and
 * saves one rule, and the later tests reopen, cancel or check that same rule. AnswerBoxes closes
 * message boxes that come up while a call runs, and can hand any other modal form to a callback.
 * Tests run one at a time because they share Globals.Get and the process-wide
 * Application.OpenForms that AnswerBoxes scans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using wdbnet20;
using Xunit;
using ZaldeRia.Controls;
using ZaldeRia.RulesWizard;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RulesWizard.Tests
{
    /// <summary>The wizard's jobs: the record it writes for a set of choices.</summary>
    public class WizardTests
    {
        /// <summary>
        /// Runs act while a timer answers every message box with OK, and returns how many boxes
        /// came up. The timer ticks inside the boxes' own modal loops on this thread.
        /// </summary>
        internal static int AnswerBoxes(Action act, Action<Form> onform = null)
        {
            // The tick delegate captures this counter, and its value is read only after act has
            // returned.
            int iboxes = 0;
            // With a 200 ms interval, each box stays up until the next tick.
            using (Timer t = new Timer { Interval = 200 })
            {
                t.Tick += delegate
                {
                    // ToList copies the open forms first, because Close removes forms from
                    // Application.OpenForms during the loop.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // Message boxes are recognised only by type name. Any other modal form
                        // goes to onform on every tick while it stays open, so onform should close
                        // it.
                        if (f.GetType().Name.Contains("MessageBox"))
                        {
                            iboxes++;
                            // DialogResult is set before Close so the box reports OK to its
                            // caller.
                            f.DialogResult = DialogResult.OK;
                            f.Close();
                        }
                        else if (onform != null && f.Modal)
                            onform(f);
                    }
                };
                t.Start();
                // act runs on this thread; the timer is stopped once it returns.
                act();
                t.Stop();
            }
            return iboxes;
        }

        /// <summary>
        /// Searches all descendants and takes the first match. It throws IndexOutOfRangeException
        /// when no control has that name.
        /// </summary>
        private static T Find<T>(Form frm, string sname) where T : Control
        {
            return (T)frm.Controls.Find(sname, true)[0];
        }

        /// <summary>
        /// First throws when no item carries that header id.
        /// </summary>
        private static ClickListItemData Item(System.Collections.ArrayList clids, string sheaderid)
        {
            return clids.Cast<ClickListItemData>().First(c => c.HeaderID == sheaderid);
        }

        /// <summary>A new rule: senders from a list, except mails with attachments, set SCL 7.</summary>
        private static WDBRecClass NewRule()
        {
            WDBRecClass rec = new WDBRecClass();
            rec.SetType(WDBID.WDBID_GPREMOTEFILTERFILE);
            // NewRule passes true here, while the tests that reopen a saved record pass false.
            using (MainForm frm = new MainForm(rec, true))
            {
                Globals g = Globals.Get;
                EmailDomainsCLID from = (EmailDomainsCLID)Item(g.Conditions, "::MAIL FROM::");
                from.AddressDomainsList = new string[] { "spam.example", "bad@x.example" };
                from.Initialized = true;
                frm.ItemFor(from).Checked = true;
                frm.ItemFor(Item(g.Exceptions, "::HASATT::")).Checked = true;
                // The action at index 2 takes a number: SetValue(7) is read back as SCL 7 and
                // shown as the link text "7".
                NumericValueCLID setscl = (NumericValueCLID)g.Actions[2];
                setscl.SetValue(7);
                frm.ItemFor(setscl).Checked = true;
                Find<TextBox>(frm, "m_txtName").Text = "Spam senders";
                Find<TextBox>(frm, "m_txtComment").Text = "from the list";
                // The record is returned after the form is disposed, so callers read its fields,
                // not the form's.
                Assert.True(frm.Save());
            }
            return rec;
        }

        [Fact]
        public void NewRuleIsWrittenWithConditionExceptionAndAction()
        {
            WDBRecClass rec = NewRule();

            Assert.Equal("Spam senders", rec[WDBID.WDBFLD_NAME_ID]);
            // Enabled is never set by the test; Save writes it as true.
            Assert.Equal(true, rec[WDBID.WDBFLD_ENABLED_ID]);
            Assert.Equal("from the list", rec[WDBID.WDBFLD_COMMENT_ID]);
            IWDBCollection conds = (IWDBCollection)rec[WDBNET20.WDBConst.WDB_ID_COLL_RULECOND];
            Assert.Equal(1, conds.Count);
            IWDBRec cond = (IWDBRec)conds[0];
            Assert.Equal("::MAIL FROM::", cond[WDBID.phid]);
            Assert.Equal((int)WDBCondType.WDBX_COND_RCPSND, cond[WDBID.wdbidCondition]);
            Assert.Equal(new object[] { "spam.example", "bad@x.example" }, ((IWDBCollection)cond[WDBNET20.WDBConst.WDB_ID_ADR]).Cast<object>());
            IWDBCollection excs = (IWDBCollection)rec[WDBNET20.WDBConst.WDB_ID_COLL_RULEEXCR];
            Assert.Equal(1, excs.Count);
            Assert.Equal("::HASATT::", ((IWDBRec)excs[0])[WDBID.phid]);
            IWDBRec action = (IWDBRec)rec[WDBNET20.WDBConst.WDB_ID_ACTION];
            Assert.Equal((int)WDBOperationType.WDB_OP_DIRECT, action[WDBID.WDBFLD_OPER_ID]);
            Assert.Equal(7, action[WDBID.WDBFLD_SCL_ID]);
            // nothing in the wizard asked to delete the email
            Assert.Equal(false, action[WDBNET20.WDBConst.WDB_ID_AC_DELETE]);
        }

        [Fact]
        public void ExistingRuleIsShownChangedAndSaved()
        {
            WDBRecClass rec = NewRule();
            using (MainForm frm = new MainForm(rec, false))
            {
                Globals g = Globals.Get;
                ClickListItemData from = Item(g.Conditions, "::MAIL FROM::");
                Assert.True(frm.ItemFor(from).Checked);
                // Saved addresses come back quoted and joined with " OR ".
                Assert.Equal("\"spam.example\" OR \"bad@x.example\"", from.LinkText);
                Assert.True(frm.ItemFor(Item(g.Exceptions, "::HASATT::")).Checked);
                Assert.True(frm.ItemFor((ClickListItemData)g.Actions[2]).Checked);
                Assert.Equal("7", ((ClickListItemData)g.Actions[2]).LinkText);
                Assert.Equal("Spam senders", Find<TextBox>(frm, "m_txtName").Text);

                frm.ItemFor(Item(g.Exceptions, "::HASATT::")).Checked = false;
                // Checking the action at index 1 unchecks the one at index 2, as the next assert
                // shows.
                frm.ItemFor((ClickListItemData)g.Actions[1]).Checked = true;     // Blacklist
                Assert.False(frm.ItemFor((ClickListItemData)g.Actions[2]).Checked);
                Find<TextBox>(frm, "m_txtName").Text = "Blacklisted senders";
                Assert.True(frm.Save());
            }

            Assert.Equal("Blacklisted senders", rec[WDBID.WDBFLD_NAME_ID]);
            Assert.Equal(1, ((IWDBCollection)rec[WDBNET20.WDBConst.WDB_ID_COLL_RULECOND]).Count);
            Assert.Equal(0, ((IWDBCollection)rec[WDBNET20.WDBConst.WDB_ID_COLL_RULEEXCR]).Count);
            // After the switch, the stored SCL is 999 instead of 7.
            Assert.Equal(999, ((IWDBRec)rec[WDBNET20.WDBConst.WDB_ID_ACTION])[WDBID.WDBFLD_SCL_ID]);
        }

        [Fact]
        public void CancelLeavesTheRecordUnchanged()
        {
            WDBRecClass rec = NewRule();
            // Starting at true makes the later assert prove that Run returned false.
            bool bok = true;
            // Run shows the wizard modally. Because it is modal and not a message box, each tick
            // hands it to the callback, and clicking Cancel ends Run.
            AnswerBoxes(() => bok = MainForm.Run(null, rec, false), f =>
            {
                Find<TextBox>(f, "m_txtName").Text = "changed";
                Find<Button>(f, "CancelBtn").PerformClick();
            });

            Assert.False(bok);
            // The record still holds NewRule's name and its one exception.
            Assert.Equal("Spam senders", rec[WDBID.WDBFLD_NAME_ID]);
            Assert.Equal(1, ((IWDBCollection)rec[WDBNET20.WDBConst.WDB_ID_COLL_RULEEXCR]).Count);
        }

        [Fact]
        public void ADrawnItemIsMeasuredAgainWhenItsSummaryPrefixComesOrGoes()
        {
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(400, 20))
            using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bmp))
            using (ClickListItem cli = new ClickListItem(new ClickListItemData("Size is %%within range%%")))
            {
                // Drawing once first gives the item a measured width to compare against.
                cli.Draw(gr, new System.Drawing.Rectangle(0, 0, 400, 20), false);
                int iwidth = cli.GetWidth();
                // The width grows only when a prefix is set and SummaryMode is on. Turning the
                // mode off must restore the exact earlier width.
                cli.SummaryPrefix = "If the email ";
                cli.SummaryMode = true;
                Assert.True(cli.GetWidth() > iwidth);
                cli.SummaryMode = false;
                Assert.Equal(iwidth, cli.GetWidth());
            }
        }

        [Fact]
        public void WizardAndDialogsRefuseInvalidEntries()
        {
            // The wizard: a rule without a condition is not saved.
            WDBRecClass rec = new WDBRecClass();
            // No condition is checked on this fresh record.
            using (MainForm frm = new MainForm(rec, true))
            {
                Find<TextBox>(frm, "m_txtName").Text = "no condition";
                bool bsaved = true;
                // Exactly one box must come up, and Save must return false.
                Assert.Equal(1, AnswerBoxes(() => bsaved = frm.Save()));
                Assert.False(bsaved);
            }
            // The name stays empty, so nothing was written to the record.
            Assert.Equal(string.Empty, rec[WDBID.WDBFLD_NAME_ID]);

            // The IP dialog: a bad IP is refused, then a subnet is taken.
            using (AddIPsForm frm = new AddIPsForm(new ClickListItemData("Sending host matches %%IPs%%")))
            {
                // Button.PerformClick does nothing unless the button can be selected, which needs
                // the form to be shown.
                frm.Show();
                Find<TextBox>(frm, "m_txtIPAddress").Text = "300.1.2.3";
                // An octet of 300 is refused with one box, and the address list stays empty.
                Assert.Equal(1, AnswerBoxes(() => Find<Button>(frm, "AddBtn").PerformClick()));
                Assert.Empty(Find<ListBox>(frm, "m_listAddress").Items);
                Find<TextBox>(frm, "m_txtIPAddress").Text = "10.1.2.0";
                Find<TextBox>(frm, "m_txtSubnet").Text = "255.255.255.0";
                Find<Button>(frm, "AddBtn").PerformClick();
                Find<Button>(frm, "OKBtn").Focus();
                Find<Button>(frm, "OKBtn").PerformClick();
                // The address together with its subnet is kept as a single entry.
                Assert.Equal(new ulong[] { 0xFFFFFF000A010200 }, frm.IPListData);
                Assert.Equal(WDBIPPair.WDB_IP_PAIR_IP_SUBNET, frm.IPPairType);
            }

            // The value dialog: a typed value is the one taken, as typed keys reach it.
            using (NumericValueForm frm = new NumericValueForm(new ConditionRangeData { Minimum = 0, Maximum = 9 }))
            {
                frm.Show();
                // The NumericUpDown's edit box is its only TextBox child.
                TextBox typed = frm.Controls.OfType<NumericUpDown>().Single().Controls.OfType<TextBox>().Single();
                typed.SelectAll();
                // Calling WndProc through reflection delivers the character as a typed key without
                // real input. SelectAll beforehand makes '6' replace the text rather than add to
                // it.
                typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(typed, new object[] { Message.Create(typed.Handle, 0x0102 /* WM_CHAR */, (IntPtr)'6', IntPtr.Zero) });
                Assert.Equal(6, frm.Value);
            }

            // The numeric dialog: a range whose end is not above its start is refused.
            ConditionRangeData crd = new ConditionRangeData { CondType = WDBCondType.WDB_COND_BT, Value1 = 5, Value2 = 5 };
            // The range's start equals its end, 5 and 5.
            using (NumericRangeForm frm = new NumericRangeForm(new ClickListItemData("x"), crd, "Size:"))
            {
                frm.Show();
                // One box is expected, and DialogResult None means the dialog did not close.
                Assert.Equal(1, AnswerBoxes(() => Find<Button>(frm, "OKBtn").PerformClick()));
                Assert.Equal(DialogResult.None, frm.DialogResult);
            }
        }
    }
}
