namespace ZaldeRia.Controls
{
	// Special Header Types
	public enum RecordUIType
	{
		/// <summary>
		/// The numeric values are explicit, so stored or compared numbers keep the same meaning.
		/// </summary>
		None = 0,
		StandardHeader = 1,
		CustomHeader = 2,
		StandardHeaderList = 3,
		CustomHeaderList = 4,
		wdbuiInvalid = None				// no UI type to check or write
	};
}
