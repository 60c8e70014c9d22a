/*
 * Holds the shared constants for the quarantine database: stored-procedure call strings in ODBC
 * call escape syntax, role names, a login prefix, tuning values and version numbers. Callers bind
 * parameters to each "?" by position, so the count and order of placeholders must match the
 * procedure's parameter list.
 */
using System;


namespace ZaldeRia.Quarantine
{
	static class QConst
	{
		// SQL calls
		public const string sp_CreateServer = "{? = CALL CreateServer(?, ?, ?, ?, ?, ?, ?, ?, ?)}";
		/// <summary>
		/// A leading "? =" makes the procedure's return value the first bound parameter, ahead of
		/// the four inputs.
		/// </summary>
		public const string sp_CreateArchive = "{? = CALL CreateArchive(?, ?, ?, ?)}";
		/// <summary>
		/// Twenty-eight positional placeholders and no return slot, so any change to the
		/// procedure's parameters must be mirrored here and wherever parameters are bound.
		/// </summary>
		public const string sp_CreateEmail = "{ CALL CreateEmail(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?) }";
		public const string sp_CreateAttach = "{ CALL CreateAttach (?, ?, ?, ?, ?) }";
		public const string sp_CreateHdr = "{ CALL CreateHdr (?, ?, ?, ?) }";
		public const string sp_CreateRcp = "{ CALL CreateRcp (?, ?, ?) }";
		public const string sp_CreateSender = "{ CALL CreateSender (?, ?, ?) }";
		public const string sp_CreateRule = "{ CALL CreateRule (?, ?, ?, ?, ?) }";
		public const string sp_CreateHit = "{ Call CreateHit (?, ?, ?, ?, ?) }";

		public const string sp_DecisionSet = "{CALL DecisionSet(?, ?)}";
		public const string sp_DecisionSetGroup = "{CALL DecisionSetGroup(?, ?, ?)}";
		public const string sp_DecisionGetGroup = "{CALL DecisionGetGroup(?, ?, ?)}";
		/// <summary>
		/// Takes no arguments, so the returned total is its only parameter.
		/// </summary>
		public const string sp_DecisionNoneTotal = "{? = CALL DecisionNoneTotal}";

		public const string sp_PurgeEmls = "{CALL PurgeEmls(?, ?)}";
		public const string sp_MarkEmlAsDeleted = "{CALL MarkEmlAsDeleted(?, ?, ?)}";

		public const string sp_ModeratorInfoGet = "{CALL ModeratorInfoGet}";
		public const string sp_ServerInfoGet = "{CALL ServerInfoGet(?)}";
		public const string sp_ServerNameGet = "{CALL ServerNameGet(?)}";
		public const string sp_RemoveSrv = "{? = CALL RemoveSrv(?, ?)}";
		public const string sp_MarkSrvAsDeleted = "{ CALL MarkSrvAsDeleted(?)}";

		public const string sp_UserGetAll = "{CALL UserGetAll}";
		public const string sp_ServerGetAll = "{CALL ServerGetAll}";
		public const string sp_UserSrvsGet = "{CALL UserSrvsGet(?)}";
		public const string sp_UserObjsGet = "{CALL UserObjsGet(?)}";
		public const string sp_UserEmlsGet = "{CALL UserEmlsGet(?)}";
		public const string sp_ObjEmlsGet = "{CALL ObjEmlsGet(?)}";
		public const string sp_RemoveUser = "{CALL RemoveUser(?)}";
		public const string sp_RemoveUserSubRecs = "{CALL RemoveUserSubRecs(?)}";

		public const string sp_CreateUser = "{? = CALL CreateUser(?, ?, ?, ?, ?, ?, ?)}";
		public const string sp_CreateUserObj = "{? = CALL CreateUserObj(?, ?, ?, ?, ?, ?)}";
		public const string sp_CreateUserEml = "{? = CALL CreateUserEml(?, ?, ?, ?, ?)}";
		public const string sp_AddUserSrv = "{? = CALL AddUserSrv(?, ?)}";
		public const string sp_EditUser = "{? = CALL EditUser(?, ?, ?, ?, ?, ?, ?)}";

		// Roles & Group Names
		public const string RoleServer = "role_imftune_server";
		/// <summary>
		/// As compile-time constants, these strings are copied into every assembly that uses them
		/// when it is built, so changing a value means rebuilding those callers.
		/// </summary>
		public const string RoleModerator = "role_imftune_mod";

		// Quarantine database Login prefix
		public const string QUAR_LOGIN_PRFX = "imftsrv_";

		// Tuning
		public const int CMD_TIMEOUT = 300;
		/// <summary>
		/// The email batch (100) is a quarter of the general upload batch (400).
		/// </summary>
		public const int UPLOAD_EML_BATCH_SIZE = 100;
		public const int UPLOAD_BATCH_SIZE = 400;

		// Version constants
		public const int IMFTUNEV8_MAJOR = 8;
		/// <summary>
		/// The schema major (5) is a different number from the product major (8), so the two must
		/// not be swapped.
		/// </summary>
		public const int SCHEMAV8_MAJOR = 5;
	}
}
