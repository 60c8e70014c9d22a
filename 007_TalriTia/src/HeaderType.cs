/*
 * Header kinds, each pinned to an explicit value from zero to four.
 */
namespace TalriTia
{
	public enum HeaderType
	{		
		IP = 0,
		Address = 1,
		SpecialExpression = 2,
		Expression = 3,
		Filename = 4, 
	}

}
