-- The quarantine database, written for PostgreSQL (the stand-in for SQL Server, reached through
-- psqlODBC under the ODBC driver name that the code uses). The code calls only stored procedures
-- ({CALL X(?, ...)} and {? = CALL X(?, ...)}); psqlODBC runs each as SELECT * FROM X(...), so each
-- procedure is a function here: its parameters in the code's bind order, its OUT parameters
-- after the return value (the first result column feeds the "? =" placeholder, the next ones the
-- output parameters in order), and its result set as RETURNS TABLE with the column names that
-- the callers read. Procedures of 012 (SrvQuar, AcptQuar) and of 010 (QUSR_READ, QUSR_WRITE).
-- Decisions (Email.FinalDecision): 0 none, 1 accepted, 2 accepted and pending completion,
-- 3 accept done, 4 deleted, 5 deleted and pending completion, 6 delete done, 7 deleted by age,
-- 8 kept for the report only.
-- psqlODBC hands a boolean result column over as the characters '0'/'1', which the callers'
-- bool DataTable columns refuse; the functions give such columns as int 0/1 (which they take).

CREATE TABLE Moderator (ID varchar(32) PRIMARY KEY, SchemaVer_Upper int NOT NULL, SchemaVer_Lower int NOT NULL,
    ModVer_Upper int NOT NULL, ModVer_Lower int NOT NULL, Replica boolean NOT NULL, Complete boolean NOT NULL);
INSERT INTO Moderator VALUES (replace(gen_random_uuid()::text, '-', ''), 5, 0, 8, 0, false, true);

CREATE TABLE Servers (ID serial PRIMARY KEY, SrvName varchar(255) NOT NULL, License varchar(4000) NOT NULL DEFAULT '',
    LastMaintenance timestamp NOT NULL, LastAccess timestamp NOT NULL,
    IMFTuneVer_Upper int NOT NULL /* <= 0: marked as deleted */, IMFTuneVer_Lower int NOT NULL);
CREATE UNIQUE INDEX Servers_Name ON Servers (lower(SrvName));
CREATE TABLE Archive (ID serial PRIMARY KEY, SrvID int NOT NULL REFERENCES Servers, ArchPath varchar(255) NOT NULL);
CREATE UNIQUE INDEX Archive_Path ON Archive (SrvID, lower(ArchPath));
CREATE TABLE Email (ID varchar(32) PRIMARY KEY, ArchID int NOT NULL REFERENCES Archive, ArchFile varchar(255),
    SCL int, SCLNew int, SCLOpr int, SCLChg int, EMLAction int, EMLActionRpt varchar(255), JobsDone int, JobsFailed int,
    JobTime timestamp, IP varchar(255), IPType int, EHLO varchar(255), Sender varchar(255), SubjectHdr varchar(255),
    FromHdr varchar(255), ToHdr varchar(255), CCHdr varchar(255), BCCHdr varchar(255), LogPath varchar(255),
    KRptPath varchar(255), ARplyRpt varchar(255), Body text, Whitelisted boolean, Authenticated boolean,
    FinalDecision int NOT NULL DEFAULT 0);
CREATE TABLE Attachment (ID varchar(32) PRIMARY KEY, Size int, EmailID varchar(32) NOT NULL REFERENCES Email ON DELETE CASCADE,
    AttachName varchar(255), MediaType varchar(255));
CREATE TABLE Header (ID varchar(32) PRIMARY KEY, EmailID varchar(32) NOT NULL REFERENCES Email ON DELETE CASCADE,
    HdrName varchar(255), HdrValue varchar(255));
CREATE TABLE Recipient (ID varchar(32) PRIMARY KEY, EmailID varchar(32) NOT NULL REFERENCES Email ON DELETE CASCADE,
    RecipAddr varchar(255));
CREATE TABLE Sender (ID varchar(32) PRIMARY KEY, EmailID varchar(32) NOT NULL REFERENCES Email ON DELETE CASCADE,
    SenderAddr varchar(255));
CREATE TABLE KRule (ID varchar(32) PRIMARY KEY, RuleName varchar(255), SCLOpr int, SCLChg int,
    EmailID varchar(32) NOT NULL REFERENCES Email ON DELETE CASCADE);
CREATE TABLE KMatch (ID varchar(32) PRIMARY KEY, HdrName varchar(255), Expression varchar(255), Source varchar(255),
    RuleID varchar(32) NOT NULL REFERENCES KRule ON DELETE CASCADE);

CREATE TABLE Users (ID serial PRIMARY KEY, UserName varchar(255) NOT NULL, Verifier varchar(255) NOT NULL DEFAULT '',
    Rights int NOT NULL, ADSync boolean NOT NULL, AnySrv boolean NOT NULL);
CREATE UNIQUE INDEX Users_Name ON Users (lower(UserName));
CREATE TABLE UserSrv (UserID int NOT NULL REFERENCES Users ON DELETE CASCADE,
    ServerID int NOT NULL REFERENCES Servers ON DELETE CASCADE, PRIMARY KEY (UserID, ServerID));
CREATE TABLE UserObj (ID serial PRIMARY KEY, UserID int NOT NULL REFERENCES Users ON DELETE CASCADE,
    ADID varchar(1024) NOT NULL, ADUSNHI int, ADUSNLO int);
CREATE TABLE UserEml (ID serial PRIMARY KEY, UserID int NOT NULL REFERENCES Users ON DELETE CASCADE,
    ObjID int NOT NULL /* -1: entered by hand */, EmlAddr varchar(255) NOT NULL);

-- ---- servers and archives (SrvQuar) ----

CREATE FUNCTION ModeratorInfoGet() RETURNS TABLE ("ID" varchar, "SchemaVer_Upper" int, "SchemaVer_Lower" int,
    "ModVer_Upper" int, "ModVer_Lower" int, "Replica" int, "Complete" int)
AS $$ SELECT ID, SchemaVer_Upper, SchemaVer_Lower, ModVer_Upper, ModVer_Lower, Replica::int, Complete::int FROM Moderator $$ LANGUAGE sql;

-- creates the server, or updates the one of that name; fails (1) when it exists and failExist,
-- or when it does not and failNExist
CREATE FUNCTION CreateServer(servName varchar, servLic varchar, servVerUp int, servVerLo int, lastMain timestamp,
    lastAcc timestamp, failExist boolean, failNExist boolean, OUT ret int, OUT servID int) AS $$
BEGIN
    SELECT s.ID INTO servID FROM Servers s WHERE lower(s.SrvName) = lower(servName);
    IF servID IS NOT NULL THEN
        IF failExist THEN ret := 1; servID := NULL; RETURN; END IF;
        UPDATE Servers SET License = servLic, IMFTuneVer_Upper = servVerUp, IMFTuneVer_Lower = servVerLo,
            LastMaintenance = lastMain, LastAccess = lastAcc WHERE ID = servID;
    ELSE
        IF failNExist THEN ret := 1; RETURN; END IF;
        INSERT INTO Servers (SrvName, License, LastMaintenance, LastAccess, IMFTuneVer_Upper, IMFTuneVer_Lower)
            VALUES (servName, servLic, lastMain, lastAcc, servVerUp, servVerLo) RETURNING ID INTO servID;
    END IF;
    ret := 0;
END $$ LANGUAGE plpgsql;

-- the archive folder's id for the server (an existing one unless failExist); 1 when the server
-- does not exist
CREATE FUNCTION CreateArchive(srvID int, archDir varchar, failExist boolean, OUT ret int, OUT archID int) AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Servers s WHERE s.ID = CreateArchive.srvID) THEN ret := 1; RETURN; END IF;
    SELECT a.ID INTO archID FROM Archive a WHERE a.SrvID = CreateArchive.srvID AND lower(a.ArchPath) = lower(archDir);
    IF archID IS NOT NULL THEN
        IF failExist THEN ret := 1; archID := NULL; RETURN; END IF;
    ELSE
        INSERT INTO Archive (SrvID, ArchPath) VALUES (CreateArchive.srvID, archDir) RETURNING ID INTO archID;
    END IF;
    ret := 0;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION MarkSrvAsDeleted(servID int) RETURNS void AS $$
    UPDATE Servers SET IMFTuneVer_Upper = -abs(IMFTuneVer_Upper) WHERE ID = servID $$ LANGUAGE sql;

-- removes the server with its archives and mail; 1 when it does not exist, or when it still
-- holds mail and failnotempty
CREATE FUNCTION RemoveSrv(servID int, failnotempty boolean) RETURNS int AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Servers s WHERE s.ID = servID) THEN RETURN 1; END IF;
    IF failnotempty AND EXISTS (SELECT 1 FROM Email e JOIN Archive a ON a.ID = e.ArchID WHERE a.SrvID = servID) THEN
        RETURN 1;
    END IF;
    DELETE FROM Email WHERE ArchID IN (SELECT a.ID FROM Archive a WHERE a.SrvID = servID);
    DELETE FROM Archive WHERE SrvID = servID;
    DELETE FROM Servers WHERE ID = servID;
    RETURN 0;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION ServerInfoGet(servName varchar) RETURNS TABLE ("ID" int, "License" varchar, "LastMaintenance" timestamp,
    "LastAccess" timestamp, "IMFTuneVer_Upper" int, "IMFTuneVer_Lower" int)
AS $$ SELECT ID, License, LastMaintenance, LastAccess, IMFTuneVer_Upper, IMFTuneVer_Lower FROM Servers
    WHERE lower(SrvName) = lower(servName) $$ LANGUAGE sql;

CREATE FUNCTION ServerNameGet(servID int) RETURNS TABLE ("SrvName" varchar, "License" varchar, "LastMaintenance" timestamp,
    "LastAccess" timestamp, "IMFTuneVer_Upper" int, "IMFTuneVer_Lower" int)
AS $$ SELECT SrvName, License, LastMaintenance, LastAccess, IMFTuneVer_Upper, IMFTuneVer_Lower FROM Servers
    WHERE ID = servID $$ LANGUAGE sql;

-- ---- the upload of a server's cache (SrvQuar.UploadNow), in the code's bind order ----

CREATE FUNCTION CreateEmail(ID varchar, ArchID int, ArchFile varchar, SCL int, SCLNew int, SCLOpr int, SCLChg int,
    EMLAction int, EMLActionRpt varchar, JobsDone int, JobsFailed int, JobTime timestamp, IP varchar, IPType int,
    EHLO varchar, Sender varchar, SubjectHdr varchar, FromHdr varchar, ToHdr varchar, CCHdr varchar, BCCHdr varchar,
    LogPath varchar, KRptPath varchar, ARplyRpt varchar, Body text, Whitelisted boolean, Authenticated boolean,
    FinalDecision int) RETURNS void
AS $$ INSERT INTO Email VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16, $17, $18, $19,
    $20, $21, $22, $23, $24, $25, $26, $27, $28) $$ LANGUAGE sql;

CREATE FUNCTION CreateAttach(ID varchar, Size int, EmailID varchar, AttachName varchar, MediaType varchar) RETURNS void
AS $$ INSERT INTO Attachment VALUES ($1, $2, $3, $4, $5) $$ LANGUAGE sql;

CREATE FUNCTION CreateHdr(ID varchar, EmailID varchar, HdrName varchar, HdrValue varchar) RETURNS void
AS $$ INSERT INTO Header VALUES ($1, $2, $3, $4) $$ LANGUAGE sql;

CREATE FUNCTION CreateRcp(ID varchar, EmailID varchar, RecipAddr varchar) RETURNS void
AS $$ INSERT INTO Recipient VALUES ($1, $2, $3) $$ LANGUAGE sql;

CREATE FUNCTION CreateSender(ID varchar, EmailID varchar, SenderAddr varchar) RETURNS void
AS $$ INSERT INTO Sender VALUES ($1, $2, $3) $$ LANGUAGE sql;

CREATE FUNCTION CreateRule(ID varchar, RuleName varchar, SCLOpr int, SCLChg int, EmailID varchar) RETURNS void
AS $$ INSERT INTO KRule VALUES ($1, $2, $3, $4, $5) $$ LANGUAGE sql;

CREATE FUNCTION CreateHit(ID varchar, HdrName varchar, Expression varchar, Source varchar, RuleID varchar) RETURNS void
AS $$ INSERT INTO KMatch VALUES ($1, $2, $3, $4, $5) $$ LANGUAGE sql;

-- ---- moderator decisions (AcptQuar) ----

-- the server's mail whose decision lies in decStart..decEnd
CREATE FUNCTION DecisionGetGroup(srvID int, decStart int, decEnd int) RETURNS TABLE ("ID" varchar, "ArchFile" varchar,
    "ArchPath" varchar)
AS $$ SELECT e.ID, e.ArchFile, a.ArchPath FROM Email e JOIN Archive a ON a.ID = e.ArchID
    WHERE a.SrvID = $1 AND e.FinalDecision BETWEEN $2 AND $3 ORDER BY e.ID $$ LANGUAGE sql;

-- the server's mail whose decision lies in decStart..decEnd-1 gets decision decEnd
CREATE FUNCTION DecisionSetGroup(srvID int, decStart int, decEnd int) RETURNS void
AS $$ UPDATE Email SET FinalDecision = $3 WHERE FinalDecision >= $2 AND FinalDecision < $3
    AND ArchID IN (SELECT a.ID FROM Archive a WHERE a.SrvID = $1) $$ LANGUAGE sql;

CREATE FUNCTION DecisionSet(emailID varchar, newDec int) RETURNS void
AS $$ UPDATE Email SET FinalDecision = $2 WHERE ID = $1 $$ LANGUAGE sql;

-- removes the server's decided mail (accepted or deleted) older than timeOld
CREATE FUNCTION PurgeEmls(srvID int, timeOld timestamp) RETURNS void
AS $$ DELETE FROM Email WHERE FinalDecision BETWEEN 1 AND 7 AND JobTime < $2
    AND ArchID IN (SELECT a.ID FROM Archive a WHERE a.SrvID = $1) $$ LANGUAGE sql;

-- the server's undecided mail older than timeOld gets decision newDec
CREATE FUNCTION MarkEmlAsDeleted(srvID int, timeOld timestamp, newDec int) RETURNS void
AS $$ UPDATE Email SET FinalDecision = $3 WHERE FinalDecision = 0 AND JobTime < $2
    AND ArchID IN (SELECT a.ID FROM Archive a WHERE a.SrvID = $1) $$ LANGUAGE sql;

-- ---- quarantine users (010 QUSR_READ / QUSR_WRITE) ----

CREATE FUNCTION ServerGetAll() RETURNS TABLE ("ID" int, "SrvName" varchar, "License" varchar, "LastMaintenance" timestamp,
    "LastAccess" timestamp, "IMFTuneVer_Upper" int, "IMFTuneVer_Lower" int)
AS $$ SELECT ID, SrvName, License, LastMaintenance, LastAccess, IMFTuneVer_Upper, IMFTuneVer_Lower FROM Servers
    ORDER BY ID $$ LANGUAGE sql;

CREATE FUNCTION UserSrvsGet(userID int) RETURNS TABLE ("ID" int, "SrvName" varchar, "License" varchar,
    "LastMaintenance" timestamp, "LastAccess" timestamp, "IMFTuneVer_Upper" int, "IMFTuneVer_Lower" int)
AS $$ SELECT s.ID, s.SrvName, s.License, s.LastMaintenance, s.LastAccess, s.IMFTuneVer_Upper, s.IMFTuneVer_Lower
    FROM Servers s JOIN UserSrv us ON us.ServerID = s.ID WHERE us.UserID = $1 ORDER BY s.ID $$ LANGUAGE sql;

CREATE FUNCTION UserGetAll() RETURNS TABLE ("ID" int, "UserName" varchar, "Verifier" varchar, "Rights" int,
    "ADSync" int, "AnySrv" int)
AS $$ SELECT ID, UserName, Verifier, Rights, ADSync::int, AnySrv::int FROM Users ORDER BY ID $$ LANGUAGE sql;

CREATE FUNCTION UserEmlsGet(userID int) RETURNS TABLE ("ID" int, "EmlAddr" varchar, "ObjID" int)
AS $$ SELECT ID, EmlAddr, ObjID FROM UserEml WHERE UserID = $1 ORDER BY ID $$ LANGUAGE sql;

CREATE FUNCTION ObjEmlsGet(objID int) RETURNS TABLE ("ID" int, "EmlAddr" varchar, "ObjID" int)
AS $$ SELECT ID, EmlAddr, ObjID FROM UserEml WHERE ObjID = $1 ORDER BY ID $$ LANGUAGE sql;

CREATE FUNCTION UserObjsGet(userID int) RETURNS TABLE ("ID" int, "ADID" varchar, "ADUSNHI" int, "ADUSNLO" int)
AS $$ SELECT ID, ADID, ADUSNHI, ADUSNLO FROM UserObj WHERE UserID = $1 ORDER BY ID $$ LANGUAGE sql;

CREATE FUNCTION RemoveUser(userID int) RETURNS void
AS $$ DELETE FROM Users WHERE ID = $1 $$ LANGUAGE sql;

CREATE FUNCTION RemoveUserSubRecs(userID int) RETURNS void AS $$
    DELETE FROM UserSrv WHERE UserID = $1;
    DELETE FROM UserEml WHERE UserID = $1;
    DELETE FROM UserObj WHERE UserID = $1;
$$ LANGUAGE sql;

-- the user's id; 1 when the name exists and failExist (else the existing id)
CREATE FUNCTION CreateUser(userName varchar, userVerif varchar, userRights int, adSync boolean, anySrv boolean,
    failExist boolean, OUT ret int, OUT userID int) AS $$
BEGIN
    SELECT u.ID INTO userID FROM Users u WHERE lower(u.UserName) = lower(CreateUser.userName);
    IF userID IS NOT NULL THEN
        IF failExist THEN ret := 1; userID := NULL; RETURN; END IF;
    ELSE
        INSERT INTO Users (UserName, Verifier, Rights, ADSync, AnySrv)
            VALUES (CreateUser.userName, userVerif, userRights, adSync, anySrv) RETURNING ID INTO userID;
    END IF;
    ret := 0;
END $$ LANGUAGE plpgsql;

-- -1 when the user does not exist; the verifier changes only with changePass
CREATE FUNCTION EditUser(userID int, userName varchar, userVerif varchar, userRights int, adSync boolean, anySrv boolean,
    changePass boolean) RETURNS int AS $$
BEGIN
    UPDATE Users u SET UserName = EditUser.userName, Rights = userRights, ADSync = EditUser.adSync,
        AnySrv = EditUser.anySrv, Verifier = CASE WHEN changePass THEN userVerif ELSE u.Verifier END
        WHERE u.ID = EditUser.userID;
    IF NOT FOUND THEN RETURN -1; END IF;
    RETURN 0;
END $$ LANGUAGE plpgsql;

-- a server that does not exist raises the foreign-key error
CREATE FUNCTION AddUserSrv(userID int, serverID int) RETURNS int AS $$
BEGIN
    INSERT INTO UserSrv (UserID, ServerID) VALUES (AddUserSrv.userID, AddUserSrv.serverID) ON CONFLICT DO NOTHING;
    RETURN 0;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION CreateUserObj(userID int, adObject varchar, adUSNHi int, adUSNLo int, failExist boolean,
    OUT ret int, OUT objID int) AS $$
BEGIN
    SELECT o.ID INTO objID FROM UserObj o WHERE o.UserID = CreateUserObj.userID AND lower(o.ADID) = lower(adObject);
    IF objID IS NOT NULL THEN
        IF failExist THEN ret := 1; objID := NULL; RETURN; END IF;
        UPDATE UserObj SET ADUSNHI = CreateUserObj.adUSNHi, ADUSNLO = CreateUserObj.adUSNLo WHERE ID = objID;
    ELSE
        INSERT INTO UserObj (UserID, ADID, ADUSNHI, ADUSNLO) VALUES (CreateUserObj.userID, adObject, CreateUserObj.adUSNHi, CreateUserObj.adUSNLo)
            RETURNING ID INTO objID;
    END IF;
    ret := 0;
END $$ LANGUAGE plpgsql;

-- adID is the directory object that the address came from (-1: entered by hand)
CREATE FUNCTION CreateUserEml(userID int, adID int, userEmail varchar, failExist boolean, OUT ret int, OUT emlID int) AS $$
BEGIN
    SELECT e.ID INTO emlID FROM UserEml e WHERE e.UserID = CreateUserEml.userID AND e.ObjID = adID
        AND lower(e.EmlAddr) = lower(userEmail);
    IF emlID IS NOT NULL THEN
        IF failExist THEN ret := 1; emlID := NULL; RETURN; END IF;
    ELSE
        INSERT INTO UserEml (UserID, ObjID, EmlAddr) VALUES (CreateUserEml.userID, adID, userEmail) RETURNING ID INTO emlID;
    END IF;
    ret := 0;
END $$ LANGUAGE plpgsql;
