using System.Runtime.InteropServices;

namespace FenraLor
{
	/// <summary>
	/// Provides users setup.
	/// </summary>
	[GuidAttribute("B28EECCD-E886-46c2-AB58-F80E8091400D")]
	[ComVisible(true)]
	public interface IQuarUsers
    {
        /// <summary>
        /// Note: this method is non-standard intially because of legacy exportation issues.
        /// Open a database connection.
        /// </summary>
        /// <param name="dbTyp">The database type.</param>
        /// <param name="sSrvName">Name or IP of the database host.</param>
        /// <param name="sDBName">The schema instance name.</param>
        /// <param name="sSrvUser">The user.</param>
        /// <param name="sSrvPass">The user password.</param>
        /// <param name="bWinAuth">If true, use the current Windows security context.</param>
        /// <param name="bLog">if set to <c>true</c> [b log].</param>
        void Init(int dbTyp, string sSrvName, string sDBName, string sSrvUser, string sSrvPass, bool bWinAuth, bool bLog);

        /// <summary>
        /// Close the database connection.
        /// </summary>
        void Close();

        /// <summary>
        /// Physically removes the user from the database.
        /// </summary>
        /// <param name="sName">The user name.</param>
        /// <param name="sDatabase">The instance or schema name.</param>
        void RemoveUser(string sName, string sDatabase);

        /// <summary>
        /// Creates a user.
        /// </summary>
        /// <param name="sName">The user name.</param>
        /// <param name="sPassword">The user password.</param>
        /// <param name="sDatabase">The instance or schema name.</param>
        /// <param name="bFailExists">If true, fail if the user already exists.</param>
        void CreateUser(string sName, string sPassword, string sDatabase, bool bFailExists);

        /// <summary>
        /// Changes the password of the user.
        /// </summary>
        /// <param name="sOld">The user name.</param>
        /// <param name="sNew">The user new password.</param>
        void ChangePass(string sOld, string sNew);
    }
}
