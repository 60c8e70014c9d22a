using QDBUsers;

namespace FenraLor
{
    /// <summary>
    /// An email that has been accepted and is native to the system.
    /// </summary>
    public class AcptEml : IAcptEml
    {
        /// <summary>
		/// Member variable used to store the email ID.
		/// </summary>
        private string _sEmlID = "";

		/// <summary>
		/// Member variable used to store the path.
		/// </summary>
        private string _sPath = "";

		/// <summary>
		/// Member variable used to store the filename.
		/// </summary>
		private string _sName = "";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sEmlID">Email ID</param>
        /// <param name="sPath">Path</param>
        /// <param name="sName">Filename</param>
        public AcptEml(string sEmlID, string sPath, string sName)
        {
            // Values are kept as given; null is not replaced, so the getters can return null.
            _sEmlID = sEmlID;
            _sPath = sPath;
            _sName = sName;
        }

        /// <summary>
        /// Gets the email ID.
        /// </summary>
        /// <returns>The email ID</returns>
        public string GetEmailID()
        {
            return _sEmlID;
        }

        /// <summary>
        /// Gets the full pathname.
        /// </summary>
        /// <returns>The full pathname.</returns>
        public string GetFullPath()
        {
            // The path and filename are joined with no separator, so the stored path must already
            // end with one for this to give a valid full path.
            return _sPath + _sName;
        }

        /// <summary>
        /// Gets the filename.
        /// </summary>
        /// <returns>The filename.</returns>
        public string GetFilename()
        {
            return _sName;
        }

        /// <summary>
        /// Get the path.
        /// </summary>
        /// <returns>The path.</returns>
        public string GetPath()
        {
            return _sPath;
        }
    }
}
