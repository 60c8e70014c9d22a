/*
 * Lets the user pick a preset role or build custom rights as a QDBRight bit set, and stores the
 * result in the wizard container under "rights". OnAttach fills the combo boxes from the resource
 * section, then loads the controls from the container's "userrecord" rights, or from the first
 * user preset when there is none. UpdateCustomRights maps bits to controls and GatherRights maps
 * controls back to bits. WizardParent must be set before OnAttach, because its setter loads the
 * strings Res reads. Each control change works out whether the email addresses step is needed and
 * switches between Next and Finish to match.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using wdbnet20;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

namespace WDBUIHlps {
	public partial class RightsForm: Form, IUIWizardForm, IUIFormEx, IUIForm {
		/// <summary>
		/// Null until WizardParent is assigned, so Title, Description and OnAttach fail with a
		/// NullReferenceException before then.
		/// </summary>
		private IniSection m_res;
		private IUIWizardContainer m_parent;

		public RightsForm() {
			InitializeComponent();
		}

		#region IUIForm Members

		public string Title {
			get { return m_res["Title"].Value; }
		}

		public string Description {
			get { return m_res["Description"].Value; }
		}

		public Image LargeImage {
			get { return m_imglarge.Image; }
		}

		public Control MainPanel {
			get { return m_mainpanel; }
		}

		/// <summary>
		/// Runs both handlers directly so the panel enable states and the wizard buttons match the
		/// values loaded in OnAttach.
		/// </summary>
		public bool OnActivate() {
			m_cmbRole_SelectedIndexChanged(null, null);
			m_chkAllowEmailAccess_CheckedChanged(null, null);
			return true;
		}

		public bool OnDeactivate() {
			return true;
		}	

		/// <summary>
		/// Item order is significant: GatherRights, UpdateCustomRights and ShowEmailAddressesStep
		/// match each combo by index, for example role index 5 means Custom.
		/// </summary>
		public void OnAttach() {
			m_cmbRole.Items.Add(Res["txtRoleUser"].Value);
			m_cmbRole.Items.Add(Res["txtRoleUserRO"].Value);
			m_cmbRole.Items.Add(Res["txtRoleAdmin"].Value);
			m_cmbRole.Items.Add(Res["txtRoleAdminRO"].Value);
			m_cmbRole.Items.Add(Res["txtRoleReporting"].Value);
			m_cmbRole.Items.Add(Res["txtRoleCustom"].Value);

			m_cmbEmailViewing.Items.Add(Res["txtViewAllEmails"].Value);
			m_cmbEmailViewing.Items.Add(Res["txtViewOwnEmails"].Value);

			m_cmbMsgProcView.Items.Add(Res["txtNoViewingAllowed"].Value);
			m_cmbMsgProcView.Items.Add(Res["txtViewMsgProcDetails"].Value);

			m_cmbEmailDelRights.Items.Add(Res["txtDelNotAllowed"].Value);
			m_cmbEmailDelRights.Items.Add(Res["txtDelAnyEmail"].Value);
			m_cmbEmailDelRights.Items.Add(Res["txtDelOnlyRecip"].Value);
			m_cmbEmailDelRights.Items.Add(Res["txtDelOneOfRecip"].Value);

			m_cmbEmailResubRights.Items.Add(Res["txtResubNotAllowed"].Value);
			m_cmbEmailResubRights.Items.Add(Res["txtResubAnyEmail"].Value);
			m_cmbEmailResubRights.Items.Add(Res["txtResubOnlyRecip"].Value);
			m_cmbEmailResubRights.Items.Add(Res["txtResubOneOfRecip"].Value);

			if(WizardParent["userrecord"] != null) {
				IWDBRec rec = (IWDBRec)WizardParent["userrecord"];
				UpdateCustomRights((QDBRight)rec.get_PropDat(WDBID.WDB_UDPROP_QDBUSER_RIGHTS));
			} else {
				UpdateCustomRights(QDBRight.RR_USER_RO | QDBRight.RR_USER_DEL_ADDR
					| QDBRight.RR_USER_RESUB_ADDR);
			}
		}

		/// <summary>
		/// Role indexes 0 to 4 return fixed presets and ignore the custom controls. Only Custom
		/// (index 5) builds bits from the controls. Example: email access checked, viewing 1,
		/// message processing 1, delete 2, resubmit 0, general spam checked gives RR_USER_RO |
		/// RR_GLOBSAM_READ | RR_USER_DEL_RECIP | RR_USER_SPAM_GEN.
		/// </summary>
		private QDBRight GatherRights() {
			int sel = m_cmbRole.SelectedIndex;

			switch(sel) {
				case 0:
					return QDBRight.RR_USER_RO | QDBRight.RR_USER_DEL_ADDR
						| QDBRight.RR_USER_RESUB_ADDR;
				case 1:
					return QDBRight.RR_USER_RO;
				case 2:
					return QDBRight.RR_ADMIN;
				case 3:
					return QDBRight.RR_ADMIN_SPAM_SUP;
				case 4:
					return QDBRight.RR_REPORTING;
			}

			QDBRight rights = 0;

			if(m_chkAllowEmailAccess.Checked) {
				sel = m_cmbEmailViewing.SelectedIndex;
				switch(sel) {
					case 0:
						rights |= QDBRight.RR_ADMIN_RO;
						break;
					case 1:
						rights |= QDBRight.RR_USER_RO;
						break;
				}

				if(m_cmbMsgProcView.SelectedIndex == 1) {
					rights |= QDBRight.RR_GLOBSAM_READ;
				}

				sel = m_cmbEmailDelRights.SelectedIndex;
				switch(sel) {
					case 1:
						rights |= QDBRight.RR_USER_DEL_ANY;
						break;
					case 2:
						rights |= QDBRight.RR_USER_DEL_RECIP;
						break;
					case 3:
						rights |= QDBRight.RR_USER_DEL_ADDR;
						break;
				}

				sel = m_cmbEmailResubRights.SelectedIndex;
				switch(sel) {
					case 1:
						rights |= QDBRight.RR_USER_RESUB_ANY;
						break;
					case 2:
						rights |= QDBRight.RR_USER_RESUB_RECIP;
						break;
					case 3:
						rights |= QDBRight.RR_USER_RESUB_ADDR;
						break;
				}
			}

			// The spam report boxes are read even when email access is unchecked.
			if(m_chkGeneralSpamRep.Checked) {
				rights |= QDBRight.RR_USER_SPAM_GEN;
			}

			if(m_chkDetailedSpamRep.Checked) {
				rights |= QDBRight.RR_USER_SPAM_DETAIL;
			}

			return rights;
		}

		/// <summary>
		/// RR_SUSPENDED is masked off only when matching a role, so a suspended plain user still
		/// shows role 0. Any other mix selects Custom. All custom controls are then set from r even
		/// for presets, so the disabled panel shows what the preset grants.
		/// </summary>
		private void UpdateCustomRights(QDBRight r) {
			switch(r & ~QDBRight.RR_SUSPENDED) {
				case QDBRight.RR_USER_RO | QDBRight.RR_USER_DEL_ADDR | QDBRight.RR_USER_RESUB_ADDR:
					m_cmbRole.SelectedIndex = 0;
					break;
				case QDBRight.RR_USER_RO:
					m_cmbRole.SelectedIndex = 1;
					break;
				case QDBRight.RR_ADMIN:
					m_cmbRole.SelectedIndex = 2;
					break;
				case QDBRight.RR_ADMIN_SPAM_SUP:
					m_cmbRole.SelectedIndex = 3;
					break;
				case QDBRight.RR_REPORTING:
					m_cmbRole.SelectedIndex = 4;
					break;
				default:
					m_cmbRole.SelectedIndex = 5;
					break;
			}

			// RR_ADMIN_RO wins over RR_USER_RO, giving viewing index 0. With neither bit set, the
			// box is cleared and viewing resets to 0.
			if((r & (QDBRight.RR_USER_RO | QDBRight.RR_ADMIN_RO)) != 0) {
				m_chkAllowEmailAccess.Checked = true;
				m_cmbEmailViewing.SelectedIndex =
					((r & QDBRight.RR_ADMIN_RO) != 0) ? 0 : 1;
			} else {
				m_chkAllowEmailAccess.Checked = false;
				m_cmbEmailViewing.SelectedIndex = 0;
			}

			m_cmbMsgProcView.SelectedIndex =
				((r & QDBRight.RR_GLOBSAM_READ) != 0) ? 1 : 0;

			// When several delete bits are set, the broadest one is shown: ANY before RECIP before
			// ADDR. Resubmit below follows the same order.
			if((r & (QDBRight.RR_USER_DEL_ADDR | QDBRight.RR_USER_DEL_RECIP
				| QDBRight.RR_USER_DEL_ANY)) != 0) {
				if((r & QDBRight.RR_USER_DEL_ANY) != 0) {
					m_cmbEmailDelRights.SelectedIndex = 1;
				} else if((r & QDBRight.RR_USER_DEL_RECIP) != 0) {
					m_cmbEmailDelRights.SelectedIndex = 2;
				} else {
					m_cmbEmailDelRights.SelectedIndex = 3;
				}
			} else {
				m_cmbEmailDelRights.SelectedIndex = 0;
			}

			if((r & (QDBRight.RR_USER_RESUB_ADDR | QDBRight.RR_USER_RESUB_RECIP
				| QDBRight.RR_USER_RESUB_ANY)) != 0) {
				if((r & QDBRight.RR_USER_RESUB_ANY) != 0) {
					m_cmbEmailResubRights.SelectedIndex = 1;
				} else if((r & QDBRight.RR_USER_RESUB_RECIP) != 0) {
					m_cmbEmailResubRights.SelectedIndex = 2;
				} else {
					m_cmbEmailResubRights.SelectedIndex = 3;
				}
			} else {
				m_cmbEmailResubRights.SelectedIndex = 0;
			}

			m_chkGeneralSpamRep.Checked =
				(r & QDBRight.RR_USER_SPAM_GEN) != 0;

			m_chkDetailedSpamRep.Checked =
				(r & QDBRight.RR_USER_SPAM_DETAIL) != 0;
		}

		#endregion

		#region IUIFormEx Members

		public IniSection Res {
			get { return m_res; }
		}

		public IUIWizardContainer WizardParent {
			get {
				return m_parent;
			}
			set {
				m_parent = value;
				// The section key is the container's "__ressectprefix" value followed by
				// "RightsForm". A null prefix gives just "RightsForm", because string
				// concatenation treats null as empty.
				m_res = IniConfig.FormStrings[
					(string)(m_parent["__ressectprefix"]) + "RightsForm"];
			}
		}

		public void SetParent(IUIWizardContainer parent) {
			WizardParent = parent;
		}

		#endregion

		#region IUIWizardForm Members

		/// <summary>
		/// Back and Finish store the rights the same way Next does, so the choice survives leaving
		/// the page in any direction.
		/// </summary>
		public bool OnBack() {
			return OnNext();
		}

		public bool OnFinish() {
			return OnNext();
		}

		public bool OnNext() {
			WizardParent["rights"] = GatherRights();
			return true;
		}

		#endregion

		#region IUIWizardPage Members

		public bool CanClose {
			get { return true; }
		}

		public bool Skip {
			get { return false; }
		}

		#endregion

		#region IUIPage Members

		public void OnActivated() {
		}

		public void OnDeactivated() {
		}

		#endregion

		/// <summary>
		/// Only Custom enables the panel. The other roles load their preset into the controls.
		/// Switching to Custom keeps the current values, so editing starts from the last preset
		/// shown.
		/// </summary>
		private void m_cmbRole_SelectedIndexChanged(object sender, EventArgs e) {
			m_panelCustomRights.Enabled = m_cmbRole.SelectedIndex == 5;

			switch(m_cmbRole.SelectedIndex) {
				case 0:
					UpdateCustomRights(QDBRight.RR_USER_RO | QDBRight.RR_USER_DEL_ADDR
						| QDBRight.RR_USER_RESUB_ADDR);
					break;
				case 1:
					UpdateCustomRights(QDBRight.RR_USER_RO);
					break;
				case 2:
					UpdateCustomRights(QDBRight.RR_ADMIN);
					break;
				case 3:
					UpdateCustomRights(QDBRight.RR_ADMIN_SPAM_SUP);
					break;
				case 4:
					UpdateCustomRights(QDBRight.RR_REPORTING);
					break;
			}
		}

		/// <summary>
		/// True when the rights depend on specific addresses: viewing own emails, or delete or
		/// resubmit limited to recipients (indexes 2 and 3). When access is unchecked it is false
		/// whatever the combos hold.
		/// </summary>
		private bool ShowEmailAddressesStep() {
			if(!m_chkAllowEmailAccess.Checked) {
				return false;
			}

			if(m_cmbEmailViewing.SelectedIndex == 1) {
				return true;
			}

			if(m_cmbEmailDelRights.SelectedIndex == 2
				|| m_cmbEmailDelRights.SelectedIndex == 3) {
				return true;
			}

			if(m_cmbEmailResubRights.SelectedIndex == 2
				|| m_cmbEmailResubRights.SelectedIndex == 3) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Next and Finish are always opposite: Next when the address step is needed, Finish
		/// otherwise. The same flag is stored in the container for the following step.
		/// </summary>
		private void UpdateWizardButtons() {
			WizardParent.EnableNext(ShowEmailAddressesStep());
			WizardParent.EnableFinish(!ShowEmailAddressesStep());
			WizardParent["showemailaddressesstep"] = ShowEmailAddressesStep();
		}

		/// <summary>
		/// Disabling the panel keeps its selections; GatherRights skips them while the box is
		/// unchecked.
		/// </summary>
		private void m_chkAllowEmailAccess_CheckedChanged(object sender, EventArgs e) {
			m_panelEmailAccess.Enabled = m_chkAllowEmailAccess.Checked;
			UpdateWizardButtons();
		}

		private void m_cmbEmailViewing_SelectedIndexChanged(object sender, EventArgs e) {
			UpdateWizardButtons();
		}

		private void m_cmbMsgProcView_SelectedIndexChanged(object sender, EventArgs e) {
			UpdateWizardButtons();
		}

		private void m_cmbEmailDelRights_SelectedIndexChanged(object sender, EventArgs e) {
			UpdateWizardButtons();
		}

		private void m_cmbEmailResubRights_SelectedIndexChanged(object sender, EventArgs e) {
			UpdateWizardButtons();
		}

		private void m_chkGeneralSpamRep_CheckedChanged(object sender, EventArgs e) {
			UpdateWizardButtons();
		}

		private void m_chkDetailedSpamRep_CheckedChanged(object sender, EventArgs e) {
			UpdateWizardButtons();
		}
	}
}
