using System.Collections;
using System.Runtime.InteropServices;

namespace FenraLor
{
	/// <summary>
	/// Provides methods to manipulate an already populated quarantine.
	/// </summary>
	[GuidAttribute("C122B376-9F9D-4daf-A6AA-2F1486E97A26")]
	[ComVisible(true)]
	public interface IAcptQuar
	{
		/// <summary>
		/// Open the quarantine connection.
		/// </summary>
		/// <param name="dbTyp">Provider.</param>
		/// <param name="sSrvName">Server name or data source.</param>
		/// <param name="sDBName">Existing database.</param>
		/// <param name="sSrvUser">User name.</param>
		/// <param name="sSrvPass">Password.</param>
		/// <param name="bWinAuth">Windows authentication.</param>
		void Init(int dbTyp, string sSrvName, string sDBName, string sSrvUser, string sSrvPass, bool bWinAuth, int iSrvId, bool bLog);

		/// <summary>
		/// Gets all non-deleted accepted.
		/// </summary>
		/// <returns>The enumerator to <see cref="FenraLor.IAcptEml"/>.</returns>
		IEnumerator AcceptedGet();

		/// <summary>
		/// Reverts the email back to pending status from accepted.
		/// </summary>
		/// <param name="sEmailID">Unique email identifier.</param>
		void AcceptRevert(string sEmailID);

		/// <summary>
		/// Marks the accepted email as complete, removing it from next query.
		/// </summary>
		/// <param name="sEmailID">Unique email identifier.</param>
		void AcceptComplete(string sEmailID);

		/// <summary>
		/// Marks all accepted emails as complete, removing it from next query.
		/// </summary>
		void AcceptCompleteAll();

		/// <summary>
		/// Gets all non-deleted deleted.
		/// </summary>
		/// <returns>The enumerator to <see cref="FenraLor.IAcptEml"/>.</returns>
		IEnumerator DeletedGet();

		/// <summary>
		/// Reverts the email back to pending status from deleted.
		/// </summary>
		/// <param name="sEmailID">Unique email identifier.</param>
		void DeleteRevert(string sEmailID);

		/// <summary>
		/// Marks the deleted email as complete, removing it from next query.
		/// </summary>
		/// <param name="sEmailID">Unique email identifier.</param>
		void DeleteComplete(string sEmailID);

		/// <summary>
		/// Marks all deleted emails as complete, removing it from next query.
		/// </summary>
		void DeleteCompleteAll();

		/// <summary>
		/// Marks all deleted emails as deleted, physically removing it from quarantine.
		/// </summary>
		void DeleteThrough();

		/// <summary>
		/// Purge accepted and deleted records older than the specified timestamp.
		/// </summary>
		/// <param name="iUTC">UTC timestamp.</param>
		void MaintenancePurge(long iUTC);

		/// <summary>
		/// Removes accepted and deleted records older than the specified timestamp.
		/// </summary>
		/// <param name="iUTC">UTC timestamp.</param>
		void MaintenanceDelOld(long iUTC);
	}
}
