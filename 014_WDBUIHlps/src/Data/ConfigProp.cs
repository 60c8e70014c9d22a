using wdbnet20;

namespace WDBUIHlps.Data {
    /// <summary>
    /// The console's names for the fields of the SCL-zero settings: the main configuration's
    /// fields for forcing the SCL to 0 and its exemptions.
    /// </summary>
    public static class ConfigProp {
        public const WDBID configtypes_MPINFO_tag_P_IMPLEMENT_BRAND_ZERCALC = WDBID.WDBFLD_SCL_FORCE_ZERO_ID;
        public const WDBID configtypes_MPINFO_tag_P_EXCEPT_AUTHLIST = WDBID.WDBFLD_SCL_EXCEPT_AUTH_ID;
        public const WDBID configtypes_MPINFO_tag_P_EXCEPT_SIMPKEYS = WDBID.WDBFLD_SCL_EXCEPT_KEYS_ON_ID;
        public const WDBID configtypes_MPINFO_tag_V_SIMPKEY_ARRAY = WDBID.WDBFLD_SCL_EXCEPT_KEYS_ID;
    }
}
