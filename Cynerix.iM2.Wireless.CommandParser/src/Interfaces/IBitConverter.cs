/*
 * Lets an implementing type turn itself into a byte array through GetBytes.
 */
namespace Cynerix.iM2.Wireless.CommandParser.Interfaces
{
    internal interface IBitConverter
    {
        byte[] GetBytes();
    }
}
