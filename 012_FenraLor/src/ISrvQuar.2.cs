using System;
using System.Data.Odbc;
using System.Data.SqlServerCe;

using System.Runtime.InteropServices;   //ClassInterface, ClassInterfaceType, ComVisibleAttribute, 
using System.Runtime.CompilerServices;  //Not Used - Example Only
using System.Collections;               //Not Used - Example Only

using wdbnet20;
using QDBUsers;

namespace FenraLor
{
    // IMPORTANT! ISrvQuar.cs must have the same guid/interface as ISrvQuar_Blank.cs which is exposed to COM caller!
    // ISrvQuar_Blank is built last after all dependent DLLs are built.
    // ISrvQuar is built first exposing this interface

    [ComVisible(true), Guid("5BB59E26-94A3-42ee-8C87-FA9AA199F033")]
    public interface ISrvQuar
    {
    	/// <summary>
    	///  Initializes Quarantine Controller and checks registration license
    	/// </summary>
    	///
    	/// <param name="dbTyp"> Type of Database Server from QDBTyp Enum </param>
    	/// <param name="sSrvName"> Dabase Server Name </param>
    	/// <param name="sDBName"> Dabase Name </param>
    	/// <param name="sSrvUser"> Database Logon Username </param>
    	/// <param name="sSrvPass"> Dabase Logon Password </param>
    	/// <param name="bWinAuth"> User Windows Authentication </param>
    	/// <param name="bLog"> Enable Logging </param>
    	///
    	void Init(int dbTyp, string sSrvName, string sDBName, string sSrvUser, string sSrvPass, bool bWinAuth, bool bLog);

    	/// <summary>
    	///  Closes Database Connection
    	/// </summary>
    	///
    	void Close();

		/// <summary>
		///  Create a new record to track a server
		/// </summary>
		/// <param name="sSrvName"> Server Name </param>
		/// <param name="sLic"> Server License </param>
		/// <param name="iVUp"> IMF Tune Upper Version DWORD </param>
		/// <param name="iVLo"> IMF Tune Lower Version DWORD </param>
		/// <returns> ID assigned to new server; -1 on error </returns>
		///
		int CreateServer(string sSrvName, string sLic, int iVUp, int iVLo);

		/// <summary>
		/// Create/Add a new Archive Directory path
		/// </summary>
		/// <param name="sArchPath"> Full Directory path to archive </param>
		/// <param name="iSrvID"> Server ID that owns this archive path </param>
		/// <returns> ID of Archive path; -1 on error </returns>
		///
		int CreateArchive(string sArchPath, int iSrvID);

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
		int UpdateServer(string sSrvName, string sLic, object lastMain, object lastAcc, int iVUp, int iVLo);

		/// <summary>
		/// Removes/Puts Quarantine Server on hold from uploading cache. No changes are made to server.
		/// </summary>
		/// <param name="iSrvID"> Server ID to remove </param>
		/// <param name="bMarkAsDel"> TRUE to prevent duplicate cache uploads after the replica is removed </param>
		/// <param name="bFailNotEmpty"> Whether to fail if server has an entries to sync from mult-tier relationships </param>
		///
		void RemoveServer(int iSrvID, bool bMarkAsDel, bool bFailNotEmpty);

		/// <summary>
		/// Uploads Quarantine cache files to IMF KEECF_DB
		///  1. Upload Quarantine Cache File (.sce3) into DBServer
		/// </summary>
		/// <param name="sCachePath"> Full path to Quarantine Cache File </param>
		/// <param name="sCachePass"> Password to open Quarantine Cache File </param>
		/// <param name="iSrvID"> ID of Server database to associate with cache. Obtained from CreateServer() </param>
		///
		void UploadNow(string sCachePath, string sCachePass, int iSrvID);

		/// <summary>
		///  Retrieve the version of a specific database server.
		/// </summary>
		/// <param name="dbTyp"> Type of Database Server from QDBTyp Enum </param>
		/// <returns> Database server QDBTyp value if successful; else QDBTyp.notsupported </returns>
		///
		int GetDBServerVer(int dbTyp);

		/// <summary>
		///  Retrieve the last schema version on the quarantine DB server.
		///  Ex: Enables replicas to check if they need a rule update.
		/// </summary>
		/// <returns> Schema version upper and lower 32-bits combined into 64-bit QWORD </returns>
		///
	    ulong GetSchemaVer();

		/// <summary>
		/// Gets ServerID for a specific server name
		/// </summary>
		/// <param name="sSrvName"> Server Name </param>
		/// <param name="bReadDel"> Whether or not to read deleted servers </param>
		/// <returns> ServerID if found; on failure -1 </returns>
		///
		int GetServer(string sSrvName, bool bReadDel);

		/// <summary>
		/// Gets ServerID and other server information for a specific server name
		/// </summary>
		/// <param name="sSrvName"> Server Name </param>
		/// <param name="iSrvID"> Out: Server ID if found; on failure -1 </param>
		/// <param name="sLic"> Out: Server license </param>
		/// <param name="lastMain"> Out: Last Maintenance Time (FILETIME GMT) </param>
		/// <param name="lastAcc"> Out: Last Access Time (FILETIME GMT) </param>
		/// <param name="iVerUp"> Out: IMF Tune Upper Version DWORD </param>
		/// <param name="iVerLo"> Out: IMF Tune Lower Version DWORD </param>
		///
		void GetServerInfo(string sSrvName, out int iSrvID, out string sLic, out object lastMain, out object lastAcc, out int iVerUp, out int iVerLo);

		/// <summary>
		/// Gets the server name from the server ID
		/// </summary>
		/// <param name="iSrvID"> Server ID of the Quarantine Server </param>
		/// <param name="bReadDel"> Whether or not to read deleted servers </param>
		/// <returns> Server name </returns>
		///
		string GetSrvName(int iSrvID, bool bReadDel);

		/// <summary>
		/// Retrieves an opened ADO recordset containing a list servers opened by queryWizard.
		/// </summary>
		/// <param name="recSrvs"> Returns a IWDBRec Interface. </param>
		///
		void GetServerList(IWDBRec recSrvs);
    }
}
