using System.Runtime.InteropServices;

namespace FenraLor
{
	/// <summary>
	/// Provide a method to submit email to the quarantine.
	/// </summary>
	[GuidAttribute("1B222752-02D9-45b0-9383-C939C5CFD670")]
	[ComVisible(true)]
	public interface IQuarCache
    {
        /// <summary>
        /// Initializes the specified cache location.
        /// </summary>
        /// <param name="sCachePath">The cache path.</param>
        /// <param name="sCacheSchema">The cache schema.</param>
        /// <param name="sCachePass">The cache pass.</param>
        /// <param name="bLog">if set to <c>true</c> [b log].</param>
        void Init(string sCachePath, string sCacheSchema, string sCachePass, bool bLog);

        /// <summary>
        /// Close this instance.
        /// </summary>
        void Close();

		/// <summary>
		/// Closes the quarantine connection.
		/// </summary>
		void CloseConn();

		/// <summary>
		/// Create a quarantine cache.
		/// </summary>
		void NewCache();

		/// <summary>
		/// Adds a pair of email record to the cache.
		/// </summary>
		/// <param name="recEml">The email <see cref="wdbnet20.IWDBRec"/>.</param>
		/// <param name="recProc">The process <see cref="wdbnet20.IWDBRec"/>.</param>
		void AddQItem(wdbnet20.IWDBRec recEml, wdbnet20.IWDBRec recProc);
	}
}
