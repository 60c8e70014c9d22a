/*
 * Runs the setup steps for an Exchange transport agent: pre-install and pre-uninstall checks,
 * agent install and uninstall, priority update, configuration initialisation and diagnosis. Each
 * public method creates its own Ex07 helper (plus CInitEx2007 where configuration is set up),
 * shows a message box for each outcome and returns CNST.RET_SUCCESS or CNST.RET_FAILED. The checks
 * loop with Retry/Cancel prompts until the condition clears or the user gives up. Exceptions are
 * logged through m_log and turned into a failure result or a warning rather than being rethrown.
 */
using System;
using Microsoft.Win32;
using System.Threading;
using System.Reflection;
using System.IO;
using ZaldeRia.Diagnostics;
using System.Windows.Forms;

namespace InstAgents
{
    internal class InstallJob
    {
        /// <summary>
        /// One logger per job, used only to record caught exceptions with their message and source.
        /// </summary>
        LogHelper m_log = new LogHelper(Program.ModuleFileName(), true, true);

        /// <summary>
        /// Polls ExContentFilterInstalled until it reports true or the user picks Cancel; the
        /// iBinary out value is not used. Returns false only after a Cancel.
        /// </summary>
        bool IsIMFInstalled()
        {
            bool bInstalled = false;
            int iBinary = 0;
            Ex07 ex07 = new Ex07();
            // res starts as Retry, but the loop also needs !bInstalled, so a filter found on the
            // first pass exits with res untouched.
            DialogResult res = DialogResult.Retry;

            do
            {
                // check if Content Filter is installed:
                bInstalled = ex07.ExContentFilterInstalled(out iBinary);
                if (!bInstalled)
                {
                    // Choosing Cancel sets res to Cancel, which ends the loop with bInstalled
                    // still false.
                    res = MessageBox.Show(
"ERROR: Content Filter Agent not found! \r\n" +
"\r\n" +
"The Exchange 2013 Content Filter must be installed and enabled. This can be installed as follows:\r\n" +
"\r\n" +
"1. On the Exchange 2013 Mailbox Server open: \r\n" +
"> Start | All Programs | Microsoft Exchange Server 2013 | Exchange Management Shell\r\n" +
"\r\n" +
"2. Change directory to: \r\n" +
"<Program Files>\\Microsoft\\Exchange Server\\V15\\Scripts\r\n" +
"\r\n" +
"3. Run \r\n" +
"> .\\Install-AntispamAgents.ps1\r\n" +
"\r\n" +
"4. Retry installing IMF Tune. \r\n" +
"\r\n" +
"In case of problems contact ZaldeRia Support on support@vendor.example\r\n",
                        "Setup - ZaldeRia IMF Tune", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
                }
            } while (res == DialogResult.Retry && !bInstalled);

            return bInstalled;
        }

        /// <summary>
        /// Opens a fixed named mutex without taking ownership; if the name already existed
        /// (bCreated false), another process holds it, and that is read as the configuration tool
        /// running. Repeats on Retry; a Cancel while it is still running returns true, which
        /// callers treat as failure.
        /// </summary>
        bool IsCfgRunning()
        {
            bool bCreated = false;
            bool bRunning = false;
            Mutex hMutex = null;
            DialogResult res = DialogResult.Retry;

            do
            {
                try
                {
                    // check if IMF Tune Config is running:
                    hMutex = new Mutex(false,
                        "IMFTCFG-D3C11524-BC50-4537-8DE0-9927D30BDC1A", out bCreated);
                    bRunning = !bCreated;

                    if (hMutex != null)
                    {
                        // The handle is closed at once so this check does not keep the name alive
                        // and make a later check, or the tool itself, see it as taken.
                        hMutex.Close();
                        hMutex = null;
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION in IsCfgRunning()");
                    m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + ex.Message);
                    m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + ex.Source);

                    // Access denied on an existing mutex is counted as running, so setup stops
                    // instead of going on.
                    bRunning = true; // better to block.
                }
                catch (Exception ex)
                {
                    m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION in IsCfgRunning()");
                    m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + ex.Message);
                    m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + ex.Source);

                    // Any other error is counted as not running, so setup continues.
                    bRunning = false;
                }

                if (bRunning)
                {
                    res = MessageBox.Show(
                        "The IMF Tune configuration is running. Close this and click on Retry, otherwise click on Cancel to exit.",
                        "Setup - ZaldeRia IMF Tune", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
                }
            } while (res == DialogResult.Retry && bRunning);

            return bRunning;
        }

        /// <summary>
        /// True only when HKLM SOFTWARE\Microsoft\Powershell\1 has an Install value of type DWORD
        /// that is non-zero. A missing key or value, another value type, or any exception gives
        /// false, and false always shows an OK-only error box.
        /// </summary>
        bool IsPowerShellInstHide()
        {
            bool bInstalled = false;
            RegistryKey hKey = null;

            // check if Power Shell 1.0 is installed:
            try
            {
                hKey = Registry.LocalMachine.OpenSubKey(
                    "SOFTWARE\\Microsoft\\Powershell\\1");
                if (hKey != null)
                {
                    object regValue = hKey.GetValue("Install");

                    if (regValue != null && hKey.GetValueKind("Install")
                        == RegistryValueKind.DWord)
                    {
                        // The cast to int holds because the value kind was checked to be DWORD
                        // just before.
                        bInstalled = ((int)regValue != 0);
                    }
                }
            }
            catch (Exception ex)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION in IsPowerShellInst()");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + ex.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + ex.Source);

                bInstalled = false;
            }

            if (!bInstalled)
            {
                // make sure:
                MessageBox.Show(
"Power Shell not found!\r\n" +
"\r\n" +
"Make sure IMF Tune is installed on an Exchange Edge Server or an Exchange 2013 Mailbox Server.\r\n",
                    "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return bInstalled;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the configuration-tool check and its prompt run only
        /// once the Content Filter Agent is found. Example: both checks pass, bEx13SP1 is true and
        /// the user answers No, so the result is RET_FAILED.
        /// </summary>
        public int InstReq(bool bEx13SP1)
        {
            if (IsIMFInstalled() && !IsCfgRunning())
            {
                if (bEx13SP1)
                {
                    // agents do not install under Ex 15 SP1 unless KB2938053 fix installed.
                    DialogResult res = MessageBox.Show(
    "Warning: You are currently running Exchange 2013 SP1. This Exchange build is known to have " +
    "a problem that needs fixing for third party transport agents to be installed.\r\n" +
    "\r\n" +
    "The fix (KB2938053) is available from Microsoft here:\r\n" + 
    "http://support.microsoft.com/kb/2938053\r\n" +
    "\r\n" +
    "Make sure this is installed on each Exchange 2013 SP1 Mailbox Server before proceeding. Do you want to continue installing IMF Tune?" +
    " Click Yes to Continue if the fix is already installed.",
                        "Setup - ZaldeRia IMF Tune", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                    if (res == DialogResult.No)
                        return CNST.RET_FAILED;
                }

                return CNST.RET_SUCCESS;
            }

            return CNST.RET_FAILED;
        }

        /// <summary>
        /// Uninstalling only requires the configuration tool to be closed; the Content Filter check
        /// is not made.
        /// </summary>
        public int UnInstReq()
        {
            if (!IsCfgRunning())
                return CNST.RET_SUCCESS;

            return CNST.RET_FAILED;
        }

        /// <summary>
        /// Installs the agent from sPath, then initialises the configuration in import mode. Only
        /// the agent install result decides the return value; the configuration step changes only
        /// which messages are shown.
        /// </summary>
        public int InstAgent(string sPath, bool bEx13SP1)
        {
            bool bInst = false;
            bool bSuccessErrMsg = false;
            Ex07 ex07 = new Ex07();
            CInitEx2007 clsInitLic = new CInitEx2007();
            CInitEx2007.AIRET aiRes = CInitEx2007.AIRET.FAILED;

            try
            {
                // install main agent and configuration:
                if (sPath == null || sPath.Length == 0)
                {
                    // A null or empty path falls back to the folder of the running assembly, with
                    // a trailing backslash added.
                    sPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
                }
                else
                {
                    // Trimming comes before the last-character check; for example " C:\Agents "
                    // becomes "C:\Agents\", while a path already ending in '/' or '\' is kept. A
                    // path of only spaces trims to empty, the index then throws, and the catch
                    // below reports an install failure.
                    sPath = sPath.Trim();

                    if (sPath[sPath.Length - 1] != '\\' &&
                        sPath[sPath.Length - 1] != '/')
                    {
                        sPath += "\\";
                    }
                }

                // make sure WOW6432 reg entry is created:
                if (IntPtr.Size == 8)
                {
                    // Wow 64
                    WOW6432Registry.InstallWOWReg();
                }

                bInst = ex07.InstallIMFTAgent(sPath);
                if (!bInst)
                {
                    // Marks that a detailed error box was already shown, so the generic one after
                    // the try block is not shown as well.
                    bSuccessErrMsg = true;
                    MessageBox.Show(
                        bEx13SP1 ?
        "ERROR: Failed on installing the IMF Tune Filtering Agent\r\n" +
        "\r\n" +
        "You are currently running Exchange 2013 SP1. This Exchange build is known to have " +
        "a problem that needs fixing for third party transport agents to be installed.\r\n" +
        "\r\n" +
        "The fix (KB2938053) is available from Microsoft here:\r\n" +
        "http://support.microsoft.com/kb/2938053\r\n" +
        "\r\n" +
        "Install this fix and re-run the IMF Tune installation. If on reinstalling you still get this error message " +
        "contact ZaldeRia Support on support@vendor.example\r\n"
        :
        "ERROR: Failed on installing the IMF Tune Filtering Agent\r\n" +
        "Please contact ZaldeRia Support on support@vendor.example\r\n",
                        "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // install initial license configuration:
                // try import:
                aiRes = clsInitLic.AutoInitEx2007(ex07, sPath, false);
                // This runs even when the agent install failed; SUCCESS_INIT, FAILED and any other
                // result each lead to a different message or to none.
                if (aiRes != CInitEx2007.AIRET.SUCCESS_INIT)
                {
                    if (aiRes == CInitEx2007.AIRET.FAILED)
                    {
                        MessageBox.Show(
"Problems were encountered on importing your current anti-spam configuration to IMF Tune. " +
"The configuration will be initialized with a default set of settings.",
                            "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        //assume AIRET.NOTINIT:
                        // no need to trace - silent.
                    }
                }
                else
                {
                    // external import:
                    MessageBox.Show(
"The current anti-spam configuration was successfully imported to IMF Tune.",
                        "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION in InstAgent()");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + ex.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + ex.Source);

                // An exception thrown after a successful agent install also turns the result into
                // a failure.
                bInst = false;
            }

            // make sure:
            if (!bInst && !bSuccessErrMsg)
            {
                MessageBox.Show(
                    "ERROR: Failed on installing the IMF Tune Filtering Agent\r\n" +
                    "Please contact ZaldeRia Support on support@vendor.example\r\n",
                    "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (!bInst)
                return CNST.RET_FAILED;

            return CNST.RET_SUCCESS;
        }

        /// <summary>
        /// The uninstall is always attempted; on a 64-bit process the WOW registry cleanup runs
        /// only when bFull is set, and it runs whether or not the uninstall succeeded. The return
        /// value reflects only the uninstall.
        /// </summary>
        public int UnInstAgent(bool bFull)
        {
            Ex07 ex07 = new Ex07();
            bool bUnInst = ex07.UnInstallIMFTAgent();

            if (IntPtr.Size == 8 && bFull) // on un-install cleanup as well (WOW) if bFull (end-user)
            {
                // Wow 64
                WOW6432Registry.UnInstallWOWReg();
            }

            if (!bUnInst)
                return CNST.RET_FAILED;

            return CNST.RET_SUCCESS;
        }

        /// <summary>
        /// bWasUpdate tells whether the priority actually changed: a failure shows an error, a
        /// change shows a restart warning, and a success with no change shows nothing.
        /// </summary>
        public int UpdatePriority()
        {
            Ex07 ex07 = new Ex07();
            bool bWasUpdate = false;
            bool bUpdate = ex07.UpdatePriority(out bWasUpdate);

            if (!bUpdate)
            {
                MessageBox.Show(
                    "ERROR: Failed on updating the IMF Tune Agent priority. Re-installing IMF Tune might fix this problem.\r\n" +
                    "Please contact ZaldeRia Support on support@vendor.example\r\n",
                    "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else 
                if (bWasUpdate) {

                // @WARN message:
                MessageBox.Show(
                    "IMF Tune Agent priority successfully changed. Make sure to restart the Microsoft Exchange Transport service for the changes to take effect.",
                    "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (!bUpdate)
                return CNST.RET_FAILED;

            return CNST.RET_SUCCESS;
        }

        /// <summary>
        /// Uses the same path normalisation as InstAgent, then passes bForce straight through to
        /// AutoInitEx2007. Unlike InstAgent, an exception here shows the import warning as well as
        /// logging it.
        /// </summary>
        public int AutoInit(string sPath, bool bForce)
        {
            bool bAIOp = false;
            Ex07 ex07 = new Ex07();
            CInitEx2007 clsInitLic = new CInitEx2007();
            CInitEx2007.AIRET aiRes = CInitEx2007.AIRET.FAILED;

            try
            {
                // install main agent and configuration:
                if (sPath == null || sPath.Length == 0)
                {
                    sPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
                }
                else
                {
                    sPath = sPath.Trim();

                    if (sPath[sPath.Length - 1] != '\\' &&
                        sPath[sPath.Length - 1] != '/')
                    {
                        sPath += "\\";
                    }
                }

                // install initial license configuration:
                // on inst (force == false): try import:
                // on reset (force == true): forced default init (no import):
                aiRes = clsInitLic.AutoInitEx2007(ex07, sPath, bForce);
                if (aiRes != CInitEx2007.AIRET.SUCCESS_INIT)
                {
                    if (aiRes == CInitEx2007.AIRET.FAILED)
                    {
                        MessageBox.Show(
"Problems were encountered on importing your current anti-spam configuration to IMF Tune. " +
"The configuration will be initialized with a default set of settings.",
                            "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        //assume AIRET.NOTINIT:
                        // no need to trace - silent.
                    }
                }
                else
                {
                    // external import:
                    MessageBox.Show(
"The current anti-spam configuration was successfully imported to IMF Tune.",
                        "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                // Reached for every AIRET value, so a FAILED result, which only shows a warning,
                // still returns RET_SUCCESS; only an exception gives RET_FAILED.
                bAIOp = true;
            }
            catch (Exception ex)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION in AutoInit()");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + ex.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + ex.Source);

                MessageBox.Show(
"Problems were encountered on importing your current anti-spam configuration to IMF Tune. " +
"The configuration will be initialized with a default set of settings.",
                    "Setup - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                bAIOp = false;
            }

            if (!bAIOp)
                return CNST.RET_FAILED;

            return CNST.RET_SUCCESS;
        }

        /// <summary>
        /// Maps each IMFTUNE_DIAG result to one error box that names the problem and the shell
        /// cmdlet or action to check; any value without a case shows nothing.
        /// </summary>
        public int Diagnose()
        {
            Ex07 ex07 = new Ex07();
            IMFTUNE_DIAG iRes = ex07.Diagnose();

            switch (iRes)
            {
                case IMFTUNE_DIAG.NOAGENTS: 
                    MessageBox.Show(
"Unable to read the Exchange transport agent configuration. This could be an access rights problem or the machine might " +
"be missing some required components. Check if you are able to run the MS Exchange Command Shell cmdlet:\r\n" +
"Get-TransportAgent\r\n" +
"\r\n" +
"If this succeeds try re-installing ZaldeRia IMF Tune.\r\n" +
"\r\n" +
"For further assistance contact Support on support@vendor.example",
                        "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case IMFTUNE_DIAG.NOIMF:
                    MessageBox.Show(
"Missing or disabled Content Filter Agent. IMF Tune will not process any emails.\r\n" +
"\r\n" +
"Please verify that the MS Exchange Content Filter Agent is installed and enabled.\r\n" +
"\r\n" +
"To check if the Content Filter Agent is installed use the MS Exchange Command Shell cmdlet:\r\n" +
"Get-TransportAgent\r\n" +
"\r\n" +
"For further assistance contact Support on support@vendor.example",
                        "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case IMFTUNE_DIAG.BROKENIMFT:
                    MessageBox.Show(
"Missing required IMF Tune components. Some of the IMF Tune components are not correctly installed. Please re-install IMF Tune.\r\n" +
"\r\n" +
"For further assistance contact Support on support@vendor.example",
                        "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case IMFTUNE_DIAG.IMFCFGREADERR:
                    MessageBox.Show(
"Unable to read the MS Exchange Content Filter Agent configuration. The agent might not be installed correctly or you might " +
"be missing some access rights. Check if you are able to run the MS Exchange Command Shell cmdlet:\r\n" +
"Get-ContentFilterConfig\r\n" +
"\r\n" +
"For further assistance contact Support on support@vendor.example",
                        "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case IMFTUNE_DIAG.IMF_OFF:
                    MessageBox.Show(
"The MS Exchange Content Filter is disabled. IMF Tune requires this to be enabled otherwise it won't process any emails. " +
"Enable this from the Exchange Management Console.\r\n" +
"\r\n" +
"For further assistance contact Support on support@vendor.example",
                        "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case IMFTUNE_DIAG.IMF_AGENTPRIO:
                    MessageBox.Show(
"Incorrect agent priority. IMF Tune will not process any emails. The MS Exchange Content Filter Agent is required to process " +
"emails before IMF Tune. Run the following command to solve this porblem:\r\n" +
"<IMF Tune dir.>\\InstAgents40.exe -priority\r\n" +
"\r\n" +
"For further assistance contact Support on support@vendor.example",
                        "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case IMFTUNE_DIAG.IMF_GWAYBLOCK:
                    MessageBox.Show(
"The MS Exchange Content Filter is configured to Quarantine, Delete and/or Reject emails. Emails blocked by these Content Filter " +
"actions won't be processed by IMF Tune. It is recommended to disable these and configure the same actions at the IMF Tune " +
"configuration.\r\n" +
"\r\n" +
"For further assistance contact Support on support@vendor.example",
                        "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case IMFTUNE_DIAG.DNSBL_ENABLED:
                    MessageBox.Show(
"DNS Block Lists are configured at the MS Exchange Connection Filter. Disable these and configure them at IMF Tune for blocked " +
"emails to be logged and available at the IMF Tune Quarantine.",
                        "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                case IMFTUNE_DIAG.DNSWL_ENABLED:
                    MessageBox.Show(
"DNS Allow Lists are configured at the MS Exchange Connection Filter. Disable these and configure them at IMF Tune for improved reporting.",
                        "Diagnostics - ZaldeRia IMF Tune", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                default: break;
            }

            // The return value is success whatever the diagnosis found, so callers learn the
            // outcome only from the message shown.
            return CNST.RET_SUCCESS;
        }
    }
}
