/*
 * Holds one public flag, IsHandled, and has no other behavior.
 */
namespace Cynerix.iM2.General.Utils
{
    public class LockingObject
    {
        public bool IsHandled;
    }
}
