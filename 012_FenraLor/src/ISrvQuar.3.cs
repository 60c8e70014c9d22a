using System.Runtime.InteropServices;
using wdbnet20;

namespace FenraLor
{
	/// <summary>
	/// Provide access to an imfuned v8.0 imfTune service quarantine.
	/// </summary>
	[GuidAttribute("8A643689-0F0B-4990-A6E7-DF1FB01E8B13")]
	[ComVisible(true)]
	public interface ISrvQuar
	{
		/// <summary>
		/// Open this instance.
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
		/// Close this instance.
		/// </summary>
		void Close();

		/// <summary>
		/// Create an imfTune service record for metrics.
		/// </summary>
		/// <param name="sSrvName">The service name.</param>
		/// <param name="sLic">The license.</param>
		/// <param name="iVUp">The service upper version.</param>
		/// <param name="iVLo">The service lower version.</param>
		/// <returns>The new service ID.</returns>
		int CreateServer(string sSrvName, string sLic, int iVUp, int iVLo);

		/// <summary>
		/// Creates an archive location entry, and returns its id.
		/// </summary>
		/// <param name="sArchPath">The archive path.</param>
		/// <param name="iSrvID">The server id.</param>
		/// <returns>The archive id.</returns>
		int CreateArchive(string sArchPath, int iSrvID);

		/// <summary>
		/// Updates the quarantine service record.
		/// </summary>
		/// <param name="sSrvName">The service name.</param>
		/// <param name="sLic">The service license.</param>
		/// <param name="lastMain">The last date the statistics were updated sent.</param>
		/// <param name="lastAcc">The last date the accepted records were copied.</param>
		/// <param name="iVUp">The service upper version.</param>
		/// <param name="iVLo">The service lower version.</param>
		int UpdateServer(string sSrvName, string sLic, object lastMain, object lastAcc, int iVUp, int iVLo);

		/// <summary>
		/// Removes the server from the repository.
		/// </summary>
		/// <param name="iSrvID">The server id.</param>
		/// <param name="bMarkAsDel">If true, mark as deleted instead of removing the record.</param>
		/// <param name="bFailNotEmpty">If true, fail if the server is not empty, ie. it has pending or processed email in the quarantine.</param>
		void RemoveServer(int iSrvID, bool bMarkAsDel, bool bFailNotEmpty);

		/// <summary>
		/// Note: this method is non-standard intially because of legacy exportation issues.
		/// Uploads the cached records.
		/// </summary>
		/// <param name="sCachePath">The cached database path.</param>
		/// <param name="sCachePass">The cached database password.</param>
		/// <param name="iSrvID">The identifier of the service reporting the cache.</param>
		void UploadNow(string sCachePath, string sCachePass, int iSrvID);

		/// <summary>
		/// Diagnostic function to obtain a number based on the database type.
		/// </summary>
		/// <param name="dbTyp">DB type.</param>
		/// <returns>Schema number (5 for v5.*)</returns>
		int GetDBServerVer(int dbTyp);

		/// <summary>
		/// Diagnostic function to obtain the version info of the schema which is a number by default.
		/// </summary>
		/// <returns>The schema version.</returns>
		ulong GetSchemaVer();

		/// <summary>
		/// Retreieve the service ID based on the name
		/// </summary>
		/// <param name="sName">The service name.</param>
		/// <param name="bReadDel">If true, return the identifier even if it was marked as deleted. Otherwise, return 0 upon a deleted service.</param>
		/// <returns>The service identifier.</returns>
		int GetServer(string sName, bool bReadDel);

		/// <summary>
		/// Gets the server info.
		/// </summary>
		/// <param name="sName">Name of the s.</param>
		/// <param name="iSrvID">The i SRV ID.</param>
		/// <param name="sLic">The s lic.</param>
		/// <param name="lastMain">The last main.</param>
		/// <param name="lastAcc">The last acc.</param>
		/// <param name="iVerUp">The i ver up.</param>
		/// <param name="iVerLo">The i ver lo.</param>
		void GetServerInfo(string sName, out int iSrvID, out string sLic, out object lastMain, out object lastAcc, out int iVerUp, out int iVerLo);

		/// <summary>
		/// Note: this method is non-standard intially because of legacy exportation issues.
		/// Exports a <see cref="wdbnet20.IWDBRec"/> recordset containing the server name in ascending order, and their corresponding identifiers.
		/// </summary>
		/// <param name="recSrvs">The destination recordset.</param>
		void GetServerList(IWDBRec recSrvs);

		/// <summary>
		/// Retreieve the service name based on the ID.
		/// </summary>
		/// <param name="iSrvID">The service identifier.</param>
		/// <param name="bReadDel">If true, return the name even if it was marked as deleted. Otherwise, return empty upon a deleted service.</param>
		/// <returns>The service name.</returns>
		string GetSrvName(int iSrvID, bool bReadDel);
	}
}
