/*
 * Writes user data to a database through ODBC stored-procedure calls, one procedure per public
 * method: deleting a user or their sub-records, creating and editing users, linking a user to a
 * server, and adding a user object and an email. Each method builds one OdbcCommand on the
 * caller's connection, joins the caller's transaction when one is given, binds positional
 * parameters, runs the call and turns the outcome into a QRET code. Begin and Ready lines go to
 * the log through QH.m_log on every exit. The Add methods hand back new ids through out
 * parameters. The only shared state is the _bInit flag, checked before any command is built.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Runtime.InteropServices;

using wdbnet20;
using ZaldeRia.Diagnostics; 

namespace QDBUsers
{
    /// <summary>
    /// Keeps no connection or command between calls; the caller owns the connection and transaction
    /// and decides when to commit, roll back or close them.
    /// </summary>
    internal class QUSR_WRITE
    {
        /// <summary>
        /// Checked at the start of every method; when false the method throws before any database
        /// work. It starts true.
        /// </summary>
        private bool _bInit = true;

        public QUSR_WRITE()
        {
        }

        public QRET DeleteUser(
            OdbcConnection srvConn,
            OdbcTransaction txn,
            int iUsrId
            )
        {
            QRET ret = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logLogFile, "Begin QUSR_WRITE::DeleteUser(" + iUsrId.ToString() + ")");

                // The guard throws a plain Exception, not an OdbcException, so the catch below
                // does not handle it: it reaches the caller, and the finally still logs Ready with
                // ret still Success.
                if (_bInit == false)
                {
                    throw new Exception("Not Initialized.");
                }

                // ODBC call escape syntax with one positional marker; no return value is bound, so
                // the only failure this method reports is an OdbcException raised by the driver.
                OdbcCommand cmd = new OdbcCommand("{CALL RemoveUser(?)}", srvConn);
                // CommandTimeout is in seconds, so a long delete may run up to five minutes before
                // the driver gives up.
                cmd.CommandTimeout = 300;
                cmd.CommandType = CommandType.StoredProcedure;
                // A command on a connection with a pending local transaction must carry that
                // transaction or ADO.NET refuses to run it; with null the call runs outside any
                // transaction.
                if (txn != null)
                {
                    cmd.Transaction = txn;
                }

                // The ODBC provider binds by position, not by name, so this single Add must stay
                // matched to the one marker in the call text.
                cmd.Parameters.Add("@userID", OdbcType.Int).Value = iUsrId;

                cmd.ExecuteNonQuery();
            }
            catch (OdbcException e)
            {
                QH.m_log.LogMessage(LogType.logError, "ODBC EXCEPTION!!");
                QH.m_log.LogMessage(LogType.logError, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.logError, "  Source:   " + e.Source);

                ret = QRET.ErrDeleteUser;
            }
            finally
            {
                // Runs on every exit, including exceptions that escape the catch, so each Begin
                // line gets a matching Ready line.
                QH.m_log.LogMessage(LogType.logLogFile, "Ready QUSR_WRITE::DeleteUser() = " + ret.ToString());
            }

            return ret;
        }

        public QRET DeleteUserSubRec(
            OdbcConnection srvConn,
            OdbcTransaction txn,
            int iUsrId
            )
        {
            QRET ret = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logLogFile, "Begin QUSR_WRITE::DeleteUserSubRec(" + iUsrId.ToString() + ")");

                if (_bInit == false)
                {
                    throw new Exception("Not Initialized.");
                }

                // Same pattern as DeleteUser against RemoveUserSubRecs; the separate error code
                // lets the caller tell which of the two deletes failed.
                OdbcCommand cmd = new OdbcCommand("{CALL RemoveUserSubRecs(?)}", srvConn);
                cmd.CommandTimeout = 300;
                cmd.CommandType = CommandType.StoredProcedure;
                if (txn != null)
                {
                    cmd.Transaction = txn;
                }

                cmd.Parameters.Add("@userID", OdbcType.Int).Value = iUsrId;

                cmd.ExecuteNonQuery();
            }
            catch (OdbcException e)
            {
                QH.m_log.LogMessage(LogType.logError, "ODBC EXCEPTION!!");
                QH.m_log.LogMessage(LogType.logError, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.logError, "  Source:   " + e.Source);

                ret = QRET.ErrDeleteUserSubRec;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logLogFile, "Ready QUSR_WRITE::DeleteUserSubRec() = " + ret.ToString());
            }

            return ret;
        }

        public QRET AddUser(
                OdbcConnection srvConn,
                OdbcTransaction txn,
                IWDBRec recUsr,
                out int iUserId
                )
        {
            QRET ret = QRET.Success;
            // Set before the try so a caller that gets an error code back always sees -1 rather
            // than a leftover id.
            iUserId = -1;

            try
            {
                QH.m_log.LogMessage(LogType.logLogFile, "Begin QUSR_WRITE::AddUser()");

                if (_bInit == false)
                {
                    // Thrown as COMException here, which the OdbcException catch does not handle
                    // either, so it reaches the caller.
                    throw new COMException("Not Initialized.");
                }

                // Unboxing casts: the Int32 and bool reads throw if the record property is null or
                // of another type, and that exception is not caught here.
                string sUsrName = (string)(recUsr.get_PropDat(WDBID.IDD_ICMUSERNAME));
                string sUsrVerif = (string)(recUsr.get_PropDat(WDBID.IDD_ICMUSERVERIF));
                Int32 iUsrMask = (Int32)(recUsr.get_PropDat(WDBID.IDD_ICMUSERRIGHTS));
                bool bADSync = (bool)(recUsr.get_PropDat(WDBID.IDD_ICMUSERADSYNC));
                bool bAnySrv = (bool)(recUsr.get_PropDat(WDBID.IDD_ICMUSERANYSERVER));

                QH.m_log.LogMessage(LogType.logLogFile, "Adding User: " + sUsrName);

                // The first marker is the procedure's return value, so parameter indexes below are
                // shifted by one against the procedure's own argument list.
                OdbcCommand cmd = new OdbcCommand("{? = CALL CreateUser(?, ?, ?, ?, ?, ?, ?)}", srvConn);
                cmd.CommandTimeout = 300;
                cmd.CommandType = CommandType.StoredProcedure;
                if(txn != null)
                {
                    cmd.Transaction = txn;
                }

                // Must be added first to match the leading marker; it becomes Parameters[0], read
                // after execution.
                cmd.Parameters.Add("@RETURN_VALUE", OdbcType.Int).Direction = System.Data.ParameterDirection.ReturnValue;
                cmd.Parameters.Add("@userName", OdbcType.NVarChar).Value = sUsrName;
                cmd.Parameters.Add("@userVerif", OdbcType.NVarChar).Value = sUsrVerif;
                cmd.Parameters.Add("@userRights", OdbcType.Int).Value = iUsrMask;
                cmd.Parameters.Add("@adSync", OdbcType.Bit).Value = bADSync;
                cmd.Parameters.Add("@anySrv", OdbcType.Bit).Value = bAnySrv;
                // Passed as a fixed true; the procedure receives it as a bit.
                cmd.Parameters.Add("@failExist", OdbcType.Bit).Value = true;
                // Output parameter at index 7 (return value 0, then six inputs 1 to 6), which is
                // why the id is read from Parameters[7].
                cmd.Parameters.Add("@userID", OdbcType.Int).Direction = System.Data.ParameterDirection.Output;

                // The scalar result is discarded; only the return and output parameters are read
                // afterwards.
                cmd.ExecuteScalar();

                // A zero return takes the output id, e.g. return 0 with output 42 gives iUserId 42
                // and Success; any other return, such as 1, forces -1 and ErrAddUser.
                int iRetValue = (int)cmd.Parameters[0].Value;
                if (iRetValue == 0)
                {
                    iUserId = (int)cmd.Parameters[7].Value;
                }
                else
                {
                    iUserId = -1;
                }

                // Also covers a zero return that still came with a negative output id.
                if (iUserId < 0)
                {
                    ret = QRET.ErrAddUser;
                }
            }
            catch (OdbcException e)
            {
                QH.m_log.LogMessage(LogType.logError, "ODBC EXCEPTION!!");
                QH.m_log.LogMessage(LogType.logError, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.logError, "  Source:   " + e.Source);

                ret = QRET.ErrAddUser;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logLogFile, "Ready QUSR_WRITE::AddUser() = " + ret.ToString());
            }

            return ret;
        }

        public QRET EditUser(
                OdbcConnection srvConn,
                OdbcTransaction txn,
                IWDBRec recUsr
                )
        {
            QRET ret = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logLogFile, "Begin QUSR_WRITE::EditUser()");

                if (_bInit == false)
                {
                    throw new COMException("Not Initialized.");
                }

                // Unlike AddUser, the existing user id comes from the record itself and is sent as
                // the first input.
                Int32 iUsrId = (Int32)(recUsr.get_PropDat(WDBID.IDD_ICMUSERID));
                string sUsrName = (string)(recUsr.get_PropDat(WDBID.IDD_ICMUSERNAME));
                string sUsrVerif = (string)(recUsr.get_PropDat(WDBID.IDD_ICMUSERVERIF));
                // Short-circuit order matters: sUsrVerif.Length is read only when the change flag
                // is true, e.g. flag true with an empty verif string gives false, so the password
                // is not marked for change.
                bool bChgPass = (bool)(recUsr.get_PropDat(WDBID.IDD_ICMUSERCHGPASS)) && (sUsrVerif.Length > 0);
                Int32 iUsrMask = (Int32)(recUsr.get_PropDat(WDBID.IDD_ICMUSERRIGHTS));
                bool bADSync = (bool)(recUsr.get_PropDat(WDBID.IDD_ICMUSERADSYNC));
                bool bAnySrv = (bool)(recUsr.get_PropDat(WDBID.IDD_ICMUSERANYSERVER));

                QH.m_log.LogMessage(LogType.logLogFile, "Editing User: " + sUsrName);

                OdbcCommand cmd = new OdbcCommand("{? = CALL EditUser(?, ?, ?, ?, ?, ?, ?)}", srvConn);
                cmd.CommandTimeout = 300;
                cmd.CommandType = CommandType.StoredProcedure;
                if (txn != null)
                {
                    cmd.Transaction = txn;
                }

                // Positional order of these Adds must match the seven argument markers after the
                // return-value marker.
                cmd.Parameters.Add("@RETURN_VALUE", OdbcType.Int).Direction = System.Data.ParameterDirection.ReturnValue;
                cmd.Parameters.Add("@userID", OdbcType.Int).Value = iUsrId;
                cmd.Parameters.Add("@userName", OdbcType.NVarChar).Value = sUsrName;
                cmd.Parameters.Add("@userVerif", OdbcType.NVarChar).Value = sUsrVerif;
                cmd.Parameters.Add("@userRights", OdbcType.Int).Value = iUsrMask;
                cmd.Parameters.Add("@adSync", OdbcType.Bit).Value = bADSync;
                cmd.Parameters.Add("@anySrv", OdbcType.Bit).Value = bAnySrv;
                cmd.Parameters.Add("@changePass", OdbcType.Bit).Value = bChgPass;

                cmd.ExecuteScalar();

                int iRetValue = (int)cmd.Parameters[0].Value;
                // Only a negative return counts as failure here, so 0 or any positive value leaves
                // Success, a looser rule than AddUser's return must equal 0.
                if (iRetValue < 0)
                {
                    ret = QRET.ErrEditUser;
                }
            }
            catch (OdbcException e)
            {
                QH.m_log.LogMessage(LogType.logError, "ODBC EXCEPTION!!");
                QH.m_log.LogMessage(LogType.logError, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.logError, "  Source:   " + e.Source);

                ret = QRET.ErrEditUser;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logLogFile, "Ready QUSR_WRITE::EditUser() = " + ret.ToString());
            }

            return ret;
        }

        public QRET AddUsrSrv(
                OdbcConnection srvConn,
                OdbcTransaction txn,
                int iUsrId,
                int iSrvId
                )
        {
            QRET ret = QRET.Success;

            try
            {
                QH.m_log.LogMessage(LogType.logLogFile, "Begin QUSR_WRITE::AddUsrSrv(" + iUsrId.ToString() + "," + iSrvId.ToString() + ")");

                if (_bInit == false)
                {
                    throw new COMException("Not Initialized.");
                }

                QH.m_log.LogMessage(LogType.logLogFile, "Adding User Server: " + iSrvId.ToString());

                // Two inputs after the return-value marker; no output id comes back.
                OdbcCommand cmd = new OdbcCommand("{? = CALL AddUserSrv(?, ?)}", srvConn);
                cmd.CommandTimeout = 300;
                cmd.CommandType = CommandType.StoredProcedure;
                if (txn != null)
                {
                    cmd.Transaction = txn;
                }

                cmd.Parameters.Add("@RETURN_VALUE", OdbcType.Int).Direction = System.Data.ParameterDirection.ReturnValue;
                cmd.Parameters.Add("@userID", OdbcType.Int).Value = iUsrId;
                cmd.Parameters.Add("@serverID", OdbcType.Int).Value = iSrvId;

                cmd.ExecuteScalar();

                // As in EditUser, only negative returns are treated as errors.
                int iRetValue = (int)cmd.Parameters[0].Value;
                if(iRetValue < 0)
                {
                    ret = QRET.ErrAddUsrSrv;
                }
            }
            catch (OdbcException e)
            {
                // When the first driver error carries native code 547, the exception is logged and
                // swallowed, ret stays Success, and the caller cannot tell this from a normal
                // link.
                if (e.Errors.Count > 0 && e.Errors[0].NativeError == 547)
                {
                    QH.m_log.LogMessage(LogType.logError, "  Message:  " + e.Message);
                    QH.m_log.LogMessage(LogType.logError, "  Ignoring error. Most likely the server was deleted from the DB.");
                }
                else
                {
                    QH.m_log.LogMessage(LogType.logError, "ODBC EXCEPTION!!");
                    QH.m_log.LogMessage(LogType.logError, "  Message:  " + e.Message);
                    QH.m_log.LogMessage(LogType.logError, "  Source:   " + e.Source);
                    ret = QRET.ErrAddUsrSrv;
                }
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logLogFile, "Ready QUSR_WRITE::AddUsrSrv() = " + ret.ToString());
            }

            return ret;
        }

        public QRET AddUsrObj(
                OdbcConnection srvConn,
                OdbcTransaction txn,
                Int32 iUsrId,
                IWDBRec recADObj,
                out int iObjId
                )
        {
            QRET ret = QRET.Success;
            iObjId = -1;

            try
            {
                QH.m_log.LogMessage(LogType.logLogFile, "Begin QUSR_WRITE::AddUsrObj(" + iUsrId.ToString() + ")");

                if (_bInit == false)
                {
                    throw new COMException("Not Initialized.");
                }

                // Three values from the object record, sent unchanged; the two Int32 unboxing
                // casts throw if the property is null or not an Int32.
                string sADObj = (string)(recADObj.get_PropDat(WDBID.IDD_ICMUSERADOBJECT));
                Int32 iADUSNHi = (Int32)(recADObj.get_PropDat(WDBID.IDD_ICMUSERADUSNHIGH));
                Int32 iADUSNLo = (Int32)(recADObj.get_PropDat(WDBID.IDD_ICMUSERADUSNLOW));

                QH.m_log.LogMessage(LogType.logLogFile, "Adding User Object: " + sADObj);

                // Six markers after the return value: five inputs and one output object id.
                OdbcCommand cmd = new OdbcCommand("{? = CALL CreateUserObj(?, ?, ?, ?, ?, ?)}", srvConn);
                cmd.CommandTimeout = 300;
                cmd.CommandType = CommandType.StoredProcedure;
                if (txn != null)
                {
                    cmd.Transaction = txn;
                }

                cmd.Parameters.Add("@RETURN_VALUE", OdbcType.Int).Direction = System.Data.ParameterDirection.ReturnValue;
                cmd.Parameters.Add("@userID", OdbcType.Int).Value = iUsrId;
                cmd.Parameters.Add("@adObject", OdbcType.NVarChar).Value = sADObj;
                cmd.Parameters.Add("@adUSNHi", OdbcType.Int).Value = iADUSNHi;
                cmd.Parameters.Add("@adUSNLo", OdbcType.Int).Value = iADUSNLo;
                // Passed as true, as in AddUser, unlike AddUsrEml which passes false.
                cmd.Parameters.Add("@failExist", OdbcType.Bit).Value = true;
                cmd.Parameters.Add("@objID", OdbcType.Int).Direction = System.Data.ParameterDirection.Output;

                cmd.ExecuteScalar();

                int iRetValue = (int)cmd.Parameters[0].Value;
                if (iRetValue == 0)
                {
                    // Output sits at index 6 (return 0, inputs 1 to 5); a nonzero return forces -1
                    // and ErrAddUsrObj.
                    iObjId = (int)cmd.Parameters[6].Value;
                }
                else
                {
                    iObjId = -1;
                }

                if (iObjId < 0)
                {
                    ret = QRET.ErrAddUsrObj;
                }
            }
            catch (OdbcException e)
            {
                QH.m_log.LogMessage(LogType.logError, "ODBC EXCEPTION!!");
                QH.m_log.LogMessage(LogType.logError, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.logError, "  Source:   " + e.Source);

                ret = QRET.ErrAddUsrObj;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logLogFile, "Ready QUSR_WRITE::AddUsrObj() = " + ret.ToString());
            }

            return ret;
        }

        public QRET AddUsrEml(
                OdbcConnection srvConn,
                OdbcTransaction txn,
                Int32 iUsrId,
                Int32 iADId,
                IWDBRec recEml,
                out int iEmlId
                )
        {
            QRET ret = QRET.Success;
            iEmlId = -1;

            try
            {
                QH.m_log.LogMessage(LogType.logLogFile, "Begin QUSR_WRITE::AddUsrEml(" + iUsrId.ToString() + ")");

                if (_bInit == false)
                {
                    throw new COMException("Not Initialized.");
                }

                string sEml = (string)(recEml.get_PropDat(WDBID.IDD_ICMUSEREMAIL));

                // iADId is only logged and passed through to the procedure; this method does not
                // check it.
                QH.m_log.LogMessage(LogType.logLogFile, "Adding User Email: " + sEml + " ObjId: " + iADId.ToString());

                OdbcCommand cmd = new OdbcCommand("{? = CALL CreateUserEml(?, ?, ?, ?, ?)}", srvConn);
                cmd.CommandTimeout = 300;
                cmd.CommandType = CommandType.StoredProcedure;
                if (txn != null)
                {
                    cmd.Transaction = txn;
                }

                cmd.Parameters.Add("@RETURN_VALUE", OdbcType.Int).Direction = System.Data.ParameterDirection.ReturnValue;
                cmd.Parameters.Add("@userID", OdbcType.Int).Value = iUsrId;
                cmd.Parameters.Add("@adID", OdbcType.Int).Value = iADId;
                cmd.Parameters.Add("@userEmail", OdbcType.NVarChar).Value = sEml;
                // Passed as false here, the opposite of AddUser and AddUsrObj; the value is sent
                // to the procedure as given.
                cmd.Parameters.Add("@failExist", OdbcType.Bit).Value = false;
                cmd.Parameters.Add("@emlID", OdbcType.Int).Direction = System.Data.ParameterDirection.Output;

                cmd.ExecuteScalar();

                int iRetValue = (int)cmd.Parameters[0].Value;
                if (iRetValue == 0)
                {
                    // Output sits at index 5 (return 0, inputs 1 to 4), e.g. return 0 with output
                    // 7 gives iEmlId 7 and Success.
                    iEmlId = (int)cmd.Parameters[5].Value;
                }
                else
                {
                    iEmlId = -1;
                }

                // Catches both a nonzero return, already mapped to -1, and a negative id sent back
                // with a zero return.
                if (iEmlId < 0)
                {
                    ret = QRET.ErrAddUsrEml;
                }
            }
            catch (OdbcException e)
            {
                QH.m_log.LogMessage(LogType.logError, "ODBC EXCEPTION!!");
                QH.m_log.LogMessage(LogType.logError, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.logError, "  Source:   " + e.Source);

                ret = QRET.ErrAddUsrEml;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logLogFile, "Ready QUSR_WRITE::AddUsrEml() = " + ret.ToString());
            }

            return ret;
        }
    }
}
