/*
 * Holds the fixed strings and numbers used by the quarantine database code: ODBC call-escape
 * strings for its stored procedures, the names of two database roles, a login prefix, a command
 * timeout, upload batch sizes and two major version numbers. In the call strings, each "?" is a
 * positional parameter. A leading "? =" returns the procedure's result through the first
 * parameter, ahead of its inputs.
 */
using ZaldeRia.SQLServerDB;

namespace ZaldeRia.Quarantine
{
    static internal class QConst
    {
        // -------------------------- [Stored procedures] --------------------------
        public const string sp_CreateServer = "{? = CALL CreateServer(?, ?, ?, ?, ?, ?, ?, ?, ?)}";
        public const string sp_CreateArchive = "{? = CALL CreateArchive(?, ?, ?, ?)}";

        /// <summary>
        /// CreateEmail has no return slot, so every placeholder is an input, and one parameter must
        /// be bound for each, in order.
        /// </summary>
        public const string sp_CreateEmail =
            "{ CALL CreateEmail(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?) }";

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
        /// DecisionNoneTotal takes no arguments, so its only placeholder is the return value.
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
        /// <summary>
        /// RemoveUserSubRecs and RemoveUser are separate procedures, each taking one argument and
        /// returning no value.
        /// </summary>
        public const string sp_RemoveUserSubRecs = "{CALL RemoveUserSubRecs(?)}";
        public const string sp_CreateUser = "{? = CALL CreateUser(?, ?, ?, ?, ?, ?, ?)}";
        public const string sp_CreateUserObj = "{? = CALL CreateUserObj(?, ?, ?, ?, ?, ?)}";
        public const string sp_CreateUserEml = "{? = CALL CreateUserEml(?, ?, ?, ?, ?)}";
        public const string sp_AddUserSrv = "{? = CALL AddUserSrv(?, ?)}";
        public const string sp_EditUser = "{? = CALL EditUser(?, ?, ?, ?, ?, ?, ?)}";
        public const string RoleServer = "role_imftune_server";
        public const string RoleModerator = "role_imftune_mod";
        public const string QUAR_LOGIN_PRFX = "imftsrv_";

        public const int CMD_TIMEOUT = 300;
        /// <summary>
        /// Emails are uploaded in batches of 100 and other records in batches of 400.
        /// </summary>
        public const int UPLOAD_EML_BATCH_SIZE = 100;
        public const int UPLOAD_BATCH_SIZE = 400;

        public const int IMFTUNEV8_MAJOR = 8;
        public const int SCHEMAV8_MAJOR = 5;
    }
}
