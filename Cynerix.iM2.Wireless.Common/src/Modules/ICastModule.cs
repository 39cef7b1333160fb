using Cynerix.iM2.Wireless.Common.Parameters;
using Cynerix.iM2.Wireless.CommandParser.Argument;

namespace Cynerix.iM2.Wireless.Common.Modules
{
    /// <summary>
    /// Represents a cast module.
    /// </summary>
    public interface ICastModule : IModule
    {
        /// <summary>
        /// Gets the user ID.
        /// </summary>
        string UserID { get; }

        /// <summary>
        /// Gets the lost state of the module.
        /// A module is marked as lost when it is paired but there is no response from the module.
        /// </summary>
        bool IsLost { get; }

        /// <summary>
        /// Pairs a module.
        /// </summary>
        /// <param name="panId">The pan id to pair the module with.</param>
        /// <param name="castModuleParameters">The cast module parameters to be used for the pair.</param>
        /// <param name="volatileParameter">The volatile parameters to be used for the pair.</param>
        void Pair(byte panId, CastModuleParameters castModuleParameters, VolatileParameter volatileParameter);

        /// <summary>
        /// Unpair a module.
        /// </summary>
        void Unpair();

        /// <summary>
        /// Retrieves data from module flash.
        /// </summary>
        /// <param name="parameters">Parameters to store in flash.</param>
        void Retrieve(CastModuleParameters parameters);

        /// <summary>
        /// Sets the cast module parameters.
        /// </summary>
        /// <param name="userID">The user ID of the cast.</param>
        /// <param name="nvp">The cast module parameters to set.</param>
        void SetModuleParameters(ushort userID, NonVolatileParameter nvp);

        /// <summary>
        /// Gets the cast module parameters.
        /// </summary>
        /// <returns>The cast module parameters.</returns>
        NonVolatileParameter GetModuleParameters();
    }
}
