/*
 * Carries the data of one ADS notification: the handle, timestamp, caller's user data and payload
 * length are public fields, while the raw AdsStream is kept private and exposed read-only through
 * DataStream.
 */
using System;
using TwinCAT.Ads;

namespace Cynerix.MultilabGlobal.Ads.EventsArgs
{
    public sealed class NotificationEventArgs
    {
        private AdsStream _stream;
        public int NotificationHandle;
        public long TimeStamp;
        public Object UserData;
        /// <summary>
        /// The constructor does not set Value, so it stays null until a caller assigns it.
        /// </summary>
        public Object Value;
        public int Length;

        /// <summary>
        /// Constructor
        /// </summary>
        public NotificationEventArgs(long timeStamp, object userData,
            int notificationHandle, int length, AdsStream stream)
        {
            TimeStamp = timeStamp;
            UserData = userData;
            NotificationHandle = notificationHandle;
            Length = length;
            _stream = stream;
        }

        /// <summary>
        /// Return the AdsStream of the notification.
        /// </summary>
        public AdsStream DataStream
        {
            get
            {
                return _stream;
            }
        }
    }
}
