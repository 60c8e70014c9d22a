namespace peltatix
{
    /// <summary>
    /// Shared filter constants. The "::NAME::" tokens are compared as literal strings, so changing
    /// a value breaks any stored rule or data that already uses the old token.
    /// </summary>
    public partial class wdbdefs
    {
        // Required action parameters.
        public const string WDBVAL_SMTP_HELO = "::HELO::";                    // the "HELO" or "EHLO" argument in an smtp handshake
        /// <summary>
        /// The SMTP envelope tokens are distinct from the MIME header tokens further down;
        /// "::SMTPFROM::" and "::MAIL FROM::" are separate keys.
        /// </summary>
        public const string WDBVAL_SMTP_MAILFROM = "::SMTPFROM::";            // the "MAIL FROM:" argument in an smtp handshake
        public const string WDBVAL_SMTP_RCPTTO = "::SMTPRCPT::";              // the "RCPT TO:" argument in an smtp handshake
        public const string WDBVAL_SMTP_RCPTOTAL = "::TOTRCPT::";             // the total number of "RCPT TO:" recipients in an smtp handshake
        public const string WDBVAL_HEADER_IP = "::IP::";                      // the sender ip address
        public const string WDBVAL_HEADER_IPRANGE = "::IPRANGE::";            // the sender ip v4 range value
        public const string WDBVAL_HEADER_IPSIMPLE = "::IPSIMPLE::"; // the simple version of the ip address "1_2_3_4" with no slashes
        /// <summary>
        /// The embedded space is part of the token, so any code that splits on whitespace would cut
        /// it in two.
        /// </summary>
        public const string WDBVAL_HEADER_SENDER = "::MAIL FROM::";           // the MIME header field "MAIL FROM"
        public const string WDBVAL_HEADER_RECIPIENT = "::RCPT TO::";          // the MIME header field "RCPT TO"
        public const string WDBVAL_HEADER_BODY = "::BDY::";                   // the rendered text within the message body
        public const string WDBVAL_HEADER_BODYSBJ = "::BDYSBJ::";             // the first x bytes of the message body + the subject
        public const string WDBVAL_HEADER_AWL = "::AWL::";                    // The header of value of the sender email address to be locked
        public const string WDBVAL_HEADER_HDRLIST = "::HDRLIST::";            // content action that pattern matches multiple message headers
        public const string WDBVAL_HEADER_SIMPLEKEY = "::SIMPLEKEY::";        // Simple, single-value, action pattern match tools on the message stream itself
        public const string WDBVAL_HEADER_EMLSIZE = "::EMLSIZE::";     // message size
        public const string WDBVAL_HEADER_HASATT = "::HASATT::";       // Message has attachments
        public const string WDBVAL_HEADER_ATTNAME = "::ATTNAME::";     // Attachment name filters
        public const string WDBVAL_HEADER_FILENAME = "::FILENAME::";   // File name (short or long) of attachment
        public const string WDBVAL_HEADER_RCVTIME = "::RCVTIME::";     // received - event time
        public const string WDBVAL_HEADER_SCL = "::SCL::";             // sender scl
        public const string WDBVAL_HEADER_PCL = "::PCL::";             // sender pcl
        public const string WDBVAL_HEADER_HASHTML = "::HASHTML::";     // Has HTML section test
        public const string WDBVAL_HEADER_RCPALIASSBJ = "::RCPALIASSBJ::";    // recipient alias in subject
        public const string WDBVAL_HEADER_RCPALIASBDY = "::RCPALIASBDY::";    // recipient alias in body
        public const string WDBVAL_HEADER_FROMDIGITS = "::FROMDIGITS::"; // does the from name contain 10 or more consecutive digits?
        public const string WDBVAL_HEADER_NULLFROM = "::NULLFROM::";   // null from sender
        public const string WDBVAL_HEADER_NOBDYTXT = "::NOBDYTXT::";   // empty body
        public const string WDBVAL_HEADER_MEDIA = "::MEDIA::";         // audio, video, or image media in message body
        public const string WDBVAL_HEADER_CHARSET = "::CHARSET::";     // character set
        public const string WDBVAL_HEADER_ONEPHRASE = "::ONEPHRASE::"; // FROM address field has more than one quoted name phrase
        public const string WDBVAL_HEADER_LICDOM = "::LICDOM::";       // custom licensed domain match
        public const string WDBVAL_HEADER_ANYHDR = "::ANYHDR::";       // check against complete header
        public const string WDBVAL_HEADER_SIMPLEADDR = "::SIMPLEADDR::"; // simple email address
        public const string WDBVAL_HEADER_DNSZONE = "::DNSZONE::";     // dns zone field
        public const string WDBVAL_HEADER_DBLURI = "::DBLURI::";       // dblurbl field
        public const string WDBVAL_HEADER_ALLNOT = "::ALLNOT::";       // Keyword actions must not contain (equal) any string in any literal tag
        /// <summary>
        /// The ALL/ONE/NONE/EXACT tokens carry an "EB_" prefix. The BDY variants below add "BDY_"
        /// so body matches stay apart from header matches.
        /// </summary>
        public const string WDBVAL_HEADER_ALLOF = "::EB_ALL::";        // AND of literals must evaluate true (equal) for action to be setup
        public const string WDBVAL_HEADER_ONEOF = "::EB_ONE::";        // OR of literals must evaluate true (equal) for action to be setup
        public const string WDBVAL_HEADER_NONEOF = "::EB_NONE::";       // literal strings are not contained in the string in question
        public const string WDBVAL_HEADER_EXACT = "::EB_EXCT::";        // exact pattern match... must entire "subject" field equal pattern exactly
        public const string WDBVAL_HEADER_BDY_ALLOF = "::EB_BDY_ALL::";      // AND of literals must evaluate true (equal) for action to be setup
        public const string WDBVAL_HEADER_BDY_ONEOF = "::EB_BDY_ONE::";        // OR of literals must evaluate true (equal) for action to be setup
        public const string WDBVAL_HEADER_BDY_NONEOF = "::EB_BDY_NONE::";      // literal strings are not contained in the string in question
        public const string WDBVAL_HEADER_BDY_EXACT = "::EB_BDY_EXCT::";      // exact pattern match... must entire "subject" field equal pattern exactly
        /// <summary>
        /// Unlike every other token here, this one is a bare lowercase word with no "::" wrapping.
        /// </summary>
        public const string WDBVAL_HEADER_SUBJECT = "subject";
        // wdbelt global content defs
        public const string WDBVAL_BOOLTRUE = "true";
        public const string WDBVAL_BOOLFALSE = "false";
        // wdb validity status codes
        public const int VALID_OK = 0;
        public const int VALID_WARNING = 1;
        public const int VALID_ERROR = 2;
        public const int VALID_UNEXPECTED = 3;
        // Relative data directory names and configuration file names
        public const string CFGDAT_LISTSDIRV8 = @"configv8\lists\";         // DB filter template lists
        public const string CFGDAT_CFGDIRV8 = @"configv8\";                 // wdb_main data filename prefix
        public const string CFGDAT_ARCHIVEDIR = @"archive\";                // Archive directory
        public const string CFGDAT_LOGDIR = @"logs\";                       // Logging directory
        public const string CFGDAT_TEMPDIR = @"works\";                     // Temporary work directory
        public const string CFGDAT_QCACHE_DIR = @"qcache\";                 // Quarantine cache directory
        public const string CFGDAT_BAK_DIR = @"backup\";                    // Backup directory
        public const string CFGDAT_IMPORTRPT_LOG = @"ImportReport.log";     // data import report file name
        public const string WDB_MAINCFG_FILE = @"wdbimftdat.dat";          // main configuration file
        public const string WDB_KEYSETS_FILE = @"keysets.dat";            // filter group keys
        public const string WDB_RULESTORE_FILE = @"imftkeys.dat";           // filter rules
        public const string WDB_ADVRULES_FILE = @"advrules.dat";            // local advanced rules
        public const string WDB_SBJACCEPT_FILE = @"wdbsbjaccept.dat";       // subject patterns enabled for accept
        public const string WDB_SBJDENY_FILE = @"wdbsbjdeny.dat";         // subject patterns enabled for reject or quarantine
        public const string WDB_BDYACCEPT_FILE = @"wdbbdyaccept.dat";       // body patterns enabled for accept
        public const string WDB_BDYDENY_FILE = @"wdbbdydeny.dat";         // body patterns enabled for reject or quarantine
        public const string WDB_BDYSBJACCEPT_FILE = @"wdbbdysbjaccept.dat";   // subject plus body patterns enabled for accept
        public const string WDB_BDYSBJDENY_FILE = @"wdbbdysbjdeny.dat";     // subject plus body patterns enabled for reject or quarantine
        public const string WDB_FROMACCEPT_FILE = @"wdbfromaccept.dat";     // from (sender) patterns enabled for accept
        public const string WDB_FROMDENY_FILE = @"wdbfromdeny.dat";       // from (sender) patterns enabled for reject or quarantine
        public const string WDB_TOACCEPT_FILE = @"wdbtoaccept.dat";         // to (recipient) patterns enabled for accept
        public const string WDB_TODENY_FILE = @"wdbtodeny.dat";           // to (recipient) patterns enabled for reject or quarantine
        public const string WDB_IPACCEPT_FILE = @"wdbipaccept.dat";         // ip patterns enabled for accept
        public const string WDB_IPDENY_FILE = @"wdbipdeny.dat";           // ip patterns enabled for reject or quarantine
        public const string WDB_CHARDENY_FILE = @"wdbchardeny.dat";         // character sets enabled for reject or quarantine
        public const string WDB_FILEACCEPT_FILE = @"wdbfileaccept.dat";       // attachment file patterns enabled for accept
        public const string WDB_FILEDENY_FILE = @"wdbfiledeny.dat";         // attachment file patterns enabled for reject or quarantine
        public const string WDB_SENDERAWL_FILE = @"wdbsenderawl.dat";       // Approved Sender AWL Data file name
        // Quarantine cache directory files
        public const string QUAR_NOTARCHIVED_TAG = "<not archived>";        // used in quarantine cache database to mark an event as not yet archived
        /// <summary>
        /// The cache database sits under CFGDAT_QCACHE_DIR, so the full path is base +
        /// QUAR_CACHE_DIR + this name.
        /// </summary>
        public const string QUAR_CACHE_DB = "CacheDB.sdf";                  // quarantine cache filename (path is CFGDAT_QCACHE_DIR)
        public const string QUAR_CACHE_SCHEMA = "CacheSchema.sql";          // backup for the sql schema used to source old, downlevel .sdf engines
        // Delimiters
        public const char EXP_SEP = '\t';                                   // separator for import-export data

    }
}
