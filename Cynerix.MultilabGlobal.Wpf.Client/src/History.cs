using System;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Class for holding a measurements information in the Measurements Report Page.
    /// </summary>
    public class History
    {
        #region Properties

        /// <summary>
        /// Property for the measurement date in raw format.
        /// To get the date only use Test property which is DateTime.Date.
        /// </summary>
        public DateTime MeasurementDate { get; set; }

        /// <summary>
        /// The heat number of the measurement.
        /// </summary>
        public string HeatNumber { get; set; }

        /// <summary>
        /// The meter's seriel number.
        /// </summary>
        public string Station { get; set; }

        /// <summary>
        /// The type of the measurement (ie: P or Sample).
        /// </summary>
        public string ApplicationType { get; set; }

        /// <summary>
        /// Date part only, with the time cut to midnight, for grouping measurements by day.
        /// </summary>
        public DateTime Test
        {
            get
            {
                return MeasurementDate.Date;
            }
        }

        public string GroupDescription
        {
            get
            {
                // Counts calendar days, not elapsed hours: 23:50 yesterday to 00:10 today gives 1.
                TimeSpan timediff = DateTime.Now.Date - MeasurementDate.Date;
                int i = timediff.Days;

                // 0 is Today, 1 is Yesterday, 2 to 6 is This week, and anything else, including
                // future dates, is Older. A measurement three days ago gives This week.
                if (i == 0) /// today and yesterday
                    return "Today " + MeasurementDate.ToShortDateString();
                else if (i < 2 && i > 0)
                    return "Yesterday " + MeasurementDate.ToShortDateString();
                else if (i < 7 && (!(i < 2)))
                    return "This week";
                else
                    return "Older";
            }
        }

        #endregion Properties
    }
}
