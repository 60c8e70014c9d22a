/*
 * Gives the console's forms readable names for ids in the single WDBID numbering of the wdbnet20
 * library, grouped one static class per form or record type. Most groups pair a record id with the
 * field ids read from that record. Many record aliases (WDBIDDefs, WDBConfig.ID, WDBRoles,
 * WDBMAIN, WDBMeta.WdbID, CFGID, DBT) all resolve to WDBID.WDBREC_IMF_CFG_ID, so their forms read
 * and write the same configuration record and differ only in the fields they touch. Several field
 * ids are aliased in more than one group, and every such alias reaches the same stored value.
 */
using wdbnet20;

namespace TalriTia
{
    // The console's names for records and fields, each an alias in the one WDBID numbering.

    /// <summary>Log files maintenance (UIFormLogsReports): fields of the IMF configuration.</summary>
    public static class WDBIDDefs
    {
        /// <summary>
        /// Only the record id is here. The fields read from that record are the WDBPropertyIDDefs
        /// constants below.
        /// </summary>
        public const WDBID WDBID_MAIN_LOGFILES_DIR = WDBID.WDBREC_IMF_CFG_ID;
    }

    /// <summary>
    /// WDBP_USER_DIR aliases the same field as IniDB.KeywordRepFlagIds.DIRECTORY, so changing the
    /// log directory through one alias also changes what keyword reporting reads through the other.
    /// </summary>
    public static class WDBPropertyIDDefs
    {
        public const WDBID WDBP_USER_DIR = WDBID.WDBFLD_MAIN_LOGDIR_ID;
        public const WDBID WDBP_MAINT_LOGFILES_CHECK_SIZE = WDBID.WDBFLD_MAXSIZE_LOG_ID;
        public const WDBID WDBP_MAINT_LOGFILES_CHECK_DAYS = WDBID.WDBFLD_MAXDAYS_LOG_ID;
        public const WDBID WDBP_MAINT_LOGFILES_ENABLED = WDBID.WDBFLD_ENABLE_LOGBAK_ID;
        public const WDBID WDBP_MAINT_LOGFILES_COMPRESS_DAYS = WDBID.WDBFLD_BACKUPDAYS_LOG_ID;
        public const WDBID WDBP_MAINT_LOGFILES_DELETE_ENABLED = WDBID.WDBFLD_ENABLE_LOGPURGE_ID;
        public const WDBID WDBP_MAINT_LOGFILES_DELETE_DAYS = WDBID.WDBFLD_PURGEDAYS_LOG_ID;
        public const WDBID WDBP_MAINT_LOGFILES_SCHED_TYPE = WDBID.WDBFLD_SCHEDTYP_LOG_ID;
        public const WDBID WDBP_MAINT_LOGFILES_SCHED_DAY = WDBID.WDBFLD_SCHEDDAYS_LOG_ID;
        public const WDBID WDBP_MAINT_LOGFILES_SCHED_WEEK = WDBID.WDBFLD_SCHEDWEEK_LOG_ID;
        public const WDBID WDBP_MAINT_LOGFILES_SCHED_DAYWEEK = WDBID.WDBFLD_SCHEDWDAY_LOG_ID;
        public const WDBID WDBP_MAINT_LOGFILES_SCHED_TIME = WDBID.WDBFLD_SCHEDTIME_LOG_ID;
    }

    /// <summary>Email handling records (FormEmailHandling), the same fields as its dialog's.</summary>
    public static class WDBSpamEmailID
    {
        /// <summary>
        /// These constants are recipient-action fields of the email handler. The reroute address in
        /// WDBEmailPropertyID belongs to the same family of ids, although it sits in a class of its
        /// own.
        /// </summary>
        public const WDBID WDBM_SCLID = WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_SCLHI;
        public const WDBID WDBM_ACTION = WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_ACTION;
        public const WDBID WDBM_FINISH_PROCESSING = WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_REJECTMESSAGE;
        public const WDBID WDBM_EMAIL_REJECT_MESSAGE = WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_REJECTMESSAGETEXT;
    }

    public static class WDBEmailPropertyID
    {
        /// <summary>
        /// This is kept apart from WDBSpamEmailID, so code that needs the reroute address must
        /// reference this class as well.
        /// </summary>
        public const WDBID WDBM_ADDRESS = WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_REROUTEEMAIL;
    }

    /// <summary>
    /// Quarantine database settings (UIFormQuarantineDB): each is a record of its own, typed by
    /// its field id; DBMan reads the server and database the same way.
    /// </summary>
    public static class DBIDs
    {
        /// <summary>
        /// Each constant is used both as the record and as its field id, so one id here stands for
        /// one stored setting.
        /// </summary>
        public const WDBID SQL_Server = WDBID.QTNSAV_PROVIDER;
        public const WDBID SQL_Database = WDBID.QTNSAV_PATH;
        public const WDBID Primary_Unit_Location = WDBID.WDBFLD_QDB_RESUBMIT_ID;
        public const WDBID Is_Store_Extra_Info = WDBID.WDBFLD_QDB_RPTALL_ID;
        public const WDBID Moderator_monitor_Interval_Hours = WDBID.WDBFLD_QDB_RPT_SPAN_ID;
        public const WDBID New_Unit_Modulation_Interval = WDBID.WDBFLD_QDB_UP_TIME_ID;
        public const WDBID QDB_RegHandle = WDBID.WDBIDTUNEMAINQRTNCTLSTATE;
    }

    /// <summary>Auto-reply profiles (UIFormAutoReply).</summary>
    public static class WDBDEFIDs
    {
        /// <summary>
        /// This is the record id of one auto-reply profile. The fields below are read from that
        /// record, apart from the last two, which belong to the entries of the SCL list.
        /// </summary>
        public const WDBID Cfg_CfgAutoReply = WDBID.WDBREC_IMF_EMLRPL_ID;
        public const WDBID Cfg_CfgAutoReply_ProfileName = WDBID.WDBFLD_NAME_ID;
        public const WDBID Cfg_CfgAutoReply_From = WDBID.WDBFLD_EMLREPLY_FROM_ID;
        public const WDBID Cfg_CfgAutoReply_Subject = WDBID.WDBFLD_EMLREPLY_SBJ_ID;
        public const WDBID Cfg_CfgAutoReply_Body = WDBID.WDBFLD_EMLREPLY_BDYTXT_ID;
        public const WDBID Cfg_CfgAutoReply_Orig_Subject = WDBID.WDBFLD_EMLREPLY_ORIGSUBJECT_ID;
        /// <summary>
        /// This is the list field whose entries are Cfg_MatchCriteria records, each holding a low
        /// and a high SCL field (WDBFLD_SCLLO_ID and WDBFLD_SCLHI_ID).
        /// </summary>
        public const WDBID Cfg_CfgAutoReply_SmartHosts = WDBID.WDBFLD_SCLLIST_ID;
        public const WDBID Cfg_MatchCriteria = WDBID.WDBREC_IMF_SCLRANGE_ID;
        public const WDBID Cfg_MatchCriteria_SCL = WDBID.WDBFLD_SCLLO_ID;
        public const WDBID Cfg_MatchCriteria_AdmMaintainSCLScore = WDBID.WDBFLD_SCLHI_ID;
    }

    /// <summary>Logging profiles (UIFormLogging); the same SCL list shape as the auto-replies.</summary>
    public static class WDBPredefinedIDs
    {
        /// <summary>
        /// The name field, the SCL list field and the range entry ids are the same as those in
        /// WDBDEFIDs, so code that walks the ranges of an auto-reply profile also fits a logging
        /// profile.
        /// </summary>
        public const WDBID _IMFT_LOG_RULE_ = WDBID.WDBREC_IMF_EMLLOG_ID;
        public const WDBID _COMMON_NAME_ = WDBID.WDBFLD_NAME_ID;
        public const WDBID _IMFT_LOG_USE_MAIN_PATH_ = WDBID.WDBFLD_EMLLOG_TYP_ID;
        public const WDBID _IMFT_LOG_FILE_PATH_OVERRIDE_ = WDBID.WDBFLD_EMLLOG_FILE_ID;
        public const WDBID _IMFT_LOG_COLUMN_SCL_COL_ = WDBID.WDBFLD_SCLLIST_ID;
        public const WDBID _IMFT_LOG_COLUMN_SCL_COL_ENTRY_ = WDBID.WDBREC_IMF_SCLRANGE_ID;
        public const WDBID _IMFT_LOG_COLUMN_SCL_COL_VALUE_ = WDBID.WDBFLD_SCLLO_ID;
        public const WDBID _IMFT_LOG_COLUMN_SCL_COL_VALUE_BEFORE_CHANGE_ = WDBID.WDBFLD_SCLHI_ID;
    }

    /// <summary>Licensed domains (UIFormLicenseDomains); AWL reads the same mode flag.</summary>
    public static class WDBConfig
    {
        /// <summary>
        /// Access goes through WDBConfig.ID.id_..., and id_Server is the shared configuration
        /// record.
        /// </summary>
        public static class ID
        {
            public const WDBID id_Server = WDBID.WDBREC_IMF_CFG_ID;
            public const WDBID id_IMFDLNLicensed = WDBID.mfLICDOM_SERVER_ENFORCE_DOMAIN;
            public const WDBID id_IMFDLRequire = WDBID.WDBFLD_ENABLE_LICDOMRCP_ID;
            public const WDBID id_IMFDLDomains = WDBID.WDBFLD_LICDOMAINS_ID;
            public const WDBID id_IMFDLForceProc = WDBID.WDBFLD_LICDOM_FORCE_ID;
        }
    }

    /// <summary>DNS servers for lookups (UIFormDNS); DNSListProviderForm reads the same fields.</summary>
    public static class WDBIDs
    {
        /// <summary>
        /// IMF is the record, and the other three are its fields: the DNS source, the adapter and
        /// the IPv4 server list.
        /// </summary>
        public const WDBID IMF = WDBID.IMFCFG_CPTDNSLKUPSET;
        public const WDBID IMF_DnsSrc = WDBID.WDB_ADVCFG4_DNS_SRC;
        public const WDBID IMF_DnsAdapter = WDBID.WDB_ADVCFG4_DNS_ADPTID;
        public const WDBID IMF_DnsServList = WDBID.WDB_ADVCFG4_DNS_IPV4;
    }

    /// <summary>The SCL markers outside 0..9.</summary>
    public static class WDBCONST
    {
        /// <summary>
        /// These are cast to int once here so that they can be compared with plain integer SCL
        /// values without a cast at every use.
        /// </summary>
        public const int SCL_UNPROCESSED = (int)WDBSCL.WDBVAL_SCL_UNPRC;
        public const int SCL_WHITELISTED = (int)WDBSCL.WDBVAL_SCL_WHITE;
        public const int SCL_BLACKLISTED = (int)WDBSCL.WDBVAL_SCL_BLACK;
    }

    /// <summary>SCL zero for branded senders (UIFormSCLZero).</summary>
    public static class WDBRoles
    {
        /// <summary>
        /// This is the shared configuration record again. The field that holds the setting is not
        /// named in this class.
        /// </summary>
        public const WDBID wdbrSeedCalc = WDBID.WDBREC_IMF_CFG_ID;
    }

    /// <summary>Keyword reporting (UIFormKeywordReporting).</summary>
    public static class WDBMAIN
    {
        /// <summary>
        /// This is only the record id. The keyword reporting fields on it are in
        /// IniDB.KeywordRepFlagIds.
        /// </summary>
        public const WDBID WDBMAIN_KEYWORDREPORTING_ENABLED = WDBID.WDBREC_IMF_CFG_ID;
    }

    /// <summary>
    /// These are the fields read from the record named by WDBMAIN.WDBMAIN_KEYWORDREPORTING_ENABLED.
    /// </summary>
    public static class IniDB
    {
        public static class KeywordRepFlagIds
        {
            public const WDBID ENABLED = WDBID.WDBFLD_ENABLE_KEYRPT_ID;
            public const WDBID MAINPATHTYPE = WDBID.WDBFLD_KEYRPT_TYP_ID;
            public const WDBID OVERRIDEFOLDER = WDBID.WDBFLD_KEYRPT_PATH_ID;
            /// <summary>
            /// This is the same field as WDBPropertyIDDefs.WDBP_USER_DIR, the main log directory,
            /// and not a folder of its own.
            /// </summary>
            public const WDBID DIRECTORY = WDBID.WDBFLD_MAIN_LOGDIR_ID;
        }
    }

    /// <summary>Archiving profiles (ArchivingProfileForm): the archive folder and the quarantine.</summary>
    public static class WDBMeta
    {
        public static class WdbID
        {
            public const WDBID MAINCFG_INSTANCE = WDBID.WDBREC_IMF_CFG_ID;
            public const WDBID PROP_ARC_PRINT_FOLDER = WDBID.WDBFLD_MAIN_ARCHDIR_ID;
            /// <summary>
            /// PROP_QUARANTINE aliases the quarantine database server record field.
            /// </summary>
            public const WDBID PROP_QUARANTINE = WDBID.WDBFLD_QDB_SRVREC_ID;
        }
    }

    /// <summary>The licence key (UIFormLicenseKey).</summary>
    public static class CFGID
    {
        /// <summary>
        /// CFGID names the record, CFGCTRLPROP the fields the form edits, and CFGPROP the two
        /// further licence ids.
        /// </summary>
        public const WDBID Licensing = WDBID.WDBREC_IMF_CFG_ID;
    }

    public static class CFGCTRLPROP
    {
        public const WDBID LicenseKey = WDBID.WDBFLD_LICENSE_ID;
        public const WDBID NoDomLic = WDBID.WDBFLD_NODOMLIC_ID;
    }

    public static class CFGPROP
    {
        /// <summary>
        /// These alias CFG_ ids rather than the WDBFLD_ field ids that CFGCTRLPROP uses.
        /// </summary>
        public const WDBID Licensed = WDBID.CFG_LICENSED;
        public const WDBID DomLic = WDBID.CFG_DOMLIC;
    }

    /// <summary>Blocked character sets (UIFormForeignLanguages).</summary>
    public static class CharDenyPropIds
    {
        /// <summary>
        /// WDB_CFG_ENABLED is also RulesWizardConstants.ENABLE_CONTROLID, so both names address one
        /// enable field.
        /// </summary>
        public const WDBID ForeignLang = WDBID.WDB_CFG_ENABLED;
    }

    /// <summary>
    /// This enum holds its single member as the int value of a WDBID, so it can be passed where a
    /// WDBCHARDENY is expected.
    /// </summary>
    public enum WDBCHARDENY
    {
        WDB_IDC_SET = (int)WDBID.WDBREC_CHARSET_ID,
    }

    public static class WDBIDValues
    {
        /// <summary>
        /// This casts back through int. WDB_ID(WDBCHARDENY.WDB_IDC_SET) yields
        /// WDBID.WDBREC_CHARSET_ID, because the member was defined from that same value.
        /// </summary>
        public static WDBID WDB_ID(WDBCHARDENY id) { return (WDBID)(int)id; }
    }

    /// <summary>The rule records of the accept and block lists (UIFormWLBL).</summary>
    public static class RulesWizardConstants
    {
        /// <summary>
        /// A rule record lists its conditions in IF_ID, and each condition carries a header, a
        /// value list and an operation. The rule's action, operator, SCL and enable flag are fields
        /// of the rule itself.
        /// </summary>
        public const WDBID RULE_REFERENCE_ID = WDBID.DID_RULE;
        public const WDBID IF_ID = WDBID.WDBFLD_CONDLIST_ID;
        public const WDBID HEADER_HEADER_ID = WDBID.WDBFLD_HEADER_ID;
        public const WDBID VALUES_ID = WDBID.WDBFLD_QWORDLIST_ID;
        public const WDBID COND_OPERATION_ID = WDBID.WDBFLD_COND_ID;
        public const WDBID RULE_STATEMENT_ID = WDBID.WDBFLD_ACTION_ID;
        public const WDBID RULE_OPERATION_ID = WDBID.WDBFLD_OPER_ID;
        public const WDBID RULE_CONTROLID_ID = WDBID.WDBFLD_SCL_ID;
        public const WDBID ENABLE_CONTROLID = WDBID.WDB_CFG_ENABLED;
        /// <summary>
        /// This is the record id of one condition entry in the IF_ID list.
        /// </summary>
        public const WDBID WDBFL_VALUE_HDR_NAME_VALUE_ID = WDBID.WDBREC_COND_RULE_ID;
    }

    /// <summary>Unprocessed email (UIFormUnprocessedEmails).</summary>
    public static class MainCfgWrapper
    {
        /// <summary>
        /// These fields are read from the record in UIFormUnprocessedEmails.MainCfgID, which is the
        /// shared configuration record.
        /// </summary>
        public const WDBID ProxyAllowUnathenticatedSenders = WDBID.WDBFLD_UNPROC_ID;
        public const WDBID ProxyAllowAuthenticated = WDBID.WDBFLD_UNPROC_AUTH_ID;
    }

    /// <summary>The Exchange settings the ESM pages show (DBMan.ESM) and the older AWL page's.</summary>
    public static class DBT
    {
        /// <summary>
        /// Both names resolve to WDBID.WDBREC_IMF_CFG_ID, so targets and general setup are one
        /// record.
        /// </summary>
        public const WDBID VSRV_TARGETS = WDBID.WDBREC_IMF_CFG_ID;
        public const WDBID VSRV_GENERALSETUP = WDBID.WDBREC_IMF_CFG_ID;
    }

    public static class DBF
    {
        public const WDBID MAINNIC = WDBID.WDBFLD_MAINNIC_ID;
        public const WDBID VSRV_AWL_TER_IP_RANGE = WDBID.WDBFLD_AWL_EXCLUDE_ID;
        public const WDBID VSRV_GENSETUP_AWL_TERMINAL = WDBID.WDBFLD_AWL_ENABLE_ID;
        public const WDBID ESM_IPSecPermitIPAddress = WDBID.WDBFLD_IPALLOW_ID;
        /// <summary>
        /// ESM_VirtualServerCol is the list field, and the four ids after it are the fields of each
        /// entry. They are the same ids as QDBUsers.Stuff.WDBID_v1_0_ESM_Config_VSs.
        /// </summary>
        public const WDBID ESM_VirtualServerCol = WDBID.WDBFLD_VS_LIST_ID;
        public const WDBID ESM_VirtualServerName = WDBID.WDBFLD_VSNAME_ID;
        public const WDBID ESM_VirtualServerIP = WDBID.WDBFLD_VSIP_ID;
        public const WDBID ESM_VirtualServerPort = WDBID.WDBFLD_VSPORT_ID;
        public const WDBID ESM_VirtualServerFlags = WDBID.WDBFLD_VSFLAGS_ID;
    }

    public static class WDB_ESM
    {
        /// <summary>
        /// The blocker list is one field. The content filter exception list is a list field whose
        /// entries carry a recipient, a domain, a message and flags.
        /// </summary>
        public const WDBID esmiPropBlockerList = WDBID.WDBFLD_FROMDENY_ID;
        public const WDBID esmiPropContentFilterExceptList = WDBID.WDBFLD_CFEXCEPT_LIST_ID;
        public const WDBID esmiPropRecipient = WDBID.WDBFLD_CFEXCEPT_RCPT_ID;
        public const WDBID esmiPropDomain = WDBID.WDBFLD_CFEXCEPT_DOMAIN_ID;
        public const WDBID esmiPropMessage = WDBID.WDBFLD_CFEXCEPT_MSG_ID;
        public const WDBID esmiPropFlags = WDBID.WDBFLD_CFEXCEPT_FLAGS_ID;
    }

    /// <summary>
    /// Because of [Flags], ESM_FLAG_SSL_ON is a single bit that can be combined with other bits
    /// using |, so test it with &amp; rather than ==.
    /// </summary>
    [System.Flags]
    public enum ESMNetExchConfig
    {
        ESM_FLAG_SSL_ON = 0x10,     // a virtual server requires TLS
    }
}

namespace QDBUsers
{
    /// <summary>The Exchange record layouts the ESM pages of the console read.</summary>
    public static class Stuff
    {
        /// <summary>
        /// This holds the RBL entry fields: name, FQDN and flags.
        /// </summary>
        public static class WDBID_v1_0_ESM_Config_RBLs
        {
            public const WDBID RBLName_I = WDBID.WDBFLD_RBLNAME_ID;
            public const WDBID RBLDescript_CT = WDBID.WDBFLD_RBLFQDN_ID;
            public const WDBID RBLUse_CL = WDBID.WDBFLD_RBLFLAGS_ID;
        }
        /// <summary>
        /// VSRejRepl_I and VSRejFrwd_I alias the IP and port fields of a virtual server entry.
        /// </summary>
        public static class WDBID_v1_0_ESM_Config_VSs
        {
            public const WDBID VSName_I = WDBID.WDBFLD_VSNAME_ID;
            public const WDBID VSRejRepl_I = WDBID.WDBFLD_VSIP_ID;
            public const WDBID VSRejFrwd_I = WDBID.WDBFLD_VSPORT_ID;
            public const WDBID VSUse_CL = WDBID.WDBFLD_VSFLAGS_ID;
        }
        /// <summary>
        /// Each of these single-member classes is read as Stuff.ClassName.value.
        /// </summary>
        public static class WDBID_v1_0_IP_Deny_3 { public const WDBID value = WDBID.WDBFLD_IPDENY_ID; }
        public static class WDBID_v1_0_RBLs_L { public const WDBID value = WDBID.WDBFLD_RBL_LIST_ID; }
        public static class WDBID_v1_0_VSs_L { public const WDBID value = WDBID.WDBFLD_VS_LIST_ID; }
    }
}
