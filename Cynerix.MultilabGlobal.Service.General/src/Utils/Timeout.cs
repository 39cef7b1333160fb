using System;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    public class Timeout
    {
        private TimeSpan _duration;
        /// <summary>
        /// Counting starts at construction; call Reset to restart the countdown from the current
        /// time.
        /// </summary>
        private DateTime _startTime = DateTime.Now;

        /// <summary>
        /// Initialize by providing a timeout in seconds. If no parameter is given, a timeout of 3 seconds will be assumed.
        /// </summary>
        public Timeout()
        {
            _duration = new TimeSpan(0, 0, 3);
        }

        /// <param name="seconds">The timeout duration in seconds. If no parameter is given, a timeout of 3 seconds will be assumed.</param>
        public Timeout(int seconds)
        {
            _duration = new TimeSpan(0, 0, seconds);
        }

        /// <summary>
        /// Property indicating of the timeout elapsed.
        /// </summary>
        public bool Elapsed
        {
            // True once now reaches start plus duration, so zero or negative seconds elapse at
            // once. Local clock or time zone changes shift this.
            get { return !(DateTime.Now < _startTime.Add(_duration)); }
        }

        public void Reset()
        {
            _startTime = DateTime.Now;
        }
    }

}
