/*
 * Runs the setup actions for the mail-server agent, and each public method returns 0 for success
 * or 1 for failure. InstReq and UnInstReq are pre-checks. The first requires an Exchange or
 * Forefront content filter to be found and the configuration tool not to be running; the second
 * requires only the latter. InstAgent normalizes the target path, sets up WOW registry redirection
 * in a 64-bit process, installs the agent through Ex07 and then imports the existing anti-spam
 * settings through CInitEx2007, which AutoInit can also do on its own. UnInstAgent, UpdatePriority
 * and Diagnose wrap single Ex07 calls. Failures are logged to m_log and shown in message boxes
 * rather than thrown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;

using Microsoft.Win32;

using ZaldeRia.Diagnostics;

namespace InstAgents
{
    class InstallJob
    {
        /// <summary>
        /// Log writer shared by every method of the job; the exception handlers write the message
        /// and source of each caught exception here.
        /// </summary>
        ZaldeRia.Diagnostics.LogHelper m_log = new ZaldeRia.Diagnostics.LogHelper(InstAgents.Program.ModuleFileName(), true, true);

        /// <summary>
        /// Repeats the detection until an Exchange or a Forefront content filter is found or the
        /// user presses Cancel. Returns true only when at least one was found.
        /// </summary>
        private bool IsIMFInstalled()
        {
            bool bIMFInst = false;
            bool bEXIMFInst = false;
            bool bFPEIMFInst = false;
            int iExDummy = 0, iFPEDummy = 0;
            Ex07 ex = new Ex07();
            // Starting at Retry means that on the first pass the loop condition depends only on
            // the detection result.
            DialogResult dr = DialogResult.Retry;

            do
            {
                // The counts returned through the out parameters are discarded; only whether each
                // filter is installed matters here.
                bEXIMFInst = ex.ExContentFilterInstalled(out iExDummy);
                bFPEIMFInst = ex.FPEContentFilterInstalled(out iFPEDummy);

                // Either filter alone is enough. Both detections are redone on every pass, so a
                // filter enabled while the dialog was open is picked up on Retry.
                bIMFInst = bEXIMFInst | bFPEIMFInst;
                // The dialog is shown only when neither filter was found; Cancel ends the loop
                // with false and Retry checks again.
                if (!bIMFInst) dr = MessageBox.Show("ERROR: Content Filter Agent not found! IMF Tune requires the Exchange 2007/2010/2013 Content Filter OR the Forefront 2010 Content Filter to be installed and enabled." +
                                        "\r\n\r\nIf Forefront Anti-Spam was just enabled, restart the 'Microsoft Exchange Transport' service and try again." +
                                        "\r\n\r\nOtherwise you can install the native Exchange Content Filter on a Hub Transport Server as follows:" +
                                        "\r\n\r\n1. On the Hub Transport Server go to: " +
                                        "\r\n> Start | Programs | Microsoft Exchange Server 2007/2010/2013 | Exchange Management Shell" +
                                        "\r\n\r\n2. Change directory to:" +
                                        "\r\n<Exchange Server dir.>\\Scripts" +
                                        "\r\n\r\n3. Run " +
                                        "\r\n> .\\Install-AntispamAgents.ps1" +
                                        "\r\n\r\n4. Retry installing IMF Tune. " + 
                                        "\r\n\r\nIf this does not work please contact ZaldeRia Support on support@vendor.example\r\n", "Setup - ZaldeRia IMF Tune", 
                                        MessageBoxButtons.RetryCancel, MessageBoxIcon.Stop);
            } while ((dr == DialogResult.Retry) && (!bIMFInst));

            // False here means the user cancelled with no filter found; InstReq turns that into a
            // return value of 1.
            return(bIMFInst);
        }


        // Check that the IMF Tune configuration might not be running.
        // This is to avoid potential problems with IMF Tune re-installation (upgrade) while running a configuration. 
        //
        private bool IsCfgRunning()
        {
            // Set to false by the Mutex constructor when a mutex of the same name already exists
            // in another process.
            bool bNewObj = false;
            bool bRunning = false;
            Mutex m = null;
            DialogResult dr = DialogResult.Retry;

            do
            {
                try
                {
                    // Passing false for initiallyOwned means this process never takes ownership.
                    // bNewObj comes back false when another process already created a mutex of
                    // this name, and that marks the configuration as running.
                    m = new Mutex(false, "IMFTCFG-D3C11524-BC50-4537-8DE0-9927D30BDC1A", out bNewObj);
                    bRunning = !bNewObj;
                    if (m != null)
                    {
                        // Closed at once so this process does not keep the name alive across
                        // retries; otherwise a later pass would find its own handle and report the
                        // configuration as running.
                        m.Close();
                        m = null;
                    }
                }
                catch (UnauthorizedAccessException e)
                {
                    // UnauthorizedAccessException is thrown when another process opens the same Mutex, so we can be pretty sure 
                    // IMF Tune is already running.
                    //
                    m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION in IsCfgRunning()");
                    m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                    m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);

                    // Counted as running, so the user gets the Retry/Cancel dialog instead of the
                    // install going ahead.
                    bRunning = true;
                }
                catch (Exception e)
                {
                    m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION in IsCfgRunning()");
                    m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                    m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);

                    // Any other failure counts as not running, so an unexpected error here does
                    // not stop install or uninstall.
                    bRunning = false;
                }

                // Retry repeats the whole mutex check. Cancel leaves the loop with bRunning still
                // true, which the callers turn into a return value of 1.
                if (bRunning) dr = MessageBox.Show("The IMF Tune configuration is running. Close this and click on Retry, otherwise click on Cancel to exit.", "Setup - ZaldeRia IMF Tune", MessageBoxButtons.RetryCancel, MessageBoxIcon.Stop);
            } while ((dr == DialogResult.Retry) & bRunning);

            // True only if the configuration was still running when the user pressed Cancel.
            return (bRunning);
        }


        // Check that PowerShell is installed. Necessary for installing/uninstalling IMF Tune
        //
        private bool IsPowerShellInstHide()
        {
            // Stays false unless the registry shows a non-zero Install value, so every failure
            // path reports PowerShell as missing.
            bool bInstalled = false;
            RegistryKey subkey = null;

            try
            {
                // Get the PowerShell registry key.
                //
                subkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Powershell\\1");

                // If the key exists the PowerShell is installed.
                //
                if (subkey != null) 
                {
                    // The value counts only when it exists and is a DWORD; a missing key, a
                    // missing value or any other value kind leaves bInstalled false.
                    Object oKeyValue = subkey.GetValue("Install");
                    
                    if ((oKeyValue != null) && (subkey.GetValueKind("Install") == RegistryValueKind.DWord))
                    {
                        // A DWORD value comes back boxed as an Int32, so this cast holds; 0 means
                        // not installed and any other number means installed.
                        bInstalled = (((Int32)oKeyValue) != 0);
                    }
                }
            }
            catch (Exception e)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION in IsPowerShellInst()");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);

                bInstalled = false;
            }

            // The warning is shown both for a missing installation and for a failed registry read,
            // since both leave bInstalled false.
            if (!bInstalled)
            {
                MessageBox.Show("Power Shell not found!\r\n\r\nMake sure IMF Tune is installed on an Exchange 2007/2010/2013 Edge or Hub Transport Server.\r\n",
                                "Setup - ZaldeRia IMF Tune",
                                MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }

            return (bInstalled);
        }


        /////////////////////////////
        // PUBLIC METHODS
        /////////////////////////////
        
   
        public Int32 InstReq()
        {
            // The || short-circuits, so the running check and its dialog happen only after a
            // content filter was found. A user who cancels the filter dialog never sees the second
            // one.
            if (!IsIMFInstalled() || IsCfgRunning())
                return 1;
            else
                return 0;
        }


        public Int32 UnInstReq()
        {
            // Uninstall needs no content filter check, only that the configuration is not running.
            if (IsCfgRunning())
                return 1;
            else
                return 0;
        }


        // The main installation function. Set up IMF Tune Agent:
        // - Copy files to Exchange folder
        // - Install and enable Agent
        // - Create Log folder
        // - Auto-initialize the IMF Tune configuration from your existing settings
        //
        public Int32 InstAgent(String sPath)
        {
            // Set to true only when the install call itself failed and its error dialog was
            // already shown, so the check after the try block does not show it again.
            bool bInstA = false;
            bool bInstOK = false;
            Ex07 ex = new Ex07();
            // The import helper receives the same Ex07 instance that performs the install.
            CInitEx2007 ax = new CInitEx2007();
            CInitEx2007.AIRET aiRET = CInitEx2007.AIRET.FAILED;

            try
            {
                // Get installation path
                //
                if (sPath == null || sPath.Length == 0) sPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
                else
                {
                    // A given path is trimmed and gets a trailing backslash, so ' C:\Agent '
                    // becomes 'C:\Agent\'. A null or empty path falls back to the directory of the
                    // running assembly, plus a backslash.
                    sPath = sPath.Trim();
                    // Accepting / as well keeps a path such as D:/Agent/ from getting a second
                    // separator.
                    if (sPath[sPath.Length - 1] != '\\' && sPath[sPath.Length - 1] != '/') sPath += "\\";
                }

                // Setup WOW redirection for 32-bit processes running on a 64-bit OS
                if (IntPtr.Size == 8) WOW6432Registry.InstallWOWReg();

                // Main installation procedure. 
                // Copy files, install and enable agent, create log folder, etc.
                //
                bInstA = ex.InstallIMFTAgent(sPath);
                // On failure the error is shown here and bInstOK records that it was reported.
                // Setup still goes on to the configuration import below.
                if (!bInstA)
                {
                    bInstOK = true;
                    MessageBox.Show("ERROR: Failed on installing the IMF Tune Filtering Agent\r\nPlease contact ZaldeRia Support on support@vendor.example\r\n", 
                                    "Setup - ZaldeRia IMF Tune", 
                                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }

                // Auto-initialize the IMF Tune configuration from your existing settings
                //
                aiRET = ax.AutoInitEx2007(ex, sPath, false);
                // Each import outcome gets its own dialog. The import result does not change the
                // return value, which depends only on the install call and on exceptions.
                switch (aiRET)
                {
                // The import could not read the current settings; the dialog tells the user that
                // defaults are used instead.
                case CInitEx2007.AIRET.FAILED:
                    MessageBox.Show("Problems were encountered on importing your current anti-spam configuration to IMF Tune. " +
                                    "The configuration will be initialized with a default set of settings.",
                                    "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                case CInitEx2007.AIRET.SUCCESS_INIT:
                    MessageBox.Show("The current anti-spam configuration was successfully imported to IMF Tune.",
                                    "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                // Settings were imported, but the Forefront quarantine settings could not be
                // converted, so the user is asked to set the quarantine by hand.
                case CInitEx2007.AIRET.SUCCESS_FPE_QUAR:
                    MessageBox.Show("Your Forefront configuration was NOT completely imported into IMF Tune. Forefront is configured to quarantine emails. " +
                                    "The quarantine settings cannot be automatically converted. " + 
                                    "So it is necessary to check and if necessary manually configure the IMF Tune quarantine to obtain the same results.",
                                    "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                }
            }
            catch (Exception e)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION in InstAgent()");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);

                // An exception anywhere in the try block, even after a successful install call,
                // turns the result into failure.
                bInstA = false;
            }

            // Shows the failure dialog only if it was not already shown inside the try block, for
            // example after an exception thrown before or after a successful install call. At most
            // one install error dialog appears per call.
            if (!bInstA && !bInstOK) 
                MessageBox.Show("ERROR: Failed on installing the IMF Tune Filtering Agent\r\nPlease contact ZaldeRia Support on support@vendor.example\r\n", 
                                "Setup - ZaldeRia IMF Tune", 
                                MessageBoxButtons.OK, MessageBoxIcon.Stop);


            // 1 for failure and 0 for success, as in the other public methods.
            if (!bInstA) return 1;
            else return 0;
        }


        public Int32 UnInstAgent(bool bFull)
        {
            Ex07 ex = new Ex07();
            // Removes the agent first. The WOW registry entries are removed afterwards, and only
            // for a full uninstall in a 64-bit process, so a call with bFull false leaves them in
            // place.
            bool bUninstOK = ex.UnInstallIMFTAgent();

            if ((IntPtr.Size == 8) & bFull) WOW6432Registry.UnInstallWOWReg();
            
            // The result reflects only the agent removal; the registry cleanup does not affect it.
            if (!bUninstOK) return 1;
            else return 0;
        }


        public Int32 UpdatePriority()
        {
            Ex07 ex = new Ex07();
            bool bPrioChg = false;
            // bPrioChg tells whether the priority actually changed, and it is read only when the
            // update succeeded.
            bool bUpdOK = ex.UpdatePriority(out bPrioChg);

            // Failure shows an error. Success shows the restart notice only when the priority
            // changed, so an unchanged priority ends without a dialog.
            if (!bUpdOK)
                MessageBox.Show("ERROR: Failed on updating the IMF Tune Agent priority. Re-installing IMF Tune might fix this problem.\r\nPlease contact ZaldeRia Support on support@vendor.example\r\n",
                                "Setup - ZaldeRia IMF Tune",
                                MessageBoxButtons.OK, MessageBoxIcon.Stop);
            else if (bPrioChg) 
                MessageBox.Show("IMF Tune Agent priority successfully changed. Make sure to restart the Microsoft Exchange Transport service for the changes to take effect.",
                                "Setup - ZaldeRia IMF Tune",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);

            // Returns 1 only when the update failed; a successful call returns 0 whether or not
            // the priority changed.
            if (!bUpdOK) return 1;
            else return 0;
        }


        // This function parses the current antispam and transport configuration to populate
        // the IMF Tune configuration settings. See CInitEx2007 for more details.
        //
        public Int32 AutoInit(String sPath, Boolean bForce)
        {
            // Unlike InstAgent, this method lets the caller pass bForce through to the import
            // instead of always passing false.
            bool bOK = false;
            Ex07 ex = new Ex07();
            CInitEx2007 ax = new CInitEx2007();
            CInitEx2007.AIRET aiRET = CInitEx2007.AIRET.FAILED;

            try
            {
                // Get installation path
                //
                if (sPath == null || sPath.Length == 0) sPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
                else
                {
                    // Uses the same path normalization as InstAgent, so both hand the import an
                    // equivalent path ending in a separator.
                    sPath = sPath.Trim();
                    if (sPath[sPath.Length - 1] != '\\' && sPath[sPath.Length - 1] != '/') sPath += "\\";
                }

                // Each import outcome gets its own dialog; any other AIRET value shows nothing.
                aiRET = ax.AutoInitEx2007(ex, sPath, bForce);
                switch (aiRET)
                {
                case CInitEx2007.AIRET.FAILED:
                    MessageBox.Show("Problems were encountered on importing your current anti-spam configuration to IMF Tune. " +
                                    "The configuration will be initialized with a default set of settings.",
                                    "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                case CInitEx2007.AIRET.SUCCESS_INIT:
                    MessageBox.Show("The current anti-spam configuration was successfully imported to IMF Tune.",
                                    "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                case CInitEx2007.AIRET.SUCCESS_FPE_QUAR:
                    MessageBox.Show("Your Forefront configuration was NOT completely imported into IMF Tune. Forefront is configured to quarantine emails. " +
                                    "The quarantine settings cannot be automatically converted. " + 
                                    "So it is necessary to check and if necessary manually configure the IMF Tune quarantine to obtain the same results.",
                                    "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                }

                // Reached for every import result, FAILED included, so only an exception makes
                // this method return 1.
                bOK = true;
            }
            catch (Exception e)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION in AutoInit()");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);

                // The exception path shows the same default-settings warning as a FAILED result,
                // so the user sees one message for both cases.
                MessageBox.Show("Problems were encountered on importing your current anti-spam configuration to IMF Tune. " +
                                "The configuration will be initialized with a default set of settings.",
                                "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                bOK = false;
            }

            if (!bOK) return 1;
            else return 0;
        }


        public Int32 Diagnose()
        {
            Ex07 ex = new Ex07();
            // Ex07 determines the state. Each IMFTUNE_DIAG value listed below maps to one dialog,
            // and a value not listed shows nothing.
            IMFTUNE_DIAG imfDiag = ex.Diagnose();

            // Analyse the result and display diagnose information.
            //
            switch (imfDiag)
            {
            case IMFTUNE_DIAG.NOAGENTS:
                MessageBox.Show("Unable to read the Exchange transport agent configuration. " + 
                                "This could be an access rights problem or the machine might be missing some required components. " +
                                "Check if you are able to run the MS Exchange Command Shell cmdlet:" + 
                                "\r\nGet-TransportAgent\r\n\r\n" + 
                                "If this succeeds try re-installing ZaldeRia IMF Tune.\r\n\r\n" +
                                "For further assistance contact Support on support@vendor.example",
                                "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                break;

            case IMFTUNE_DIAG.NOIMF:
                MessageBox.Show("Missing or disabled Content Filter Agent. IMF Tune will not process any emails." +
                                "\r\n\r\nPlease verify that one (not both) of the following Content Filters is installed and enabled:" +
                                "\r\n* Native MS Exchange Content Filter Agent OR" +
                                "\r\n* Forefront Content Filter Agent" +
                                "\r\n\r\nIMPORTANT: If Forefront Anti-Spam was just enabled, restart the 'Microsoft Exchange Transport' service and try again." +
                                "\r\n\r\nTo check if a content filter agent is installed use the MS Exchange Command Shell cmdlet:" +
                                "\r\nGet-TransportAgent\r\n\r\n" +
                                "For further assistance contact Support on support@vendor.example",
                                "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                break;

            case IMFTUNE_DIAG.BROKENIMFT:
                MessageBox.Show("Missing required IMF Tune components. Some of the IMF Tune components are not correctly installed. Please re-install IMF Tune.\r\n\r\n" +
                                "For further assistance contact Support on support@vendor.example",
                                "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                break;

            case IMFTUNE_DIAG.IMFCFGREADERR:
                MessageBox.Show("Unable to read the MS Exchange Content Filter Agent configuration. " + 
                                "The agent might not be installed correctly or you might be missing some access rights. " +
                                "Check if you are able to run the MS Exchange Command Shell cmdlet:" +
                                "\r\nGet-ContentFilterConfig\r\n\r\n" +
                                "For further assistance contact Support on support@vendor.example",
                                "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                break;

            case IMFTUNE_DIAG.FPECFGREADERR:
                MessageBox.Show("Unable to read the Forefront Content Filter Agent configuration. " + 
                                "The agent might not be installed correctly or you might be missing some access rights. " +
                                "Check if you are able to run the Forefront Command Shell cmdlet:" +
                                "\r\nGet-FSESpamContentFilter\r\n\r\n" +
                                "For further assistance contact Support on support@vendor.example",
                                "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                break;

            // Reported when both content filters are enabled at the same time; the dialog asks the
            // user to disable the Exchange one.
            case IMFTUNE_DIAG.FPE_IMF_CONFLICT:
                MessageBox.Show("Conflict Detected! Both the MS Exchange Content Filter and the Forefront Content Filter are installed and enabled. Only one of the two should be enabled. Disable the Exchange Content Filter from the Exchange Management Console.\r\n\r\n" +
                                "For further assistance contact Support on support@vendor.example",
                                "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                break;

            case IMFTUNE_DIAG.IMF_OFF:
                MessageBox.Show("The MS Exchange Content Filter is disabled. IMF Tune requires this to be enabled otherwise it won't process any emails. Enable this from the Exchange Management Console.\r\n\r\n" +
                                "For further assistance contact Support on support@vendor.example",
                                "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                break;

            case IMFTUNE_DIAG.FPE_OFF:
                MessageBox.Show("Forefront is installed but the Anti-Spam Content Filter is disabled. IMF Tune requires this to be enabled otherwise it won't process any emails. Enable this from the Forefront Management Console.\r\n\r\n" +
                                "For further assistance contact Support on support@vendor.example",
                                "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                break;

            // This priority case and the Forefront one below show the same remedy, differing only
            // in which filter must run first.
            case IMFTUNE_DIAG.IMF_AGENTPRIO:
                MessageBox.Show("Incorrect agent priority. IMF Tune will not process any emails. The MS Exchange Content Filter Agent is required to process emails before IMF Tune. Run the following command to solve this porblem:" +
                                "\r\n<IMF Tune dir.>\\InstAgents.exe -priority\r\n\r\n" +
                                "For further assistance contact Support on support@vendor.example",
                                "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                break;

            case IMFTUNE_DIAG.IMF_GWAYBLOCK:
                MessageBox.Show("The MS Exchange Content Filter is configured to Quarantine, Delete and/or Reject emails. Emails blocked by these Content Filter actions won't be processed by IMF Tune. It is recommended to disable these and configure the same actions at the IMF Tune configuration.\r\n\r\n" +
                                "For further assistance contact Support on support@vendor.example",
                                "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                break;

            case IMFTUNE_DIAG.FPE_AGENTPRIO:
                MessageBox.Show("Incorrect agent priority. IMF Tune will not process any emails. The Forefront Content Filter Agent is required to process emails before IMF Tune. Run the following command to solve this porblem:" +
                                "\r\n<IMF Tune dir.>\\InstAgents.exe -priority\r\n\r\n" +
                                "For further assistance contact Support on support@vendor.example",
                                "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                break;

            case IMFTUNE_DIAG.FPE_GWAYBLOCK:
                MessageBox.Show("The Forefront Content Filter is configured to Quarantine, Delete or Reject emails. Emails blocked by these Forefront Anti-Spam actions won't be processed by IMF Tune. It is recommended to disable these and configure the same actions at the IMF Tune configuration.\r\n\r\n" +
                                "For further assistance contact Support on support@vendor.example",
                                "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                break;

            // The two DNS list cases show no support contact line, unlike the other cases.
            case IMFTUNE_DIAG.DNSBL_ENABLED:
                MessageBox.Show("DNS Block Lists are configured at the MS Exchange Connection Filter. Disable these and configure them at IMF Tune for blocked emails to be logged and available at the IMF Tune Quarantine.",
                                "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                break;

            case IMFTUNE_DIAG.DNSWL_ENABLED:
                MessageBox.Show("DNS Allow Lists are configured at the MS Exchange Connection Filter. Disable these and configure them at IMF Tune for improved reporting.",
                                "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                break;
            }

            // Always 0: the findings are reported through the dialogs, so a problem found does not
            // count as a failure.
            return 0;
        }
    }
}
