/*
 * Runs one pass of the quarantine workflow against an ODBC database reached with the four
 * connection settings. SrvQuar registers a uniquely named server and uploads a local cache file,
 * which QuarCache fills with two messages built by Message and Processed. Moderate records
 * decisions by calling a stored procedure directly. AcptQuar then lists and completes the accepted
 * and deleted messages and purges. Decisions reads the server's Email rows between phases; the
 * upload needs the server ID, and moderation needs the uploaded IDs, which fixes the order of the
 * steps.
 */
using System;
using System.Data.Odbc;
using System.IO;
using FenraLor;
using wdbnet20;

// The engine's part: it registers its server, caches two quarantined messages, uploads the
// cache, and then works through the moderator's decisions. The database is named by QDB_SERVER,
// QDB_NAME, QDB_USER and QDB_PASS (defaults: this machine's stand-in, see stubs/QuarantineDB).
class Program
{
    /// <summary>
    /// The ?? fallback applies only when the variable is unset; a variable set to an empty value
    /// stays empty.
    /// </summary>
    static string Env(string name, string def) { return Environment.GetEnvironmentVariable(name) ?? def; }

    static int Main()
    {
        string srv = Env("QDB_SERVER", "127.0.0.1"), db = Env("QDB_NAME", "quarantine");
        string user = Env("QDB_USER", "quarsrv"), pass = Env("QDB_PASS", "quarsrv");
        // The cache file lives in this temporary folder, which is created if missing, and the
        // archive paths given to Processed point into it.
        string dir = Path.Combine(Path.GetTempPath(), "fenralor-example");
        Directory.CreateDirectory(dir);
        string cache = Path.Combine(dir, "CacheDB.sdf");
        string schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CacheSchema.sql");

        ISrvQuar quar = new SrvQuar();
        quar.Init((int)QDBTyp.sqlserver2008, srv, db, user, pass, false, false);
        // X16 pads the version to 16 hexadecimal digits.
        Console.WriteLine("GetSchemaVer: 0x" + quar.GetSchemaVer().ToString("X16"));
        // The tick count makes the name unique per run, so repeated runs register separate
        // servers.
        string name = "imftsrv_" + Environment.MachineName + "_" + DateTime.UtcNow.Ticks;
        int srvId = quar.CreateServer(name, "licence text", 8, 0);
        Console.WriteLine("CreateServer(" + name + "): " + srvId);

        IQuarCache qc = new QuarCache();
        qc.Init(cache, schema, "cachepass", false);
        // NewCache follows Init. Both messages are added before Close, and UploadNow then receives
        // only the file path and password.
        qc.NewCache();
        qc.AddQItem(Message("10.0.0.5", "spam@example.org", "user@example.com"), Processed("Cheap pills", dir + "/archive/msg1.eml", 7));
        qc.AddQItem(Message("10.0.0.6", "news@example.net", "boss@example.com"), Processed("Weekly news", dir + "/archive/msg2.eml", 5));
        qc.Close();
        Console.WriteLine("AddQItem: 2 messages in " + cache);

        quar.UploadNow(cache, "cachepass", srvId);
        Console.WriteLine("UploadNow: done");
        // The IDs come back ordered by subject. 'Cheap pills' sorts before 'Weekly news', so
        // ids[0] is the first cached message and ids[1] the second; indexing ids[1] needs both
        // rows to be present.
        string[] ids = Decisions(quar, srv, db, user, pass, srvId);

        // The moderator (its console is not in the tree) accepts the first message and deletes
        // the second; both wait for the engine to complete them.
        Moderate(srv, db, user, pass, ids[0], 2);
        Moderate(srv, db, user, pass, ids[1], 5);
        Console.WriteLine("moderator: accepted " + ids[0] + ", deleted " + ids[1]);

        IAcptQuar acpt = new AcptQuar();
        acpt.Init((int)QDBTyp.sqlserver2008, srv, db, user, pass, false, srvId, false);
        System.Collections.IEnumerator e = acpt.AcceptedGet();
        // Each accepted message is completed inside the loop, with one AcceptComplete call per ID.
        while (e.MoveNext())
        {
            IAcptEml eml = (IAcptEml)e.Current;
            Console.WriteLine("AcceptedGet: " + eml.GetEmailID() + " " + eml.GetFullPath());
            acpt.AcceptComplete(eml.GetEmailID());
            Console.WriteLine("AcceptComplete: " + eml.GetEmailID());
        }
        e = acpt.DeletedGet();
        while (e.MoveNext())
            Console.WriteLine("DeletedGet: " + ((IAcptEml)e.Current).GetEmailID());
        // Deleted messages are only listed above; this one call then completes them all together.
        acpt.DeleteCompleteAll();
        Console.WriteLine("DeleteCompleteAll: done");
        // Prints the state after completion; the returned IDs are not needed here.
        Decisions(quar, srv, db, user, pass, srvId);

        // The cutoff is one minute after now, as a UTC file time, the same unit Processed stores
        // in ATT_JOB_TIME.
        acpt.MaintenancePurge(DateTime.UtcNow.AddMinutes(1).ToFileTimeUtc());
        Console.WriteLine("MaintenancePurge: " + Decisions(quar, srv, db, user, pass, srvId).Length + " messages left");
        return 0;
    }

    static IWDBRec Message(string ip, string sender, string recipient)
    {
        IWDBRec r = new WDBRecClass();
        r[MIMEDAT_STR.ATT_IP] = ip;
        r[MIMEDAT_STR.ATT_IP_PROTO] = 4;
        r[MIMEDAT_STR.ATT_EHLO] = "mail." + sender.Substring(sender.IndexOf('@') + 1);
        r[MIMEDAT_STR.ATT_SENDER] = sender;
        ((IWDBCollection)r[MIMEDAT_STR.ATT_RECIP_LIST]).Add(recipient);
        return r;
    }

    static IWDBRec Processed(string subject, string archFile, int scl)
    {
        IWDBRec p = new WDBRecClass();
        p[EMLPROC_STR.ATT_ARCH_PATH] = archFile;
        p[EMLPROC_STR.ATT_SCL] = scl;
        p[EMLPROC_STR.ATT_SCL_NEW] = scl;
        // The job time is a UTC file time stored as a decimal.
        p[EMLPROC_STR.ATT_JOB_TIME] = (decimal)DateTime.UtcNow.ToFileTimeUtc();
        p[EMLPROC_STR.ATT_BODY] = "Body of " + subject;
        IWDBRec rec = new WDBRecClass();
        rec[MIMEDAT_STR.ATT_ATTACH_NAME] = "offer.pdf";
        rec[MIMEDAT_STR.ATT_ATTACH_TYPE] = "application/pdf";
        rec[MIMEDAT_STR.ATT_ATTACH_SIZE] = 1234;
        ((IWDBCollection)p[EMLPROC_STR.ATT_ATTACH_LIST]).Add(rec);
        // Each pair becomes a header record of name and value, added in the order Subject, From,
        // To.
        foreach (string[] h in new[] { new[] { "Subject", subject }, new[] { "From", "someone" }, new[] { "To", "you" } })
        {
            rec = new WDBRecClass();
            rec[MIMEDAT_STR.ATT_HDR_NAME] = h[0];
            rec[MIMEDAT_STR.ATT_HDR_VALUE] = h[1];
            ((IWDBCollection)p[EMLPROC_STR.ATT_HEADER_LIST]).Add(rec);
        }
        IWDBRec rule = new WDBRecClass();
        rule[EMLPROC_STR.ATT_QRULE_SCL_CHG] = scl;
        IWDBRec hit = new WDBRecClass();
        hit[EMLPROC_STR.ATT_HITS_HDR] = "Subject";
        // The hit's expression is the subject's first word and its part is the whole subject, so
        // 'Cheap pills' gives 'Cheap'.
        hit[EMLPROC_STR.ATT_HITS_EXP] = subject.Split(' ')[0];
        hit[EMLPROC_STR.ATT_HITS_PART] = subject;
        ((IWDBCollection)rule[EMLPROC_STR.ATT_HITS]).Add(hit);
        ((IWDBCollection)p[EMLPROC_STR.ATT_QRULE_LIST]).Add(rule);
        return p;
    }

    static OdbcConnection Open(string srv, string db, string user, string pass)
    {
        // The driver is named in the connection string, and the four values are concatenated into
        // it as given.
        OdbcConnection c = new OdbcConnection("Driver={ODBC Driver 13 for SQL Server};Server=" + srv + ";Database=" + db + ";Uid=" + user + ";Pwd=" + pass + ";");
        c.Open();
        return c;
    }

    static void Moderate(string srv, string db, string user, string pass, string id, int dec)
    {
        using (OdbcConnection c = Open(srv, db, user, pass))
        using (OdbcCommand cmd = new OdbcCommand("{CALL DecisionSet(?, ?)}", c))
        {
            cmd.Parameters.Add("@emailID", OdbcType.NVarChar).Value = id;
            cmd.Parameters.Add("@dec", OdbcType.Int).Value = dec;
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>Prints the server's messages in the database with their decisions.</summary>
    static string[] Decisions(ISrvQuar quar, string srv, string db, string user, string pass, int srvId)
    {
        var ids = new System.Collections.Generic.List<string>();
        using (OdbcConnection c = Open(srv, db, user, pass))
        using (OdbcCommand cmd = new OdbcCommand("SELECT e.ID, e.SubjectHdr, e.FinalDecision FROM Email e JOIN Archive a ON a.ID = e.ArchID WHERE a.SrvID = ? ORDER BY e.SubjectHdr", c))
        {
            cmd.Parameters.Add("@srvID", OdbcType.Int).Value = srvId;
            using (OdbcDataReader r = cmd.ExecuteReader())
                while (r.Read())
                {
                    ids.Add(r.GetString(0));
                    // GetSrvName is called once per row; the third column is read as an int.
                    Console.WriteLine("  in " + quar.GetSrvName(srvId, true) + ": " + r.GetString(0) + " '" + r.GetString(1) + "' decision " + r.GetInt32(2));
                }
        }
        return ids.ToArray();
    }
}
