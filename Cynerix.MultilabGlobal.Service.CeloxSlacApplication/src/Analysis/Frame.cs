/*
 * One row of the analysis: a sample's timestamp, time index, values, marker flags and its own
 * status copy.
 */
namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Analysis
{
    public sealed class Frame
    {
        #region Fields

        private double? _rawValue = null;
        public long Timestamp;
        public int? TimeIndex;
        public double? Value;

        public bool FlagBestMaxSlope;
        public bool FlagBestPoint;
        public bool FlagStarted;
        public Status Status = new Status();

        #endregion

        #region Properties

        /// <summary>
        /// Setting RawValue also overwrites Value with the same number, so any Value written
        /// earlier is lost.
        /// </summary>
        public double? RawValue
        {
            get
            {
                return _rawValue;
            }
            set
            {
                _rawValue = value;
                Value = _rawValue;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the flow's current Status into this frame's own Status, so later changes to the
        /// flow's Status do not reach it.
        /// </summary>
        public void Accept(Flow flow)
        {
            Status.Accept(flow.Status);
        } 

        #endregion
    }
}
