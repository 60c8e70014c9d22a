/*
 * Drives the console's SCL rule pages and disk maintenance pages through their own handlers and
 * dialogs, applies, starts the console again, then checks both the reloaded controls and the
 * records written to the data files. Every test runs on the ConsoleHarness helpers, with a scratch
 * folder that the constructor empties and Dispose removes. Small local helpers pick combo items,
 * select list rows, flatten a list view to sorted strings, tick rules wizard items by reflection
 * and work the schedule dialog. The simple rule's description text is also checked on its own
 * form, without the console.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalriTia;
using wdbnet20;
using Xunit;

namespace TalriTia.Tests
{
    /// <summary>
    /// The SCL rule pages (simple, advanced, external) and the disk maintenance pages (archives,
    /// logs and reports), from the console's start on an empty configuration, across Apply and a
    /// restart; and the rules they rest on (the simple rule's description, the schedule written
    /// for days and for months).
    /// </summary>
    public class SCLRulesDiskPagesTests : ConsoleHarness
    {
        /// <summary>
        /// Scratch folder under Base, shared by every test: it holds the exported rule files and
        /// the keyword file, and it serves as the archive folder.
        /// </summary>
        static readonly string Out = Path.Combine(Base, "scltests");

        public SCLRulesDiskPagesTests() : base("No", "No")
        {
            // Deleting and re-creating the folder means no export or keyword file left by an
            // earlier run can feed an import.
            if (Directory.Exists(Out))
                Directory.Delete(Out, true);
            Directory.CreateDirectory(Out);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Runs after base.Dispose, so the folder is removed only once the harness has finished
            // its own cleanup.
            Directory.Delete(Out, true);
        }

        /// <summary>Starts the program (MainForm.Main); once the page T shows, runs the script, then closes.</summary>
        void RunConsole<T>(Action<MainForm, T> script) where T : class
        {
            // Hands the script the page of type T, which Page<T> finds on the main form.
            RunConsole(m => script(m, Page<T>(m)));
        }

        static void Pick<T>(ComboBox c, Func<T, bool> fits)
        {
            // First throws when no item fits, so a missing SCL level, header or operation fails
            // the test instead of keeping the old selection.
            c.SelectedItem = c.Items.Cast<T>().First(fits);
        }

        static void Select(ListView lv, string text)
        {
            // Clearing first leaves exactly one row selected for the Remove or Edit handler that
            // follows.
            lv.SelectedItems.Clear();
            // A row matches on its first column or its third one. Simple rules are found by their
            // expression, as in "Subject|Contains|cheap pills|Set to|7", and external rules by
            // their header. SubItems[2] is read only when the first column does not match.
            lv.Items.Cast<ListViewItem>().First(i => i.Text == text || i.SubItems[2].Text == text).Selected = true;
        }

        static string[] Rows(ListView lv)
        {
            // Each row becomes its column texts joined by "|". Sorting makes the comparison
            // independent of the order in which the page lists its rules.
            return lv.Items.Cast<ListViewItem>()
                .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void SimpleRulesAreAddedEditedRemovedImportedAndExported()
        {
            string export = Path.Combine(Out, "simple.wdb");
            RunConsole<UIFormSCLRulesSimple>((m, page) =>
            {
                Field<CheckBox>(page, "m_chkEnable").Checked = true;
                Dialog<SimpleSCLMappingForm>(page, "toolbtnAddClick", f =>
                {
                    Field<TextBox>(f, "m_txtExpression").Text = "cheap pills";
                    Pick<CSCLItem>(Field<ComboBox>(f, "m_cmbSCLChange"), i => i.SCLID == 7);
                    Field<Button>(f, "m_btnOK").PerformClick();
                });
                Dialog<SimpleSCLMappingForm>(page, "toolbtnAddClick", f =>
                {
                    Pick<CHeaderItem>(Field<ComboBox>(f, "m_cmbHeader"), i => i.HeaderType == HeaderType.IP);
                    Field<RadioButton>(f, "m_radIPRange").Checked = true;
                    Field<TextBox>(f, "m_txtIPAddress").Text = "10.0.0.1";
                    Field<TextBox>(f, "m_txtRange").Text = "10.0.0.9";
                    Field<Button>(f, "m_btnOK").PerformClick();
                });
                ListView lv = Field<ListView>(page, "m_lvRules");
                // Both rules are in the list at this point, so the export file holds both.
                FileDialog(page, "toolbtnExportClick", export);     // "only the selected?" No: all
                // Accepts the confirmation that Remove asks for.
                m_answer = "Yes";
                Select(lv, "cheap pills");
                Call(page, "toolbtnRemoveClick");
                FileDialog(page, "toolbtnImportClick", export);
                // The file holds two rules, but only one is reported because the IP rule is still
                // in the list; the two rows checked after the restart show it was not added twice.
                Assert.Contains(m_msgs, s => s.StartsWith("1 rules were imported"));
                // The IP rule shows its address and the end of its range joined by "/" in the
                // third column.
                Select(lv, "10.0.0.1/10.0.0.9");
                Dialog<SimpleSCLMappingForm>(page, "toolbtnEditClick", f =>
                {
                    Pick<CSCLItem>(Field<ComboBox>(f, "m_cmbSCLChange"), i => i.SCLID == 9);
                    Field<Button>(f, "m_btnOK").PerformClick();
                });
                // Apply saves the page, and the second RunConsole reads it back on a fresh start.
                m.Apply();
            });
            RunConsole<UIFormSCLRulesSimple>((m, page) =>
            {
                Assert.True(Field<CheckBox>(page, "m_chkEnable").Checked);
                // The IP rule was added without choosing a level, so its 9 comes from the edit
                // above.
                Assert.Equal(new[] { "<Remote IP>|Is the IP address|10.0.0.1/10.0.0.9|Set to|9", "Subject|Contains|cheap pills|Set to|7" },
                    Rows(Field<ListView>(page, "m_lvRules")));
            });
            // The stored search text is the same sentence the mapping form shows in its
            // description box.
            Assert.Contains("If Subject contains \"cheap pills\", set the SCL to 7.",
                Records("lists/imftkeys.dat", WDBID.WDBREC_HDRRULE_ID).Select(r => (string)r[WDBID.SCL_WLBL_SEARCH_TEXT]));
        }

        /// <summary>Ticks the wizard's item (a condition by its header id, or an action by place).</summary>
        static void Tick(Form wizard, string list, Func<object, bool> fits)
        {
            // Globals is looked up by name in the wizard's assembly, and its static Get property
            // returns the instance whose lists are read.
            Type g = wizard.GetType().Assembly.GetType("ZaldeRia.RulesWizard.Globals");
            object globals = g.GetProperty("Get").GetValue(null);
            // list names an ArrayList property, "Conditions" or "Actions", and the first entry
            // accepted by fits is used.
            object clid = ((ArrayList)g.GetProperty(list).GetValue(globals)).Cast<object>().First(fits);
            // The wizard's private ItemFor maps that entry to its on-screen item, which is then
            // checked as a user would.
            object item = wizard.GetType().GetMethod("ItemFor", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wizard, new[] { clid });
            item.GetType().GetProperty("Checked").SetValue(item, true);
        }

        [Fact]
        public void AdvancedRulesAreMadeInTheWizardEnabledRemovedImportedAndExported()
        {
            string export = Path.Combine(Out, "adv.wdb");
            // The wizard is matched by its full type name rather than by a compile-time type.
            Func<Form, bool> wizard = f => f.GetType().FullName == "ZaldeRia.RulesWizard.MainForm";
            RunConsole<UIFormSCLRulesAdvanced>((m, page) =>
            {
                Field<CheckBox>(page, "m_chkEnable").Checked = true;
                WithForm(wizard, () => Call(page, "toolbtnAddClick"), f =>
                {
                    Field<TextBox>(f, "m_txtName").Text = "null senders";
                    Tick(f, "Conditions", c => (string)c.GetType().GetProperty("HeaderID").GetValue(c) == "::NULLFROM::");
                    // The predicate accepts anything, so this ticks the first action in the list.
                    Tick(f, "Actions", a => true);
                    Field<Button>(f, "OKBtn").PerformClick();
                });
                FileDialog(page, "toolbtnExportClick", export);
                m_answer = "Yes";
                Call(page, "toolbtnRemoveClick");
                // The list is empty after Remove, so only the import can bring the rule back for
                // Apply.
                Assert.Empty(Field<ListView>(page, "m_lvRules").Items);
                FileDialog(page, "toolbtnImportClick", export);
                m.Apply();
            });
            RunConsole<UIFormSCLRulesAdvanced>((m, page) =>
            {
                Assert.True(Field<CheckBox>(page, "m_chkEnable").Checked);
                Select(Field<ListView>(page, "m_lvRules"), "null senders");
                WithForm(wizard, () => Call(page, "toolbtnEditClick"), f =>
                {
                    Assert.Equal("null senders", Field<TextBox>(f, "m_txtName").Text);
                    Field<TextBox>(f, "m_txtName").Text = "null senders off";
                    // Unchecking Enabled here is what the record check at the end expects to see
                    // stored as false.
                    Field<CheckBox>(f, "m_chkEnabled").Checked = false;
                    Field<Button>(f, "OKBtn").PerformClick();
                });
                m.Apply();
            });
            // Single also proves that the edit replaced the rule instead of adding a second
            // record.
            WDBRecClass rec = Records("lists/advrules.dat", WDBID.REC_FLT_ADVFILTER).Single();
            Assert.Equal("null senders off", rec[WDBID.ID_DLGVW_RULE_FILTER_NAME]);
            Assert.False((bool)rec[WDBID.ID_FLD_RUL_ISENABLED]);
        }

        [Fact]
        public void ExternalRulesReadAKeywordFileOnAFixedOrCustomSchedule()
        {
            string keywords = Path.Combine(Out, "keywords.txt");
            // A two-line keyword file that both external rules point at.
            File.WriteAllLines(keywords, new[] { "casino", "lottery" });
            RunConsole<UIFormSCLRulesExternal>((m, page) =>
            {
                Field<CheckBox>(page, "m_chkEnable").Checked = true;
                Dialog<ExternalSCLMappingForm>(page, "toolbtnAddClick", f =>
                {
                    FileDialog(f, "m_btnBrowse_Click", keywords);       // through mpr's UNC name
                    // After browsing, the box holds the plain local path.
                    Assert.Equal(keywords, Field<TextBox>(f, "m_txtExternalPath").Text);
                    Pick<COperationItem>(Field<ComboBox>(f, "m_cmbOperation"), o => o.WDBOperationType == WDBOperationType.OPER_TYPE_INC);
                    Pick<CSCLItem>(Field<ComboBox>(f, "m_cmbSCLChange"), i => i.SCLID == 3);
                    // A fixed schedule on Sunday and Wednesday for the first rule.
                    f.m_chkSunday.Checked = f.m_chkWednesday.Checked = true;
                    Field<Button>(f, "m_btnOK").PerformClick();
                });
                Dialog<ExternalSCLMappingForm>(page, "toolbtnAddClick", f =>
                {
                    FileDialog(f, "m_btnBrowse_Click", keywords);
                    Pick<CHeaderItem>(Field<ComboBox>(f, "m_cmbHeader"), h => h.Header == "From");
                    f.m_radScheduleCustom.Checked = true;
                    // The second rule uses a custom schedule with only cell (1, 2) set.
                    Field<WDBUIHlps.Controls.AdvancedSchedule>(f, "m_custSchedule").Selection(1, 2, true);
                    Field<Button>(f, "m_btnOK").PerformClick();
                });
                m.Apply();
            });
            RunConsole<UIFormSCLRulesExternal>((m, page) =>
            {
                ListView lv = Field<ListView>(page, "m_lvRules");
                // The list shows only the keyword file's name. The second rule kept the form's
                // defaults: Contains, Set to and level 0.
                Assert.Equal(new[] { "From|Contains|keywords.txt|Set to|0", "Subject|Contains|keywords.txt|Increase by|3" }, Rows(lv));
                Select(lv, "Subject");
                Dialog<ExternalSCLMappingForm>(page, "toolbtnEditClick", f =>
                {
                    // The fixed rule reloads with its radio button and exactly Sunday and
                    // Wednesday checked.
                    Assert.True(f.m_radScheduleFixed.Checked);
                    Assert.Equal(new[] { true, false, false, true, false, false, false },
                        new[] { f.m_chkSunday, f.m_chkMonday, f.m_chkTuesday, f.m_chkWednesday, f.m_chkThursday, f.m_chkFriday, f.m_chkSaturday }.Select(c => c.Checked));
                });
                Select(lv, "From");
                Dialog<ExternalSCLMappingForm>(page, "toolbtnEditClick", f =>
                {
                    Assert.True(f.m_radScheduleCustom.Checked);
                    Assert.True(Field<WDBUIHlps.Controls.AdvancedSchedule>(f, "m_custSchedule").Selection(1, 2));
                    // The neighbouring cell (1, 3) stays clear, so only the chosen cell was saved.
                    Assert.False(Field<WDBUIHlps.Controls.AdvancedSchedule>(f, "m_custSchedule").Selection(1, 3));
                });
            });
            List<WDBRecClass> recs = Records("lists/keysets.dat", (WDBID)1048579);
            // Single throws unless exactly one record carries the Subject header, and that
            // record's field must hold 68, which is 64 | 4.
            Assert.Equal(64 | 4, (int)recs.Single(r => (string)r[(WDBID)196708] == "Subject")[(WDBID)65760]);
        }

        /// <summary>Opens the page's schedule dialog and works it.</summary>
        static void Schedule(object page, Action<ScheduleForm> act)
        {
            // The act runs before OK, so it can change the dialog's values or only assert them; OK
            // then closes the dialog either way.
            Dialog<ScheduleForm>(page, "m_btnSchedule_Click", f =>
            {
                act(f);
                Field<Button>(f, "m_btnOK").PerformClick();
            });
        }

        static WDBRecClass MainRecord()
        {
            // The archive and log pages write into this one main configuration record, and Single
            // requires it to be the only one.
            return Records("wdbimftdat.dat", WDBID.WDBREC_IMF_CFG_ID).Single();
        }

        [Fact]
        public void ArchivesKeepTheirFolderDaysAndAScheduleOnDaysOfTheWeek()
        {
            RunConsole<UIFormArchives>((m, page) =>
            {
                Field<TextBox>(page, "m_txtarchivefolder").Text = Out;
                Field<CheckBox>(page, "m_chkCompressAndBackup").Checked = true;
                Field<TextBox>(page, "m_txtcompressdays").Text = "30";
                Field<TextBox>(page, "m_txtRetainQuarantineDays").Text = "45";
                Schedule(page, f =>
                {
                    f.m_radDays.Checked = true;
                    f.m_chkSunday.Checked = f.m_chkFriday.Checked = true;
                    // 2.5 hours after midnight is 02:30, which is stored as 2 × 3600 + 30 × 60 =
                    // 9000 seconds.
                    f.m_dtRunTime.Value = DateTime.Today.AddHours(2.5);
                });
                m.Apply();
            });
            WDBRecClass rec = MainRecord();
            // The archive folder text is stored as given.
            Assert.Equal(Out, rec[WDBID.quar_issues__vdirs__default]);
            Assert.Equal(30, rec[WDBID.archive_maint__days_to_cab]);
            Assert.Equal((int)WDBMainSchedType.days, rec[WDBID.archive_maint__sched_type]);
            // The chosen weekdays are stored as one value with their flags combined.
            Assert.Equal((int)(WDBScheduleDay.sunday | WDBScheduleDay.friday), rec[WDBID.archive_maint__sched_dow]);
            Assert.Equal(9000, rec[WDBID.archive_maint__sched_time]);
            RunConsole<UIFormArchives>((m, page) =>
            {
                // The retention days are checked on the reloaded page rather than in the record.
                Assert.Equal("45", Field<TextBox>(page, "m_txtRetainQuarantineDays").Text);
                // Reopening the schedule shows exactly Sunday and Friday checked.
                Schedule(page, f => Assert.Equal(new[] { true, false, false, false, false, true, false },
                    new[] { f.m_chkSunday, f.m_chkMonday, f.m_chkTuesday, f.m_chkWednesday, f.m_chkThursday, f.m_chkFriday, f.m_chkSaturday }.Select(c => c.Checked)));
            });
        }

        [Fact]
        public void LogsAndReportsKeepTheirDaysAndAScheduleOnceAMonth()
        {
            RunConsole<UIFormLogsReports>((m, page) =>
            {
                Field<TextBox>(page, "m_txtCreateDays").Text = "3";
                Field<CheckBox>(page, "m_chkCompressAndBackup").Checked = true;
                Field<TextBox>(page, "m_txtcompressdays").Text = "10";
                Schedule(page, f =>
                {
                    f.m_radMonths.Checked = true;
                    // Week index 2 is stored as WDBMSW_THIRD, as the check below expects.
                    f.m_cmbWeek.SelectedIndex = 2;
                    // Day index 3 is stored as WDBMSWD_WEDNESDAY.
                    f.m_cmbDayOfMonth.SelectedIndex = 3;
                    // 14.75 hours is 14:45, which is stored as 14 × 3600 + 45 × 60 = 53100
                    // seconds.
                    f.m_dtRunTime.Value = DateTime.Today.AddHours(14.75);
                });
                m.Apply();
            });
            WDBRecClass rec = MainRecord();
            // The day counts are written as whole numbers, not as the text typed in the boxes.
            Assert.Equal(3, rec[WDBID.WDBFLD_MAXDAYS_LOG_ID]);
            Assert.Equal(10, rec[WDBID.WDBFLD_BACKUPDAYS_LOG_ID]);
            Assert.Equal((int)WDBMainSchedType.WDBMST_MONTH, rec[WDBID.WDBFLD_SCHEDTYP_LOG_ID]);
            Assert.Equal((int)WDBMainSchedWeek.WDBMSW_THIRD, rec[WDBID.WDBFLD_SCHEDWEEK_LOG_ID]);
            Assert.Equal((int)WDBMainSchedWeekDay.WDBMSWD_WEDNESDAY, rec[WDBID.WDBFLD_SCHEDWDAY_LOG_ID]);
            Assert.Equal(53100, rec[WDBID.WDBFLD_SCHEDTIME_LOG_ID]);
            RunConsole<UIFormLogsReports>((m, page) => Schedule(page, f =>
            {
                // On reload, the monthly radio button and both combo indexes come back exactly as
                // they were chosen.
                Assert.True(f.m_radMonths.Checked);
                Assert.Equal(2, f.m_cmbWeek.SelectedIndex);
                Assert.Equal(3, f.m_cmbDayOfMonth.SelectedIndex);
            }));
        }

        [Fact]
        public void SimpleRuleDescriptionTellsTheMatchTheOperationAndTheLevel()
        {
            // The form is built on its own, without the console, and its description box is read
            // straight after the inputs change.
            using (SimpleSCLMappingForm f = new SimpleSCLMappingForm())
            {
                Pick<CHeaderItem>(Field<ComboBox>(f, "m_cmbHeader"), h => h.Header == "Subject");
                // Sets the match type, operation, level and expression in that order, then returns
                // the description the form composed.
                Func<string, string, WDBOperationType, int, string> desc = (match, text, oper, scl) =>
                {
                    ComboBox mt = Field<ComboBox>(f, "m_cmbMatchType");
                    // Match types are picked by their display text, such as "Starts with".
                    mt.SelectedItem = mt.Items.Cast<CMatchTypeItem>().First(i => i.Display == match);
                    Pick<COperationItem>(Field<ComboBox>(f, "m_cmbOperation"), o => o.WDBOperationType == oper);
                    Pick<CSCLItem>(Field<ComboBox>(f, "m_cmbSCLChange"), i => i.SCLID == scl);
                    Field<TextBox>(f, "m_txtExpression").Text = text;
                    return Field<TextBox>(f, "m_txtDescription").Text;
                };
                // "Starts with" with a decrease-by operation becomes "starts with" and "decrease
                // the SCL by 2".
                Assert.Equal("If Subject starts with \"Re:\", decrease the SCL by 2.", desc("Starts with", "Re:", WDBOperationType.eWDB_OP_DECRBY, 2));
                Assert.Equal("If Subject equals \"hello\", increase the SCL by 5.", desc("Is exactly", "hello", WDBOperationType.eWDB_OP_INCRBY, 5));
                Pick<CHeaderItem>(Field<ComboBox>(f, "m_cmbHeader"), h => h.Header == "::MAIL FROM::");
                // The ::MAIL FROM:: header is described as "the sender", and an empty match omits
                // the quoted text.
                Assert.Equal("If the sender is empty, set the SCL to 9.", desc("Is empty", "", WDBOperationType.eWDB_OP_SETVAL, 9));
                Pick<CHeaderItem>(Field<ComboBox>(f, "m_cmbHeader"), h => h.HeaderType == HeaderType.IP);
                // With an IP header and a range, the description quotes the address and the range
                // end joined by "/", as in the list view.
                Field<RadioButton>(f, "m_radIPRange").Checked = true;
                Field<TextBox>(f, "m_txtIPAddress").Text = "10.0.0.1";
                Field<TextBox>(f, "m_txtRange").Text = "10.0.0.9";
                Assert.Equal("If the remote IP is \"10.0.0.1/10.0.0.9\", set the SCL to 9.", Field<TextBox>(f, "m_txtDescription").Text);
            }
        }
    }
}
