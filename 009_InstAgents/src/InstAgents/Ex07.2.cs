/*
 * Installs, removes, reorders and inspects Exchange transport agents through the Exchange
 * management PowerShell snap-in, and reads content filter, accepted domain, DNS and IP list
 * provider settings into a CExchangeProps object. Every command goes through RunCmdlet, which
 * opens a new runspace for each command string, turns any PowerShell error record into an
 * exception and closes the runspace again. GetAgent reads one agent's enabled flag, priority,
 * factory and assembly path, and the install, priority and diagnose paths build on it. Most public
 * methods catch and log exceptions and report failure as false, but ReadExContentFilterCfg
 * rethrows, and Diagnose turns that into its own result.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using ZaldeRia.Diagnostics;
using wdb64net45;


namespace InstAgents
{
    /// <summary>
    /// Holds no state besides the logger, so each public method can be called on its own and in any
    /// order; each one issues its own fresh PowerShell commands.
    /// </summary>
    class Ex07
    {
        /// <summary>
        /// Shared by every method for its begin and ready lines and for the message and source of
        /// caught exceptions.
        /// </summary>
        LogHelper m_log = new LogHelper(Program.ModuleFileName(), true, true);

        public Ex07()
        {

        }

        /// <summary>
        /// Builds a new configuration on every call, and RunCmdlet calls it once per command, so
        /// the Exchange snap-in is loaded again for each cmdlet that runs.
        /// </summary>
        RunspaceConfiguration GetExSpace()
        {
            PSSnapInException warning = null;
            RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();

            // The warning output is not examined after this call.
            rsConfig.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.E2010", out warning);
            m_log.LogMessage(LogType.WDEV_INF, "Exchange 2013!");

            return rsConfig;
        }

        // Wraps a value as a PowerShell single-quoted literal
        static String PsQuote(String sValue)
        {
            // Doubles the plain single quote and the four typographic single quotes, which
            // PowerShell also treats as quote characters inside a single-quoted string, so the
            // value cannot end the literal early; for example C:\a'b becomes 'C:\a''b', and null
            // becomes ''.
            String s = (sValue ?? "").Replace("'", "''").Replace("\u2018", "\u2018\u2018").Replace("\u2019", "\u2019\u2019").Replace("\u201A", "\u201A\u201A").Replace("\u201B", "\u201B\u201B");
            return "'" + s + "'";
        }

        /// <summary>
        /// The command string is run as a script in a runspace of its own, which makes each call
        /// independent but costly. Results come back only when PowerShell reported no errors;
        /// otherwise each error is logged and an exception is thrown, which the callers' catch
        /// blocks turn into a false result.
        /// </summary>
        ICollection<PSObject> RunCmdlet(String cmdlet)  // For Exch 2010 & 2013
        {
            Runspace myRunSpace = null;
            RunspaceInvoke myInvoker = null;
            ICollection<PSObject> results = null;
            bool bRunSpaceOpen = false;
            IList psErrors = null;


            try
            {
                m_log.LogMessage(LogType.WDEV_INF, "Begin RunCmdlet(" + cmdlet + ")");

                myRunSpace = RunspaceFactory.CreateRunspace(GetExSpace());
                myRunSpace.Open();
                // Set only after Open succeeds, so the finally block closes only a runspace that
                // really opened.
                bRunSpaceOpen = true;

                myInvoker = new RunspaceInvoke(myRunSpace);
                // Errors that PowerShell does not throw are collected in psErrors instead and are
                // checked just below.
                results = myInvoker.Invoke(cmdlet, null, out psErrors);


                if (psErrors != null && psErrors.Count > 0) // there were errors
                {
                    m_log.LogMessage(LogType.WDEV_ERR, "Cmdlet returned some errors...");
                    foreach (Object errOb in psErrors)
                    { m_log.LogMessage(LogType.WDEV_ERR, "Error: " + errOb.ToString()); }
                    // Treats any reported error as a failure of the whole command, even when some
                    // results were also returned.
                    throw new System.Exception("Cmdlet returned errors");
                }
            }


            finally
            {
                // The invoker is disposed before the runspace is closed, and this runs on both the
                // success path and the error path.
                if (null != myInvoker) myInvoker.Dispose();
                if (bRunSpaceOpen) myRunSpace.Close();

                m_log.LogMessage(LogType.WDEV_INF, "Ready RunCmdlet()");
            }

            // May be null or empty; callers check for both before they read the first element.
            return results;
        }


        /// <summary>
        /// Needs the Content Filter Agent to be present, removes any earlier copies of the two
        /// custom agents, then installs the route agent and the tune agent from IMFTAgent.dll in
        /// sPath. Returns false on any failure, and agents installed before the failing step stay
        /// installed.
        /// </summary>
        public bool InstallIMFTAgent(String sPath)
        {
            bool bRes = false;
            int prIMFTAgt, prIMFAgt;
            String sCmd;
            
            try
            {
                m_log.LogMessage(LogType.WDEV_INF, "Begin InstallIMFTAgent(" + sPath + ")");
                // An empty string passes this check, but the index into sPath below then throws,
                // and the catch turns that into a false result.
                if (null == sPath) throw new ArgumentNullException("Invalid Application Path");
                
                // Confirm CF Agent presence/Get Prio
                if (false == ExContentFilterInstalled(out prIMFAgt)) throw new System.Exception("MS Content Filter, Not Found");
                
                // Detect any previous installational presence
                if (IMFTAgentInstalled(out prIMFTAgt) || IMFTAgentRouteInstalled(out prIMFTAgt))
                { 
                    // Uninstall all agents
                    UnInstallIMFTAgent();
                    // Reads the filter's priority again after the removal, so the value used below
                    // reflects the agent list as it now stands.
                    ExContentFilterInstalled(out prIMFAgt);
                }

                // Install all new agents
                if (sPath[sPath.Length - 1] != '\\' && sPath[sPath.Length - 1] != '/') sCmd = sPath + "\\IMFTAgent.dll";
                else sCmd = sPath + "IMFTAgent.dll";

                // Places the tune agent directly after the content filter; with the filter at
                // priority 5 the tune agent is set to 6.
                prIMFTAgt = prIMFAgt + 1;
                // The route agent is installed and enabled first and gets no explicit priority
                // here. UpdatePriority later moves it above the tune agent if it is not already
                // there.
                RunCmdlet("install-transportagent -Name \"ZaldeRia IMF Tune Route\" -AssemblyPath " + PsQuote(sCmd) + " -TransportAgentFactory \"ZaldeRia.IMFTune.Agents.IMFTRouteFactory\"");
                RunCmdlet("enable-transportagent -Identity \"ZaldeRia IMF Tune Route\"");
                RunCmdlet("install-transportagent -Name \"ZaldeRia IMF Tune\" -AssemblyPath " + PsQuote(sCmd) + " -TransportAgentFactory \"ZaldeRia.IMFTune.Agents.IMFTAgentFactory\"");
                // The priority is set before the agent is enabled, so it never runs enabled at the
                // priority it was given on install.
                RunCmdlet("set-transportagent -Identity \"ZaldeRia IMF Tune\" -Priority " + prIMFTAgt.ToString());
                RunCmdlet("enable-transportagent -Identity \"ZaldeRia IMF Tune\"");

                bRes = true;
            }
            catch (Exception e)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION!!");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);

                bRes = false;
            }

            finally
            {
                m_log.LogMessage(LogType.WDEV_INF, "Ready InstallIMFTAgent()");
            }

            return bRes;
        }

        /// <summary>
        /// Removes the tune agent, when it is there, before the route agent. Because each call
        /// throws on error, a failure on the first leaves the second in place.
        /// </summary>
        public bool UnInstallIMFTAgent()
        {
            bool bRes = false;
            int iPrio;
            
            try
            {
                m_log.LogMessage(LogType.WDEV_INF, "Begin UnInstallIMFTAgent()");
                if (IMFTAgentInstalled(out iPrio)) RunCmdlet("uninstall-transportagent -Identity \"ZaldeRia IMF Tune\" -Confirm:$false");
                // Unlike the tune agent, the route agent is not looked up first, so this command
                // runs even when it is absent, and any error it reports makes the result false
                // after the tune agent has already been removed.
                RunCmdlet("uninstall-transportagent -Identity \"ZaldeRia IMF Tune Route\" -Confirm:$false");
                bRes = true;
            }
            catch (Exception e)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION!!");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);

                bRes = false;
            }

            finally
            {
                m_log.LogMessage(LogType.WDEV_INF, "Ready UnInstallIMFTAgent()");
            }

            return bRes;
        }


        /// <summary>
        /// Keeps the tune agent right after the content filter and the route agent above the tune
        /// agent. bChange reports whether any set-transportagent call succeeded, even when a later
        /// step fails and the result is false.
        /// </summary>
        public bool UpdatePriority(out bool bChange)
        {
            bool bRes = false;
            int prIMFTAgent = 0, prCFAgent = 0, prIMFRoute = 0;
            // Assigned before the try block so that the out parameter has a value on every path,
            // including the exception path.
            bChange = false;

            try
            {
                m_log.LogMessage(LogType.WDEV_INF, "Begin UpdatePriority()");

                // Confirm agents present
                if (!ExContentFilterInstalled(out prCFAgent)) throw new System.Exception("MS Content Filter, Not Found");
                if (!IMFTAgentInstalled(out prIMFTAgent)) throw new System.Exception("Missing Agent: ZaldeRia IMF Tune");

                // Set priorities
                // CF Agent stays where it is
                // IMFT Agent must be after CF Agent
                if (prIMFTAgent == (prCFAgent + 1))
                    m_log.LogMessage(LogType.WDEV_INF, "ZaldeRia IMF Tune priority is OK. No change needed");
                else
                {
                    // Chooses the new priority from where the tune agent sits now: with the filter
                    // at 5, a tune agent at 3 is given 5, and one at 8 is given 6.
                    prIMFTAgent = (prIMFTAgent < prCFAgent) ? prCFAgent : prCFAgent+1;
                    RunCmdlet("set-transportagent -Identity \"ZaldeRia IMF Tune\" -Priority " + prIMFTAgent.ToString());
                    bChange = true;
                }
                 
                // The route agent's priority is read only after the tune agent may have moved, so
                // the comparison below uses current numbers.
                if (!IMFTAgentRouteInstalled(out prIMFRoute)) throw new System.Exception("Missing Agent: ZaldeRia IMF Tune Route");

                // Strictly above is required; with the tune agent at 6, a route agent at 6 or 4 is
                // set to 6 and one at 7 is left alone.
                if (prIMFRoute > prIMFTAgent)
                    m_log.LogMessage(LogType.WDEV_INF, "ZaldeRia IMF Tune Route priority is OK. No change needed");
                else
                {
                    prIMFRoute = prIMFTAgent;
                    RunCmdlet("set-transportagent -Identity \"ZaldeRia IMF Tune Route\" -Priority " + prIMFRoute.ToString());
                    bChange = true;
                }
                
                bRes = true;
            }
            catch (Exception e)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION!!");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);

                bRes = false;
            }

            finally
            {
                m_log.LogMessage(LogType.WDEV_INF, "Ready UpdatePriority(" + bChange.ToString() + ")");
            }

            return bRes;
        }


        /// <summary>
        /// Looks up one agent by identity and fills the out values from the first object returned.
        /// The outs keep false, 0 or null when the agent is absent, when the command fails, or when
        /// a property is missing or has a different type. True means only that an object was found,
        /// not that every field was read.
        /// </summary>
        public bool GetAgent(String sIdentity, out bool bEnabled, out int iPrio, out String sFactory, out String sPath)
        {
            bool bRes = false;
            ICollection<PSObject> results;
            PSPropertyInfo pSPI;
            bEnabled = false;
            iPrio = 0;
            sFactory = null;
            sPath = null;

            try
            {
                m_log.LogMessage(LogType.WDEV_INF, "Begin GetAgent()");
                // The identity is quoted so that names with spaces or quotes reach the cmdlet as a
                // single argument.
                results = RunCmdlet("get-transportagent -Identity " + PsQuote(sIdentity));
                // The return sits inside the try, so the finally block still logs the ready line
                // with a false result.
                if (results == null || results.Count <= 0) return bRes = false;  // Agent not Present

                IEnumerator<PSObject> pEnum = results.GetEnumerator();
                pEnum.Reset();
                // Only the first returned object is used; any further matches for the identity are
                // ignored.
                pEnum.MoveNext();
                PSObject pRes = pEnum.Current;  // Agent is present
                if (pRes == null) return bRes = false;
                
                pSPI = pRes.Properties["Enabled"];
                // Each value is taken only when its runtime type matches exactly, so a value of
                // any other type leaves the default in place instead of making the cast throw.
                if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.Boolean))
                    bEnabled = (bool)pSPI.Value;

                pSPI = pRes.Properties["Priority"];
                if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.Int32))
                    iPrio = (int)pSPI.Value;

                pSPI = pRes.Properties["TransportAgentFactory"];
                if (pSPI != null && pSPI.Value != null) sFactory = pSPI.Value.ToString();

                pSPI = pRes.Properties["AssemblyPath"];
                if (pSPI != null && pSPI.Value != null) sPath = pSPI.Value.ToString();

                m_log.LogMessage(LogType.WDEV_INF, "Enabled = " + bEnabled.ToString());
                m_log.LogMessage(LogType.WDEV_INF, "Priority = " + iPrio.ToString());
                m_log.LogMessage(LogType.WDEV_INF, "Factory = " + sFactory);
                m_log.LogMessage(LogType.WDEV_INF, "Path = " + sPath);

                bRes = true;
            }
            catch (Exception e)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION!!");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);
            }

            finally
            {
                m_log.LogMessage(LogType.WDEV_INF, "Ready GetAgent(" + iPrio.ToString() + ") = " + bRes.ToString());
            }

            return bRes;
        }

        /// <summary>
        /// These three wrappers pass fixed agent identities to GetAgent and discard every out value
        /// except the priority; their result is GetAgent's, so a failed lookup also reads as "not
        /// installed".
        /// </summary>
        public bool IMFTAgentInstalled(out int iPrio)
        {
            bool bEnabled;
            String sFactory, sPath;

            return GetAgent("ZaldeRia IMF Tune", out bEnabled, out iPrio, out sFactory, out sPath);
        }

        public bool IMFTAgentRouteInstalled(out int iPrio)
        {
            bool bEnabled;
            String sFactory, sPath;

            return GetAgent("ZaldeRia IMF Tune Route", out bEnabled, out iPrio, out sFactory, out sPath);
        }

        public bool ExContentFilterInstalled(out int iPrio)
        {
            bool bEnabled;
            String sFactory, sPath;

            return GetAgent("Content Filter Agent", out bEnabled, out iPrio, out sFactory, out sPath);
        }


        /// <summary>
        /// Fills exchProps from the Content Filter Agent and from Get-ContentFilterConfig. It
        /// returns early without error when the agent or the config object is absent, and fields it
        /// did not reach keep their previous values. Unlike the other readers it rethrows
        /// exceptions, which Diagnose needs.
        /// </summary>
        public void ReadExContentFilterCfg(CExchangeProps exchProps)
        {
            bool bEnabled = false;
            int iPrio = 0;
            String sFactory, sPath;

            ICollection<PSObject> results = null;
            PSPropertyInfo pSPI = null;


            try
            {
                m_log.LogMessage(LogType.WDEV_INF, "Begin ReadExContentFilterCfg()");

                // Read Agent data
                if (false == GetAgent("Content Filter Agent", out bEnabled, out iPrio, out sFactory, out sPath)) return;
                // Set only after GetAgent succeeds, so a missing agent leaves bAgentInst and
                // bAgentOn as the caller had them.
                exchProps.bAgentInst = true;
                exchProps.bAgentOn = bEnabled;

                // Read Config data
                results = RunCmdlet("Get-ContentFilterConfig");
                // Returns with only the two agent flags filled in when the config command gives
                // nothing back.
                if (results == null || results.Count <= 0) return;

                m_log.LogMessage(LogType.WDEV_INF, results.Count.ToString() + " result(s) returned");
                IEnumerator<PSObject> pEnum = results.GetEnumerator();
                pEnum.Reset();
                pEnum.MoveNext();
                PSObject pRes = pEnum.Current;
                if (pRes == null)
                {
                    m_log.LogMessage(LogType.WDEV_INF, "Enumerator returned no results");
                    return;
                }

                // The same exact-type checks as in GetAgent apply: each flag, threshold or string
                // is copied only when present and of the expected type.
                pSPI = pRes.Properties["Enabled"];
                if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.Boolean))
                    exchProps.bIMFOn = (bool)pSPI.Value;

                pSPI = pRes.Properties["SCLQuarantineEnabled"];
                if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.Boolean))
                    exchProps.bQuarOn = (bool)pSPI.Value;

                pSPI = pRes.Properties["SCLRejectEnabled"];
                if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.Boolean))
                    exchProps.bRejOn = (bool)pSPI.Value;

                pSPI = pRes.Properties["SCLDeleteEnabled"];
                if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.Boolean))
                    exchProps.bDelOn = (bool)pSPI.Value;

                pSPI = pRes.Properties["SCLQuarantineThreshold"];
                if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.Int32))
                    exchProps.iQuarLevel = (int)pSPI.Value;

                pSPI = pRes.Properties["SCLRejectThreshold"];
                if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.Int32))
                    exchProps.iRejLevel = (int)pSPI.Value;

                pSPI = pRes.Properties["SCLDeleteThreshold"];
                if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.Int32))
                    exchProps.iDelLevel = (int)pSPI.Value;

                pSPI = pRes.Properties["QuarantineMailbox"];
                if (pSPI != null && pSPI.Value != null)
                    exchProps.sQBox = pSPI.Value.ToString();

                pSPI = pRes.Properties["RejectionResponse"];
                if (pSPI != null && pSPI.Value != null)
                    exchProps.sRejectTxt = pSPI.Value.ToString();
            }

            catch (Exception e)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION!!");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);

                // The exception is logged here and still reaches the caller; Diagnose maps it to
                // IMFCFGREADERR.
                throw;
            }

            finally
            {
                m_log.LogMessage(LogType.WDEV_INF, "Ready ReadExContentFilterCfg()");
            }
        }


        /// <summary>
        /// Appends each accepted domain to exchProps.DomList with an @ prefix. It does not clear
        /// the list first, so calling it twice adds every domain twice. A null result counts as
        /// success with no domains.
        /// </summary>
        public bool ReadLocalDomains(CExchangeProps exchProps)
        {
            bool bRes = false;
            
            ICollection<PSObject> results = null;
            PSPropertyInfo pSPI = null;
            String sDomain = null;

            try
            {
                m_log.LogMessage(LogType.WDEV_INF, "Begin ReadLocalDomains()");

                results = RunCmdlet("get-accepteddomain");
                if (results == null) return bRes = true;  // No Local Domains
                
                if (results.Count > 0)
                {
                    foreach (PSObject pRes in results)
                    {
                        if (pRes != null)
                        {
                            pSPI = pRes.Properties["DomainName"];
                            if (pSPI != null && pSPI.Value != null)
                            {
                                // Trims the name and skips it when nothing is left; example.com
                                // becomes @example.com, and a name that already starts with @ is
                                // kept as it is.
                                sDomain = pSPI.Value.ToString().Trim();
                                if (sDomain.Length > 0)
                                {
                                    if (sDomain[0] != '@') sDomain = "@" + sDomain;
                                    exchProps.DomList.Add(sDomain);
                                }
                            }
                        }
                    }
                }

                bRes = true;
            }
            catch (Exception e)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION!!");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);
            }

            finally
            {
                m_log.LogMessage(LogType.WDEV_INF, "Ready ReadLocalDomains() = " + bRes.ToString());
            }

            return bRes;
        }
        
        
        /// <summary>
        /// Reads the external DNS adapter settings of the transport service named after the local
        /// host. The result is false when no service object comes back or the command fails, and
        /// fields that were not read keep their previous values.
        /// </summary>
        public bool ReadDNSConfig(CExchangeProps exchProps)
        {
            bool bRes = false;
            
            ICollection<PSObject> results = null;
            PSPropertyInfo pSPI = null;

            try
            {
                m_log.LogMessage(LogType.WDEV_INF, "Begin ReadDNSConfig()");

                // The host name is added to the command as it stands, without PsQuote.
                results = RunCmdlet("Get-TransportService -Identity " + Dns.GetHostName());
                if (results == null || results.Count <= 0) return bRes = false;  // No Transport Service
                
                IEnumerator<PSObject> pEnum = results.GetEnumerator();
                pEnum.Reset();
                pEnum.MoveNext();
                PSObject pRes = pEnum.Current;  // Transport Service
                if (pRes == null) return bRes = false;  // No Transport Service
                
                pSPI = pRes.Properties["ExternalDNSAdapterEnabled"];
                if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.Boolean))
                    exchProps.bAdaptorDns = (bool)pSPI.Value;

                pSPI = pRes.Properties["ExternalDNSAdapterGuid"];
                // The Guid's string form carries no braces, so they are added here to give the {…}
                // form.
                if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.Guid))
                    exchProps.sAdaptorGUID = '{' + pSPI.Value.ToString() + '}';

                pSPI = pRes.Properties["ExternalDNSServers"];
                if (pSPI != null && pSPI.Value != null && pSPI.Value is ICollection<IPAddress>)
                    exchProps.dnsIPs = (ICollection<IPAddress>)pSPI.Value;

                bRes = true;
            }
            catch (Exception e)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION!!");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);
            }

            finally
            {
                m_log.LogMessage(LogType.WDEV_INF, "Ready ReadDNSConfig() = " + bRes.ToString());
            }

            return bRes;
        }


        /// <summary>
        /// bBlock selects the block-list or the allow-list cmdlets. The global Enabled flag is read
        /// first and combined with each provider's own flag. Providers are appended to
        /// exchProps.dnsProv, so Diagnose's two calls leave both kinds in one list, told apart by
        /// scl.
        /// </summary>
        public bool ReadDNSListConfig(CExchangeProps exchProps, bool bBlock)
        {
            bool bRes = false;

            ICollection<PSObject> results = null;
            PSPropertyInfo pSPI = null;
            bool bCFEnabled = false;

            try
            {
                m_log.LogMessage(LogType.WDEV_INF, "Begin ReadDNSListConfig()");

                // Get Overall Config State
                results = RunCmdlet(bBlock ? "Get-IPBlockListProvidersConfig" : "Get-IPAllowListProvidersConfig");
                // Without the overall config the providers are not read at all, and the result is
                // false.
                if (results == null || results.Count <= 0) return bRes = false; // No Connection Filtering Config

                IEnumerator<PSObject> pEnum = results.GetEnumerator();
                pEnum.Reset();
                pEnum.MoveNext();
                PSObject pRes = pEnum.Current;  // Connection Filtering Config
                if (pRes == null) return bRes = false;  // No Connection Filtering Config

                pSPI = pRes.Properties["Enabled"];
                if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.Boolean))
                    bCFEnabled = (bool)pSPI.Value;


                // Get List Providers Config State
                results = RunCmdlet(bBlock ? "Get-IPBlockListProvider" : "Get-IPAllowListProvider");
                // A config with no providers is still a success.
                if (results == null || results.Count <= 0) return bRes = true; // No Connection Filtering Config

                foreach (PSObject pObj in results)
                {
                    if (pObj != null)
                    {
                        CDNSProvider lProvider = new CDNSProvider();
                        lProvider.scl = (bBlock) ? WDBSCL.WDBVAL_SCL_BLACK : WDBSCL.WDBVAL_SCL_WHITE;

                        pSPI = pObj.Properties["Enabled"];
                        if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.Boolean))
                            lProvider.bEnabled = (bool)pSPI.Value & bCFEnabled;

                        pSPI = pObj.Properties["AnyMatch"];
                        if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.Boolean))
                            lProvider.bAnyMatch = (bool)pSPI.Value;

                        pSPI = pObj.Properties["Name"];
                        if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.String))
                            lProvider.sProviderName = (string)pSPI.Value;

                        pSPI = pObj.Properties["LookupDomain"];
                        if (pSPI != null && pSPI.Value != null)
                        {
                            lProvider.sProviderZone = pSPI.Value.ToString();
                            // The lookup zone becomes the display name when no string Name was
                            // read.
                            if (lProvider.sProviderName == null) lProvider.sProviderName = lProvider.sProviderZone;
                        }
                        
                        pSPI = pObj.Properties["Priority"];
                        if (pSPI != null && pSPI.Value != null && pSPI.Value.GetType() == typeof(System.Int32))
                            lProvider.iPriority = (int)pSPI.Value;

                        pSPI = pObj.Properties["IPAddressesMatch"];
                        if (pSPI != null && pSPI.Value != null && pSPI.Value is ICollection<IPAddress>)
                            lProvider.pCodes = (ICollection<IPAddress>)pSPI.Value;


                        // Providers lacking a zone are dropped. A provider that is not AnyMatch
                        // but has no IP codes is switched to AnyMatch, so it matches on any listed
                        // answer instead of never.
                        if (lProvider.sProviderZone != null && lProvider.sProviderName != null)
                        {
                            // Sanity Check
                            if (!lProvider.bAnyMatch)
                                if (lProvider.pCodes == null || lProvider.pCodes.Count <= 0) lProvider.bAnyMatch = true;

                            exchProps.dnsProv.Add(lProvider);
                        }
                    }
                }

                bRes = true;
            }
            catch (Exception e)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION!!");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);
            }

            finally
            {
                m_log.LogMessage(LogType.WDEV_INF, "Ready ReadDNSListConfig() = " + bRes.ToString());
            }

            return bRes;
        }


        /// <summary>
        /// Both ref values are reset to empty strings on entry, so whatever the caller passed in is
        /// discarded, and they stay empty when a path property is missing or the lookup fails.
        /// </summary>
        public bool ReadPickupPath(ref String sPickup, ref String sReplay)
        {
            bool bRes = false;

            ICollection<PSObject> results = null;
            PSPropertyInfo pSPI = null;
            sPickup = "";
            sReplay = "";

            try
            {
                m_log.LogMessage(LogType.WDEV_INF, "Begin ReadPickupPath()");

                results = RunCmdlet("Get-TransportService -Identity " + Dns.GetHostName());
                if (results == null || results.Count <= 0) return bRes = false;  // No Transport Service
                
                IEnumerator<PSObject> pEnum = results.GetEnumerator();
                pEnum.Reset();
                pEnum.MoveNext();
                PSObject pRes = pEnum.Current;  // Transport Service
                if (pRes == null) return bRes = false;  // No Transport Service
                
                pSPI = pRes.Properties["PickupDirectoryPath"];
                if (pSPI != null && pSPI.Value != null) sPickup = pSPI.Value.ToString();

                pSPI = pRes.Properties["ReplayDirectoryPath"];
                if (pSPI != null && pSPI.Value != null) sReplay = pSPI.Value.ToString();

                bRes = true;
            }

            catch (Exception e)
            {
                m_log.LogMessage(LogType.WDEV_ERR, "EXCEPTION!!");
                m_log.LogMessage(LogType.WDEV_ERR, "  Message:  " + e.Message);
                m_log.LogMessage(LogType.WDEV_ERR, "  Source:   " + e.Source);
            }

            finally
            {
                m_log.LogMessage(LogType.WDEV_INF, "Ready ReadPickupPath('" + sPickup + "','" + sReplay + "') = " + bRes.ToString());
            }

            return bRes;
        }


        /// <summary>
        /// Returns true as soon as one enabled provider of the requested kind is found, and false
        /// for an empty list.
        /// </summary>
        public bool DNSxLEnabled (CExchangeProps exchProps, bool bBlock)
        {
	        bool bRes = false;
 			
	        foreach (CDNSProvider p in exchProps.dnsProv)
	        {
		        // bBlock true accepts only providers whose scl is WDBVAL_SCL_BLACK; false accepts
		        // every other scl. For example, with bBlock false and scl WDBVAL_SCL_WHITE the
		        // first clause holds because bBlock is false, and the second holds because the scl
		        // is not black.
		        if ((bBlock == false || p.scl == WDBSCL.WDBVAL_SCL_BLACK) && (bBlock || p.scl != WDBSCL.WDBVAL_SCL_BLACK) && p.bEnabled)
		        {
			        bRes = true;
			        break;
		        }
	        }

	        return bRes;
        }

        /// <summary>
        /// Checks run in a fixed order and the first problem found is returned, so an earlier
        /// diagnosis hides any later one. Every GetAgent call and every config read runs its own
        /// runspace. The Connection Filtering Agent takes no part in the missing-agent checks and
        /// only decides whether the DNS lists are examined.
        /// </summary>
        public IMFTUNE_DIAG Diagnose ()
        {	
            CExchangeProps pExchSettin = new CExchangeProps();

            bool bFoundCFAgent, bFoundDNSAgent, bFoundIMFAgent, bFoundRouteAgent;
            bool bOnCFAgent, bOnDNSAgent, bOnIMFAgent, bOnRouteAgent;
            int iPrioCFAgent, iPrioDNSAgent, iPrioIMFAgent, iPrioRouteAgent;
            String sFacCFAgent, sPathCFAgent, sFacDNSAgent, sPathDNSAgent, sFacIMFAgent, sPathIMFAgent, sFacRouteAgent, sPathRouteAgent;

            // Read Transport Agents
            bFoundCFAgent = GetAgent("Content Filter Agent", out bOnCFAgent, out iPrioCFAgent, out sFacCFAgent, out sPathCFAgent);
            bFoundDNSAgent = GetAgent("Connection Filtering Agent", out bOnDNSAgent, out iPrioDNSAgent, out sFacDNSAgent, out sPathDNSAgent);
            bFoundIMFAgent = GetAgent("ZaldeRia IMF Tune", out bOnIMFAgent, out iPrioIMFAgent, out sFacIMFAgent, out sPathIMFAgent);
            bFoundRouteAgent = GetAgent("ZaldeRia IMF Tune Route", out bOnRouteAgent, out iPrioRouteAgent, out sFacRouteAgent, out sPathRouteAgent);

            //  Check for missing agents
            if (!bFoundCFAgent && !bFoundIMFAgent && !bFoundRouteAgent) return IMFTUNE_DIAG.NOAGENTS;
            // Reached only when at least one of the three agents exists; a missing or disabled
            // content filter is reported before any fault in the custom agents.
            if (!bFoundCFAgent || !bOnCFAgent) return IMFTUNE_DIAG.NOIMF;

            // Both custom agents must exist and be enabled, their factories must match these names
            // ignoring case, and both must load from the same assembly path ignoring case.
            if
            (
                false == bFoundIMFAgent || false == bFoundRouteAgent
                || false == bOnIMFAgent || false == bOnRouteAgent
                || String.Compare(sFacIMFAgent, "ZaldeRia.IMFTune.Agents.IMFTAgentFactory", true) != 0
                || String.Compare(sFacRouteAgent, "ZaldeRia.IMFTune.Agents.IMFTRouteFactory", true) != 0
                || String.Compare(sPathIMFAgent, sPathRouteAgent, true) != 0
            ) return IMFTUNE_DIAG.BROKENIMFT;

            // Gather Exchange Config
            try
            {
                // Calls GetAgent for the content filter again internally before reading its
                // config; any exception from that read is returned as IMFCFGREADERR.
                ReadExContentFilterCfg(pExchSettin);
                pExchSettin.Trace(m_log);
            }
            catch (Exception)
            {
                return IMFTUNE_DIAG.IMFCFGREADERR;
            }

            // Evaluate IMFT Config
            if (false == pExchSettin.bIMFOn) return IMFTUNE_DIAG.IMF_OFF;
            // Equal priorities also count as misordered: with the filter at 5 and the tune agent
            // at 5, this returns IMF_AGENTPRIO.
            if (iPrioCFAgent >= iPrioIMFAgent) return IMFTUNE_DIAG.IMF_AGENTPRIO;
            // Any of quarantine, delete or reject turned on gives the same result, whatever their
            // thresholds.
            if (pExchSettin.bQuarOn || pExchSettin.bDelOn || pExchSettin.bRejOn) return IMFTUNE_DIAG.IMF_GWAYBLOCK;

            // Do We Have DNS Listing???
            if (bFoundDNSAgent && bOnDNSAgent)
            {
                try
                {
                    // The block list is read before the allow list, and both are appended to the
                    // same provider list. Failures inside ReadDNSListConfig are already caught
                    // there, so a failed read leaves fewer providers instead of stopping the
                    // diagnosis.
                    ReadDNSListConfig(pExchSettin, true);
                    ReadDNSListConfig(pExchSettin, false);
                    pExchSettin.Trace(m_log);
                }
                catch { }

                // A enabled block-list provider is reported before any enabled allow-list
                // provider.
                if (DNSxLEnabled(pExchSettin, true)) return IMFTUNE_DIAG.DNSBL_ENABLED;
                if (DNSxLEnabled(pExchSettin, false)) return IMFTUNE_DIAG.DNSWL_ENABLED;
            }

            // Also the result when the Connection Filtering Agent is absent or disabled, because
            // the DNS list checks are then skipped.
            return IMFTUNE_DIAG.OK;
	    }

    }
}
