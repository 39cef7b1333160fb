/*
 * Turns a generic module into its concrete type on the first usable spontaneous command. A status
 * command gives the product ID and user ID directly; any other command falls back to the driver's
 * lost-module record for the same MAC. When a type is found, the new module is registered with the
 * driver, receives the same response and replaces this one, which is disposed. If no type can be
 * found the response is ignored and the module stays unknown.
 */
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Command;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using System.Linq;

namespace Cynerix.iM2.Wireless.Driver.Modules.State
{

    // Unknown state used to convert a module state into the concrete module.
    // I.e. a WirelessSteelModule or DipModulel
    // Once the concrete module is created all its remaining states are disposed.
    internal sealed class UnknownState
        : BaseState
    {
        public UnknownState(Module module)
            : base(module, ModuleState.Unknown)
        { }

        public override void HandleResponse(Response response)
        {
            SpontaneousCommand spontaneousCommand = SpontaneousCommand.GetSpontaneousCommand((SpontaneousCommandCode)response.CommandCode);
            if (spontaneousCommand != null)
            {
                Module module = null;

                // parse the StatusCommand and get the module type from the ProductID
                if (spontaneousCommand is StatusCommand)
                {
                    StatusCommand statusCommand = (StatusCommand)spontaneousCommand;
                    statusCommand.ReceivedData = response.Data;
                    Status status = statusCommand.Parse();

                    // The module is not treated as lost when its identity comes from a live
                    // status.
                    module = GetConcreteModule(status.ProductId, GetUserID(status.ModuleID), false);
                }
                // if its not a status command then check in the lost modules to get the module type from there
                else if (_module.Driver.LostModules != null && _module.Driver.LostModules.Count > 0)
                {
                    // The first lost record with the same MAC is used; if none matches, the result
                    // is null and the response is ignored.
                    LostModuleInformation lostModuleInformation = _module.Driver.LostModules.Where(info => info.MAC == _module.MAC).FirstOrDefault();
                    if (lostModuleInformation != null)
                    {
                        module = GetConcreteModule((byte)lostModuleInformation.ProductID, lostModuleInformation.UserID, true);
                    }
                }

                // Register, then pass the response, then dispose: the concrete module handles this
                // same command with its own initial state before the generic module goes away.
                if (module != null)
                {
                    // the concrete module will have a new state
                    module.Driver.SetModuleType(module.MAC, module);

                    // the module passes the response
                    module.HandleResponse(response);

                    // the previous module is disposed
                    _module.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds a module of the matching type that shares this module's MAC and driver. Only the
        /// Cast module also takes the user ID and the lost flag.
        /// </summary>
        private Module GetConcreteModule(byte productID, string userID, bool isLost)
        {
            Module concreteModule;
            switch (productID)
            {
                case (byte)ProductIdentifier.GreyModule:
                    concreteModule = new GreyModule(_module.MAC, _module.Driver);
                    break;
                case (byte)ProductIdentifier.CastModule:
                    concreteModule = new CastModule(_module.MAC, userID, isLost, _module.Driver);
                    break;
                case (byte)ProductIdentifier.OrangeModule:
                    concreteModule = new OrangeModule(_module.MAC, _module.Driver);
                    break;
                case (byte)ProductIdentifier.RedModule:
                    concreteModule = new RedModule(_module.MAC, _module.Driver);
                    break;
                case (byte)ProductIdentifier.BlueModule:
                    concreteModule = new BlueModule(_module.MAC, _module.Driver);
                    break;
                case (byte)ProductIdentifier.EnSonicModule:
                    concreteModule = new EnSonicModule(_module.MAC, _module.Driver);
                    break;
                case (byte)ProductIdentifier.SuperheatLt:
                    concreteModule = new SuperheatLtModule(_module.MAC, _module.Driver);
                    break;
                case (byte)ProductIdentifier.ScoreboardModule:
                    concreteModule = new ScoreboardModule(_module.MAC, _module.Driver);
                    break;
                case (byte)ProductIdentifier.WirelessSteelModule:
                    concreteModule = new WirelessSteelModule(_module.MAC, _module.Driver);
                    break;
                default:
                    // An unrecognised product ID throws out of HandleResponse, and no module is
                    // registered.
                    throw new WirelessDriverException(string.Format("Unknown module type found. (Product ID: {0})", productID));
            }
            return concreteModule;
        }

        /// <summary>
        /// Keeps only the low 16 bits as uppercase hexadecimal with no padding. For example,
        /// 0x12ABCDEF gives "CDEF" and 0x00A5 gives "A5".
        /// </summary>
        private string GetUserID(ulong moduleID)
        {
            return ((ushort)moduleID).ToString("X");
        }

    }
}
