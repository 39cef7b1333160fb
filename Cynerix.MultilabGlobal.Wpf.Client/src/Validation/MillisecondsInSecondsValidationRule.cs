namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using Cynerix.iM2.Localization;

    /// <summary>
    /// The milliseconds in seconds validation rule (000 end 999).
    /// </summary>
    public class MillisecondsInSecondsValidationRule : MillesimalValidationRule
    {
        #region Properties

        /// <summary>
        /// Gets ValidationErrorString.
        /// </summary>
        protected override string ValidationErrorString
        {
            // Only the message differs, using the translated "fff" text. The 0 to 999 range is
            // inherited.
            get
            {
                return LocalizationManager.GetTranslatedText("fff");
            }
        }

        #endregion
    }
}
