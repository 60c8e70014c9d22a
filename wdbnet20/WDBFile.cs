/*
 * Keeps a configuration database as a whole-file, in-memory store. Initialize loads the file under
 * a libc flock and every later call needs it first; records stay in a list with a deleted flag,
 * and reads walk that list per record type with a cursor. Changes only mark the store modified
 * until Commit rewrites the whole file, unless the open asked for autocommit. Purge physically
 * drops deleted records and renumbers the rest, and Close releases the lock and discards anything
 * uncommitted. LockFile and UnlockFile expose the same lock to callers that replace a file without
 * reading it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace wdbnet20
{
    /// <summary>
    /// A configuration database file: records read by type, appended, deleted by position.
    /// </summary>
    public interface IWDB
    {
        void Initialize(string bstrFileName, WDBInitFlags Flags);
        void ReadFirst(WDBRec rec, WDBID recType, int flags = 0);
        void ReadNext(WDBRec rec, WDBID recType);
        void Append(WDBRec rec);
        void Delete(uint position);
        void DeleteAll();
        void Commit(bool force);
        void Purge();
        void Close();
        object get_PropDat(WDBID PropID);
        void set_PropDat(WDBID PropID, object newVal);
        object this[WDBID PropID] { get; set; }
    }

    /// <summary>
    /// The file object as the callers name it: <c>new WDBFile()</c> makes a WDBFileClass.
    /// </summary>
    [ComImport]
    [Guid("9C4E2F61-1A8B-4D3E-B7C5-3F0A6D2E9B48")]
    [CoClass(typeof(WDBFileClass))]
    public interface WDBFile : IWDB
    {
    }

    /// <summary>
    /// The managed, file-backed engine. A file holds its properties and its records, deleted ones
    /// included until Purge. Changes stay in memory until Commit, unless the file was opened with
    /// WDBFLAG_AUTOCOMMIT; Close without Commit drops them. Every open holds a lock on the file:
    /// shared, or exclusive with WDBFLAG_EXCLUSIVE, so an exclusive open fails while another
    /// holder has the file and any open fails while another holds it exclusively.
    /// </summary>
    public class WDBFileClass : WDBFile
    {
        /// <summary>HRESULT_FROM_WIN32(ERROR_NOT_FOUND): no (more) record of the type asked.</summary>
        public const int WDB_E_NOT_FOUND = unchecked((int)0x80070490);
        private const int E_FILE_NOT_FOUND = unchecked((int)0x80070002);
        private const int E_SHARING_VIOLATION = unchecked((int)0x80070020);
        private const int E_ACCESS_DENIED = unchecked((int)0x80070005);
        private const int E_INVALID_DATA = unchecked((int)0x8007000D);
        private const int E_NOT_OPEN = unchecked((int)0x800704DF);
        /// <summary>
        /// Every saved file starts with these bytes, followed by the version number 1.
        /// </summary>
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("WDBNET20");

        /// <summary>
        /// A record stays in the list with Deleted set until Purge, so positions (list index + 1)
        /// do not shift when a record is deleted.
        /// </summary>
        private class Entry
        {
            public WDBRecClass Rec;
            public bool Deleted;
        }

        private string m_path;
        private WDBInitFlags m_flags;
        private List<Entry> m_recs = new List<Entry>();
        private WDBRecClass m_props = new WDBRecClass();
        private bool m_modified;
        /// <summary>
        /// -1 means no lock is held.
        /// </summary>
        private int m_lockfd = -1;
        /// <summary>
        /// Per record type, the list index where the next ReadNext starts searching.
        /// </summary>
        private readonly Dictionary<int, int> m_cursor = new Dictionary<int, int>();

        public object this[WDBID PropID]
        {
            get { return get_PropDat(PropID); }
            set { set_PropDat(PropID, value); }
        }

        public void Initialize(string bstrFileName, WDBInitFlags Flags)
        {
            // Reopening the same object first closes the previous file, which releases its lock
            // and drops its uncommitted changes.
            if (m_path != null)
                Close();
            string path = Path.GetFullPath(bstrFileName);
            bool create = (Flags & WDBInitFlags.WDBFLAG_CREATE) != 0;
            // A missing file needs an existing directory and the create flag; it is then written
            // as an empty store before being locked and loaded.
            if (!File.Exists(path))
            {
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                    throw new DirectoryNotFoundException("Could not find a part of the path '" + path + "'.");
                if (!create)
                    throw new COMException("The database file does not exist: " + path, E_FILE_NOT_FOUND);
                Save(path, new WDBRecClass(), new List<Entry>());
            }
            // The lock is taken before Load and without waiting, so a conflicting holder makes the
            // open fail at once with a sharing violation.
            Lock(path, (Flags & WDBInitFlags.WDBFLAG_EXCLUSIVE) != 0);
            try
            {
                Load(path);
            }
            catch
            {
                // A failed load releases the lock, so a bad file does not stay locked by an object
                // that never opened.
                Unlock();
                throw;
            }
            m_path = path;
            m_flags = Flags;
            m_modified = false;
            m_cursor.Clear();
            // The purge flag marks every loaded record deleted; the change is saved at the next
            // Commit, or at once with autocommit.
            if ((Flags & WDBInitFlags.WDBFLAG_INIT_PURGE) != 0)
                DeleteAll();
        }

        public void ReadFirst(WDBRec rec, WDBID recType, int flags = 0)
        {
            Seek(rec, recType, 0);
        }

        public void ReadNext(WDBRec rec, WDBID recType)
        {
            int from;
            // For a type never read, TryGetValue leaves 0, so ReadNext then starts at the first
            // record.
            m_cursor.TryGetValue((int)recType, out from);
            Seek(rec, recType, from);
        }

        /// <summary>Stores a copy of the record and writes its new position back into it.</summary>
        public void Append(WDBRec rec)
        {
            CheckOpen();
            // The clone keeps later edits to the caller's record out of the store. The position
            // counts deleted entries too: after two appends and one delete, the next append gets
            // position 3.
            WDBRecClass copy = ((WDBRecClass)rec).Clone();
            int pos = m_recs.Count + 1;
            copy.Position = pos;
            ((WDBRecClass)rec).Position = pos;
            m_recs.Add(new Entry { Rec = copy });
            Changed();
        }

        public void Delete(uint position)
        {
            CheckOpen();
            // Positions are 1-based; an already deleted position fails like an out-of-range one.
            if (position < 1 || position > m_recs.Count || m_recs[(int)position - 1].Deleted)
                throw new COMException("No record at position " + position, WDB_E_NOT_FOUND);
            m_recs[(int)position - 1].Deleted = true;
            Changed();
        }

        public void DeleteAll()
        {
            CheckOpen();
            foreach (Entry e in m_recs)
                e.Deleted = true;
            Changed();
        }

        public void Commit(bool force)
        {
            CheckOpen();
            // Commit needs the write or the create flag; otherwise it throws access denied.
            if ((m_flags & (WDBInitFlags.WDBFLAG_WRITE | WDBInitFlags.WDBFLAG_CREATE)) == 0)
                throw new COMException("The database was opened read-only: " + m_path, E_ACCESS_DENIED);
            Save(m_path, m_props, m_recs);
            m_modified = false;
        }

        /// <summary>Removes the deleted records; the positions of the others close up.</summary>
        public void Purge()
        {
            CheckOpen();
            // The survivors are renumbered: records at positions 1 and 3 after deleting 2 become 1
            // and 2.
            m_recs.RemoveAll(e => e.Deleted);
            for (int i = 0; i < m_recs.Count; i++)
                m_recs[i].Rec.Position = i + 1;
            // List indexes have shifted, so every read cursor starts over from the beginning.
            m_cursor.Clear();
            Changed();
        }

        public void Close()
        {
            // Nothing is saved here; uncommitted changes are lost.
            Unlock();
            m_path = null;
            m_recs = new List<Entry>();
            m_props = new WDBRecClass();
            m_modified = false;
            m_cursor.Clear();
        }

        public object get_PropDat(WDBID PropID)
        {
            // The modified flag is answered from the in-memory state, not from the stored
            // properties.
            if (PropID == WDBID.DID_FILEMODIFIED)
                return m_modified;
            return m_props.get_PropDat(PropID);
        }

        public void set_PropDat(WDBID PropID, object newVal)
        {
            m_props.set_PropDat(PropID, newVal);
            Changed();
        }

        private void Seek(WDBRec rec, WDBID recType, int from)
        {
            CheckOpen();
            for (int i = from; i < m_recs.Count; i++)
            {
                Entry e = m_recs[i];
                // WDBREC_UNK_ID matches records of any type.
                if (e.Deleted || (recType != WDBID.WDBREC_UNK_ID && e.Rec.RecType != (int)recType))
                    continue;
                ((WDBRecClass)rec).Copy(e.Rec);
                // The cursor points just past the match, so the next ReadNext continues after it.
                m_cursor[(int)recType] = i + 1;
                return;
            }
            // On a miss the cursor moves to the end, so further ReadNext calls for that type keep
            // throwing until ReadFirst.
            m_cursor[(int)recType] = m_recs.Count;
            throw new COMException("No more records of type 0x" + ((int)recType).ToString("X8"), WDB_E_NOT_FOUND);
        }

        private void Changed()
        {
            m_modified = true;
            if ((m_flags & WDBInitFlags.WDBFLAG_AUTOCOMMIT) != 0)
                Commit(false);
        }

        private void CheckOpen()
        {
            if (m_path == null)
                throw new COMException("The database is not open", E_NOT_OPEN);
        }

        private void Load(string path)
        {
            m_recs = new List<Entry>();
            m_props = new WDBRecClass();
            // The stream is opened for reading while sharing read, write and delete, so it does
            // not conflict with other openers; exclusivity comes only from the flock.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                // A zero-length file, as LockFile creates for a missing path, loads as an empty
                // store.
                if (fs.Length == 0)
                    return;
                try
                {
                    BinaryReader r = new BinaryReader(fs, Encoding.UTF8);
                    byte[] magic = r.ReadBytes(Magic.Length);
                    // Both the header bytes and the version must match.
                    if (Encoding.ASCII.GetString(magic) != Encoding.ASCII.GetString(Magic) || r.ReadInt32() != 1)
                        throw new InvalidDataException();
                    m_props = WDBRecClass.Read(r);
                    int n = r.ReadInt32();
                    for (int i = 0; i < n; i++)
                    {
                        bool deleted = r.ReadBoolean();
                        m_recs.Add(new Entry { Deleted = deleted, Rec = WDBRecClass.Read(r) });
                    }
                }
                catch (Exception ex) when (ex is InvalidDataException || ex is EndOfStreamException || ex is IOException)
                {
                    throw new COMException("Not a valid database file: " + path, E_INVALID_DATA);
                }
            }
        }

        private static void Save(string path, WDBRecClass props, List<Entry> recs)
        {
            // The file is overwritten in place, and SetLength then cuts off any bytes left over
            // from a longer previous version; this is how a Purge shrinks the file.
            using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
            {
                BinaryWriter w = new BinaryWriter(fs, Encoding.UTF8);
                w.Write(Magic);
                w.Write(1);
                props.Write(w);
                w.Write(recs.Count);
                foreach (Entry e in recs)
                {
                    w.Write(e.Deleted);
                    e.Rec.Write(w);
                }
                w.Flush();
                fs.SetLength(fs.Position);
            }
        }

        #region file lock

        /// <summary>
        /// Flags passed to libc open and flock. LOCK_NB makes flock fail at once instead of waiting
        /// for the other holder.
        /// </summary>
        private const int O_RDONLY = 0, O_CREAT = 0x40, MODE_0666 = 0x1B6, LOCK_SH = 1, LOCK_EX = 2, LOCK_NB = 4;

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string pathname, int flags, int mode);

        [DllImport("libc", SetLastError = true)]
        private static extern int flock(int fd, int operation);

        [DllImport("libc")]
        private static extern int close(int fd);

        private void Lock(string path, bool exclusive)
        {
            m_lockfd = LockFile(path, exclusive);
        }

        private void Unlock()
        {
            if (m_lockfd >= 0)
                UnlockFile(m_lockfd);
            m_lockfd = -1;
        }

        /// <summary>
        /// Takes the lock that an open takes on a store file (made empty when missing) without
        /// reading it, as a restore that replaces the file needs; UnlockFile gives it back.
        /// </summary>
        public static int LockFile(string path, bool exclusive)
        {
            // O_CREAT creates a missing file as empty, and Load accepts an empty file as an empty
            // store. The lock lasts as long as this descriptor stays open.
            int fd = open(path, O_RDONLY | O_CREAT, MODE_0666);
            if (fd < 0)
                throw new COMException("Cannot open the database file: " + path, E_ACCESS_DENIED);
            if (flock(fd, (exclusive ? LOCK_EX : LOCK_SH) | LOCK_NB) != 0)
            {
                // The descriptor is closed before throwing, so a refused lock leaves nothing open.
                close(fd);
                throw new COMException("The database file is in use by another process: " + path, E_SHARING_VIOLATION);
            }
            return fd;
        }

        public static void UnlockFile(int fd)
        {
            // Closing the descriptor releases its flock.
            close(fd);
        }

        #endregion
    }
}
