/*
 * Holds the installer's shared constants and enumerations, with no methods. CNST groups the
 * message texts shown to the user, the dialog captions, the transport agent and factory names, the
 * progress lines and the return codes. IMFTUNE_DIAG lists diagnostic result codes and IMFTUNE_VER
 * a version code. Changing any name or number here changes what every user of it compares against
 * or shows.
 */
using System;
using System.Management.Automation;
using ZaldeRia.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;


namespace InstAgents
{
    /// <summary>
    /// All members are C# constants, which are compiled into each referencing assembly, so changing
    /// one requires rebuilding those callers.
    /// </summary>
    internal static class CNST
    {
        /// <summary>
        /// Caption for setup message boxes; STR_DIAG_CAPTION is the diagnostics counterpart.
        /// </summary>
        public const string STR_CAPTION = "Setup - ZaldeRia IMF Tune";
        /// <summary>
        /// Shown when the shell runtime cannot be found; like the other texts it uses \r\n line
        /// breaks.
        /// </summary>
        public const string STR_SHELL_NOT_INSTALLED =
            "Power Shell not found!\r\n\r\nMake sure IMF Tune is installed on an Exchange 2007/2010/2013 Edge or Hub Transport Server.\r\n";
        /// <summary>
        /// The + joins of literals are resolved at compile time, so this multi-part text is still a
        /// single constant string.
        /// </summary>
        public const string STR_IMF_NOT_INSTALLED =
            "ERROR: Content Filter Agent not found! IMF Tune requires the Exchange 2007/2010/2013 Content Filter OR the Forefront 2010 Content Filter to be installed and enabled.\r\n\r\n" +
            "If Forefront Anti-Spam was just enabled, restart the 'Microsoft Exchange Transport' service and try again.\r\n\r\n" +
            "Otherwise you can install the native Exchange Content Filter on a Hub Transport Server as follows:\r\n\r\n" +
            "1. On the Hub Transport Server go to: \r\n" +
            "> Start | Programs | Microsoft Exchange Server 2007/2010/2013 | Exchange Management Shell\r\n\r\n" +
            "2. Change directory to:\r\n" +
            "<Exchange Server dir.>\\Scripts\r\n\r\n" +
            "3. Run \r\n" +
            "> .\\Install-AntispamAgents.ps1\r\n\r\n" +
            "4. Retry installing IMF Tune. \r\n\r\n" +
            "If this does not work please contact ZaldeRia Support on support@vendor.example\r\n";
        /// <summary>
        /// Asks the user to close the configuration tool and then choose Retry, or Cancel to exit.
        /// </summary>
        public const string STR_CLOSE_CONFIG =
            "The IMF Tune configuration is running. Close this and click on Retry, otherwise click on Cancel to exit.";
        /// <summary>
        /// Install and priority outcome texts; the two error texts end with a support line, the
        /// success text with a restart reminder.
        /// </summary>
        public const string STR_AGENT_INSTALL_FAILED =
            "ERROR: Failed on installing the IMF Tune Filtering Agent\r\n" +
            "Please contact ZaldeRia Support on support@vendor.example\r\n";
        public const string STR_AGENT_PRIO_FAILED =
            "ERROR: Failed on updating the IMF Tune Agent priority. Re-installing IMF Tune might fix this problem.\r\n" +
            "Please contact ZaldeRia Support on support@vendor.example\r\n";
        public const string STR_AGENT_PRIO_CHANGED =
            "IMF Tune Agent priority successfully changed. Make sure to restart the Microsoft Exchange Transport service for the changes to take effect.";
        /// <summary>
        /// These three texts describe the same outcomes that AIRET reports: failure, a full import,
        /// and an import whose quarantine setting was not converted.
        /// </summary>
        public const string STR_AUTOINIT_FAIL =
            "Problems were encountered on importing your current anti-spam configuration to IMF Tune. The configuration will be initialized with a default set of settings.";
        public const string STR_AUTOINIT_OK =
            "The current anti-spam configuration was successfully imported to IMF Tune.";
        public const string STR_AUTOINIT_FPEQ =
            "Your Forefront configuration was NOT completely imported into IMF Tune. Forefront is configured to quarantine emails. The quarantine settings cannot be automatically converted. So it is necessary to check and if necessary manually configure the IMF Tune quarantine to obtain the same results.";

        /// <summary>
        /// Name string kept in one place; any change breaks matching with everything else that uses
        /// the same name.
        /// </summary>
        public const string IMFTCFG_MUTEX_NAME = "IMFTCFG-D3C11524-BC50-4537-8DE0-9927D30BDC1A";

        // IMF Tune agent DLL
        public const string IMFTAGENT_DLL = "IMFTAgent.dll";
        // Transport agent names
        public const string IMFTAGENT_NAME = "ZaldeRia IMF Tune";
        /// <summary>
        /// IMFTAGENT_NAME goes with IMFTAGENT_FACTORY and IMFTAGENT_NAME2 with IMFTAGENT_FACTORY2;
        /// the factory strings are fully qualified type names.
        /// </summary>
        public const string IMFTAGENT_NAME2 = "ZaldeRia IMF Tune Route";
        public const string IMFTAGENT_FACTORY = "ZaldeRia.IMFTune.Agents.IMFTAgentFactory";
        public const string IMFTAGENT_FACTORY2 = "ZaldeRia.IMFTune.Agents.IMFTRouteFactory";
        /// <summary>
        /// Literal names of other filter agents; spelling and case matter wherever they are
        /// compared with installed agent names.
        /// </summary>
        public const string MSCONTENT_FILTER = "Content Filter Agent";
        public const string MSCONNECT_FILTER = "Connection Filtering Agent";
        // 3. party agent names
        public const string FOREFRONT_FILTER = "FSE Content Filter Agent";

        public const string STR_DIAG_CAPTION = "Diagnostics - ZaldeRia IMF Tune";
        /// <summary>
        /// Diagnostic texts with suffixes matching the non-OK IMFTUNE_DIAG members, for example
        /// STR_DIAG_NOIMF for NOIMF.
        /// </summary>
        public const string STR_DIAG_NOAGENTS =
            "Unable to read the Exchange transport agent configuration. This could be an access rights problem or the machine might be missing some required components. Check if you are able to run the MS Exchange Command Shell cmdlet:\r\n"+
            "Get-TransportAgent\r\n\r\n" +
            "If this succeeds try re-installing ZaldeRia IMF Tune.\r\n\r\n" +
            "For further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_NOIMF =
            "Missing or disabled Content Filter Agent. IMF Tune will not process any emails.\r\n\r\n" +
            "Please verify that one (not both) of the following Content Filters is installed and enabled:\r\n" +
            "* Native MS Exchange Content Filter Agent OR\r\n" +
            "* Forefront Content Filter Agent\r\n\r\n" +
            "IMPORTANT: If Forefront Anti-Spam was just enabled, restart the 'Microsoft Exchange Transport' service and try again.\r\n\r\n" +
            "To check if a content filter agent is installed use the MS Exchange Command Shell cmdlet:\r\n" +
            "Get-TransportAgent\r\n\r\n" +
            "For further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_BROKENIMFT =
            "Missing required IMF Tune components. Some of the IMF Tune components are not correctly installed. Please re-install IMF Tune.\r\n\r\n" +
            "For further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_IMFCFGREADERR =
            "Unable to read the MS Exchange Content Filter Agent configuration. The agent might not be installed correctly or you might be missing some access rights. Check if you are able to run the MS Exchange Command Shell cmdlet:\r\n" +
            "Get-ContentFilterConfig\r\n\r\n" +
            "For further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_FPECFGREADERR =
            "Unable to read the Forefront Content Filter Agent configuration. The agent might not be installed correctly or you might be missing some access rights. Check if you are able to run the Forefront Command Shell cmdlet:\r\n" +
            "Get-FSESpamContentFilter\r\n\r\n" +
            "For further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_FPE_IMF_CONFLICT =
            "Conflict Detected! Both the MS Exchange Content Filter and the Forefront Content Filter are installed and enabled. Only one of the two should be enabled. Disable the Exchange Content Filter from the Exchange Management Console.\r\n\r\n" +
            "For further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_IMF_OFF =
            "The MS Exchange Content Filter is disabled. IMF Tune requires this to be enabled otherwise it won't process any emails. Enable this from the Exchange Management Console.\r\n\r\n" +
            "For further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_FPE_OFF =
            "Forefront is installed but the Anti-Spam Content Filter is disabled. IMF Tune requires this to be enabled otherwise it won't process any emails. Enable this from the Forefront Management Console.\r\n\r\n" +
            "For further assistance contact Support on support@vendor.example";
        /// <summary>
        /// Both agent priority texts name the -priority switch of InstAgents.exe as the remedy.
        /// </summary>
        public const string STR_DIAG_IMF_AGENTPRIO =
            "Incorrect agent priority. IMF Tune will not process any emails. The MS Exchange Content Filter Agent is required to process emails before IMF Tune. Run the following command to solve this porblem:\r\n" +
            "<IMF Tune dir.>\\InstAgents.exe -priority\r\n\r\n" +
            "For further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_IMF_GWAYBLOCK =
            "The MS Exchange Content Filter is configured to Quarantine, Delete and/or Reject emails. Emails blocked by these Content Filter actions won't be processed by IMF Tune. It is recommended to disable these and configure the same actions at the IMF Tune configuration.\r\n\r\n" +
            "For further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_FPE_AGENTPRIO =
            "Incorrect agent priority. IMF Tune will not process any emails. The Forefront Content Filter Agent is required to process emails before IMF Tune. Run the following command to solve this porblem:\r\n" +
            "<IMF Tune dir.>\\InstAgents.exe -priority\r\n\r\n" +
            "For further assistance contact Support on support@vendor.example";
        public const string STR_DIAG_FPE_GWAYBLOCK =
            "The Forefront Content Filter is configured to Quarantine, Delete or Reject emails. Emails blocked by these Forefront Anti-Spam actions won't be processed by IMF Tune. It is recommended to disable these and configure the same actions at the IMF Tune configuration.\r\n\r\n" +
            "For further assistance contact Support on support@vendor.example";
        /// <summary>
        /// The two DNS list texts are advisory and, unlike the texts above, end without a support
        /// line.
        /// </summary>
        public const string STR_DIAG_DNSBL_ENABLED =
            "DNS Block Lists are configured at the MS Exchange Connection Filter. Disable these and configure them at IMF Tune for blocked emails to be logged and available at the IMF Tune Quarantine.";
        public const string STR_DIAG_DNSWL_ENABLED =
            "DNS Allow Lists are configured at the MS Exchange Connection Filter. Disable these and configure them at IMF Tune for improved reporting.";

        /// <summary>
        /// Progress lines; all but STATUS_ERROR end in three dots and a space.
        /// </summary>
        public const string STATUS_START          = "Starting IMF Tune Agent Management... ";
        public const string STATUS_INSTREQ        = "Verifying installation requirements... ";
        public const string STATUS_UNINSTREQ      = "Verifying un-installation requirements... ";
        public const string STATUS_INSTALL        = "Installing IMF Tune Transport Agents... ";
        public const string STATUS_UNINSTALL      = "Un-Installing IMF Tune Transport Agents... ";
        public const string STATUS_UNINSTUPG      = "Un-Installing IMF Tune Transport Agents (upgrade mode)... ";
        public const string STATUS_PRIORITY       = "Agent Priority. Updating IMF Tune Transport Agent priority settings... ";
        /// <summary>
        /// STATUS_AUTO and STATUS_AUTOFORCE differ only by "(forced)", in step with the bForce flag
        /// of AutoInitEx2007.
        /// </summary>
        public const string STATUS_AUTO           = "Auto-initialization of IMF Tune configuration settings... "; 
        public const string STATUS_AUTOFORCE      = "Auto-initialization of IMF Tune configuration settings (forced)... ";
        public const string STATUS_DIAG           = "Diagnostics. Verifying Exchange configuration for potential problems... ";
        public const string STATUS_ERROR          = "Operation Failed!";

        // return codes
        public const int RET_SUCCESS   = 0;
        public const int RET_FAILED    = 1;
    }

    /// <summary>
    /// Diagnostic result codes; OK is 0 and NOAGENTS is pinned to 1.
    /// </summary>
    public enum IMFTUNE_DIAG
    {
        OK = 0,
        NOAGENTS = 1,
        /// <summary>
        /// Later values count up from NOAGENTS: NOIMF is 2, IMF_AGENTPRIO is 9 and DNSWL_ENABLED is
        /// 14, so inserting a member shifts every value after it.
        /// </summary>
        NOIMF,
        BROKENIMFT,
        IMFCFGREADERR,
        FPECFGREADERR,
        FPE_IMF_CONFLICT,
        IMF_OFF,
        FPE_OFF,
        IMF_AGENTPRIO,
        IMF_GWAYBLOCK,
        FPE_AGENTPRIO,
        FPE_GWAYBLOCK,
        DNSBL_ENABLED,
        DNSWL_ENABLED,
    };

    /// <summary>
    /// UNKNOWN is 0, which is the default of the enum, so an unassigned field of this type reads as
    /// unknown.
    /// </summary>
    public enum IMFTUNE_VER
    {
        IMFT_VER_UNKNOWN = 0,
        IMFT_VER_EX2007 = 1,
        IMFT_VER_EX2010 = 2,
    };


}
