using wdbnet20;

namespace WDBNET20
{
	/// <summary>
	/// The rules wizard's names for the fields of a rule record, in the one WDBID numbering.
	/// </summary>
	public static class WDBConst
	{
		public const WDBID WDB_ID_ACTION = WDBID.WDBFLD_ACTION_ID;			// the action sub-record
		public const WDBID WDB_ID_COLL_RULECOND = WDBID.WDBFLD_CONDLIST_ID;	// condition records
		public const WDBID WDB_ID_COLL_RULEEXCR = WDBID.WDBFLD_EXEPLIST_ID;	// exception records
		public const WDBID WDB_ID_AC_DELETE = WDBID.WDBFLD_AC_DELETE_ID;		// action: delete the email
		public const WDBID WDB_ID_ADR = WDBID.WDBFLD_STRLIST_ID;			// condition: addresses/domains
	}
}
