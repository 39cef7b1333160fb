namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;
    using Cynerix.MultilabGlobal.Service.General.DataEntities;
    using Cynerix.MultilabGlobal.Service.General.Enums;
    using Cynerix.MultilabGlobal.Service.General.Place;

    /// <summary>
    /// The 4-20mA input channel validation rule.
    /// </summary>
    public class DualStationSetupInputChannelValidationRule : ValidationRule
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the current place sequence id.
        /// </summary>
        /// <value>
        /// The current place sequence id.
        /// </value>
        public int CurrentPlaceSequenceId { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Validates the object value.
        /// </summary>
        /// <param name="value">The <see cref="T:System.Object" /> value to validate.</param>
        /// <param name="cultureInfo">The culture of the binding.</param>
        /// <returns>
        /// The <see cref="T:System.Windows.Controls.ValidationResult" /> class.
        /// </returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // value must be a DataSource. Any other type throws from the cast, and that exception
            // is not caught here.
            var result = new ValidationResult(true, null);

            // 01. Get input channel/preset
            var channel = (DataSource)value;
            var channelPreset = channel.PlaceInputPreset;

            // 02. Check conflicting input channel setting for dual setup
            if (InputChannelValidationContext.Setup != null)
            {
                // The check runs only when a setup has been placed in the static context and that
                // setup is in dual mode. Otherwise every channel passes.
                if (InputChannelValidationContext.Setup.StationMode == InstrumentMode.DualStationMode)
                {
                    // Sequence id 0 is compared against the right place, and any other id against
                    // the left one.
                    var anotherPlaceSetting = InputChannelValidationContext.Setup.PlaceInputSettings[this.CurrentPlaceSequenceId == 0 ? Places.Place2 : Places.Place1];

                    // A conflict exists only when both places use the same preset id and that id
                    // is below 3. Presets with id 3 and up may be shared.
                    if ((channelPreset.PlaceInputPresetId < 3) && (anotherPlaceSetting.DataSource.PlaceInputPresetId < 3))
                    {
                        if (channelPreset.PlaceInputPresetId == anotherPlaceSetting.DataSource.PlaceInputPresetId)
                        {
                            result = new ValidationResult(false, LocalizationManager.GetTranslatedText("WiredPlacesNeedToBeConfiguredBothOnDifferentADCChannels"));
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        /// <summary>
        /// The 4 - 20 mA input channel validation static context class.
        /// </summary>
        public static class InputChannelValidationContext
        {
            #region Static Fields

            /// <summary>
            /// Static, so one setup is shared by every instance of the rule. It must be assigned
            /// before validation, and setting it to null turns the check off.
            /// </summary>
            private static BasicSetup _setup;

            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets Setup.
            /// </summary>
            public static BasicSetup Setup
            {
                get 
                {
                    return _setup;
                }
                set
                {
                    _setup = value;
                }
            }

            #endregion
        }
    }
}
