/*
 * Typed access to bitmaps stored under TalriTia.Properties.Resources in this assembly. One
 * ResourceManager is created on first use and shared by every property.
 */
namespace TalriTia.Properties
{
    /// <summary>The console's shared images, from Resources.resx.</summary>
    internal static class Resources
    {
        static System.Resources.ResourceManager s_rm;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The manager is created lazily, the first time any image is requested.
                if (s_rm == null)
                    s_rm = new System.Resources.ResourceManager("TalriTia.Properties.Resources", typeof(Resources).Assembly);
                return s_rm;
            }
        }

        /// <summary>
        /// Each property looks its image up through the manager on every access. A name missing
        /// from the resources comes back as null.
        /// </summary>
        static System.Drawing.Bitmap Get(string name) { return (System.Drawing.Bitmap)ResourceManager.GetObject(name); }

        internal static System.Drawing.Bitmap Quarantine_48x48 { get { return Get("Quarantine_48x48"); } }
        internal static System.Drawing.Bitmap QuarantineDB_48x48 { get { return Get("QuarantineDB_48x48"); } }
        internal static System.Drawing.Bitmap Users_48x48 { get { return Get("Users_48x48"); } }
        internal static System.Drawing.Bitmap dns_48x48 { get { return Get("dns_48x48"); } }
        internal static System.Drawing.Bitmap dnsbl_icon { get { return Get("dnsbl_icon"); } }
        internal static System.Drawing.Bitmap dnswl_icon { get { return Get("dnswl_icon"); } }
    }
}
