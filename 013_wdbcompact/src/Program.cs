/*
 * Compacts a fixed set of database files found under the executable's own folder. Main first
 * checks whether a named system mutex already exists, and if so it stops before touching any file.
 * Otherwise it calls CompactDB once per file, in a fixed order. CompactDB opens each file through
 * the wdbnet20 library, calls Purge and Commit, closes it, and prints the outcome.
 */
using System;
using System.Reflection;
using System.IO;
using System.Threading;
using wdbnet20;

namespace wdbcompact
{
    class Program
    {
        /// <summary>
        /// Returns the executing assembly's Location, or null if reading it throws.
        /// </summary>
        public static string ModuleFileName()
        {
            // The full path to the application executable
            string s_module = null;
                
            try
            {
                s_module = Assembly.GetExecutingAssembly().Location;
            }
            catch (Exception)
            {
                // Turning any failure into null lets ModulePath test for one missing-path case
                // instead of handling exceptions.
                s_module = null;
            }
            
            return s_module;
        }

        public static string ModulePath()
        {
            // The FOLDER containing the configuration
            string sResult = ModuleFileName();

            // Null or empty returns null, and Main still passes that to CompactDB. In C#, null +
            // string gives just the string, so the file paths would then resolve against the
            // current directory.
            if (sResult == null || sResult.Length == 0)
                return null;

            // Strip the executable name off the module name
            sResult = Path.GetDirectoryName(sResult) + "\\";

            return sResult;
        }

        /// <summary>
        /// Builds the full path by plain concatenation, so sAppPath must end with a separator and
        /// sFileRelPath must not start with one. Exceptions inside the try are printed, not
        /// rethrown, so Main carries on with the next file.
        /// </summary>
        public static void CompactDB(string sAppPath, string sFileRelPath)
        {
            Console.WriteLine();
            Console.WriteLine("Compacting: \\" + sFileRelPath);
            string sFULLPATH = sAppPath + sFileRelPath;
            try
            {
                // A missing file is only reported and skipped; it is not counted as a failure.
                if (!System.IO.File.Exists(sFULLPATH))
                {
                    Console.WriteLine("Database File NOT Found");
                    return;
                }

                WDBFileClass wdbf = new WDBFileClass();
                // Opens with the recursion, auto-flush and exclusive-lock flags combined. The
                // steps then run in the order Initialize, Purge, Commit(false), Close.
                wdbf.Initialize(sFULLPATH,
                    WDBInitFlags.wdbRecursionEnable | WDBInitFlags.wdbAutoFlush | WDBInitFlags.wdbLockExclusive);
                wdbf.Purge();
                wdbf.Commit(false);
                wdbf.Close();
                Console.WriteLine("Completed.");
            }
            catch (DirectoryNotFoundException dex)
            {
                Console.WriteLine("Path NOT Found: " + sFULLPATH);
                Console.WriteLine(dex.Message);
            }
            catch (System.Runtime.InteropServices.COMException cex)
            {
                Console.WriteLine("FAILED:");
                // ErrorCode adds the numeric HRESULT to the COM error text.
                Console.WriteLine(cex.Message + " (" + cex.ErrorCode.ToString() + ")");
            }
            catch (Exception ex)
            {
                Console.WriteLine("FAILED:");
                Console.WriteLine(ex.Message);
            }
        }

        #region Config Check

        /// <summary>
        /// Uses named OS mutex hack to determine if the MFC configuration is running.
        /// </summary>
        public static bool IsCfgRunning()
        {
            bool bNewInstance = false;
            bool bConfigRunning = false;
            Mutex mtxCfgCheck = null;
            try
            {
                // createdNew is false when a mutex with this name already exists in another
                // process, so its negation is the result.
                mtxCfgCheck = new Mutex(false, "IMFTCFG-D3C11524-BC50-4537-8DE0-9927D30BDC1A", out bNewInstance);
                bConfigRunning = !bNewInstance;
                if (mtxCfgCheck != null)
                {
                    // Only the createdNew flag is needed, so the handle is closed right away
                    // instead of being held.
                    mtxCfgCheck.Close();
                    mtxCfgCheck = null;
                }
            }
            catch (System.UnauthorizedAccessException)
            {
                // No rights, then assume other instance is running
                bConfigRunning = true;
            }
            catch (Exception)
            {
                // Any other error, assume NOT running.
                bConfigRunning = false;
            }
            return bConfigRunning;
        }

        #endregion


        /// <summary>
        /// The check runs before any database is opened. The main data file is compacted first,
        /// then the list files.
        /// </summary>
        static void Main(string[] args)
        {
            string sMyFolder = ModulePath();

            Console.WriteLine();
            Console.WriteLine("* * * * * * * * * * * * * * * * * * * *");
            Console.WriteLine("  ZaldeRia IMF Tune                ");
            Console.WriteLine("  Compacting Configuration Databases   ");
            Console.WriteLine("* * * * * * * * * * * * * * * * * * * *");
            Console.WriteLine();
            Console.WriteLine("IMF Tune Application Path:");
            Console.WriteLine(sMyFolder);

            // A true result ends the run before any file is opened or changed.
            if (IsCfgRunning())
            {
                Console.WriteLine();
                Console.WriteLine("FAILED: The IMF Tune configuration is running. Close the configuration and try re-running this application again.");
                Console.WriteLine();
                return;
            }

            // Each call is independent, so one missing or failed file does not stop the files
            // after it.
            CompactDB(sMyFolder, @"configv8\wdbimftdat.dat");

            CompactDB(sMyFolder, @"configv8\lists\keysets.dat");
            CompactDB(sMyFolder, @"configv8\lists\imftkeys.dat");
            CompactDB(sMyFolder, @"configv8\lists\advrules.dat");
            CompactDB(sMyFolder, @"configv8\lists\wdbsbjaccept.dat");
            CompactDB(sMyFolder, @"configv8\lists\wdbsbjdeny.dat");
            CompactDB(sMyFolder, @"configv8\lists\wdbbdyaccept.dat");
            CompactDB(sMyFolder, @"configv8\lists\wdbbdydeny.dat");
            CompactDB(sMyFolder, @"configv8\lists\wdbbdysbjaccept.dat");
            CompactDB(sMyFolder, @"configv8\lists\wdbbdysbjdeny.dat");
            CompactDB(sMyFolder, @"configv8\lists\wdbfromaccept.dat");
            CompactDB(sMyFolder, @"configv8\lists\wdbfromdeny.dat");
            CompactDB(sMyFolder, @"configv8\lists\wdbtoaccept.dat");
            CompactDB(sMyFolder, @"configv8\lists\wdbtodeny.dat");
            CompactDB(sMyFolder, @"configv8\lists\wdbipaccept.dat");
            CompactDB(sMyFolder, @"configv8\lists\wdbipdeny.dat");
            CompactDB(sMyFolder, @"configv8\lists\wdbchardeny.dat");
            CompactDB(sMyFolder, @"configv8\lists\wdbfileaccept.dat");
            CompactDB(sMyFolder, @"configv8\lists\wdbfiledeny.dat");
        }
    }
}
