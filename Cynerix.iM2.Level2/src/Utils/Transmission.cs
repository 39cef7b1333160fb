namespace Cynerix.iM2.Level2.Utils
{
    using System;

    /// <summary>
    /// Represents a physical transmission which occured on a physical connection in channel configuration.
    /// </summary>
    public class Transmission
    {
        /// <summary>
        /// Represents a <see cref="Transmission"/> instance.
        /// </summary>
        public Transmission()
        {
            // The stamp is taken in UTC at construction, so it records when the object was
            // created, not when it was sent.
            TimeStamp = DateTime.UtcNow;
        }

        /// <summary>
        /// Gets or sets the semantic of the transmission.
        /// </summary>
        public TransmissionMode Mode { get; set; }

        /// <summary>
        /// Gets or sets the instant when this transmission was generated.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the raw data of this transmission.
        /// </summary>
        public byte[] Data { get; set; }
    }
}
