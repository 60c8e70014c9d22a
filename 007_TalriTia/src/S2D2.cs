/*
 * Enumerations for DNS list contents, accept or block actions, and exception forms.
 */
namespace TalriTia
{
	public enum DnsListTypes
	{
		IPs = 0, 
		URIs = 1,
	}

	public enum DnsActTypes
	{
		Accept = 0, 
		Block = 1,
	}

    /// <summary>
    /// Without explicit values, members number from zero in declared order.
    /// </summary>
    public enum ExceptFormType
    {
        ExceptAWL,
        ExceptDNSBLIP,
        ExceptDNSWLIP,
        ExceptDNSBLURI
    }

	
}
