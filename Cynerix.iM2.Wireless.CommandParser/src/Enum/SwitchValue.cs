/*
 * Off and On as 0 and 1, with int as the underlying type.
 */
namespace Cynerix.iM2.Wireless.CommandParser.Enum
{
	public enum SwitchValue
	{
		Off = 0,
		On = 1
	}
}
