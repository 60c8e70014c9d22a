using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace ZaldeRia.Diagnostics
{
    /// <summary>
    /// Appends timestamped lines to one log file and rolls it over at a size limit. Once a critical
    /// or error entry has been written, the limit shrinks to about 1Mb past that point, so the
    /// critical entries are preserved early in a small file.
    /// </summary>
    public class LogHelper
    {
        // Constructors:
        //
        public LogHelper() { }
        /// <summary>
        /// Logging is switched on only if Init succeeds. With an empty path the logger stays off
        /// whatever bEnabled says.
        /// </summary>
        public LogHelper(string spath, bool bMod, bool bEnabled) { if (Init(spath, bMod)) m_bOn = bEnabled; }

        // Initialization:
        //
        public bool Init(string spath, bool bMod)
        {
            m_logFile = null;
            m_bOn = false;

            if (spath == null || spath.Length == 0)
                return false;
            
            //
            // if bMod is true and the "diagnostics" directory exists, the log file is placed in "diagnostics\\spath.log"
            //	
            if (bMod)
            {
                // When bMod is set and a "diagnostics" folder exists beside the path, the log
                // moves into it. Either way a three-character extension is swapped for "log", so
                // "C:\x\app.exe" becomes "C:\x\diagnostics\app.log".
                string sDir = Path.Combine(Path.GetDirectoryName(spath), WDEV_DIAG_DIR);
                if (Directory.Exists(sDir))
                    spath = Path.Combine(sDir, Path.GetFileName(spath));

                // The check is for a dot exactly four characters from the end, so "a.exe" becomes
                // "a.log" but "a.json" becomes "a.json.log".
                if (spath.Length > 4 && spath[spath.Length - 4] == '.')
                    m_logFile = spath.Remove(spath.Length - 3) + "log";
                else
                    m_logFile = spath + ".log";
            }
            else
                m_logFile = spath;

            // default log file size is 20Mb. But if there are critical entries in the log, we limit it to 1Mb
            // past where they were (critical entries are marked at the top).
            InitCriticalState();
            // Logging is on even when the file does not exist yet; LogMessage creates it on the
            // first write.
            m_bOn = true;
            return true;
        }

        private bool InitCriticalState()
        {
            bool bRet = false;
            string sLine = null;
            m_CriSz = 0;

            try
            {
                if (!File.Exists(m_logFile))
                    return false;

                // Only the first line is read, because the critical signature is always written at
                // offset 0.
                using (StreamReader reader = File.OpenText(m_logFile))
                    sLine = reader.ReadLine();

                // If this log file has critical entries, adjust the critical size
                if (sLine.StartsWith(WDEV_CRITICAL_SIG, StringComparison.CurrentCultureIgnoreCase))
                {
                    FileInfo fi = new FileInfo(m_logFile);
                    // Example: a 3Mb file that already holds critical entries gets a limit of 4Mb,
                    // capped at m_MaxSz (20Mb).
                    m_CriSz = fi.Length + WDEV_CRI_LOGSIZE;
                    if (m_CriSz > m_MaxSz)
                        m_CriSz = m_MaxSz;
            }
            }
            catch (Exception)
            { // not important if this fails.
            }
            return bRet;
        }

        public bool Enable { get { return m_bOn; } set { m_bOn = value; } }

        public void LogMessage(LogType type, string sReport)
        {
            if (m_logFile == null || !m_bOn)
                return;

            lock (m_fileLock)
            {
                try
                {
                    // format is: date,time,pid,thrdID,
                    // "level": msg
                    // date:  DD-MM-YYYY
                    // time:  HH:MM:SS,ms
                    // pid:   pid in hex
                    // thrd:  thrd_ID in hex
                    //
                    // if there have been errors with file creation we add this to the next line in the log file.
                    long lsz = 0;
                    bool bNewF = false;
                    DateTime time = DateTime.Now;
                    string sTxt = String.Format("{0:00}-{1:00}-{2:0000},{3:00}:{4:00}:{5:00},{6:000},{7:X8},{8:X8},",
                        time.Day, time.Month, time.Year, time.Hour, time.Minute, time.Second, time.Millisecond,
                        Process.GetCurrentProcess().Id, Thread.CurrentThread.ManagedThreadId);
                    
                    // The file is created first so that the later File.Open(FileMode.Open) for the
                    // marker cannot fail on a missing file.
                    if (!File.Exists(m_logFile))
                        File.CreateText(m_logFile).Close();

                    // Write the error to our file
                    using (StreamWriter lw = File.AppendText(m_logFile))
                    {
                        // A failure recorded during an earlier rollover is reported on the next
                        // successful write, and then cleared.
                        if (m_NewFileErr != null)
                        {
                            lw.Write(sTxt);
                        lw.WriteLine(LogTyp(LogType.WDEV_WRN) + "\"EXCEPTION in StartNewFile(): " + m_NewFileErr + "\"");
                        m_NewFileErr = null;
                        }

                        lw.Write(sTxt);
                    lw.WriteLine('"' + LogTyp(type) + sReport + '"');
                    // The position after the append is the file size, which feeds both the limit
                    // check and the critical cutoff.
                    lsz = lw.BaseStream.Position;

                        // Check if we hit the size limit (critical size takes precedence)
                        if (lsz >= SizeLimit())
                        {
                            bNewF = true;
                            lw.Write(sTxt);
                        lw.WriteLine(LogTyp(LogType.WDEV_INF) + "\"-----File Size Limit Reached-----\"");
                        }
                        lw.Flush();
                    }

                    // if this message is critical and we don't have our critical limits initialized, then
                    // we mark the file and adjust our size limits.
                if (m_CriSz == 0 && type <= LogType.WDEV_ERR)
                    {
                    using (FileStream fs = File.Open(m_logFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                        // We need to put a marker at the beginning of the file!
                        ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                        // The marker is inserted before the existing text, which is kept; a file
                        // that another logger has marked already is left as it is.
                        byte[] oldText = new byte[fs.Length];
                        fs.Read(oldText, 0, oldText.Length);
                        if (!asciiEncoding.GetString(oldText).StartsWith(WDEV_CRITICAL_SIG + "\r\n"))
                        {
                            fs.Position = 0;
                            fs.Write(asciiEncoding.GetBytes(WDEV_CRITICAL_SIG + "\r\n"), 0, WDEV_CRITICAL_SIG.Length + 2);
                            fs.Write(oldText, 0, oldText.Length);
                        }
                        fs.Flush();
                    }

                        // now determine where our critical log entries should stop (we give about 1Mb of extra
                        // space to hold the critical log data)
                        if (lsz > 0)
                            m_CriSz = (m_MaxSz < (lsz + WDEV_CRI_LOGSIZE)) ? m_MaxSz : (lsz + WDEV_CRI_LOGSIZE);
                        else
                            m_CriSz = WDEV_CRI_LOGSIZE;
                    }
                    // The rollover runs after the writer is closed, because File.Move needs the
                    // file unlocked.
                    if (bNewF)
                        StartNewFile();

                    m_iFailCnt = 0;// Succeeded: reset log failure count!
                }
                catch (Exception)
                {
                    // Failed: increment log failure count!
                    m_iFailCnt++;
                // After more than 50 consecutive failures logging turns itself off. A failed
                // rollover adds 10 to the count, so repeated rollover failures disable logging
                // sooner.
                if (m_iFailCnt > 50)
                    m_bOn = false;
                }
            }
        }

        private long SizeLimit()
        {
            // A positive critical size overrides the default 20Mb limit.
            return m_CriSz <= 0 ? m_MaxSz : m_CriSz;
        }

        private string LogTyp(LogType type)
        {
            string s = "INF: ";
            switch (type)
            {
                case LogType.WDEV_CRI: s = "CRI: "; break;
                case LogType.WDEV_ERR: s = "ERR: "; break;
                case LogType.WDEV_WRN: s = "WRN: "; break;
                case LogType.WDEV_INF: break;
             }
             return s;
        }

        private void StartNewFile()
        {
            // we need to find a new file with a new name.
            long i = 0; // ID 
            string sfile = null;

            if (m_logFile == null || !m_bOn)
                return;
            m_NewFileErr = null; // clear from previous failure

            try
            {
            // Are there critical entries in this log file? If so, then find an unused
            // critical error log name, otherwise overwrite the old log file.
            if (m_CriSz > 0)
                {
                    // Critical logs are never overwritten; each one gets the next free "_errN.log"
                    // suffix.
                    do
                    {
                        i++;
                        sfile = m_logFile + "_err" + i.ToString() + ".log";
                    } while (File.Exists(sfile));
                }
                else
                {
                    // Rename the more recent log file to an older file - most recent
                    // overwrite...
                sfile = m_logFile + "_old.log";
                if (File.Exists(sfile))
                    File.Delete(sfile);
                }

                File.Move(m_logFile, sfile);
                // The new file starts without critical entries, so it goes back to the default
                // size limit.
                m_CriSz = 0;
            }
            catch (Exception ex)
            {
                m_iFailCnt += 10;
                m_NewFileErr = ex.Message; // will log on next write
                // The rethrow reaches LogMessage's catch, which increments the failure count
                // again.
                throw;
            }
        }

        private string m_logFile;		// full path to log file
        private object m_fileLock = new object();
        private long m_MaxSz = WDEV_DEF_LOGSIZE;// Max size of log file
        private string m_NewFileErr;		// set on file creation error
        private int m_iFailCnt;		// log failure count
        private bool m_bOn;		// Toggle logging on or off
        private long m_CriSz;		// if > 0, log contains critical entries = (transition-size + WDEV_CRI_LOGSIZE)

        private const string WDEV_CRITICAL_SIG = "Critical Log Entries";
        private const string WDEV_DIAG_DIR = "diagnostics";
        private const long WDEV_DEF_LOGSIZE = (1024 * 1024 * 20);
        private const long WDEV_CRI_LOGSIZE = (1024 * 1024);

    }
}
