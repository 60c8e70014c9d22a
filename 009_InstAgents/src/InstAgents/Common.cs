/*
 * Holds installer helpers and shared values. WOW6432Registry mirrors a vendor key under
 * HKLM\SOFTWARE into the Wow6432Node view and removes it again. CNST gathers setup and diagnostic
 * dialog texts, status lines, agent and factory names, a mutex name and process return codes.
 * IMFTUNE_DIAG numbers the diagnostic outcomes that the STR_DIAG_ texts describe.
 */
using System;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Win32;

namespace InstAgents
{
    /// <summary>
    /// Wow6432Node is the branch that 32-bit processes on 64-bit Windows see as HKLM\SOFTWARE, so
    /// copying the key there lets them read the same values.
    /// </summary>
    internal static class WOW6432Registry
    {
        /// <summary>
        /// Creates the target before opening the source read-only, so a missing source still leaves
        /// an empty target key. Any exception is swallowed and the method always returns true; both
        /// handles are closed in finally.
        /// </summary>
        private static bool CopyKey(RegistryKey parentKey, string sSourceKey, string sTargetKey)
        {
            RegistryKey sourceKey = null;
            RegistryKey destKey = null;

            try
            {
                destKey = parentKey.CreateSubKey(sTargetKey);
                sourceKey = parentKey.OpenSubKey(sSourceKey);

                if (sourceKey != null && destKey != null)
                {
                    RecurseCopyKey(sourceKey, destKey);
                }
            }
            catch
            {
            }
            finally
            {
                if (sourceKey != null)
                    sourceKey.Close();
                if (destKey != null)
                    destKey.Close();
            }

            return true;
        }

        /// <summary>
        /// Copies values with their registry kinds, then recurses depth-first into each subkey. An
        /// exception here propagates to CopyKey's empty catch, which ends the copy and can leave
        /// only part of the tree copied.
        /// </summary>
        private static void RecurseCopyKey(RegistryKey sourceKey, RegistryKey destinationKey)
        {
            if (sourceKey.ValueCount > 0)
            {
                foreach (String valueName in sourceKey.GetValueNames())
                {
                    object objValue = sourceKey.GetValue(valueName);
                    RegistryValueKind valKind = sourceKey.GetValueKind(valueName);
                    destinationKey.SetValue(valueName, objValue, valKind);
                }
            }

            if (sourceKey.SubKeyCount > 0)
            {
                foreach (string subKeyName in sourceKey.GetSubKeyNames())
                {
                    // Each source and target subkey pair is closed right after its recursion, so
                    // at most one handle per tree level is open at a time.
                    RegistryKey sourceSubKey = sourceKey.OpenSubKey(subKeyName);
                    RegistryKey destSubKey = destinationKey.CreateSubKey(subKeyName);
                    if (sourceSubKey != null && destSubKey != null)
                    {
                        RecurseCopyKey(sourceSubKey, destSubKey);
                    }

                    if (sourceSubKey != null)
                        sourceSubKey.Close();
                    if (destSubKey != null)
                        destSubKey.Close();
                }
            }
        }

        /// <summary>
        /// Deletes sKey only when it has no values and no subkeys; otherwise, or if it is missing,
        /// nothing is deleted and no error escapes.
        /// </summary>
        private static void DeleteEmptyKey(RegistryKey parentKey, string sKey)
        {
            RegistryKey delKey = null;

            try
            {
                delKey = parentKey.OpenSubKey(sKey);
                if (delKey.ValueCount == 0 && delKey.SubKeyCount == 0)
                {
                    // The handle is closed before deletion, and nulling it keeps the finally block
                    // from closing it twice.
                    delKey.Close();
                    delKey = null;
                    // With false as the second argument, DeleteSubKey does not throw if the key
                    // has already gone.
                    parentKey.DeleteSubKey(sKey, false);
                }
            }
            catch
            {
            }
            finally
            {
                if (delKey != null)
                    delKey.Close();
            }
        }

        /// <summary>
        /// CopyKey's result is ignored; it is always true anyway.
        /// </summary>
        public static void InstallWOWReg()
        {
            CopyKey(	Registry.LocalMachine,
                        @"SOFTWARE\ZaldeRia Software\ZaldeRia IMF Tune",
                @"SOFTWARE\Wow6432Node\ZaldeRia Software\ZaldeRia IMF Tune");
        }

        /// <summary>
        /// Removes the mirrored tree, then the vendor parent only if it became empty, so anything
        /// else under the parent remains. If the tree is missing, DeleteSubKeyTree throws and the
        /// catch skips the parent cleanup as well.
        /// </summary>
        public static void UnInstallWOWReg()
        {
            try
            {
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Wow6432Node\ZaldeRia Software\ZaldeRia IMF Tune");
                DeleteEmptyKey(Registry.LocalMachine, @"SOFTWARE\Wow6432Node\ZaldeRia Software");
            }
            catch { }
        }
    }

    /// <summary>
    /// Strings shown by setup and diagnostics, agent identifiers and process return codes.
    /// </summary>
    internal static class CNST
    {
        public const string STR_CAPTION = "Setup - ZaldeRia IMF Tune";
        public const string STR_SHELL_NOT_INSTALLED = "Power Shell not found!\r\n\r\nMake sure IMF Tune is installed on an Exchange Edge Server or an Exchange 2013 Mailbox Server.\r\n";
        public const string STR_IMF_NOT_INSTALLED = "ERROR: Content Filter Agent not found! \r\n\r\nThe Exchange 2013 Content Filter must be installed and enabled. This can be installed as follows:\r\n\r\n1. On the Exchange 2013 Mailbox Server open: \r\n> Start | All Programs | Microsoft Exchange Server 2013 | Exchange Management Shell\r\n\r\n2. Change directory to: \r\n<Program Files>\\Microsoft\\Exchange Server\\V15\\Scripts\r\n\r\n3. Run \r\n> .\\Install-AntispamAgents.ps1\r\n\r\n4. Retry installing IMF Tune. \r\n\r\nIn case of problems contact ZaldeRia Support on support@vendor.example\r\n";
        /// <summary>
        /// Worded for a Retry/Cancel prompt.
        /// </summary>
        public const string STR_CLOSE_CONFIG = "The IMF Tune configuration is running. Close this and click on Retry, otherwise click on Cancel to exit.";

        public const string STR_EX13SP1_WARNING = "Warning: You are currently running Exchange 2013 SP1. This Exchange build is known to have a problem that needs fixing for third party transport agents to be installed.\r\n\r\nThe fix (KB2938053) is available from Microsoft here:\r\nhttp://support.microsoft.com/kb/2938053\r\n\r\nMake sure this is installed on each Exchange 2013 SP1 Mailbox Server before proceeding. Do you want to continue installing IMF Tune? Click Yes to Continue if the fix is already installed.";
        public const string STR_AGENT_INSTALL_FAILED = "ERROR: Failed on installing the IMF Tune Filtering Agent\r\nPlease contact ZaldeRia Support on support@vendor.example\r\n";
        public const string STR_AGENT_INSTALL_FAILED_EX13SP1 = "ERROR: Failed on installing the IMF Tune Filtering Agent\r\n\r\nYou are currently running Exchange 2013 SP1. This Exchange build is known to have a problem that needs fixing for third party transport agents to be installed.\r\n\r\nThe fix (KB2938053) is available from Microsoft here:\r\nhttp://support.microsoft.com/kb/2938053\r\n\r\nInstall this fix and re-run the IMF Tune installation. If on reinstalling you still get this error message contact ZaldeRia Support on support@vendor.example\r\n";
        public const string STR_AGENT_PRIO_FAILED = "ERROR: Failed on updating the IMF Tune Agent priority. Re-installing IMF Tune might fix this problem.\r\nPlease contact ZaldeRia Support on support@vendor.example\r\n";
        public const string STR_AGENT_PRIO_CHANGED = "IMF Tune Agent priority successfully changed. Make sure to restart the Microsoft Exchange Transport service for the changes to take effect.";

        public const string STR_AUTOINIT_FAIL = "Problems were encountered on importing your current anti-spam configuration to IMF Tune. The configuration will be initialized with a default set of settings.";
        public const string STR_AUTOINIT_OK = "The current anti-spam configuration was successfully imported to IMF Tune.";

        /// <summary>
        /// A fixed name lets separate processes open the same named mutex.
        /// </summary>
        public const string IMFTCFG_MUTEX_NAME = "IMFTCFG-D3C11524-BC50-4537-8DE0-9927D30BDC1A";
        public const string IMFTAGENT_DLL = "IMFTAgent.dll";

        /// <summary>
        /// The two agent names pair with the two factory type names below by their suffix.
        /// </summary>
        public const string IMFTAGENT_NAME = "ZaldeRia IMF Tune";
        public const string IMFTAGENT_NAME2 = "ZaldeRia IMF Tune Route";

        public const string IMFTAGENT_FACTORY = "ZaldeRia.IMFTune.Agents.IMFTAgentFactory";
        public const string IMFTAGENT_FACTORY2 = "ZaldeRia.IMFTune.Agents.IMFTRouteFactory";

        /// <summary>
        /// Names of the platform's own content and connection filter agents.
        /// </summary>
        public const string MSCONTENT_FILTER = "Content Filter Agent";
        public const string MSCONNECT_FILTER = "Connection Filtering Agent";

        /// <summary>
        /// Each STR_DIAG_ message matches the IMFTUNE_DIAG member with the same suffix.
        /// </summary>
        public const string STR_DIAG_CAPTION = "Diagnostics - ZaldeRia IMF Tune";
        public const string STR_DIAG_NOAGENTS = "Unable to read the Exchange transport agent configuration. This could be an access rights problem or the machine might be missing some required components. Check if you are able to run the MS Exchange Command Shell cmdlet:\r\nGet-TransportAgent\r\n\r\nIf this succeeds try re-installing ZaldeRia IMF Tune.\r\n\r\nFor further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_NOIMF = "Missing or disabled Content Filter Agent. IMF Tune will not process any emails.\r\n\r\nPlease verify that the MS Exchange Content Filter Agent is installed and enabled.\r\n\r\nTo check if the Content Filter Agent is installed use the MS Exchange Command Shell cmdlet:\r\nGet-TransportAgent\r\n\r\nFor further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_BROKENIMFT = "Missing required IMF Tune components. Some of the IMF Tune components are not correctly installed. Please re-install IMF Tune.\r\n\r\nFor further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_IMFCFGREADERR = "Unable to read the MS Exchange Content Filter Agent configuration. The agent might not be installed correctly or you might be missing some access rights. Check if you are able to run the MS Exchange Command Shell cmdlet:\r\nGet-ContentFilterConfig\r\n\r\nFor further assistance contact Support on support@vendor.example";

        public const string STR_DIAG_IMF_OFF = "The MS Exchange Content Filter is disabled. IMF Tune requires this to be enabled otherwise it won't process any emails. Enable this from the Exchange Management Console.\r\n\r\nFor further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_IMF_AGENTPRIO = "Incorrect agent priority. IMF Tune will not process any emails. The MS Exchange Content Filter Agent is required to process emails before IMF Tune. Run the following command to solve this porblem:\r\n<IMF Tune dir.>\\InstAgents40.exe -priority\r\n\r\nFor further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_IMF_GWAYBLOCK = "The MS Exchange Content Filter is configured to Quarantine, Delete and/or Reject emails. Emails blocked by these Content Filter actions won't be processed by IMF Tune. It is recommended to disable these and configure the same actions at the IMF Tune configuration.\r\n\r\nFor further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_DNSBL_ENABLED = "DNS Block Lists are configured at the MS Exchange Connection Filter. Disable these and configure them at IMF Tune for blocked emails to be logged and available at the IMF Tune Quarantine.";
        public const string STR_DIAG_DNSWL_ENABLED = "DNS Allow Lists are configured at the MS Exchange Connection Filter. Disable these and configure them at IMF Tune for improved reporting.";

        /// <summary>
        /// Progress lines for each installer operation, ending with a trailing space.
        /// </summary>
        public const string STATUS_START = "Starting IMF Tune Agent Management... ";
        public const string STATUS_INSTREQ = "Verifying installation requirements... ";
        public const string STATUS_UNINSTREQ = "Verifying un-installation requirements... ";
        public const string STATUS_INSTALL = "Installing IMF Tune Transport Agents... ";
        public const string STATUS_UNINSTALL = "Un-Installing IMF Tune Transport Agents... ";
        public const string STATUS_UNINSTUPG = "Un-Installing IMF Tune Transport Agents (upgrade mode)... ";
        public const string STATUS_PRIORITY = "Agent Priority. Updating IMF Tune Transport Agent priority settings... ";
        public const string STATUS_AUTO = "Auto-initialization of IMF Tune configuration settings... ";
        public const string STATUS_AUTOFORCE = "Auto-initialization of IMF Tune configuration settings (forced)... ";
        public const string STATUS_DIAG = "Diagnostics. Verifying Exchange configuration for potential problems... ";
        public const string STATUS_ERROR = "Operation Failed!";

        /// <summary>
        /// Process return codes: 0 for success, 1 for failure.
        /// </summary>
        public const int RET_SUCCESS = 0;
        public const int RET_FAILED = 1;
    }

    /// <summary>
    /// Values are explicit and not contiguous (5, 6 and 8 are unused), so members must keep their
    /// numbers rather than be renumbered.
    /// </summary>
    public enum IMFTUNE_DIAG
    {
        OK = 0,
        NOAGENTS = 1,
        NOIMF = 2,
        BROKENIMFT = 3,
        IMFCFGREADERR = 4,
        IMF_OFF = 7,
        IMF_AGENTPRIO = 9,
        IMF_GWAYBLOCK = 10,
        DNSBL_ENABLED = 11,
        DNSWL_ENABLED = 12
    }
    
}
