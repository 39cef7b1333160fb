namespace Cynerix.MultilabGlobal.Telegrams.Enums
{
    /// <summary>
    /// Members use implicit values from 0 to 25 in declaration order, so inserting one in the
    /// middle renumbers every member after it.
    /// </summary>
    public enum TelegramBlockTypes
    {
        Calculated,
        CalculatedType,
        ControlCharacter,
        Evaluated,
        EvaluatedType,
        HeatNumber,
        MeasurementTime,
        PlaceId,
        PlaceName,
        ProbeType,
        Resistance,
        SendTime,
        Status,
        Text,
        When,
        ErrorBlock,
        EvaluationByte,
        Result,
        ResultType,
        Samples,
        Sample,
        SampleIndex,
        WirelessRssi,
        QubeBatteryPercentage,
        ColdJunctionTemperature,
        BathLevelEmfInfo,
        // Read-only blocks the client's block list names (telegram length, index, version and
        // status type); no block class of this library uses them.
        Length,
        Index,
        Version,
        StatusType
    }
}
