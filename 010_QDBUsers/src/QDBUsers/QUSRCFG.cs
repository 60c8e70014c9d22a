/*
 * Keeps a user-list configuration record in step with a database's user tables, and supplies the
 * in-memory edits an administration client makes on that record before saving. ReadQDBUserList and
 * ReadQDBServers fill the record through QUSR_READ. The public Add, Remove, Detach, Set and Save
 * helpers then change users, their servers, directory objects and email entries in place.
 * WriteQDBUserList compares the master list (MST_LST) with the edited user list (USR_LST) and
 * issues deletes, inserts and edits through QUSR_WRITE over one ODBC connection. Row-version
 * strings decide which users count as changed, and a read-only flag plus a distinguished name on
 * each email entry separate addresses copied from a directory object from addresses set
 * explicitly.
 */
using System;
using System.DirectoryServices;

using wdbnet20;
using WDH = peltatix.wdbdefs;
using ZaldeRia.Diagnostics;

namespace QDBUsers
{
    /// <summary>
    /// Static helpers with no fields of their own. The only shared state is the QH.m_log logger and
    /// the records passed in by the caller. Throughout, a known failure sets a QRET code and then
    /// throws, and the catch returns that code. Anything thrown while the code is still Success is
    /// rethrown to the caller.
    /// </summary>
    public static class QUSRCFG
    {
        /// <summary>
        /// Builds an ODBC connection string for the SQL Server driver named in the literal. With
        /// bWinAuth true the user and password are ignored and integrated security is requested.
        /// For example, server "SQL1" and database "QDB" give
        /// "Driver={...};Server=SQL1;Database=QDB;Trusted_Connection=Yes;". Otherwise Uid and Pwd
        /// are appended. All values are concatenated exactly as passed.
        /// </summary>
        private static String ServerConnString(String sSrvName, String sDBName, String sSrvUser, String sSrvPass, bool bWinAuth)
        {
            if (bWinAuth)
                return "Driver={ODBC Driver 13 for SQL Server};Server=" + sSrvName + ";Database=" + sDBName + ";Trusted_Connection=Yes;";
            else
                return "Driver={ODBC Driver 13 for SQL Server};Server=" + sSrvName + ";Database=" + sDBName + ";Uid=" + sSrvUser + ";Pwd=" + sSrvPass + ";";
        }//ServerConnString()...

        /// <summary>
        /// Deletes from the database every user whose id appears in lpMaster but in no record of
        /// lpNew. The search is a nested linear scan, so the cost grows with the size of master
        /// times the size of new. Runs first in WriteQDBUserList, before adds and edits.
        /// </summary>
        static private void DeleteQDBUsers(System.Data.Odbc.OdbcConnection srvConn, IWDBCollection lpMaster, IWDBCollection lpNew)
        {
            int iMasterId = -1;
            // Holds the id of the last lpNew record compared. After the inner loop, this value
            // equals iMasterId only when the loop broke on a match.
            int iNewId = -1;
            QUSR_WRITE qusrWrite = new QUSR_WRITE();

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::DeleteQDBUsers()");

                //delete all users from IWDBCollection lpMaster that are NOT present in IWDBCollection lpNew...

                //loop over users from master collection...
                foreach (IWDBRec master in lpMaster)
                {
                    iMasterId = (int)master.get_PropDat(WDBID.WDBID_QUSR_USR_ID);

                    // A master entry carrying id -1 is skipped here, because it has no database
                    // row to delete.
                    if (iMasterId != -1)
                    {
                        //loop over users from new collection, matching ids
                        foreach (IWDBRec newRec in lpNew)
                        {
                            iNewId = (int)newRec.get_PropDat(WDBID.WDBID_QUSR_USR_ID);

                            if (iMasterId == iNewId)
                                break;
                        }

                        // Example: master id 7 and lpNew ids {3, 9}. The loop ends with iNewId =
                        // 9, which is not 7, so user 7 is deleted. If lpNew held 7, the break
                        // leaves iNewId = 7 and nothing is deleted.
                        if (iMasterId != iNewId)
                            qusrWrite.DeleteUser(srvConn, null, iMasterId);
                    }
                }
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::DeleteQDBUsers()");
            }
        }//DeleteQDBUsers()...

        /// <summary>
        /// Writes a user's child rows inside the caller's transaction, in this order: servers (only
        /// when the server-access flag is false), directory objects with each object's email list,
        /// then the user's explicit emails. The first failure stops the walk. The QRET code is
        /// returned so the caller can roll back.
        /// </summary>
        static private QRET AddQDBUserSubRecs(System.Data.Odbc.OdbcConnection srvConn, 
                                              System.Data.Odbc.OdbcTransaction txn,
                                              QUSR_WRITE qusrWrite,
                                              int iUserId,
                                              IWDBRec usrRec)
        {
            QRET retVal = QRET.Success;
            int iSrvId = -1;
            int iObjId = -1;
            int iEmlId = -1;

            try
            {
                // When WDBID_QUSR_SRV_ACC is true (CreateUser sets it that way), no per-server
                // rows are written at all.
                if (!(bool)usrRec.get_PropDat(WDBID.WDBID_QUSR_SRV_ACC))
                {
                    //iterate over servers...
                    foreach (Object s in (IWDBCollection)usrRec.get_PropDat(WDBID.WDBID_QUSR_SRV_LST))
                    {
                        iSrvId = (int)(((IWDBRec)s).get_PropDat(WDBID.WDBID_QUSR_SRV_ID));

                        // A negative server id means the server record has no database row. The
                        // write stops with InvalidData rather than inserting a dangling link.
                        if (iSrvId < 0)
                        {
                            retVal = QRET.InvalidData;
                            throw new System.Exception("Exit");
                        }

                        retVal = qusrWrite.AddUsrSrv(srvConn, txn, iUserId, iSrvId);

                        if (retVal != QRET.Success)
                            throw new System.Exception("Exit");
                    }
                }

                //iterate over ad-objects...
                foreach (IWDBRec obj in (IWDBCollection)usrRec.get_PropDat(WDBID.WDBID_QUSR_OBJ_LST))
                {
                    // AddUsrObj returns the new object's row id in iObjId. The email rows written
                    // in the inner loop are tied to that id.
                    retVal = qusrWrite.AddUsrObj(srvConn, txn, iUserId, obj, out iObjId);

                    if (retVal != QRET.Success)
                        throw new System.Exception("Exit");

                    //iterate over obj explicit email list...
                    foreach (IWDBRec em in (IWDBCollection)obj.get_PropDat(WDBID.WDBID_QEML_ADDR_LST))
                    {
                        retVal = qusrWrite.AddUsrEml(srvConn, txn, iUserId, iObjId, em, out iEmlId);

                        if (retVal != QRET.Success)
                            throw new System.Exception("Exit");
                    }
                }

                //iterate over user explicit email list...
                foreach (IWDBRec em in (IWDBCollection)usrRec.get_PropDat(WDBID.WDBID_QEML_ADDR_LST))
                {
                    // Entries flagged read-only are the ones tagged with an object's DN by
                    // AddUserEml or RefreshADObj. Those addresses are written under their object
                    // above, so only explicit addresses (written with object id -1) are inserted
                    // here.
                    if (!(bool)em.get_PropDat(WDBID.WDBID_QEML_OBJ_RO))
                    {
                        retVal = qusrWrite.AddUsrEml(srvConn, txn, iUserId, -1, em, out iEmlId);

                        if (retVal != QRET.Success)
                            throw new System.Exception("Exit");
                    }
                }
            }
            catch (System.Exception) 
            {
                // A "Exit" throw always comes after retVal was set to a failure, so it is
                // swallowed and returned. An exception thrown by the record or ODBC layer while
                // retVal is still Success is rethrown.
                if (retVal == QRET.Success)
                    throw;
            }

            return retVal;
        }//AddQDBUserSubRecs()...

        /// <summary>
        /// Inserts each user from lpNew that has no database id yet. Each user gets its own
        /// transaction, so one failed user is rolled back and skipped without affecting the others.
        /// </summary>
        static private void AddQDBUsers(System.Data.Odbc.OdbcConnection srvConn, IWDBCollection lpMaster, IWDBCollection lpNew)
        {
            int iNewId = -1;
            int iUsrId = -1;

            QUSR_WRITE qusrWrite = new QUSR_WRITE();

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::AddQDBUsers()");

                //add all users from IWDBCollection lpNew that are NOT present in IWDBCollection lpMaster...
                
                //loop over users from new collection...
                foreach (IWDBRec newUsr in lpNew)
                {
                    iNewId = (int)newUsr.get_PropDat(WDBID.WDBID_QUSR_USR_ID);

                    // A new user is recognised by a negative id (CreateUser sets -1). A user with
                    // an empty password is left out and not written.
                    if (iNewId < 0 && ((String)newUsr.get_PropDat(WDBID.WDBID_QUSR_USR_PASSWD)).Length != 0)
                    {
                        // AddUser returns the new row id in iUsrId, which AddQDBUserSubRecs then
                        // uses for the child rows in the same transaction.
                        using (System.Data.Odbc.OdbcTransaction qTran = srvConn.BeginTransaction())
                        {
                            if (qusrWrite.AddUser(srvConn, qTran, newUsr, out iUsrId) != QRET.Success ||
                                AddQDBUserSubRecs(srvConn, qTran, qusrWrite, iUsrId, newUsr) != QRET.Success)
                            {
                                // Rolls back both the user row and any child rows already
                                // inserted. The loop then moves on to the next user without
                                // committing.
                                qTran.Rollback();
                                continue;
                            }

                            qTran.Commit();
                        }
                    }
                }
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::AddQDBUsers()");
            }
        }//AddQDBUsers()...

        /// <summary>
        /// Rewrites each stored user whose row version has changed. For every master user with an
        /// id of at least 0, the matching lpNew record is found by id. When the row-version strings
        /// differ, the user row is updated and all child rows are deleted and re-added from the
        /// edited record.
        /// </summary>
        static private void EditQDBUsers(System.Data.Odbc.OdbcConnection srvConn, IWDBCollection lpMaster, IWDBCollection lpNew)
        {
            int iMasterId = -1;
            int iNewId = -1;

            QUSR_WRITE qusrWrite = new QUSR_WRITE();

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::EditQDBUsers()");

                //loop over users from master collection...
                foreach (IWDBRec master in lpMaster)
                {
                    iMasterId = (int)master.get_PropDat(WDBID.WDBID_QUSR_USR_ID);

                    // Users with negative ids are new and were inserted by AddQDBUsers, so they
                    // are not considered here.
                    if (iMasterId >= 0)
                    {
                        //loop over users from new collection, matching ids
                        foreach (IWDBRec newRec in lpNew)
                        {
                            iNewId = (int)newRec.get_PropDat(WDBID.WDBID_QUSR_USR_ID);

                            if (iMasterId == iNewId)
                            {
                                // Equal row versions mean the user was not touched since it was
                                // read. SetUserProp gives a changed user a fresh GUID string, so
                                // any edit makes this comparison fail.
                                if (((String)master.get_PropDat(WDBID.WDBID_QUSR_ROW_VER)).CompareTo((String)newRec.get_PropDat(WDBID.WDBID_QUSR_ROW_VER)) == 0)
                                    break;

                                //delete and re-add any users who were changed...
                                using (System.Data.Odbc.OdbcTransaction qTran = srvConn.BeginTransaction())
                                {
                                    // The order matters. DeleteUserSubRec clears the old server,
                                    // object and email rows before AddQDBUserSubRecs inserts the
                                    // current ones, so removed children disappear. The
                                    // short-circuit stops at the first failure.
                                    if (qusrWrite.EditUser(srvConn, qTran, newRec) != QRET.Success ||
                                        qusrWrite.DeleteUserSubRec(srvConn, qTran, iNewId) != QRET.Success ||
                                        AddQDBUserSubRecs(srvConn, qTran, qusrWrite, iNewId, newRec) != QRET.Success)
                                    {
                                        // Undoes the partial edit for this user. The break only
                                        // leaves the inner search, and the outer loop continues
                                        // with the next master user.
                                        qTran.Rollback();
                                        break;
                                    }

                                    qTran.Commit();
                                }

                                // An id matches at most one record of interest, so the search ends
                                // once the match has been handled.
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::EditQDBUsers()");
            }
        }//EditQDBUsers()...

        /// <summary>
        /// Saves the edited configuration record to the database using the service-account
        /// credentials. It opens one ODBC connection and runs delete, add and edit in that order.
        /// The result is Success, InvalidParam, ErrDBOpen, or the code set before a failure.
        /// </summary>
        static public QRET WriteQDBUserList(QDBTyp dbTyp, String sSQLSrv, String sSQLDB, IWDBRec recQUsrs)
        {
            QRET retVal = QRET.Success;
            String sSrvUser = "";
            String sSrvPass = "";
            System.Data.Odbc.OdbcConnection odbcConn = null;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::WriteQDBUserList(" + dbTyp.ToString() + ", " + sSQLSrv + ", " + sSQLDB + ")");

                // Null or empty server and database names, or a null record, are rejected before
                // any credential read or connection attempt.
                if (sSQLSrv == null || sSQLDB == null || recQUsrs == null || sSQLSrv.Length == 0 || sSQLDB.Length == 0)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException("Invalid Parameter");
                }

                //get service account credentials
                if (WDH.ReadSrvCred(ref sSrvUser, ref sSrvPass) != 0 || sSrvUser.Length == 0)
                {
                    // Reached when the credential read returns nonzero or yields an empty user
                    // name. No connection is attempted.
                    retVal = QRET.ErrDBOpen;
                    throw new System.Exception("Unable to login to the Quarantine DB.");
                }

                // MST_LST is the user list as it was read, and USR_LST is the list the client
                // edited. The three passes below compare the two.
                IWDBCollection qMaster = (IWDBCollection)recQUsrs.get_PropDat(WDBID.WDBID_QUSR_MST_LST);
                IWDBCollection qUsers = (IWDBCollection)recQUsrs.get_PropDat(WDBID.WDBID_QUSR_USR_LST);

                // SQL authentication is requested here with the service-account user and password,
                // since the last argument is false.
                odbcConn = new System.Data.Odbc.OdbcConnection(ServerConnString(sSQLSrv, sSQLDB, sSrvUser, sSrvPass, false));

                odbcConn.Open();

                // Deletes run first, then inserts of id-less users, then edits of users whose row
                // version changed. Inserted users carry negative ids, so the edit pass cannot
                // reach them.
                DeleteQDBUsers(odbcConn, qMaster, qUsers);
                AddQDBUsers(odbcConn, qMaster, qUsers);
                EditQDBUsers(odbcConn, qMaster, qUsers);

                odbcConn.Close();
                // Clearing the reference keeps the finally block from closing the connection a
                // second time on the success path.
                odbcConn = null;
            }
            catch (System.Data.Odbc.OdbcException odbcEx)
            {
                // ODBC failures are logged as warnings and reported as ErrDBOpen unless a more
                // specific code was already set. They are never rethrown.
                QH.m_log.LogMessage(LogType.logWARNING, "ODBC EXCEPTION!!");
                QH.m_log.LogMessage(LogType.logWARNING, "  Message:  " + odbcEx.Message);
                QH.m_log.LogMessage(LogType.logWARNING, "  Source:   " + odbcEx.Source);

                if (retVal == QRET.Success)
                    retVal = QRET.ErrDBOpen;
            }
            catch (System.Exception ex)
            {
                QH.m_log.LogMessage(LogType.logERROR, "EXCEPTION!!");
                QH.m_log.LogMessage(LogType.logERROR, "  Message:  " + ex.Message);
                QH.m_log.LogMessage(LogType.logERROR, "  Source:   " + ex.Source);

                // Other exceptions are rethrown when no code was set. With a code set, they end
                // here and the code is returned.
                if (retVal == QRET.Success)
                    throw;
            }
            finally
            {
                // Closes the connection when an exception left it open.
                if (odbcConn != null)
                    odbcConn.Close();

                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::WriteQDBUserList() = " + retVal.ToString());
            }

            return retVal;
        }//WriteQDBUserList()...

        /// <summary>
        /// Fills the caller's record with the servers and users read from the database using the
        /// service-account credentials. The record is reset first. After the read, TAR_LIST is
        /// pointed at the user-list reference.
        /// </summary>
        static public QRET ReadQDBUserList(QDBTyp dbTyp, String sSQLSrv, String sSQLDB, IWDBRec recQUsrs)
        {
            QRET retVal = QRET.Success;
            String sSrvUser = "";
            String sSrvPass = "";

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::ReadQDBUserList(" + dbTyp.ToString() + ", " + sSQLSrv + ", " + sSQLDB + ")");

                if (sSQLSrv == null || sSQLDB == null || recQUsrs == null || sSQLSrv.Length == 0 || sSQLDB.Length == 0)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException("Invalid Parameter");
                }

                //get service account credentials
                if (WDH.ReadSrvCred(ref sSrvUser, ref sSrvPass) != 0 || sSrvUser.Length == 0)
                {
                    retVal = QRET.ErrDBOpen;
                    throw new System.Exception("Unable to login to the Quarantine DB.");
                }

                // Retypes and empties the record so nothing from a previous load survives. Callers
                // must not hold on to sub-collections of the old contents.
                recQUsrs.SetType(WDBID.WDBID_QUSR_CFG_REC);
                recQUsrs.Clear();

                QUSR_READ qusrRead = new QUSR_READ();

                // SQL authentication with the service-account credentials is always used here.
                // ReadQDBServers is the variant that takes caller-supplied credentials.
                retVal = qusrRead.Init(dbTyp, sSQLSrv, sSQLDB, sSrvUser, sSrvPass, false);
                if (retVal != QRET.Success)
                    throw new System.Exception("FAILED: qusrRead.Init()");

                retVal = qusrRead.ReadServers(-1, recQUsrs);
                if (retVal != QRET.Success)
                    throw new System.Exception("FAILED: qusrRead.ReadServers()");

                // Runs after ReadServers, into the same record.
                retVal = qusrRead.ReadUsers(recQUsrs);
                if (retVal != QRET.Success)
                    throw new System.Exception("FAILED: qusrRead.ReadUsers()");

                qusrRead.Close();

                // Stores the value held under USR_LST_REF as the TAR_LIST property of the same
                // record.
                recQUsrs.set_PropDat(WDBID.WDBID_QUSR_TAR_LIST, recQUsrs.get_PropDat(WDBID.WDBID_QUSR_USR_LST_REF));

                if (QH.m_log.Enable)
                {
                    bool bDirty = (bool)recQUsrs.get_PropDat(WDBID.WDBID_DIRTY);
                }
            }
            catch (System.Exception ex)
            {
                // Only unexpected exceptions are logged as errors and rethrown. Coded failures
                // return quietly, with just the closing detail line in the finally block.
                if (retVal == QRET.Success)
                {
                    QH.m_log.LogMessage(LogType.logERROR, "EXCEPTION!!");
                    QH.m_log.LogMessage(LogType.logERROR, "  Message:  " + ex.Message);
                    QH.m_log.LogMessage(LogType.logERROR, "  Source:   " + ex.Source);

                    throw;
                }
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::ReadQDBUserList() = " + retVal.ToString());
            }

            return retVal;
        }//ReadQDBUserList()...

        /// <summary>
        /// Like ReadQDBUserList but loads only the server list. It takes the database credentials
        /// and the integrated-security choice from the caller instead of the stored service
        /// account.
        /// </summary>
        static public QRET ReadQDBServers(QDBTyp dbTyp, String sSQLSrv, String sSQLDB, String sSrvUser, String sSrvPass, bool bWinAuth, IWDBRec recQUsrs)
        {
            QRET retVal = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::ReadQDBServers(" + dbTyp.ToString() + ", " + sSQLSrv + ", " + sSQLDB + ")");

                if (sSQLSrv == null || sSQLDB == null || recQUsrs == null || sSQLSrv.Length == 0 || sSQLDB.Length == 0)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException("Invalid Parameter");
                }

                // The record is retyped and cleared here too, so any users loaded earlier are
                // dropped.
                recQUsrs.SetType(WDBID.WDBID_QUSR_CFG_REC);
                recQUsrs.Clear();

                QUSR_READ qusrRead = new QUSR_READ();

                retVal = qusrRead.Init(dbTyp, sSQLSrv, sSQLDB, sSrvUser, sSrvPass, bWinAuth);
                if (retVal != QRET.Success)
                    throw new System.Exception("FAILED: qusrRead.Init()");

                retVal = qusrRead.ReadServers(-1, recQUsrs);
                if (retVal != QRET.Success)
                    throw new System.Exception("FAILED: qusrRead.ReadServers()");

                qusrRead.Close();
            }
            catch (System.Exception ex)
            {
                if (retVal == QRET.Success)
                {
                    QH.m_log.LogMessage(LogType.logERROR, "EXCEPTION!!");
                    QH.m_log.LogMessage(LogType.logERROR, "  Message:  " + ex.Message);
                    QH.m_log.LogMessage(LogType.logERROR, "  Source:   " + ex.Source);

                    throw;
                }
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::ReadQDBServers() = " + retVal.ToString());
            }

            return retVal;
        }//ReadQDBServers()...

        /// <summary>
        /// Removes from the user's email list every entry whose DN equals sADDN, ignoring case.
        /// Explicit entries carry an empty DN, so they stay unless sADDN is empty.
        /// </summary>
        static private void removeObjEmls(IWDBRec user, String sADDN)
        {
            IWDBCollection adEmls = (IWDBCollection)user.get_PropDat(WDBID.WDBID_QEML_ADDR_LST);

            // Walks from the end so that removing index i - 1 shifts only entries already checked.
            // With 3 entries it visits indices 2, 1, 0, and no entry is skipped after a removal.
            for (int i = adEmls.Count; i > 0; i--)
            {
                if (String.Compare((String)((IWDBRec)adEmls[i - 1]).get_PropDat(WDBID.WDBID_QEML_ADDR_DN), sADDN, true) == 0)
                    adEmls.Remove(i - 1);
            }
        }//removeObjEmls()...

        /// <summary>
        /// Replaces the user's copies of one directory object's addresses. It first drops every
        /// email entry tagged with the object's DN, then re-adds each address from the object
        /// through AddUserEml with that DN. It stops at the first non-Success code.
        /// </summary>
        static private QRET refreshObjEmls(IWDBRec user, IWDBRec adObj)
        {
            QRET retVal = QRET.Success;

            String sADDN = (String)adObj.get_PropDat(WDBID.WDBID_QUSR_OBJ_DN);
            IWDBCollection objEmls = (IWDBCollection)adObj.get_PropDat(WDBID.WDBID_QEML_ADDR_LST);

            // Dropping first means addresses that left the directory object also leave the user.
            // The re-add then applies the merge rules of AddUserEml.
            removeObjEmls(user, sADDN);

            foreach (IWDBRec em in objEmls)
            {
                retVal = AddUserEml(user, sADDN, (String)em.get_PropDat(WDBID.WDBID_QEML_ADDR_SMTP));

                if (retVal != QRET.Success)
                    break;
            }

            return retVal;
        }//refreshObjEmls()...

        /// <summary>
        /// Adds or updates one email entry on a user. An empty or null sADDN makes an explicit
        /// address; a non-empty DN makes a read-only copy tied to that object. Addresses are
        /// matched case-insensitively, so each SMTP string occurs at most once through this path.
        /// </summary>
        static private QRET AddUserEml(IWDBRec user, String sADDN, String sEmail)
        {
            QRET retVal = QRET.Success;
            bool bReadOnly = false;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::AddUserEml(" + sEmail + ")");

                if (user == null || sEmail == null)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException();
                }

                if ((int)user.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_USR_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User Record Expected.");
                }

                if (sEmail.Length == 0)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("Email string cannot be empty.");
                }

                // A null DN is treated as an explicit address from here on. The public overload
                // relies on this.
                if (sADDN == null)
                    sADDN = "";

                QH.m_log.LogMessage(LogType.logDETAIL, "ADDING Email: " + sEmail);
                
                //IWDBCollection -firsts see if we can re-use a recored collection item w/o adding a new record...
                IWDBCollection adEmls = (IWDBCollection)user.get_PropDat(WDBID.WDBID_QEML_ADDR_LST);
                IWDBRec adEmail = null;
                int iEmlCnt = adEmls.Count;
                int i = 0;

                // Linear search for the first entry with the same SMTP string, ignoring case. On a
                // match, the break leaves i below iEmlCnt and adEmail pointing at that entry.
                for (; i < iEmlCnt; i ++)
                {
                    adEmail = (IWDBRec)adEmls[i];

                    if (String.Compare((String)adEmail.get_PropDat(WDBID.WDBID_QEML_ADDR_SMTP), sEmail, true) == 0)
                        break;
                }

                if (i < iEmlCnt)
                {
                    // found existing email record...
                    bReadOnly = (bool)adEmail.get_PropDat(WDBID.WDBID_QEML_OBJ_RO);

                    // Merge rules: an explicit add always overwrites, turning a read-only copy
                    // into an explicit entry. An object add overwrites only another read-only
                    // copy, so the DN moves to the latest object. An object add on an explicit
                    // entry is skipped, and the explicit address wins.
                    if (sADDN.Length == 0 || bReadOnly)
                    {
                        // Clear wipes the entry's existing properties before SMTP, the read-only
                        // flag and the DN are written back.
                        adEmail.Clear();
                        adEmail.set_PropDat(WDBID.WDBID_QEML_ADDR_SMTP, sEmail);
                        adEmail.set_PropDat(WDBID.WDBID_QEML_OBJ_RO, sADDN.Length > 0);
                        adEmail.set_PropDat(WDBID.WDBID_QEML_ADDR_DN, sADDN);
                    }
                    else
                    {
                        QH.m_log.LogMessage(LogType.logDETAIL, "Skipping. Explicitly set Email address already present.");
                    }
                }
                else
                {
                    //need to create new email record...
                    adEmail = new WDBRecClass();

                    // New entries get the same three properties as a rewritten one. The read-only
                    // flag is true exactly when a DN was given.
                    adEmail.SetType(WDBID.WDBID_QEML_REC);
                    adEmail.set_PropDat(WDBID.WDBID_QEML_ADDR_SMTP, sEmail);
                    adEmail.set_PropDat(WDBID.WDBID_QEML_OBJ_RO, sADDN.Length > 0);
                    adEmail.set_PropDat(WDBID.WDBID_QEML_ADDR_DN, sADDN);

                    adEmls.Add(adEmail);
                }
            }
            catch (System.Exception) 
            {
                if (retVal == QRET.Success)
                    throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::AddUserEml() = " + retVal.ToString());
            }

            return retVal;
        }//AddUserEml()...

        static public QRET AddUserEml(IWDBRec user, String sEmail)
        {
            // Explicit form: the null DN becomes "" inside, so the entry is not read-only and is
            // not tied to any object.
            return AddUserEml(user, null, sEmail);
        }//AddUserEml()...

        /// <summary>
        /// Attaches a directory object record to a user, matched by DN ignoring case. An existing
        /// entry is replaced only when its row version differs. The user's email entries for that
        /// DN are then rebuilt from the object's address list.
        /// </summary>
        static public QRET AddUserADObj(IWDBRec user, IWDBRec adObj)
        {
            QRET retVal = QRET.Success;
            String ADDN = null;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::AddUserADObj()");

                if (user == null || adObj == null)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException();
                }

                if ((int)user.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_USR_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User Record Expected.");
                }

                if ((int)adObj.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_OBJ_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("AD Object Record Expected.");
                }

                ADDN = (String)adObj.get_PropDat(WDBID.WDBID_QUSR_OBJ_DN);
                // An empty DN is refused, because DN matching and removeObjEmls would then treat
                // explicit addresses (DN "") as belonging to the object.
                if (ADDN.Length == 0)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("DN string cannot be empty.");
                }

                QH.m_log.LogMessage(LogType.logDETAIL, "ADDING AD Object: " + ADDN);

                IWDBCollection adObjs = (IWDBCollection)user.get_PropDat(WDBID.WDBID_QUSR_OBJ_LST);
                IWDBRec matchObj = null;
                int iSrvCnt = adObjs.Count;
                int i = 0;

                for (; i < iSrvCnt; i++)
                {
                    matchObj = (IWDBRec)adObjs[i];

                    if (String.Compare((String)matchObj.get_PropDat(WDBID.WDBID_QUSR_OBJ_DN), ADDN, true) == 0)
                        break;
                }

                if (i < iSrvCnt)
                {
                    String matchHash = (String)matchObj.get_PropDat(WDBID.WDBID_QEML_ROW_VER);
                    String curSrvrHash = (String)adObj.get_PropDat(WDBID.WDBID_QEML_ROW_VER);

                    // When the versions differ, the old entry is removed and the new one appended,
                    // so the object moves to the end of the list. Equal versions keep the existing
                    // record in place.
                    if (String.Compare(matchHash, curSrvrHash, true) != 0)
                    {
                        adObjs.Remove(i);
                        adObjs.Add(adObj);
                    }
                    else
                    {
                        QH.m_log.LogMessage(LogType.logDETAIL, "Skipping. Identical AD Object already present");
                    }
                }
                else
                {
                    adObjs.Add(adObj);
                }

                // Runs even when an identical object was skipped, so the user's addresses for this
                // DN are resynchronised from the passed record either way.
                retVal = refreshObjEmls(user, adObj);
                if (retVal != QRET.Success)
                    throw new System.Exception();
            }
            catch (System.Exception )
            {
                if (retVal == QRET.Success)
                    throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::AddUserADObj() = " + retVal.ToString());
            }

            return retVal;
        }//AddUserADObj()...

        /// <summary>
        /// Grants a user a server by queue name. The server must exist in the configuration's
        /// server list, or InvalidData is returned. The configuration's server record is then added
        /// to the user's list, replacing an entry of the same name whose row version differs.
        /// </summary>
        static public QRET AddUserSrv(IWDBRec recQUsrs, IWDBRec user, String sSrvQName)
        {
            QRET retVal = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::AddUserSrv()");

                if (recQUsrs == null || user == null || sSrvQName == null)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException();
                }

                if ((int)recQUsrs.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_CFG_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User List Record Expected.");
                }

                if ((int)user.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_USR_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User Record Expected.");
                }

                if (sSrvQName.Length == 0)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("Server name cannot be empty.");
                }

                //look up the specified server...
                IWDBCollection qSrvrs = (IWDBCollection)recQUsrs.get_PropDat(WDBID.WDBID_QUSR_SRV_LST);
                IWDBRec qSrvr = null;
                int iSrvCnt = qSrvrs.Count;
                int i = 0;

                for (; i < iSrvCnt; i++)
                {
                    qSrvr = (IWDBRec)qSrvrs[i];

                    if (String.Compare((String)qSrvr.get_PropDat(WDBID.WDBID_QUSR_SRV_QNAME), sSrvQName, true) == 0)
                        break;
                }

                // The loop ran to the end without a case-insensitive name match.
                if (i == iSrvCnt)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("Server not found!");
                }

                QH.m_log.LogMessage(LogType.logDETAIL, "ADDING Server: " + sSrvQName);

                //lookup the server from the user...
                IWDBCollection userSrvs = (IWDBCollection)user.get_PropDat(WDBID.WDBID_QUSR_SRV_LST);
                IWDBRec userSrv = null;
                iSrvCnt = userSrvs.Count;
                i = 0;

                for (; i < iSrvCnt; i++)
                {
                    userSrv = (IWDBRec)userSrvs[i];

                    if (String.Compare((String)userSrv.get_PropDat(WDBID.WDBID_QUSR_SRV_QNAME), sSrvQName, true) == 0)
                        break;
                }

                // An existing user entry with the same name is replaced by the configuration's
                // record (moving it to the end) only when the row versions differ. Otherwise the
                // list is left unchanged.
                if (i < iSrvCnt)
                {
                    String currSrvHash = (String)userSrv.get_PropDat(WDBID.WDBID_QEML_ROW_VER);
                    String curSrvrHash = (String)qSrvr.get_PropDat(WDBID.WDBID_QEML_ROW_VER);

                    if (String.Compare(currSrvHash, curSrvrHash, true) != 0)
                    {
                        userSrvs.Remove(i);
                        userSrvs.Add(qSrvr);
                    }
                    else
                    {
                        QH.m_log.LogMessage(LogType.logDETAIL, "Skipping. Identical server already present");
                    }
                }
                else
                {
                    userSrvs.Add(qSrvr);
                }
            }
            catch (System.Exception)
            {
                if (retVal == QRET.Success)
                    throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::AddUserSrv() = " + retVal.ToString());
            }

            return retVal;
        }//AddUserSrv()...

        /// <summary>
        /// Removes the first email entry whose SMTP string matches, ignoring case. Read-only
        /// entries copied from a directory object are kept; they go away through RemoveUserADObj or
        /// a refresh. A missing address is logged and still returns Success.
        /// </summary>
        static public QRET RemoveUserEml(IWDBRec user, String sEmail)
        {
            QRET retVal = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::RemoveUserEml(" + sEmail + ")");

                if (user == null || sEmail == null)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException();
                }

                if ((int)user.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_USR_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User Record Expected.");
                }

                if (sEmail.Length == 0)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("Email string cannot be empty.");
                }

                QH.m_log.LogMessage(LogType.logDETAIL, "REMOVING Email: " + sEmail);

                IWDBCollection adEmls = (IWDBCollection)user.get_PropDat(WDBID.WDBID_QEML_ADDR_LST);
                IWDBRec adEmail = null;
                int iEmlCnt = adEmls.Count;
                int i = 0;

                for (; i < iEmlCnt; i++)
                {
                    adEmail = (IWDBRec)adEmls[i];

                    if (String.Compare((String)adEmail.get_PropDat(WDBID.WDBID_QEML_ADDR_SMTP), sEmail, true) == 0)
                        break;
                }

                if (i < iEmlCnt)
                {
                    // Read-only copies would come back on the next refresh of their object, so
                    // only explicit entries can be removed here.
                    if (!(bool)adEmail.get_PropDat(WDBID.WDBID_QEML_OBJ_RO))
                    {
                        adEmls.Remove(i);
                    }
                    else
                    {
                        QH.m_log.LogMessage(LogType.logDETAIL, "Skipping. Read Only");
                    }
                }
                else
                {
                    QH.m_log.LogMessage(LogType.logDETAIL, "Skipping. NOT Found");
                }
            }
            catch (System.Exception)
            {
                if (retVal == QRET.Success)
                    throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::RemoveUserEml() = " + retVal.ToString());
            }

            return retVal;
        }//RemoveUserEml()...

        /// <summary>
        /// Removes the first directory object with the given DN from the user. If one was found,
        /// every email entry tagged with that DN is removed as well. The object is matched
        /// case-insensitively, and a missing DN returns Success after a log line.
        /// </summary>
        static public QRET RemoveUserADObj(IWDBRec user, String sAD_DN)
        {
            QRET retVal = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::RemoveUserObj(" + sAD_DN + ")");

                if (user == null || sAD_DN == null)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException();
                }

                if ((int)user.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_USR_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User Record Expected.");
                }

                // The non-empty rule also protects explicit addresses, whose DN is "".
                // removeObjEmls below would otherwise match them.
                if (sAD_DN.Length == 0)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("AD DN string cannot be empty.");
                }

                QH.m_log.LogMessage(LogType.logDETAIL, "REMOVING AD Object: " + sAD_DN);

                //look up the specified ad object...
                IWDBCollection adObjs = (IWDBCollection)user.get_PropDat(WDBID.WDBID_QUSR_OBJ_LST);
                int iSrvCnt = adObjs.Count;
                int i = 0;

                for (; i < iSrvCnt; i++)
                {
                    if (String.Compare((String)((IWDBRec)adObjs[i]).get_PropDat(WDBID.WDBID_QUSR_OBJ_DN), sAD_DN, true) == 0)
                    {
                        adObjs.Remove(i);
                        break;
                    }
                }

                // A match breaks out early with i below iSrvCnt. Running off the end leaves i
                // equal to iSrvCnt.
                if (i < iSrvCnt)
                {
                    removeObjEmls(user, sAD_DN);
                }
                else
                {
                    QH.m_log.LogMessage(LogType.logDETAIL, "Skipping. NOT Found");
                }
            }
            catch (System.Exception)
            {
                if (retVal == QRET.Success)
                    throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::RemoveUserObj() = " + retVal.ToString());
            }

            return retVal;
        }//RemoveUserADObj()...

        /// <summary>
        /// Removes the first server in the user's list whose queue name matches, ignoring case. A
        /// name that is not present only logs and returns Success.
        /// </summary>
        static public QRET RemoveUserSrv(IWDBRec user, String sSrvQName)
        {
            QRET retVal = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::RemoveUserSrv(" + sSrvQName + ")");

                if (user == null || sSrvQName == null)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException();
                }

                if ((int)user.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_USR_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User Record Expected.");
                }

                if (sSrvQName.Length == 0)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("Server name string cannot be empty.");
                }

                QH.m_log.LogMessage(LogType.logDETAIL, "REMOVING Server: " + sSrvQName);

                //look up the specified server...
                IWDBCollection userSrvs = (IWDBCollection)user.get_PropDat(WDBID.WDBID_QUSR_SRV_LST);
                int iSrvCnt = userSrvs.Count;
                int i = 0;

                for (; i < iSrvCnt; i++)
                {
                    if (String.Compare((String)((IWDBRec)userSrvs[i]).get_PropDat(WDBID.WDBID_QUSR_SRV_QNAME), sSrvQName, true) == 0)
                    {
                        userSrvs.Remove(i);
                        break;
                    }
                }

                if (i == iSrvCnt)
                {
                    QH.m_log.LogMessage(LogType.logDETAIL, "Skipping. NOT Found");
                }
            }
            catch (System.Exception)
            {
                if (retVal == QRET.Success)
                    throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::RemoveUserSrv() = " + retVal.ToString());
            }

            return retVal;
        }//RemoveUserSrv()...

        /// <summary>
        /// Removes a directory object from the user but keeps its addresses. Each email entry
        /// tagged with the DN becomes an explicit entry (not read-only, empty DN), so
        /// AddQDBUserSubRecs will write it as a user address on the next save.
        /// </summary>
        static public QRET DetachUserADObj(IWDBRec user, String sAD_DN)
        {
            QRET retVal = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::DetachUserADObj(" + sAD_DN + ")");

                if (user == null || sAD_DN == null)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException();
                }

                if ((int)user.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_USR_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User Record Expected.");
                }

                if (sAD_DN.Length == 0)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("AD DN string cannot be empty.");
                }

                QH.m_log.LogMessage(LogType.logDETAIL, "DETACHING AD Object: " + sAD_DN);

                //look up the specified ad object...
                IWDBCollection adObjs = (IWDBCollection)user.get_PropDat(WDBID.WDBID_QUSR_OBJ_LST);
                int iSrvCnt = adObjs.Count;
                int i = 0;

                for (; i < iSrvCnt; i++)
                {
                    if (String.Compare((String)((IWDBRec)adObjs[i]).get_PropDat(WDBID.WDBID_QUSR_OBJ_DN), sAD_DN, true) == 0)
                    {
                        adObjs.Remove(i);
                        break;
                    }
                }

                // adObjs is reused here to hold the user's email list. Every entry with the DN is
                // converted, not only the first.
                if (i < iSrvCnt)
                {
                    //have to edit the objs in collection so client can know to send edits next time...
                    adObjs = (IWDBCollection)user.get_PropDat(WDBID.WDBID_QEML_ADDR_LST);
                    IWDBRec adObj = null;
                    iSrvCnt = adObjs.Count;
                    i = 0;

                    for (; i < iSrvCnt; i++)
                    {
                        adObj = (IWDBRec)adObjs[i];

                        if (String.Compare((String)adObj.get_PropDat(WDBID.WDBID_QEML_ADDR_DN), sAD_DN, true) == 0)
                        {
                            adObj.set_PropDat(WDBID.WDBID_QEML_OBJ_RO, false);
                            adObj.set_PropDat(WDBID.WDBID_QEML_ADDR_DN, "");
                        }
                    }
                }
                else
                {
                    QH.m_log.LogMessage(LogType.logDETAIL, "Skipping. NOT Found");
                }
            }
            catch (System.Exception)
            {
                if (retVal == QRET.Success)
                    throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::DetachUserADObj() = " + retVal.ToString());
            }

            return retVal;
        }//DetachUserADObj()...

        /// <summary>
        /// Sets one property on a user record. Changes to the id, dirty flag and name are ignored
        /// silently. A password must be a non-empty string, and it also sets the dirty flag. Every
        /// accepted change stamps a new row version, so EditQDBUsers will rewrite the user.
        /// Failures throw instead of returning a code.
        /// </summary>
        static public void SetUserProp(IWDBRec user, WDBID propId, Object value)
        {
            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::SetUserProp(" + propId.ToString() + ")");

                // A null value is refused for every property, including the ignored ones.
                if (user == null || value == null)
                    throw new System.ArgumentNullException();

                //ignore attempted changes to these properties...
                if (propId == WDBID.WDBID_QUSR_USR_ID ||
                    propId == WDBID.WDBID_QUSR_USR_DIRTY ||
                    propId == WDBID.WDBID_QUSR_USR_NAME)
                { }
                else if (propId == WDBID.WDBID_QUSR_USR_PASSWD)
                {
                    // The type check is exact, so only a String passes.
                    if (value.GetType() != typeof(String))
                        throw new System.ArgumentException("String Value expected.");

                    if (((String)value).Length == 0)
                        throw new System.ArgumentException("String Value cannot be empty.");

                    user.set_PropDat(propId, value);
                    // Marks the user dirty. Only a password change does this in this method.
                    user.set_PropDat(WDBID.WDBID_QUSR_USR_DIRTY, true);
                    user.set_PropDat(WDBID.WDBID_QUSR_ROW_VER, Guid.NewGuid().ToString());
                }
                else // pass all other property changes through..
                {
                    // A changed user gets a new row version, which EditQDBUsers compares with the
                    // version read.
                    user.set_PropDat(propId, value);
                    user.set_PropDat(WDBID.WDBID_QUSR_ROW_VER, Guid.NewGuid().ToString());
                }
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::SetUserProp()");
            }
        }//SetUserProp()...

        /// <summary>
        /// Builds a new, unsaved user record: id -1 (so AddQDBUsers inserts it), dirty, user
        /// rights, enabled, and the server-access flag set. The record is not added to any list;
        /// SaveUser does that. Null or empty name or password throws.
        /// </summary>
        static public IWDBRec CreateUser(String sName, String sPass)
        {
            IWDBRec retVal = null;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::CreateUser(" + sName + ")");

                if (sName == null || sPass == null)
                    throw new System.ArgumentNullException();

                if (sName.Length == 0 || sPass.Length == 0)
                    throw new System.ArgumentException("Empty Name/Password not allowed.");

                retVal = new WDBRecClass();

                retVal.SetType(WDBID.WDBID_QUSR_USR_REC);
                // The id of -1 is what AddQDBUsers tests for, together with a non-empty password,
                // when it picks users to insert.
                retVal.set_PropDat(WDBID.WDBID_QUSR_USR_ID, -1);
                retVal.set_PropDat(WDBID.WDBID_QUSR_USR_NAME, sName);
                retVal.set_PropDat(WDBID.WDBID_QUSR_USR_PASSWD, sPass);
                retVal.set_PropDat(WDBID.WDBID_QUSR_USR_DIRTY, true);
                retVal.set_PropDat(WDBID.WDBID_QUSR_USR_ACC, (int)QDBRight.QDB_RIGHTS_USER);
                retVal.set_PropDat(WDBID.WDBID_QUSR_USR_EN, true);
                // With this flag true, AddQDBUserSubRecs writes no per-server rows for the user.
                retVal.set_PropDat(WDBID.WDBID_QUSR_SRV_ACC, true);
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::CreateUser()");
            }

            return retVal;
        }//CreateUser()...

        /// <summary>
        /// Finds a user in the configuration's user list by name, ignoring case, and returns that
        /// record or null. Coded failures (InvalidParam, InvalidData) are swallowed and also give
        /// null, so callers cannot tell a bad argument from a missing user.
        /// </summary>
        static public IWDBRec GetUser(IWDBRec recQUsrs, String sName)
        {
            QRET retVal = QRET.Success;
            IWDBRec retRec = null;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::GetUser(" + sName + ")");

                if (recQUsrs == null || sName == null)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException();
                }

                if ((int)recQUsrs.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_CFG_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User Config Record Expected.");
                }

                if (sName.Length == 0)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User name string cannot be empty.");
                }

                //look up the specified user...
                IWDBCollection adUsers = (IWDBCollection)recQUsrs.get_PropDat(WDBID.WDBID_QUSR_USR_LST);
                IWDBRec adUsr = null;
                int iUsrCnt = adUsers.Count;
                int i = 0;

                for (; i < iUsrCnt; i++)
                {
                    adUsr = (IWDBRec)adUsers[i];

                    if (String.Compare((String)adUsr.get_PropDat(WDBID.WDBID_QUSR_USR_NAME), sName, true) == 0)
                    {
                        retRec = adUsr;
                        break;
                    }
                }

                // i reaches iUsrCnt only when no name matched, and then retRec is still null.
                if (i == iUsrCnt)
                {
                    QH.m_log.LogMessage(LogType.logDETAIL, "Skipping. NOT Found");
                }
            }
            catch (System.Exception)
            {
                if (retVal == QRET.Success)
                    throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::GetUser() = " + retVal.ToString());
            }

            return retRec;
        }//GetUser()...

        /// <summary>
        /// Puts a user into the configuration's user list, matched by name ignoring case. A new
        /// name is appended. An existing one is replaced (and moved to the end) only when its row
        /// version differs from the given record's; otherwise the list is left as is.
        /// </summary>
        static public QRET SaveUser(IWDBRec recQUsrs, IWDBRec user)
        {
            QRET retVal = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::SaveUser()");

                if (recQUsrs == null || user == null)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException();
                }

                if ((int)recQUsrs.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_CFG_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User List Record Expected.");
                }

                if ((int)user.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_USR_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User Record Expected.");
                }

                String addUsrName = (String)user.get_PropDat(WDBID.WDBID_QUSR_USR_NAME);

                QH.m_log.LogMessage(LogType.logDETAIL, "ADDING User: " + addUsrName);

                IWDBCollection adUsers = (IWDBCollection)recQUsrs.get_PropDat(WDBID.WDBID_QUSR_USR_LST);
                IWDBRec matchUsr = null;
                int iUsrCnt = adUsers.Count;
                int i = 0;

                for (; i < iUsrCnt; i++)
                {
                    matchUsr = (IWDBRec)adUsers[i];

                    if (String.Compare((String)matchUsr.get_PropDat(WDBID.WDBID_QUSR_USR_NAME), addUsrName, true) == 0)
                        break;
                }

                // A name match breaks out with i below iUsrCnt, and matchUsr then holds the stored
                // record.
                if (i < iUsrCnt)
                {
                    String matchHash = (String)matchUsr.get_PropDat(WDBID.WDBID_QEML_ROW_VER);
                    String curSrvrHash = (String)user.get_PropDat(WDBID.WDBID_QEML_ROW_VER);

                    if (String.Compare(matchHash, curSrvrHash, true) != 0)
                    {
                        adUsers.Remove(i);
                        adUsers.Add(user);
                    }
                    else
                    {
                        QH.m_log.LogMessage(LogType.logDETAIL, "Skipping. Identical user already present");
                    }
                }
                else
                {
                    adUsers.Add(user);
                }
            }
            catch (System.Exception )
            {
                if (retVal == QRET.Success)
                    throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::SaveUser() = " + retVal.ToString());
            }

            return retVal;
        }//SaveUser()...

        /// <summary>
        /// Removes the first user whose name matches, ignoring case, from the edited user list. On
        /// the next WriteQDBUserList, a user still present in MST_LST with an id other than -1 is
        /// then deleted from the database by DeleteQDBUsers.
        /// </summary>
        static public QRET RemoveUser(IWDBRec recQUsrs, String sName)
        {
            QRET retVal = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::RemoveUser(" + sName + ")");

                if (recQUsrs == null || sName == null)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException();
                }

                if ((int)recQUsrs.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_CFG_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User Record Expected.");
                }

                if (sName.Length == 0)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User name string cannot be empty.");
                }

                QH.m_log.LogMessage(LogType.logDETAIL, "REMOVING User: " + sName);

                IWDBCollection adUsers = (IWDBCollection)recQUsrs.get_PropDat(WDBID.WDBID_QUSR_USR_LST);
                int iUsrCnt = adUsers.Count;
                int i = 0;

                for (; i < iUsrCnt; i++)
                {
                    if (String.Compare((String)((IWDBRec)adUsers[i]).get_PropDat(WDBID.WDBID_QUSR_USR_NAME), sName, true) == 0)
                    {
                        adUsers.Remove(i);
                        break;
                    }
                }

                if (i == iUsrCnt)
                {
                    QH.m_log.LogMessage(LogType.logDETAIL, "Skipping. NOT Found");
                }
            }
            catch (System.Exception )
            {
                if (retVal == QRET.Success)
                    throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::RemoveUser() = " + retVal.ToString());
            }

            return retVal;
        }//RemoveUser()...

        /// <summary>
        /// Re-reads one directory object over LDAP using its DN. It sets the display name, rebuilds
        /// the object's address list, and stores the object's usnChanged value as two integers. The
        /// not-found code is returned as ErrObjNotFound, and other directory errors are rethrown.
        /// </summary>
        static private QRET RefreshADObj(IWDBRec adObj)
        {
            QRET retVal = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::RefreshADObj()");

                if (adObj == null)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException();
                }

                if ((int)adObj.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_OBJ_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("AD Object Record Expected.");
                }

                String sADDN = (String)adObj.get_PropDat(WDBID.WDBID_QUSR_OBJ_DN);
                DirectoryEntry ADObj = new DirectoryEntry(String.Concat("LDAP://", sADDN));

                String sDispName = (String)ADObj.Properties["displayName"].Value;

                // Display name fallback: displayName, then name, then cn. The first non-empty one
                // is stored. If all three are empty, the previous display name is left unchanged.
                if (sDispName != null && sDispName.Length > 0)
                {
                    adObj.set_PropDat(WDBID.WDBID_QUSR_OBJ_DISPNAME, sDispName);
                }
                else
                {
                    sDispName = (String)ADObj.Properties["name"].Value;

                    if (sDispName != null && sDispName.Length > 0)
                    {
                        adObj.set_PropDat(WDBID.WDBID_QUSR_OBJ_DISPNAME, sDispName);
                    }
                    else
                    {
                        sDispName = (String)ADObj.Properties["cn"].Value;

                        if (sDispName != null && sDispName.Length > 0)
                            adObj.set_PropDat(WDBID.WDBID_QUSR_OBJ_DISPNAME, sDispName);
                    }
                }

                IWDBCollection objAddr = (IWDBCollection)adObj.get_PropDat(WDBID.WDBID_QEML_ADDR_LST);

                // Empties the object's address list from the end, so each Remove(i - 1) takes the
                // current last item.
                for (int i = objAddr.Count; i > 0; i--)
                    objAddr.Remove(i - 1);

                // Template for the address entries: read-only, object id -1, tagged with this DN.
                // Only the SMTP string is filled in per address.
                WDBRecClass rec = new WDBRecClass();

                rec.SetType(WDBID.WDBID_QEML_REC);
                rec.set_PropDat(WDBID.WDBID_QEML_OBJ_ID, -1);
                rec.set_PropDat(WDBID.WDBID_QEML_OBJ_RO, true);
                rec.set_PropDat(WDBID.WDBID_QEML_ADDR_DN, sADDN);

                //repopulate addresses into the collection...
                PropertyValueCollection proxyAddrs = ADObj.Properties["proxyAddresses"];

                if (proxyAddrs != null)
                {
                    foreach (Object s in proxyAddrs)
                    {
                        String S = ((String)s).Trim();

                        // Only proxy addresses with an "smtp:" prefix, in any case, are kept. The
                        // prefix is cut and the rest trimmed, so " SMTP:a@b " gives "a@b". Entries
                        // with other prefixes are ignored.
                        if (S.StartsWith("smtp:", StringComparison.InvariantCultureIgnoreCase))
                        {
                            rec.set_PropDat(WDBID.WDBID_QEML_ADDR_SMTP, S.Substring("smtp:".Length).Trim());
                            objAddr.Add(rec);
                        }
                    }
                }

                // The mail attribute is used only when no smtp proxy address was found.
                if (objAddr.Count == 0)
                {
                    String sMail = (String)ADObj.Properties["mail"].Value;

                    if (sMail != null && sMail.Length > 0)
                    {
                        rec.set_PropDat(WDBID.WDBID_QEML_ADDR_SMTP, sMail);
                        objAddr.Add(rec);
                    }
                }

                int usnDw = 0;
                int usnSdw = 0;

                // usnChanged is split into two integers by HrReadADLargeInt. The results are
                // stored in the USN_DW and USN_SDW properties.
                NativeMethods.HrReadADLargeInt(ADObj.Properties["usnChanged"].Value, out usnDw, out usnSdw);

                adObj.set_PropDat(WDBID.WDBID_QUSR_OBJ_USN_DW, usnDw);
                adObj.set_PropDat(WDBID.WDBID_QUSR_OBJ_USN_SDW, usnSdw);
            }
            catch (System.DirectoryServices.DirectoryServicesCOMException com)
            {
                // Only this one error code maps to ErrObjNotFound. Any other directory error
                // propagates to the caller.
                if (com.ErrorCode == -2147016656)
                    retVal = QRET.ErrObjNotFound; //object not found...
                else
                    throw;
            }
            catch (System.Exception )
            {
                if (retVal == QRET.Success)
                    throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::RefreshADObj() = " + retVal.ToString());
            }

            return retVal;
        }//RefreshADObj()...

        /// <summary>
        /// Refreshes every directory object attached to a user from the directory, then rebuilds
        /// the user's email copies for it. An object that no longer exists is tolerated, and the
        /// user's existing addresses for it are kept. Any other failure code stops the loop and is
        /// returned.
        /// </summary>
        static public QRET RefreshUsrObj(IWDBRec user)
        {
            QRET retVal = QRET.Success;
            QRET tmpVal = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::RefreshUsrObj()");

                if (user == null)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException();
                }

                if ((int)user.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_USR_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User Record Expected.");
                }

                //iterate over all ad objects...
                foreach (IWDBRec adObj in (IWDBCollection)user.get_PropDat(WDBID.WDBID_QUSR_OBJ_LST))
                {
                    tmpVal = RefreshADObj(adObj);

                    // ErrObjNotFound is not treated as a failure here, so retVal stays Success and
                    // the loop continues.
                    switch (tmpVal)
                    {
                        case QRET.Success:
                        case QRET.ErrObjNotFound:
                            break;

                        default:
                            retVal = tmpVal;
                            break;
                    }

                    if (retVal != QRET.Success)
                        break;

                    // Skipping the email rebuild for a missing object keeps its last known
                    // addresses on the user instead of removing them.
                    if (tmpVal != QRET.ErrObjNotFound)
                        refreshObjEmls(user, adObj);
                }
            }
            catch (System.Exception)
            {
                if (retVal == QRET.Success)
                    throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::RefreshUsrObj() = " + retVal.ToString());
            }

            return retVal;
        }//RefreshUsrObj()...

        /// <summary>
        /// Runs RefreshUsrObj for every user in the configuration's user list, stopping at the
        /// first user that returns a non-Success code. Users after that one are not refreshed.
        /// </summary>
        static public QRET RefreshAllObj(IWDBRec recQUsrs)
        {
            QRET retVal = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::RefreshAllObj()");

                if (recQUsrs == null)
                {
                    retVal = QRET.InvalidParam;
                    throw new System.ArgumentNullException();
                }

                if ((int)recQUsrs.get_PropDat(WDBID.WDBID_T) != (int)WDBID.WDBID_QUSR_CFG_REC)
                {
                    retVal = QRET.InvalidData;
                    throw new System.Exception("User Config Record Expected.");
                }

                //iterate over all users...
                foreach (Object o in (IWDBCollection)recQUsrs.get_PropDat(WDBID.WDBID_QUSR_USR_LST))
                {
                    retVal = RefreshUsrObj((IWDBRec)o);

                    if (retVal != QRET.Success)
                        break;
                }
            }
            catch (System.Exception)
            {
                if (retVal == QRET.Success)
                    throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::RefreshAllObj() = " + retVal.ToString());
            }

            return retVal;
        }//RefreshAllObj()...

        /// <summary>
        /// Shows the native user picker and, on success, rebuilds adObj as a directory object
        /// record for the chosen DN, filled by RefreshADObj. A cancelled picker gives ErrUsrCancel,
        /// another nonzero result gives ErrPicker, and adObj is left untouched in both cases.
        /// </summary>
        static public QRET UserObjPicker(UInt64 hWnd, IWDBRec adObj)
        {
            QRET retVal = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Begin QUSRCFG::UserObjPicker()");

                String sRetDN;
                uint hr = NativeMethods.HrUserIDPicker(hWnd, out sRetDN);

                // The code comment marks this value as a cancel, which is kept apart from other
                // picker failures.
                if (hr == 0x800704C7) // user cancelled...
                {
                    retVal = QRET.ErrUsrCancel;
                    throw new System.Exception("User Cancelled");
                }
                else if (hr != 0)
                {
                    retVal = QRET.ErrPicker;
                    throw new System.Exception("HrUserIDPicker failed");
                }

                // Clearing and retyping before setting the DN discards any earlier contents of the
                // caller's record.
                adObj.Clear();
                adObj.SetType(WDBID.WDBID_QUSR_OBJ_REC);
                adObj.set_PropDat(WDBID.WDBID_QUSR_OBJ_DN, sRetDN);

                // RefreshADObj's code is returned as is. That includes ErrObjNotFound, in which
                // case adObj holds only its type and DN.
                retVal = RefreshADObj(adObj);
            }
            catch (System.Exception)
            {
                if (retVal == QRET.Success)
                    throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logDETAIL, "Ready QUSRCFG::UserObjPicker() = " + retVal.ToString());
            }

            return retVal;
        }//UserObjPicker()...
    }//QUSRCFG{}...
}//QDBUsers{}...
