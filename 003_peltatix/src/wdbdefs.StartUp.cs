using System;
using Microsoft.Win32;
using wdbnet20;

namespace peltatix
{
    public partial class wdbdefs
    {
        /// <summary>
        /// The Exchange version installed on this machine, from the setup keys that Exchange
        /// writes under HKLM: the transport-agent generation (2007 and later) first, then 2000/2003
        /// in the native and in the 32-bit registry view. The argument is not used.
        /// </summary>
        public static wdbexchver_enum GetExchVersion(IntPtr lpReserved)
        {
            string[] e2007 = {
                @"SOFTWARE\Microsoft\ExchangeServer\v15\Setup",
                @"SOFTWARE\Microsoft\ExchangeServer\v14\Setup",
                @"SOFTWARE\Microsoft\Exchange\v8.0\Setup" };
            foreach (string key in e2007)
                if (HasKey(key))
                    return wdbexchver_enum.WDBEXCHVER_E2007;
            if (HasKey(@"SOFTWARE\Microsoft\Exchange\Setup"))
                return wdbexchver_enum.WDBEXCHVER_U2003;
            if (HasKey(@"SOFTWARE\Wow6432Node\Microsoft\Exchange\Setup"))
                return wdbexchver_enum.WDBEXCHVER_U2K3_32;
            return wdbexchver_enum.WDBEXCHVER_NONE;
        }

        static bool HasKey(string key)
        {
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
                return k != null;
        }

        /// <summary>
        /// The SQL login with which this server reaches the quarantine database: string values
        /// QuarantineUser and QuarantinePassword under the product's HKLM key. 0 when both are
        /// there, 1 otherwise (the arguments are left as they are).
        /// </summary>
        public static int ReadSrvCred(ref string sUser, ref string sPass)
        {
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(SrvCredKey))
            {
                string user = k == null ? null : k.GetValue("QuarantineUser") as string;
                string pass = k == null ? null : k.GetValue("QuarantinePassword") as string;
                if (user == null || pass == null)
                    return 1;
                sUser = user;
                sPass = pass;
                return 0;
            }
        }

        /// <summary>Stores the SQL login that ReadSrvCred reads (the registration's).</summary>
        public static void WriteSrvCred(string sUser, string sPass)
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(SrvCredKey))
            {
                k.SetValue("QuarantineUser", sUser);
                k.SetValue("QuarantinePassword", sPass);
            }
        }

        const string SrvCredKey = @"SOFTWARE\ZaldeRia Software\ZaldeRia IMF Tune";
    }
}
