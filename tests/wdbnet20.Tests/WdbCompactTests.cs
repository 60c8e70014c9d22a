/*
 * Runs the wdbcompact tool under Mono in a private program folder that holds copies of the tool
 * and the engine library. Three stores are made there, one of them held open exclusively during
 * the run. The test then checks the tool's output and each store's size and record count.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using wdbnet20;
using Xunit;

namespace wdbnet20.Tests
{
    public class WdbCompactTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "wdbcompact-" + Guid.NewGuid().ToString("N"));

        public WdbCompactTests()
        {
            // The configv8\lists layout is created because the stores are placed in it.
            Directory.CreateDirectory(Path.Combine(m_dir, "configv8", "lists"));
            foreach (string f in new[] { "wdbcompact.exe", "wdbnet20.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), Path.Combine(m_dir, f));
        }

        public void Dispose() { Directory.Delete(m_dir, true); }

        /// <summary>
        /// One record object is reused; Append stores a copy each time, so every record keeps its
        /// own padded value. The first `deleted` positions are then marked deleted.
        /// </summary>
        private string MakeStore(string rel, int live, int deleted)
        {
            string path = Path.Combine(m_dir, rel);
            WDBFileClass f = new WDBFileClass();
            f.Initialize(path, WDBInitFlags.Init_CreateNew);
            WDBRecClass r = new WDBRecClass();
            r.SetType(WDBID.WDBREC_HDRRULE_ID);
            for (int i = 0; i < live + deleted; i++)
            {
                r[WDBID.WDBFLD_VALUE_ID] = "value " + i + new string('.', 200);
                f.Append(r);
            }
            for (uint p = 1; p <= deleted; p++)
                f.Delete(p);
            f.Close();
            return path;
        }

        /// <summary>
        /// Counts readable records of the type. n is 0 when ReadFirst fails, and otherwise one more
        /// than the successful ReadNext calls. For two records: ReadFirst succeeds, n=1, ReadNext
        /// succeeds, n becomes 2, ReadNext throws, and 2 is returned.
        /// </summary>
        private static int Count(string path)
        {
            WDBFileClass f = new WDBFileClass();
            f.Initialize(path, WDBInitFlags.Init_ReadOnly);
            WDBRecClass r = new WDBRecClass();
            int n = 0;
            try
            {
                f.ReadFirst(r, WDBID.WDBREC_HDRRULE_ID, 0);
                for (n = 1; ; n++)
                    f.ReadNext(r, WDBID.WDBREC_HDRRULE_ID);
            }
            catch (System.Runtime.InteropServices.COMException) { }
            f.Close();
            return n;
        }

        [Fact]
        public void CompactsEachStoreAndReportsMissingAndHeldFiles()
        {
            string main = MakeStore(Path.Combine("configv8", "wdbimftdat.dat"), 2, 3);
            string keysets = MakeStore(Path.Combine("configv8", "lists", "keysets.dat"), 1, 1);
            string held = MakeStore(Path.Combine("configv8", "lists", "imftkeys.dat"), 1, 1);
            long mainBefore = new FileInfo(main).Length, heldBefore = new FileInfo(held).Length;
            WDBFileClass holder = new WDBFileClass();
            // An exclusive holder makes the tool's own open of this store fail.
            holder.Initialize(held, WDBInitFlags.wdbLockExclusive);

            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(m_dir, "wdbcompact.exe") + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true };
            // MONO_IOMAP=all makes Mono map Windows-style path separators and letter case onto the
            // file system.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            string output;
            using (Process p = Process.Start(psi))
            {
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
            }
            holder.Close();

            // Only the main store and keysets complete; every other store the tool looks for is
            // missing, and the held store fails.
            Assert.Equal(2, Regex.Matches(output, "Completed.").Count);
            Assert.Equal(16, Regex.Matches(output, "Database File NOT Found").Count);
            // Backslashes become slashes and the folder prefix is removed, so the check holds
            // whichever separator the tool prints.
            Assert.Contains("imftkeys.dat" + Environment.NewLine + "FAILED:", output.Replace("\\", "/").Replace("configv8/lists/", ""));
            Assert.True(new FileInfo(main).Length < mainBefore);
            Assert.Equal(2, Count(main));
            Assert.Equal(1, Count(keysets));
            // The held store keeps its exact size, showing the tool did not touch it.
            Assert.Equal(heldBefore, new FileInfo(held).Length);
        }
    }
}
