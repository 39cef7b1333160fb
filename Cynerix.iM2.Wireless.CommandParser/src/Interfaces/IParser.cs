/*
 * Generic contract whose Parse call returns a value of type T.
 */
namespace Cynerix.iM2.Wireless.CommandParser.Interfaces
{
    public interface IParser<T>
    {
        T Parse();
    }
}
