using Cynerix.IoT.CloudMessages.Common;
using System;

namespace Cynerix.IoT.CloudMessages.MeasurementData
{
    /// <summary>
    /// Record equality compares each member, and for the array members that means comparing
    /// references, so two measurements with identical memos or channels are equal only when they
    /// share the same arrays. A with-expression copies those array references rather than the
    /// arrays. Channels starts as an empty array while the other collections start as null, and
    /// CommType, being non-nullable, holds the enum's zero value when never set.
    /// </summary>
    public record Measurement
    {
        /// <summary>
        /// measurement id
        /// </summary>
        public Guid Id { get; init; }
        /// <summary>
        /// name of the measurement
        /// </summary>
        public string? Name { get; init; }
        /// <summary>
        /// outcome of measurement
        /// </summary>
        public OutcomeType? Outcome { get; init; }
        /// <summary>
        /// start date and time of the measurement
        /// </summary>
        public DateTime? StartDateTime { get; init; }
        /// <summary>
        /// end date and time of the measurement
        /// </summary>
        public DateTime? EndDateTime { get; init; }
        /// <summary>
        /// type of communication used for measuring (online or offline)
        /// </summary>
        public CommunicationType CommType { get; init; }
        /// <summary>
        /// error code for mesaurements with "failed" outcome type
        /// </summary>
        public string? ErrorCode { get; init; }
        /// <summary>
        /// error text for measurements with "failed" outcome type
        /// </summary>
        public string? ErrorText { get; init; }
        /// <summary>
        /// only available if device is a MicroPump; determines the specific method of measurement
        /// (currently "Deliver" is the only type; other types may be added later)
        /// </summary>
        public string? Type { get; init; }
        /// <summary>
        /// consumable id from decentralized device, updated at the measurement start
        /// </summary>
        public string? ConsumableId { get; init; }
        /// <summary>
        /// memos captured during the measurement
        /// </summary>
        public Memo[]? Memos { get; init; }
        /// <summary>
        /// warnings captured during the measurement
        /// </summary>
        public Warning[]? Warnings { get; init; }
        /// <summary>
        /// data recorded in the measurements
        /// </summary>
        public Channel[] Channels { get; init; } = Array.Empty<Channel>();
        /// <summary>
        /// measurement settings
        /// </summary>
        public MeasurementSetup[]? MeasurementSetup { get; init; }
        /// <summary>
        /// calculation settings
        /// </summary>
        public CalculationSetup[]? CalculationSetup { get; init; }
        /// <summary>
        /// consumable used for MicroPump measurements
        /// </summary>
        public Consumable? Consumable { get; init; }
    }
}
