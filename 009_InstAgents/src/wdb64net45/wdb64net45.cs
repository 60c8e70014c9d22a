using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace wdbnet20
{
    public enum WDBCommitFail
    {
        WDBCOMM_FAIL_GENER = 0,
        WDBCOMM_FAIL_USN = 1,
        WDBCOMM_FAIL_NEWDB = 2,
        WDBCOMM_FAIL_NEWVER = 3,
    }
    public enum WDBDnsListTyp
    {
        WDBVAL_DNSTYP_IPBLOCK = 0,
        WDBVAL_DNSTYP_IPALLOW = 1,
        WDBVAL_DNSTYP_URIBLOCK = 2,
        /// <summary>
        /// DEF shares the value 0 with IPBLOCK, so an unset field reads as an IP block list and the
        /// two cannot be told apart once converted.
        /// </summary>
        WDBVAL_DNSTYP_DEF = 0,
        // installer (009)
        WDBVAL_DNS_LIST_BL = WDBVAL_DNSTYP_IPBLOCK,
        WDBVAL_DNS_LIST_WL = WDBVAL_DNSTYP_IPALLOW,
        // configuration console (007)
        wdbDnsListTypIP = WDBVAL_DNSTYP_IPBLOCK,
        wdbDnsListTypBI = WDBVAL_DNSTYP_IPALLOW,
        wdbDnsListTypDNSRev = WDBVAL_DNSTYP_URIBLOCK,
    }
    public enum WDBDnsMatch
    {
        WDBVAL_DNSMATCH_ALL = 0,
        WDBVAL_DNSMATCH_THESE = 1,
        WDBVAL_DNSMATCH_EXCEPT = 2,
        WDBVAL_DNSMATCH_DEF = 0,
        // installer (009): any return code, or only the listed codes
        WDBVAL_DNS_MATCH_ANY = WDBVAL_DNSMATCH_ALL,
        WDBVAL_DNS_MATCH_ALL = WDBVAL_DNSMATCH_THESE,
        // configuration console (007)
        wdb_match_all = WDBVAL_DNSMATCH_ALL,
        wdb_match_code = WDBVAL_DNSMATCH_THESE,
    }
    public enum WDBEmailAction
    {
        WDBVAL_EMAIL_ACCEPT = 0,
        WDBVAL_EMAIL_REROUTE = 1,
        WDBVAL_EMAIL_DELETE = 2,
        WDBVAL_EMAIL_REJECT = 3,
        WDBVAL_EMAIL_DEF = 0,
        // configuration console (007)
        WDB_EMAIL_ACCEPT = WDBVAL_EMAIL_ACCEPT, wdbEmailActionAccept = WDBVAL_EMAIL_ACCEPT,
        WDB_EMAIL_REROUTE = WDBVAL_EMAIL_REROUTE, wdbEmailActionReroute = WDBVAL_EMAIL_REROUTE,
        WDB_EMAIL_DELETE = WDBVAL_EMAIL_DELETE, wdbEmailActionDelete = WDBVAL_EMAIL_DELETE,
        WDB_EMAIL_REJECT = WDBVAL_EMAIL_REJECT, wdbEmailActionReject = WDBVAL_EMAIL_REJECT,
    }
    public enum WDBEmlSubmitType
    {
        WDBVAL_SUBMIT_PICKUPAUTO = 0,
        WDBVAL_SUBMIT_PICKUP = 1,
        WDBVAL_SUBMIT_RELAY = 2,
        WDBVAL_SUBMIT_DEF = 0,
    }
    // rules wizard (011): how a condition record compares; a subnet list is compared GE, a
    // range list BT
    public enum WDBCondType
    {
        WDB_COND_EQ = 1,
        WDB_COND_LT = 2,
        WDB_COND_LE = 3,
        WDB_COND_GT = 4,
        WDB_COND_GE = 5,
        WDB_COND_BT = 6,
        WDBX_COND_RCPSND = 7,       // sender or recipient address list
        WDBX_COND_HEADER = 8,       // header list
        wdbcondGTE = WDB_COND_GE,
        wdbcondBT = WDB_COND_BT,
        // configuration console (007)
        COND_TYPE_EQUAL = WDB_COND_EQ, WDBMatchExact = WDB_COND_EQ, eWDB_PEQUAL = WDB_COND_EQ,
        COND_TYPE_INCLUDE = 9, WDBMatchContains = 9, eWDB_PCONTAINS = 9,     // text contains the value
        COND_TYPE_START = 10, WDBMatchStartsWith = 10, eWDB_PMATCH = 10,     // text starts with the value
        WDBCT_PHRASING_MATCH = 11,                                           // keyword expression matches
        eWDB_PEXISTS = 12,                                                   // the header exists
        eWDB_PNOTMATCH = 13,                                                 // keyword expression does not match
        WDBCT_IPADDR = WDB_COND_GE,
        WDBCT_IPADDRRABGE = WDB_COND_BT,
    }
    // rules wizard (011): an IP pair is an address with its mask, or a range start with its end
    public enum WDBIPPair
    {
        WDB_IP_PAIR_IP_SUBNET = 0,
        WDB_IP_PAIR_RANGE = 1,
        wdbippClusterName = WDB_IP_PAIR_IP_SUBNET,
        wdbippInterval = WDB_IP_PAIR_RANGE,
        // configuration console (007)
        IPPR_IPADDR = WDB_IP_PAIR_IP_SUBNET, eWDB_IP_SUBNET = WDB_IP_PAIR_IP_SUBNET,
        IPDestinationRanges = WDB_IP_PAIR_IP_SUBNET, WDBIPPAIR_MATCH = WDB_IP_PAIR_IP_SUBNET,
        IPPR_IPADDRRANGE = WDB_IP_PAIR_RANGE, eWDB_IP_RANGE = WDB_IP_PAIR_RANGE,
    }
    // rules wizard (011): the category of a condition
    public enum WDBCategoryType
    {
        WDBX_CAT_IPADDRESS = 1,
        WDBX_CAT_SCL = 2,
        WDBX_CAT_SMTP = 3,
    }
    // backup/restore (001): the items of a backup, as bits; Everything is every bit
    [Flags]
    public enum IMFBackup
    {
        IMFBackup_Settings = 0x01,      // main configuration store
        IMFBackup_Rules = 0x02,         // filter rules and group keys
        IMFBackup_AdvRules = 0x04,      // advanced rules
        IMFBackup_AcceptLists = 0x08,   // accept pattern lists
        IMFBackup_DenyLists = 0x10,     // deny pattern lists
        IMFBackup_Recommended = IMFBackup_Settings | IMFBackup_Rules | IMFBackup_AdvRules,
        IMFBackup_Everything = -1,
    }
    // start-up checks (002 configtypes.cfgdefs): its names for the main configuration record,
    // the archiving profiles (their "add to quarantine" flag) and their fields, cast to WDBID
    public enum GW_DERIVED_DESKID
    {
        DBDESKID_HOME = WDBID.WDBREC_IMF_CFG_ID,
        DBDESKID_ALLDOMAINRULES = WDBID.WDBREC_IMF_EMLARC_ID,
    }
    public enum GW_PROPID_HOME
    {
        HOME_AWL_ON = WDBID.WDBFLD_AWL_ENABLE_ID,
        HOME_SHOWSENDERSDOM_ON = WDBID.WDBFLD_ENABLE_LICDOMAINS_ID, // local domain list on
        HOME_QSR_ID = WDBID.WDBFLD_QDB_SRVREC_ID,       // below 0: not registered
        HOME_QTYP = WDBID.WDBFLD_QDB_TYP_ID,
        HOME_QSRV = WDBID.WDBFLD_QDB_SRV_ID,
        HOME_QDB = WDBID.WDBFLD_QDB_CATALOG_ID,
        HOME_QDBLOGIN_ON = WDBID.WDBFLD_QDB_WINSEC_ID,
    }
    public enum GW_PROPID_SYSTAG
    {
        SYSTAG_DOMAINUNPROCMON_CFG = WDBID.WDBFLD_UNPROCMON_CFG_ID,
        SYSTAG_DOMAINUNPROCPOSTMAIL = WDBID.WDBFLD_UNPROCPOSTMAIL_ID,
        SYSTAG_AWL_CHOICE = WDBID.WDBFLD_AWL_SOURCE_ID,
        SYSTAG_SRC_QUARANTINE_ON = WDBID.WDBFLD_EMLARC_QUAR_ID,
    }
    public enum GW_COL16840
    {
        COL16840_DOMAIN_LIST = WDBID.WDBFLD_LICDOMAINS_ID,
        COL16840_AWL_USERLIST = WDBID.WDBFLD_AWL_USERS_ID,
    }
    // auto-whitelist user source (WDBFLD_AWL_SOURCE_ID): names of 007 UIFormAWL and of 002
    public enum AWL
    {
        AWL_ALL_USERS = 0,
        AWL_ALL_EXCEPT = 1,
        AWL_ONLY_THESE = 2,
        AWL_ALL = AWL_ALL_USERS,
        AWL_ONLY_USERS = AWL_ONLY_THESE,
    }
    // the Exchange version on this machine (peltatix.wdbdefs.GetExchVersion)
    public enum wdbexchver_enum
    {
        WDBEXCHVER_NONE = 0,
        WDBEXCHVER_U2003 = 1,
        WDBEXCHVER_U2K3_32 = 2,
        WDBEXCHVER_E2007 = 3,
    }
    /// <summary>
    /// Member order fixes the vtable slots of an IUnknown interface; reordering, inserting or
    /// removing a method calls the wrong native entry.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("1DA3AC99-ED28-46E0-97DC-FF64717A3F2E")]
    public interface IWDBRecList
    {
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetCount([In] WDBID PropID);
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void AddNew([In] WDBID PropID, [In][MarshalAs(UnmanagedType.Struct)] object newVal);
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Remove([In] WDBID PropID, [In] int index);
    }
    // quarantine server library (012 FenraLor): the quarantine database types, and the names
    // under which it reads the engine's message record (MIMEDAT_STR) and processor result
    // (EMLPROC_STR, with its attachment, header, rule-hit and keyword-hit records)
    public enum QDBTyp
    {
        notsupported = 0,
        sqlserver2005 = 1,
        sqlserver2008 = 2,
        RDBMS_MSJET = 3,
        RDBMS_UNKNOWN = notsupported,
        RDBMS_MSSQL2005 = sqlserver2005,
        RDBMS_MSSQL2008 = sqlserver2008,
        // start-up checks (002 cfgdefs): SQL Server, 2005 or later
        QDB_HOME_QTYP_MSQL = sqlserver2005,
    }
    // quarantine users (010 QDBUsers, 014's user wizard, 007's user page): a web user's rights
    // mask. Bit 0 is the sign-in flag; the roles are the rights sets of the wizard's role list
    // (User = QUSRCFG.CreateUser's default 0x1204, Admin_RD 0xE002, Reporter 0xC000)
    [Flags]
    public enum QDBRight
    {
        QDB_RIGHT_SIGNIN = 0x0001, WDBRight_Enabled = QDB_RIGHT_SIGNIN, qdbrFlagRead = QDB_RIGHT_SIGNIN,
        RR_SUSPENDED = QDB_RIGHT_SIGNIN,
        RR_ADMIN_RO = 0x0002,           // view every email
        RR_USER_RO = 0x0004,            // view the user's own emails
        RR_USER_RESUB_RECIP = 0x0010,
        RR_USER_DEL_ANY = 0x0100,
        RR_USER_DEL_ADDR = 0x0200,
        RR_USER_DEL_RECIP = 0x0400,
        RR_USER_RESUB_ANY = 0x0800,
        RR_USER_RESUB_ADDR = 0x1000,
        RR_GLOBSAM_READ = 0x2000,       // view the message-processing details
        RR_USER_SPAM_GEN = 0x4000,
        RR_USER_SPAM_DETAIL = 0x8000,
        RR_REPORTING = RR_USER_SPAM_GEN | RR_USER_SPAM_DETAIL,
        RR_ADMIN_SPAM_SUP = RR_ADMIN_RO | RR_GLOBSAM_READ | RR_REPORTING,
        RR_ADMIN = RR_ADMIN_SPAM_SUP | RR_USER_DEL_ANY | RR_USER_RESUB_ANY,
        QDB_RIGHT_READ = RR_USER_RO,
        QDB_RIGHTS_USER = RR_USER_RO | RR_USER_DEL_ADDR | RR_USER_RESUB_ADDR,
        QDB_RIGHTS_ADMIN = RR_ADMIN,
    }
    // 014's EmailAddressesForm: the user record's fields that the wizard sets
    public static class QSPDEFINES
    {
        public const WDBID ID_QUSER_EADDRESS = WDBID.WDBID_QEML_ADDR_LST;
        public const WDBID ID_QUSER_PASWORD = WDBID.WDBID_QUSR_USR_PASSWD;
        public const WDBID ID_QUSER_RIGHTS = WDBID.WDBID_QUSR_USR_ACC;
    }
    public static class MIMEDAT_STR
    {
        public const WDBID ATT_IP = WDBID.WDBFLD_IMFTMSG_IP_ID;
        public const WDBID ATT_IP_PROTO = WDBID.WDBFLD_IMFTMSG_IPTYPE_ID;
        public const WDBID ATT_EHLO = WDBID.WDBFLD_IMFTMSG_EHLO_ID;
        public const WDBID ATT_SENDER = WDBID.WDBFLD_IMFTMSG_FROM_ID;
        public const WDBID ATT_WHITELISTED = WDBID.WDBFLD_IMFTMSG_WHITE_ID;
        public const WDBID ATT_AUTHENTICATED = WDBID.WDBFLD_IMFTMSG_AUTH_ID;
        public const WDBID ATT_RECIP_LIST = WDBID.WDBFLD_IMFTMSG_RCPT_ID;
        public const WDBID ATT_HDR_NAME = WDBID.WDBFLD_HEADER_ID;
        public const WDBID ATT_HDR_VALUE = WDBID.WDBFLD_VALUE_ID;
        public const WDBID ATT_ATTACH_NAME = WDBID.WDBFLD_ATTACH_NAME_ID;
        public const WDBID ATT_ATTACH_TYPE = WDBID.WDBFLD_ATTACH_TYP_ID;
        public const WDBID ATT_ATTACH_SIZE = WDBID.WDBFLD_ATTACH_SIZE_ID;
    }
    public static class EMLPROC_STR
    {
        public const WDBID ATT_IS_SPASS = WDBID.WDBFLD_QRPTONLY_ID;
        public const WDBID ATT_ARCH_PATH = WDBID.WDBFLD_ARCHFILE_ID;
        public const WDBID ATT_SCL = WDBID.WDBFLD_SCL_ID;
        public const WDBID ATT_SCL_NEW = WDBID.WDBFLD_SCLNEW_ID;
        public const WDBID ATT_SCL_OPR = WDBID.WDBFLD_OPER_ID;
        public const WDBID ATT_SCL_CHG = WDBID.WDBFLD_SCLCHG_ID;
        public const WDBID ATT_EML_ACTION = WDBID.WDBFLD_ACTOP_ID;
        public const WDBID ATT_EML_RPT = WDBID.WDBFLD_ACTRPT_ID;
        public const WDBID ATT_JOBS_DONE = WDBID.WDBFLD_JOBTYPES_ID;
        public const WDBID ATT_JOBS_FAILED = WDBID.WDBFLD_JOBSFAILED_ID;
        public const WDBID ATT_JOB_TIME = WDBID.WDBFLD_JOBTIME_ID;
        public const WDBID ATT_BODY = WDBID.WDBFLD_BDYTXT_ID;
        public const WDBID ATT_LOG_FILE = WDBID.WDBFLD_LOGFILE_ID;
        public const WDBID ATT_KRPT_FILE = WDBID.WDBFLD_KRPTFILE_ID;
        public const WDBID ATT_AREPLY_RPT = WDBID.WDBFLD_ARPLYRPT_ID;
        public const WDBID ATT_ATTACH_LIST = WDBID.WDBFLD_ATTACH_LIST_ID;
        public const WDBID ATT_SENDER_LIST = WDBID.WDBFLD_SENDER_LIST_ID;
        public const WDBID ATT_HEADER_LIST = WDBID.WDBFLD_HDRPART_LIST_ID;
        public const WDBID ATT_QRULE_LIST = WDBID.WDBFLD_RULEHIT_LIST_ID;
        public const WDBID ATT_QRULE_SCL_OPR = WDBID.WDBFLD_OPER_ID;
        public const WDBID ATT_QRULE_SCL_CHG = WDBID.WDBFLD_SCLCHG_ID;
        public const WDBID ATT_HITS = WDBID.WDBFLD_KEYHIT_LIST_ID;
        public const WDBID ATT_HITS_HDR = WDBID.WDBFLD_HEADER_ID;
        public const WDBID ATT_HITS_EXP = WDBID.WDBFLD_KEYHIT_CSS_EXPR_ID;
        public const WDBID ATT_HITS_PART = WDBID.WDBFLD_KEYHIT_CSS_SRC_ID;
    }
    [ComImport]
    [Guid("2A84024E-C566-43F4-9CE1-F806AF90CE10")]
    public interface IWDBRec
    {
        /// <summary>
        /// PropData is exposed as an indexer keyed by WDBID, and DispId 0 makes it the default
        /// member; get_PropDat and set_PropDat below are the same property as plain methods.
        /// </summary>
        [DispId(0)]
        object this[[In] WDBID PropID]
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)] [MethodImplAttribute(MethodImplOptions.InternalCall)] get;
            [DispId(0)] [param: In] [param: MarshalAs(UnmanagedType.Struct)] [MethodImplAttribute(MethodImplOptions.InternalCall)] set;
        }
        [DispId(1)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetType([In] WDBID Type);
        [DispId(2)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Clear();
        object get_PropDat([In] WDBID PropID);
        void set_PropDat([In] WDBID PropID, [In] object newVal);
    }
    // configuration console (007): schedules, paths, DNS source, the validation and import
    // codes, and the character sets that can be blocked
    [Flags]
    public enum WDBScheduleDay
    {
        WDBSD_SUNDAY = 0x40, WDBSD_MONDAY = 0x01, WDBSD_TUESDAY = 0x02, WDBSD_WEDNESDAY = 0x04,
        WDBSD_THURSDAY = 0x08, WDBSD_FRIDAY = 0x10, WDBSD_SATURDAY = 0x20,   // as UIFormSCLRulesExternal reads them
        sunday = WDBSD_SUNDAY, monday = WDBSD_MONDAY, tuesday = WDBSD_TUESDAY, wednesday = WDBSD_WEDNESDAY,
        thursday = WDBSD_THURSDAY, friday = WDBSD_FRIDAY, saturday = WDBSD_SATURDAY,
        WDBScheduleSUN = WDBSD_SUNDAY, WDBScheduleMON = WDBSD_MONDAY, WDBScheduleTUE = WDBSD_TUESDAY,
        WDBScheduleWED = WDBSD_WEDNESDAY, WDBScheduleTHU = WDBSD_THURSDAY, WDBScheduleFRI = WDBSD_FRIDAY,
        WDBScheduleSAT = WDBSD_SATURDAY,
    }
    public enum WDBMainSchedType { WDBMST_DAYS = 0, WDBMST_MONTH = 1, days = WDBMST_DAYS, months = WDBMST_MONTH }
    public enum WDBMainSchedWeek
    {
        WDBMSW_FIRST = 0, WDBMSW_SECOND = 1, WDBMSW_THIRD = 2, WDBMSW_FOURTH = 3,
        first = WDBMSW_FIRST, second = WDBMSW_SECOND, third = WDBMSW_THIRD, fourth = WDBMSW_FOURTH,
    }
    public enum WDBMainSchedWeekDay
    {
        WDBMSWD_SUNDAY = 0, WDBMSWD_MONDAY = 1, WDBMSWD_TUESDAY = 2, WDBMSWD_WEDNESDAY = 3,
        WDBMSWD_THURSDAY = 4, WDBMSWD_FRIDAY = 5, WDBMSWD_SATURDAY = 6,
        sunday = WDBMSWD_SUNDAY, monday = WDBMSWD_MONDAY, tuesday = WDBMSWD_TUESDAY, wednesday = WDBMSWD_WEDNESDAY,
        thursday = WDBMSWD_THURSDAY, friday = WDBMSWD_FRIDAY, saturday = WDBMSWD_SATURDAY,
    }
    public enum WDBScheduleType { WDBScheduleFixed = 0, WDBScheduleCustom = 1 }
    public enum WDBMainPathType
    {
        PTCOMMON = 0,               // the common (maintenance) folder
        PTAPPSPECIFIC = 1,          // this server's folder
        PTOVERRIDE = 2,             // a path of the user's
        WDBVAL_MAINPATH_MAINTENANCE = PTCOMMON,
        WDBVAL_MAINPATH_OVERRIDE = PTOVERRIDE,
    }
    public enum WDBDnsSrc
    {
        WDBDnsSrc_AllAdapters = 0, WDBDnsSrc_ThisAdapter = 1, WDBDnsSrc_Custom = 2,
        wdb_active_adaptor = WDBDnsSrc_ThisAdapter, wdb_provided_list = WDBDnsSrc_Custom,
    }
    public enum WDBValidType { WV_IP = 1, IpRange = 2 }
    public enum WDBSetType { WDBAppend = 1 }
    /// <summary>Exchange settings as the console shows them: actions, and flag bits.</summary>
    public enum WDBExchConfig
    {
        C_ACTION_ACCEPT = 0, C_ACTION_DELETE = 1, C_ACTION_REJECT = 2,
        ConfAllow = 0x01,                           // an RBL is used
        ConfVSShield = 0x02,                        // a virtual server is protected
        C_ACTION_DENY_RECIPIENT = 0x04,             // a virtual server filters recipients
        C_ACTION_VS_SENDER_ID = 0x08,               // a virtual server checks the sender ID
        XCFG_CONTENTFILTERFLAGS_ENABLED = 0x01,     // a content filter exception is enabled
    }
    public enum WDB_ERROR { SUCCESS = 0, SOMEICONVERTED = 1, FAILED = 2 }
    [Flags]
    public enum WDBCharset
    {
        WDBVAL_LANG_ARABIC = 0x0001, WDBVAL_LANG_BALTIC = 0x0002, WDBVAL_LANG_CENTRALEUROPEAN = 0x0004,
        WDBVAL_LANG_CHINESESIMPLIFIED = 0x0008, WDBVAL_LANG_CHINESETRADITIONAL = 0x0010,
        WDBVAL_LANG_CYRILLIC = 0x0020, WDBVAL_LANG_GREEK = 0x0040, WDBVAL_LANG_HEBREW = 0x0080,
        WDBVAL_LANG_JAPANESE = 0x0100, WDBVAL_LANG_KOREAN = 0x0200, WDBVAL_LANG_THAI = 0x0400,
        WDBVAL_LANG_TURKISH = 0x0800, WDBVAL_LANG_VIETNAMESE = 0x1000,
    }

}
