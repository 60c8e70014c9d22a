// Stand-in for the Exchange Management Shell: runs the cmdlets that 009 Ex07 sends against a small
// state file of its own (transport agents; content filter, accepted domains, transport service,
// IP block/allow list providers). Changes are written back at once, so the next read sees them.
// The file is $EXSHELL_STATE, else exshell.state beside this assembly. Cmdlets and parameters
// that the installer does not send are answered with an error, as the shell would.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace System.Management.Automation
{
    /// <summary>
    /// Parses one command line into words, looks the first word up in the Cmdlets table (and only
    /// while the Exchange snap-in is loaded), binds each named parameter as -Name value,
    /// -Name:value or a bare -Confirm, and checks the mandatory ones. It then loads the whole state
    /// file afresh, runs the cmdlet on it, and writes the file back only when Execute reports a
    /// change, so no state is held between calls. Transport agents are renumbered 1..n by Priority
    /// on every call. Shell errors, bad state lines and I/O failures come back as messages in the
    /// caller's list, not as exceptions.
    /// </summary>
    internal static class ExShell
    {
        public const string ExchangeSnapIn = "Microsoft.Exchange.Management.PowerShell.E2010";

        // cmdlet -> its parameters (a leading '*' marks a mandatory one)
        private static readonly Dictionary<string, string[]> Cmdlets = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Get-TransportAgent", new[] { "Identity" } },
            { "Install-TransportAgent", new[] { "*Name", "*AssemblyPath", "*TransportAgentFactory" } },
            { "Enable-TransportAgent", new[] { "*Identity" } },
            { "Set-TransportAgent", new[] { "*Identity", "Priority" } },
            { "Uninstall-TransportAgent", new[] { "*Identity", "Confirm" } },
            { "Get-ContentFilterConfig", new string[0] },
            { "Get-AcceptedDomain", new string[0] },
            { "Get-TransportService", new[] { "Identity" } },
            { "Get-IPBlockListProvidersConfig", new string[0] },
            { "Get-IPAllowListProvidersConfig", new string[0] },
            { "Get-IPBlockListProvider", new string[0] },
            { "Get-IPAllowListProvider", new string[0] },
        };

        private class State
        {
            public List<string> Header = new List<string>();
            // (object kind, its properties in file order)
            public List<KeyValuePair<string, Dictionary<string, string>>> Objects = new List<KeyValuePair<string, Dictionary<string, string>>>();

            public List<Dictionary<string, string>> Of(string kind)
            {
                return Objects.Where(o => string.Equals(o.Key, kind, StringComparison.OrdinalIgnoreCase)).Select(o => o.Value).ToList();
            }
        }

        public static string StatePath
        {
            get
            {
                string s = Environment.GetEnvironmentVariable("EXSHELL_STATE");
                if (!string.IsNullOrEmpty(s))
                    return s;
                return Path.Combine(Path.GetDirectoryName(typeof(ExShell).Assembly.Location), "exshell.state");
            }
        }

        public static Collection<PSObject> Run(string command, List<string> snapIns, List<object> errors)
        {
            Collection<PSObject> results = new Collection<PSObject>();
            try
            {
                // Unlike PowerShell, this splitting knows no pipelines, variables, escapes or
                // statement separators, so text such as | or $x is an ordinary word.
                List<string> toks = Tokenize(command);
                if (toks.Count == 0)
                    return results;
                string name = toks[0];
                string[] known;
                if (!Cmdlets.TryGetValue(name, out known) || !snapIns.Contains(ExchangeSnapIn))
                    throw new ShellError("The term '" + name + "' is not recognized as the name of a cmdlet, function, script file, or operable program.");

                Dictionary<string, string> args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 1; i < toks.Count; i++)
                {
                    string t = toks[i];
                    // Every argument must be named here, while PowerShell would also bind a value
                    // given by position, such as an identity without -Identity.
                    if (t.Length < 2 || t[0] != '-')
                        throw new ShellError("A positional parameter cannot be found that accepts argument '" + t + "'.");
                    string p = t.Substring(1), v = null;
                    int colon = p.IndexOf(':');
                    if (colon >= 0) { v = p.Substring(colon + 1); p = p.Substring(0, colon); }
                    // PowerShell also accepts any unambiguous prefix of a parameter name, but this
                    // stub matches only the full name.
                    if (!known.Any(k => string.Equals(k.TrimStart('*'), p, StringComparison.OrdinalIgnoreCase)))
                        throw new ShellError("A parameter cannot be found that matches parameter name '" + p + "'.");
                    if (v == null && !string.Equals(p, "Confirm", StringComparison.OrdinalIgnoreCase))
                    {
                        if (i + 1 >= toks.Count)
                            throw new ShellError("Missing an argument for parameter '" + p + "'.");
                        v = toks[++i];
                    }
                    args[p] = v ?? "$true";
                }
                string[] missing = known.Where(k => k[0] == '*' && !args.ContainsKey(k.Substring(1))).Select(k => k.Substring(1)).ToArray();
                if (missing.Length > 0)
                    throw new ShellError("Cannot process command because of one or more missing mandatory parameters: " + string.Join(" ", missing) + ".");

                State st = Load();
                if (Execute(st, name.ToLowerInvariant(), args, results))
                    Save(st);
            }
            catch (ShellError e)
            {
                errors.Add(e.Message);
            }
            catch (Exception e) when (e is FormatException || e is IOException)
            {
                errors.Add("Exchange shell stand-in: " + e.Message);
            }
            return results;
        }

        // Runs one cmdlet; returns true when the state changed.
        private static bool Execute(State st, string cmd, Dictionary<string, string> args, Collection<PSObject> results)
        {
            List<Dictionary<string, string>> agents = st.Of("TransportAgent").OrderBy(a => Int(a, "Priority")).ToList();
            for (int i = 0; i < agents.Count; i++)
                agents[i]["Priority"] = (i + 1).ToString();
            string id;
            args.TryGetValue(cmd == "install-transportagent" ? "Name" : "Identity", out id);
            Dictionary<string, string> agent = id == null ? null : agents.Find(a => Same(a, id));

            switch (cmd)
            {
                case "install-transportagent":
                    if (agent != null)
                        throw new ShellError("Transport agent \"" + id + "\" already exists.");
                    agent = new Dictionary<string, string>
                    {
                        { "Identity", id }, { "Enabled", "False" }, { "Priority", (agents.Count + 1).ToString() },
                        { "TransportAgentFactory", args["TransportAgentFactory"] }, { "AssemblyPath", args["AssemblyPath"] },
                    };
                    st.Objects.Add(new KeyValuePair<string, Dictionary<string, string>>("TransportAgent", agent));
                    results.Add(ToPS(agent));
                    return true;

                case "enable-transportagent":
                case "set-transportagent":
                case "uninstall-transportagent":
                    if (agent == null)
                        throw new ShellError("Transport agent \"" + id + "\" couldn't be found.");
                    int prio = agents.IndexOf(agent) + 1;
                    agents.Remove(agent);
                    if (cmd == "uninstall-transportagent")
                    {
                        st.Objects.RemoveAll(o => ReferenceEquals(o.Value, agent));
                    }
                    else
                    {
                        if (args.ContainsKey("Priority") && !int.TryParse(args["Priority"], out prio))
                            throw new ShellError("Cannot bind parameter 'Priority'. Cannot convert value \"" + args["Priority"] + "\" to type \"System.Int32\".");
                        if (prio < 1 || prio > agents.Count + 1)
                            throw new ShellError("The priority must be between 1 and " + (agents.Count + 1) + ".");
                        agents.Insert(prio - 1, agent);
                        if (cmd == "enable-transportagent")
                            agent["Enabled"] = "True";
                    }
                    for (int i = 0; i < agents.Count; i++)
                        agents[i]["Priority"] = (i + 1).ToString();
                    return true;

                default:
                    // the readers: Get-<kind> returns the objects of that kind
                    string kind = cmd.Substring(4);
                    List<Dictionary<string, string>> objs = kind == "transportagent" ? agents : st.Of(kind);
                    if (kind == "transportservice")
                        foreach (Dictionary<string, string> o in objs)
                            if (!o.ContainsKey("Identity"))
                                o["Identity"] = Dns.GetHostName();
                    if (id != null)
                        objs = objs.Where(o => Same(o, id)).ToList();
                    if (objs.Count == 0 && (id != null || kind.EndsWith("config")))
                        throw new ShellError("The operation couldn't be performed because object '" + (id ?? kind) + "' couldn't be found.");
                    foreach (Dictionary<string, string> o in objs)
                        results.Add(ToPS(o));
                    return false;
            }
        }

        private static bool Same(Dictionary<string, string> o, string id)
        {
            string v;
            return (o.TryGetValue("Identity", out v) || o.TryGetValue("Name", out v)) && string.Equals(v, id, StringComparison.OrdinalIgnoreCase);
        }

        private static int Int(Dictionary<string, string> o, string key)
        {
            string v;
            return o.TryGetValue(key, out v) ? int.Parse(v) : int.MaxValue;
        }

        // The property types that the Exchange objects carry.
        private static PSObject ToPS(Dictionary<string, string> o)
        {
            return new PSObject(o.Select(kv => new KeyValuePair<string, object>(kv.Key, Typed(kv.Key, kv.Value))));
        }

        private static object Typed(string key, string v)
        {
            if (key.EndsWith("Enabled") || key == "AnyMatch")
                return bool.Parse(v);
            if (key == "Priority" || key.EndsWith("Threshold"))
                return int.Parse(v);
            if (key.EndsWith("Guid"))
                return Guid.Parse(v);
            if (key == "ExternalDNSServers" || key == "IPAddressesMatch")
                return v.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).Select(IPAddress.Parse).ToList();
            return v;
        }

        // Words, 'single-quoted' (a doubled quote stands for one; the typographic single quotes
        // count as quotes too) and "double-quoted" strings.
        private static List<string> Tokenize(string s)
        {
            const string singles = "'\u2018\u2019\u201A\u201B";
            List<string> toks = new List<string>();
            int i = 0;
            while (i < s.Length)
            {
                if (char.IsWhiteSpace(s[i])) { i++; continue; }
                StringBuilder sb = new StringBuilder();
                if (singles.IndexOf(s[i]) >= 0 || s[i] == '"')
                {
                    bool single = s[i] != '"';
                    i++;
                    while (true)
                    {
                        if (i >= s.Length)
                            throw new ShellError("The string is missing the terminator: " + (single ? "'" : "\"") + ".");
                        bool quote = single ? singles.IndexOf(s[i]) >= 0 : s[i] == '"';
                        if (quote && i + 1 < s.Length && s[i + 1] == s[i]) { sb.Append(s[i]); i += 2; continue; }
                        if (quote) { i++; break; }
                        sb.Append(s[i++]);
                    }
                }
                else
                {
                    while (i < s.Length && !char.IsWhiteSpace(s[i]))
                        sb.Append(s[i++]);
                }
                toks.Add(sb.ToString());
            }
            return toks;
        }

        // The state file: "# comment" lines at the top, then "[Kind]" sections of "Key=Value"
        // lines, one section per object.
        private static State Load()
        {
            State st = new State();
            string path = StatePath;
            if (!File.Exists(path))
                return st;
            Dictionary<string, string> cur = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == '#')
                {
                    if (line.Length > 0 && st.Objects.Count == 0)
                        st.Header.Add(raw);
                    continue;
                }
                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    cur = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    st.Objects.Add(new KeyValuePair<string, Dictionary<string, string>>(line.Substring(1, line.Length - 2).Trim(), cur));
                    continue;
                }
                int eq = line.IndexOf('=');
                if (cur == null || eq <= 0)
                    throw new FormatException("bad line in " + path + ": " + raw);
                cur[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return st;
        }

        private static void Save(State st)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string h in st.Header)
                sb.AppendLine(h);
            foreach (KeyValuePair<string, Dictionary<string, string>> o in st.Objects)
            {
                sb.AppendLine().AppendLine("[" + o.Key + "]");
                foreach (KeyValuePair<string, string> kv in o.Value)
                    sb.AppendLine(kv.Key + "=" + kv.Value);
            }
            File.WriteAllText(StatePath, sb.ToString());
        }

        private class ShellError : Exception
        {
            public ShellError(string message) : base(message) { }
        }
    }
}
