/*
 * Keeps per-email processing records in a SQL Server Compact database file and offers the
 * operations to COM through IQuarCache. Init stores the database path, the schema script path and
 * the password, and marks the instance ready. NewCache then rebuilds the file from the script, and
 * AddQItem writes one email per call. AddQItem inserts the Email row first and hands its generated
 * ID to helpers that add attachment, recipient, sender, header and rule rows; rule hit rows are
 * keyed by the ID of their rule. One open connection and a map from directory to Archive ID
 * outlive each AddQItem call until Close or CloseConn releases them.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

using wdbnet20;

using System.Data.SqlServerCe;
using System.Collections.Generic;

using ZaldeRia.Diagnostics;
using peltatix;

namespace FenraLor
{
    /// <summary>
    /// COM sees this class only through IQuarCache, because no automatic class interface is
    /// generated, and the fixed GUID keeps its COM identity the same across builds.
    /// </summary>
    [ComVisibleAttribute(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("7824A75A-3BFB-4718-B874-A69AA0F4B66A")]
    public class QuarCache : IQuarCache
    {
        /// <summary>
        /// Password for the database file, placed unquoted into the connection string by
        /// ClientConnString.
        /// </summary>
        private string _sCachePass;
        /// <summary>
        /// Full path of the database file; NewCache deletes and recreates this file.
        /// </summary>
        private string _sCachePath;
        /// <summary>
        /// Path of the text script that CreateDBScehma runs to build the tables.
        /// </summary>
        private string _sCacheSchema;
        /// <summary>
        /// True only after a successful Init; NewCache and AddQItem refuse to run while it is
        /// false.
        /// </summary>
        private bool _bInit;
        /// <summary>
        /// Connection kept between AddQItem calls; null until the first AddQItem succeeds, and null
        /// again after CloseConn.
        /// </summary>
        private SqlCeConnection _cacheConn;
        /// <summary>
        /// Maps a lower-cased archive directory (with trailing backslash) to its Archive.ID, so
        /// repeated emails from one directory skip the database lookup; cleared only by Close.
        /// </summary>
        private Dictionary<string, int> _archCache = new Dictionary<string, int>();

        /// <summary>
        /// Builds the SQL Compact connection string from the stored path and password, or returns
        /// an empty string before Init has succeeded.
        /// </summary>
        private string ClientConnString
        {
            get { return ( _bInit ? "Data Source='" + _sCachePath + "'; Password=" + _sCachePass : "" ); }
        }

        /// <summary>
        /// Validates and stores the paths and password; it opens no file or connection, so a bad
        /// path only shows up later in NewCache or AddQItem.
        /// </summary>
        public void Init( string sCachePath, string sCacheSchema, string sCachePass, bool bLog )
        {
            try
            {
                // Logging is only ever switched on here; passing false leaves the current log
                // setting as it is.
                if ( bLog )
                {
                    QH.m_log.Enable = bLog;
                }

                QH.m_log.LogMessage( LogType.wdlogNOTICE
                    , "Begin QuarCache::Init()" );

                // Cleared first, so an Init that throws leaves the instance uninitialized even if
                // an earlier Init had succeeded.
                _bInit = false;

                if ( ( null == sCachePath ) || ( null == sCacheSchema ) || ( null == sCachePass ) )
                {
                    // Any of the three arguments being null fails the call; empty strings are
                    // accepted.
                    throw new ArgumentNullException( "Invalid Parameter" );
                }

                _sCachePass = sCachePass;
                _sCachePath = sCachePath;
                _sCacheSchema = sCacheSchema;

                QH.m_log.LogMessage( LogType.wdlogNOTICE
                    , "Cache Path:    " + _sCachePath );
                QH.m_log.LogMessage( LogType.wdlogNOTICE
                    , "Cache Schema:  " + _sCacheSchema );

                // Set only after every value is stored, so ClientConnString never builds a string
                // from half-set fields.
                _bInit = true;
            }
            catch ( System.Exception ex )
            {
                QH.m_log.LogMessage( LogType.wdlogERROR
                    , "EXCEPTION!!" );
                QH.m_log.LogMessage( LogType.wdlogERROR
                    , "  Message:  " + ex.Message );
                QH.m_log.LogMessage( LogType.wdlogERROR
                    , "  Source:   " + ex.Source );

                // The exception is logged and then rethrown, so the COM caller still sees the
                // failure.
                throw;
            }
            finally
            {
                QH.m_log.LogMessage( LogType.wdlogNOTICE, "Ready QuarCache::Init()" );
            }
        }

        /// <summary>
        /// Releases the cached connection and forgets every archive ID, so the next AddQItem reads
        /// IDs from the database again.
        /// </summary>
        public void Close()
        {
            CloseConn();

            // clear archive cache:
            _archCache.Clear();
        }

        /// <summary>
        /// Disposes only the shared connection; the archive map is kept, which stays valid while
        /// the database file is unchanged.
        /// </summary>
        public void CloseConn()
        {
            if ( ( null != _cacheConn ) )
            {
                _cacheConn.Dispose();
                _cacheConn = null;

                QH.m_log.LogMessage( LogType.wdlogNOTICE, "CLOSED: SQL Compact DB Connection" );
            }
        }

        /// <summary>
        /// Throws away the current database file and builds a new empty one from the schema script;
        /// Init must have succeeded first.
        /// </summary>
        public void NewCache()
        {
            bool bCreateFailed = false;

            try
            {
                QH.m_log.LogMessage( LogType.wdlogNOTICE
                    , "Begin QuarCache::NewCache()" );

                if ( !_bInit )
                {
                    throw new COMException( "Not Initialized." );
                }

                // Raised before Close so that a failure in any later step, including closing,
                // leads the catch block to delete the partly built file.
                bCreateFailed = true;

                // Closing first releases the open connection to the old file, which then has to be
                // deleted, and empties the archive map, whose IDs belong to the old database.
                Close();
                RecreateClientDatabase( _sCachePath );
                CreateDBScehma( _sCacheSchema );

                // Reached only when every step worked, so the catch block keeps the file.
                bCreateFailed = false;
            }
            catch ( System.Exception ex )
            {
                // clean up:
                if ( bCreateFailed && ( File.Exists( _sCachePath ) ) )
                {
                    // Removes a half-made database so the next NewCache or AddQItem does not run
                    // against a file with missing tables.
                    File.Delete( _sCachePath );
                }

                QH.m_log.LogMessage( LogType.wdlogERROR
                    , "EXCEPTION!!" );
                QH.m_log.LogMessage( LogType.wdlogERROR
                    , "  Message:  " + ex.Message );
                QH.m_log.LogMessage( LogType.wdlogERROR
                    , "  Source:   " + ex.Source );

                throw;
            }
            finally
            {
                QH.m_log.LogMessage( LogType.wdlogNOTICE, "Ready QuarCache::NewCache()" );
            }
        }

        /// <summary>
        /// Deletes any existing file at the path before creating the database, because
        /// SqlCeEngine.CreateDatabase fails when the file already exists.
        /// </summary>
        private void RecreateClientDatabase( string sDBPath )
        {
            QH.m_log.LogMessage( LogType.wdlogNOTICE
                , "Begin QuarCache::RecreateClientDatabase()" );

            if ( File.Exists( sDBPath ) )
            {
                File.Delete( sDBPath );
            }

            // The engine uses ClientConnString, so the file is created at _sCachePath with the
            // stored password, whatever sDBPath was.
            SqlCeEngine db = new SqlCeEngine( ClientConnString );
            db.CreateDatabase();

            QH.m_log.LogMessage( LogType.wdlogNOTICE, "Ready QuarCache::RecreateClientDatabase()" );
        }

        /// <summary>
        /// Runs the schema script one batch at a time on its own short-lived connection, separate
        /// from the shared _cacheConn.
        /// </summary>
        private void CreateDBScehma( string sSchemaPath )
        {
            StringBuilder sb = new StringBuilder();
            StreamReader file = null;

            try
            {
                QH.m_log.LogMessage( LogType.wdlogNOTICE
                    , "Begin QuarCache::CreateDBScehma()" );

                file = File.OpenText( sSchemaPath );
                string sSchLine;

                using ( SqlCeConnection conn = new SqlCeConnection( ClientConnString ) )
                {
                    conn.Open();
                    // Lines are read one by one and added to the current batch until a batch
                    // separator line is found.
                    sSchLine = file.ReadLine();

                    while ( sSchLine != null )
                    {
                        // A line counts as a separator only when its whole text is GO in any
                        // letter case; surrounding spaces stop it from matching, and the line is
                        // then added to the SQL instead.
                        if ( string.Compare( sSchLine, "GO", true ) == 0 )
                        {
                            DbCommand cmd = conn.CreateCommand();

                            // Runs the lines gathered since the previous separator as one command;
                            // text after the last GO is gathered but never run, so the script must
                            // end each batch with GO.
                            cmd.CommandText = sb.ToString();
                            cmd.ExecuteNonQuery();

                            // A new builder starts the next batch, so statements already run are
                            // not sent again.
                            sb = new StringBuilder();
                        }
                        else
                        {
                            sb.AppendLine( sSchLine );
                        }

                        sSchLine = file.ReadLine();
                    }
                }
            }
            catch ( System.Exception ex )
            {
                QH.m_log.LogMessage( LogType.wdlogERROR
                    , "EXCEPTION!!" );
                QH.m_log.LogMessage( LogType.wdlogERROR
                    , "  Message:  " + ex.Message );
                QH.m_log.LogMessage( LogType.wdlogERROR
                    , "  Source:   " + ex.Source );

                throw;
            }
            finally
            {
                // The reader is closed on both success and failure, after the connection's using
                // block has already closed the connection.
                if ( null != file )
                {
                    file.Dispose();
                }

                QH.m_log.LogMessage( LogType.wdlogNOTICE
                    , "Ready QuarCache::CreateDBScehma()" );
            }
        }

        /// <summary>
        /// Adds a string parameter, cutting it to iLen characters and lower-casing it when bLow is
        /// set; sValue must not be null because its Length is read.
        /// </summary>
        private SqlCeParameter AddStringParameter( SqlCeCommand cmd
            , string sName, string sValue, int iLen, bool bLow )
        {
            // Example: a 300-character value with iLen 255 is cut by Remove(255) to its first 255
            // characters; a value of 255 or fewer characters is used whole.
            if ( sValue.Length > iLen )
            {
                return cmd.Parameters.AddWithValue( sName
                    , ( bLow ? sValue.Remove( iLen ).ToLower() : sValue.Remove( iLen ) ) );
            }
            else
            {
                return cmd.Parameters.AddWithValue( sName
                    , ( bLow ? sValue.ToLower() : sValue ) );
            }
        }

        /// <summary>
        /// Shorthand used for most text columns: at most 255 characters and case left unchanged.
        /// </summary>
        private SqlCeParameter AddStringParameter
            ( SqlCeCommand cmd, string sName, string sValue )
        {
            return AddStringParameter( cmd, sName, sValue, 255, false );
        }

        /// <summary>
        /// Looks up the Archive row for a directory and returns its ID, or -1 when no row matches;
        /// the caller must make sure the directory is not yet in _archCache, because a found ID is
        /// added there with Dictionary.Add.
        /// </summary>
        private int ReadArchID( SqlCeConnection conn, string sArchDir )
        {
            int iArchID = -1;

            SqlCeCommand cmd = conn.CreateCommand();
            cmd.CommandText =
                "SELECT ID" +
                " FROM Archive" +
                " WHERE (ArchPath = @apath); " +
                "";
            AddStringParameter( cmd, "@apath", sArchDir );

            using ( SqlCeDataReader rdr = cmd.ExecuteReader() )
            {
                if ( rdr.Read() )
                {
                    // The ID column is read as an int, so the cast fails if the schema uses
                    // another type.
                    iArchID = ( int )rdr["ID"];
                    _archCache.Add( sArchDir, iArchID );

                    QH.m_log.LogMessage( LogType.wdlogNOTICE
                        , "Archive ID for '" + sArchDir + "', read from local DB: "
                        + iArchID.ToString() );
                }
            }

            // Stays -1 when the reader returns no row, which tells GetCacheArchID to insert a row.
            return iArchID;
        }

        /// <summary>
        /// Inserts an Archive row for the directory and reads it back to get the ID the database
        /// assigned, which also puts that ID into _archCache.
        /// </summary>
        private int NewArchID( SqlCeConnection conn, string sArchDir )
        {
            int iArchID = -1;

            QH.m_log.LogMessage( LogType.wdlogNOTICE
                , "Creating Archive record for: " + sArchDir );

            SqlCeCommand cmd = conn.CreateCommand();

            cmd.CommandText =
                "INSERT INTO Archive (ArchPath)" +
                " VALUES (@apath);";
            AddStringParameter( cmd, "@apath", sArchDir );

            // The read-back runs only when the insert reported changed rows; otherwise -1 is
            // returned.
            if ( 0 != cmd.ExecuteNonQuery() )
            {
                iArchID = ReadArchID( conn, sArchDir );
            }

            return iArchID;
        }

        /// <summary>
        /// Resolves a directory to an Archive ID in three steps: the in-memory map, then the
        /// Archive table, then a new Archive row. Example: the first email under "c:\q\" misses the
        /// map and the table, gets a new row, and later emails from "c:\q\" are served from the
        /// map.
        /// </summary>
        private int GetCacheArchID( SqlCeConnection conn, string sArchDir )
        {
            int iArchID = -1;

            if ( !_archCache.TryGetValue( sArchDir, out iArchID ) )
            {
                // read ID from DB
                iArchID = ReadArchID( conn, sArchDir );

                // create new Archive record, read ID:
                if ( -1 == iArchID )
                {
                    iArchID = NewArchID( conn, sArchDir );
                }

                // still unable to get Archive entry
                if ( -1 == iArchID )
                {
                    // Reached when neither the lookup nor the insert yields an ID, so no Email row
                    // is written without an archive reference.
                    throw new COMException( "Unable to create Archive record at the Cache." );
                }
            }

            return iArchID;
        }
        /// <summary>
        /// Inserts the Email row with a new 32-digit GUID as its key and returns that key, or null
        /// when no row was added; the four header text columns start empty and AddHeaderItems fills
        /// them later.
        /// </summary>
        private string AddEmailItem( SqlCeConnection conn, IWDBRec recEml, IWDBRec recProc )
        {
            long lTicks;
            SqlCeCommand cmd = conn.CreateCommand();
            string sEmailID = Guid.NewGuid().ToString( "N" );
            bool bSPASS = ( bool )recProc[ EMLPROC_STR.ATT_IS_SPASS ];
            // Example: "C:\Quar\X.EML" becomes "c:\quar\x.eml", giving the file name "x.eml" and
            // the directory "c:\quar\" below.
            string sArchFile = ( ( string )recProc[ EMLPROC_STR.ATT_ARCH_PATH ] ).ToLowerInvariant();
            string sEmlFile = ( 0 == sArchFile.Length )
                ? ""
                : Path.GetFileName( sArchFile );
            // An empty archive path maps every such email to one shared "<not archived>" Archive
            // row, with an empty ArchFile.
            string sArchDirPath = ( 0 == sArchFile.Length )
                ? "<not archived>"
                : Path.GetDirectoryName( sArchFile ) + "\\";
            int iArchID;

            // lower-case for the archive path
            sArchDirPath = sArchDirPath.ToLower();
            iArchID = GetCacheArchID( conn, sArchDirPath );

            cmd.CommandText =
		        "INSERT INTO Email (ID, ArchID, ArchIDSrv, ArchFile, SCL, SCLNew, SCLOpr, SCLChg, " +
		        "EMLAction, EMLActionRpt, JobsDone, JobsFailed, JobTime, IPType, IP, EHLO, Sender, " +
		        "SubjectHdr, FromHdr, ToHdr, CCHdr, BCCHdr, Body, Whitelisted, Authenticated, " +
		        "FinalDecision, " +
		        "LogPath, KRptPath, ARplyRpt) " +
                "VALUES(@ID, @ArchID, @ArchIDSrv, @ArchFile, @SCL, @SCLNew, @SCLOpr, @SCLChg, " +
		        "@EMLAction, @EMLActionRpt, @JobsDone, @JobsFailed, @JobTime, @IPType, @IP, @EHLO, @Sender, " +
		        "@SubjectHdr, @FromHdr, @ToHdr, @CCHdr, @BCCHdr, @Body, @Whitelisted, @Authenticated, " +
		        "@FinalDecision, " +
		        "@LogPath, @KRptPath, @ARplyRpt); " +
                "";

            cmd.Parameters.AddWithValue( "@ID", sEmailID );
            cmd.Parameters.AddWithValue( "@ArchID", iArchID );
            // Both archive ID columns get the same value from the local Archive table.
            cmd.Parameters.AddWithValue( "@ArchIDSrv", iArchID );
            cmd.Parameters.AddWithValue( "@SCL", recProc[ EMLPROC_STR.ATT_SCL ] );
            cmd.Parameters.AddWithValue( "@SCLNew", recProc[ EMLPROC_STR.ATT_SCL_NEW ] );
            cmd.Parameters.AddWithValue( "@SCLOpr", recProc[ EMLPROC_STR.ATT_SCL_OPR ] );
            cmd.Parameters.AddWithValue( "@SCLChg", recProc[ EMLPROC_STR.ATT_SCL_CHG ] );
            cmd.Parameters.AddWithValue( "@EMLAction", recProc[ EMLPROC_STR.ATT_EML_ACTION ] );
            cmd.Parameters.AddWithValue( "@JobsDone", recProc[ EMLPROC_STR.ATT_JOBS_DONE ] );
            cmd.Parameters.AddWithValue( "@JobsFailed", recProc[ EMLPROC_STR.ATT_JOBS_FAILED ] );
            cmd.Parameters.AddWithValue( "@IPType", recEml[ MIMEDAT_STR.ATT_IP_PROTO ] );
            cmd.Parameters.AddWithValue( "@Whitelisted", recEml[ MIMEDAT_STR.ATT_WHITELISTED ] );
            cmd.Parameters.AddWithValue( "@Authenticated", recEml[ MIMEDAT_STR.ATT_AUTHENTICATED ] );
            // The stored value depends only on the flag read from recProc: 8 when it is set, 0
            // otherwise.
            cmd.Parameters.AddWithValue( "@FinalDecision", ( bSPASS ? 8 : 0 ) );

            // The file name is lower-cased again by the helper's culture-based ToLower, on top of
            // the earlier ToLowerInvariant.
            AddStringParameter( cmd, "@ArchFile", ( sEmlFile ?? "" ), 255, true );
            AddStringParameter( cmd, "@IP", ( string )recEml[ MIMEDAT_STR.ATT_IP ] );
            AddStringParameter( cmd, "@EHLO", ( string )recEml[ MIMEDAT_STR.ATT_EHLO ] );
            AddStringParameter( cmd, "@Sender", ( string )recEml[ MIMEDAT_STR.ATT_SENDER ] );
            AddStringParameter( cmd, "@SubjectHdr", "" );
            AddStringParameter( cmd, "@FromHdr", "" );
            AddStringParameter( cmd, "@ToHdr", "" );
            AddStringParameter( cmd, "@CCHdr", "" );
            AddStringParameter( cmd, "@BCCHdr", "" );

            // When the flag is set the body is stored empty; otherwise up to 32768 characters are
            // kept.
            if ( bSPASS )
            {
                AddStringParameter( cmd, "@Body", "" );
            }
            else
            {
                AddStringParameter( cmd, "@Body", ( string )recProc[ EMLPROC_STR.ATT_BODY ],
                    // ONLY changed for body.
                    32768, false );
            }

            AddStringParameter( cmd, "@EMLActionRpt", ( string )recProc[ EMLPROC_STR.ATT_EML_RPT ] );
            AddStringParameter( cmd, "@LogPath", ( string )recProc[ EMLPROC_STR.ATT_LOG_FILE ], 255, true );
            AddStringParameter( cmd, "@KRptPath", ( string )recProc[ EMLPROC_STR.ATT_KRPT_FILE ], 255, true );
            AddStringParameter( cmd, "@ARplyRpt", ( string )recProc[ EMLPROC_STR.ATT_AREPLY_RPT ] );

            // The value read is a Windows FILETIME count of 100-nanosecond intervals, as
            // FromFileTimeUtc below expects.
            peltatix.wdbdefs.ReadRecQWORD( recProc, EMLPROC_STR.ATT_JOB_TIME, out lTicks );
            // SQL server doesn't store ticks past the MILLISECOND level!
            lTicks = ( lTicks / 10000 ) * 10000;
            cmd.Parameters.AddWithValue( "@JobTime", DateTime.FromFileTimeUtc( lTicks ) );

            // A null return makes AddQItem throw, so later helpers never run without an Email row.
            return ( ( cmd.ExecuteNonQuery() != 0 ) ? sEmailID : null );
        }

        /// <summary>
        /// Fills the four header columns of an existing Email row, each cut to 255 characters;
        /// BCCHdr keeps the empty value set at insert.
        /// </summary>
        private void UpdateEmailItem( SqlCeConnection conn, string sEmailID
            , string sSubject, string sFrom, string sTo, string sCC )
        {
            SqlCeCommand cmd = conn.CreateCommand();

            cmd.CommandText =
                "UPDATE Email" +
                " SET SubjectHdr = @SubjectHdr, FromHdr = @FromHdr, ToHdr = @ToHdr, CCHdr = @CCHdr" +
                " WHERE ( ID = @ID ); " +
                "";

            AddStringParameter( cmd, "@SubjectHdr", sSubject );
            AddStringParameter( cmd, "@FromHdr", sFrom );
            AddStringParameter( cmd, "@ToHdr", sTo );
            AddStringParameter( cmd, "@CCHdr", sCC );
            AddStringParameter( cmd, "@ID", sEmailID );

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Adds one Attachment row per item of the attachment list, each with its own GUID and
        /// linked to the email; nothing is written when the flag is set.
        /// </summary>
        private void AddAttachItems( SqlCeConnection conn, string sEmailID, IWDBRec recProc )
        {
            if ( ( bool )recProc[ EMLPROC_STR.ATT_IS_SPASS ] )
            {
                return;
            }

            IWDBCollection recAttList = ( IWDBCollection )recProc[ EMLPROC_STR.ATT_ATTACH_LIST ];

            foreach ( IWDBRec rec in recAttList )
            {
                SqlCeCommand cmd = conn.CreateCommand();

                cmd.CommandText =
                    "INSERT INTO Attachment (ID, AttachName, MediaType, Size, EmailID)" +
                    " VALUES(@ID, @AttachName, @MediaType, @Size, @EmailID); " +
                    "";

                cmd.Parameters.AddWithValue( "@ID", Guid.NewGuid().ToString( "N" ) );
                // The size is passed as it comes from the record, with no conversion.
                cmd.Parameters.AddWithValue( "@Size", rec[ MIMEDAT_STR.ATT_ATTACH_SIZE ] );
                cmd.Parameters.AddWithValue( "@EmailID", sEmailID );

                AddStringParameter( cmd, "@AttachName", ( string )rec[ MIMEDAT_STR.ATT_ATTACH_NAME ] );
                AddStringParameter( cmd, "@MediaType", ( string )rec[ MIMEDAT_STR.ATT_ATTACH_TYPE ] );

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds one Recipient row per address in the recipient list; every item of that collection
        /// is read as a string, and this runs whatever the flag says.
        /// </summary>
        private void AddRecipItems( SqlCeConnection conn, string sEmailID, IWDBRec recEml )
        {
            IWDBCollection recRecips = ( IWDBCollection )recEml[ MIMEDAT_STR.ATT_RECIP_LIST ];

            foreach ( string s in recRecips )
            {
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText =
                    "INSERT INTO Recipient (ID, RecipAddr, EmailID)" +
                    " VALUES(@ID, @RecipAddr, @EmailID); " +
                    "";

                cmd.Parameters.AddWithValue( "@ID", Guid.NewGuid().ToString( "N" ) );
                cmd.Parameters.AddWithValue( "@EmailID", sEmailID );
                AddStringParameter( cmd, "@RecipAddr", s );

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Writes EmlSender rows for the email: first the sender from recEml, then each address in
        /// the sender list; nothing is written when the flag is set.
        /// </summary>
        private void AddSenderItems( SqlCeConnection conn, string sEmailID, IWDBRec recEml, IWDBRec recProc )
        {
            if ( ( bool )recProc[ EMLPROC_STR.ATT_IS_SPASS ] )
            {
                return;
            }

            // The sender list is fetched before any insert, so a missing or wrongly typed list
            // fails before any EmlSender row is written.
            IWDBCollection recElist = ( IWDBCollection )recProc[ EMLPROC_STR.ATT_SENDER_LIST ];

            {
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText =
                    "INSERT INTO EmlSender (ID, SenderAddr, EmailID)" +
                    " VALUES(@ID, @SenderAddr, @EmailID); " +
                    "";

                cmd.Parameters.AddWithValue( "@ID", Guid.NewGuid().ToString( "N" ) );
                cmd.Parameters.AddWithValue( "@EmailID", sEmailID );
                AddStringParameter( cmd, "@SenderAddr", ( string )recEml[ MIMEDAT_STR.ATT_SENDER ] );

                cmd.ExecuteNonQuery();
            }

            foreach ( string s in recElist )
            {
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText =
                    "INSERT INTO EmlSender (ID, SenderAddr, EmailID)" +
                    " VALUES(@ID, @SenderAddr, @EmailID); " +
                    "";

                cmd.Parameters.AddWithValue( "@ID", Guid.NewGuid().ToString( "N" ) );
                cmd.Parameters.AddWithValue( "@EmailID", sEmailID );
                AddStringParameter( cmd, "@SenderAddr", s );

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Scans the header list, inserts a Header row for each entry unless the flag is set, and
        /// copies subject, from, to and cc onto the Email row.
        /// </summary>
        private void AddHeaderItems( SqlCeConnection conn, string sEmailID, IWDBRec recProc )
        {
            string sSubject = "";
            string sFrom = "";
            string sTo = "";
            string sCC = "";
            string sHdr = "";
            bool bSPASS = ( bool )recProc[ EMLPROC_STR.ATT_IS_SPASS ];

            IWDBCollection recHdrList = ( IWDBCollection )recProc[ EMLPROC_STR.ATT_HEADER_LIST ];

            // When a header name appears more than once, the last value wins for the Email row,
            // while each occurrence still gets its own Header row.
            foreach ( IWDBRec rec in recHdrList )
            {
                sHdr = ( string )rec[ MIMEDAT_STR.ATT_HDR_NAME ];

                // Name matching ignores case, so "Subject" and "SUBJECT" both set sSubject.
                if ( string.Compare( "subject", sHdr, true ) == 0 )
                {
                    sSubject = ( string )rec[ MIMEDAT_STR.ATT_HDR_VALUE ];
                }
                else if ( string.Compare( "from", sHdr, true ) == 0 )
                {
                    sFrom = ( string )rec[ MIMEDAT_STR.ATT_HDR_VALUE ];
                }
                else if ( string.Compare( "to", sHdr, true ) == 0 )
                {
                    sTo = ( string )rec[ MIMEDAT_STR.ATT_HDR_VALUE ];
                }
                else if ( string.Compare( "cc", sHdr, true ) == 0 )
                {
                    sCC = ( string )rec[ MIMEDAT_STR.ATT_HDR_VALUE ];
                }

                if ( !bSPASS )
                {
                    SqlCeCommand cmd = conn.CreateCommand();
                    cmd.CommandText =
                        "INSERT INTO Header (ID, HdrName, HdrValue, EmailID)" +
                        " VALUES(@ID, @HdrName, @HdrValue, @EmailID); " +
                        "";

                    cmd.Parameters.AddWithValue( "@ID", Guid.NewGuid().ToString( "N" ) );
                    cmd.Parameters.AddWithValue( "@EmailID", sEmailID );
                    AddStringParameter( cmd, "@HdrName", sHdr );
                    AddStringParameter( cmd, "@HdrValue", ( string )rec[ MIMEDAT_STR.ATT_HDR_VALUE ] );

                    cmd.ExecuteNonQuery();
                }
            }

            // Runs even when the flag is set, so the Email row gets its summary headers although
            // no Header rows were written.
            UpdateEmailItem( conn, sEmailID, sSubject, sFrom, sTo, sCC );
        }

        /// <summary>
        /// Adds one KMatch row per hit of a rule, linked by the rule's generated ID, not by the
        /// email ID.
        /// </summary>
        private void AddHitItems( SqlCeConnection conn, string sRuleID, IWDBRec recRule )
        {
            IWDBCollection recHitList = ( IWDBCollection )recRule[ EMLPROC_STR.ATT_HITS ];

            foreach ( IWDBRec rec in recHitList )
            {
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText =
                    "INSERT INTO KMatch (ID, HdrName, Expression, Source, RuleID)" +
                    " VALUES(@ID, @HdrName, @Expression, @Source, @RuleID); " +
                    "";

                cmd.Parameters.AddWithValue( "@ID", Guid.NewGuid().ToString( "N" ) );
                cmd.Parameters.AddWithValue( "@RuleID", sRuleID );
                AddStringParameter( cmd, "@HdrName", ( string )rec[ EMLPROC_STR.ATT_HITS_HDR ] );
                AddStringParameter( cmd, "@Expression", ( string )rec[ EMLPROC_STR.ATT_HITS_EXP ] );
                AddStringParameter( cmd, "@Source", ( string )rec[ EMLPROC_STR.ATT_HITS_PART ] );

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds a KRule row per rule with an empty name and its own GUID, then that rule's hit
        /// rows.
        /// </summary>
        private void AddRuleItems( SqlCeConnection conn, string sEmailID, IWDBRec recProc )
        {
            IWDBCollection recRuleList = ( IWDBCollection )recProc[ EMLPROC_STR.ATT_QRULE_LIST ];

            foreach ( IWDBRec rec in recRuleList )
            {
                string sRuleID = Guid.NewGuid().ToString( "N" );
                SqlCeCommand cmd = conn.CreateCommand();

                cmd.CommandText =
                    "INSERT INTO KRule (ID, RuleName, SCLOpr, SCLChg, EmailID)" +
                    " VALUES(@ID, @RuleName, @SCLOpr, @SCLChg, @EmailID); " +
                    "";

                cmd.Parameters.AddWithValue( "@ID", sRuleID );
                cmd.Parameters.AddWithValue( "@SCLOpr", rec[ EMLPROC_STR.ATT_QRULE_SCL_OPR ] );
                cmd.Parameters.AddWithValue( "@SCLChg", rec[ EMLPROC_STR.ATT_QRULE_SCL_CHG ] );
                cmd.Parameters.AddWithValue( "@EmailID", sEmailID );

                AddStringParameter( cmd, "@RuleName", "" );

                // Hits are written only when the rule insert reported changed rows, so no KMatch
                // row points at a missing rule.
                if ( 0 != cmd.ExecuteNonQuery() )
                {
                    AddHitItems( conn, sRuleID, rec );
                }
            }
        }

        /// <summary>
        /// Writes one email and its child rows; Init must have succeeded. Each insert commits on
        /// its own, so rows written before an exception stay in the database.
        /// </summary>
        public void AddQItem( IWDBRec recEml, IWDBRec recProc )
        {
            SqlCeConnection conn = null;
            bool bNewConn = false;

            try
            {
                QH.m_log.LogMessage( LogType.wdlogNOTICE
                    , "Begin QuarCache::AddQItem()" );

                if ( !_bInit )
                {
                    throw new COMException( "Not Initialized." );
                }

                // A fresh connection is opened only when none is cached; it is kept for later
                // calls only if this call succeeds.
                if ( null == _cacheConn )
                {
                    conn = new SqlCeConnection( ClientConnString );
                    conn.Open();
                    bNewConn = true;

                    QH.m_log.LogMessage( LogType.wdlogNOTICE
                        , "OPENED: SQL Compact DB Connection" );
                }
                else
                {
                    // use member's connection
                    conn = _cacheConn;
                }

                QH.m_log.LogMessage( LogType.wdlogNOTICE, "CALLING: AddEmailItem" );
                // The Email row goes in first, because every later helper links its rows to this
                // ID.
                string sEmailID = AddEmailItem( conn, recEml, recProc );
                if ( null == sEmailID )
                {
                    throw new COMException( "Failed Adding Email Record" );
                }

                QH.m_log.LogMessage( LogType.wdlogNOTICE, "CALLING: AddAttachItems" );
                AddAttachItems( conn, sEmailID, recProc );

                QH.m_log.LogMessage( LogType.wdlogNOTICE, "CALLING: AddRecipItems" );
                AddRecipItems( conn, sEmailID, recEml );

                QH.m_log.LogMessage( LogType.wdlogNOTICE, "CALLING: AddSenderItems" );
                AddSenderItems( conn, sEmailID, recEml, recProc );

                QH.m_log.LogMessage( LogType.wdlogNOTICE, "CALLING: AddHeaderItems" );
                // Headers come after the Email insert, since UpdateEmailItem changes that row by
                // its ID.
                AddHeaderItems( conn, sEmailID, recProc );

                QH.m_log.LogMessage( LogType.wdlogNOTICE, "CALLING: AddRuleItems" );
                AddRuleItems( conn, sEmailID, recProc );

                // update member conn:
                if ( bNewConn )
                {
                    // The connection is stored and bNewConn cleared so the finally block does not
                    // dispose the connection that is now cached.
                    _cacheConn = conn;
                    bNewConn = false;

                    QH.m_log.LogMessage( LogType.wdlogNOTICE
                        , "CACHED: SQL Compact DB Connection" );
                }
            }
            catch ( SqlCeException ceX )
            {
                // The log level changes by error code, but the exception is rethrown in every
                // case.
                LogType loc_log = LogType.wdlogERROR;

                // see if this is due to Primary Key Constraint (signature not unique)
                if ( 25046 == ceX.NativeError )
                {
                    // this doesn't effect operation so make it a WARNING!
                    loc_log = LogType.wdlogWARNING;
                }

                // dump exception:
                QH.m_log.LogMessage( loc_log
                    , "SQLCE EXCEPTION!!" );
                QH.m_log.LogMessage( loc_log
                    , "  Message:  " + ceX.Message );
                QH.m_log.LogMessage( loc_log
                    , "  Source:   " + ceX.Source );
                QH.m_log.LogMessage( loc_log
                    , "  HRESULT:  " + ceX.HResult.ToString() );
                QH.m_log.LogMessage( loc_log
                    , "  Error:    " + ceX.NativeError.ToString() );

                // notify server:
                throw;
            }
            catch ( System.Exception ex )
            {
                QH.m_log.LogMessage( LogType.wdlogERROR
                    , "EXCEPTION!!" );
                QH.m_log.LogMessage( LogType.wdlogERROR
                    , "  Message:  " + ex.Message );
                QH.m_log.LogMessage( LogType.wdlogERROR
                    , "  Source:   " + ex.Source );

                throw;
            }
            finally
            {
                // Disposes a connection opened by this call that was never cached, which happens
                // only when an exception ended the call early.
                if ( bNewConn && ( null != conn ) )
                {
                    conn.Dispose();
                }

                QH.m_log.LogMessage( LogType.wdlogNOTICE
                    , "Ready QuarCache::AddQItem()" );
            }
        }
    }
}
