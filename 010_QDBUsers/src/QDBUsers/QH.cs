using System;
using System.Reflection;

namespace QDBUsers
{
    /// <summary>
    /// Define the module as  Class so that it can be automatically initialized.
    /// </summary>
    static class QH
    {
        /// <summary>
        /// Get the name of the module.
        /// </summary>
        /// <returns>Module name.</returns>
        public static String ModuleFileName()
        {
            String sFileName;

            try
            {
                // Location can be empty when the assembly was loaded from bytes; any failure here
                // yields null instead of an exception, because this runs inside the static field
                // initializer.
                sFileName = System.Reflection.Assembly.GetExecutingAssembly().Location;
            }
            catch
            {
                sFileName = null;
            }

            return sFileName;
        }

        /// <summary>
        /// Declare the module wide instance of the tracing logs.
        /// </summary>
        public static ZaldeRia.Diagnostics.LogHelper m_log = new ZaldeRia.Diagnostics.LogHelper(ModuleFileName(), true, false);
    }
}
