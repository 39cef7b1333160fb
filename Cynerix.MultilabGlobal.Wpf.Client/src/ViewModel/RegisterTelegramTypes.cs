namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>What a register telegram entry holds and whether it can be edited.</summary>
    public enum TelegramEntryType
    {
        ReadOnly,
        ResultBlock,
        PlaceAndInfoBlock
    }

    /// <summary>The blocks a register telegram is built of (the result selection offers them).</summary>
    public enum BlockTypes
    {
        Default,
        PlaceIdBlock,
        SampleBlock,
        SampleIndexBlock,
        ResistanceBlock,
        ResultBlock,
        StatusBlock,
        BathLevelEmfInfoBlock
    }
}
