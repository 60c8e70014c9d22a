using System;
using System.Data;
using System.Data.Odbc;
using System.Runtime.InteropServices;
using System.Data.SqlClient;

using ZaldeRia.Diagnostics;
using QDBUsers;
using wdbnet20;

namespace FenraLor
{
    /// <summary>
    /// COM interface for tuning database users.
    /// </summary>
	[Guid("9ABFBCE8-4466-444b-B60A-3347AC21B393")]
	[ClassInterface (ClassInterfaceType.None)]
	[ComVisible (true)]
    public class QuarUsers : IQuarUsers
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
        /// Member variable used to store the RDBMS type.
        /// </summary>
        private QDBTyp _typ = QDBTyp.RDBMS_MSJET;

        /// <summary>
        /// Member variable used to store the Logger.
        /// </summary>
        private LogHelper _log = new LogHelper(QH.ModuleFileName(), true, false);

        /// <summary>
        /// Default Initialization.
        /// </summary>
        public QuarUsers()
        { }

        /// <summary>
        /// Escapes a value for use inside a bracketed SQL identifier.
        /// </summary>
        /// <param name="s">The value.</param>
        /// <returns>The escaped value.</returns>
        private static String SqlIdent(String s)
        {
            // Doubles closing brackets so the value cannot end the bracketed identifier; null
            // becomes empty.
            return (s == null ? "" : s.Replace("]", "]]"));
        }

        /// <summary>
        /// Escapes a value for use inside a quoted SQL string literal.
        /// </summary>
        /// <param name="s">The value.</param>
        /// <returns>The escaped value.</returns>
        private static String SqlText(String s)
        {
            // Doubles single quotes so the value stays inside the string literal; null becomes
            // empty.
            return (s == null ? "" : s.Replace("'", "''"));
        }

        /// <summary>
        /// Builds the connection string for the given user database.
        /// </summary>
        /// <param name="sDatabase">User Database.</param>
        /// <returns>The connection string.</returns>
        private String UserDbConnectionString(String sDatabase)
        {
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(_bWinAuth ?
                "Data Source=" + _sSrvName + "; Integrated Security=SSPI;" :
                "Data Source=" + _sSrvName + "; User Id=" + _sSrvUser + "; Password=" + _sSrvPass + ";");
            csb.InitialCatalog = (sDatabase == null ? "" : sDatabase);
            return csb.ConnectionString;
        }

        /// <summary>
        /// Initializes the user access control engine for the current Module.
        /// </summary>
        /// <param name="dbTyp">Server Database Type.</param>
        /// <param name="sSrvName">Server Name.</param>
        /// <param name="sDBName">Database Name.</param>
        /// <param name="sSrvUser">Server Username.</param>
        /// <param name="sSrvPass">Server Password.</param>
        /// <param name="bWinAuth">Boolean indicating if using Windows Authentication.</param>
        /// <param name="bLog">Whether to log messages.</param>
        public void Init(int dbTyp, String sSrvName, String sDBName, String sSrvUser, String sSrvPass, bool bWinAuth, bool bLog)
		{
			try
			{
				/* Enable Logging */
				_log.Enable = bLog;
				_log.LogMessage(LogType.logINFO, "Begin QuarUsers::Init()");
				_bInit = false;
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
				QDBTyp typ = (QDBTyp)dbTyp;
                // Only server database types are accepted; Jet or unknown types are rejected
                // before any state is stored.
                if (typ == QDBTyp.RDBMS_MSJET || typ == QDBTyp.RDBMS_UNKNOWN)
                {
                    throw new ArgumentException("Invalid DB Type");
                }
				_sSrvName = sSrvName;
				_sDBName = sDBName;
				_sSrvUser = (sSrvUser == null ? "" : sSrvUser);
				_sSrvPass = (sSrvPass == null ? "" : sSrvPass);
				_bWinAuth = bWinAuth;
				_typ = typ;
				_log.LogMessage(LogType.logINFO, "Server Name:   " + _sSrvName);
				_log.LogMessage(LogType.logINFO, "Database Name: " + _sDBName);
				_log.LogMessage(LogType.logINFO, "Windows Login: " + _bWinAuth.ToString());
				_log.LogMessage(LogType.logINFO, "SQL DB Type:   " + _typ.ToString());
				_bInit = true;
				return;
			}
			catch (Exception e)
			{
				_log.LogMessage(LogType.logERROR, "EXCEPTION!!");
				_log.LogMessage(LogType.logERROR, "  Message:  " + e.Message);
				_log.LogMessage(LogType.logERROR, "  Source:   " + e.Source);
				throw;
			}
			finally
			{
				_log.LogMessage(LogType.logINFO, "Ready QuarUsers::Init()");
			}
        }

        /// <summary>
        /// Closes the process from accessing the given Module.
        /// </summary>
        public void Close()
        {}

        /// <summary>
        /// Control Login accounts for MSSQL 2005 / 2008.
        /// </summary>
        /// <param name="sName">Login Name.</param>
        /// <param name="sPassword">User Password.</param>
        /// <param name="sDatabase">User Database.</param>
        /// <param name="bGrant">Whether to grant or revoke</param>
        private void MSSQL2005Login(String sName, String sPassword, String sDatabase, bool bGrant)
        {
            try
            {
                _log.LogMessage(LogType.logINFO, "Begin ModQuarUsers::MSSQL2005Login('" + sName + "'," + bGrant.ToString() + ")");
                // Runs against master because logins are server-level objects.
                using (SqlConnection admin = new SqlConnection(_bWinAuth ?
                    "Data Source=" + _sSrvName + "; Initial Catalog=master; Integrated Security=SSPI;" :
                    "Data Source=" + _sSrvName + "; Initial Catalog=master; User Id=" + _sSrvUser + "; Password=" + _sSrvPass + ";"))
                {
                    admin.Open();
                    if (bGrant)
                    {
                        SqlCommand cmd = admin.CreateCommand();
                        // Name and database are escaped for brackets and the password for quotes,
                        // as these values are concatenated into the statement. Policy and expiry
                        // checks are off, so any password is accepted.
                        cmd.CommandText = "CREATE LOGIN ["+SqlIdent(sName)+"] WITH PASSWORD=N'"+SqlText(sPassword)+"', DEFAULT_DATABASE=["+SqlIdent(sDatabase)+"], CHECK_EXPIRATION=OFF, CHECK_POLICY=OFF;";
                        cmd.CommandTimeout = 5 * 60; // 5 mins. - paranoid
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        SqlCommand cmd = admin.CreateCommand();
                        cmd.CommandText = "DROP LOGIN [" + SqlIdent(sName) + "];";
                        cmd.CommandTimeout = 5 * 60; // 5 mins. - paranoid
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            finally
            {
                _log.LogMessage(LogType.logINFO, "Ready ModQuarUsers::MSSQL2005Login()");
            }
        }
        
        /// <summary>
        /// Control User accounts for MSSQL 2005 / 2008.
        /// </summary>
        /// <param name="sName">Login Name.</param>
        /// <param name="sDatabase">User Database.</param>
        /// <param name="bGrant">Whether to grant or revoke</param>
        private void MSSQL2005User(String sName, String sDatabase, bool bGrant)
        {
            try
            {
                _log.LogMessage(LogType.logINFO, "Begin ModQuarUsers::MSSQL2005User('" + sName + "'," + bGrant.ToString() + ")");
                // Connects straight to the target database, where the database user must be
                // created or dropped.
                using (SqlConnection admin = new SqlConnection(UserDbConnectionString(sDatabase)))
                {
                    admin.Open();
                    if (bGrant)
                    {
                        {
                            SqlCommand cmd = admin.CreateCommand();
                            cmd.CommandText = "CREATE USER ["+SqlIdent(sName)+"] FOR LOGIN ["+SqlIdent(sName)+"];";
                            cmd.CommandTimeout = 5 * 60; // 5 mins. - paranoid
                            cmd.ExecuteNonQuery();
                        }
                        {
                            // Adds the new user to the fixed role named below; CREATE USER alone
                            // gives no access.
                            SqlCommand cmd = new SqlCommand("sp_addrolemember", admin);
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.CommandTimeout = 5 * 60; // 5 mins. - paranoid
                            cmd.Parameters.Add("@rolename", SqlDbType.NVarChar).Value = "role_imftune_server";
                            cmd.Parameters.Add("@membername", SqlDbType.NVarChar).Value = sName;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        SqlCommand cmd = admin.CreateCommand();
                        cmd.CommandText = "DROP USER [" + SqlIdent(sName) + "];";
                        cmd.CommandTimeout = 5 * 60; // 5 mins. - paranoid
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            finally
            {
                _log.LogMessage(LogType.logINFO, "Ready ModQuarUsers::MSSQL2005User()");
            }
        }
        
        /// <summary>
        /// Removes the specified user.
        /// </summary>
        /// <param name="sName">Login Name.</param>
        /// <param name="sDatabase">User Database.</param>
        public void RemoveUser(String sName, String sDatabase)
        {
            try
            {
                _log.LogMessage(LogType.logINFO, "Begin QuarUsers::RemoveUser()");
                if (!_bInit)
                {
                    throw new COMException("Not Initialized.");
                }

                switch (_typ)
                {
                    case QDBTyp.RDBMS_MSSQL2005:
                    case QDBTyp.RDBMS_MSSQL2008:
                        MSSQL2005RemoveUser(sName, sDatabase);
                        break;
                    default:
                        throw new InvalidOperationException("Unknown/Unsupported RDBMS type");
                }
                return;
            }
            catch (SqlException e)
            {
                _log.LogMessage(LogType.logERROR, "SQL EXCEPTION!!");
                _log.LogMessage(LogType.logERROR, "  Message:  " + e.Message);
                _log.LogMessage(LogType.logERROR, "  Source:   " + e.Source);
                _log.LogMessage(LogType.logERROR, "  HRESULT:  " + e.ErrorCode.ToString());
                _log.LogMessage(LogType.logERROR, "  Error:    " + e.Number.ToString());
                throw;
            }
            catch (Exception e)
            {
                _log.LogMessage(LogType.logERROR, "EXCEPTION!!");
                _log.LogMessage(LogType.logERROR, "  Message:  " + e.Message);
                _log.LogMessage(LogType.logERROR, "  Source:   " + e.Source);
                throw;
            }
            finally
            {
                _log.LogMessage(LogType.logINFO, "Ready QuarUsers::RemoveUser()");
            }
        }

        /// <summary>
        /// Removes user from DB based on MSSQL 2005 / 2008.
        /// </summary>
        /// <param name="sName">Login Name.</param>
        /// <param name="sDatabase">User Database.</param>
        private void MSSQL2005RemoveUser(String sName, String sDatabase)
        {
            try
            {
                _log.LogMessage(LogType.logINFO, "Begin QuarUsers::MSSQL2005RemoveUser()");
                try 
                {
                    // The database user is dropped before the login because it is mapped to that
                    // login.
                    MSSQL2005User(sName, sDatabase, false);
                }
                catch (SqlException e)
                { // Microsoft SQL Server error value for nonexisting users.
                    // 15151 means the object does not exist or is not accessible, so removing a
                    // missing user is not an error.
                    if (e.Number != 15151)
                    {
                        throw;
                    }
                }
                try 
                {
                    MSSQL2005Login(sName, null, null, false);
                }
                catch (SqlException e)
                { // Microsoft SQL Server error value for nonexisting login.
                    // Same 15151 check: a missing login is treated as already removed.
                    if (e.Number != 15151)
                    {
                        throw;
                    }
                }
            }
            finally
            {
                _log.LogMessage(LogType.logINFO, "Ready QuarUsers::MSSQL2005RemoveUser()");
            }
        }

        /// <summary>
        /// Create the specified user.
        /// </summary>
        /// <param name="sName">Login Name.</param>
        /// <param name="sPassword">Login Password.</param>
        /// <param name="sDatabase">User Database.</param>
        /// <param name="bFailExists">Whether to create a fresh login, or fail if exists.</param>
        public void CreateUser(String sName, String sPassword, String sDatabase, bool bFailExists)
        {
            try
            {
                _log.LogMessage(LogType.logINFO, "Begin QuarUsers::CreateUser()");
                if (!_bInit)
                {
                    throw new COMException("Not Initialized.");
                }

                switch (_typ)
                {
                    case QDBTyp.RDBMS_MSSQL2005:
                    case QDBTyp.RDBMS_MSSQL2008:
                        MSSQL2005CreateUser(sName, sPassword, sDatabase, bFailExists);
                        break;
                    default:
                        throw new InvalidOperationException("Unknown/Unsupported RDBMS type");
                }
                return;
            }
            catch (SqlException e)
            {
                _log.LogMessage(LogType.logERROR, "SQL EXCEPTION!!");
                _log.LogMessage(LogType.logERROR, "  Message:  " + e.Message);
                _log.LogMessage(LogType.logERROR, "  Source:   " + e.Source);
                _log.LogMessage(LogType.logERROR, "  HRESULT:  " + e.ErrorCode.ToString());
                _log.LogMessage(LogType.logERROR, "  Error:    " + e.Number.ToString());
                throw;
            }
            catch (Exception e)
            {
                _log.LogMessage(LogType.logERROR, "EXCEPTION!!");
                _log.LogMessage(LogType.logERROR, "  Message:  " + e.Message);
                _log.LogMessage(LogType.logERROR, "  Source:   " + e.Source);
                throw;
            }
            finally
            {
                _log.LogMessage(LogType.logINFO, "Ready QuarUsers::CreateUser()");
            }
        }

        /// <summary>
        /// Creates user for MSSQL 2005 / 2008.
        /// </summary>
        /// <param name="sName">Login Name.</param>
        /// <param name="sPassword">User Password.</param>
        /// <param name="sDatabase">User Database.</param>
        /// <param name="bFailExists">Whether to create a fresh login, or fail if exists.</param>
        private void MSSQL2005CreateUser(String sName, String sPassword, String sDatabase, bool bFailExists)
        {
            try
            {
                bool bCreateLogin = false;
                _log.LogMessage(LogType.logINFO, "Begin QuarUsers::MSSQL2005CreateUser()");
                try 
                {
                    MSSQL2005Login(sName, sPassword, sDatabase, true);
                }
                catch (SqlException e)
                { // Microsoft SQL Server error value for existing login.
                    // 15025 means the login already exists; only when the caller allows it is the
                    // login replaced instead of failing.
                    bCreateLogin = ((!bFailExists) && (e.Number == 15025));
                    if (!bCreateLogin)
                    {
                        throw;
                    }
                }
                if (bCreateLogin)
                { // Create a new login
                    // Dropping the user and login first clears the old mapping and password before
                    // the login is created again.
                    MSSQL2005RemoveUser(sName, sDatabase);
                    MSSQL2005Login(sName, sPassword, sDatabase, true);
                }
                // The database user and role membership are added on every path that reaches here,
                // after the login exists.
                MSSQL2005User(sName, sDatabase, true);
            }
            finally
            {
                _log.LogMessage(LogType.logINFO, "Ready QuarUsers::MSSQL2005CreateUser()");
            }
        }
        
        /// <summary>
        /// Changes the password for the current login.
        /// </summary>
        /// <param name="sOld">Old Password.</param>
        /// <param name="sNew">New Password.</param>
        public void ChangePass(String sOld, String sNew)
        {
            try
            {
                _log.LogMessage(LogType.logINFO, "Begin QuarUsers::ChangePass()");
                if (!_bInit)
                {
                    throw new COMException("Not Initialized.");
                }

                switch (_typ)
                {
                    case QDBTyp.RDBMS_MSSQL2005:
                    case QDBTyp.RDBMS_MSSQL2008:
                        MSSQL2005ChangePass(sOld, sNew);
                        break;
                    default:
                        throw new InvalidOperationException("Unknown/Unsupported RDBMS type");
                }
                return;
            }
            catch (SqlException e)
            {
                _log.LogMessage(LogType.logERROR, "SQL EXCEPTION!!");
                _log.LogMessage(LogType.logERROR, "  Message:  " + e.Message);
                _log.LogMessage(LogType.logERROR, "  Source:   " + e.Source);
                _log.LogMessage(LogType.logERROR, "  HRESULT:  " + e.ErrorCode.ToString());
                _log.LogMessage(LogType.logERROR, "  Error:    " + e.Number.ToString());
                throw;
            }
            catch (Exception e)
            {
                _log.LogMessage(LogType.logERROR, "EXCEPTION!!");
                _log.LogMessage(LogType.logERROR, "  Message:  " + e.Message);
                _log.LogMessage(LogType.logERROR, "  Source:   " + e.Source);
                throw;
            }
            finally
            {
                _log.LogMessage(LogType.logINFO, "Ready QuarUsers::ChangePass()");
            }
        }
        
        /// <summary>
        /// Changes the password for MSSQL 2005 / 2008.
        /// </summary>
        /// <param name="sOld">Old Password.</param>
        /// <param name="sNew">New Password.</param>
        private void MSSQL2005ChangePass(String sOld, String sNew)
        {
            try
            {
                _log.LogMessage(LogType.logINFO, "Begin QuarUsers::MSSQL2005ChangePass()");
                // Only a SQL login has a password that ALTER LOGIN can change.
                if (_bWinAuth)
                {
                    throw new InvalidOperationException("Cannot change password for a Windows Authenticated login.");
                }

                // Logs in with the current credentials, so the stored password must be the old
                // one; it is not updated here after a change.
                using (SqlConnection admin = new SqlConnection("Data Source=" + _sSrvName + "; Initial Catalog=; User Id=" + _sSrvUser + "; Password=" + _sSrvPass + ";"))
                {
                    admin.Open();
                    SqlCommand cmd = admin.CreateCommand();
                    // Supplying the old password lets the login change its own password without
                    // extra server permissions.
                    cmd.CommandText = "ALTER LOGIN ["+SqlIdent(_sSrvUser)+"] WITH PASSWORD=N'" + SqlText(sNew) + "', OLD_PASSWORD=N'" + SqlText(sOld) + "';";
                    cmd.CommandTimeout = 5 * 60; // 5 mins. - paranoid
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                _log.LogMessage(LogType.logINFO, "Ready QuarUsers::MSSQL2005ChangePass()");
            }
        }
    }
}
