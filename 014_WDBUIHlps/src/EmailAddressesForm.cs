/*
 * Wizard page that edits a user's list of SMTP e-mail addresses and, on Finish, writes the whole
 * user to the database. OnAttach fills the ListView from the "userrecord" entry of the wizard
 * container and stores a case-insensitively sorted copy as "originaladdresses". The toolbar,
 * keyboard and label-edit handlers change only the ListView, going through CheckEntryHandler and
 * the duplicate checks in AddItem and EditItem. SaveUser then compares the ListView with
 * "originaladdresses", adds only new addresses and removes those that are gone. WizardParent must
 * be set before Title, Description or Res are read, because it loads the resource section they
 * use.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;
using wdbnet20;

namespace WDBUIHlps
{
    public partial class EmailAddressesForm : Form, IUIWizardForm
    {
        #region IUIWizardForm and IUIFormEx Interface Implementation
        public string Title
        {
            // m_res is null until the WizardParent setter has run, so this getter depends on
            // SetParent having been called first.
            get { return m_res["Title"].Value; }
        }

        public string Description
        {
            get { return m_res["Description"].Value; }
        }

        public System.Drawing.Image LargeImage
        {
            get { return m_imglarge.Image; }
        }

        public Control MainPanel
        {
            get { return m_mainpanel; }
        }

        public bool OnActivate()
        {
            // Finish is enabled as soon as this page is shown, so the wizard can be completed from
            // here.
            WizardParent.EnableFinish(true);

            return true;
        }

        public bool OnDeactivate()
        {
            return true;
        }

        public void OnAttach()
        {
            // When creating a new user there is no record yet, so the list starts empty and
            // "originaladdresses" is not stored.
            if(WizardParent["userrecord"] != null)
            {
                IWDBRec urec = (IWDBRec)WizardParent["userrecord"];

                //Fill the list
                try
                {
                    // If reading the collection throws, the empty catch ends filling early and
                    // "originaladdresses" is not stored, so SaveUser treats every listed address
                    // as new.
                    IWDBCollection colEA = (IWDBCollection) urec.get_PropDat(QSPDEFINES.ID_QUSER_EADDRESS);
                    List<string> originalAddresses = new List<string>(colEA.Count);

                    foreach(object obj in colEA)
                    {
                        string item = (string) ((IWDBRec)obj).get_PropDat(WDBID.WDBID_QEML_ADDR_SMTP);
                        m_lvitems.Items.Add(item);
                        originalAddresses.Add(item);
                    }

                    // The list must be sorted with this same comparer, because SaveUser looks
                    // addresses up in it with BinarySearch.
                    originalAddresses.Sort(new NoCaseStringCompare());

                    WizardParent["originaladdresses"] = originalAddresses;
                }
                catch { }
            }
        }

        public IniSection Res
        {
            get { return m_res; }
        }

        public WDBUIHlps.UI.Helpers.IUIWizardContainer WizardParent
        {
            get { return m_parent; }
            set
            {
                m_parent = value;
                // The resource section name is the container's "__ressectprefix" value followed by
                // "EmailAddressesForm", so one form can use different strings in different
                // wizards.
                m_res = IniConfig.FormStrings[(string)m_parent["__ressectprefix"] + "EmailAddressesForm"];
            }
        }

        public void SetParent(IUIWizardContainer parent)
        {
            WizardParent = parent;
        }

        public bool OnBack()
        {
            // Going back runs the same check as going forward, which always succeeds.
            return OnNext();
        }

        private class NoCaseStringCompare : IComparer<string>
        {
            #region IComparer<string> Members
            public int Compare(string x, string y)
            {
                return string.Compare(x, y, true);
            }
            #endregion
        }

        /// <summary>
        /// Save a new or edited User to QDB.
        /// </summary>
        /// <param name="uiwc">The wizard parent containing all form data</param>
        /// <param name="lvAddresses">The ListView with the e-mail addresses</param>
        /// <returns>True on success</returns>
        internal static bool SaveUser(IUIWizardContainer uiwc, ListView lvAddresses)
        {
            QDBUsers.QRET ret;
            IWDBRec urec; //urec is the user record in all cases

            // "editmode" false means a new user: the record is created from "loginname" and
            // "passhash" and stored back into the container as "userrecord".
            if (false == (bool)uiwc["editmode"]) //New user
            {
                urec = QDBUsers.QUSRCFG.CreateUser((string)uiwc["loginname"], (string)uiwc["passhash"]);
                if (urec == null)
                {
                    MsgBoxHlps.MsgBoxError(QuarantineUserHlps.QRETError(QDBUsers.QRET.ERR_INTERNAL, (string)uiwc["__ressectname"]));
                    return false;
                }

                uiwc["userrecord"] = urec;
            }
            else //Editting
            {
                urec = (IWDBRec)uiwc["userrecord"];
            }

            //Set User Password (edit mode only, if one was given)
            if ((bool)uiwc["editmode"] && uiwc["passhash"] != null)
            {
                QDBUsers.QUSRCFG.SetUserProp(urec, QSPDEFINES.ID_QUSER_PASWORD, (string)uiwc["passhash"]);
            }

            //Set rights
            QDBRight rts = (QDBRight)uiwc["rights"];
            // The enabled flag is not a separate property; it is ORed into the rights bit mask
            // before the mask is written.
            if ((bool)uiwc["enabled"]) { rts |= QDBRight.WDBRight_Enabled; }
            QDBUsers.QUSRCFG.SetUserProp(urec, QSPDEFINES.ID_QUSER_RIGHTS, rts);

            //Then, if necesary, the Email Addresses
            if (lvAddresses != null)
            {
                // Each address found here is removed from the list, so after the loop the list
                // holds only addresses the user deleted. Example: original [a@x, b@y] and ListView
                // [B@y, c@z]: B@y matches b@y and is removed, c@z is added, and a@x is left and
                // later removed. This changes the list stored in the container itself.
                List<string> originalAddresses = (List<string>)uiwc["originaladdresses"];
                int li;
                NoCaseStringCompare ncsc = new NoCaseStringCompare();

                foreach (ListViewItem lvi in lvAddresses.Items)
                {
                    // Original list may be null when adding a new user
                    if (originalAddresses != null)
                    {
                        // RemoveAt keeps the remaining entries in order, so later binary searches
                        // in the same loop still work.
                        if ((li = originalAddresses.BinarySearch(lvi.Text, ncsc)) >= 0)
                        {
                            originalAddresses.RemoveAt(li);
                            continue;
                        }
                    }

                    // The first failing add stops the save and shows the error; addresses handled
                    // before it stay changed.
                    if ((ret = QDBUsers.QUSRCFG.AddUserEml(urec, lvi.Text)) != QDBUsers.QRET.OK)
                    {
                        MsgBoxHlps.MsgBoxError(QuarantineUserHlps.QRETError(ret, (string)uiwc["__ressectname"]));
                        return false;
                    }
                }

                // Remove old e-mail addresses
                if (originalAddresses != null)
                {
                    foreach (string address in originalAddresses)
                    {
                        if ((ret = QDBUsers.QUSRCFG.RemoveUserEml(urec, address)) != QDBUsers.QRET.OK)
                        {
                            MsgBoxHlps.MsgBoxError(QuarantineUserHlps.QRETError(ret, (string)uiwc["__ressectname"]));
                            return false;
                        }
                    }
                }
            }

            //And finally save the user in the tree (new user only)
            //Save new user to QDB tree
            if (false == (bool)uiwc["editmode"])
            {
                // A new user is saved into the user list record only after its properties and
                // addresses are set.
                if ((ret = QDBUsers.QUSRCFG.SaveUser((IWDBRec)uiwc["userlistrecord"], urec)) != QDBUsers.QRET.OK)
                {
                    MsgBoxHlps.MsgBoxError(QuarantineUserHlps.QRETError(ret, (string)uiwc["__ressectname"]));
                    return false;
                }

                //Search for the user point to it on user record
                urec = QDBUsers.QUSRCFG.GetUser((IWDBRec)uiwc["userlistrecord"], (string)uiwc["loginname"]);
                if (urec == null)
                {
                    MsgBoxHlps.MsgBoxError(QuarantineUserHlps.QRETError(QDBUsers.QRET.ERR_INTERNAL, (string)uiwc["__ressectname"]));
                    return false;
                }
                uiwc["userrecord"] = urec;
            }

            //Edit mode already handled

            return true;
        }

        public bool OnFinish()
        {
            // An empty list is refused only when the wizard has "showemailaddressesstep" set;
            // otherwise an empty list is saved.
            if ((bool)WizardParent["showemailaddressesstep"] && m_lvitems.Items.Count <= 0)
            {
                MsgBoxHlps.MsgBoxError(Res["errorNoEmails"].Value);
                return false;
            }

            return SaveUser(WizardParent, m_lvitems);
        }

        public bool OnNext()
        {
            return true;
        }

        public bool CanClose
        {
            get { return true; }
        }

        public bool Skip
        {
            get { return false; }
        }

        public void OnActivated()
        {
        }

        public void OnDeactivated()
        {
        }

        #endregion

        private IniSection m_res;
        private IUIWizardContainer m_parent;

        public EmailAddressesForm()
        {
            InitializeComponent();
            // The column click handler casts the sorter to ListViewItemComparer, so it has to be
            // set here.
            m_lvitems.ListViewItemSorter = new ListViewItemComparer();
        }

        /// <summary>
        /// Gives the entry and checks it
        /// </summary>
        /// <param name="sentry">entry given</param>
        /// <returns>True if the entry is valid</returns>
        private bool CheckEntryHandler(ref string sentry)
        {
            string svalid = null, serr = null;
            // DATA_OK and DATA_CORRECTED both accept the entry and replace it through the ref
            // parameter with the validated text. A correction also shows the message, and a text
            // that trims to empty is still rejected.
            switch (peltatix.wdbdefs.ValidateTextData("::SIMPLEADDR::", sentry, out svalid, out serr))
            {
                case peltatix.RETCODE.DATA_OK:
                    sentry = svalid;
                    if (sentry.Trim() == string.Empty) { return false; }
                    return true;

                case peltatix.RETCODE.DATA_CORRECTED:
                    MsgBoxHlps.MsgBoxError(serr);
                    sentry = svalid;
                    if (sentry.Trim() == string.Empty) { return false; }
                    return true;

                // Every other return code counts as invalid: the message is shown and the entry is
                // rejected.
                default: //peltatix.RETCODE.DATA_INVALID
                    MsgBoxHlps.MsgBoxError(serr);
                    return false;
            }
        }

        /// <summary>
        /// Adds the string to the list if it doesn't exists
        /// </summary>
        /// <param name="str">The string to add</param>
        /// <returns>The resulting item</returns>
        private ListViewItem AddItem(string str)
        {
            foreach (ListViewItem lvi in m_lvitems.Items)
            {
                // Duplicates are found ignoring case; the existing item is kept and takes the
                // casing of the new text instead of adding a second entry.
                if (string.Compare(lvi.Text, str, true) == 0)
                {
                    UpdateItem(lvi, str);
                    return lvi;
                }
            }

            ListViewItem lvinew = m_lvitems.Items.Add(str);
            // Calling the selection handler directly updates the enabled state of Edit and Remove
            // after the list changes.
            m_lvitems_SelectedIndexChanged(null, null);
            return lvinew;
        }

        /// <summary>
        /// Sets the new text of the given ListViewItem
        /// </summary>
        /// <param name="lvi">The ListViewItem to edit</param>
        /// <param name="str">The new text</param>
        /// <returns>The item itself</returns>
        private ListViewItem UpdateItem(ListViewItem lvi, string str)
        {
            lvi.Text = str;
            m_lvitems_SelectedIndexChanged(null, null);
            return lvi;
        }

        /// <summary>
        /// Edits the item if there isn't a duplicated value
        /// </summary>
        /// <param name="lvi">The item to edit</param>
        /// <param name="str">The new value</param>
        /// <returns>The item (nothing changes = null)</returns>
        private ListViewItem EditItem(ListViewItem lvi, string str)
        {
            foreach (ListViewItem lvi2 in m_lvitems.Items)
            {
                // Only a different item with the same text ignoring case blocks the edit, so
                // changing just the case of an item is allowed.
                if (string.Compare(lvi2.Text, str, true) == 0 && lvi2 != lvi)
                {
                    return null; //Can't be done
                }
            }

            return UpdateItem(lvi, str);
        }

        private void m_toolbtnAdd_Click(object sender, EventArgs e)
        {
            using (MultipleEntryForm mef = new MultipleEntryForm("SimpleAddressesForm", CheckEntryHandler))
            {
                if (mef.ShowDialog() != DialogResult.OK) { return; }

                // Only the newly added or matched entries end up selected, which shows the user
                // what was added.
                m_lvitems.SelectedItems.Clear();
                foreach (string s in mef.Entries)
                {
                    AddItem(s).Selected = true;
                }
                // Sorting after the loop places the added items by the current sort column in a
                // single pass.
                m_lvitems.Sort();
                m_lvitems.Focus();
            }
        }

        private void m_toolbtnRemove_Click(object sender, EventArgs e)
        {
            if (m_lvitems.SelectedItems.Count <= 0) { return; }
            // Nothing is removed unless the user confirms; the removed addresses are deleted from
            // the database only by SaveUser.
            if (false == MsgBoxHlps.MsgBoxQuestion(Res["questionDelete"].Value)) { return; }

            foreach (ListViewItem lvi in m_lvitems.SelectedItems)
            {
                lvi.Remove();
            }

            m_lvitems.Focus();
        }

        private void m_toolbtnEdit_Click(object sender, EventArgs e)
        {
            if (m_lvitems.SelectedItems.Count != 1) { return; }
            ListViewItem lvi = m_lvitems.SelectedItems[0];
            // Label editing is turned on only for this single edit; m_lvitems_AfterLabelEdit turns
            // it off again.
            m_lvitems.LabelEdit = true;
            lvi.BeginEdit();
        }

        private void m_toolbtnImport_Click(object sender, EventArgs e)
        {
            WDBRecClass objRec = new WDBRecClass();
            // The picker is given the window handle of the wizard container as its owner and fills
            // objRec with the chosen user.
            QDBUsers.QRET qret = QDBUsers.QUSRCFG.UserObjPicker((ulong)(((Form)WizardParent).Handle.ToInt64()), objRec);
            switch (qret)
            {
                // A cancelled pick is silent; any code other than OK or this one is shown as an
                // error.
                case QDBUsers.QRET.ErrUsrCancel: //User didn't pick anything
                    break;
                case QDBUsers.QRET.OK: //Success...
                    try
                    {
                        //Add all the addresses of the picked user
                        IWDBCollection colEA = (IWDBCollection)objRec.get_PropDat(QSPDEFINES.ID_QUSER_EADDRESS);

                        m_lvitems.SelectedItems.Clear();

                        foreach (object obj in colEA)
                        {
                            string item = (string)((IWDBRec)obj).get_PropDat(WDBID.WDBID_QEML_ADDR_SMTP);
                            // Addresses of the picked user go through AddItem, so addresses
                            // already listed are merged ignoring case rather than added twice.
                            AddItem(item).Selected = true;
                        }

                        m_lvitems.Sort();
                        m_lvitems.Focus();
                    }
                    catch { }

                    break; //Show nothing
                default:
                    //Display the error
                    MsgBoxHlps.MsgBoxError(QuarantineUserHlps.QRETError(qret, (string)m_parent["__ressectname"]));
                    break;
            }
        }

        private void m_lvitems_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_toolbtnEdit.Enabled = (m_lvitems.SelectedItems.Count == 1);
            m_toolbtnRemove.Enabled = (m_lvitems.SelectedItems.Count > 0);
        }

        private void m_lvitems_DoubleClick(object sender, EventArgs e)
        {
            m_toolbtnEdit_Click(null, null);
        }

        private void m_lvitems_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            ((ListViewItemComparer)m_lvitems.ListViewItemSorter).Column = e.Column;
            m_lvitems.Sort();
        }

        private void m_lvitems_KeyDown(object sender, KeyEventArgs e)
        {
            // F2 only starts an edit without modifier keys; Return starts it with any modifiers,
            // and Delete asks to remove the selection.
            if (e.KeyCode == Keys.F2 && false == e.Alt && false == e.Control && false == e.Shift)
            {
                m_lvitems_DoubleClick(sender, e);
                return;
            }
            else if (e.KeyCode == Keys.Return)
            {
                m_lvitems_DoubleClick(null, null);
                return;
            }
            else if (e.KeyCode == Keys.Delete)
            {
                m_toolbtnRemove_Click(null, null);
                return;
            }
        }

        private void m_lvitems_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            m_lvitems.LabelEdit = false;
            // A null label means the edit was cancelled or left unchanged, so there is nothing to
            // check.
            if (e.Label == null) { return; }

            string text = e.Label;
            // The raw typed text is always discarded; only text accepted by CheckEntryHandler is
            // applied, through EditItem, so invalid or duplicate input leaves the item unchanged.
            e.CancelEdit = true;
            if (false == CheckEntryHandler(ref text))
            {
                //Nothing changed
                return;
            }

            if (EditItem(m_lvitems.Items[e.Item], text) == null)
            {
                MsgBoxHlps.MsgBoxError(Res["errorSameItem"].Value);
                return;
            }
            m_lvitems_SelectedIndexChanged(null, null);
            // Sorting again keeps the edited item in order under its new text.
            m_lvitems.Sort();
            return;
        }
    }
}
