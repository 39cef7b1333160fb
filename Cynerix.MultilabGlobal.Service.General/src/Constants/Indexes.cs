namespace Cynerix.MultilabGlobal.Service.General.Constants
{
    /// <summary>
    /// Handles all the indexes in one spot.
    /// </summary>
    public class Indexes
    {
        /// <summary>
        /// The group internal Automation Tasks.
        /// </summary>
        public const long Group_Internal_Automation_Tasks = 61489;
        /// <summary>
        /// The offset place 0 Ac red.
        /// </summary>
        public const long OffSet_Place_0_Ac_Red = 0;
        /// <summary>
        /// The offset place 0 Ac yellow.
        /// </summary>
        public const long OffSet_Place_0_Ac_Yellow = 1;
        /// <summary>
        /// The offset place 0 Ac green.
        /// </summary>
        public const long OffSet_Place_0_Ac_Green = 2;
        /// <summary>
        /// The offset place 0 Ac horn.
        /// </summary>
        public const long OffSet_Place_0_Ac_Horn = 3;
        /// <summary>
        /// The offset place 1 Ac red.
        /// </summary>
        public const long OffSet_Place_1_Ac_Red = 4;
        /// <summary>
        /// The offset place 1 Ac yellow.
        /// </summary>
        public const long OffSet_Place_1_Ac_Yellow = 5;
        /// <summary>
        /// The offset place 1 Ac green.
        /// </summary>
        public const long OffSet_Place_1_Ac_Green = 6;
        /// <summary>
        /// The offset place 1 AC horn.
        /// </summary>
        public const long OffSet_Place_1_Ac_Horn = 7;
    }
}
