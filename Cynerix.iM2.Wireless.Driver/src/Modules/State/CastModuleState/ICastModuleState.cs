/*
 * Declares the operations every cast module state must answer: pairing with a PAN id and volatile
 * parameters, unpairing, retrieval, and writing or reading non-volatile parameters.
 */
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.Driver.Modules.State.CastModuleState
{
    internal interface ICastModuleState
    {
        void Pair(byte panId, VolatileParameter vp);
        void Unpair();
        void Retrieve();
        void SetModuleParameters(ushort userID, NonVolatileParameter nvp);
        NonVolatileParameter GetModuleParameters();
    }
}
