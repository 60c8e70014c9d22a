/*
 * Edits one rule record through three tick lists and a few text fields, working on m_work. The
 * constructor hands m_work to the shared Globals object and builds one ClickListItem per item data
 * object that Globals supplies. It then ticks the items that match the stored conditions,
 * exceptions and action. Save validates the ticks, rewrites the condition and exception
 * collections and the action fields, and only then copies m_work over the caller's record.
 * OKBtn_Click closes the dialog only when Save succeeds.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using ZaldeRia.Controls;
using wdbnet20;
using WDBUIHlps.UI.Helpers;

namespace ZaldeRia.RulesWizard
{
	/// <summary>
	/// The rules wizard: the name, enabled state, conditions, exceptions, action and comment of
	/// one rule record. It works on a copy of the record: OK writes the copy back into the
	/// caller's record, Cancel leaves that record as it was.
	/// </summary>
	public class MainForm : Form
	{
		private TextBox m_txtName = new TextBox();
		private CheckBox m_chkEnabled = new CheckBox();
		private ListBox m_lbConditions = new ListBox();
		private ListBox m_lbExceptions = new ListBox();
		private ListBox m_lbActions = new ListBox();
		private TextBox m_txtComment = new TextBox();
		private Button OKBtn = new Button();
		private Button CancelBtn = new Button();

		private ClickListHandler m_hconditions;
		private ClickListHandler m_hexceptions;
		private ClickListHandler m_hactions;
		private Hashtable m_items = new Hashtable();

		private WDBRecClass m_dbrec;
		private WDBRecClass m_work = new WDBRecClass();

		/// <summary>Shows the wizard for dbrec; true when the rule was saved with OK.</summary>
		public static bool Run(IWin32Window owner, IWDBRec dbrec, bool bnewrule)
		{
			// The using block disposes the form once ShowDialog returns, whichever button closed
			// it.
			using (MainForm frm = new MainForm(dbrec, bnewrule))
				return frm.ShowDialog(owner) == DialogResult.OK;
		}

		internal MainForm(IWDBRec dbrec, bool bnewrule)
		{
			// The cast requires the record to be a WDBRecClass; any other IWDBRec implementation
			// throws InvalidCastException here.
			m_dbrec = (WDBRecClass)dbrec;
			m_work.Copy(m_dbrec);
			InitializeComponent();

			// The click-list rows draw with these fonts, so they are set before the first row.
			ClickListGlobals.SetFont(Font);
			m_hconditions = new ClickListHandler(m_lbConditions);
			m_hexceptions = new ClickListHandler(m_lbExceptions);
			m_hactions = new ClickListHandler(m_lbActions);

			Globals g = Globals.Get;
			// The record is set before PopulateRules runs and before the DBConditions,
			// DBExceptions and DBAction members are read below and in Save.
			g.SetRecord(m_work, bnewrule);
			g.PopulateRules();
			AddItems(m_hconditions, g.Conditions, ClickListItemFlags.CheckBox);
			AddItems(m_hexceptions, g.Exceptions, ClickListItemFlags.CheckBox);
			// Only actions also get RadioType; Save uses just the first ticked action.
			AddItems(m_hactions, g.Actions, ClickListItemFlags.CheckBox | ClickListItemFlags.RadioType);

			m_txtName.Text = (string)m_work[WDBID.WDBFLD_NAME_ID];
			// A new rule always starts ticked as enabled; an existing rule shows its stored flag.
			m_chkEnabled.Checked = bnewrule || (bool)m_work[WDBID.WDBFLD_ENABLED_ID];
			m_txtComment.Text = (string)m_work[WDBID.WDBFLD_COMMENT_ID];
			LoadItems(g.DBConditions, g.Conditions);
			LoadItems(g.DBExceptions, g.Exceptions);
			// For a new rule no action is ticked, so Save will ask the user to pick one.
			if (!bnewrule)
				LoadAction(g.DBAction, g.Actions);
		}

		private void AddItems(ClickListHandler handler, ArrayList clids, ClickListItemFlags flags)
		{
			foreach (ClickListItemData clid in clids)
			{
				ClickListItem cli = new ClickListItem(clid, flags);
				handler.Add(cli);
				// Keyed by the data object, so ItemFor can map a loaded record's match back to its
				// list row; a key that was never added gives null.
				m_items[clid] = cli;
			}
		}

		internal ClickListItem ItemFor(ClickListItemData clid)
		{
			return (ClickListItem)m_items[clid];
		}

		/// <summary>Each record goes to the first item that takes it; that item is ticked.</summary>
		private void LoadItems(IWDBCollection records, ArrayList clids)
		{
			foreach (IWDBRec rec in records)
			{
				foreach (ClickListItemData clid in clids)
				{
					// A record this item cannot take moves on to the next item. The break below
					// means one record ticks at most one item, though several records can tick the
					// same item.
					if (!clid.PopulateFromRecord(rec))
						continue;
					clid.Initialized = true;
					ItemFor(clid).Checked = true;
					break;
				}
			}
		}

		/// <summary>
		/// The action is the first one whose operation (and, for fixed actions, value) the action
		/// record holds.
		/// </summary>
		private void LoadAction(IWDBRec dbaction, ArrayList clids)
		{
			WDBOperationType oper = (WDBOperationType)Convert.ToInt32(dbaction[WDBID.WDBFLD_OPER_ID]);
			int ivalue = Convert.ToInt32(dbaction[WDBID.WDBFLD_SCL_ID]);
			foreach (ClickListItemData clid in clids)
			{
				ActionData ad = (ActionData)clid.CustomObj;
				if (ad.Operation != oper)
					continue;
				// Numeric actions match on operation alone and take the stored value; fixed
				// actions must match the value too. With operation X and value 3, a numeric X item
				// gets 3 and is ticked, while a fixed X item of value 2 is passed over. If nothing
				// matches, no action is ticked.
				if (clid is NumericValueCLID)
					((NumericValueCLID)clid).SetValue(ivalue);
				else if (ad.Value != ivalue)
					continue;
				ItemFor(clid).Checked = true;
				return;
			}
		}

		/// <summary>
		/// Checks the choices and writes them into the working copy, then into the caller's
		/// record. False, with a message, when something is missing.
		/// </summary>
		internal bool Save()
		{
			if (m_txtName.Text.Trim() == string.Empty)
			{
				MsgBoxHlps.MsgBoxError("Please enter a name for the rule.");
				m_txtName.Focus();
				return false;
			}
			ArrayList conditions = Checked(m_hconditions, m_lbConditions);
			ArrayList exceptions = Checked(m_hexceptions, m_lbExceptions);
			ArrayList actions = Checked(m_hactions, m_lbActions);
			// Null means the user declined to set up a ticked item; no message is shown here and
			// nothing is written.
			if (conditions == null || exceptions == null || actions == null)
				return false;
			if (conditions.Count == 0)
			{
				MsgBoxHlps.MsgBoxError("Please select at least one condition.");
				return false;
			}
			if (actions.Count == 0)
			{
				MsgBoxHlps.MsgBoxError("Please select an action.");
				return false;
			}

			Globals g = Globals.Get;
			// The name is stored trimmed, matching the whitespace-only check above.
			m_work[WDBID.WDBFLD_NAME_ID] = m_txtName.Text.Trim();
			m_work[WDBID.WDBFLD_ENABLED_ID] = m_chkEnabled.Checked;
			m_work[WDBID.WDBFLD_COMMENT_ID] = m_txtComment.Text;
			WriteItems(g.DBConditions, conditions);
			WriteItems(g.DBExceptions, exceptions);

			ClickListItemData action = (ClickListItemData)actions[0];
			ActionData ad = (ActionData)action.CustomObj;
			g.DBAction[WDBID.WDBFLD_OPER_ID] = ad.Operation;
			// A numeric action stores the value entered in its item; a fixed action stores its own
			// Value.
			g.DBAction[WDBID.WDBFLD_SCL_ID] = (action is NumericValueCLID) ? ((NumericValueCLID)action).ValueData.Value1 : ad.Value;

			// Reached only after every check has passed, so a refused save leaves the caller's
			// record untouched.
			m_dbrec.Copy(m_work);
			return true;
		}

		/// <summary>The ticked items' data; null when the user declines to set one up.</summary>
		private static ArrayList Checked(ClickListHandler handler, ListBox lb)
		{
			ArrayList list = new ArrayList();
			foreach (ClickListItem cli in lb.Items)
			{
				if (!cli.Checked)
					continue;
				// Items are checked in list order, and the first one the user declines stops the
				// scan.
				if (!handler.CheckAndSetup(cli))
					return null;
				list.Add(cli.CLID);
			}
			return list;
		}

		private static void WriteItems(IWDBCollection records, ArrayList clids)
		{
			// Empties the collection by repeatedly removing index 0, so the ticked items replace,
			// rather than extend, what was stored.
			while (records.Count > 0)
				records.Remove(0);
			foreach (ClickListItemData clid in clids)
			{
				// One item may yield several records, and an index for which ToRecord returns
				// false is skipped. Conditions and exceptions both get the WDBREC_COND_RULE_ID
				// record type.
				for (int i = 0; i < clid.ToRecordCount(); i++)
				{
					WDBRecClass rec = new WDBRecClass();
					rec.SetType(WDBID.WDBREC_COND_RULE_ID);
					if (clid.ToRecord(rec, i))
						records.Add(rec);
				}
			}
		}

		private void OKBtn_Click(object sender, EventArgs e)
		{
			// With no DialogResult set, the dialog stays open after a refused save.
			if (Save())
				DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// OK has no DialogResult of its own, so it closes the form only through OKBtn_Click;
		/// Cancel closes directly and, as CancelButton, also on Escape.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			Text = "Rules Wizard";
			ClientSize = new Size(560, 560);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			Controls.Add(new Label { Text = "Rule &name:", Location = new Point(12, 15), Size = new Size(80, 16) });
			m_txtName.Name = "m_txtName";
			m_txtName.SetBounds(96, 12, 300, 21);
			m_txtName.MaxLength = 256;
			m_chkEnabled.Name = "m_chkEnabled";
			m_chkEnabled.SetBounds(412, 12, 136, 21);
			m_chkEnabled.Text = "Rule is &enabled";
			Controls.Add(new Label { Text = "Select the &conditions that must all be met:", Location = new Point(12, 44), Size = new Size(536, 16) });
			m_lbConditions.SetBounds(12, 62, 536, 150);
			Controls.Add(new Label { Text = "Select the e&xceptions (any one stops the rule):", Location = new Point(12, 220), Size = new Size(536, 16) });
			m_lbExceptions.SetBounds(12, 238, 536, 130);
			Controls.Add(new Label { Text = "Select the &action:", Location = new Point(12, 376), Size = new Size(536, 16) });
			m_lbActions.SetBounds(12, 394, 536, 90);
			Controls.Add(new Label { Text = "Co&mment:", Location = new Point(12, 495), Size = new Size(80, 16) });
			m_txtComment.Name = "m_txtComment";
			m_txtComment.SetBounds(96, 492, 452, 21);
			OKBtn.Name = "OKBtn";
			OKBtn.SetBounds(362, 526, 90, 24);
			OKBtn.Text = "&OK";
			OKBtn.Click += OKBtn_Click;
			CancelBtn.Name = "CancelBtn";
			CancelBtn.SetBounds(458, 526, 90, 24);
			CancelBtn.Text = "&Cancel";
			CancelBtn.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { m_txtName, m_chkEnabled, m_lbConditions, m_lbExceptions, m_lbActions, m_txtComment, OKBtn, CancelBtn });
			CancelButton = CancelBtn;
			ResumeLayout(false);
		}
	}
}
