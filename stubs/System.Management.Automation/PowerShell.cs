// Stand-in for the Windows PowerShell 1-5.1 hosting API (System.Management.Automation), which
// cannot be had for Mono: only the members that 009 Ex07 calls. A runspace with the Exchange
// snap-in runs each command line through ExShell against the stand-in's state file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation.Runspaces;

namespace System.Management.Automation
{
    /// <summary>One property of a result object.</summary>
    public class PSPropertyInfo
    {
        public PSPropertyInfo(string name, object value) { Name = name; Value = value; }
        public string Name { get; private set; }
        public object Value { get; set; }
    }

    /// <summary>The properties of a result object, looked up by name (case-insensitive); null when missing.</summary>
    public class PSMemberInfoCollection<T> : IEnumerable<T> where T : PSPropertyInfo
    {
        private readonly List<T> m_items = new List<T>();

        internal void Add(T item) { m_items.Add(item); }

        public T this[string name]
        {
            get { return m_items.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public IEnumerator<T> GetEnumerator() { return m_items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A result object of a cmdlet.</summary>
    public class PSObject
    {
        private readonly PSMemberInfoCollection<PSPropertyInfo> m_props = new PSMemberInfoCollection<PSPropertyInfo>();

        internal PSObject(IEnumerable<KeyValuePair<string, object>> props)
        {
            foreach (KeyValuePair<string, object> p in props)
                m_props.Add(new PSPropertyInfo(p.Key, p.Value));
        }

        public PSMemberInfoCollection<PSPropertyInfo> Properties { get { return m_props; } }
    }

    /// <summary>Runs a command line in a runspace: results come back, errors go to the list.</summary>
    public class RunspaceInvoke : IDisposable
    {
        private Runspace m_runspace;

        public RunspaceInvoke(Runspace runspace)
        {
            m_runspace = runspace;
        }

        public Collection<PSObject> Invoke(string script, IEnumerable input, out IList errors)
        {
            if (m_runspace == null || !m_runspace.IsOpen)
                throw new InvalidOperationException("The runspace is not open.");
            List<object> errs = new List<object>();
            Collection<PSObject> results = ExShell.Run(script, m_runspace.Configuration.SnapIns, errs);
            errors = errs;
            return results;
        }

        public void Dispose()
        {
            m_runspace = null;
        }
    }
}

namespace System.Management.Automation.Runspaces
{
    /// <summary>A warning from loading a snap-in.</summary>
    public class PSSnapInException : Exception
    {
        public PSSnapInException(string message) : base(message) { }
    }

    /// <summary>The snap-ins a runspace is made with. Only the Exchange snap-in is installed here.</summary>
    public class RunspaceConfiguration
    {
        internal readonly List<string> SnapIns = new List<string>();

        public static RunspaceConfiguration Create()
        {
            return new RunspaceConfiguration();
        }

        public void AddPSSnapIn(string name, out PSSnapInException warning)
        {
            warning = null;
            if (!string.Equals(name, ExShell.ExchangeSnapIn, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("The Windows PowerShell snap-in '" + name + "' is not installed on this computer.");
            if (!SnapIns.Contains(ExShell.ExchangeSnapIn))
                SnapIns.Add(ExShell.ExchangeSnapIn);
        }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(RunspaceConfiguration configuration)
        {
            return new Runspace(configuration);
        }
    }

    public class Runspace
    {
        internal Runspace(RunspaceConfiguration configuration) { Configuration = configuration; }

        internal RunspaceConfiguration Configuration { get; private set; }
        internal bool IsOpen { get; private set; }

        public void Open()
        {
            if (IsOpen)
                throw new InvalidOperationException("The runspace is already open.");
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }
    }
}
