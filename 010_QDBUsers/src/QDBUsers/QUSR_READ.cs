/*
 * Loads user security data from a SQL Server database over ODBC into wdbnet20 record collections.
 * Init validates and stores the server, database and credentials, then sets the initialized flag
 * that every reader checks before it builds a connection string. ReadUsers runs UserGetAll and,
 * for each user, calls ReadServers unless AnySrv is set, then ReadUserEmls, then ReadUserObjs,
 * which resolves each object's name through LDAP and calls ReadObjEmls. Each reader opens its own
 * connection, fills a typed DataTable and closes the connection before walking the rows. Each
 * returns a QRET status: ODBC errors become ErrDBOpen or a method-specific code, a nested failure
 * stops the loop and its status is passed up, and other exceptions are rethrown.
 */
using System;
using System.Data.Odbc;
using System.DirectoryServices;
using ZaldeRia.Diagnostics;

namespace QDBUsers
{
    /// <summary>
    /// User Reader Class.
    /// </summary>
    class QUSR_READ
    {

        /// <summary>
        /// SQL Server used to store the database tables.
        /// </summary>
        private String _sSrvName;

        /// <summary>
        /// Database containing the tables.
        /// </summary>
        private String _sDBName;

        /// <summary>
        /// Account used to access the server.
        /// </summary>
        private String _sSrvUser;

        /// <summary>
        /// Password used to access the server.
        /// </summary>
        private String _sSrvPass;

        /// <summary>
        /// Whether Windows authentication is used to access the server.
        /// </summary>
        private bool _bWinAuth;

        /// <summary>
        /// Whether or not it appeared the protocol been inited.
        /// </summary>
        private bool _bInit;

        /// <summary>
        /// Gets the server connection string.
        /// </summary>
        private String ServerConnString
        {
            get
            {
                // Empty until Init has completed. Every reader checks _bInit and throws before it
                // builds a connection, so the shown code never opens this empty string.
                if (!_bInit)
                    return "";

                // With Windows authentication the process account is used through
                // Trusted_Connection, and the stored user and password are left out. For example,
                // server SRV1 and database DB1 give Driver={ODBC Driver 13 for SQL
                // Server};Server=SRV1;Database=DB1;Trusted_Connection=Yes;.
                if (_bWinAuth)
                    return "Driver={ODBC Driver 13 for SQL Server};Server=" + _sSrvName + ";Database=" + _sDBName + ";Trusted_Connection=Yes;";

                // SQL authentication passes the stored account and password as Uid and Pwd. Init
                // has already turned a null password into an empty one.
                return "Driver={ODBC Driver 13 for SQL Server};Server=" + _sSrvName + ";Database=" + _sDBName + ";Uid=" + _sSrvUser + ";Pwd=" + _sSrvPass + ";";
            }
        }

        /// <summary>
        /// Initialize the connection to this server.
        /// </summary>
        /// <param name="DBTyp">Type of the database.</param>
        /// <param name="sSrvName">Name of the server providing the database.</param>
        /// <param name="sDBName">Name of the database.</param>
        /// <param name="sSrvUser">Account used to access the database.</param>
        /// <param name="sSrvPass">Password used to access the database.</param>
        /// <param name="bWinAuth">Whether Windows authentication is used.</param>
        /// <returns>Operation status.</returns>
        public QRET Init(wdbnet20.QDBTyp DBTyp, String sSrvName, String sDBName, String sSrvUser, String sSrvPass, bool bWinAuth)
        {
            const String SubName = "QUSR_READ::Init";

            // ret changes only when a parameter check fails. The catch block uses this to tell a
            // validation failure, which is returned as InvalidParam, apart from an unexpected
            // exception, which is rethrown.
            QRET ret = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.Info, "Begin " + SubName + "(" + sSrvName + ", " + sDBName + ")");

                // Cleared first, so a failed re-initialization leaves the readers throwing "Not
                // Initialized." instead of working with the earlier settings.
                _bInit = false;

                // Server and database are always required. An empty string passes this check.
                if ((sSrvName == null) || (sDBName == null))
                {
                    ret = QRET.InvalidParam;
                    // ret is set before the throw, so the catch block swallows this exception and
                    // Init returns InvalidParam instead of raising it.
                    throw (new System.ArgumentNullException("Invalid Parameter"));
                }

                // An account is required only for SQL authentication. With Windows authentication
                // a null user is accepted.
                if (!bWinAuth && (sSrvUser == null))
                {
                    ret = QRET.InvalidParam;
                    throw (new System.ArgumentNullException("Invalid Parameter"));
                }

                _sSrvName = sSrvName;
                _sDBName = sDBName;
                // A null account or password is stored as an empty string, so both fields hold a
                // defined value after a successful Init.
                _sSrvUser = (sSrvUser == null) ? "" : sSrvUser;
                _sSrvPass = (sSrvPass == null) ? "" : sSrvPass;
                _bWinAuth = bWinAuth;

                QH.m_log.LogMessage(LogType.Info, "Server Name:   " + _sSrvName);
                QH.m_log.LogMessage(LogType.Info, "Database Name: " + _sDBName);
                QH.m_log.LogMessage(LogType.Info, "Windows Login: " + _bWinAuth.ToString());

                // Set last, so the readers see an initialized object only after every field has
                // been stored.
                _bInit = true;
            }
            catch (System.Exception ex)
            {
                QH.m_log.LogMessage(LogType.Error, "EXCEPTION!!");
                QH.m_log.LogMessage(LogType.Error, "  Message:  " + ex.Message);
                QH.m_log.LogMessage(LogType.Error, "  Source:   " + ex.Source);

                // Only exceptions raised after validation has passed reach the caller. A
                // validation failure is reported through the return value.
                if (ret == QRET.Success)
                    throw;
            }
            finally
            {
                // Runs on every exit path, including a rethrow, so each Begin log line gets a
                // matching Ready line with the final status.
                QH.m_log.LogMessage(LogType.Info, "Ready " + SubName + "() = " + ret.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Unit this protocol.
        /// </summary>
        public void Close()
        {

        }

        /// <summary>
        /// Extract the user name from the storage name.  The storage name contains the server name.
        /// </summary>
        /// <param name="sQName">Storage name.</param>
        /// <returns>User name.</returns>
        private String NameFromSrvQName(String sQName)
        {
            // The name is trimmed before the prefix test, and the prefix is matched without regard
            // to case. For example, " IMFTSRV_Alpha " becomes "Alpha", while "Alpha" comes back
            // unchanged apart from trimming.
            String sName = sQName.Trim();

            if (sName.StartsWith("imftsrv_", StringComparison.InvariantCultureIgnoreCase))
                sName = sName.Substring("imftsrv_".Length);

            return sName;
        }

        /// <summary>
        /// Extract the user name for a given AD entity.
        /// </summary>
        /// <param name="sADDN">AD distinguished name.</param>
        /// <returns>User name.</returns>
        private String NameFromADDN(String sADDN)
        {
            // Binds to the entry through LDAP with the distinguished name and returns the first
            // non-empty value of displayName, name and cn. If none is set, the distinguished name
            // itself is returned. For example, an entry with an empty displayName and a name of
            // Group1 yields Group1.
            try
            {
                DirectoryEntry oDirEnt;

                oDirEnt = new DirectoryEntry("LDAP://" + sADDN);

                String sName;

                sName = (String)oDirEnt.Properties["displayName"].Value;
                if ((sName != null) && (sName.Length > 0))
                {
                    sADDN = sName;
                }
                else
                {
                    sName = (String)oDirEnt.Properties["name"].Value;
                    if ((sName != null) && (sName.Length > 0))
                    {
                        sADDN = sName;
                    }
                    else
                    {
                        sName = (String)oDirEnt.Properties["cn"].Value;
                        if ((sName != null) && (sName.Length > 0))
                        {
                            sADDN = sName;
                        }
                    }
                }
            }
            catch (DirectoryServicesCOMException ex)
            {
                // A directory COM error with this one code is swallowed and the distinguished name
                // is returned unchanged. Any other directory error propagates to ReadUserObjs,
                // whose general catch rethrows it because its status is still Success at that
                // point.
                if (ex.ErrorCode != unchecked((int)0x80072030))
                    throw;
            }

            return sADDN;
        }

        /// <summary>
        /// Read the user's email addresses.
        /// </summary>
        /// <param name="iId">ID of the user.</param>
        /// <param name="RecOut">User record updated with the data.</param>
        /// <returns>Operation status.</returns>
        private QRET ReadUserEmls(int iId, wdbnet20.IWDBRec RecOut)
        {
            const String SubName = "QUSR_READ::ReadUserEmls";

            QRET ret = QRET.Success;
            // Read by the OdbcException handler to choose between ErrDBOpen and ErrReadUserEmls.
            bool bEntryPoint = false;

            OdbcConnection oConn = null;

            try
            {
                QH.m_log.LogMessage(LogType.Info, "Begin " + SubName + "(" + iId.ToString() + ")");

                // This is not turned into a status. ret is still Success, so the general catch
                // rethrows it to the caller.
                if (!_bInit)
                    throw (new System.Exception("Not Initialized."));

                oConn = new OdbcConnection(ServerConnString);
                oConn.Open();
                // Set after Open so that an ODBC failure can be told apart: before this point it
                // is reported as ErrDBOpen, after it as a query error.
                bEntryPoint = true;

                // ODBC call escape syntax with one positional marker. The ODBC provider binds the
                // parameter added below to the ? by position; its name does not select it.
                OdbcCommand oCmd = new OdbcCommand("{CALL UserEmlsGet("
                                                     + "?)}", oConn);
                // The timeout is in seconds, so the call may run up to five minutes before an
                // OdbcException is raised and mapped to this method's error code.
                oCmd.CommandTimeout = 300;
                oCmd.CommandType = System.Data.CommandType.StoredProcedure;
                oCmd.Parameters.Add("@userID", OdbcType.Int).Value = iId;

                OdbcDataAdapter oDataAdpt = new OdbcDataAdapter(oCmd);

                System.Data.DataSet oData = new System.Data.DataSet();
                // Columns are declared with types before Fill, so result columns that match by
                // name arrive typed and the int and String casts below succeed. A database NULL
                // arrives as DBNull and fails those casts; that exception is rethrown because ret
                // is still Success.
                System.Data.DataTable oTbl = oData.Tables.Add("Pending");
                oTbl.Columns.Add("ID", typeof(int));
                oTbl.Columns.Add("EmlAddr", typeof(String));
                oTbl.Columns.Add("ObjID", typeof(int));

                // The connection is already open, so Fill leaves it open. It is closed explicitly
                // on the next lines.
                oDataAdpt.Fill(oData, "Pending");

                // Closed and set to null before the rows are processed. The finally block then
                // skips it, and no connection is held while records are built.
                oConn.Close();
                oConn = null;

                int iIdx_ID = oTbl.Columns.IndexOf("ID");
                int iIdx_Eml = oTbl.Columns.IndexOf("EmlAddr");
                int iIdx_ObjID = oTbl.Columns.IndexOf("ObjID");

                wdbnet20.WDBRecClass oEml = new wdbnet20.WDBRecClass();
                oEml.SetType(wdbnet20.WDBID.WDBT_SEC_EML);

                // The collection belongs to the caller's record, so the addresses are added to
                // whatever it already holds.
                wdbnet20.IWDBCollection oEmls = (wdbnet20.IWDBCollection)RecOut.get_PropDat(wdbnet20.WDBID.SEC_EMLS);

                foreach (System.Data.DataRow oRow in oTbl.Rows)
                {
                    oEml.Clear();

                    // Only rows with a negative ObjID are kept here; rows with ObjID zero or above
                    // are skipped. ReadObjEmls adds object-linked addresses to the user's SEC_EMLS
                    // separately, when ReadUserObjs runs after this method.
                    if ((int)oRow[iIdx_ObjID] < 0)
                    {
                        String sEml = (String)oRow[iIdx_Eml];

                        QH.m_log.LogMessage(LogType.Info, "User Email: " + iId.ToString() + " --> " + sEml);

                        // Addresses held by the user directly get HASEML false and an empty object
                        // DN. ReadObjEmls sets true and the object's DN instead.
                        oEml.set_PropDat(wdbnet20.WDBID.SEC_EML_ID, oRow[iIdx_ID]);
                        oEml.set_PropDat(wdbnet20.WDBID.SEC_EML_EML, sEml);
                        oEml.set_PropDat(wdbnet20.WDBID.SEC_EML_HASEML, false);
                        oEml.set_PropDat(wdbnet20.WDBID.SEC_OBJ_DN, "");

                        oEmls.Add(oEml);
                    }
                }
            }
            catch (OdbcException ex)
            {
                QH.m_log.LogMessage(LogType.Warning, "ODBC EXCEPTION!!");
                QH.m_log.LogMessage(LogType.Warning, "  Message:  " + ex.Message);
                QH.m_log.LogMessage(LogType.Warning, "  Source:   " + ex.Source);

                // A failure before Open (driver, server or login) returns ErrDBOpen. A failure in
                // the call or in Fill returns ErrReadUserEmls. The exception is logged, not
                // rethrown.
                ret = bEntryPoint ? QRET.ErrReadUserEmls : QRET.ErrDBOpen;
            }
            catch (System.Exception)
            {
                // ret changes only in the ODBC handler here, so every non-ODBC exception is
                // rethrown to the caller.
                if (ret == QRET.Success)
                    throw;
            }
            finally
            {
                // Non-null only when an exception left the connection open between Open and the
                // early close.
                if (oConn != null)
                    oConn.Close();

                QH.m_log.LogMessage(LogType.Info, "Ready " + SubName + "() = " + ret.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Read the email addresses for objects owned by the given user.
        /// </summary>
        /// <param name="sADDN">AD distinguished name for the object.</param>
        /// <param name="iId">ID of the object.</param>
        /// <param name="recUsr">User record to be updated with the data.</param>
        /// <param name="recObj">User object record to be updated with the data.</param>
        /// <returns>Operation status.</returns>
        private QRET ReadObjEmls(String sADDN, int iId, wdbnet20.IWDBRec recUsr, wdbnet20.IWDBRec recObj)
        {
            const String SubName = "QUSR_READ::ReadObjEmls";

            QRET ret = QRET.Success;
            bool bEntryPoint = false;

            OdbcConnection oConn = null;

            try
            {
                QH.m_log.LogMessage(LogType.Info, "Begin " + SubName + "('" + sADDN + "'," + iId.ToString() + ")");

                if (!_bInit)
                    throw (new System.Exception("Not Initialized."));

                oConn = new OdbcConnection(ServerConnString);
                oConn.Open();
                bEntryPoint = true;

                // Rows are selected by the object's ID, not the user's.
                OdbcCommand oCmd = new OdbcCommand("{CALL ObjEmlsGet("
                                                     + "?)}", oConn);
                oCmd.CommandTimeout = 300;
                oCmd.CommandType = System.Data.CommandType.StoredProcedure;
                oCmd.Parameters.Add("@objID", OdbcType.Int).Value = iId;

                OdbcDataAdapter oDataAdpt = new OdbcDataAdapter(oCmd);

                System.Data.DataSet oData = new System.Data.DataSet();
                System.Data.DataTable oTbl = oData.Tables.Add("Pending");
                oTbl.Columns.Add("ID", typeof(int));
                oTbl.Columns.Add("EmlAddr", typeof(String));
                oTbl.Columns.Add("ObjID", typeof(int));

                oDataAdpt.Fill(oData, "Pending");

                oConn.Close();
                oConn = null;

                // ObjID is declared so the result fits the table, but its value is not read here.
                // Every returned row is used.
                int iIdx_ID = oTbl.Columns.IndexOf("ID");
                int iIdx_Eml = oTbl.Columns.IndexOf("EmlAddr");

                wdbnet20.WDBRecClass oEml = new wdbnet20.WDBRecClass();
                oEml.SetType(wdbnet20.WDBID.WDBT_SEC_EML);

                // Each object address goes into two collections: the object's own list and the
                // owning user's list. The user record therefore ends up with both its direct and
                // its object-linked addresses.
                wdbnet20.IWDBCollection oObjEmls = (wdbnet20.IWDBCollection)recObj.get_PropDat(wdbnet20.WDBID.SEC_EMLS);
                wdbnet20.IWDBCollection oUsrEmls = (wdbnet20.IWDBCollection)recUsr.get_PropDat(wdbnet20.WDBID.SEC_EMLS);

                foreach (System.Data.DataRow oRow in oTbl.Rows)
                {
                    oEml.Clear();

                    String sEml = (String)oRow[iIdx_Eml];

                    QH.m_log.LogMessage(LogType.Info, "Object Email: " + iId.ToString() + " --> " + sEml);

                    oEml.set_PropDat(wdbnet20.WDBID.SEC_EML_ID, oRow[iIdx_ID]);
                    oEml.set_PropDat(wdbnet20.WDBID.SEC_EML_EML, sEml);
                    // HASEML true together with the object's DN ties each address to the object it
                    // was read for.
                    oEml.set_PropDat(wdbnet20.WDBID.SEC_EML_HASEML, true);
                    oEml.set_PropDat(wdbnet20.WDBID.SEC_OBJ_DN, sADDN);

                    oObjEmls.Add(oEml);
                    oUsrEmls.Add(oEml);
                }
            }
            catch (OdbcException ex)
            {
                QH.m_log.LogMessage(LogType.Warning, "ODBC EXCEPTION!!");
                QH.m_log.LogMessage(LogType.Warning, "  Message:  " + ex.Message);
                QH.m_log.LogMessage(LogType.Warning, "  Source:   " + ex.Source);

                // ErrDBOpen before Open, ErrReadObjEmls after it. ReadUserObjs stops its loop on
                // either status.
                ret = bEntryPoint ? QRET.ErrReadObjEmls : QRET.ErrDBOpen;
            }
            catch (System.Exception)
            {
                if (ret == QRET.Success)
                    throw;
            }
            finally
            {
                if (oConn != null)
                    oConn.Close();

                QH.m_log.LogMessage(LogType.Info, "Ready " + SubName + "() = " + ret.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Read the objects owned by the given user.
        /// </summary>
        /// <param name="iUsrId">ID of the user.</param>
        /// <param name="RecOut">User record to be updated.</param>
        /// <returns>Operation status.</returns>
        private QRET ReadUserObjs(int iUsrId, wdbnet20.IWDBRec RecOut)
        {
            const String SubName = "QUSR_READ::ReadUserObjs";

            QRET ret = QRET.Success;
            bool bEntryPoint = false;

            OdbcConnection oConn = null;

            try
            {
                QH.m_log.LogMessage(LogType.Info, "Begin " + SubName + "(" + iUsrId.ToString() + ")");

                if (!_bInit)
                    throw (new System.Exception("Not Initialized."));

                oConn = new OdbcConnection(ServerConnString);
                oConn.Open();
                bEntryPoint = true;

                OdbcCommand oCmd = new OdbcCommand("{CALL UserObjsGet("
                                                     + "?)}", oConn);
                oCmd.CommandTimeout = 300;
                oCmd.CommandType = System.Data.CommandType.StoredProcedure;
                oCmd.Parameters.Add("@userID", OdbcType.Int).Value = iUsrId;

                OdbcDataAdapter oDataAdpt = new OdbcDataAdapter(oCmd);

                System.Data.DataSet oData = new System.Data.DataSet();
                System.Data.DataTable oTbl = oData.Tables.Add("Pending");
                oTbl.Columns.Add("ID", typeof(int));
                oTbl.Columns.Add("ADID", typeof(String));
                // The two ADUSN columns are copied as separate ints into SEC_OBJ_HILOGIN and
                // SEC_OBJ_LOLOGIN. They are not combined here.
                oTbl.Columns.Add("ADUSNHI", typeof(int));
                oTbl.Columns.Add("ADUSNLO", typeof(int));

                oDataAdpt.Fill(oData, "Pending");

                oConn.Close();
                oConn = null;

                int iIdx_ID = oTbl.Columns.IndexOf("ID");
                int iIdx_ADID = oTbl.Columns.IndexOf("ADID");
                int iIdx_ADUSNHI = oTbl.Columns.IndexOf("ADUSNHI");
                int iIdx_ADUSNLO = oTbl.Columns.IndexOf("ADUSNLO");

                wdbnet20.WDBRecClass oObj = new wdbnet20.WDBRecClass();
                oObj.SetType(wdbnet20.WDBID.WDBT_SEC_OBJ);

                wdbnet20.IWDBCollection oObjs = (wdbnet20.IWDBCollection)RecOut.get_PropDat(wdbnet20.WDBID.SEC_OBJS);

                foreach (System.Data.DataRow oRow in oTbl.Rows)
                {
                    oObj.Clear();

                    int iId = (int)oRow[iIdx_ID];
                    // ADID is used as an LDAP distinguished name in three ways. It is stored as
                    // SEC_OBJ_DN, resolved to a display name, and passed on as the DN for the
                    // object's addresses.
                    String sADDN = (String)oRow[iIdx_ADID];

                    QH.m_log.LogMessage(LogType.Info, "Object: " + iId.ToString() + " --> " + sADDN);

                    oObj.set_PropDat(wdbnet20.WDBID.SEC_OBJ_ID, iId);
                    oObj.set_PropDat(wdbnet20.WDBID.SEC_OBJ_DN, sADDN);
                    // Makes one directory lookup per object row. The swallowed error code leaves
                    // the DN as the name; other directory failures are rethrown out of this
                    // method.
                    oObj.set_PropDat(wdbnet20.WDBID.SEC_OBJ_NAME, NameFromADDN(sADDN));
                    oObj.set_PropDat(wdbnet20.WDBID.SEC_OBJ_HILOGIN, oRow[iIdx_ADUSNHI]);
                    oObj.set_PropDat(wdbnet20.WDBID.SEC_OBJ_LOLOGIN, oRow[iIdx_ADUSNLO]);

                    // Runs for each object before the object is added, so an object enters
                    // SEC_OBJS only after its addresses were read. The call opens a new
                    // connection, because this one was closed after Fill.
                    ret = ReadObjEmls(sADDN, iId, RecOut, oObj);
                    // The thrown exception only serves to leave the loop. The general catch sees
                    // that ret is no longer Success, swallows it, and returns the nested status,
                    // such as ErrReadObjEmls or ErrDBOpen.
                    if (ret != QRET.Success)
                        throw (new System.Exception("Exit"));

                    oObjs.Add(oObj);
                }
            }
            catch (OdbcException ex)
            {
                QH.m_log.LogMessage(LogType.Warning, "ODBC EXCEPTION!!");
                QH.m_log.LogMessage(LogType.Warning, "  Message:  " + ex.Message);
                QH.m_log.LogMessage(LogType.Warning, "  Source:   " + ex.Source);

                // Only the outer query's ODBC errors land here. A failure inside ReadObjEmls was
                // already turned into a status there.
                ret = bEntryPoint ? QRET.ErrReadUserObjs : QRET.ErrDBOpen;
            }
            catch (System.Exception)
            {
                // Swallowed when ret holds a nested failure status. Rethrown otherwise, for
                // example after a failed cast or a directory error.
                if (ret == QRET.Success)
                    throw;
            }
            finally
            {
                if (oConn != null)
                    oConn.Close();

                QH.m_log.LogMessage(LogType.Info, "Ready " + SubName + "() = " + ret.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Read the servers associated with the given user.
        /// </summary>
        /// <param name="iUsrId">ID of the user.</param>
        /// <param name="RecOut">User record to be updated.</param>
        /// <returns>Operation status.</returns>
        public QRET ReadServers(int iUsrId, wdbnet20.IWDBRec RecOut)
        {
            const String SubName = "QUSR_READ::ReadServers";

            QRET ret = QRET.Success;
            bool bEntryPoint = false;

            OdbcConnection oConn = null;

            try
            {
                QH.m_log.LogMessage(LogType.Info, "Begin " + SubName + "(" + iUsrId.ToString() + ")");

                if (!_bInit)
                    throw (new System.Exception("Not Initialized."));

                oConn = new OdbcConnection(ServerConnString);
                oConn.Open();
                bEntryPoint = true;

                OdbcCommand oCmd;

                // A negative user ID reads every server through ServerGetAll, with no parameter.
                // An ID of zero or above reads only the servers linked to that user. ReadUsers
                // passes the user's ID from UserGetAll.
                if (iUsrId < 0)
                {
                    oCmd = new OdbcCommand("{CALL ServerGetAll}", oConn);
                    oCmd.CommandTimeout = 300;
                    oCmd.CommandType = System.Data.CommandType.StoredProcedure;
                }
                else
                {
                    oCmd = new OdbcCommand("{CALL UserSrvsGet("
                                                          + "?)}", oConn);
                    oCmd.CommandTimeout = 300;
                    oCmd.CommandType = System.Data.CommandType.StoredProcedure;
                    oCmd.Parameters.Add("@userID", OdbcType.Int).Value = iUsrId;
                }

                OdbcDataAdapter oDataAdpt = new OdbcDataAdapter(oCmd);

                System.Data.DataSet oData = new System.Data.DataSet();
                System.Data.DataTable oTbl = oData.Tables.Add("Pending");
                oTbl.Columns.Add("ID", typeof(int));
                oTbl.Columns.Add("SrvName", typeof(String));
                oTbl.Columns.Add("License", typeof(String));
                oTbl.Columns.Add("LastMaintenance", typeof(System.DateTime));
                oTbl.Columns.Add("LastAccess", typeof(System.DateTime));
                oTbl.Columns.Add("IMFTuneVer_Upper", typeof(int));
                oTbl.Columns.Add("IMFTuneVer_Lower", typeof(int));

                oDataAdpt.Fill(oData, "Pending");

                oConn.Close();
                oConn = null;

                int iIdx_ID = oTbl.Columns.IndexOf("ID");
                int iIdx_SrvName = oTbl.Columns.IndexOf("SrvName");
                int iIdx_License = oTbl.Columns.IndexOf("License");
                int iIdx_LastMaint = oTbl.Columns.IndexOf("LastMaintenance");
                int iIdx_LastAcc = oTbl.Columns.IndexOf("LastAccess");
                int iIdx_TuneVerMajor = oTbl.Columns.IndexOf("IMFTuneVer_Upper");
                int iIdx_TuneVerMinor = oTbl.Columns.IndexOf("IMFTuneVer_Lower");

                wdbnet20.WDBRecClass oSrv = new wdbnet20.WDBRecClass();
                oSrv.SetType(wdbnet20.WDBID.WDBT_SEC_SRV);

                wdbnet20.IWDBCollection oSrvs = (wdbnet20.IWDBCollection)RecOut.get_PropDat(wdbnet20.WDBID.SEC_SRVS);

                foreach (System.Data.DataRow oRow in oTbl.Rows)
                {
                    oSrv.Clear();

                    String sQName = (String)oRow[iIdx_SrvName];

                    // The two branches differ only in the log text; the record built below is the
                    // same either way.
                    if (iUsrId < 0)
                    {
                        QH.m_log.LogMessage(LogType.Info, "Server: " + sQName);
                    }
                    else
                    {
                        QH.m_log.LogMessage(LogType.Info, "Server: " + iUsrId.ToString() + " --> " + sQName);
                    }

                    System.DateTime oDate;

                    // Both dates are converted to Windows file time, a count of 100-nanosecond
                    // units, and stored as decimal; one second adds 10,000,000. Values read with
                    // unspecified kind are taken as UTC without shifting. A date before the
                    // file-time epoch throws ArgumentOutOfRangeException, which the general catch
                    // rethrows.
                    oDate = (System.DateTime)oRow[iIdx_LastMaint];
                    oSrv.set_PropDat(wdbnet20.WDBID.SEC_SRV_UPGRTM, (decimal)oDate.ToFileTimeUtc());

                    oDate = (System.DateTime)oRow[iIdx_LastAcc];
                    oSrv.set_PropDat(wdbnet20.WDBID.SEC_SRV_ALTTM, (decimal)oDate.ToFileTimeUtc());

                    oSrv.set_PropDat(wdbnet20.WDBID.SEC_SRV_ID, oRow[iIdx_ID]);
                    oSrv.set_PropDat(wdbnet20.WDBID.SEC_SRV_QNAME, sQName);
                    // SEC_SRV_QNAME keeps the stored name, and SEC_SRV_NAME holds it with the
                    // prefix removed by NameFromSrvQName.
                    oSrv.set_PropDat(wdbnet20.WDBID.SEC_SRV_NAME, NameFromSrvQName(sQName));
                    oSrv.set_PropDat(wdbnet20.WDBID.SEC_SRV_LIC, oRow[iIdx_License]);
                    oSrv.set_PropDat(wdbnet20.WDBID.SEC_SRV_IMFTUNEVERM, oRow[iIdx_TuneVerMajor]);
                    oSrv.set_PropDat(wdbnet20.WDBID.SEC_SRV_IMFTUNEVERL, oRow[iIdx_TuneVerMinor]);

                    oSrvs.Add(oSrv);
                }
            }
            catch (OdbcException ex)
            {
                QH.m_log.LogMessage(LogType.Warning, "ODBC EXCEPTION!!");
                QH.m_log.LogMessage(LogType.Warning, "  Message:  " + ex.Message);
                QH.m_log.LogMessage(LogType.Warning, "  Source:   " + ex.Source);

                // ErrDBOpen before Open, ErrReadServers after it. ReadUsers ends its loop on
                // either status.
                ret = bEntryPoint ? QRET.ErrReadServers : QRET.ErrDBOpen;
            }
            catch (System.Exception)
            {
                if (ret == QRET.Success)
                    throw;
            }
            finally
            {
                if (oConn != null)
                    oConn.Close();

                QH.m_log.LogMessage(LogType.Info, "Ready " + SubName + "() = " + ret.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Read all the users and updated the provides records with the data.
        /// </summary>
        /// <param name="RecOut">Records to be updated.</param>
        /// <returns>Operation status.</returns>
        public QRET ReadUsers(wdbnet20.IWDBRec RecOut)
        {
            const String SubName = "QUSR_READ::ReadUsers";

            QRET ret = QRET.Success;
            bool bEntryPoint = false;

            OdbcConnection oConn = null;

            try
            {
                QH.m_log.LogMessage(LogType.Info, "Begin " + SubName + "()");

                if (!_bInit)
                    throw (new System.Exception("Not Initialized."));

                oConn = new OdbcConnection(ServerConnString);
                oConn.Open();
                bEntryPoint = true;

                // No parameter, so every user row is read.
                OdbcCommand oCmd = new OdbcCommand("{CALL UserGetAll}", oConn);
                oCmd.CommandTimeout = 300;
                oCmd.CommandType = System.Data.CommandType.StoredProcedure;

                OdbcDataAdapter oDataAdpt = new OdbcDataAdapter(oCmd);

                System.Data.DataSet oData = new System.Data.DataSet();
                System.Data.DataTable oTbl = oData.Tables.Add("Pending");
                oTbl.Columns.Add("ID", typeof(int));
                oTbl.Columns.Add("UserName", typeof(String));
                oTbl.Columns.Add("Verifier", typeof(String));
                oTbl.Columns.Add("Rights", typeof(int));
                // ADSync is copied unchanged. AnySrv decides below whether a server list is read
                // for the user.
                oTbl.Columns.Add("ADSync", typeof(bool));
                oTbl.Columns.Add("AnySrv", typeof(bool));

                oDataAdpt.Fill(oData, "Pending");

                oConn.Close();
                oConn = null;

                int iIdx_ID = oTbl.Columns.IndexOf("ID");
                int iIdx_UserName = oTbl.Columns.IndexOf("UserName");
                int iIdx_Verifier = oTbl.Columns.IndexOf("Verifier");
                int iIdx_Rights = oTbl.Columns.IndexOf("Rights");
                int iIdx_ADSync = oTbl.Columns.IndexOf("ADSync");
                int iIdx_AnySrv = oTbl.Columns.IndexOf("AnySrv");

                wdbnet20.WDBRecClass oUsr = new wdbnet20.WDBRecClass();
                oUsr.SetType(wdbnet20.WDBID.WDBT_SEC_USR);

                wdbnet20.IWDBCollection oUsrs = (wdbnet20.IWDBCollection)RecOut.get_PropDat(wdbnet20.WDBID.SEC_USRS);

                foreach (System.Data.DataRow oRow in oTbl.Rows)
                {
                    oUsr.Clear();

                    bool bAnySrv = (bool)oRow[iIdx_AnySrv];
                    int iId = (int)oRow[iIdx_ID];
                    String sName = (String)oRow[iIdx_UserName];

                    QH.m_log.LogMessage(LogType.Info, "User: " + sName + ", ID: " + iId.ToString());

                    oUsr.set_PropDat(wdbnet20.WDBID.SEC_USR_ID, oRow[iIdx_ID]);
                    oUsr.set_PropDat(wdbnet20.WDBID.SEC_USR_NAME, sName);
                    // The Verifier column is stored as SEC_USR_PWD unchanged; nothing is converted
                    // here.
                    oUsr.set_PropDat(wdbnet20.WDBID.SEC_USR_PWD, oRow[iIdx_Verifier]);
                    // Every user read here is marked not disabled; the query result has no column
                    // for it.
                    oUsr.set_PropDat(wdbnet20.WDBID.SEC_USR_DISABLED, false);
                    oUsr.set_PropDat(wdbnet20.WDBID.SEC_USR_RIGHTS, oRow[iIdx_Rights]);
                    oUsr.set_PropDat(wdbnet20.WDBID.SEC_USR_ADSYNC, oRow[iIdx_ADSync]);
                    oUsr.set_PropDat(wdbnet20.WDBID.SEC_USR_ANYSRV, bAnySrv);

                    // Users with AnySrv set get no server list. For the others, ReadServers fills
                    // SEC_SRVS from UserSrvsGet.
                    if (!bAnySrv)
                    {
                        ret = ReadServers(iId, oUsr);
                        if (ret != QRET.Success)
                            throw (new System.Exception("Exit"));
                    }

                    // The order for each user is servers, then direct addresses, then objects with
                    // their addresses, each on its own connection. The first non-Success status
                    // ends the whole read.
                    ret = ReadUserEmls(iId, oUsr);
                    if (ret != QRET.Success)
                        throw (new System.Exception("Exit"));

                    ret = ReadUserObjs(iId, oUsr);
                    if (ret != QRET.Success)
                        throw (new System.Exception("Exit"));

                    // A user enters SEC_USRS only after all its nested reads succeeded. After a
                    // failure, the users added earlier stay in the collection and the failing user
                    // is left out.
                    oUsrs.Add(oUsr);
                }
            }
            catch (OdbcException ex)
            {
                QH.m_log.LogMessage(LogType.Warning, "ODBC EXCEPTION!!");
                QH.m_log.LogMessage(LogType.Warning, "  Message:  " + ex.Message);
                QH.m_log.LogMessage(LogType.Warning, "  Source:   " + ex.Source);

                // ErrDBOpen before Open, ErrReadUsers after it. This covers only the UserGetAll
                // query itself.
                ret = bEntryPoint ? QRET.ErrReadUsers : QRET.ErrDBOpen;
            }
            catch (System.Exception)
            {
                // The loop-exit exception is swallowed here and the nested status returned.
                // Anything raised while ret is Success goes to the caller, including a rethrow
                // from a nested reader, since the previous nested call left ret at Success.
                if (ret == QRET.Success)
                    throw;
            }
            finally
            {
                if (oConn != null)
                    oConn.Close();

                QH.m_log.LogMessage(LogType.Info, "Ready " + SubName + "() = " + ret.ToString());
            }

            return ret;
        }
    }
}
