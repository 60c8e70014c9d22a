using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.InteropServices;

using ZaldeRia.Diagnostics;

// COMException meant to be thrown by methods within this class.
// COMExceptions thrown and caught within this class are passed on.

namespace FenraLor
{
    /// <summary>
    ///  Acceptance Quarantine Class.
    /// </summary>
	[Guid("6E04BDD8-BCB0-4304-BFEE-32B9E7E67F5A")]
	[ClassInterface (ClassInterfaceType.None)]
	[ComVisible (true)]
    public class AcptQuar : IAcptQuar, System.Collections.IEnumerator
    {
        /// <summary>
        /// Member variable used to store the login server name.
        /// </summary>
        private string _sSrvName;

        /// <summary>
        /// Member variable used to store the database name.
        /// </summary>
        private string _sDBName;

        /// <summary>
        /// Member variable used to store the login user name.
        /// </summary>
        private string _sSrvUser;

        /// <summary>
        /// Member variable used to store the login password.
        /// </summary>
        private string _sSrvPass;

        /// <summary>
        /// Member variable used to store the Windows instance login
        /// </summary>
        private bool _bWinAuth;

        /// <summary>
        /// Member variable used to store whether the object is initialized.
        /// </summary>
        private bool _bInit;

        /// <summary>
        /// Member variable used to store the enumerator over the pending rows.
        /// </summary>
        private System.Collections.IEnumerator _tblEnum;

        /// <summary>
        /// Member variable used to store the current Quarantine Server ID
        /// </summary>
        private int _iSrvId = -1;

        /// <summary>
        /// Member variable used to store the field index for Order ID.
        /// </summary>
        private int _iOrdId = -1;

        /// <summary>
        /// Member variable used to store the field index for Path ID.
        /// </summary>
        private int _iPathId = -1;

        /// <summary>
        /// Member variable used to store the field index for File ID.
        /// </summary>
        private int _iFileId = -1;

        /// <summary>
        /// Default Initialization.
        /// </summary>
        public AcptQuar()
        { }

        /// <summary>
        /// Initializes the connection to system.
        /// </summary>
        /// <param name="dbTyp">Server Database Type.</param>
        /// <param name="sSrvName">Server Name.</param>
        /// <param name="sDBName">Database Name.</param>
        /// <param name="sSrvUser">Server Username.</param>
        /// <param name="sSrvPass">Server Password.</param>
        /// <param name="bWinAuth">Boolean indicating if using Windows Authentication.</param>
        /// <param name="iSrvId">Quarantine Server ID.</param>
        /// <param name="bLog">Whether to log messages.</param>
        public void Init(int dbTyp, string sSrvName, string sDBName, string sSrvUser, string sSrvPass, bool bWinAuth, int iSrvId, bool bLog)
		{
			try
			{
				// Logging is only switched on here, never off, so a later call with false keeps it
				// enabled.
				if (bLog)
				{
					/* Enable Logging */
					QH.m_log.Enable = bLog;
				}
				QH.m_log.LogMessage(LogType.logINFO, "Begin AcptQuar::Init()");
				_bInit = false;
				// Server and database names are required in every mode; a user name only without
				// Windows authentication.
				if (sSrvName == null || sDBName == null)
				{
                    throw new ArgumentNullException("Invalid Parameter");
				}
				if (!bWinAuth)
				{
					if (sSrvUser == null)
					{
                        throw new ArgumentNullException("Invalid Parameter");
					}
				}
				_sSrvName = sSrvName;
				_sDBName = sDBName;
				// Nulls become empty strings so the connection string never contains "null".
				_sSrvUser = (sSrvUser == null ? "" : sSrvUser);
				_sSrvPass = (sSrvPass == null ? "" : sSrvPass);
				_bWinAuth = bWinAuth;
                _iSrvId = iSrvId;
                _tblEnum = null;

                QH.m_log.LogMessage(LogType.logINFO, "Server Name:   " + _sSrvName);
				QH.m_log.LogMessage(LogType.logINFO, "Database Name: " + _sDBName);
				QH.m_log.LogMessage(LogType.logINFO, "Windows Login: " + _bWinAuth.ToString());
                QH.m_log.LogMessage(LogType.logINFO, "Server ID:     " + _iSrvId.ToString());
                _bInit = true;
                _iOrdId = -1;
                _iPathId = -1;
                _iFileId = -1;
				return;
			}
			catch (Exception e)
			{
				QH.m_log.LogMessage(LogType.logERROR, "EXCEPTION!!");
				QH.m_log.LogMessage(LogType.logERROR, "  Message:  " + e.Message);
				QH.m_log.LogMessage(LogType.logERROR, "  Source:   " + e.Source);
				throw;
			}
			finally
			{
				QH.m_log.LogMessage(LogType.logINFO, "Ready AcptQuar::Init()");
			}
        }

        /// <summary>
        /// Get the server connection string.
        /// </summary>
        /// <returns>The connection string</returns>
		private String ServerConnString
		{
            get 
			{
                // Returns an empty string before Init so callers fail on open instead of using
                // stale values.
                if (!_bInit)
                {
                    return "";
                }
				// With Windows authentication the stored user and password are ignored.
				if (_bWinAuth)
				{ // Windows Integrated Auth (Trusted)
					return "Driver={ODBC Driver 13 for SQL Server};" +
					"Server=" + _sSrvName + ";" +
		            "Database=" + _sDBName + ";" +
                    "Trusted_Connection=Yes;";
				} // else 
				return "Driver={ODBC Driver 13 for SQL Server};" +
					"Server=" + _sSrvName + ";" +
		            "Database=" + _sDBName + ";" +
                    "Uid=" + _sSrvUser + ";" +
                    "Pwd=" + _sSrvPass + ";";
			}
		}

        /// <summary>
        /// Gets the decisions specified.
        /// Initializes the enumerator for email accesses
        /// </summary>
        /// <param name="iDecStart">Decision Start</param>
        /// <param name="iDecEnd">Decision End</param>
        /// <returns>The enumerator</returns>
        private System.Collections.IEnumerator DecisionGet(int iDecStart, int iDecEnd) 
		{
            System.Collections.IEnumerator iResult = null;
            OdbcConnection conn = null;
			try
			{
                QH.m_log.LogMessage(LogType.logINFO, "Begin AcptQuar::DecisionGet()");
                if (!_bInit)
                {
                    throw new COMException("Not Initialized.");
                }
                // Cleared first so a failed fetch leaves no stale rows for MoveNext and Current.
                _tblEnum = null;
                conn = new OdbcConnection(ServerConnString);
                conn.Open();

				OdbcCommand cmd1 = new OdbcCommand(
					"{CALL DecisionGetGroup(?, ?, ?)}", conn );
                cmd1.CommandTimeout = 5 * 60; // 5 mins. - paranoid

                cmd1.Parameters.Add("@srvID", OdbcType.Int).Value = _iSrvId;
				cmd1.Parameters.Add("@decStart", OdbcType.Int).Value = iDecStart;
				cmd1.Parameters.Add("@decEnd", OdbcType.Int).Value = iDecEnd;

				OdbcDataAdapter da = new OdbcDataAdapter( cmd1 );
				DataSet ds = new DataSet();
                DataTable tbl1 = ds.Tables.Add("Pending");
                tbl1.Columns.Add("ID", typeof(System.String));
                tbl1.Columns.Add("ArchFile", typeof(System.String));
                tbl1.Columns.Add("ArchPath", typeof(System.String));
				da.Fill( ds, "Pending" );

                // Column indexes are kept so Current can read rows by position; they stay -1 until
                // the first successful fetch.
                _iOrdId = tbl1.Columns.IndexOf("ID");
                _iFileId = tbl1.Columns.IndexOf("ArchFile");
                _iPathId = tbl1.Columns.IndexOf("ArchPath");
                // Each call replaces the enumerator, so an earlier enumeration over this object is
                // lost; the rows stay in memory after the connection closes.
                _tblEnum = tbl1.Rows.GetEnumerator();

                conn.Close();
                conn = null;
                // The object itself is returned as the enumerator, so only one pending list can be
                // walked at a time per instance.
                iResult = this;
                
                return iResult;
			}
			catch (Exception e) 
			{
				QH.m_log.LogMessage(LogType.logERROR, "EXCEPTION!!");
				QH.m_log.LogMessage(LogType.logERROR, "  Message:  " + e.Message);
				QH.m_log.LogMessage(LogType.logERROR, "  Source:   " + e.Source);
				throw;
			}
			finally
			{
                if (conn != null)
				{
                    conn.Close();
				}
                QH.m_log.LogMessage(LogType.logINFO, "Ready AcptQuar::DecisionGet()");
			}
        }

        /// <summary>
        /// Sets the decisions specified.
        /// </summary>
        /// <param name="iDecStart">Decision Start</param>
        /// <param name="iDecEnd">Decision End</param>
        private void DecisionSet(int iDecStart, int iDecEnd)
		{
            OdbcConnection conn = null;

			try
			{
                QH.m_log.LogMessage(LogType.logINFO, "Begin AcptQuar::DecisionSet()");
                if (!_bInit)
				{
					throw new COMException("Not Initialized.");
				}

                conn = new OdbcConnection(ServerConnString);
                conn.Open();
                OdbcCommand cmd1 = new OdbcCommand(
					"{CALL DecisionSetGroup(?, ?, ?)}", conn); // Different SQL.
                cmd1.CommandTimeout = 5 * 60; // 5 mins. - paranoid

                cmd1.Parameters.Add("@srvID", OdbcType.Int).Value = _iSrvId;
                cmd1.Parameters.Add("@decStart", OdbcType.Int).Value = iDecStart;
                cmd1.Parameters.Add("@decEnd", OdbcType.Int).Value = iDecEnd;
				cmd1.ExecuteNonQuery();

                conn.Close();
                conn = null;

				return;
			}
			catch (Exception e)
			{
				QH.m_log.LogMessage(LogType.logERROR, "EXCEPTION!!");
				QH.m_log.LogMessage(LogType.logERROR, "  Message:  " + e.Message);
				QH.m_log.LogMessage(LogType.logERROR, "  Source:   " + e.Source);
				throw;
			}
			finally
			{
                if (conn != null)
				{
                    conn.Close();
				}
				QH.m_log.LogMessage(LogType.logINFO, "Ready AcptQuar::DecisionSet()");
			}
        }
        
        /// <summary>
        /// Sets the decisions specified.
        /// </summary>
        /// <param name="sEmailID">Email ID</param>
        /// <param name="iDecision">Decision</param>
        private void DecisionSetEml(string sEmailID, int iDecision)
		{
            OdbcConnection conn = null;

			try
			{
                QH.m_log.LogMessage(LogType.logINFO, "Begin AcptQuar::DecisionSetEml()");
                if (!_bInit)
				{
					throw new COMException("Not Initialized.");
				}

                conn = new OdbcConnection(ServerConnString);
                conn.Open();
                OdbcCommand cmd1 = new OdbcCommand(
					"{CALL DecisionSet(?, ?)}", conn);
                cmd1.CommandTimeout = 5 * 60; // 5 mins. - paranoid

                cmd1.Parameters.Add("@emailID", OdbcType.NVarChar).Value = sEmailID;
                cmd1.Parameters.Add("@dec", OdbcType.Int).Value = iDecision;
                cmd1.ExecuteNonQuery();

                conn.Close();
                conn = null;

				return;
			}
			catch (Exception e)
			{
				QH.m_log.LogMessage(LogType.logERROR, "EXCEPTION!!");
				QH.m_log.LogMessage(LogType.logERROR, "  Message:  " + e.Message);
				QH.m_log.LogMessage(LogType.logERROR, "  Source:   " + e.Source);
				throw;
			}
			finally
			{
                if (conn != null)
				{
                    conn.Close();
				}
                QH.m_log.LogMessage(LogType.logINFO, "Ready AcptQuar::DecisionSetEml()");
			}
        }

        /// <summary>
        /// Gets the accepted emails.
        /// Initializes the enumerator for email accesses
        /// </summary>
        /// <returns>The accepted emails</returns>
        public System.Collections.IEnumerator AcceptedGet()
        {
            // Decisions 1 and 2 are the accepted states; completing moves 2 to 3 and reverting
            // sets 1.
            return DecisionGet(1, 2);
        }

        /// <summary>
        /// Reverts the specified pending email to simply accepted.
        /// </summary>
        /// <param name="sEmailID">Email ID</param>
        public void AcceptRevert(string sEmailID)
        {
            DecisionSetEml(sEmailID, 1);
        }

        /// <summary>
        /// Completes the specified pending email.
        /// </summary>
        /// <param name="sEmailID">Email ID</param>
        public void AcceptComplete(string sEmailID)
        {
            DecisionSetEml(sEmailID, 3);
        }

        /// <summary>
        /// Completes all the pending accepted emails.
        /// </summary>
        public void AcceptCompleteAll()
        {
            DecisionSet(2, 3);
        }

        /// <summary>
        /// Gets the deleted emails.
        /// Initializes the enumerator for email accesses
        /// </summary>
        /// <returns>The deleted emails</returns>
        public System.Collections.IEnumerator DeletedGet()
        {
            // Decisions 4 and 5 are the deleted states; completing moves 5 to 6 and reverting sets
            // 4.
            return DecisionGet(4, 5);
        }

        /// <summary>
        /// Reverts the specified pending email to the original deletion action.
        /// </summary>
        /// <param name="sEmailID">Email ID</param>
        public void DeleteRevert(string sEmailID)
        {
            DecisionSetEml(sEmailID, 4);
        }

        /// <summary>
        /// Completes the specified pending email.
        /// </summary>
        /// <param name="sEmailID">Email ID</param>
        public void DeleteComplete(string sEmailID)
        {
            DecisionSetEml(sEmailID, 6);
        }

        /// <summary>
        /// Completes all the pending delete emails.
        /// </summary>
        public void DeleteCompleteAll()
        {
            DecisionSet(5, 6);
        }

        /// <summary>
        /// Thoroughly complete all deletion processes.
        /// </summary>
        public void DeleteThrough()
        {
            // Completes from 4 as well as 5, so deletions not yet pending are closed too.
            DecisionSet(4, 6);
        }

        /// <summary>
        /// Moves to the next existing email in the pending list.
        /// </summary>
        /// <returns>True if there is, False if not</returns>
        public bool MoveNext()
        {
            // Returns false rather than throwing when not initialized or before a list has been
            // fetched.
            return (_bInit && (_tblEnum != null) && _tblEnum.MoveNext());
        }

        /// <summary>
        /// Restarts access to pending list.
        /// </summary>
        public void Reset()
        {
            if (_bInit)
            {
                if (_tblEnum != null)
                {
                    _tblEnum.Reset();
                }
            }
        }

        /// <summary>
        /// Gets the current pending email.
        /// </summary>
        public object Current
        {
            get
            {
                IAcptEml current = null;
                try
                {
                    QH.m_log.LogMessage(LogType.logINFO, "Begin AcptQuar::IEnumerator::Current");
                    if (!_bInit)
                    {
                        throw new COMException("Not Initialized.");
                    }
                    if (_tblEnum == null)
                    {
                        throw new COMException("Call Enumerator First!.");
                    }
                    DataRow row = (DataRow)_tblEnum.Current;
                    // The casts assume the three columns hold strings; a null cell from the
                    // database makes the cast throw.
                    current = new AcptEml( (string)row[_iOrdId], (string)row[_iPathId], (string)row[_iFileId] );
                    return current;
                }
                catch (Exception e)
                {
                    QH.m_log.LogMessage(LogType.logERROR, "EXCEPTION!!");
                    QH.m_log.LogMessage(LogType.logERROR, "  Message:  " + e.Message);
                    QH.m_log.LogMessage(LogType.logERROR, "  Source:   " + e.Source);
                    throw;
                }
                finally
                {
                	QH.m_log.LogMessage(LogType.logINFO, "Ready AcptQuar::IEnumerator::Current");
                }
            }
        }

        /// <summary>
        /// Purges quarantined entries older than the input.
        /// </summary>
        /// <param name="iUTC">Last save time</param>
        public void MaintenancePurge(long iUTC)
        {
            try
            {
                QH.m_log.LogMessage(LogType.logINFO, "Begin AcptQuar::MaintenancePurge()");
                if (!_bInit)
                {
                    throw new COMException("Not Initialized.");
                }

                using (OdbcConnection conn = new OdbcConnection(ServerConnString)) 
                {
                    // Rounds down to whole milliseconds (10000 ticks of 100 ns each), e.g.
                    // 123456789 becomes 123450000, matching the three-digit scale sent to the
                    // server.
                    iUTC = (iUTC / 10000) * 10000;
                    // The input is a Windows file time in UTC; values outside the range DateTime
                    // supports make this throw, which the catch below logs and rethrows.
                    DateTime dt = DateTime.FromFileTimeUtc(iUTC);
                    QH.m_log.LogMessage(LogType.logINFO, "Purging Quarantines older than: " + dt.ToString());
                    conn.Open();
                    OdbcCommand cmd = new OdbcCommand("{CALL PurgeEmls(?, ?)}", conn);
                    // Zero means the command may run without limit, as a purge can touch many
                    // rows.
                    cmd.CommandTimeout = 0; // No timeout
                    cmd.Parameters.Add("@srvID", OdbcType.Int).Value = _iSrvId;
                    OdbcParameter param = cmd.Parameters.Add("@timeOld", OdbcType.DateTime);
                    param.DbType = DbType.DateTime;
                    param.Scale = 3;
                    param.Value = dt;
                    cmd.ExecuteNonQuery();
                }
                
                return;
            }
            catch (Exception e)
            {
                QH.m_log.LogMessage(LogType.logERROR, "EXCEPTION!!");
                QH.m_log.LogMessage(LogType.logERROR, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.logERROR, "  Source:   " + e.Source);
                throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logINFO, "Ready AcptQuar::MaintenancePurge()");
            }
        }

        /// <summary>
        /// Deletes unprocessed quarantines that are old enough to be considered unprocessed.
        /// </summary>
        /// <param name="iUTC">The oldest time to consider quarantines to be unprocessed.</param>
        public void MaintenanceDelOld(long iUTC)
        {
            try
            {
                QH.m_log.LogMessage(LogType.logINFO, "Begin AcptQuar::MaintenanceDelOld()");
                if (!_bInit)
                {
                    throw new COMException("Not Initialized.");
                }

                using (OdbcConnection conn = new OdbcConnection(ServerConnString)) 
                {
                    // Rounds down to whole milliseconds (10000 ticks of 100 ns each) so the value
                    // fits the parameter's millisecond scale.
                    iUTC = (iUTC / 10000) * 10000;
                    DateTime dt = DateTime.FromFileTimeUtc(iUTC);
                    QH.m_log.LogMessage(LogType.logINFO, "Deleting Quarantines older than: " + dt.ToString());
                    conn.Open();
                    OdbcCommand cmd = new OdbcCommand("{CALL MarkEmlAsDeleted(?, ?, ?)}", conn);
                    cmd.CommandTimeout = 0; // No timeout
                    cmd.Parameters.Add("@srvID", OdbcType.Int).Value = _iSrvId;
                    OdbcParameter param = cmd.Parameters.Add("@timeOld", OdbcType.DateTime);
                    param.DbType = DbType.DateTime;
                    param.Scale = 3;
                    param.Value = dt;
                    // Decision 7 is the code this class uses for entries closed by age rather than
                    // by a user decision.
                    cmd.Parameters.Add("@dec", OdbcType.Int).Value = 7;
                    cmd.ExecuteNonQuery();
                }
                
                return;
            }
            catch (Exception e)
            {
                QH.m_log.LogMessage(LogType.logERROR, "EXCEPTION!!");
                QH.m_log.LogMessage(LogType.logERROR, "  Message:  " + e.Message);
                QH.m_log.LogMessage(LogType.logERROR, "  Source:   " + e.Source);
                throw;
            }
            finally
            {
                QH.m_log.LogMessage(LogType.logINFO, "Ready AcptQuar::MaintenanceDelOld()");
            }
        }
    }
}
