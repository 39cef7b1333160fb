/*
 * Builds the command configurations for a place as a fixed list of three entries, each reading one
 * named state variable from port 301 at a sample speed of 100. A new list and new objects are
 * built on every call, so a caller that edits the returned entries does not affect later calls.
 */
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class PlaceCommandConfig : ConfigBase
    {
        /// <summary>
        /// Dotted path of the state variable this entry refers to, for example
        /// States.Inputs.Device_1 for the third entry.
        /// </summary>
        public string VariableName { get; set; }

        public static List<PlaceCommandConfig> GetPlaceCommandConfig(Places place)
        {
            return new List<PlaceCommandConfig>()
            {
                new PlaceCommandConfig()
                {
                    ID = 1,
                    Description = "Slave 1 State",
                    PortNumber = 301,
                    SampleSpeed = 100,
                    VariableName = "States.Inputs.Slave_1"
                },
                new PlaceCommandConfig()
                {
                    ID = 2,
                    Description = "Slave 2 State",
                    PortNumber = 301,
                    Bytes = 2,
                    SampleSpeed = 100,
                    VariableName = "States.Inputs.Slave_2"
                },
                new PlaceCommandConfig()
                {
                    ID = 3,
                    Description = "Device 1 State",
                    PortNumber = 301,
                    Bytes = 2,
                    SampleSpeed = 100,
                    VariableName = "States.Inputs.Device_1"
                }
            };
        }
    }
}
