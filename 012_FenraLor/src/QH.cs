using System;
using System.Reflection;

using ZaldeRia.Diagnostics;

namespace FenraLor
{
	/// <summary>
	/// Global Module Helper class
	/// </summary>
	internal static class QH
	{
		/// <summary>
		/// Gets the current module's filename.
		/// </summary>
		/// <returns>the current module's filename.</returns>
		public static String ModuleFileName() 
		{
			String sModName = null;
			// Any failure to read the location yields null rather than an exception.
			try
			{
				sModName = Assembly.GetExecutingAssembly().Location;
			}
			catch (Exception) 
			{
				sModName = null;
			}
			return sModName;
		}

        /// <summary>
        /// The module-wide logger.
        /// </summary>
        public static LogHelper m_log = new LogHelper(ModuleFileName(), true, false);
	}
}
