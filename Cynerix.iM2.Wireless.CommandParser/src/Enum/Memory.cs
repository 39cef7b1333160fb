/*
 * Selects nonvolatile (0) or volatile (1) memory; its underlying type is int, not byte.
 */
namespace Cynerix.iM2.Wireless.CommandParser.Enum
{
	public enum Memory
	{
		Nonvolatile = 0,
		Volatile = 1,
	}
}
