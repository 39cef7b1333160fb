using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The module at a place runs a firmware version other than the one the instrument requires.
    /// </summary>
    public class MlgOperationArgumentInvalidFirmware : MlgOperationArgumentPlaceBase
    {
        public PlaceType PlaceType { get; set; }

        public ushort CurrentFirmwareVersion { get; set; }

        public ushort RequiredFirmwareVersion { get; set; }
    }
}
