#region Using Directives

#endregion Using Directives

namespace Cynerix.iM2.Logging
{
    #region CategorySource

    /// <summary>
    /// CategorySource
    /// </summary>
    public enum CategorySource
    {
        General = 0,
        System = 1,
        User = 2,
        Error = 3,
        Measurement = 4,
        SampleData = 5,
        Wcf = 6,
        Wpf = 7,
        ProbeDetection = 8,
        Serial = 9,
        Level2 = 10,
        Simulation = 11,
        Thread = 12,
        Motor = 13,
        Registers = 14,
        Performance = 15,
    }
    #endregion CategorySource

     #region Constants

    /// <summary>
    /// Constants
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Every entry from both loggers carries this same event id.
        /// </summary>
        public const int EventId = 55555;
        public const string EventTitle = "iM2 logging";
    }

    #endregion Constants

     #region PriorityFilter

    /// <summary>
    /// PriorityFilter
    /// </summary>
    public enum PriorityFilter
    {
        /// <summary>
        /// Priority numbers start at 1 for the most urgent and increase in steps of 25, so a
        /// minimum-priority filter of 51 lets Medium and more urgent entries through only if the
        /// filter passes lower numbers.
        /// </summary>
        None = 0,
        Critical = 1,
        High = 26,
        Medium = 51,
        Low = 76,
    }

    #endregion PriorityFilter
}
