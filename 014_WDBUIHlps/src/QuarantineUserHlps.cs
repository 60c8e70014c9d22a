/*
 * Static helpers that turn QRET codes and QDBRight values into display strings from the form
 * string sections, and that run the three-page user wizard for adding or editing a user. Both
 * wizard helpers store "editmode", "userlistrecord" and "userrecord" in the wizard before its
 * pages are added. They return the wizard's "userrecord" only when the dialog ends with OK, and
 * null otherwise.
 */
using System.Windows.Forms;
using QDBUsers;
using wdbnet20;
using WDBUIHlps.Data;

namespace WDBUIHlps {
	public static class QuarantineUserHlps {
		public static string QRETError(QRET r, string smainsection) {
			// Looks up the code's enum name in the "<section>|QRETErrors" section; with no entry,
			// the name itself is returned.
			var val = IniConfig.FormStrings[smainsection + "|QRETErrors"].FindKey(r.ToString());
			if (null != val)
				return val.Value;
			return r.ToString();
		}

		public static string GetRole(QDBRight r, string smainsection) {
			r = r & (QDBRight)0xFFFE; //wipe the logon flag
			string sKey = "Custom";
			// Only exact matches of the masked value map to a named role; any other combination of
			// rights is reported as Custom.
			switch (r) {
				case (QDBRight.QDB_RIGHTS_USER):
					sKey = "User";
					break;
				case QDBRight.QDB_RIGHT_READ:
					sKey = "User_RD";
					break;
				case (QDBRight.QDB_RIGHTS_ADMIN):
					sKey = "Admin";
					break;
				case QDBRight.RR_ADMIN_SPAM_SUP:
					sKey = "Admin_RD";
					break;
				case QDBRight.RR_REPORTING:
					sKey = "Reporter";
					break;
			}
			var val = IniConfig.FormStrings[smainsection + "|Roles"].FindKey(sKey);
			// If the Roles section lacks the key, the enum text of the masked rights is shown
			// instead.
			return null != val ? val.Value : r.ToString();
		}

		public static IWDBRec WizardAddUser(IWDBRec userlist, string sResourceSectionName) {
			// Null or empty arguments return null without showing a dialog, the same result as a
			// cancelled wizard.
			if ((null == userlist) || string.IsNullOrEmpty(sResourceSectionName))
				return null;

			using (var wiz = new BaseWizardForm(sResourceSectionName)) {
				wiz["editmode"] = false;
				wiz["userlistrecord"] = userlist;

				// A typed record is supplied so the pages have a record to read even when adding:
				// a new user starts signed in with the User role's rights.
				IWDBRec usrrec = new WDBRecClass();
				usrrec.SetType(WDBID.QDBID_USERINFO);
				usrrec.set_PropDat(WDBID.QDB_ATTR_USR_RIGHTS, QDBRight.QDB_RIGHTS_USER | QDBRight.QDB_RIGHT_SIGNIN);
				wiz["userrecord"] = usrrec;

				// The page keys set the order step1, step2, step3; the OnAttach of CredentialsForm
				// reads the entries stored above.
				wiz.SetupAddPage("step1", new CredentialsForm());
				wiz.SetupAddPage("step2", new RightsForm());
				wiz.SetupAddPage("step3", new EmailAddressesForm());

				if (DialogResult.OK == wiz.ShowDialog()) {
					return (IWDBRec) wiz["userrecord"];
				}
			}
			return null;
		}

		public static IWDBRec WizardEditUser(IWDBRec userlist, IWDBRec usrrec, string sResourceSectionName) {
			if ((null == userlist) || (null == usrrec) || string.IsNullOrEmpty(sResourceSectionName))
				return null;

			using (var wiz = new BaseWizardForm(sResourceSectionName)) {
				wiz["editmode"] = true;
				wiz["userlistrecord"] = userlist;
				// The caller's record goes to the pages as is; after OK the caller receives
				// whatever the wizard then holds under "userrecord".
				wiz["userrecord"] = usrrec;

				wiz.SetupAddPage("step1", new CredentialsForm());
				wiz.SetupAddPage("step2", new RightsForm());
				wiz.SetupAddPage("step3", new EmailAddressesForm());

				if (DialogResult.OK == wiz.ShowDialog()) {
					return (IWDBRec) wiz["userrecord"];
				}
			}
			return null;
		}
	}
}
