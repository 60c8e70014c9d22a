using System.Runtime.InteropServices;

namespace wdbnet20
{
    /// <summary>
    /// The one numbering of the WDB vocabulary for every part that uses the engine. Keep every
    /// value as it is: a caller's other name for a field is an alias with the value it means.
    /// </summary>
    public enum WDBID
    {
        /// <summary>
        /// Zero is reserved for "no field", so an uninitialised WDBID variable never names a real
        /// record or field.
        /// </summary>
        WDBFLD_INVALID        = 0,              // invalid field
        /// <summary>
        /// Record identifiers share the 0x0010 upper word and are numbered upward from 0x0001. The
        /// generic record takes the top low-word value 0xFFFF so it stays apart from that sequence.
        /// </summary>
        WDBREC_UNK_ID         = 0x0010FFFF,     // generic record
        WDBREC_FILE_ID        = 0x00100001,     // database file record
        WDBREC_HDRRULE_ID     = 0x00100002,     // header rule
        WDBREC_RULESET_ID     = 0x00100003,     // ruleset for keyword scoring
        WDBREC_COND_RULE_ID   = 0x00100004,     // conditional rule in a ruleset
        WDBREC_ACT_RULE_ID    = 0x00100005,     // action in a ruleset
        WDBREC_MATCH_RULE_ID  = 0x00100006,     // wildcard match rule in a cond-rule

        WDBREC_TEMPLATE_ID    = 0x00100007,     // UI template
        WDBREC_ENUM_TYPE_ID   = 0x00100008,     // an enumerator type used by UI

        WDBREC_INFO_FIXEDWIDTH_ID = 0x00100009, // some UI type
        WDBREC_INFO_TEXTRUN_ID    = 0x0010000a, // some UI type
        WDBREC_INFO_NUMBER_ID     = 0x0010000b, // some integer UI type
        WDBREC_INFO_DECIMAL_ID    = 0x0010000c, // some real UI type
        WDBREC_INFO_DATETIME_ID   = 0x0010000d, // some date UI type
        WDBREC_INFO_CURRENCY_ID   = 0x0010000e, // some monetary UI type
        WDBREC_INFO_FLAG_ID       = 0x0010000f, // YES/NO flag UI type
        WDBREC_INFO_ENUM_ID       = 0x00100010, // enumerator UI type
        WDBREC_INFO_LIST_ID       = 0x00100011, // simple list descriptor for string UI type

        WDBREC_DESC_NULL_ID       = 0x00100012, // descriptor for WDBREC_INFO_TEXTRUN_ID
        WDBREC_DESC_FIXEDTEXT_ID  = 0x00100013, // descriptor for WDBREC_INFO_TEXTRUN_ID
        WDBREC_DESC_CHAR_ID       = 0x00100014, // descriptor for WDBREC_INFO_TEXTRUN_ID
        WDBREC_DESC_ONEOF_ID      = 0x00100015, // descriptor for WDBREC_INFO_TEXTRUN_ID
        WDBREC_DESC_FIXEDWIDTH_ID = 0x00100016, // descriptor for WDBREC_INFO_FIXEDWIDTH_ID
        WDBREC_DESC_ANYTEXT_ID    = 0x00100017, // descriptor for WDBREC_INFO_FIXEDWIDTH_ID
        WDBREC_DESC_REGEX_ID      = 0x00100018, // descriptor for WDBREC_INFO_FIXEDWIDTH_ID

        /// <summary>
        /// New record types go at the end with the next free number. Renumbering an existing entry
        /// changes the value any caller passes for it.
        /// </summary>
        WDBREC_EXCH_CFG_ID        = 0x00100019, // Exchange intf configuration
        WDBREC_EXCH_VS_ID         = 0x0010001a, // virus scanner configuration
        WDBREC_EXCH_RBL_ID        = 0x0010001b, // RBL configuration

        WDBREC_IMFTUNE_ENV_ID     = 0x0010001c, // IMF transport environment record
        WDBREC_IMFTUNE_MSG_ID     = 0x0010001d, // IMF current message record

        WDBREC_EXCH07_CFG_ID      = 0x0010001e, // Exchange 2007 interface configuration

        WDBREC_IMF_CFG_ID         = 0x0010001f, // IMF configuration
        WDBREC_IMF_EMLHND_ID      = 0x00100020, // IMF email actions record
        WDBREC_IMF_EMLLOG_ID      = 0x00100021, // IMF logging record
        WDBREC_IMF_EMLRPL_ID      = 0x00100022, // IMF reply record
        WDBREC_IMF_EMLARC_ID      = 0x00100023, // IMF archive record
        WDBREC_IMF_SCLRANGE_ID    = 0x00100024, // IMF SCL range record
        WDBREC_IMF_SCLCFG_ID      = 0x00100025, // IMF SCL actions configuration
        WDBREC_IMF_EMLKRPT_ID     = 0x00100026, // IMF keyword reporting record

        WDBREC_KEYHIT_ID          = 0x00100027, // keyword hit structure
        WDBREC_RULEHIT_ID         = 0x00100028, // rule condition hit structure
        WDBREC_HDRPART_ID         = 0x00100029, // matched parts of headers structure
        WDBREC_PROCRES_ID         = 0x0010002a, // processor result structure
        WDBREC_ATTACH_ID          = 0x0010002b, // attachment record structure

        WDBREC_QUSERINFO_ID       = 0x0010002c, // quarantine user info structure
        WDBREC_QUSR_ID            = 0x0010002d, // quarantine user record
        WDBREC_QUSRAD_ID          = 0x0010002e, // quarantine user directory record
        WDBREC_QUSREML_ID         = 0x0010002f, // quarantine user email record
        WDBREC_QSRV_ID            = 0x00100030, // quarantine server record

        WDBREC_DNSLIST_ID         = 0x00100031, // DNSL lookup service

        // --- record fields ---

        WDB_CFG_FILENAME      = 0x00031001,
        /// <summary>
        /// Same kind bits as WDBFLD_ENABLED_ID and the other yes/no fields.
        /// </summary>
        WDB_CFG_ISINIT        = 0x00021002,
        WDB_CFG_USN           = 0x00011003,     // update sequence number
        WDB_CFG_VER           = 0x00011004,
        WDB_CFG_UID           = 0x00031005,
        WDB_CFG_NEXTPOS       = 0x00011006,     // for internal use

        WDB_CFG_STR0          = 0x00031007,
        WDB_CFG_STR1          = 0x00031008,
        WDB_CFG_STR2          = 0x00031009,
        WDB_CFG_STR3          = 0x0003100a,
        WDB_CFG_STR4          = 0x0003100b,

        WDB_CFG_DWORD0        = 0x0001100c,
        WDB_CFG_DWORD1        = 0x0001100d,
        WDB_CFG_DWORD2        = 0x0001100e,
        WDB_CFG_DWORD3        = 0x0001100f,
        WDB_CFG_DWORD4        = 0x00011010,

        WDB_CFG_ENABLED       = 0x00021011,
        WDB_CFG_COMMIT        = 0x00021012,

        WDB_CFG_TYPEM         = 0x00021013,
        WDB_CFG_IMPSTAMP      = 0x00031014,
        WDB_CFG_TYPEN         = 0x00021015,

        /// <summary>
        /// These fields use low words from 0x8000 up. That keeps them out of the range used by the
        /// ordinary WDBFLD_ fields below.
        /// </summary>
        WDBFLD_INTR_RECID_ID    = 0x00018001,
        WDBFLD_INTR_MINSZ_ID    = 0x00018002,
        WDBFLD_INTR_POS_ID      = 0x00018003,
        WDBFLD_INTR_POSNEXT_ID  = 0x00018004,
        WDBFLD_INTR_SIZE_ID     = 0x00018005,
        WDBFLD_INTR_MD5_ID      = 0x00038006,
        WDBFLD_INTR_TRACE_ID    = 0x00028007,
        WDBFLD_INTR_POS2_ID     = 0x00018008,
        /// <summary>
        /// This field leaves the 0x8001-0x8008 run and starts at 0x8101.
        /// </summary>
        WDBFLD_INTR_KSETSIG_ID  = 0x00038101,

        /// <summary>
        /// The low word of each WDBFLD_ code is unique across the table. The upper bits carry the
        /// value kind, for example 0x0001 for numbers such as USN and VER, and 0x0003 for text such
        /// as NAME and UID.
        /// </summary>
        WDBFLD_USN_ID               = 0x00010001, // update sequence number
        WDBFLD_VER_ID               = 0x00010002, // record version
        WDBFLD_NAME_ID              = 0x00030003, // record name
        WDBFLD_UID_ID               = 0x00030004, // unique ID field
        /// <summary>
        /// Padding is the only field here with kind 0x000a.
        /// </summary>
        WDBFLD_PAD_ID               = 0x000a0005, // padding

        WDBFLD_ENABLED_ID           = 0x00020006, // enabled flag
        WDBFLD_TYPEM_ID             = 0x00020007, // record match type
        WDBFLD_IMPSTAMP_ID          = 0x00030008, // time/date import stamp
        WDBFLD_TYPEN_ID             = 0x00020009, 

        WDBFLD_SET_STR0_ID          = 0x00030032, // generic custom string set
        WDBFLD_SET_STR1_ID          = 0x00030033,
        WDBFLD_SET_STR2_ID          = 0x00030034,
        WDBFLD_SET_STR3_ID          = 0x00030035,
        WDBFLD_SET_STR4_ID          = 0x00030036,
        WDBFLD_SET_STR5_ID          = 0x00030037,
        WDBFLD_SET_STR6_ID          = 0x00030038,
        WDBFLD_SET_STR7_ID          = 0x00030039,
        WDBFLD_SET_STR8_ID          = 0x0003003a,
        WDBFLD_SET_STR9_ID          = 0x0003003b,

        WDBFLD_SET_DWORD0_ID        = 0x0001003c, // generic custom dword set
        WDBFLD_SET_DWORD1_ID        = 0x0001003d,
        WDBFLD_SET_DWORD2_ID        = 0x0001003e,
        WDBFLD_SET_DWORD3_ID        = 0x0001003f,
        WDBFLD_SET_DWORD4_ID        = 0x00010040,
        WDBFLD_SET_DWORD5_ID        = 0x00010041,
        WDBFLD_SET_DWORD6_ID        = 0x00010042,
        WDBFLD_SET_DWORD7_ID        = 0x00010043,
        WDBFLD_SET_DWORD8_ID        = 0x00010044,
        WDBFLD_SET_DWORD9_ID        = 0x00010045,

        WDBFLD_HEADER_ID            = 0x00030064,
        WDBFLD_VALUE_ID             = 0x00030065,
        WDBFLD_COND_ID              = 0x00010066, // condition index
        WDBFLD_OPER_ID              = 0x00010067, // operation specifier
        WDBFLD_SCL_ID               = 0x00010068, // SCL specifier
        WDBFLD_WHEN_ID              = 0x00010069, // timestamp specifier
        WDBFLD_PRIO_ID              = 0x0001006a, // priority index
        WDBFLD_IPADDR_ID            = 0x0001006b, // ipv4 host
        WDBFLD_IPMASK_ID            = 0x0001006c, // ipv4 netmask
        WDBFLD_COMMENT_ID           = 0x0003006d,
        /// <summary>
        /// Dates carry kind 0x0006, like the MIN/MAX/DEF number fields and WDBFLD_JOBTIME_ID.
        /// </summary>
        WDBFLD_CREATEDATE_ID        = 0x0006006e,
        WDBFLD_CHANGEDATE_ID        = 0x0006006f,
        /// <summary>
        /// Kind 0x0004 differs from the plain-string kind 0x0003 used by WDBFLD_VALUE_ID.
        /// </summary>
        WDBFLD_WVALUE_ID            = 0x00040070, // wildcard match value
        WDBFLD_SETTYPE_ID           = 0x000100c8, // custom string set group

        /// <summary>
        /// Three slots per weekday, MON1..SUN3, numbered contiguously from 0xc9 to 0xdd. Code that
        /// steps through them by offset depends on that order, so keep it.
        /// </summary>
        WDBFLD_MON1_ID              = 0x000100c9, // schedule values
        WDBFLD_MON2_ID              = 0x000100cA,
        WDBFLD_MON3_ID              = 0x000100cB,
        WDBFLD_TUE1_ID              = 0x000100cC,
        WDBFLD_TUE2_ID              = 0x000100cD,
        WDBFLD_TUE3_ID              = 0x000100cE,
        WDBFLD_WED1_ID              = 0x000100cf,
        WDBFLD_WED2_ID              = 0x000100d0,
        WDBFLD_WED3_ID              = 0x000100d1,
        WDBFLD_THR1_ID              = 0x000100d2,
        WDBFLD_THR2_ID              = 0x000100d3,
        WDBFLD_THR3_ID              = 0x000100d4,
        WDBFLD_FRI1_ID              = 0x000100d5,
        WDBFLD_FRI2_ID              = 0x000100d6,
        WDBFLD_FRI3_ID              = 0x000100d7,
        WDBFLD_SAT1_ID              = 0x000100d8,
        WDBFLD_SAT2_ID              = 0x000100d9,
        WDBFLD_SAT3_ID              = 0x000100da,
        WDBFLD_SUN1_ID              = 0x000100db,
        WDBFLD_SUN2_ID              = 0x000100dc,
        WDBFLD_SUN3_ID              = 0x000100dd,
        WDBFLD_SCHEDTYPE_ID         = 0x000100de,
        WDBFLD_SCHEDTIME_ID         = 0x000100df,
        WDBFLD_SCHEDDAYS_ID         = 0x000100e0,

        WDBFLD_EX_HIT_ID            = 0x0002012c,
        /// <summary>
        /// List fields set 0x01 in the top byte. Each has an _OBJ_ companion numbered one higher
        /// that carries kind 0x0011. The byte below the top byte matches the kind of the elements:
        /// 0x03 for a string list, 0x06 for a QWORD list.
        /// </summary>
        WDBFLD_STRLIST_ID           = 0x0103012d,
        WDBFLD_STRLIST_OBJ_ID       = 0x0011012e,
        WDBFLD_NOREPORT_ID          = 0x0002012F,
        WDBFLD_QWORDLIST_ID         = 0x01060130,
        WDBFLD_QWORDLIST_OBJ_ID     = 0x00110131,

        WDBFLD_UI_ID                = 0x00010132,

        WDBFLD_PERCENT_ID           = 0x00010190,

        /// <summary>
        /// A top byte of 0x01 with element kind 0x10 makes a list of records. 0x0010 is the upper
        /// word shared by the WDBREC_ identifiers.
        /// </summary>
        WDBFLD_CONDLIST_ID          = 0x011001f4,
        WDBFLD_CONDLIST_OBJ_ID      = 0x001101f5,
        WDBFLD_EXEPLIST_ID          = 0x011001f6,
        WDBFLD_EXEPLIST_OBJ_ID      = 0x001101f7,

        /// <summary>
        /// The action fields carry 0x0010, the same upper word as the record identifiers.
        /// </summary>
        WDBFLD_ACTION_ID            = 0x001001f8,
        WDBFLD_ACTIONEX_ID          = 0x001001f9,

        WDBFLD_UITYPE_ID            = 0x000101FA,
        WDBFLD_CATEGORY_ID          = 0x000101FB,

        WDBFLD_SUMMARY_ID           = 0x000301fc,

        WDBFLD_TEXTWIDTH_ID         = 0x00010258,
        WDBFLD_SKIPWHITE_ID         = 0x00020259,
        WDBFLD_STRIPWHITE_ID        = 0x0002025a,
        WDBFLD_MULTILINE_ID         = 0x0002025b,
        WDBFLD_DOVALIDATE_ID        = 0x0002025c,
        WDBFLD_REGEX_ID             = 0x0003025d,
        WDBFLD_NOTEMPTY_ID          = 0x0002025e,
        WDBFLD_DEFTEXT_ID           = 0x0003025f,
        WDBFLD_SIGNED_ID            = 0x00020260,
        WDBFLD_SIGN_PLUS_ID         = 0x00020261,
        WDBFLD_SIGN_MINUS_ID        = 0x00020262,
        WDBFLD_SIGN_BRACKETS_ID     = 0x00020263,
        WDBFLD_SIGN_DEFPLUS_ID      = 0x00020264,
        WDBFLD_SIGN_SPACES_ID       = 0x00020265,

        // number type

        WDBFLD_MINNUM_ID            = 0x00060266,
        WDBFLD_MAXNUM_ID            = 0x00060267,
        WDBFLD_DEFNUM_ID            = 0x00060268,

        // decimal type

        WDBFLD_DECTYPE_ID           = 0x00010269,
        WDBFLD_MINDEC_M_ID          = 0x0006026a,
        WDBFLD_MINDEC_E_ID          = 0x0001026b,
        WDBFLD_MAXDEC_M_ID          = 0x0006026c,
        WDBFLD_MAXDEC_E_ID          = 0x0001026d,
        WDBFLD_DEFDEC_M_ID          = 0x0006026e,
        WDBFLD_DEFDEC_E_ID          = 0x0001026f,

        // flag type

        WDBFLD_FLAGTYPE_ID          = 0x00010270,
        WDBFLD_FLAGYES_ID           = 0x00030271,
        WDBFLD_FLAGNO_ID            = 0x00030272,
        WDBFLD_DEFFLAG_ID           = 0x00020273,

        // enum type

        WDBFLD_ENUMLIST_ID          = 0x01100274,
        WDBFLD_ENUMLIST_OBJ_ID      = 0x00110275,
        WDBFLD_DEFENUM_ID           = 0x00060276,

        WDBFLD_EXTRAWHITE_ID        = 0x00020277,
        WDBFLD_LISTSEP_ID           = 0x00010278,
        WDBFLD_CUSTOMSEP_ID         = 0x00010279,
        WDBFLD_TXTQUALIFIER_ID      = 0x0001027a,
        WDBFLD_CUSTOMQUA_ID         = 0x0001027b,

        WDBFLD_FIXEDTEXT_ID         = 0x0003027c,
        WDBFLD_SPECIALCHAR_ID       = 0x0001027d,
        WDBFLD_CUSTOMCHAR_ID        = 0x0001027e,
        WDBFLD_REPEAT_ID            = 0x0001027f,
        WDBFLD_REPEATLO_ID          = 0x00010280,
        WDBFLD_REPEATHI_ID          = 0x00010281,

        WDBFLD_ELEMLIST_ID          = 0x01100282,
        WDBFLD_ELEMLIST_OBJ_ID      = 0x00110283,

        WDBFLD_ENUMTEXT_ID          = 0x000302BC,
        WDBFLD_ENUMNUM_ID           = 0x000602BD,

        /// <summary>
        /// These codes are written without leading zeros. 0x30320 equals 0x00030320, so they are
        /// text fields like the rest of kind 0x0003.
        /// </summary>
        WDBFLD_EXORGDN_ID           = 0x30320,
        WDBFLD_IMFDN_ID             = 0x30321,
        WDBFLD_SMTPDN_ID            = 0x30322,
        WDBFLD_CONFILTERDN_ID       = 0x30323,
        WDBFLD_ADDRFILTERDN_ID      = 0x30324,
        WDBFLD_POLICYDN_ID          = 0x30325,

	    /// <summary>
	    /// STORELEVEL and GWAYLEVEL are numeric (kind 0x0001). Compare them against WDBSCL values.
	    /// </summary>
	    WDBFLD_STORELEVEL_ID        = 0x0001032A,
	    WDBFLD_GWAYLEVEL_ID         = 0x0001032B,
	    WDBFLD_IMF_ACT_ID           = 0x0001032C,
	    WDBFLD_ARCHIVEDIR_ID        = 0x0003032D,
	    WDBFLD_SCLHEADER_ID         = 0x0002032E,

        WDBFLD_AUTHSESSION_ID       = 0x0002032F,

	    WDBFLD_IMFVER_ID            = 0x00010330,
	    WDBFLD_IMFENABLED_ID        = 0x00020331,
	    WDBFLD_SENDERID_ACT_ID      = 0x00010332,
	    WDBFLD_VALIDRECIP_ID        = 0x00020333,
	    WDBFLD_EXCFG_HR_ID          = 0x00010334,
	    WDBFLD_OTHER_HR_ID          = 0x00010335,
	    WDBFLD_PICKUP_ID            = 0x00030336,
        /// <summary>
        /// VS_LIST and RBL_LIST are record lists, like the other lists with element kind 0x10.
        /// </summary>
        WDBFLD_VS_LIST_ID           = 0x0110033e,
        WDBFLD_VS_LIST_OBJ_ID       = 0x0011033f,
        WDBFLD_RBL_LIST_ID          = 0x01100340,
        WDBFLD_RBL_LIST_OBJ_ID      = 0x00110341,
        /// <summary>
        /// The IP allow and deny lists, and the FROM, RCPT and domain lists, are string lists with
        /// kind 0x03 elements, not numeric address lists.
        /// </summary>
        WDBFLD_IPALLOW_ID           = 0x01030342,
        WDBFLD_IPALLOW_OBJ_ID       = 0x00110343,
        WDBFLD_IPDENY_ID            = 0x01030344,
        WDBFLD_IPDENY_OBJ_ID        = 0x00110345,
        WDBFLD_FROMDENY_ID          = 0x01030346,
        WDBFLD_FROMDENY_OBJ_ID      = 0x00110347,
        WDBFLD_RECPDENY_ID          = 0x01030348,
        WDBFLD_RECPDENY_OBJ_ID      = 0x00110349,
        WDBFLD_DOMAINS_ID           = 0x0103034a,
        WDBFLD_DOMAINS_OBJ_ID       = 0x0011034b,
        WDBFLD_QUARLEVEL_ID         = 0x00010352,
        WDBFLD_REJLEVEL_ID          = 0x00010353,
        WDBFLD_DELLEVEL_ID          = 0x00010354,
        WDBFLD_QUARENABLED_ID       = 0x00020355,
        WDBFLD_REJENABLED_ID        = 0x00020356,
        WDBFLD_DELENABLED_ID        = 0x00020357,
        WDBFLD_QUARADDR_ID          = 0x00030358,
        WDBFLD_AGENTINST_ID         = 0x00020359,
        WDBFLD_VSID_ID              = 0x0003035c,
        WDBFLD_VSNAME_ID            = 0x0003035d,
        WDBFLD_VSINST_ID            = 0x0003035e,
        WDBFLD_VSIP_ID              = 0x0003035f,
        WDBFLD_VSPORT_ID            = 0x00030360,
        WDBFLD_VSGUID_ID            = 0x00030361,
        WDBFLD_VSFLAGS_ID           = 0x00010362,
        WDBFLD_RBLNAME_ID           = 0x00030367,
        WDBFLD_RBLFQDN_ID           = 0x00030368,
        WDBFLD_RBLFLAGS_ID          = 0x00010369,
        WDBFLD_EXCHVER_ID           = 0x00010384,
        WDBFLD_LICCRACK_ID          = 0x00020385,
        WDBFLD_PROCAUTH_ID          = 0x00020386,
        WDBFLD_IMFTMSG_IP_ID        = 0x0003038E,
        WDBFLD_IMFTMSG_EHLO_ID      = 0x0003038F,
        WDBFLD_IMFTMSG_FROM_ID      = 0x00030390,
        WDBFLD_IMFTMSG_RCPT_ID      = 0x01030391,
        WDBFLD_IMFTMSG_RCPT_OBJ_ID  = 0x00110392,
        WDBFLD_IMFTMSG_AUTH_ID      = 0x00020393,
        WDBFLD_IMFTMSG_WHITE_ID     = 0x00020394,
        WDBFLD_IMFTMSG_SCL_ID       = 0x00010395,
        WDBFLD_IMFTMSG_NOSCL_ID     = 0x00020396,
        WDBFLD_IMFTMSG_ULVL_ID      = 0x00010397,
        WDBFLD_IMFTMSG_IPTYPE_ID    = 0x00010398,
        WDBFLD_IMFTMSG_SCLPOS_ID    = 0x00010399,
        WDBFLD_IMFTMSG_SCL_RPT_ID   = 0x0003039A,

        /// <summary>
        /// The low word jumps to 0x03e8 here. The archive, log, report and licence groups that
        /// follow each start at their own block, such as 0x041a, 0x044c and 0x047e.
        /// </summary>
        WDBFLD_AUTOINIT_ID          = 0x000203e8, // autoinit session flag

        WDBFLD_MAIN_ARCHDIR_ID      = 0x0003041a, // main archive directory
        WDBFLD_ENABLE_ARCHBAK_ID    = 0x0002041b, // backup enable for archive
        WDBFLD_ENABLE_ARCHPURGE_ID  = 0x0002041c, // purge enable for archive
        WDBFLD_SCHEDTYP_ARCH_ID     = 0x0001041d, // backup/purge schedule type
        WDBFLD_SCHEDDAYS_ARCH_ID    = 0x0001041e, // backup/purge schedule days
        WDBFLD_SCHEDWEEK_ARCH_ID    = 0x0001041f, // backup/purge schedule weeks
        WDBFLD_SCHEDWDAY_ARCH_ID    = 0x00010420, // backup/purge schedule weekday
        WDBFLD_SCHEDTIME_ARCH_ID    = 0x00010421, // backup/purge schedule time
        WDBFLD_PURGEDAYS_ARCH_ID    = 0x00010422, // purge days for archive
        WDBFLD_BACKUPDAYS_ARCH_ID   = 0x00010423, // backup days for archive
	    WDBFLD_MAIN_LOGDIR_ID       = 0x0003044c, // main log directory
	    WDBFLD_ENABLE_LOGBAK_ID     = 0x0002044d, // backup enable for log
	    WDBFLD_ENABLE_LOGPURGE_ID   = 0x0002044e, // purge enable for log
	    WDBFLD_SCHEDTYP_LOG_ID      = 0x0001044f, // backup/purge schedule type
	    WDBFLD_SCHEDDAYS_LOG_ID     = 0x00010450, // backup/purge schedule days
	    WDBFLD_SCHEDWEEK_LOG_ID     = 0x00010451, // backup/purge schedule weeks
	    WDBFLD_SCHEDWDAY_LOG_ID     = 0x00010452, // backup/purge schedule weekday
	    WDBFLD_SCHEDTIME_LOG_ID     = 0x00010453, // backup/purge schedule time
	    WDBFLD_PURGEDAYS_LOG_ID     = 0x00010454, // purge days for log
	    WDBFLD_BACKUPDAYS_LOG_ID    = 0x00010455, // backup days for log
	    WDBFLD_MAXSIZE_LOG_ID       = 0x00010456, // max size in MB before rotating logging file
	    WDBFLD_MAXDAYS_LOG_ID       = 0x00010457, // max number of days before rotating logging file
        WDBFLD_ENABLE_KEYRPT_ID     = 0x0002047e, // enable flag for filter keyword reporting

        WDBFLD_KEYRPT_TYP_ID        = 0x0001047f, // report type
        WDBFLD_KEYRPT_PATH_ID       = 0x00030480, // output path
        WDBFLD_UNPROC_ID            = 0x000204b0, // pass-through unprocessable multiparts
        WDBFLD_UNPROC_AUTH_ID       = 0x000204b1, // pass-thru unprocessable + authenticated multiparts
        WDBFLD_EMLSEND_TYP_ID       = 0x000104CE, // email send type
        WDBFLD_EMLSEND_PICKUP_ID    = 0x000304CF, // pickup directory
        WDBFLD_EMLSEND_SRV_ID       = 0x000304d0, // server name/IP
        WDBFLD_EMLSEND_PORT_ID      = 0x000104d1, // server port
        WDBFLD_SCL_FORCE_ZERO_ID    = 0x000204d8, // force zero if no rules hit

        WDBFLD_SCL_EXCEPT_AUTH_ID   = 0x000204d9, // exempt authenticated email by keyword
        WDBFLD_SCL_EXCEPT_KEYS_ID   = 0x010304da, // keyword exceptions
        WDBFLD_SCL_EXCEPT_KEYS_OBJ_ID= 0x001104db,
        WDBFLD_SCL_EXCEPT_KEYS_ON_ID= 0x000204dc, // keyword exceptions switch

        /// <summary>
        /// The licence is held as text, kind 0x0003, so a value read back from this field is a
        /// string.
        /// </summary>
        WDBFLD_LICENSE_ID           = 0x000304e2, // license as hex string
        WDBFLD_LICENSELAST_ID       = 0x000304e3, // last license used
        WDBFLD_LICENSEUPG_ID        = 0x000304e4, // license as hex string for upgrade
        WDBFLD_ENABLE_LICDOMAINS_ID = 0x000204e8, // enable license domain restriction
        WDBFLD_ENABLE_LICDOMRCP_ID  = 0x000204e9, // enable license domain restriction using recipient domain only
        /// <summary>
        /// This list is numbered below its enable flags, which is out of step with the order of the
        /// lines. The list and its _OBJ_ companion still sit at consecutive codes, 0x04E6 and
        /// 0x04e7.
        /// </summary>
        WDBFLD_LICDOMAINS_ID        = 0x010304E6, // domain restriction list
        WDBFLD_LICDOMAINS_OBJ_ID    = 0x001104e7,
        WDBFLD_EVALEND_ID           = 0x000604EA,

        /// <summary>
        /// Server, catalog and path names here use kind 0x0004, not the 0x0003 used by most other
        /// text fields.
        /// </summary>
        WDBFLD_QDB_SRV_ID           = 0x000404F6, // quarantine server name
        WDBFLD_QDB_CATALOG_ID       = 0x000404F7, // quarantine catalog directory
        WDBFLD_QDB_WINSEC_ID        = 0x000204F8, // quarantine server uses SSPI authentication
        WDBFLD_QDB_SRVREC_ID        = 0x000104F9, // quarantine server record
        WDBFLD_QDB_DEL_FILE_ID      = 0x000204FA, // delete quarantine file after it is uploaded?
        WDBFLD_QDB_RESUBMIT_ID      = 0x000404FB, // flag pathname to quarantine resubmit database
        WDBFLD_QDB_UP_TIME_ID       = 0x000104FC, // quarantine upload time (ftt)
        WDBFLD_QDB_ACT_TIME_ID      = 0x000104FD, // activity timeStamp (ftt)
        WDBFLD_QDB_TYP_ID           = 0x000104FE, // quarantine profile type
        WDBFLD_QDB_RPT_SPAN_ID      = 0x000104FF, // report timespan in hours
        WDBFLD_QDB_RPTALL_ID        = 0x00020500, // reporting for all quarantine servers

        WDBFLD_AWL_ENABLE_ID        = 0x0002050A, // enable auto-white-listing
        WDBFLD_AWL_SOURCE_ID        = 0x0001050B, // user source target
        WDBFLD_AWL_USERS_ID         = 0x0103050C, // user list
        WDBFLD_AWL_USERS_OBJ_ID     = 0x0011050D,
        WDBFLD_AWL_LIMITBYAGE_ID    = 0x0002050E, // allow limits to age
        WDBFLD_AWL_AGELIMIT_ID      = 0x0001050F, // maximum age in days
        WDBFLD_AWL_SIZELIMIT_ID     = 0x00010510, // maximum recipient list
        WDBFLD_AWL_EXCLUDE_ID       = 0x01030511, // flag pathname to exclusions database
        WDBFLD_AWL_EXCLUDE_OBJ_ID   = 0x00110512,
        WDBFLD_EMLHND_ACTION_ID     = 0x00010514,
	    WDBFLD_EMLHND_SCLHEADER_ID  = 0x00020515,
	    WDBFLD_EMLHND_SMTPHEADER_ID = 0x00020516,
	    WDBFLD_EMLHND_SCLSUBJECT_ID = 0x00020517,
	    WDBFLD_EMLHND_DELATTACH_ID  = 0x00020518,
	    WDBFLD_EMLHND_REROUTE_ID    = 0x00030519,
	    WDBFLD_EMLHND_COPYEMAIL_ID  = 0x0002051a,
	    WDBFLD_EMLHND_COPYADDR_ID   = 0x0003051b,
	    WDBFLD_EMLHND_CUSTOMREJECT_ID=0x0002051c,
	    WDBFLD_EMLHND_REJECTTEXT_ID = 0x0003051d,
	    WDBFLD_EMLHND_SCLAPPEND_ID  = 0x0002051e,
	    WDBFLD_EMLHND_FIXEDTAG_ID   = 0x0002051f,
	    WDBFLD_EMLHND_TAGTEXT_ID    = 0x00030520,
	    WDBFLD_EMLHND_TAGPRFX_ID    = 0x00030521,
	    WDBFLD_EMLHND_TAGPSTFX_ID   = 0x00030522,
	    WDBFLD_EMLLOG_TYP_ID        = 0x00010546,
	    WDBFLD_EMLLOG_FILE_ID       = 0x00030547,
	    WDBFLD_EMLREPLY_FROM_ID     = 0x00030578,
	    WDBFLD_EMLREPLY_SBJ_ID      = 0x00030579,
	    WDBFLD_EMLREPLY_BDYTXT_ID   = 0x0003057A,
        WDBFLD_EMLREPLY_ORIGSUBJECT_ID=0x0002057B,
	    WDBFLD_EMLARC_TYP_ID        = 0x000105AA,
	    WDBFLD_EMLARC_PATH_ID       = 0x000305AB,
	    WDBFLD_EMLARC_SCLHEADER_ID  = 0x000205AC,
	    WDBFLD_EMLARC_SMTPHEADER_ID = 0x000205AD,
	    WDBFLD_EMLARC_SCLSUBJECT_ID = 0x000205AE,
	    WDBFLD_EMLARC_DELATTACH_ID  = 0x000205AF,
	    WDBFLD_EMLARC_QUAR_ID       = 0x000205B0,
	    WDBFLD_SCLLIST_ID           = 0x011005DC,
	    WDBFLD_SCLLIST_OBJ_ID       = 0x001105DD,
	    WDBFLD_SCLLO_ID             = 0x000105DE,
	    WDBFLD_SCLHI_ID             = 0x000105DF,
	    /// <summary>
	    /// These fields carry 0x0010 in the upper word, so each holds an embedded record. The names
	    /// pair them with the WDBREC_IMF_EML* records.
	    /// </summary>
	    WDBFLD_SCL_EMLHND_ID        = 0x0010060E,
	    WDBFLD_SCL_EMLLOG_ID        = 0x0010060F,
	    WDBFLD_SCL_EMLRPL_ID        = 0x00100610,
	    WDBFLD_SCL_EMLARC_ID        = 0x00100611,
        WDBFLD_SCL_EMLKRPT_ID       = 0x00100612,
	    WDBFLD_KEYHIT_CSS_EXPR_ID   = 0x00040640,
	    WDBFLD_KEYHIT_CSS_SRC_ID    = 0x00040641,
	    WDBFLD_KEYHIT_LIST_ID       = 0x01100672,
	    WDBFLD_KEYHIT_LIST_OBJ_ID   = 0x00110673,
	    WDBFLD_HDRPART_LIST_ID      = 0x011006A4,
	    WDBFLD_HDRPART_LIST_OBJ_ID  = 0x001106A5,
	    WDBFLD_RULEHIT_LIST_ID      = 0x011006A6,
	    WDBFLD_RULEHIT_LIST_OBJ_ID  = 0x001106A7,
	    WDBFLD_MATCHTOT_ID          = 0x000106A8,
	    WDBFLD_SCLNEW_ID            = 0x000106A9,
	    WDBFLD_ARCHFILE_ID          = 0x000406AA,
	    WDBFLD_ARCHRPT_ID           = 0x000406AB,
	    WDBFLD_ARCHERR_ID           = 0x000106AC,
	    WDBFLD_ARCHOP_ID            = 0x000106AD,
	    WDBFLD_ACTRPT_ID            = 0x000406AE,
	    WDBFLD_ACTERR_ID            = 0x000106AF,
	    WDBFLD_ACTOP_ID             = 0x000106B0,
	    WDBFLD_JOBTYPES_ID          = 0x000106B1,
	    WDBFLD_JOBTIME_ID           = 0x000606B2,
	    WDBFLD_SCLCHG_ID            = 0x000106B3,
	    WDBFLD_BDYTXT_ID            = 0x000406B4,
	    WDBFLD_BDYTXT_PROC_ID       = 0x000206B5,
	    WDBFLD_ATTACH_LIST_ID       = 0x011006B6,
	    WDBFLD_ATTACH_LIST_OBJ_ID   = 0x001106B7,
	    WDBFLD_ATTACH_PROC_ID       = 0x000206B8,
	    WDBFLD_HEADER_PROC_ID       = 0x000206B9,
	    WDBFLD_JOBORIGINAL_ID       = 0x000106BA,
	    WDBFLD_LOGFILE_ID           = 0x000406BB,
	    WDBFLD_KRPTFILE_ID          = 0x000406BC,
	    WDBFLD_ARPLYRPT_ID          = 0x000406BD,
	    WDBFLD_QRPTONLY_ID          = 0x000206BE,
	    WDBFLD_SENDER_LIST_ID       = 0x010306BF,
	    WDBFLD_SENDER_LIST_OBJ_ID   = 0x001106C0,
	    WDBFLD_ATTACH_NAME_ID       = 0x00040708,
	    WDBFLD_ATTACH_TYP_ID        = 0x00040709,
	    WDBFLD_ATTACH_SIZE_ID       = 0x0001070A,
	    WDBFLD_QUSR_LIST_ID         = 0x0110076C,
	    WDBFLD_QUSR_LIST_OBJ_ID     = 0x0011076D,
	    WDBFLD_QUSR2_LIST_ID        = 0x0110076E,
	    WDBFLD_QUSR2_LIST_OBJ_ID    = 0x0011076F,
	    WDBFLD_QSRV_LIST_ID         = 0x01100770,
	    WDBFLD_QSRV_LIST_OBJ_ID     = 0x00110771,
	    WDBFLD_QUSR_REC_ID          = 0x00010776,
	    WDBFLD_QUSR_NAME_ID         = 0x00040777,
	    WDBFLD_QUSR_PASS_ID         = 0x00040778,
	    WDBFLD_QUSR_CHG_PASS_ID     = 0x00020779,       // current user only: user needs to change password
	    WDBFLD_QUSR_RIGHTS_ID       = 0x0001077A,
	    WDBFLD_QUSR_ADSYNC_ID       = 0x0002077B,       // current user only: flag ad sync has been done
	    WDBFLD_QUSR_ANYSRV_ID       = 0x0002077C,       // current user only: flag to allow any server
	    WDBFLD_QUSR_ADLIST_ID       = 0x0110077D,       // current user only: list of server IDs based on adsync
	    WDBFLD_QUSR_ADLIST_OBJ_ID   = 0x0011077E,
	    WDBFLD_QUSR_EMLLIST_ID      = 0x0110077F,       // current user only: list of email administration
	    WDBFLD_QUSR_EMLLIST_OBJ_ID  = 0x00110780,
	    WDBFLD_QUSRAD_REC_ID        = 0x00010794,
	    WDBFLD_QUSRAD_NAME_ID       = 0x00040795,
	    WDBFLD_QUSRAD_DN_ID         = 0x00040796,
	    WDBFLD_QUSRAD_USNHI_ID      = 0x00010797,
	    WDBFLD_QUSRAD_USNLO_ID      = 0x00010798,
        WDBFLD_QUSREML_REC_ID       = 0x0001079E,
        WDBFLD_QUSREML_ADDR_ID      = 0x0004079F,
        WDBFLD_QUSREML_READ_ID      = 0x000207A0,
        WDBFLD_QSRV_REC_ID          = 0x000107A8,
        WDBFLD_QSRV_NAME_ID         = 0x000407A9,
	    WDBFLD_QSRV_QNAME_ID        = 0x000407AA,
	    WDBFLD_QSRV_LICENSE_ID      = 0x000407AB,
	    WDBFLD_QSRV_LASTMAIN_ID     = 0x000607AC,
	    WDBFLD_QSRV_LASTACC_ID      = 0x000607AD,
	    WDBFLD_QSRV_IMFTV_UP_ID     = 0x000107AE,
	    WDBFLD_QSRV_IMFTV_LO_ID     = 0x000107AF,
	    WDBFLD_DICT_HDR_ID          = 0x000407BC,
	    WDBFLD_DICT_TM_ID           = 0x000607BD,
	    WDBFLD_DNS_SRC_ID           = 0x000107D0,
	    /// <summary>
	    /// The DNS server list has element kind 0x01, numbers, while the exception lists that
	    /// follow use 0x06 and 0x03.
	    /// </summary>
	    WDBFLD_DNS_SRVLIST_ID       = 0x010107D1,
	    WDBFLD_DNS_SRVLIST_OBJ_ID   = 0x001107D2,
	    WDBFLD_DNS_NIC_ID           = 0x000407D3,
	    WDBFLD_BL_IP_EXCEPT_ID      = 0x010607D4,
	    WDBFLD_BL_IP_EXCEPT_OBJ_ID  = 0x001107D5,
	    WDBFLD_WL_IP_EXCEPT_ID      = 0x010607D6,
	    WDBFLD_WL_IP_EXCEPT_OBJ_ID  = 0x001107D7,
	    WDBFLD_BL_URI_EXCEPT_ID     = 0x010307D8,
	    WDBFLD_BL_URI_EXCEPT_OBJ_ID = 0x001107D9,
	    /// <summary>
	    /// Out of numeric order. 0x07E4 sits above the DNSLIST_* codes that follow it, so new codes
	    /// in this block must be checked against every existing value, not just the previous line.
	    /// </summary>
	    WDBFLD_DNSLISTS_NS_LOAD_ID  = 0x000207E4,
	    WDBFLD_DNSLIST_NAME_ID      = 0x000407DA,
	    WDBFLD_DNSLIST_ZONE_ID      = 0x000407DB,
	    WDBFLD_DNSLIST_TYP_ID       = 0x000107DC,
	    WDBFLD_DNSLIST_MATCHTYP_ID  = 0x000107DD,
	    WDBFLD_DNSLIST_SCODES_ID    = 0x010607DE,
        WDBFLD_DNSLIST_SCODES_OBJ_ID= 0x001107DF,

        // --- names of the callers outside the installer: aliases of the values above, or new
        // values with the kind bits that their use needs, grouped by the part that uses them ---

        // engine (wdbnet20)
        DID_FILEMODIFIED            = 0x00021016, // file property: changes not yet committed

        // backup/restore (001, peltatix.wdbdefs.DoBackup/DoRestore): one record per store in an .ibak file
        WDBREC_BAKSTORE_ID          = 0x00100B01, // a configuration store held in a backup
        WDBFLD_BAKSTORE_ITEM_ID     = 0x00010B02, // the IMFBackup item the store belongs to
        WDBFLD_BAKSTORE_PATH_ID     = 0x00040B03, // the store's path below the program folder
        WDBFLD_BAKSTORE_DATA_ID     = 0x00040B04, // the store file's bytes, base64

        // rules wizard (011) and its COM entry (004): a rule is a ruleset record holding its
        // condition and exception records and its action record
        WDBID_GPREMOTEFILTERFILE    = WDBREC_RULESET_ID,      // the rule record of a rule file
        WDBID_FlrInvertRule         = 0x00020C01,             // the rule is inverted
        WDBFLD_AC_DELETE_ID         = 0x00020C02,             // action: delete the email
        phid                        = WDBFLD_HEADER_ID,       // condition: header or item id
        wdbidDataType               = WDBFLD_HEADER_ID,       // condition: "::IP::" / "::IPRANGE::"
        wdbidCondition              = WDBFLD_COND_ID,         // condition: WDBCondType
        wdbidUIType                 = WDBFLD_UITYPE_ID,       // condition: RecordUIType
        wdbidProps                  = WDBFLD_QWORDLIST_ID,    // condition: IP composites
        phheaders                   = WDBFLD_STRLIST_ID,      // condition: header names or words
        pidStringValue              = WDBFLD_STRLIST_ID,      // condition: a text value
        // configuration console (007): its names for the records and fields above, and new
        // values where nothing fits
        DID_IN_MD5                  = WDBFLD_INTR_MD5_ID,     // a record's content hash
        DID_IN_RECORDOFFSET         = WDBFLD_INTR_POS_ID,     // a record's position in its file
        DID_RULE                    = WDBREC_RULESET_ID,      // the rule record of a list store
        DID_PATHS                   = 0x00100D01,             // the program paths record
        DID_INPUTDATAPATH           = 0x00060D02,             // paths record: created (file time)
        DID_OUTPUTDATAPATH          = 0x00060D03,             // paths record: written (file time)
        DID_RPTPATH                 = 0x00030D04,             // paths record: report folder
        DID_RULEARCPATH             = 0x00030D05,             // paths record: archive folder
        CFG_DATE_TIME_MOD           = WDBFLD_CHANGEDATE_ID,   // main configuration: last change
        QTNSAV_TYP_PROVIDER         = WDBFLD_QDB_TYP_ID,
        QTNSAV_PROVIDER             = WDBFLD_QDB_SRV_ID,
        QTNSAV_PATH                 = WDBFLD_QDB_CATALOG_ID,
        SCL_ARRAY_STAMP             = WDB_CFG_IMPSTAMP,       // file property: kind of rule list
        SCL_WLBL_SEARCH_TEXT        = WDBFLD_NAME_ID,         // a rule's name
        WDB_ID_APPL_INIFILE         = WDBREC_IMF_CFG_ID,
        WDB_IDM_APPL_PROCESSDATA    = WDBFLD_MAIN_LOGDIR_ID,
        ID_DISABLEAUTODBDELETE      = 0x00020D06,             // file property: no automatic delete
        ID_DBMGR_ADVRULESSETTINGS_ENABLED = WDB_CFG_ENABLED,
        REC_FLT_ADVFILTER           = WDBREC_RULESET_ID,
        ID_DLGVW_RULE_FILTER_NAME   = WDBFLD_NAME_ID,
        ID_FLD_RUL_ISENABLED        = WDBFLD_ENABLED_ID,
        ID_FLD_RUL_COMMENT          = WDBFLD_COMMENT_ID,
        ID_FLD_RUL_CREATIONDATE     = WDBFLD_CREATEDATE_ID,
        ID_FLD_RUL_MODIFICATIONDATE = WDBFLD_CHANGEDATE_ID,
        IMFCFG_CPTDNSLKUPSET        = WDBREC_IMF_CFG_ID,
        WDB_ADVCFG4_DNS_SRC         = WDBFLD_DNS_SRC_ID,
        WDB_ADVCFG4_DNS_ADPTID      = WDBFLD_DNS_NIC_ID,
        WDB_ADVCFG4_DNS_IPV4        = WDBFLD_DNS_SRVLIST_ID,
        WDBIDDNSBLLIST              = WDBREC_DNSLIST_ID,
        WDBIDDNSBLLISTTYP           = WDBFLD_DNSLIST_TYP_ID,
        WDBIDDNSBLLISTDNSBL         = WDBFLD_DNSLIST_NAME_ID,
        WDBIDDNSBLLISTENABLED       = WDBFLD_ENABLED_ID,
        WDBIDDNSBLLISTOPERATION     = WDBFLD_OPER_ID,
        WDBIDDNSBLLISTVALUE         = WDBFLD_SCL_ID,
        WDBIDDNSBLLISTCREATED       = WDBFLD_CREATEDATE_ID,
        WDBIDDNSBLLISTMODIFIED      = WDBFLD_CHANGEDATE_ID,
        WDB_DNS_CFG_PROVNAM         = WDBFLD_DNSLIST_NAME_ID,
        WDB_DNS_CFG_PROVZON         = WDBFLD_DNSLIST_ZONE_ID,
        WDB_DNS_CFG_CFGENABLED      = WDBFLD_ENABLED_ID,
        WDB_DNS_CFG_THREATFTR       = WDBFLD_OPER_ID,
        WDB_DNS_CFG_THREATCLASSEX   = WDBFLD_SCL_ID,
        WDB_DNS_CFG_CREDATE         = WDBFLD_CREATEDATE_ID,
        WDB_DNS_CFG_MODDATE         = WDBFLD_CHANGEDATE_ID,
        WDB_DNS_CFG_ADMNOTE         = WDBFLD_COMMENT_ID,
        WDB_DNS_LIST_LISTMATCH      = WDBFLD_DNSLIST_MATCHTYP_ID,
        WDB_DNS_LIST_DNSLIST        = WDBFLD_DNSLIST_SCODES_ID,
        WDBIDTUNEMAINQRTNCTL        = WDBREC_IMF_CFG_ID,      // the registration: in the main configuration record
        WDBIDTUNEMAINQRTNCTLSTATE   = WDBFLD_QDB_SRVREC_ID,   // -1: not registered
        WDBIDTUNEMAINQRTNCTLIDENT   = WDBFLD_QUSR_LIST_ID,
        WDBIDTUNEMAINQRTNCTLIDENTSMTPAUTHCUST = WDBFLD_QUSR_NAME_ID,
        WDBIDTUNEMAINQRTNCTLIDENTRIGHTS = WDBFLD_QUSR_RIGHTS_ID,
        WDB_TUNE_SUSPECT_EMAIL_ID   = WDBREC_IMF_EMLHND_ID,
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_SCLHI = WDBFLD_SCLLO_ID, // the band's first SCL
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_ACTION = WDBFLD_EMLHND_ACTION_ID,
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAG = WDBFLD_EMLHND_SCLSUBJECT_ID,
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGSCL = 0x00020D07,
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_INCLUDEATT = 0x00020D08,
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_REROUTEINSTRUCT = 0x00020D09,
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_ADDBCC = WDBFLD_EMLHND_COPYEMAIL_ID,
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_ADDBCCEMAIL = WDBFLD_EMLHND_COPYADDR_ID,
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_REROUTEEMAIL = WDBFLD_EMLHND_REROUTE_ID,
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_REJECTMESSAGE = WDBFLD_EMLHND_CUSTOMREJECT_ID,
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_REJECTMESSAGETEXT = WDBFLD_EMLHND_REJECTTEXT_ID,
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGAPPEND = WDBFLD_EMLHND_SCLAPPEND_ID,
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGFIXED = WDBFLD_EMLHND_FIXEDTAG_ID,
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGFIXEDTEXT = WDBFLD_EMLHND_TAGTEXT_ID,
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGSCLPREFIX = WDBFLD_EMLHND_TAGPRFX_ID,
        WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGSCLPOSTFIX = WDBFLD_EMLHND_TAGPSTFX_ID,
        WP_CONFIGURATION            = WDBREC_IMF_CFG_ID,
        WP_EXCEPT_AWL               = WDBFLD_AWL_ENABLE_ID,
        WP_EXCEPT_AWL_LIST          = WDBFLD_AWL_EXCLUDE_ID,
        WP_EXCEPT_DNSBL_IP_LIST     = WDBFLD_BL_IP_EXCEPT_ID,
        WP_EXCEPT_DNSWL_IP_LIST     = WDBFLD_WL_IP_EXCEPT_ID,
        WP_EXCEPT_DNSBL_HOST_LIST   = WDBFLD_BL_URI_EXCEPT_ID,
        quar_issues__vdirs          = WDBREC_IMF_CFG_ID,
        quar_issues__vdirs__default = WDBFLD_MAIN_ARCHDIR_ID,
        archive_maint__do_cab       = WDBFLD_ENABLE_ARCHBAK_ID,
        archive_maint__days_to_cab  = WDBFLD_BACKUPDAYS_ARCH_ID,
        archive_maint__do_delete    = WDBFLD_ENABLE_ARCHPURGE_ID,
        archive_maint__days_to_delete = WDBFLD_PURGEDAYS_ARCH_ID,
        archive_maint__delete_from_archive = 0x00020D0A,
        archive_maint__retain_quarantine_days = 0x00010D0B,
        archive_maint__sched_type   = WDBFLD_SCHEDTYP_ARCH_ID,
        archive_maint__sched_dow    = WDBFLD_SCHEDDAYS_ARCH_ID,
        archive_maint__sched_wom    = WDBFLD_SCHEDWEEK_ARCH_ID,
        archive_maint__sched_mow    = WDBFLD_SCHEDWDAY_ARCH_ID,
        archive_maint__sched_time   = WDBFLD_SCHEDTIME_ARCH_ID,
        mfDBOBJ_LICENSE_DOMAIN      = WDBREC_IMF_CFG_ID,
        mfLICDOM_ENABLE_AWL         = WDBFLD_AWL_ENABLE_ID,
        mfLICDOM_ENABLE_AWL_AGING   = WDBFLD_AWL_LIMITBYAGE_ID,
        mfLICDOM_AWL_LIST_SIZE      = WDBFLD_AWL_SIZELIMIT_ID,
        mfLICDOM_AWL_LIST_AGE       = WDBFLD_AWL_AGELIMIT_ID,
        mfLICDOM_AWL_LIST_USE       = WDBFLD_AWL_SOURCE_ID,
        mfLICDOM_WD_SERVER_WL       = WDBFLD_AWL_USERS_ID,
        mfLICDOM_BW_SUSPEND_OPERATION = 0x00010D0C,           // AWL: how the SCL is changed
        mfLICDOM_BW_SUSPEND_CHANGE  = 0x00010D0D,             // AWL: by how much
        mfLICDOM_SERVER_ENFORCE_DOMAIN = WDBFLD_ENABLE_LICDOMAINS_ID,
        // quarantine server library (012 FenraLor): the engine's processor-result field that
        // nothing above holds (the other names are EMLPROC_STR / MIMEDAT_STR in wdb64net45.cs)
        WDBFLD_JOBSFAILED_ID        = 0x00010E01,             // jobs that failed on the message
        WDBREC_CHARSET_ID           = 0x00100D0E,             // blocked character sets record
        WDBFLD_CHARSET_SET_ID       = 0x00060D0F,             // the WDBCharset bits, as a QWORD
        CFG_LICENSED                = 0x00020D10,             // file property: the licence was accepted
        CFG_DOMLIC                  = 0x00020D11,             // file property: a domain licence
        WDBFLD_NODOMLIC_ID          = 0x00020D12,             // the domain list is not yet set up
        WDBFLD_LICDOM_FORCE_ID      = 0x00020D13,             // licensed domains mode is forced
        WDBFLD_MAINNIC_ID           = 0x00100D14,             // the main network card's settings
        WDBFLD_CFEXCEPT_LIST_ID     = 0x01100D15,             // content filter exceptions (ESM)
        WDBFLD_CFEXCEPT_LIST_OBJ_ID = 0x00110D16,
        WDBFLD_CFEXCEPT_RCPT_ID     = 0x00030D17,             // exception: recipient
        WDBFLD_CFEXCEPT_DOMAIN_ID   = 0x00030D18,             // exception: domain
        WDBFLD_CFEXCEPT_MSG_ID      = 0x00030D19,             // exception: message
        WDBFLD_CFEXCEPT_FLAGS_ID    = 0x00010D1A,             // exception: WDBExchConfig flags
        // start-up checks (002 configtypes.cfgdefs, GW_PROPID_SYSTAG): unprocessed-mail handling
        WDBFLD_UNPROCMON_CFG_ID     = 0x00020A01,             // unprocessed mail monitored per domain
        WDBFLD_UNPROCPOSTMAIL_ID    = 0x00020A02,             // unprocessed mail sent to the postmaster
        // quarantine users (010 QDBUsers, 014's user wizard): one user as the reader fills it
        // (SEC_*), the list and the wizard read it (WDBID_QUSR_*, WDBID_QEML_*, QDB_*) and the
        // writer sends it (IDD_ICM*)
        WDBID_T                     = WDBFLD_INTR_RECID_ID,   // a record's type
        WDBID_DIRTY                 = DID_FILEMODIFIED,
        WDBID_QUSR_CFG_REC          = 0x00100F01,             // the user list: servers, users, the users as read
        WDBID_QUSR_USR_REC          = WDBREC_QUSR_ID,  WDBT_SEC_USR = WDBREC_QUSR_ID,
        QDBID_USERINFO              = WDBREC_QUSERINFO_ID,
        WDBID_QUSR_OBJ_REC          = WDBREC_QUSRAD_ID, WDBT_SEC_OBJ = WDBREC_QUSRAD_ID,
        WDBID_QEML_REC              = WDBREC_QUSREML_ID, WDBT_SEC_EML = WDBREC_QUSREML_ID,
        WDBT_SEC_SRV                = WDBREC_QSRV_ID,
        WDBID_QUSR_USR_LST          = WDBFLD_QUSR_LIST_ID,  SEC_USRS = WDBFLD_QUSR_LIST_ID,
        WDBID_QUSR_USR_LST_REF      = WDBFLD_QUSR_LIST_OBJ_ID,
        WDBID_QUSR_MST_LST          = WDBFLD_QUSR2_LIST_ID, WDBID_QUSR_TAR_LIST = WDBFLD_QUSR2_LIST_ID, // the users as read
        WDBID_QUSR_SRV_LST          = WDBFLD_QSRV_LIST_ID,  SEC_SRVS = WDBFLD_QSRV_LIST_ID,
        WDBID_QUSR_OBJ_LST          = WDBFLD_QUSR_ADLIST_ID, SEC_OBJS = WDBFLD_QUSR_ADLIST_ID,
        WDBID_QEML_ADDR_LST         = WDBFLD_QUSR_EMLLIST_ID, SEC_EMLS = WDBFLD_QUSR_EMLLIST_ID,
        WDBID_QUSR_USR_ID           = WDBFLD_QUSR_REC_ID,   SEC_USR_ID = WDBFLD_QUSR_REC_ID, IDD_ICMUSERID = WDBFLD_QUSR_REC_ID,
        WDBID_QUSR_USR_NAME         = WDBFLD_QUSR_NAME_ID,  SEC_USR_NAME = WDBFLD_QUSR_NAME_ID, IDD_ICMUSERNAME = WDBFLD_QUSR_NAME_ID,
        QDB_ATTR_USR_NAME           = WDBFLD_QUSR_NAME_ID,
        WDBID_QUSR_USR_PASSWD       = WDBFLD_QUSR_PASS_ID,  SEC_USR_PWD = WDBFLD_QUSR_PASS_ID, IDD_ICMUSERVERIF = WDBFLD_QUSR_PASS_ID,
        WDBID_QUSR_USR_DIRTY        = WDBFLD_QUSR_CHG_PASS_ID, IDD_ICMUSERCHGPASS = WDBFLD_QUSR_CHG_PASS_ID, // a new password to send
        WDBID_QUSR_USR_ACC          = WDBFLD_QUSR_RIGHTS_ID, SEC_USR_RIGHTS = WDBFLD_QUSR_RIGHTS_ID, IDD_ICMUSERRIGHTS = WDBFLD_QUSR_RIGHTS_ID,
        QDB_ATTR_USR_RIGHTS         = WDBFLD_QUSR_RIGHTS_ID, WDB_UDPROP_QDBUSER_RIGHTS = WDBFLD_QUSR_RIGHTS_ID,
        WDBID_QUSR_SRV_ACC          = WDBFLD_QUSR_ANYSRV_ID, SEC_USR_ANYSRV = WDBFLD_QUSR_ANYSRV_ID, IDD_ICMUSERANYSERVER = WDBFLD_QUSR_ANYSRV_ID,
        SEC_USR_ADSYNC              = WDBFLD_QUSR_ADSYNC_ID, IDD_ICMUSERADSYNC = WDBFLD_QUSR_ADSYNC_ID,
        WDBID_QUSR_USR_EN           = 0x00020F02,             // user: enabled (set by QUSRCFG.CreateUser)
        SEC_USR_DISABLED            = 0x00020F03,             // user: disabled (set by the reader)
        WDBID_QUSR_ROW_VER          = 0x00040F04, WDBID_QEML_ROW_VER = WDBID_QUSR_ROW_VER, // a record's row version: changes with an edit
        WDBID_QUSR_SRV_ID           = WDBFLD_QSRV_REC_ID,   SEC_SRV_ID = WDBFLD_QSRV_REC_ID,
        WDBID_QUSR_SRV_QNAME        = WDBFLD_QSRV_QNAME_ID, SEC_SRV_QNAME = WDBFLD_QSRV_QNAME_ID,
        SEC_SRV_NAME                = WDBFLD_QSRV_NAME_ID,
        SEC_SRV_LIC                 = WDBFLD_QSRV_LICENSE_ID,
        SEC_SRV_UPGRTM              = WDBFLD_QSRV_LASTMAIN_ID,
        SEC_SRV_ALTTM               = WDBFLD_QSRV_LASTACC_ID,
        SEC_SRV_IMFTUNEVERM         = WDBFLD_QSRV_IMFTV_UP_ID,
        SEC_SRV_IMFTUNEVERL         = WDBFLD_QSRV_IMFTV_LO_ID,
        SEC_OBJ_ID                  = WDBFLD_QUSRAD_REC_ID, WDBID_QEML_OBJ_ID = WDBFLD_QUSRAD_REC_ID, // on an address: its object
        WDBID_QUSR_OBJ_DN           = WDBFLD_QUSRAD_DN_ID,  SEC_OBJ_DN = WDBFLD_QUSRAD_DN_ID, IDD_ICMUSERADOBJECT = WDBFLD_QUSRAD_DN_ID,
        WDBID_QEML_ADDR_DN          = WDBFLD_QUSRAD_DN_ID,   // on an address: its object's DN
        WDBID_QUSR_OBJ_DISPNAME     = WDBFLD_QUSRAD_NAME_ID, SEC_OBJ_NAME = WDBFLD_QUSRAD_NAME_ID,
        WDBID_QUSR_OBJ_USN_DW       = WDBFLD_QUSRAD_USNHI_ID, SEC_OBJ_HILOGIN = WDBFLD_QUSRAD_USNHI_ID, IDD_ICMUSERADUSNHIGH = WDBFLD_QUSRAD_USNHI_ID,
        WDBID_QUSR_OBJ_USN_SDW      = WDBFLD_QUSRAD_USNLO_ID, SEC_OBJ_LOLOGIN = WDBFLD_QUSRAD_USNLO_ID, IDD_ICMUSERADUSNLOW = WDBFLD_QUSRAD_USNLO_ID,
        WDBID_QEML_ADDR_SMTP        = WDBFLD_QUSREML_ADDR_ID, SEC_EML_EML = WDBFLD_QUSREML_ADDR_ID, IDD_ICMUSEREMAIL = WDBFLD_QUSREML_ADDR_ID,
        WDBID_QEML_OBJ_RO           = WDBFLD_QUSREML_READ_ID, SEC_EML_HASEML = WDBFLD_QUSREML_READ_ID, // the address is its object's
        SEC_EML_ID                  = WDBFLD_QUSREML_REC_ID,
    }

    /// <summary>
    /// WDBVAL_OPER_DEF shares 0 with WDBVAL_OPER_SET, so the default operation is a set. Because
    /// the values are equal, ToString and a switch cannot tell the two names apart.
    /// </summary>
    public enum WDBOperationType
    {
        WDBVAL_OPER_SET = 0,        // set a value
        WDBVAL_OPER_ADD = 1,        // add a value
        WDBVAL_OPER_SUB = 2,        // subtract a value
        /// <summary>
        /// An alias, not a fourth operation. Adding a distinct value here would change what
        /// "default" means for every caller.
        /// </summary>
        WDBVAL_OPER_DEF = 0,        // default
        // rules wizard (011)
        WDB_OP_DIRECT = WDBVAL_OPER_SET,
        WDB_OP_ADD = WDBVAL_OPER_ADD,
        WDB_OP_SUBTRACT = WDBVAL_OPER_SUB,
        // configuration console (007)
        WDBOperSetVal = WDBVAL_OPER_SET, OPER_TYPE_OVERRIDE = WDBVAL_OPER_SET, eWDB_OP_SETVAL = WDBVAL_OPER_SET,
        WDBOperationTypeSetVal = WDBVAL_OPER_SET, wdb_Assign = WDBVAL_OPER_SET, mfDBOPERATION_NULL = WDBVAL_OPER_SET,
        WDBOperIncrementBy = WDBVAL_OPER_ADD, OPER_TYPE_INC = WDBVAL_OPER_ADD, eWDB_OP_INCRBY = WDBVAL_OPER_ADD,
        WDBOperationTypeIncrementBy = WDBVAL_OPER_ADD, wdb_Add = WDBVAL_OPER_ADD,
        WDBOperDecrementBy = WDBVAL_OPER_SUB, OPER_TYPE_DEC = WDBVAL_OPER_SUB, eWDB_OP_DECRBY = WDBVAL_OPER_SUB,
        WDBOperationTypeDecrementBy = WDBVAL_OPER_SUB, wdb_Sub = WDBVAL_OPER_SUB, mfDBOPERATION_DECREMENT = WDBVAL_OPER_SUB,
        WDBOPER_INSERT = 3,         // a list rule's statement: insert the list's values
    }

    /// <summary>
    /// Real spam-confidence scores run from 0 to WDBVAL_TRUESCL_MAX. The negative values and 999
    /// are markers outside that range, so a range check of 0..9 excludes them.
    /// </summary>
    public enum WDBSCL
    {
        /// <summary>
        /// Below zero, so a test such as "score &gt;= threshold" with a threshold of 0 or more
        /// never matches an unprocessable message.
        /// </summary>
        WDBVAL_SCL_UNPRC = -2,      // unprocessable
        WDBVAL_SCL_WHITE = -1,      // white
        WDBVAL_TRUESCL_MAX = 9,
        /// <summary>
        /// Far above the true maximum, so black-listed mail passes any threshold from 0 to 9.
        /// </summary>
        WDBVAL_SCL_BLACK = 999,     // black
        /// <summary>
        /// Equal to a true score of 0. A value of 0 cannot tell "default" apart from "scored 0".
        /// </summary>
        WDBVAL_SCL_DEF = 0,         // default
    }

    /// <summary>
    /// Each value is a distinct power of two, so callers combine them with bitwise OR, for example
    /// WDBFLAG_WRITE | WDBFLAG_TRANSACTED = 6. The enum has no [Flags] attribute, so a combined
    /// value prints as its number.
    /// </summary>
    public enum WDBInitFlags
    {
        WDBFLAG_READ = 1,            // read only for cabinet
        /// <summary>
        /// Write implies read, so WDBFLAG_READ is not needed alongside this flag.
        /// </summary>
        WDBFLAG_WRITE = 2,           // write access to database (read access is implied)
        WDBFLAG_TRANSACTED = 4,      // enable change tracking and USN increments
        /// <summary>
        /// Meaningful next to WDBFLAG_TRANSACTED (4), whose change tracking otherwise increments
        /// the USN. 4 | 8 = 12 keeps tracking without a USN update per record.
        /// </summary>
        WDBFLAG_NOUSN_UPDATE = 8,    // do not update USN for each record update
        /// <summary>
        /// Purging happens when the database is opened, so pair this flag with WDBFLAG_WRITE. Any
        /// existing content is lost.
        /// </summary>
        WDBFLAG_INIT_PURGE = 16,     // purge database first
        WDBFLAG_CREATE = 32,         // create the file when it does not exist
        WDBFLAG_EXCLUSIVE = 64,      // fail when another holder has the file exclusively
        WDBFLAG_AUTOCOMMIT = 128,    // every change is written at once, no Commit needed

        // the callers' names for these flags
        WDBINIT_DEFAULTS = WDBFLAG_WRITE | WDBFLAG_TRANSACTED,
        WDBINIT_CREATENEW = WDBFLAG_CREATE,
        WDBINIT_FILEMUSTEXIST = WDBFLAG_READ,
        WDBINIT_READWRITE = WDBFLAG_WRITE | WDBFLAG_TRANSACTED,
        Init_ReadOnly = WDBFLAG_READ,
        Init_CreateNew = WDBFLAG_CREATE | WDBFLAG_WRITE | WDBFLAG_AUTOCOMMIT,
        wdbRecursionEnable = WDBFLAG_READ,
        wdbAutoFlush = WDBFLAG_WRITE,
        wdbLockExclusive = WDBFLAG_EXCLUSIVE,
        // installer (009): open for write, shared (the engine's default lock), create the file on
        // a first install
        WDBINIT_FORWRITE = WDBFLAG_WRITE,
        WDBINIT_SHARED = 0,
        WDBINIT_FIRSTINST = WDBFLAG_CREATE,
        // rules wizard COM entry (004): a modifying open writes each change at once
        WDB_CFLAG_READ = WDBFLAG_READ,
        WDB_CFLAG_MODIFY = WDBFLAG_WRITE | WDBFLAG_AUTOCOMMIT,
        WDB_CFLAG_CREATE = WDBFLAG_CREATE,
    }
}
