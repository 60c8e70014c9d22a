/*
 * Implements the COM-visible quarantine controller, which records servers and archive paths in a
 * SQL Server database over ODBC and copies a password-protected SQL Server Compact cache file into
 * that database. Init must succeed first: it stores the server, database and login settings, and
 * every other public method except Close refuses to run until then. Most methods build a fresh
 * connection string from those fields and open and close their own connection on each call, so no
 * connection is held between calls. UploadNow is the main path. It first maps the cache's archive
 * paths to server archive IDs through CreateArchive, then streams each cache table in ID-ordered
 * batches through the private Upload helpers inside one server transaction. The remaining methods
 * read or change single server rows through stored procedures and log begin and end lines through
 * the shared QH.m_log instance.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlServerCe;

using System.Runtime.InteropServices;   //ClassInterface, ClassInterfaceType, ComVisibleAttribute, 
using System.Runtime.CompilerServices;  //Not Used - Example Only
using System.Collections;               //Not Used - Example Only

using wdbnet20;
using QDBUsers;
using ZaldeRia.Diagnostics;
using ZaldeRia.Quarantine;

namespace FenraLor
{
    /// <summary>
    /// The Guid is the class ID that COM clients create. ClassInterfaceType.None generates no class
    /// interface, so COM callers reach these members only through ISrvQuar.
    /// </summary>
    [Guid("1E1450A8-E898-4e83-A864-85B6A652CEBD"), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class SrvQuar : ISrvQuar
    {
        /// <summary>
        /// The database type chosen in Init. It stays notsupported until Init succeeds, is logged
        /// there, and is read again only by GetServerList, which rejects it when it is notsupported
        /// or the raw value 999.
        /// </summary>
        private QDBTyp _typ = QDBTyp.notsupported;
        /// <summary>
        /// Server and database names copied from Init, which requires both to be non-null. They go
        /// straight into ServerConnString and into GetServerList's configuration read.
        /// </summary>
        private string _sSrvName;
        private string _sDBName;
        /// <summary>
        /// Login name and password. Init stores null as an empty string. ServerConnString ignores
        /// them under Windows authentication, but GetServerList still passes them to
        /// ReadQDBServers.
        /// </summary>
        private string _sSrvUser;
        private string _sSrvPass;
        /// <summary>
        /// Selects the trusted-connection form of ServerConnString instead of the Uid/Pwd form.
        /// </summary>
        private bool _bWinAuth;
        /// <summary>
        /// Reset at the start of Init and set true only at its successful end. Every working method
        /// checks it before touching a database and throws a COMException when it is false.
        /// </summary>
        private bool _bInit;

        /// <summary>
        /// Rebuilds the ODBC connection string on every read from the fields Init stored, always
        /// for the driver named in the literal, whatever the QDBTyp value. Example: with Windows
        /// authentication, server SRV1 and database QDB it yields
        /// Driver=...;Server=SRV1;Database=QDB;Trusted_Connection=Yes;.
        /// </summary>
        private string ServerConnString
        {
            get
            {
                // Before Init completes the getter yields an empty string. Its callers do not
                // reach this case because they test _bInit first.
                if (_bInit == false)
                    return "";

                if (_bWinAuth)
                    return "Driver={ODBC Driver 13 for SQL Server};Server=" + _sSrvName + ";Database=" + _sDBName + ";Trusted_Connection=Yes;";

                // SQL authentication form. The user and password, already normalised by Init, are
                // placed into Uid and Pwd as stored.
                return "Driver={ODBC Driver 13 for SQL Server};Server=" + _sSrvName + ";Database=" + _sDBName + ";Uid=" + _sSrvUser + ";Pwd=" + _sSrvPass + ";";
            }
        }

        #region "Public Functions"

        // Uses QH.m_log instance
        public void Init(int dbTyp, string sSrvName, string sDBName, string sSrvUser, string sSrvPass, bool bWinAuth, bool bLog)
        {
            // Validates and stores the connection settings without opening a connection. A wrong
            // server name or login is therefore only detected by the first method that connects.
            try
            {
                // Logging is only ever switched on here. Passing false leaves QH.m_log in whatever
                // state it already has.
                if (bLog) QH.m_log.Enable = bLog;
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::Init(" + sSrvName + ", " + sDBName + ")");

                // Cleared before validation, so a failed re-Init leaves the object refusing all
                // calls instead of running with the previous settings.
                _bInit = false;

                // Server and database names are mandatory. The ArgumentNullException is logged by
                // the catch below and rethrown to the caller.
                if ((sSrvName == null) || (sDBName == null))                        throw (new ArgumentNullException("Invalid Parameter"));
                // A login name is required only for SQL authentication. A null password is
                // accepted and becomes an empty string below.
                if ((bWinAuth == false) && (sSrvUser == null))                      throw (new ArgumentNullException("Invalid Parameter"));
                // The integer is cast to QDBTyp without a range check, so only the explicit
                // notsupported value is rejected here and any other number passes.
                if ((QDBTyp)dbTyp == QDBTyp.notsupported)                           throw (new ArgumentException("Invalid DB Type"));

                _sSrvName = sSrvName;
                _sDBName = sDBName;
                _sSrvUser = (sSrvUser == null ? "" : sSrvUser);
                _sSrvPass = (sSrvPass == null ? "" : sSrvPass);
                _bWinAuth = bWinAuth;
                _typ = (QDBTyp)dbTyp;

                // Echoes the accepted settings to the log; the password is not among them.
                QH.m_log.LogMessage(LogType.LTINFO, "Server Name:   " + _sSrvName);
                QH.m_log.LogMessage(LogType.LTINFO, "Database Name: " + _sDBName);
                QH.m_log.LogMessage(LogType.LTINFO, "Windows Login: " + _bWinAuth.ToString());
                QH.m_log.LogMessage(LogType.LTINFO, "SQL DB Type:   " + _typ.ToString());

                // Reached only when every check passed and every field is assigned. From here on
                // the other public methods may connect.
                _bInit = true;
            }
            catch (Exception e)
            {
                // The same handler pattern appears in most public methods. It logs the message and
                // source, then uses a bare throw so the original exception and stack reach the COM
                // caller. The finally line is logged on both paths.
                QH.m_log.LogMessage(LogType.LTERROR, "EXCEPTION!!");
                QH.m_log.LogMessage(LogType.LTERROR, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.LTERROR, "  Source:   " + e.Source);
                throw;
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::Init()"); }
        }

        /// <summary>
        ///  Closes Database Connection
        /// </summary>
        ///
        public void Close() { }

        /// <summary>
        ///  Create a new record to track a server
        /// </summary>
        /// <param name="sSrvName"> Server Name </param>
        /// <param name="sLic"> Server License </param>
        /// <param name="iVUp"> IMF Tune Upper Version DWORD </param>
        /// <param name="iVLo"> IMF Tune Lower Version DWORD </param>
        /// <returns> ID assigned to new server; -1 on error </returns>
        ///
        public int CreateServer(string sSrvName, string sLic, int iVUp, int iVLo)
        {
            // Stays -1 unless the procedure reports success. The finally log therefore also shows
            // -1 when an exception escapes.
            int iValueOut = -1;
            try
            {
                OdbcConnection srvConn;
                OdbcCommand srvCmd;

                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::CreateServer(" + sSrvName + ", " + iVUp.ToString() + ", " + iVLo.ToString() + ")");
                if (_bInit == false)
                    throw (new COMException("Not Initialized."));

                // A new connection for this call. The using block closes it even when the
                // procedure call throws.
                using (srvConn = new OdbcConnection(ServerConnString))
                {
                    srvConn.Open();

                    // ODBC call escape with a return-value placeholder and nine more placeholders.
                    // ODBC binds parameters by position, so the Add order below must match the
                    // procedure's parameter order and the indexes read afterwards.
                    srvCmd = new OdbcCommand("{? = CALL CreateServer(?, ?, ?, ?, ?, ?, ?, ?, ?)}", srvConn);
                    srvCmd.CommandTimeout = QConst.CMD_TIMEOUT;
                    srvCmd.CommandType = CommandType.StoredProcedure;

                    // Index 0 receives the procedure's return status.
                    srvCmd.Parameters.Add("@RETURN_VALUE", OdbcType.Int).Direction = ParameterDirection.ReturnValue;
                    srvCmd.Parameters.Add("@servName", OdbcType.NVarChar).Value = sSrvName;
                    srvCmd.Parameters.Add("@servLic", OdbcType.NVarChar).Value = sLic;
                    srvCmd.Parameters.Add("@servVerUp", OdbcType.Int).Value = iVUp;
                    srvCmd.Parameters.Add("@servVerLo", OdbcType.Int).Value = iVLo;
                    // A new record gets a fixed UTC timestamp for both last maintenance and last
                    // access instead of caller values. UpdateServer sends the caller's times
                    // through the same procedure.
                    srvCmd.Parameters.Add("@lastMain", OdbcType.DateTime).Value = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    srvCmd.Parameters.Add("@lastAcc", OdbcType.DateTime).Value = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    // CreateServer sends both failExist and failNExist as false. UpdateServer
                    // differs only in setting failNExist and in passing real timestamps.
                    srvCmd.Parameters.Add("@failExist", OdbcType.Bit).Value = false;
                    srvCmd.Parameters.Add("@failNExist", OdbcType.Bit).Value = false;
                    // The output at index 9 carries the server ID back after the call.
                    srvCmd.Parameters.Add("@servID", OdbcType.Int).Direction = ParameterDirection.Output;

                    // ExecuteScalar is used only to run the procedure. Its scalar result is
                    // discarded, and results are read from the parameters instead.
                    srvCmd.ExecuteScalar();

                    // A non-zero return status yields -1 without any exception; only status 0 lets
                    // the output ID through. Example: status 0 with servID 12 returns 12, while
                    // status 1 returns -1 whatever servID holds.
                    if ((int)srvCmd.Parameters[0].Value != 0)
                        iValueOut = -1;
                    else
                        iValueOut = (int)srvCmd.Parameters[9].Value;

                }
            }
            catch (Exception e)
            {
                QH.m_log.LogMessage(LogType.LTERROR, "EXCEPTION!!");
                QH.m_log.LogMessage(LogType.LTERROR, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.LTERROR, "  Source:   " + e.Source);
                throw;
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::CreateServer() = " + iValueOut.ToString()); }

            return (iValueOut);
        }

        /// <summary>
        /// Create/Add a new Archive Directory path
        /// </summary>
        /// <param name="sArchPath"> Full Directory path to archive </param>
        /// <param name="iSrvID"> Server ID that owns this archive path </param>
        /// <returns> ID of Archive path; -1 on error </returns>
        ///
        public int CreateArchive(string sArchPath, int iSrvID)
        {
            // SyncArchiveTable calls this once per cache archive row. Each call uses its own new
            // connection outside UploadNow's transaction, so rows created here are not part of
            // that transaction.
            int iValueOut = -1;
            try
            {
                OdbcConnection srvConn;
                OdbcCommand srvCmd;

                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::CreateArchive(" + sArchPath + ", " + iSrvID.ToString() + ")");
                if (_bInit == false)
                    throw (new COMException("Not Initialized."));

                using (srvConn = new OdbcConnection(ServerConnString))
                {
                    srvConn.Open();

                    // Return status plus four placeholders. Positional binding ties the Add order
                    // to the procedure and the output ID to index 4.
                    srvCmd = new OdbcCommand("{? = CALL CreateArchive(?, ?, ?, ?)}", srvConn);
                    srvCmd.CommandTimeout = QConst.CMD_TIMEOUT;
                    srvCmd.CommandType = CommandType.StoredProcedure;

                    srvCmd.Parameters.Add("@RETURN_VALUE", OdbcType.Int).Direction = ParameterDirection.ReturnValue;
                    // The server ID is bound first, although it is the method's second argument.
                    srvCmd.Parameters.Add("@srvID", OdbcType.Int).Value = iSrvID;
                    srvCmd.Parameters.Add("@archDir", OdbcType.NVarChar).Value = sArchPath;
                    // failExist is always sent as false from here.
                    srvCmd.Parameters.Add("@failExist", OdbcType.Bit).Value = false;
                    srvCmd.Parameters.Add("@archID", OdbcType.Int).Direction = ParameterDirection.Output;

                    srvCmd.ExecuteScalar();
                    // Same status handling as CreateServer: non-zero returns -1, and zero returns
                    // the archive ID at index 4. SyncArchiveTable turns a negative result into an
                    // exception.
                    if ((int)srvCmd.Parameters[0].Value != 0)
                        iValueOut = -1;
                    else
                        iValueOut = (int)srvCmd.Parameters[4].Value;

                }
            }
            catch (Exception e)
            {
                QH.m_log.LogMessage(LogType.LTERROR, "EXCEPTION!!");
                QH.m_log.LogMessage(LogType.LTERROR, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.LTERROR, "  Source:   " + e.Source);
                throw;
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::CreateArchive() = " + iValueOut.ToString()); }

            return (iValueOut);
        }

        /// <summary>
        /// Update/Create a new server entry in quarantine database
        /// </summary>
        /// <param name="sSrvName"> Server Name </param>
        /// <param name="sLic"> Server License </param>
        /// <param name="lastMain"> Last Maintenance Time (FILETIME GMT) </param>
        /// <param name="lastAcc"> Last Access Time (FILETIME GMT) </param>
        /// <param name="iVUp"> IMF Tune Upper Version DWORD </param>
        /// <param name="iVLo"> IMF Tune Lower Version DWORD </param>
        /// <returns> ID of server in quarantine db; -1 on error </returns>
        public int UpdateServer(string sSrvName, string sLic, object lastMain, object lastAcc, int iVUp, int iVLo)
        {
            // Same -1 default as CreateServer. The only differences from that method are the
            // timestamps and the failNExist flag sent to the shared procedure.
            int iValueOut = -1;
            try
            {
                OdbcConnection srvConn;
                OdbcCommand srvCmd;

                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::UpdateServer(" + sSrvName + ", " + iVUp.ToString() + ", " + iVLo.ToString() + ")");
                if (_bInit == false)
                    throw (new COMException("Not Initialized."));

                using (srvConn = new OdbcConnection(ServerConnString))
                {
                    srvConn.Open();

                    // Calls the same CreateServer procedure with the same ten positional
                    // parameters. If the procedure's signature changes, both methods must change
                    // together.
                    srvCmd = new OdbcCommand("{? = CALL CreateServer(?, ?, ?, ?, ?, ?, ?, ?, ?)}", srvConn);
                    srvCmd.CommandTimeout = QConst.CMD_TIMEOUT;
                    srvCmd.CommandType = CommandType.StoredProcedure;

                    srvCmd.Parameters.Add("@RETURN_VALUE", OdbcType.Int).Direction = ParameterDirection.ReturnValue;
                    srvCmd.Parameters.Add("@servName", OdbcType.NVarChar).Value = sSrvName;
                    srvCmd.Parameters.Add("@servLic", OdbcType.NVarChar).Value = sLic;
                    srvCmd.Parameters.Add("@servVerUp", OdbcType.Int).Value = iVUp;
                    srvCmd.Parameters.Add("@servVerLo", OdbcType.Int).Value = iVLo;
                    // lastMain and lastAcc arrive as object and must be boxed decimals holding
                    // FILETIME ticks; unboxing any other boxed type, a long for instance, throws
                    // InvalidCastException. GetServerInfo returns exactly this form, so its
                    // outputs can be passed back here unchanged.
                    srvCmd.Parameters.Add("@lastMain", OdbcType.DateTime).Value = DateTime.FromFileTimeUtc((long)(decimal)lastMain);
                    srvCmd.Parameters.Add("@lastAcc", OdbcType.DateTime).Value = DateTime.FromFileTimeUtc((long)(decimal)lastAcc);
                    srvCmd.Parameters.Add("@failExist", OdbcType.Bit).Value = false;
                    // failNExist set to true is the only flag that differs from CreateServer.
                    srvCmd.Parameters.Add("@failNExist", OdbcType.Bit).Value = true;
                    srvCmd.Parameters.Add("@servID", OdbcType.Int).Direction = ParameterDirection.Output;

                    srvCmd.ExecuteScalar();

                    // Status 0 returns the ID from the output at index 9; anything else returns
                    // -1.
                    if ((int)srvCmd.Parameters[0].Value != 0)
                        iValueOut = -1;
                    else
                        iValueOut = (int)srvCmd.Parameters[9].Value;

                }
            }
            catch (Exception e)
            {
                QH.m_log.LogMessage(LogType.LTERROR, "EXCEPTION!!");
                QH.m_log.LogMessage(LogType.LTERROR, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.LTERROR, "  Source:   " + e.Source);
                throw;
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::UpdateServer() = " + iValueOut.ToString()); }

            return (iValueOut);
        }

        /// <summary>
        /// Removes/Puts Quarantine Server on hold from uploading cache. No changes are made to server.
        /// </summary>
        /// <param name="iSrvID"> Server ID to remove </param>
        /// <param name="bMarkAsDel"> TRUE to prevent duplicate cache uploads after the replica is removed </param>
        /// <param name="bFailNotEmpty"> Whether to fail if server has an entries to sync from mult-tier relationships </param>
        ///
        public void RemoveServer(int iSrvID, bool bMarkAsDel, bool bFailNotEmpty)
        {
            try
            {
                OdbcConnection srvConn;
                OdbcCommand srvCmd;

                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::RemoveServer(" + iSrvID.ToString() + ", " + bMarkAsDel.ToString() +", " + bFailNotEmpty.ToString() + ")");
                if (_bInit == false)
                    throw (new COMException("Not Initialized."));

                // One connection serves whichever branch runs and is disposed when the using block
                // ends.
                using (srvConn = new OdbcConnection(ServerConnString))
                {
                    srvConn.Open();

                    // Two exclusive paths, marking as deleted or removing. bFailNotEmpty reaches
                    // the server only in the removal branch.
                    if (bMarkAsDel == true)
                    {
                        // No return-value placeholder is bound for this call, so its status is not
                        // read. Only an exception from the driver signals failure on this path.
                        srvCmd = new OdbcCommand("{ CALL MarkSrvAsDeleted(?)}", srvConn);
                        srvCmd.CommandTimeout = QConst.CMD_TIMEOUT;
                        srvCmd.CommandType = CommandType.StoredProcedure;

                        srvCmd.Parameters.Add("@servID", OdbcType.Int).Value = iSrvID;
                        srvCmd.ExecuteScalar();
                    }
                    else
                    {
                        // Removal reports its status through the return value at index 0.
                        srvCmd = new OdbcCommand("{? = CALL RemoveSrv(?, ?)}", srvConn);
                        srvCmd.CommandTimeout = QConst.CMD_TIMEOUT;
                        srvCmd.CommandType = CommandType.StoredProcedure;

                        srvCmd.Parameters.Add("@RETURN_VALUE", OdbcType.Int).Direction = ParameterDirection.ReturnValue;
                        srvCmd.Parameters.Add("@servID", OdbcType.Int).Value = iSrvID;
                        // bFailNotEmpty is passed through as a bit. What it checks is decided by
                        // the procedure.
                        srvCmd.Parameters.Add("@failnotempty", OdbcType.Bit).Value = bFailNotEmpty;

                        srvCmd.ExecuteScalar();
                        // A non-zero status becomes a COMException, which the catch below logs and
                        // rethrows. CreateServer, by contrast, returns -1 for a non-zero status.
                        if ((int)srvCmd.Parameters[0].Value != 0)
                            throw new COMException("Removing server failed.");
                    }
                }
            }
            catch (Exception e)
            {
                QH.m_log.LogMessage(LogType.LTERROR, "EXCEPTION!!");
                QH.m_log.LogMessage(LogType.LTERROR, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.LTERROR, "  Source:   " + e.Source);
                throw;
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::RemoveServer()"); }
        }

        #endregion
        #region "Private Functions"

        /// <summary>
        /// Copies every archive path in the cache to the server, then rewrites the cache's Email
        /// rows so their ArchIDSrv column holds the server's archive ID. It must run before
        /// UploadEmails, which sends ArchIDSrv as each email's archive ID. Example: cache archive 3
        /// gets server ID 17 from CreateArchive, so every Email row with ArchID 3 gets ArchIDSrv
        /// 17. It writes only to the cache and through CreateArchive, never on UploadNow's
        /// transaction. It has no catch, so failures surface in UploadNow's handler.
        /// </summary>
        private void SyncArchiveTable(SqlCeConnection cacheConn, int iSrvID)
        {
            try
            {
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::SyncArchiveTable()");
                // Create cache adapter 
                SqlCeDataAdapter cacheAdapter = new SqlCeDataAdapter();

                // Read Archive directories from Cache SCE3 File
                cacheAdapter.SelectCommand = new SqlCeCommand("SELECT ID, ArchPath FROM Archive; ", cacheConn);

                // Update email to map archive paths to new Server archive ID
                cacheAdapter.UpdateCommand = new SqlCeCommand("UPDATE Email SET ArchIDSrv = @newID WHERE ( ArchID = @oldID ); ", cacheConn);
                // This update command does not touch Archive. The adapter runs it for each
                // modified Archive row, and it rewrites Email rows in the cache.
                System.Data.SqlServerCe.SqlCeParameterCollection archUp_parms = cacheAdapter.UpdateCommand.Parameters;
                archUp_parms.Add("@newID", SqlDbType.Int, 0, "ID");
                // @oldID reads the row's original ID, the cache archive ID as filled, while @newID
                // reads the current value set in the loop. That pairing maps old IDs to new ones.
                archUp_parms.Add("@oldID", SqlDbType.Int, 0, "ID").SourceVersion = System.Data.DataRowVersion.Original;

                // Create cache data table to store local cache results and return 
                DataTable cacheTbl = new DataTable("Archive");
                // The columns are predefined with explicit types, so Fill loads the query's ID and
                // ArchPath into them by name.
                cacheTbl.Columns.Add("ID", typeof(System.Int32));
                cacheTbl.Columns.Add("ArchPath", typeof(System.String));

                // Fill data table
                cacheAdapter.Fill(cacheTbl);

                // map indices
                int index_ID = cacheTbl.Columns.IndexOf("ID");
                int index_ArchPath = cacheTbl.Columns.IndexOf("ArchPath");
                int iNewArchID = 0;

                // Create new Archive paths on server
                foreach (DataRow cacheRow in cacheTbl.Rows)
                {
                    // One server call and one connection per archive path. A negative result
                    // throws before any cache row is rewritten and before any email is sent,
                    // though archive rows already created on the server stay there.
                    iNewArchID = CreateArchive((string)cacheRow[index_ArchPath], iSrvID);
                    if (iNewArchID < 0)
                        throw new COMException("Unable to Read/Create Archive record for path: " + (string)cacheRow[index_ArchPath]);

                    // Changing ID marks the row Modified, which Update needs in order to run the
                    // update command. Fill accepted the rows, so the cache ID is still available
                    // as the Original version.
                    cacheRow[index_ID] = iNewArchID;
                }

                // Update Cache
                cacheAdapter.Update(cacheTbl);
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::SyncArchiveTable()"); }
            return;
        }

        /// <summary>
        /// Uploads one batch of cache Email rows whose ID sorts after sLastID. It returns the last
        /// ID of the batch, or null when the batch is empty; UploadNow calls it repeatedly, feeding
        /// each result back in, until it gets null. Example with batch size 2 and IDs A, B, C: the
        /// calls return B, then C, then null after an empty read. Rows are inserted through
        /// CreateEmail on the caller's connection and transaction, so nothing is committed here.
        /// </summary>
        private string UploadEmails(SqlCeConnection cacheConn, OdbcConnection srvConn, OdbcTransaction txn, int iBatch, string sLastID)
        {
            // Left null on the empty-batch return, which is what ends UploadNow's loop; the
            // finally log then shows no ID.
            string sIDOut = null;
            try
            {
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::UploadEmails(" + sLastID + ")");
                // A batch size below 1 is rejected before any query runs.
                if (iBatch < 1)
                    throw new COMException("Upload Batch size must be greater than 0");

                // Email Upload Variables
                string sEmail;

                // Create cache adapter 
                SqlCeDataAdapter cacheAdapter = new SqlCeDataAdapter();

                // Read Case Emails
                sEmail = " SELECT TOP (@batchSz) " +
                                "ID, " +
                                "ArchIDSrv, " +
                                "ArchFile, " +
                                "SCL, " +
                                "SCLNew, " +
                                "SCLOpr, " +
                                "SCLChg, " +
                                "EMLAction, " +
                                "EMLActionRpt, " +
                                "JobsDone, " +
                                "JobsFailed, " +
                                "JobTime, " +
                                "IP, " +
                                "IPType, " +
                                "EHLO, " +
                                "Sender, " +
                                "SubjectHdr, " +
                                "FromHdr, " +
                                "ToHdr, " +
                                "CCHdr, " +
                                "BCCHdr, " +
                                "Body, " +
                                "Whitelisted, " +
                                "Authenticated, " +
                                "FinalDecision, " +
                                "LogPath, " +
                                "KRptPath, " +
                                "ARplyRpt " +
                            " FROM [EMAIL] " +
                            " WHERE (ID > @lastID) " +
                            " ORDER BY ID ASC; ";

                // Ordering by ID and filtering on ID > @lastID page through the table by key. Each
                // call resumes right after the last row of the previous batch without using
                // offsets.
                cacheAdapter.SelectCommand = new SqlCeCommand(sEmail, cacheConn); // DBMS specific adapter
                SqlCeParameterCollection cacheParms = cacheAdapter.SelectCommand.Parameters;
                cacheParms.Add("@batchSz", iBatch);
                // The first call passes null, which is replaced here so the parameter always
                // carries a value.
                cacheParms.Add("@lastID", (sLastID == null) ? "" : sLastID);

                // Create cache data table to store local cache results and return 
                DataTable cacheEmlTbl = new DataTable("Email");
                // ID is a string column, matching both the string cast when the last ID is read
                // back and the NVarChar @ID sent to the server.
                cacheEmlTbl.Columns.Add("ID", typeof(System.String));
                cacheEmlTbl.Columns.Add("ArchIDSrv", typeof(System.Int32));
                cacheEmlTbl.Columns.Add("ArchFile", typeof(System.String));
                cacheEmlTbl.Columns.Add("SCL", typeof(System.Int32));
                cacheEmlTbl.Columns.Add("SCLNew", typeof(System.Int32));
                cacheEmlTbl.Columns.Add("SCLOpr", typeof(System.Int32));
                cacheEmlTbl.Columns.Add("SCLChg", typeof(System.Int32));
                cacheEmlTbl.Columns.Add("EMLAction", typeof(System.Int32));
                cacheEmlTbl.Columns.Add("EMLActionRpt", typeof(System.String));
                cacheEmlTbl.Columns.Add("JobsDone", typeof(System.Int32));
                cacheEmlTbl.Columns.Add("JobsFailed", typeof(System.Int32));
                cacheEmlTbl.Columns.Add("JobTime", typeof(System.DateTime));
                cacheEmlTbl.Columns.Add("IP", typeof(System.String));
                cacheEmlTbl.Columns.Add("IPType", typeof(System.Int32));
                cacheEmlTbl.Columns.Add("EHLO", typeof(System.String));
                cacheEmlTbl.Columns.Add("Sender", typeof(System.String));
                cacheEmlTbl.Columns.Add("SubjectHdr", typeof(System.String));
                cacheEmlTbl.Columns.Add("FromHdr", typeof(System.String));
                cacheEmlTbl.Columns.Add("ToHdr", typeof(System.String));
                cacheEmlTbl.Columns.Add("CCHdr", typeof(System.String));
                cacheEmlTbl.Columns.Add("BCCHdr", typeof(System.String));
                cacheEmlTbl.Columns.Add("Body", typeof(System.String));
                cacheEmlTbl.Columns.Add("Whitelisted", typeof(System.Boolean));
                cacheEmlTbl.Columns.Add("Authenticated", typeof(System.Boolean));
                cacheEmlTbl.Columns.Add("FinalDecision", typeof(System.Int32));
                cacheEmlTbl.Columns.Add("LogPath", typeof(System.String));
                cacheEmlTbl.Columns.Add("KRptPath", typeof(System.String));
                cacheEmlTbl.Columns.Add("ARplyRpt", typeof(System.String));

                // Read rows then accept changes in previous step
                QH.m_log.LogMessage(LogType.LTINFO, "Reading Rows from cache...");

                // With AcceptChangesDuringFill off, filled rows stay in the Added state, so the
                // server adapter's Update treats each one as an insert and calls CreateEmail for
                // it. Left on, Update would find no changes and upload nothing.
                cacheAdapter.AcceptChangesDuringFill = false;
                cacheAdapter.Fill(cacheEmlTbl);

                QH.m_log.LogMessage(LogType.LTINFO, "Number of Rows Read: " + cacheEmlTbl.Rows.Count.ToString());
                // No rows are left: return null without building server commands, which ends the
                // caller's loop.
                if (cacheEmlTbl.Rows.Count < 1)
                    return (null);

                OdbcDataAdapter srvAdap = new OdbcDataAdapter();

                OdbcCommand srvCmdEmail = new OdbcCommand();
                srvCmdEmail.Connection = srvConn;
                srvCmdEmail.CommandTimeout = QConst.CMD_TIMEOUT;
                // Bound by position: the Add order below, not the DataTable's column order, must
                // match CreateEmail's parameters. Body, Whitelisted, Authenticated and
                // FinalDecision are added after ARplyRpt even though they come earlier in the
                // select.
                srvCmdEmail.CommandText = "{ CALL CreateEmail(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?) }";
                srvCmdEmail.CommandType = CommandType.StoredProcedure;
                // Attaches the caller's transaction. With a null txn the inserts run without one.
                if (txn != null)
                    srvCmdEmail.Transaction = txn;

                OdbcParameterCollection srvCmdEmail_parms = srvCmdEmail.Parameters;
                // Each parameter names a source column, so the adapter fills it from every row
                // during Update. @ArchID takes ArchIDSrv, the server-side ID written by
                // SyncArchiveTable, not the cache's own ArchID.
                srvCmdEmail_parms.Add("@ID", OdbcType.NVarChar, 0, "ID");
                srvCmdEmail_parms.Add("@ArchID", OdbcType.Int, 0, "ArchIDSrv");
                srvCmdEmail_parms.Add("@ArchFile", OdbcType.NVarChar, 0, "ArchFile");
                srvCmdEmail_parms.Add("@SCL", OdbcType.Int, 0, "SCL");
                srvCmdEmail_parms.Add("@SCLNew", OdbcType.Int, 0, "SCLNew");
                srvCmdEmail_parms.Add("@SCLOpr", OdbcType.Int, 0, "SCLOpr");
                srvCmdEmail_parms.Add("@SCLChg", OdbcType.Int, 0, "SCLChg");
                srvCmdEmail_parms.Add("@EMLAction", OdbcType.Int, 0, "EMLAction");
                srvCmdEmail_parms.Add("@EMLActionRpt", OdbcType.NVarChar, 0, "EMLActionRpt");
                srvCmdEmail_parms.Add("@JobsDone", OdbcType.Int, 0, "JobsDone");
                srvCmdEmail_parms.Add("@JobsFailed", OdbcType.Int, 0, "JobsFailed");

                // JobTime is built as a separate parameter object so that DbType and Scale can be
                // set before it joins the collection.
                OdbcParameter srvDateTime = new OdbcParameter("@JobTime", OdbcType.DateTime, 0, "JobTime");
                srvDateTime.DbType = DbType.DateTime;
                srvDateTime.Scale = 3;
                srvCmdEmail_parms.Add(srvDateTime);

                srvCmdEmail_parms.Add("@IP", OdbcType.NVarChar, 0, "IP");
                srvCmdEmail_parms.Add("@IPType", OdbcType.Int, 0, "IPType");
                srvCmdEmail_parms.Add("@EHLO", OdbcType.NVarChar, 0, "EHLO");
                srvCmdEmail_parms.Add("@Sender", OdbcType.NVarChar, 0, "Sender");
                srvCmdEmail_parms.Add("@SubjectHdr", OdbcType.NVarChar, 0, "SubjectHdr");
                srvCmdEmail_parms.Add("@FromHdr", OdbcType.NVarChar, 0, "FromHdr");
                srvCmdEmail_parms.Add("@ToHdr", OdbcType.NVarChar, 0, "ToHdr");
                srvCmdEmail_parms.Add("@CCHdr", OdbcType.NVarChar, 0, "CCHdr");
                srvCmdEmail_parms.Add("@BCCHdr", OdbcType.NVarChar, 0, "BCCHdr");
                srvCmdEmail_parms.Add("@LogPath", OdbcType.NVarChar, 0, "LogPath");
                srvCmdEmail_parms.Add("@KRptPath", OdbcType.NVarChar, 0, "KRptPath");
                srvCmdEmail_parms.Add("@ARplyRpt", OdbcType.NVarChar, 0, "ARplyRpt");
                // Body is sent as NText, unlike the other text columns, which go as NVarChar.
                srvCmdEmail_parms.Add("@Body", OdbcType.NText, 0, "Body");
                srvCmdEmail_parms.Add("@Whitelisted", OdbcType.Bit, 0, "Whitelisted");
                srvCmdEmail_parms.Add("@Authenticated", OdbcType.Bit, 0, "Authenticated");
                srvCmdEmail_parms.Add("@FinalDecision", OdbcType.Int, 0, "FinalDecision");

                // Only an insert command is set; every row is in the Added state, so no update or
                // delete command is needed.
                srvAdap.InsertCommand = srvCmdEmail;

                // Upload IMF Cache - Quarantine Processor
                QH.m_log.LogMessage(LogType.LTINFO, "Write Rows to SQL Server...");
                // Runs CreateEmail once per row in the batch. A failure throws out of this method
                // and, through UploadNow, abandons the uncommitted transaction.
                srvAdap.Update(cacheEmlTbl);

                // Return ID of last row
                sIDOut = (string)cacheEmlTbl.Rows[cacheEmlTbl.Rows.Count - 1]["ID"];
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::UploadEmails() = " + sIDOut); }

            return (sIDOut);
        }

        /// <summary>
        /// Same batching and paging as UploadEmails, applied to the cache Attachment table and the
        /// CreateAttach procedure. UploadNow restarts sLastID from null for it, so its paging is
        /// independent of the email IDs.
        /// </summary>
        private string UploadAttach(SqlCeConnection cacheConn, OdbcConnection srvConn, OdbcTransaction txn, int iBatch, string sLastID)
        {
            string sIDOut = null;
            try
            {
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::UploadAttach(" + sLastID + ")");
                if (iBatch < 1)
                    throw new COMException("Upload Batch size must be greater than 0");

                // Attachment Upload Variables
                string sTbl;

                // Create cache adapter 
                SqlCeDataAdapter cacheAdapter = new SqlCeDataAdapter();

                // Read Cache Attachments
                sTbl = " SELECT TOP (@batchSz) " +
                                "ID, " +
                                "Size, " +
                                "EmailID, " +
                                "AttachName, " +
                                "MediaType " +
                            " FROM [Attachment] " +
                            " WHERE (ID > @lastID) " +
                            " ORDER BY ID ASC; ";

                cacheAdapter.SelectCommand = new SqlCeCommand(sTbl, cacheConn); // DBMS specific adapter
                SqlCeParameterCollection cacheParms = cacheAdapter.SelectCommand.Parameters;
                cacheParms.Add("@batchSz", iBatch);
                cacheParms.Add("@lastID", (sLastID == null) ? "" : sLastID);

                // Create cache data table to store local cache results and return 
                DataTable cacheEmlTbl = new DataTable("Attachment");
                cacheEmlTbl.Columns.Add("ID", typeof(System.String));
                cacheEmlTbl.Columns.Add("Size", typeof(System.Int32));
                cacheEmlTbl.Columns.Add("EmailID", typeof(System.String));
                cacheEmlTbl.Columns.Add("AttachName", typeof(System.String));
                cacheEmlTbl.Columns.Add("MediaType", typeof(System.String));

                // Read rows then accept changes in previous step
                QH.m_log.LogMessage(LogType.LTINFO, "Reading Rows from cache...");

                // As in UploadEmails, rows stay in the Added state so Update inserts every one.
                cacheAdapter.AcceptChangesDuringFill = false;
                cacheAdapter.Fill(cacheEmlTbl);

                QH.m_log.LogMessage(LogType.LTINFO, "Number of Rows Read: " + cacheEmlTbl.Rows.Count.ToString());
                if (cacheEmlTbl.Rows.Count < 1)
                    return (null);

                OdbcDataAdapter srvAdap = new OdbcDataAdapter();

                OdbcCommand srvCmdEmail = new OdbcCommand();
                srvCmdEmail.Connection = srvConn;
                srvCmdEmail.CommandTimeout = QConst.CMD_TIMEOUT;
                // Positional binding: ID, Size, EmailID, AttachName and MediaType must match
                // CreateAttach's order.
                srvCmdEmail.CommandText = "{ CALL CreateAttach (?, ?, ?, ?, ?) }";
                srvCmdEmail.CommandType = CommandType.StoredProcedure;
                if (txn != null)
                    srvCmdEmail.Transaction = txn;

                OdbcParameterCollection srvCmdEmail_parms = srvCmdEmail.Parameters;
                // EmailID carries the cache email ID unchanged, linking each attachment to an
                // email uploaded earlier in the same transaction.
                srvCmdEmail_parms.Add("@ID", OdbcType.NVarChar, 0, "ID");
                srvCmdEmail_parms.Add("@Size", OdbcType.Int, 0, "Size");
                srvCmdEmail_parms.Add("@EmailID", OdbcType.NVarChar, 0, "EmailID");
                srvCmdEmail_parms.Add("@AttachName", OdbcType.NVarChar, 0, "AttachName");
                srvCmdEmail_parms.Add("@MediaType", OdbcType.NVarChar, 0, "MediaType");

                srvAdap.InsertCommand = srvCmdEmail;

                // Upload IMF Cache - Quarantine Processor
                QH.m_log.LogMessage(LogType.LTINFO, "Write Rows to SQL Server...");
                // One CreateAttach call per row in the batch, all inside the caller's transaction.
                srvAdap.Update(cacheEmlTbl);

                // Return ID of last row
                sIDOut = (string)cacheEmlTbl.Rows[cacheEmlTbl.Rows.Count - 1]["ID"];
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::UploadAttach() = " + sIDOut); }

            return (sIDOut);
        }

        /// <summary>
        /// Header-table counterpart of UploadEmails, using the same key paging and Added-row
        /// inserts. Rows go through CreateHdr with four positional parameters.
        /// </summary>
        private string UploadHeader(SqlCeConnection cacheConn, OdbcConnection srvConn, OdbcTransaction txn, int iBatch, string sLastID)
        {
            string sIDOut = null;
            try
            {
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::UploadHeader(" + sLastID + ")");
                if (iBatch < 1)
                    throw new COMException("Upload Batch size must be greater than 0");

                // Header Upload Variables
                string sTbl;

                // Create cache adapter 
                SqlCeDataAdapter cacheAdapter = new SqlCeDataAdapter();

                // Read Cache Headers
                sTbl = " SELECT TOP (@batchSz) " +
                                "ID, " +
                                "EmailID, " +
                                "HdrName, " +
                                "HdrValue " +
                            " FROM [Header] " +
                            " WHERE (ID > @lastID) " +
                            " ORDER BY ID ASC; ";

                cacheAdapter.SelectCommand = new SqlCeCommand(sTbl, cacheConn); // DBMS specific adapter
                SqlCeParameterCollection cacheParms = cacheAdapter.SelectCommand.Parameters;
                cacheParms.Add("@batchSz", iBatch);
                cacheParms.Add("@lastID", (sLastID == null) ? "" : sLastID);

                // Create cache data table to store local cache results and return 
                DataTable cacheEmlTbl = new DataTable("Header");
                cacheEmlTbl.Columns.Add("ID", typeof(System.String));
                cacheEmlTbl.Columns.Add("EmailID", typeof(System.String));
                cacheEmlTbl.Columns.Add("HdrName", typeof(System.String));
                cacheEmlTbl.Columns.Add("HdrValue", typeof(System.String));

                // Read rows then accept changes in previous step
                QH.m_log.LogMessage(LogType.LTINFO, "Reading Rows from cache...");

                cacheAdapter.AcceptChangesDuringFill = false;
                cacheAdapter.Fill(cacheEmlTbl);

                QH.m_log.LogMessage(LogType.LTINFO, "Number of Rows Read: " + cacheEmlTbl.Rows.Count.ToString());
                if (cacheEmlTbl.Rows.Count < 1)
                    return (null);

                OdbcDataAdapter srvAdap = new OdbcDataAdapter();

                OdbcCommand srvCmdEmail = new OdbcCommand();
                srvCmdEmail.Connection = srvConn;
                srvCmdEmail.CommandTimeout = QConst.CMD_TIMEOUT;
                // ID, EmailID, HdrName and HdrValue bind in this order.
                srvCmdEmail.CommandText = "{ CALL CreateHdr (?, ?, ?, ?) }";
                srvCmdEmail.CommandType = CommandType.StoredProcedure;
                if (txn != null)
                    srvCmdEmail.Transaction = txn;

                OdbcParameterCollection srvCmdEmail_parms = srvCmdEmail.Parameters;
                srvCmdEmail_parms.Add("@ID", OdbcType.NVarChar, 0, "ID");
                srvCmdEmail_parms.Add("@EmailID", OdbcType.NVarChar, 0, "EmailID");
                srvCmdEmail_parms.Add("@HdrName", OdbcType.NVarChar, 0, "HdrName");
                srvCmdEmail_parms.Add("@HdrValue", OdbcType.NVarChar, 0, "HdrValue");

                srvAdap.InsertCommand = srvCmdEmail;

                // Upload IMF Cache - Quarantine Processor
                QH.m_log.LogMessage(LogType.LTINFO, "Write Rows to SQL Server...");
                srvAdap.Update(cacheEmlTbl);

                // Return ID of last row
                sIDOut = (string)cacheEmlTbl.Rows[cacheEmlTbl.Rows.Count - 1]["ID"];
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::UploadHeader() = " + sIDOut); }

            return (sIDOut);
        }

        /// <summary>
        /// Recipient-table counterpart of UploadEmails: three columns paged by ID and inserted
        /// through CreateRcp.
        /// </summary>
        private string UploadRecipient(SqlCeConnection cacheConn, OdbcConnection srvConn, OdbcTransaction txn, int iBatch, string sLastID)
        {
            string sIDOut = null;
            try
            {
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::UploadRecipient(" + sLastID + ")");
                if (iBatch < 1)
                    throw new COMException("Upload Batch size must be greater than 0");

                // Recipient Upload Variables
                string sTbl;

                // Create cache adapter 
                SqlCeDataAdapter cacheAdapter = new SqlCeDataAdapter();

                // Read Cache Recipients
                sTbl = " SELECT TOP (@batchSz) " +
                                "ID, " +
                                "EmailID, " +
                                "RecipAddr " +
                            " FROM [Recipient] " +
                            " WHERE (ID > @lastID) " +
                            " ORDER BY ID ASC; ";

                cacheAdapter.SelectCommand = new SqlCeCommand(sTbl, cacheConn); // DBMS specific adapter
                SqlCeParameterCollection cacheParms = cacheAdapter.SelectCommand.Parameters;
                cacheParms.Add("@batchSz", iBatch);
                cacheParms.Add("@lastID", (sLastID == null) ? "" : sLastID);

                // Create cache data table to store local cache results and return 
                DataTable cacheEmlTbl = new DataTable("Recipient");
                cacheEmlTbl.Columns.Add("ID", typeof(System.String));
                cacheEmlTbl.Columns.Add("EmailID", typeof(System.String));
                cacheEmlTbl.Columns.Add("RecipAddr", typeof(System.String));

                // Read rows then accept changes in previous step
                QH.m_log.LogMessage(LogType.LTINFO, "Reading Rows from cache...");

                cacheAdapter.AcceptChangesDuringFill = false;
                cacheAdapter.Fill(cacheEmlTbl);

                QH.m_log.LogMessage(LogType.LTINFO, "Number of Rows Read: " + cacheEmlTbl.Rows.Count.ToString());
                if (cacheEmlTbl.Rows.Count < 1)
                    return (null);

                OdbcDataAdapter srvAdap = new OdbcDataAdapter();

                OdbcCommand srvCmdEmail = new OdbcCommand();
                srvCmdEmail.Connection = srvConn;
                srvCmdEmail.CommandTimeout = QConst.CMD_TIMEOUT;
                // ID, EmailID and RecipAddr bind in this order.
                srvCmdEmail.CommandText = "{ CALL CreateRcp (?, ?, ?) }";
                srvCmdEmail.CommandType = CommandType.StoredProcedure;
                if (txn != null)
                    srvCmdEmail.Transaction = txn;

                OdbcParameterCollection srvCmdEmail_parms = srvCmdEmail.Parameters;
                srvCmdEmail_parms.Add("@ID", OdbcType.NVarChar, 0, "ID");
                srvCmdEmail_parms.Add("@EmailID", OdbcType.NVarChar, 0, "EmailID");
                srvCmdEmail_parms.Add("@RecipAddr", OdbcType.NVarChar, 0, "RecipAddr");

                srvAdap.InsertCommand = srvCmdEmail;

                // Upload IMF Cache - Quarantine Processor
                QH.m_log.LogMessage(LogType.LTINFO, "Write Rows to SQL Server...");
                srvAdap.Update(cacheEmlTbl);

                // Return ID of last row
                sIDOut = (string)cacheEmlTbl.Rows[cacheEmlTbl.Rows.Count - 1]["ID"];
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::UploadRecipient() = " + sIDOut); }

            return (sIDOut);
        }

        /// <summary>
        /// Reads the cache's EmlSender table and inserts each row through CreateSender with ID,
        /// EmailID and SenderAddr.
        /// </summary>
        private string UploadSender(SqlCeConnection cacheConn, OdbcConnection srvConn, OdbcTransaction txn, int iBatch, string sLastID)
        {
            string sIDOut = null;
            try
            {
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::UploadSender(" + sLastID + ")");
                if (iBatch < 1)
                    throw new COMException("Upload Batch size must be greater than 0");

                // Sender Upload Variables
                string sTbl;

                // Create cache adapter 
                SqlCeDataAdapter cacheAdapter = new SqlCeDataAdapter();

                // Read Cache Senders
                sTbl = " SELECT TOP (@batchSz) " +
                                "ID, " +
                                "EmailID, " +
                                "SenderAddr " +
                            " FROM [EmlSender] " +
                            " WHERE (ID > @lastID) " +
                            " ORDER BY ID ASC; ";

                cacheAdapter.SelectCommand = new SqlCeCommand(sTbl, cacheConn); // DBMS specific adapter
                SqlCeParameterCollection cacheParms = cacheAdapter.SelectCommand.Parameters;
                cacheParms.Add("@batchSz", iBatch);
                cacheParms.Add("@lastID", (sLastID == null) ? "" : sLastID);

                // Create cache data table to store local cache results and return 
                DataTable cacheEmlTbl = new DataTable("EmlSender");
                cacheEmlTbl.Columns.Add("ID", typeof(System.String));
                cacheEmlTbl.Columns.Add("EmailID", typeof(System.String));
                cacheEmlTbl.Columns.Add("SenderAddr", typeof(System.String));

                // Read rows then accept changes in previous step
                QH.m_log.LogMessage(LogType.LTINFO, "Reading Rows from cache...");

                cacheAdapter.AcceptChangesDuringFill = false;
                cacheAdapter.Fill(cacheEmlTbl);

                QH.m_log.LogMessage(LogType.LTINFO, "Number of Rows Read: " + cacheEmlTbl.Rows.Count.ToString());
                if (cacheEmlTbl.Rows.Count < 1)
                    return (null);

                OdbcDataAdapter srvAdap = new OdbcDataAdapter();

                OdbcCommand srvCmdEmail = new OdbcCommand();
                srvCmdEmail.Connection = srvConn;
                srvCmdEmail.CommandTimeout = QConst.CMD_TIMEOUT;
                srvCmdEmail.CommandText = "{ CALL CreateSender (?, ?, ?) }";
                srvCmdEmail.CommandType = CommandType.StoredProcedure;
                if (txn != null)
                    srvCmdEmail.Transaction = txn;

                OdbcParameterCollection srvCmdEmail_parms = srvCmdEmail.Parameters;
                srvCmdEmail_parms.Add("@ID", OdbcType.NVarChar, 0, "ID");
                srvCmdEmail_parms.Add("@EmailID", OdbcType.NVarChar, 0, "EmailID");
                srvCmdEmail_parms.Add("@SenderAddr", OdbcType.NVarChar, 0, "SenderAddr");

                srvAdap.InsertCommand = srvCmdEmail;

                // Upload IMF Cache - Quarantine Processor
                QH.m_log.LogMessage(LogType.LTINFO, "Write Rows to SQL Server...");
                srvAdap.Update(cacheEmlTbl);

                // Return ID of last row
                sIDOut = (string)cacheEmlTbl.Rows[cacheEmlTbl.Rows.Count - 1]["ID"];
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::UploadSender() = " + sIDOut); }

            return (sIDOut);
        }

        /// <summary>
        /// Rule rows come from the KRule table and go to CreateRule. UploadNow runs this before
        /// UploadMatch, whose rows carry a RuleID.
        /// </summary>
        private string UploadRule(SqlCeConnection cacheConn, OdbcConnection srvConn, OdbcTransaction txn, int iBatch, string sLastID)
        {
            string sIDOut = null;
            try
            {
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::UploadRule(" + sLastID + ")");
                if (iBatch < 1)
                    throw new COMException("Upload Batch size must be greater than 0");

                // Rule Upload Variables
                string sTbl;

                // Create cache adapter 
                SqlCeDataAdapter cacheAdapter = new SqlCeDataAdapter();

                // Read Cache Rules
                sTbl = " SELECT TOP (@batchSz) " +
                                "ID, " +
                                "RuleName, " +
                                "SCLOpr, " +
                                "SCLChg, " +
                                "EmailID " +
                            " FROM [KRule] " +
                            " WHERE (ID > @lastID) " +
                            " ORDER BY ID ASC; ";

                cacheAdapter.SelectCommand = new SqlCeCommand(sTbl, cacheConn); // DBMS specific adapter
                SqlCeParameterCollection cacheParms = cacheAdapter.SelectCommand.Parameters;
                cacheParms.Add("@batchSz", iBatch);
                cacheParms.Add("@lastID", (sLastID == null) ? "" : sLastID);

                // Create cache data table to store local cache results and return 
                DataTable cacheEmlTbl = new DataTable("KRule");
                cacheEmlTbl.Columns.Add("ID", typeof(System.String));
                cacheEmlTbl.Columns.Add("RuleName", typeof(System.String));
                cacheEmlTbl.Columns.Add("SCLOpr", typeof(System.Int32));
                cacheEmlTbl.Columns.Add("SCLChg", typeof(System.Int32));
                cacheEmlTbl.Columns.Add("EmailID", typeof(System.String));

                // Read rows then accept changes in previous step
                QH.m_log.LogMessage(LogType.LTINFO, "Reading Rows from cache...");

                cacheAdapter.AcceptChangesDuringFill = false;
                cacheAdapter.Fill(cacheEmlTbl);

                QH.m_log.LogMessage(LogType.LTINFO, "Number of Rows Read: " + cacheEmlTbl.Rows.Count.ToString());
                if (cacheEmlTbl.Rows.Count < 1)
                    return (null);

                OdbcDataAdapter srvAdap = new OdbcDataAdapter();

                OdbcCommand srvCmdEmail = new OdbcCommand();
                srvCmdEmail.Connection = srvConn;
                srvCmdEmail.CommandTimeout = QConst.CMD_TIMEOUT;
                srvCmdEmail.CommandText = "{ CALL CreateRule (?, ?, ?, ?, ?) }";
                srvCmdEmail.CommandType = CommandType.StoredProcedure;
                if (txn != null)
                    srvCmdEmail.Transaction = txn;

                OdbcParameterCollection srvCmdEmail_parms = srvCmdEmail.Parameters;
                srvCmdEmail_parms.Add("@ID", OdbcType.NVarChar, 0, "ID");
                srvCmdEmail_parms.Add("@RuleName", OdbcType.NVarChar, 0, "RuleName");
                // SCLOpr and SCLChg bind as integers between the two string columns, matching the
                // select order.
                srvCmdEmail_parms.Add("@SCLOpr", OdbcType.Int, 0, "SCLOpr");
                srvCmdEmail_parms.Add("@SCLChg", OdbcType.Int, 0, "SCLChg");
                srvCmdEmail_parms.Add("@EmailID", OdbcType.NVarChar, 0, "EmailID");

                srvAdap.InsertCommand = srvCmdEmail;

                // Upload IMF Cache - Quarantine Processor
                QH.m_log.LogMessage(LogType.LTINFO, "Write Rows to SQL Server...");
                srvAdap.Update(cacheEmlTbl);

                // Return ID of last row
                sIDOut = (string)cacheEmlTbl.Rows[cacheEmlTbl.Rows.Count - 1]["ID"];
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::UploadRule() = " + sIDOut); }

            return (sIDOut);
        }

        /// <summary>
        /// Reads KMatch rows and inserts them through CreateHit; it is the last of the seven table
        /// loops in UploadNow.
        /// </summary>
        private string UploadMatch(SqlCeConnection cacheConn, OdbcConnection srvConn, OdbcTransaction txn, int iBatch, string sLastID)
        {
            string sIDOut = null;
            try
            {
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::UploadMatch(" + sLastID + ")");
                if (iBatch < 1)
                    throw new COMException("Upload Batch size must be greater than 0");

                // Match Upload Variables
                string sTbl;

                // Create cache adapter 
                SqlCeDataAdapter cacheAdapter = new SqlCeDataAdapter();

                // Read Cache Matches
                sTbl = " SELECT TOP (@batchSz) " +
                                "ID, " +
                                "HdrName, " +
                                "Expression, " +
                                "Source, " +
                                "RuleID " +
                            " FROM [KMatch] " +
                            " WHERE (ID > @lastID) " +
                            " ORDER BY ID ASC; ";


                cacheAdapter.SelectCommand = new SqlCeCommand(sTbl, cacheConn); // DBMS specific adapter
                SqlCeParameterCollection cacheParms = cacheAdapter.SelectCommand.Parameters;
                cacheParms.Add("@batchSz", iBatch);
                cacheParms.Add("@lastID", (sLastID == null) ? "" : sLastID);

                // Create cache data table to store local cache results and return 
                DataTable cacheEmlTbl = new DataTable("KMatch");
                cacheEmlTbl.Columns.Add("ID", typeof(System.String));
                cacheEmlTbl.Columns.Add("HdrName", typeof(System.String));
                cacheEmlTbl.Columns.Add("Expression", typeof(System.String));
                cacheEmlTbl.Columns.Add("Source", typeof(System.String));
                cacheEmlTbl.Columns.Add("RuleID", typeof(System.String));

                // Read rows then accept changes in previous step
                QH.m_log.LogMessage(LogType.LTINFO, "Reading Rows from cache...");

                cacheAdapter.AcceptChangesDuringFill = false;
                cacheAdapter.Fill(cacheEmlTbl);

                QH.m_log.LogMessage(LogType.LTINFO, "Number of Rows Read: " + cacheEmlTbl.Rows.Count.ToString());
                if (cacheEmlTbl.Rows.Count < 1)
                    return (null);

                OdbcDataAdapter srvAdap = new OdbcDataAdapter();

                OdbcCommand srvCmdEmail = new OdbcCommand();
                srvCmdEmail.Connection = srvConn;
                srvCmdEmail.CommandTimeout = QConst.CMD_TIMEOUT;
                // The procedure name differs from the table: KMatch rows go to CreateHit, bound as
                // ID, HdrName, Expression, Source and RuleID.
                srvCmdEmail.CommandText = "{ Call CreateHit (?, ?, ?, ?, ?) }";
                srvCmdEmail.CommandType = CommandType.StoredProcedure;
                if (txn != null)
                    srvCmdEmail.Transaction = txn;

                OdbcParameterCollection srvCmdEmail_parms = srvCmdEmail.Parameters;
                srvCmdEmail_parms.Add("@ID", OdbcType.NVarChar, 0, "ID");
                srvCmdEmail_parms.Add("@HdrName", OdbcType.NVarChar, 0, "HdrName");
                srvCmdEmail_parms.Add("@Expression", OdbcType.NVarChar, 0, "Expression");
                srvCmdEmail_parms.Add("@Source", OdbcType.NVarChar, 0, "Source");
                // RuleID is a string column carrying the cache rule ID unchanged.
                srvCmdEmail_parms.Add("@RuleID", OdbcType.NVarChar, 0, "RuleID");

                srvAdap.InsertCommand = srvCmdEmail;

                // Upload IMF Cache - Quarantine Processor
                QH.m_log.LogMessage(LogType.LTINFO, "Write Rows to SQL Server...");
                srvAdap.Update(cacheEmlTbl);

                // Return ID of last row
                sIDOut = (string)cacheEmlTbl.Rows[cacheEmlTbl.Rows.Count - 1]["ID"];
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::UploadMatch() = " + sIDOut); }

            return (sIDOut);
        }

        /// <summary>
        /// Uploads Quarantine cache files to IMF KEECF_DB
        ///  1. Upload Quarantine Cache File (.sce3) into DBServer
        /// </summary>
        /// <param name="sCachePath"> Full path to Quarantine Cache File </param>
        /// <param name="sCachePass"> Password to open Quarantine Cache File </param>
        /// <param name="iSrvID"> ID of Server database to associate with cache. Obtained from CreateServer() </param>
        ///
        public void UploadNow(string sCachePath, string sCachePass, int iSrvID)
        {
            SqlCeConnection cacheConn = null;
            // One cursor shared by all seven table loops. It is reset to null before each loop so
            // every table starts from its beginning.
            string sLastID = null;
            try
            {
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::UploadNow()");
                QH.m_log.LogMessage(LogType.LTINFO, "Uploading: " + sCachePath);
                // Checked before either connection is built, because ServerConnString is empty
                // until Init succeeds.
                if (_bInit == false)
                    throw (new COMException("Not Initialized."));

                // Open cache connection and create adapter
                using (cacheConn = new SqlCeConnection("Data Source='" + sCachePath + "'; Password=" + sCachePass))
                using (OdbcConnection srvConn = new OdbcConnection(ServerConnString))
                {
                    // The cache connection string puts the path in quotes and the password
                    // unquoted. Both connections are opened before any work, so a bad path,
                    // password or server fails before anything changes.
                    cacheConn.Open();
                    srvConn.Open();

                    // No transaction - Archive table updated first. SCLOpr and SCLChg are zero at this point.
                    SyncArchiveTable(cacheConn, iSrvID);

                    // Begin Transaction
                    using (OdbcTransaction sqlTxn = srvConn.BeginTransaction())
                    {
                        // Upload emails
                        sLastID = null;
                        // Emails use their own batch size constant, while every other table shares
                        // UPLOAD_BATCH_SIZE. Each do-while runs at least once and stops when a
                        // batch comes back empty.
                        do { sLastID = UploadEmails(cacheConn, srvConn, sqlTxn, QConst.UPLOAD_EML_BATCH_SIZE, sLastID); } while (sLastID != null);

                        sLastID = null;
                        // Attachments, headers, recipients and senders follow the emails, so each
                        // row's EmailID refers to an email already inserted in this transaction.
                        do { sLastID = UploadAttach(cacheConn, srvConn, sqlTxn, QConst.UPLOAD_BATCH_SIZE, sLastID); } while (sLastID != null);

                        sLastID = null;
                        do { sLastID = UploadHeader(cacheConn, srvConn, sqlTxn, QConst.UPLOAD_BATCH_SIZE, sLastID); } while (sLastID != null);

                        sLastID = null;
                        do { sLastID = UploadRecipient(cacheConn, srvConn, sqlTxn, QConst.UPLOAD_BATCH_SIZE, sLastID); } while (sLastID != null);

                        sLastID = null;
                        do { sLastID = UploadSender(cacheConn, srvConn, sqlTxn, QConst.UPLOAD_BATCH_SIZE, sLastID); } while (sLastID != null);

                        sLastID = null;
                        // Rules are uploaded before matches, which refer to them through RuleID.
                        do { sLastID = UploadRule(cacheConn, srvConn, sqlTxn, QConst.UPLOAD_BATCH_SIZE, sLastID); } while (sLastID != null);

                        sLastID = null;
                        // After this last loop the transaction is committed. If any loop throws,
                        // leaving the using block disposes the uncommitted transaction and rolls
                        // it back, while server archive rows and cache rewrites from
                        // SyncArchiveTable remain.
                        do { sLastID = UploadMatch(cacheConn, srvConn, sqlTxn, QConst.UPLOAD_BATCH_SIZE, sLastID); } while (sLastID != null);

                        // End Transaction: Update DB to reflect changes
                        sqlTxn.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                QH.m_log.LogMessage(LogType.LTERROR, "EXCEPTION!!");
                QH.m_log.LogMessage(LogType.LTERROR, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.LTERROR, "  Source:   " + e.Source);

                // Unlike the other handlers, this one walks the whole InnerException chain and
                // numbers each level from 1, so nested driver or adapter errors are all logged
                // before the rethrow.
                Exception iEx = e.InnerException;
                int iNum = 1;

                while (iEx != null)
                {
                    QH.m_log.LogMessage(LogType.LTERROR, "");
                    QH.m_log.LogMessage(LogType.LTERROR, iNum.ToString() + "  InnerException Message:  " + iEx.Message);
                    QH.m_log.LogMessage(LogType.LTERROR, iNum.ToString() + "  InnerException Source:   " + iEx.Source);
                    iEx = iEx.InnerException;
                    ++iNum;
                }

                throw;
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::UploadNow()"); }
        }

        /// <summary>
        ///  Retrieve the version of a specific database server.
        /// </summary>
        /// <param name="dbTyp"> Type of Database Server from QDBTyp Enum </param>
        /// <returns> Database server QDBTyp value if successful; else QDBTyp.notsupported </returns>
        ///
        public int GetDBServerVer(int dbTyp)
        {
            // Defaults to notsupported, which is returned when the query result is null or not an
            // Int32, or when the major version is outside the listed cases.
            QDBTyp typeOut = QDBTyp.notsupported;
            object scalarOut = null;
            try
            {
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::GetDBServerVer()");
                if (_bInit == false)
                    throw (new COMException("Not Initialized."));

                using (OdbcConnection srvConn = new OdbcConnection(ServerConnString))
                {
                    srvConn.Open();
                    // @@microsoftversion keeps the major version in its top byte; dividing by
                    // 0x01000000 shifts that byte down, leaving only the major number.
                    OdbcCommand srvCmd = new OdbcCommand("select @@microsoftversion / 0x01000000", srvConn);
                    srvCmd.CommandType = CommandType.Text;
                    srvCmd.CommandTimeout = QConst.CMD_TIMEOUT;

                    scalarOut = srvCmd.ExecuteScalar();
                }

                // The type check guards the unboxing cast in the switch; any other scalar type
                // keeps notsupported.
                if ((scalarOut != null) && (scalarOut.GetType() == typeof(System.Int32)))
                {
                    switch ((int)scalarOut)
                    {
                        // Major version 9 maps to sqlserver2005.
                        case 0x9:
                            typeOut = QDBTyp.sqlserver2005;
                            break;
                        // Major versions 10 through 15, 0xA to 0xF, all map to sqlserver2008.
                        case 0xA:
                            typeOut = QDBTyp.sqlserver2008;
                            break;
                        case 0xB:
                            typeOut = QDBTyp.sqlserver2008;
                            break;
                        case 0xC:
                            typeOut = QDBTyp.sqlserver2008;
                            break;
                        case 0xD:
                            typeOut = QDBTyp.sqlserver2008;
                            break;
                        case 0xE:
                            typeOut = QDBTyp.sqlserver2008;
                            break;
                        case 0xF:
                            typeOut = QDBTyp.sqlserver2008;
                            break;
                        // Anything below 9 or above 15 is reported as notsupported rather than
                        // thrown.
                        default:
                            typeOut = QDBTyp.notsupported;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                QH.m_log.LogMessage(LogType.LTERROR, "EXCEPTION!!");
                QH.m_log.LogMessage(LogType.LTERROR, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.LTERROR, "  Source:   " + e.Source);
                throw;
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::GetDBServerVer() = " + typeOut.ToString()); }

            // Returned as the enum's integer value to fit the COM signature.
            return ((int)typeOut);
        }

        /// <summary>
        ///  Retrieve the last schema version on the quarantine DB server.
        ///  Ex: Enables replicas to check if they need a rule update.
        /// </summary>
        /// <returns> Schema version upper and lower 32-bits combined into 64-bit QWORD </returns>
        /// 
        public ulong GetSchemaVer()
        {
            // 0 is returned when the procedure yields no rows.
            ulong iValueOut = 0;
            OdbcConnection srvConn = null;
            try
            {
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::GetSchemaVer()");
                if (_bInit == false)
                    throw (new COMException("Not Initialized."));

                // Not in a using block. The normal path closes and nulls the connection right
                // after Fill, and the finally closes it only when an exception left it non-null.
                srvConn = new OdbcConnection(ServerConnString);
                srvConn.Open();

                // ModeratorInfoGet takes no parameters. Only SchemaVer_Upper and SchemaVer_Lower
                // from its first row are used.
                OdbcCommand srvCmd = new OdbcCommand("{CALL ModeratorInfoGet}", srvConn);
                srvCmd.CommandTimeout = QConst.CMD_TIMEOUT;
                srvCmd.CommandType = CommandType.StoredProcedure;

                OdbcDataAdapter srvAdap = new OdbcDataAdapter(srvCmd);
                DataSet dataOut = new DataSet();
                DataTable pendingOut = dataOut.Tables.Add("Pending");

                // The predefined columns fix the types Fill loads into, so the int casts below
                // match Int32 columns.
                pendingOut.Columns.Add("ID", typeof(System.String));
                pendingOut.Columns.Add("SchemaVer_Upper", typeof(System.Int32));
                pendingOut.Columns.Add("SchemaVer_Lower", typeof(System.Int32));
                pendingOut.Columns.Add("ModVer_Upper", typeof(System.Int32));
                pendingOut.Columns.Add("ModVer_Lower", typeof(System.Int32));
                pendingOut.Columns.Add("Replica", typeof(System.Boolean));
                pendingOut.Columns.Add("Complete", typeof(System.Boolean));

                // Fill with the table name Pending loads the result into the predefined table.
                srvAdap.Fill(dataOut, "Pending");
                // Closed as soon as the data is in memory and set to null so the finally does not
                // close it again.
                srvConn.Close();
                srvConn = null;

                // Enforce singleton included in query.. Only read first row
                if (pendingOut.Rows.Count != 0)
                {
                    // Only the first row counts, even if the procedure returns more.
                    DataRow dataRow = pendingOut.Rows[0];
                    // Each half is made non-negative with Math.Abs before the cast to uint, so a
                    // stored negative value packs as its magnitude.
                    uint uU = (uint)Math.Abs((int)dataRow["SchemaVer_Upper"]);
                    uint uL = (uint)Math.Abs((int)dataRow["SchemaVer_Lower"]);

                    //  Make 64-bit return value with Upper 32-bits and Lower 32-bits packed
                    iValueOut = uU;
                    // The upper half moves to bits 32 to 63 and the lower half is ORed into bits 0
                    // to 31. Example: upper 2 and lower 5 give 0x0000000200000005, which is
                    // 8589934597.
                    iValueOut = iValueOut << 32;
                    iValueOut |= uL;
                }
            }
            catch (Exception e)
            {
                QH.m_log.LogMessage(LogType.LTERROR, "EXCEPTION!!");
                QH.m_log.LogMessage(LogType.LTERROR, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.LTERROR, "  Source:   " + e.Source);
                throw;
            }
            finally
            {
                if (srvConn != null) srvConn.Close();
                QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::GetSchemaVer() = " + iValueOut.ToString());
            }
            return (iValueOut);
        }
        
        /// <summary>
        /// Gets ServerID for a specific server name
        /// </summary>
        /// <param name="sSrvName"> Server Name </param>
        /// <param name="bReadDel"> Whether or not to read deleted servers </param>
        /// <returns> ServerID if found; on failure -1 </returns>
        ///
        public int GetServer(string sSrvName, bool bReadDel)
        {
            // -1 when no row comes back, or when the row is filtered out as deleted.
            int iValueOut = -1;
            int iVerUp = 0;
            OdbcConnection srvConn = null;
            try
            {
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::GetServer(" + sSrvName + ", " + bReadDel.ToString() + ")");
                if (_bInit == false)
                    throw (new COMException("Not Initialized."));
                
                srvConn = new OdbcConnection(ServerConnString);
                srvConn.Open();

                // Looks the server up by name through ServerInfoGet, the same procedure
                // GetServerInfo uses with the same result columns.
                OdbcCommand srvCmd = new OdbcCommand("{CALL ServerInfoGet(?)}", srvConn);
                srvCmd.CommandTimeout = QConst.CMD_TIMEOUT;
                srvCmd.CommandType = CommandType.StoredProcedure;
                srvCmd.Parameters.Add("@servName", OdbcType.NVarChar).Value = sSrvName;

                OdbcDataAdapter srvAdap = new OdbcDataAdapter(srvCmd);
                DataSet dataOut = new DataSet();
                DataTable pendingOut = dataOut.Tables.Add("Pending");

                pendingOut.Columns.Add("ID", typeof(System.Int32));
                pendingOut.Columns.Add("License", typeof(string));
                pendingOut.Columns.Add("LastMaintenance", typeof(DateTime));
                pendingOut.Columns.Add("LastAccess", typeof(DateTime));
                pendingOut.Columns.Add("IMFTuneVer_Upper", typeof(System.Int32));
                pendingOut.Columns.Add("IMFTuneVer_Lower", typeof(System.Int32));
                
                srvAdap.Fill(dataOut, "Pending");
                srvConn.Close();
                srvConn = null;

                // Enforce singleton included in query.. Only read first row
                if (pendingOut.Rows.Count != 0)
                {
                    // Only the first row counts.
                    DataRow newRow = pendingOut.Rows[0];
                    iVerUp = (int)newRow["IMFTuneVer_Upper"];
                    // A row whose upper version is zero or negative is returned only when bReadDel
                    // is true. The ID passes through Math.Abs, so a stored negative ID comes back
                    // positive. Example: ID 7 with upper version 0 gives 7 only with bReadDel,
                    // otherwise -1.
                    if (bReadDel || (iVerUp > 0)) iValueOut = Math.Abs((int)newRow["ID"]);
                }
            }
            catch (Exception e)
            {
                QH.m_log.LogMessage(LogType.LTERROR, "EXCEPTION!!");
                QH.m_log.LogMessage(LogType.LTERROR, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.LTERROR, "  Source:   " + e.Source);
                throw;
            }
            finally
            {
                // Closes the connection only if an exception skipped the normal close.
                if (srvConn != null) srvConn.Close();
                QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::GetServer() = " + iValueOut.ToString());
            }
            return (iValueOut);
        }

        /// <summary>
        /// Gets ServerID and other server information for a specific server name
        /// </summary>
        /// <param name="sName"> Server Name </param>
        /// <param name="iSrvID"> Out: Server ID if found; on failure -1 </param>
        /// <param name="sLic"> Out: Server license </param>
        /// <param name="lastMain"> Out: Last Maintenance Time (FILETIME GMT) </param>
        /// <param name="lastAcc"> Out: Last Access Time (FILETIME GMT) </param>
        /// <param name="iVerUp"> Out: IMF Tune Upper Version DWORD </param>
        /// <param name="iVerLo"> Out: IMF Tune Lower Version DWORD </param>
        ///
        public void GetServerInfo(string sName, out int iSrvID, out string sLic, out object lastMain, out object lastAcc, out int iVerUp, out int iVerLo)
        {
            // Every output gets a default first. Out parameters must be assigned on every path,
            // and the caller sees these values when no row matches.
            iSrvID = -1;                //ID of Server record
            sLic = "";                  //Authorization file string
            // The time outputs are boxed decimals, the same type UpdateServer unboxes, so values
            // read here can be sent back without conversion.
            lastMain = (decimal)0;      //Last maintenance run time
            lastAcc = (decimal)0;       //Last access time
            iVerUp = 0;                 //Current tune file version Upper
            iVerLo = 0;                 //Current tune file version Lower

            OdbcConnection srvConn = null;
            try
            {
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::GetServerInfo(" + sName + ")");
                if (_bInit == false)
                    throw (new COMException("Not Initialized."));

                srvConn = new OdbcConnection(ServerConnString);
                srvConn.Open();

                // Create and Fill Data Sets
                OdbcCommand srvCmd = new OdbcCommand("{CALL ServerInfoGet(?)}", srvConn);
                srvCmd.CommandTimeout = QConst.CMD_TIMEOUT;
                srvCmd.CommandType = CommandType.StoredProcedure;
                srvCmd.Parameters.Add("@servName", OdbcType.NVarChar).Value = sName;

                OdbcDataAdapter srvAdap = new OdbcDataAdapter(srvCmd);
                DataSet dataOut = new DataSet();
                DataTable pendingOut = dataOut.Tables.Add("Pending");

                pendingOut.Columns.Add("ID", typeof(System.Int32));
                pendingOut.Columns.Add("License", typeof(string));
                pendingOut.Columns.Add("LastMaintenance", typeof(DateTime));
                pendingOut.Columns.Add("LastAccess", typeof(DateTime));
                pendingOut.Columns.Add("IMFTuneVer_Upper", typeof(System.Int32));
                pendingOut.Columns.Add("IMFTuneVer_Lower", typeof(System.Int32));

                srvAdap.Fill(dataOut, "Pending");
                srvConn.Close();
                srvConn = null;

                // Enforce singleton included in query.. Only read first row
                if (pendingOut.Rows.Count != 0)
                {
                    DataRow dataRow = pendingOut.Rows[0];
                    // Unlike GetServer there is no deleted filter and no Math.Abs: the raw ID and
                    // versions are returned whatever their sign.
                    iSrvID = (int)dataRow["ID"];
                    sLic = (string)dataRow["License"];
                    iVerUp = (int)dataRow["IMFTuneVer_Upper"];
                    iVerLo = (int)dataRow["IMFTuneVer_Lower"];

                    DateTime time = (DateTime)dataRow["LastMaintenance"];
                    // The stored DateTime is converted to FILETIME ticks and boxed as decimal, the
                    // form the interface documents for these outputs.
                    lastMain = (decimal)time.ToFileTimeUtc();

                    time = (DateTime)dataRow["LastAccess"];
                    lastAcc = (decimal)time.ToFileTimeUtc();
                }
            }
            catch (Exception e)
            {
                QH.m_log.LogMessage(LogType.LTERROR, "EXCEPTION!!");
                QH.m_log.LogMessage(LogType.LTERROR, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.LTERROR, "  Source:   " + e.Source);
                throw;
            }
            finally
            {
                // Logs -1 as the ID when no row was found.
                if (srvConn != null) srvConn.Close();
                QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::GetServerInfo() = " + iSrvID.ToString());
            }
        }

        /// <summary>
        /// Gets the server name from the server ID
        /// </summary>
        /// <param name="iSrvID"> Server ID of the Quarantine Server </param>
        /// <param name="bReadDel"> Whether or not to read deleted servers </param>
        /// <returns> Server name </returns>
        ///
        public string GetSrvName(int iSrvID, bool bReadDel)
        {
            // An empty string is returned when no row matches or the row is filtered out as
            // deleted.
            string sOut = "";
            int iVerUp = 0;
            OdbcConnection srvConn = null;
            try
            {
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::GetSrvName(" + iSrvID.ToString() + "," + bReadDel.ToString() + ")");
                if (_bInit == false)
                    throw (new COMException("Not Initialized."));
                
                srvConn = new OdbcConnection(ServerConnString);
                srvConn.Open();
                
                // ServerNameGet looks the server up by ID and returns SrvName where ServerInfoGet
                // returns ID; the other columns are the same.
                OdbcCommand srvCmd = new OdbcCommand("{CALL ServerNameGet(?)}", srvConn);
                srvCmd.CommandTimeout = QConst.CMD_TIMEOUT;
                srvCmd.CommandType = CommandType.StoredProcedure;
                srvCmd.Parameters.Add("@servID", OdbcType.Int).Value = iSrvID;

                OdbcDataAdapter srvAdap = new OdbcDataAdapter(srvCmd);
                DataSet dataOut = new DataSet();
                DataTable pendingOut = dataOut.Tables.Add("Pending");

                pendingOut.Columns.Add("SrvName", typeof(string));
                pendingOut.Columns.Add("License", typeof(string));
                pendingOut.Columns.Add("LastMaintenance", typeof(DateTime));
                pendingOut.Columns.Add("LastAccess", typeof(DateTime));
                pendingOut.Columns.Add("IMFTuneVer_Upper", typeof(System.Int32));
                pendingOut.Columns.Add("IMFTuneVer_Lower", typeof(System.Int32));

                srvAdap.Fill(dataOut, "Pending");
                srvConn.Close();
                srvConn = null;

                // Enforce singleton included in query. Only read first row
                if (pendingOut.Rows.Count != 0)
                {
                    DataRow dataRow = pendingOut.Rows[0];
                    iVerUp = (int)dataRow["IMFTuneVer_Upper"];
                    // Same deleted rule as GetServer: a non-positive upper version hides the name
                    // unless bReadDel is true.
                    if (bReadDel || iVerUp > 0) sOut = (string)dataRow["SrvName"];
                }
            }
            catch (Exception e)
            {
                QH.m_log.LogMessage(LogType.LTERROR, "EXCEPTION!!");
                QH.m_log.LogMessage(LogType.LTERROR, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.LTERROR, "  Source:   " + e.Source);
                throw;
            }
            finally
            {
                if (srvConn != null) srvConn.Close();
                QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::GetSrvName() = " + sOut);
            }
            return (sOut);
        }

        /// <summary>
        /// Retrieves an opened ADO recordset containing a list servers opened by queryWizard.
        /// </summary>
        /// <param name="recSrvs"> Returns a IWDBRec Interface. </param>
        ///
        public void GetServerList(IWDBRec recSrvs)
        {
            // There is no catch here, so exceptions reach the caller without the EXCEPTION log
            // lines; only the finally entry is written.
            try
            {
                QH.m_log.LogMessage(LogType.LTINFO, "Begin SrvQuar::GetServerList()");
                if (_bInit == false)
                    throw (new COMException("Not Initialized."));

                // Rejects notsupported and also the raw value 999.
                if (_typ == QDBTyp.notsupported || (int)_typ == 999)
                    throw (new COMException("Invalid DB Type"));

                // Passes every stored setting, including the password, to QUSRCFG.ReadQDBServers,
                // which fills the caller's recSrvs. This method opens no connection itself.
                QRET cfgRetVal = QUSRCFG.ReadQDBServers(_typ, _sSrvName, _sDBName, _sSrvUser, _sSrvPass, _bWinAuth, recSrvs);
                // Any result other than QRET.ok is logged with its value and turned into a
                // COMException.
                if (cfgRetVal != QRET.ok)
                {
                    QH.m_log.LogMessage(LogType.LTERROR, "FAILED: ReadQDBServers() = " + cfgRetVal.ToString());
                    throw (new COMException("QDBUsers.dll ReadQDBServers() failed."));
                }
            }
            finally { QH.m_log.LogMessage(LogType.LTINFO, "Ready SrvQuar::GetServerList()"); }
        }

        #endregion
    }


}
