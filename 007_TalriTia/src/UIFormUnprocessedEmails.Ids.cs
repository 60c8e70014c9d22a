using wdbnet20;

namespace TalriTia
{
	// The other half of UIFormUnprocessedEmails: the record that holds its two settings.
	public partial class UIFormUnprocessedEmails
	{
		private const WDBID MainCfgID = WDBID.WDBREC_IMF_CFG_ID;
	}
}
