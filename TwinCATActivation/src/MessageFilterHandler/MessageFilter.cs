using System;
using System.Runtime.InteropServices;

namespace MessageFilterHandler
{
    using MessageFilterHandler;
    using System.Runtime.ConstrainedExecution;

    /// <summary>
    /// Class containing the IOleMessageFilter
    /// thread error-handling functions.
    /// </summary>
    public class MessageFilter : IOleMessageFilter
    {
        /// <summary>
        /// Start the filter.
        /// </summary>
        public static void Register()
        {
            // The previous filter is discarded, so Revoke restores none rather than any earlier
            // filter.
            IOleMessageFilter newFilter = new MessageFilter();
            IOleMessageFilter oldFilter = null;

            CoRegisterMessageFilter(newFilter, out oldFilter);
        }

        /// <summary>
        /// Done with the filter, close it.
        /// </summary>
        public static void Revoke()
        {
            IOleMessageFilter tmp = null;

            // Passing null unregisters the filter for the current thread.
            CoRegisterMessageFilter(null, out tmp);
        }

        #region IOleMessageFilter Members

        /// <summary>
        /// Returning 0 accepts every incoming call.
        /// </summary>
        int IOleMessageFilter.HandleInComingCall(int dwCallType, System.IntPtr hTaskCaller, int dwTickCount, System.IntPtr lpInterfaceInfo)
        {
            //return the flag SERVERCALL_ISHANDLED
            return 0;
        }

        /// <summary>
        /// Return values from 0 to 99 tell COM to retry after that many milliseconds; other values
        /// cancel the call.
        /// </summary>
        int IOleMessageFilter.RetryRejectedCall(System.IntPtr hTaskCallee, int dwTickCount, int dwRejectType)
        {
            // 99999000 ms is about 27.8 hours, so in practice busy rejections keep being retried.
            int timeout = 99999000;

            // Only retry-later rejections are retried; any other reject type gets -1, so the call is
            // cancelled.
            if (dwRejectType == 2)
            // flag = SERVERCALL_RETRYLATER.
            {

                if (dwTickCount > timeout)
                {
                    // Allow connection to be retired immediately

                    return 99;
                }
                else
                {
                    // Retry the thread call immediately if return >=0 &
                    // <100.

                    return 98;
                }
            }
            // Too busy; cancel call.

            return -1;
        }

        /// <summary>
        /// Return 2 asks COM to keep waiting with default processing of the pending message.
        /// </summary>
        int IOleMessageFilter.MessagePending(System.IntPtr hTaskCallee, int dwTickCount, int dwPendingType)
        {
            int timeout = 99999000;
            //return the flag PENDINGMSG_WAITDEFPROCESS

            if (dwTickCount > timeout)
            {
                // Allow connection to be retired immediately
                return 99;
            }
            else
            {
                return 2;
            }
        }
        #endregion

        [DllImport("Ole32.dll")]
        private static extern int CoRegisterMessageFilter(IOleMessageFilter newFilter, out IOleMessageFilter oldFilter);

    }
}
