/*
 * Holds the command texts and fixed values shared by the quarantine code. Each procedure string
 * uses ODBC call escape syntax: each ? is a positional parameter, and a leading "? =" is a return
 * value bound ahead of the inputs. Callers must therefore bind parameters in the procedure's own
 * order, one per marker.
 */
namespace ZaldeRia.Quarantine
{
	internal static class QConst
	{
		#region Service Stored Procedures

		/// <summary>
		/// The return marker comes first, then nine inputs, so ten parameters must be bound in that
		/// order.
		/// </summary>
		public const string sp_CreateServer = "{? = CALL CreateServer(?, ?, ?, ?, ?, ?, ?, ?, ?)}";

		public const string sp_CreateArchive = "{? = CALL CreateArchive(?, ?, ?, ?)}";

		/// <summary>
		/// No return value here; the 28 input markers must each get one bound parameter, in
		/// procedure order.
		/// </summary>
		public const string sp_CreateEmail = "{ CALL CreateEmail(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?) }";
		public const string sp_CreateAttach = "{ CALL CreateAttach (?, ?, ?, ?, ?) }";
		public const string sp_CreateHdr = "{ CALL CreateHdr (?, ?, ?, ?) }";
		public const string sp_CreateRcp = "{ CALL CreateRcp (?, ?, ?) }";
		public const string sp_CreateSender = "{ CALL CreateSender (?, ?, ?) }";
		public const string sp_CreateRule = "{ CALL CreateRule (?, ?, ?, ?, ?) }";
		public const string sp_CreateHit = "{ Call CreateHit (?, ?, ?, ?, ?) }";

		#endregion Service Stored Procedures

		#region Quarantine

		public const string sp_DecisionSet = "{CALL DecisionSet(?, ?)}";
		public const string sp_DecisionSetGroup = "{CALL DecisionSetGroup(?, ?, ?)}";
		public const string sp_DecisionGetGroup = "{CALL DecisionGetGroup(?, ?, ?)}";
		/// <summary>
		/// No input markers; only the return value is read, so nothing is bound before it.
		/// </summary>
		public const string sp_DecisionNoneTotal = "{? = CALL DecisionNoneTotal}";
		public const string sp_PurgeEmls = "{CALL PurgeEmls(?, ?)}";
		public const string sp_MarkEmlAsDeleted = "{CALL MarkEmlAsDeleted(?, ?, ?)}";

		#endregion Quarantine

		#region Administration

		public const string sp_ModeratorInfoGet = "{CALL ModeratorInfoGet}";
		public const string sp_ServerInfoGet = "{CALL ServerInfoGet(?)}";
		public const string sp_ServerNameGet = "{CALL ServerNameGet(?)}";
		/// <summary>
		/// This returns a value, unlike sp_MarkSrvAsDeleted below, which has none.
		/// </summary>
		public const string sp_RemoveSrv = "{? = CALL RemoveSrv(?, ?)}";
		public const string sp_MarkSrvAsDeleted = "{ CALL MarkSrvAsDeleted(?)}";

		#endregion Administration

		#region User Management

		public const string sp_UserGetAll = "{CALL UserGetAll}";
		public const string sp_ServerGetAll = "{CALL ServerGetAll}";

		public const string sp_UserSrvsGet = "{CALL UserSrvsGet(?)}";
		public const string sp_UserObjsGet = "{CALL UserObjsGet(?)}";
		public const string sp_UserEmlsGet = "{CALL UserEmlsGet(?)}";

		public const string sp_ObjEmlsGet = "{CALL ObjEmlsGet(?)}";

		public const string sp_RemoveUser = "{CALL RemoveUser(?)}";
		public const string sp_RemoveUserSubRecs = "{CALL RemoveUserSubRecs(?)}";

		/// <summary>
		/// One return marker plus seven inputs; sp_EditUser has the same shape.
		/// </summary>
		public const string sp_CreateUser = "{? = CALL CreateUser(?, ?, ?, ?, ?, ?, ?)}";
		public const string sp_CreateUserObj = "{? = CALL CreateUserObj(?, ?, ?, ?, ?, ?)}";
		public const string sp_CreateUserEml = "{? = CALL CreateUserEml(?, ?, ?, ?, ?)}";

		public const string sp_AddUserSrv = "{? = CALL AddUserSrv(?, ?)}";

		public const string sp_EditUser = "{? = CALL EditUser(?, ?, ?, ?, ?, ?, ?)}";

		public const string RoleServer = "role_imftune_server";
		public const string RoleModerator = "role_imftune_mod";

		public const string QUAR_LOGIN_PRFX = "imftsrv_";

		#endregion User Management

		public const int CMD_TIMEOUT = 300;
		public const int UPLOAD_EML_BATCH_SIZE = 100;
		public const int UPLOAD_BATCH_SIZE = 400;

		/// <summary>
		/// Service major 8 and schema major 5 are separate numbers, so a service version is not
		/// compared directly with a schema version.
		/// </summary>
		public const int IMFTUNEV8_MAJOR = 8;
		public const int SCHEMAV8_MAJOR = 5;
	}
}
