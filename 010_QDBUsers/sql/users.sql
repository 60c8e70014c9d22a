-- The quarantine user list's reader (010 QUSR_READ), loaded after 012_FenraLor/sql/QuarantineDB.sql.
-- psqlODBC hands a boolean result column over as the text "1"/"0", which QUSR_READ's DataTable
-- cannot store in its Boolean columns (ADSync, AnySrv); as integers (SQL Server's bit) they
-- convert. So UserGetAll gives those two columns as int.
DROP FUNCTION UserGetAll();
CREATE FUNCTION UserGetAll() RETURNS TABLE ("ID" int, "UserName" varchar, "Verifier" varchar, "Rights" int,
    "ADSync" int, "AnySrv" int)
AS $$ SELECT ID, UserName, Verifier, Rights, ADSync::int, AnySrv::int FROM Users ORDER BY ID $$ LANGUAGE sql;
