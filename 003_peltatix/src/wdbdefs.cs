/*
 * Holds only compile-time constants, with no state or methods: colon-framed marker tokens, string
 * forms of booleans, four numeric validation levels, relative datastore folder and file names,
 * quarantine cache names and a field separator. Because they are const, each value is copied into
 * every referencing assembly at build time, so changing one requires rebuilding its users. Paths
 * use backslashes and carry no drive or root, so they resolve against whatever base folder they
 * are joined to.
 */
namespace peltatix
{
    public class wdbdefs
    {
        /// Datastore value definitions
        ///
        /// CLX Enhanced Variable costant value
        public const string WDBVAL_SMTP_HELO= "::HELO::";
        public const string WDBVAL_SMTP_MAILFROM= "::SMTPFROM::";
        public const string WDBVAL_SMTP_RCPTTO= "::SMTPRCPT::";
        public const string WDBVAL_SMTP_RCPTOTAL= "::TOTRCPT::";
        public const string WDBVAL_HEADER_IP= "::IP::";
        /// <summary>
        /// The sender and recipient header markers contain a space and differ from the SMTP
        /// envelope markers above, so envelope and header values stay apart.
        /// </summary>
        public const string WDBVAL_HEADER_SENDER= "::MAIL FROM::";
        public const string WDBVAL_HEADER_RECIPIENT= "::RCPT TO::";
        public const string WDBVAL_HEADER_BODY= "::BDY::";
        public const string WDBVAL_HEADER_BODYSBJ= "::BDYSBJ::";
        public const string WDBVAL_HEADER_AWL = "::AWL::";
        public const string WDBVAL_HEADER_HDRLIST= "::HDRLIST::";
        public const string WDBVAL_HEADER_SIMPLEKEY= "::SIMPLEKEY::";
        public const string WDBVAL_HEADER_EMLSIZE= "::EMLSIZE::";
        public const string WDBVAL_HEADER_HASATT= "::HASATT::";
        public const string WDBVAL_HEADER_ATTNAME= "::ATTNAME::";
        public const string WDBVAL_HEADER_FILENAME= "::FILENAME::";
        public const string WDBVAL_HEADER_RCVTIME= "::RCVTIME::";
        public const string WDBVAL_HEADER_SCL= "::SCL::";
        public const string WDBVAL_HEADER_PCL= "::PCL::";
        public const string WDBVAL_HEADER_HASHTML= "::HASHTML::";
        public const string WDBVAL_HEADER_NOBDYTXT= "::NOBDYTXT::";
        public const string WDBVAL_HEADER_MEDIA= "::MEDIA::";
        public const string WDBVAL_HEADER_CHARSET= "::CHARSET::";
        public const string WDBVAL_HEADER_ONEPHRASE= "::ONEPHRASE::";
        public const string WDBVAL_HEADER_LICDOM = "::LICDOM::";
        public const string WDBVAL_HEADER_ANYHDR = "::ANYHDR::";
        public const string WDBVAL_HEADER_SIMPLEADDR = "::SIMPLEADDR::";

        // Evaluation bank class items
        public const string WDBVAL_HEADER_ALLNOT = "::ALLNOT::";
        /// <summary>
        /// The four general modes here are repeated for the body with BDY inserted, while ALLNOT
        /// above lacks the EB_ prefix these share.
        /// </summary>
        public const string WDBVAL_HEADER_ALLOF = "::EB_ALL::";
        public const string WDBVAL_HEADER_ONEOF = "::EB_ONE::";
        public const string WDBVAL_HEADER_NONEOF = "::EB_NONE::";
        public const string WDBVAL_HEADER_EXACT = "::EB_EXCT::";
        public const string WDBVAL_HEADER_BDY_ALLOF = "::EB_BDY_ALL::";
        public const string WDBVAL_HEADER_BDY_ONEOF = "::EB_BDY_ONE::";
        public const string WDBVAL_HEADER_BDY_NONEOF = "::EB_BDY_NONE::";
        public const string WDBVAL_HEADER_BDY_EXACT = "::EB_BDY_EXCT::";

        /// <summary>
        /// Unlike the markers, this is a bare lowercase header name without colon framing.
        /// </summary>
        public const string WDBVAL_HEADER_SUBJECT = "subject";

        /// <summary>
        /// Lowercase, so an ordinal comparison against bool.ToString(), which yields "True" or
        /// "False", does not match.
        /// </summary>
        public const string WDBVAL_BOOLTRUE = "true";
        public const string WDBVAL_BOOLFALSE = "false";

        /// <summary>
        /// Values run from 0 to 3 in the order the names rise in severity.
        /// </summary>
        public const int VALID_OK = 0;
        public const int VALID_WARNING = 1;
        public const int VALID_ERROR = 2;
        public const int VALID_UNEXPECTED = 3;

        /// Datastore Load/Save definitions

        public const string CFGDAT_LISTSDIRV6 = @"configv6\lists\";
        /// <summary>
        /// The lists folder above is nested inside this one, since its value begins with
        /// "configv6\"; each folder value ends in a backslash, so appending a file name by plain
        /// concatenation places the file inside it.
        /// </summary>
        public const string CFGDAT_CFGDIRV6 = @"configv6\";
        public const string CFGDAT_ARCHIVEDIR = @"archive\";
        public const string CFGDAT_LOGDIR = @"logs\";
        public const string CFGDAT_TEMPDIR = @"works\";
        public const string CFGDAT_QCACHE_DIR = @"qcache\";
        public const string CFGDAT_BAK_DIR = @"backup\";
        /// <summary>
        /// A file name rather than a folder, despite sharing the CFGDAT prefix.
        /// </summary>
        public const string CFGDAT_IMPORTRPT_LOG = @"ImportReport.log";

        /// <summary>
        /// Bare file names with no folder; they must be combined with a directory to be located.
        /// </summary>
        public const string WDB_MAINCFG_FILE = "wdbimftdat.dat";
        public const string WDB_KEYSETS_FILE = "keysets.dat";
        public const string WDB_RULESTORE_FILE = "imftkeys.dat";
        public const string WDB_ADVRULES_FILE = "advrules.dat";

        /// <summary>
        /// Accept and deny files come in pairs per list kind, while the char deny and sender AWL
        /// files below have no counterpart.
        /// </summary>
        public const string WDB_SBJACCEPT_FILE = "wdbsbjaccept.dat";
        public const string WDB_SBJDENY_FILE = "wdbsbjdeny.dat";

        public const string WDB_BDYACCEPT_FILE = "wdbbdyaccept.dat";
        public const string WDB_BDYDENY_FILE = "wdbbdydeny.dat";

        public const string WDB_BDYSBJACCEPT_FILE = "wdbbdysbjaccept.dat";
        public const string WDB_BDYSBJDENY_FILE = "wdbbdysbjdeny.dat";

        public const string WDB_FROMACCEPT_FILE = "wdbfromaccept.dat";
        public const string WDB_FROMDENY_FILE = "wdbfromdeny.dat";
        public const string WDB_TOACCEPT_FILE = "wdbtoaccept.dat";
        public const string WDB_TODENY_FILE = "wdbtodeny.dat";
        public const string WDB_IPACCEPT_FILE = "wdbipaccept.dat";
        public const string WDB_IPDENY_FILE = "wdbipdeny.dat";

        public const string WDB_CHARDENY_FILE = "wdbchardeny.dat";

        public const string WDB_FILEACCEPT_FILE = "wdbfileaccept.dat";
        public const string WDB_FILEDENY_FILE = "wdbfiledeny.dat";

        public const string WDB_SENDERAWL_FILE = "wdbsenderawl.dat";


        /// Quarantine cache database
        public const string QUAR_NOTARCHIVED_TAG = "<not archived>";
        /// <summary>
        /// The quarantine tag above is framed in angle brackets, unlike the double-colon markers.
        /// </summary>
        public const string QUAR_CACHE_DB = "CacheDB.sdf";
        public const string QUAR_CACHE_SCHEMA = "CacheSchema.sql";

        /// <summary>
        /// A tab appears in none of the marker values above, so splitting on it never breaks a
        /// marker apart.
        /// </summary>
        public const char EXP_SEP = '\t'; // item field separator/termination

    }
}
