/*
 * Holds the MAC, user ID and product identifier of a module; MAC and UserID can only be set by the
 * constructor, while ProductID stays publicly writable.
 */
namespace Cynerix.iM2.Wireless.Common
{
    public class LostModuleInformation
    {
        public LostModuleInformation()
        {
        }

        public LostModuleInformation(uint mac, string userID, ProductIdentifier productID)
        {
            MAC = mac;
            UserID = userID;
            ProductID = productID;
        }

        public uint MAC { get; private set; }

        public string UserID { get; private set; }

        public ProductIdentifier ProductID { get; set; }
    }
}
