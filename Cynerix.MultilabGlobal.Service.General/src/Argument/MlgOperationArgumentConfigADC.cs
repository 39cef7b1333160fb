using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Use the MlgOperationArgumentConfigADC_EventProc argument for the CommandName.ConfigADC call.
    /// 
    /// Input parameter:
    /// - List of AdcConfiguration - each channel individually
    /// - The place (Place2 needs Delsa Filter 1 activated)
    /// 
    ///   <example>
    ///     This sample shows how to call ConfigADC. all channels configured to same setup
    ///     <code>
    ///         EventArgument_ConfigADC argument = new EventArgument_ConfigADC();
    ///         argument.Place = Place.Places.Place2;
    ///         argument.TC = TypesOfThermoCouples.TypeK;
    ///         argument.Scale = TypesOfTemperatureScale.Celsius;
    ///         argument.Channel = 0;
    ///         argument.BurnOut = TypesOfBurnout.On;
    ///         argument.Type = TypesOfAdc.Channel102;
    ///         MlgOperationEventOccurred operationEvent = new MlgOperationEventOccurred(null, CommandName.StartDataEngine, argument);
    ///         StartProcessing startProcessing = new StartProcessing();
    ///         startProcessing.EventEnqueue(operationEvent);
    ///     </code>
    ///   </example>
    ///   <example>
    ///     This sample shows how to call ConfigADC. different setup for each channel
    ///     <code>
    ///         EventArgument_ConfigADC argument = new EventArgument_ConfigADC();
    ///         argument.Place = Place.Places.Place2;
    ///         AdcConfiguration adc = new AdcConfiguration();
    ///         adc.Channel = 0;
    ///         adc.TC = TypesOfThermoCouples.TypeK;
    ///         adc.Scale = TypesOfTemperatureScale.Celsius;
    ///         adc.BurnOut = TypesOfBurnout.On;
    ///         adc.Type = TypesOfAdc.Channel102;
    ///         argument.Configurations.Add(adc);
    ///         adc = new AdcConfiguration();
    ///         adc.Channel = 1;
    ///         adc.TC = TypesOfThermoCouples.TypeS;
    ///         adc.Scale = TypesOfTemperatureScale.Kelvin;
    ///         adc.BurnOut = TypesOfBurnout.Off;
    ///         adc.Type = TypesOfAdc.Channel204;
    ///         argument.Configurations.Add(adc);
    /// 
    ///         MlgOperationEventOccurred operationEvent = new MlgOperationEventOccurred(null, CommandName.ConfigADC, argument);
    ///         StartProcessing startProcessing = new StartProcessing();
    ///         startProcessing.EventEnqueue(operationEvent);
    ///     </code>
    ///   </example>
    /// </summary>
    [KnownType(typeof(MlgOperationArgumentConfigADC.AdcConfiguration))]
    public class MlgOperationArgumentConfigADC : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// List of configurations for all channels
        /// </summary>
        public List<AdcConfiguration> Configurations { get; set; }

        /// <summary>
        /// True to enable the suppression filters iM² with 9 or 2 switches
        /// </summary>
        public bool EnableSuppressionFilter { get; set; }

        /// <summary>
        /// Enables the bath level
        /// </summary>
        public bool EnableBathLevel { get; set; }

        /// <summary>
        /// Setup for an ADC and channel
        /// </summary>
        [KnownType(typeof(Places))]
        [KnownType(typeof(AdcType))]
        [KnownType(typeof(TemperatureScale))]
        [KnownType(typeof(ThermoCoupleType))]
        [KnownType(typeof(Burnout))]
        public class AdcConfiguration
        {
            /// <summary>
            /// Gets or sets the channel to setup
            /// </summary>
            public int ChannelId { get; set; }

            /// <summary>
            /// Gets or sets the Burnout configuration for the channel p.ex. on check mate
            /// </summary>
            public Burnout ChannelBurnout { get; set; }

            /// <summary>
            /// Gets or sets the thermo couple (TC) definition
            /// </summary>
            public ThermoCoupleType tcType { get; set; }

            /// <summary>
            /// Gets or sets the scale
            /// </summary>
            public TemperatureScale scale { get; set; }

            /// <summary>
            /// Gets or sets the Type of ADC to use (e.g. for Place 1 there can be different ADC modules)
            /// </summary>
            public AdcType adcType { get; set; }

            /// <summary>
            /// Gets or sets the Temperature Mode
            /// </summary>
            public TemperatureModeEnum TempMode { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the CJC Index is needed for correction
            /// </summary>
            public bool CJCEnabled { get; set; }
        }
    }
}
