using System.Linq;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Generation.V2;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Scoreboards
{
    internal partial class WirelessScoreboardConfigurationHelper
    {
        /// <summary>
        /// One scoreboard place per instrument place: its number and name, two channels, and the text areas
        /// of the place's active scoreboard metadata. Result areas are added later, when the application
        /// of the place is known (MlgClientRemoteViewerSender).
        /// </summary>
        internal static RvpConfiguration CreateConfiguration(Places[] places, bool clearTextAreas)
        {
            return new RvpConfiguration
            {
                Places = places.Select(place => new RvpConfiguration.Place
                {
                    Information = new PlaceConfiguration((byte)place, SystemConfigurator.Instance.GetCurrentPlaceInformation(place).PlaceName),
                    Channels = new[] { new ChannelConfiguration(1), new ChannelConfiguration(2) },
                    DisplayConfiguration = new RvpConfiguration.DisplayConfiguration
                    {
                        TextAreas = ConvertToTextAreas(SystemConfigurator.Instance.GetScoreboardMetadata(place)),
                        ClearTextAreas = clearTextAreas
                    }
                }).ToArray()
            };
        }
    }
}
