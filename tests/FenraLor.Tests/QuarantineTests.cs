/*
 * Builds a small quarantine cache file with QuarCache, pushes it into a SQL database with
 * SrvQuar.UploadNow, and checks the resulting rows with direct ODBC queries. Every test creates
 * its own server record under a unique name, and Rows counts only rows reached through that
 * server's archives, so tests sharing one database do not see each other's data. AcptQuar is
 * opened for one server id and changes the per-email decision values, which the decision test
 * reads back after each call. Connection settings come from environment variables, with local
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using FenraLor;
using wdbnet20;
using Xunit;

public class QuarantineTests
{
    /// <summary>
    /// Returns the variable's value, or the default when it is unset; an empty value is kept, not
    /// replaced.
    /// </summary>
    static string Env(string n, string d) { return Environment.GetEnvironmentVariable(n) ?? d; }
    static readonly string Srv = Env("QDB_SERVER", "127.0.0.1"), Db = Env("QDB_NAME", "quarantine"),
        User = Env("QDB_USER", "quarsrv"), Pass = Env("QDB_PASS", "quarsrv");
    /// <summary>
    /// Static, so every cache file made during one test run lands in the same fresh folder under
    /// the temp path.
    /// </summary>
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "fenralor-tests-" + Guid.NewGuid().ToString("N"));

    static SrvQuar Server()
    {
        SrvQuar q = new SrvQuar();
        // Server, Decisions and Open all use the same server, database and credentials, so the
        // checks read the database that the classes under test wrote.
        q.Init((int)QDBTyp.sqlserver2008, Srv, Db, User, Pass, false, false);
        return q;
    }

    /// <summary>
    /// Unlike SrvQuar, AcptQuar is initialised with the server id whose emails the decision calls
    /// work on.
    /// </summary>
    static AcptQuar Decisions(int srvId)
    {
        AcptQuar a = new AcptQuar();
        a.Init((int)QDBTyp.sqlserver2008, Srv, Db, User, Pass, false, srvId, false);
        return a;
    }

    /// <summary>A cache holding two messages, each with an attachment, two headers and a rule hit.</summary>
    static string Cache()
    {
        // CreateDirectory does nothing when the folder already exists, so each call just adds
        // another uniquely named cache file.
        Directory.CreateDirectory(Dir);
        string path = Path.Combine(Dir, Guid.NewGuid().ToString("N") + ".sdf");
        QuarCache qc = new QuarCache();
        // Init alone does not give a usable cache: NewCache must follow before AddQItem, as the
        // last test shows.
        qc.Init(path, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CacheSchema.sql"), "pw", false);
        qc.NewCache();
        // Each loop word becomes the sender name, the archive file name, both header values and
        // the hit expression, and comes back from the database as the subject that Rows uses as
        // the decision key.
        foreach (string subject in new[] { "first", "second" })
        {
            IWDBRec eml = new WDBRecClass();
            eml[MIMEDAT_STR.ATT_SENDER] = subject + "@example.org";
            ((IWDBCollection)eml[MIMEDAT_STR.ATT_RECIP_LIST]).Add("to@example.com");
            IWDBRec proc = new WDBRecClass();
            proc[EMLPROC_STR.ATT_ARCH_PATH] = Dir + "/arch/" + subject + ".eml";
            // The job time is two days in the past, as a file time; the decision test brackets it
            // with one cutoff three days back, which leaves it alone, and another at now.
            proc[EMLPROC_STR.ATT_JOB_TIME] = (decimal)DateTime.UtcNow.AddDays(-2).ToFileTimeUtc();
            IWDBRec rec = new WDBRecClass();
            rec[MIMEDAT_STR.ATT_ATTACH_NAME] = "a.pdf";
            ((IWDBCollection)proc[EMLPROC_STR.ATT_ATTACH_LIST]).Add(rec);
            foreach (string h in new[] { "Subject", "X-Spam" })
            {
                rec = new WDBRecClass();
                rec[MIMEDAT_STR.ATT_HDR_NAME] = h;
                rec[MIMEDAT_STR.ATT_HDR_VALUE] = subject;
                ((IWDBCollection)proc[EMLPROC_STR.ATT_HEADER_LIST]).Add(rec);
            }
            IWDBRec rule = new WDBRecClass();
            rec = new WDBRecClass();
            rec[EMLPROC_STR.ATT_HITS_EXP] = subject;
            ((IWDBCollection)rule[EMLPROC_STR.ATT_HITS]).Add(rec);
            ((IWDBCollection)proc[EMLPROC_STR.ATT_QRULE_LIST]).Add(rule);
            qc.AddQItem(eml, proc);
        }
        // The cache is closed before its path is handed to UploadNow.
        qc.Close();
        return path;
    }

    static OdbcConnection Open()
    {
        OdbcConnection c = new OdbcConnection("Driver={ODBC Driver 13 for SQL Server};Server=" + Srv + ";Database=" + Db + ";Uid=" + User + ";Pwd=" + Pass + ";");
        c.Open();
        return c;
    }

    /// <summary>The server's rows in each quarantine table, and the decisions by subject.</summary>
    static string Rows(int srvId, out Dictionary<string, int> decisions)
    {
        decisions = new Dictionary<string, int>();
        using (OdbcConnection c = Open())
        {
            // Limits every query to emails whose archive belongs to the given server; each query
            // has exactly one ? placeholder, bound by position, so the ODBC parameter name has no
            // effect.
            string emails = "(SELECT e.ID FROM Email e JOIN Archive a ON a.ID = e.ArchID WHERE a.SrvID = ?)";
            List<string> counts = new List<string>();
            // The six counts come back in this fixed order: Email, Attachment, Header, Recipient,
            // Sender, KMatch.
            foreach (string sql in new[] { "SELECT count(*) FROM Email WHERE ID IN " + emails,
                "SELECT count(*) FROM Attachment WHERE EmailID IN " + emails, "SELECT count(*) FROM Header WHERE EmailID IN " + emails,
                "SELECT count(*) FROM Recipient WHERE EmailID IN " + emails, "SELECT count(*) FROM Sender WHERE EmailID IN " + emails,
                "SELECT count(*) FROM KMatch m JOIN KRule r ON r.ID = m.RuleID WHERE r.EmailID IN " + emails })
                using (OdbcCommand cmd = new OdbcCommand(sql, c))
                {
                    cmd.Parameters.Add("@srvID", OdbcType.Int).Value = srvId;
                    counts.Add(Convert.ToString(cmd.ExecuteScalar()));
                }
            using (OdbcCommand cmd = new OdbcCommand("SELECT SubjectHdr, FinalDecision FROM Email WHERE ID IN " + emails, c))
            {
                cmd.Parameters.Add("@srvID", OdbcType.Int).Value = srvId;
                // Keyed by subject, so two emails with the same subject would keep only the last
                // one read.
                using (OdbcDataReader r = cmd.ExecuteReader())
                    while (r.Read()) decisions[r.GetString(0)] = r.GetInt32(1);
            }
            return string.Join(",", counts);
        }
    }

    /// <summary>
    /// Drains the enumerator of IAcptEml items and joins their email ids with commas; an empty
    /// enumerator gives "", which the tests use to assert an empty list.
    /// </summary>
    static string IdOf(AcptQuar a, System.Collections.IEnumerator list)
    {
        List<string> ids = new List<string>();
        while (list.MoveNext()) ids.Add(((IAcptEml)list.Current).GetEmailID());
        return string.Join(",", ids);
    }

    [Fact]
    public void UploadMovesTheCacheToTheServerTables()
    {
        SrvQuar q = Server();
        // Only the upper 32 bits of the schema version are checked.
        Assert.Equal(5UL, q.GetSchemaVer() >> 32);
        string name = "up" + Guid.NewGuid().ToString("N");
        int srvId = q.CreateServer("imftsrv_" + name, "lic", 8, 0);

        q.UploadNow(Cache(), "pw", srvId);

        Dictionary<string, int> dec;
        // Traced from Cache: 2 emails; 1 attachment each gives 2; 2 headers each gives 4; one
        // recipient, one sender and one rule hit each give 2 apiece.
        Assert.Equal("2,2,4,2,2,2", Rows(srvId, out dec));
        // A fresh upload leaves every decision at 0.
        Assert.Equal(0, dec["first"]);
        Assert.Equal(0, dec["second"]);
    }

    [Fact]
    public void ServerRecordsAreCreatedUpdatedListedAndMarkedDeleted()
    {
        SrvQuar q = Server();
        string name = "imftsrv_rec" + Guid.NewGuid().ToString("N");
        int srvId = q.CreateServer(name, "lic", 8, 0);
        // CreateArchive returns a positive id on success and, as the missing-server test shows, -1
        // when the server is gone.
        Assert.Equal(srvId, q.GetServer(name, false));
        Assert.True(q.CreateArchive("/arch/", srvId) > 0);

        DateTime t = new DateTime(2026, 5, 4, 3, 2, 1, DateTimeKind.Utc);
        Assert.Equal(srvId, q.UpdateServer(name, "lic2", (decimal)t.ToFileTimeUtc(), (decimal)t.ToFileTimeUtc(), 8, 1));
        int id, up, lo; string lic; object main, acc;
        q.GetServerInfo(name, out id, out lic, out main, out acc, out up, out lo);
        Assert.Equal(new object[] { srvId, "lic2", (decimal)t.ToFileTimeUtc(), 8, 1 }, new object[] { id, lic, main, up, lo });

        IWDBRec list = new WDBRecClass();
        q.GetServerList(list);
        // The entry holds the full name under SEC_SRV_QNAME and the name without the "imftsrv_"
        // prefix under SEC_SRV_NAME.
        Assert.Contains(((IWDBCollection)list[WDBID.SEC_SRVS]).Cast<IWDBRec>(), r => (string)r[WDBID.SEC_SRV_QNAME] == name
            && (string)r[WDBID.SEC_SRV_NAME] == name.Substring("imftsrv_".Length) && (int)r[WDBID.SEC_SRV_ID] == srvId);

        q.RemoveServer(srvId, true, false);                                 // marked as deleted
        // After the mark, lookups with false no longer see the server (-1 and ""), while the
        // variants with true still return its id and name.
        Assert.Equal(-1, q.GetServer(name, false));
        Assert.Equal(srvId, q.GetServer(name, true));
        Assert.Equal("", q.GetSrvName(srvId, false));
        Assert.Equal(name, q.GetSrvName(srvId, true));
    }

    [Fact]
    public void DecisionsChangeAsEachCallSays()
    {
        SrvQuar q = Server();
        int srvId = q.CreateServer("dec" + Guid.NewGuid().ToString("N"), "lic", 8, 0);
        q.UploadNow(Cache(), "pw", srvId);
        AcptQuar a = Decisions(srvId);
        Dictionary<string, int> dec;

        a.MaintenanceDelOld(DateTime.UtcNow.AddDays(-3).ToFileTimeUtc());   // the mail is 2 days old
        // Rows is called only for its decisions output here; the count string is ignored.
        Rows(srvId, out dec);
        Assert.Equal(0, dec["first"]);
        a.MaintenanceDelOld(DateTime.UtcNow.ToFileTimeUtc());               // undecided -> 7
        Rows(srvId, out dec);
        Assert.Equal(new[] { 7, 7 }, new[] { dec["first"], dec["second"] });
        Assert.Equal("", IdOf(a, a.DeletedGet()));                          // 7 is not in 4..5

        string id;
        using (OdbcConnection c = Open())
        using (OdbcCommand cmd = new OdbcCommand("SELECT ID FROM Email WHERE SubjectHdr = ? AND ArchID IN (SELECT ID FROM Archive WHERE SrvID = ?)", c))
        {
            cmd.Parameters.Add("@s", OdbcType.NVarChar).Value = "first";
            cmd.Parameters.Add("@srv", OdbcType.Int).Value = srvId;
            // The Email ID is read as a string, the form that AcceptRevert and the other per-email
            // calls take.
            id = (string)cmd.ExecuteScalar();
        }
        a.AcceptRevert(id);                                                  // 1: accepted
        Assert.Equal(id, IdOf(a, a.AcceptedGet()));
        a.AcceptCompleteAll();                                               // only 2 -> 3
        Rows(srvId, out dec);
        Assert.Equal(1, dec["first"]);
        // AcceptComplete on this one email moves it from 1 to 3, which AcceptCompleteAll above did
        // not do.
        a.AcceptComplete(id);
        Rows(srvId, out dec);
        Assert.Equal(3, dec["first"]);
        a.DeleteRevert(id);                                                  // 4: deleted
        Assert.Equal(id, IdOf(a, a.DeletedGet()));
        a.DeleteThrough();                                                   // 4..5 -> 6
        Rows(srvId, out dec);
        // first went from 4 to 6 through DeleteThrough, while second, still at 7, was left alone.
        Assert.Equal(new[] { 6, 7 }, new[] { dec["first"], dec["second"] });

        a.MaintenancePurge(DateTime.UtcNow.ToFileTimeUtc());                 // decided and old: gone
        // All six counts fall to 0, so the purge also removed the dependent attachment, header,
        // recipient, sender and match rows.
        Assert.Equal("0,0,0,0,0,0", Rows(srvId, out dec));
    }

    [Fact]
    public void UploadingTheSameCacheTwiceFailsOnTheDuplicateKeysAndAddsNothing()
    {
        SrvQuar q = Server();
        int srvId = q.CreateServer("dup" + Guid.NewGuid().ToString("N"), "lic", 8, 0);
        // The same cache file is uploaded twice, so both uploads carry identical keys.
        string cache = Cache();
        q.UploadNow(cache, "pw", srvId);

        Assert.Throws<OdbcException>(() => q.UploadNow(cache, "pw", srvId));
        Dictionary<string, int> dec;
        // The counts match a single upload, so the failed second upload left no partial rows.
        Assert.Equal("2,2,4,2,2,2", Rows(srvId, out dec));
    }

    [Fact]
    public void CallsOnAMissingServerFail()
    {
        SrvQuar q = Server();
        int missing = q.CreateServer("gone" + Guid.NewGuid().ToString("N"), "lic", 8, 0);
        // Unlike the marked deletion in the server record test, after this even GetSrvName with
        // true returns "".
        q.RemoveServer(missing, false, true);

        // Failure shows up in two ways: CreateArchive, GetSrvName and UpdateServer return -1 or
        // "", while UploadNow and RemoveServer throw COMException.
        Assert.Equal(-1, q.CreateArchive("/arch/", missing));
        Assert.Throws<COMException>(() => q.UploadNow(Cache(), "pw", missing));
        Assert.Throws<COMException>(() => q.RemoveServer(missing, false, false));
        Assert.Equal("", q.GetSrvName(missing, true));
        // No server was ever created under this name, so UpdateServer finds nothing and returns
        // -1.
        Assert.Equal(-1, q.UpdateServer("gone-" + missing, "lic", 0m, 0m, 8, 0));
    }

    [Fact]
    public void AddingToACacheThatWasNeverMadeFails()
    {
        QuarCache qc = new QuarCache();
        // No NewCache call follows Init, so no cache file exists when AddQItem runs.
        qc.Init(Path.Combine(Dir, "never.sdf"), "CacheSchema.sql", "pw", false);
        Assert.Throws<System.Data.SqlServerCe.SqlCeException>(() => qc.AddQItem(new WDBRecClass(), new WDBRecClass()));
    }
}
