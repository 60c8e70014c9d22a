using System.Runtime.InteropServices;

namespace FenraLor
{
	/// <summary>
	/// Provides access to accepted email.
	/// </summary>
	[GuidAttribute("0FE9C18D-409E-4e5a-8224-0EAA10E0CF37")]
	[ComVisible(true)]
	public interface IAcptEml
	{
		/// <summary>
		/// Gets the unique identifier of the email/
		/// </summary>
		/// <returns></returns>
		string GetEmailID();

		/// <summary>
		/// Gets the full path of the email.
		/// </summary>
		/// <returns></returns>
		string GetFullPath();

		/// <summary>
		/// Gets the filename of the email.
		/// </summary>
		/// <returns></returns>
		string GetFilename();

		/// <summary>
		/// Gets the path of the email.
		/// </summary>
		/// <returns></returns>
		string GetPath();
	}
}
