/*
 * Tests WDBFileClass directly against a database file in a fresh temp directory for each test,
 * deleted recursively afterwards. The tests cover reading by type to the end, append copying and
 * positions, deletion and purging, dropping uncommitted changes on Close, list fields, and the
 * shared and exclusive file locks. Rec builds a header-rule record carrying a name; Open uses
 * default flags unless given others.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using wdbnet20;
using Xunit;

namespace wdbnet20.Tests
{
    public class EngineTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "wdbtest-" + Guid.NewGuid().ToString("N"));
        private string DbPath { get { return Path.Combine(m_dir, "t.dat"); } }

        public EngineTests() { Directory.CreateDirectory(m_dir); }
        public void Dispose() { Directory.Delete(m_dir, true); }

        private static WDBRecClass Rec(string name)
        {
            WDBRecClass r = new WDBRecClass();
            r.SetType(WDBID.WDBREC_HDRRULE_ID);
            r[WDBID.WDBFLD_NAME_ID] = name;
            return r;
        }

        private WDBFileClass Open(WDBInitFlags flags = WDBInitFlags.WDBINIT_DEFAULTS)
        {
            WDBFileClass f = new WDBFileClass();
            f.Initialize(DbPath, flags);
            return f;
        }

        [Fact]
        public void ReadFirstWithoutRecordGivesNotFoundAndReadNextThrowsAtEnd()
        {
            WDBFileClass f = Open(WDBInitFlags.Init_CreateNew);
            WDBRec buf = new WDBRec();
            // An empty store fails ReadFirst with the not-found HRESULT rather than leaving the
            // buffer untouched.
            COMException ex = Assert.Throws<COMException>(() => f.ReadFirst(buf, WDBID.WDBREC_HDRRULE_ID, 0));
            Assert.Equal(unchecked((int)0x80070490), ex.ErrorCode);

            f.Append(Rec("a"));
            f.Append(Rec("b"));
            f.ReadFirst(buf, WDBID.WDBREC_HDRRULE_ID, 0);
            Assert.Equal("a", buf[WDBID.WDBFLD_NAME_ID]);
            f.ReadNext(buf, WDBID.WDBREC_HDRRULE_ID);
            Assert.Equal("b", buf[WDBID.WDBFLD_NAME_ID]);
            // Once both records have been read, ReadNext throws instead of returning anything.
            Assert.Throws<COMException>(() => f.ReadNext(buf, WDBID.WDBREC_HDRRULE_ID));
            f.Close();
        }

        [Fact]
        public void AppendStoresACopyAndWritesThePositionBack()
        {
            WDBFileClass f = Open(WDBInitFlags.Init_CreateNew);
            WDBRecClass r = Rec("first");
            f.Append(r);
            // Append writes the new position back into the caller's record.
            Assert.Equal(1, r[WDBID.WDBFLD_INTR_POS_ID]);
            // The store holds a copy, so renaming and appending the same object again adds a
            // second record. The first one still reads as "first", at position 1.
            r[WDBID.WDBFLD_NAME_ID] = "second";
            f.Append(r);
            Assert.Equal(2, r[WDBID.WDBFLD_INTR_POS_ID]);

            WDBRecClass buf = new WDBRecClass();
            f.ReadFirst(buf, WDBID.WDBREC_HDRRULE_ID, 0);
            Assert.Equal("first", buf[WDBID.WDBFLD_NAME_ID]);
            Assert.Equal(1, buf[WDBID.WDBFLD_INTR_POS_ID]);
            f.Close();
        }

        [Fact]
        public void DeleteThenPurgeRemovesTheRecordFromTheFile()
        {
            WDBFileClass f = Open(WDBInitFlags.Init_CreateNew);
            f.Append(Rec("keep"));
            // A 4000-character name makes the record large enough that removing it shows in the
            // file size.
            f.Append(Rec(new string('x', 4000)));
            f.Delete(2);
            // Delete only marks the record, so the committed file still contains it, but reads
            // skip it.
            f.Commit(true);
            long before = new FileInfo(DbPath).Length;
            WDBRecClass buf = new WDBRecClass();
            f.ReadFirst(buf, WDBID.WDBREC_HDRRULE_ID, 0);
            Assert.Throws<COMException>(() => f.ReadNext(buf, WDBID.WDBREC_HDRRULE_ID));

            f.Purge();
            f.Commit(false);
            f.Close();
            // Purge plus Commit drops the marked record from the saved file, so the file shrinks
            // by more than the 4000-character name.
            Assert.True(new FileInfo(DbPath).Length < before - 4000);
            f = Open();
            f.ReadFirst(buf, WDBID.WDBREC_HDRRULE_ID, 0);
            Assert.Equal("keep", buf[WDBID.WDBFLD_NAME_ID]);
            // After the purge, position 2 no longer exists, so deleting it throws.
            Assert.Throws<COMException>(() => f.Delete(2));
            f.Close();
        }

        [Fact]
        public void CloseWithoutCommitDropsTheChanges()
        {
            WDBFileClass f = Open(WDBInitFlags.WDBINIT_CREATENEW | WDBInitFlags.WDBINIT_READWRITE);
            f.Append(Rec("committed"));
            f.Commit(true);
            // DID_FILEMODIFIED is false right after a commit and true after the next change.
            Assert.False((bool)f.get_PropDat(WDBID.DID_FILEMODIFIED));
            f.Append(Rec("dropped"));
            Assert.True((bool)f.get_PropDat(WDBID.DID_FILEMODIFIED));
            f.Close();

            f = Open();
            WDBRecClass buf = new WDBRecClass();
            f.ReadFirst(buf, WDBID.WDBREC_HDRRULE_ID, 0);
            Assert.Equal("committed", buf[WDBID.WDBFLD_NAME_ID]);
            Assert.Throws<COMException>(() => f.ReadNext(buf, WDBID.WDBREC_HDRRULE_ID));
            f.Close();
        }

        [Fact]
        public void ListFieldsAreLiveNeverNullAndCopyTheirRecords()
        {
            WDBRecClass r = new WDBRecClass();
            // List fields exist on first access, start empty, and are live: adding through the
            // collection shows in the record's count and contents.
            IWDBCollection strs = (IWDBCollection)r.get_PropDat(WDBID.WDBFLD_STRLIST_OBJ_ID);
            Assert.Equal(0, strs.Count);
            strs.Add("a@b.c");
            Assert.Equal(1, ((IWDBRecList)r).GetCount(WDBID.WDBFLD_STRLIST_ID));
            Assert.Equal("a@b.c", ((IWDBCollection)r[WDBID.WDBFLD_STRLIST_ID])[0]);

            IWDBCollection nums = (IWDBCollection)r[WDBID.WDBFLD_DNS_SRVLIST_ID];
            // An unsigned 0xFFFFFFFF reads back as the signed int -1.
            nums.Add(0xFFFFFFFFu);
            foreach (int n in nums)
                Assert.Equal(-1, n);

            IWDBCollection recs = (IWDBCollection)r[WDBID.WDBFLD_CONDLIST_ID];
            WDBRecClass sub = Rec("one");
            recs.Add(sub);
            // Adding a record stores a copy, so renaming the same object and adding it again
            // yields two distinct entries.
            sub[WDBID.WDBFLD_NAME_ID] = "two";
            recs.Add(sub);
            Assert.Equal("one", ((IWDBRec)recs[0])[WDBID.WDBFLD_NAME_ID]);
            Assert.Equal("two", ((IWDBRec)recs[1])[WDBID.WDBFLD_NAME_ID]);
        }

        [Fact]
        public void AnExclusiveOpenFailsWhileAnotherHoldsTheFile()
        {
            WDBFileClass holder = Open(WDBInitFlags.Init_CreateNew);
            WDBFileClass other = new WDBFileClass();
            // An exclusive open fails while another open holds the file shared; once that holder
            // closes, the exclusive open succeeds and then blocks a plain open.
            Assert.Throws<COMException>(() => other.Initialize(DbPath, WDBInitFlags.wdbLockExclusive));
            holder.Close();
            other.Initialize(DbPath, WDBInitFlags.wdbLockExclusive);
            Assert.Throws<COMException>(() => Open());
            other.Close();
        }
    }
}
