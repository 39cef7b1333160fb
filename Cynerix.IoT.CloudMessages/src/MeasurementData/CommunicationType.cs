namespace Cynerix.IoT.CloudMessages.MeasurementData {
    /// <summary>
    /// Information about the communication used by the API to request and return data.
    /// </summary>
    public enum CommunicationType {
        /// <summary>
        /// Data was transmitted via a wired communucation protocol like USB CDC (USBTMC).
        /// </summary>
        Wired,
        /// <summary>
        /// Data was transmitted wireless like via NFC.
        /// </summary>
        Wireless,
    }
}
