/*
 * Reboots the machine when TwinCAT heartbeat notifications stop arriving. A cyclic ADS
 * notification resets a shared counter. A background thread increments that counter about once a
 * second, and when it reaches five it logs the failure and runs an immediate restart. Start must
 * run before Stop has a thread to join.
 */
using System;
using System.Diagnostics;
using System.Threading;

using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Ads.Enums;

using Cynerix.iM2.Logging;


namespace Cynerix.MultilabGlobal.Service.Instrument.Component {

    public class TwincatHeartbeatChecker {
        /// <summary>
        /// Written by both the notification callback and the checker thread.
        /// </summary>
        volatile int _counter;
        volatile bool _checkingEnabled;
        Thread _checkingThread;

        void Checker() {
            while (_checkingEnabled) {
                _counter++;
                // Trace: counts 1 to 4 each sleep one second, so the reboot starts about four
                // seconds after the last heartbeat. Clearing the flag ends the loop after the
                // reboot attempt.
                if (_counter >= 5) {
                    MlgLogger.Instance.WriteLogEntryAssync("Twincat stopped working, system reboot initialized.", CategorySource.Hardware, TraceEventType.Error, PriorityFilter.High);
                    _checkingEnabled = false;
                    try {
                        Process.Start("ShutDown", "/r /t 0");
                    }
                    catch (Exception ex) {
                        MlgLogger.Instance.WriteLogEntryAssync(ex, "Failure rebooting machine:", TraceEventType.Error, PriorityFilter.High);
                    }
                }
                else {
                    Thread.Sleep(1000);
                }
            }
        }

        public void StartTwincatHeartBeatChecker() {
            var pulseId = AdsManager.AddDeviceNotification(301, 0xF020L, 32L, 1, TransferMode.Cyclic, 100, 100, typeof(byte));
            AdsManager.NotificationHandler handlerHeartbeat = (s, e) =>
            {
                // Only this registration's handle resets the counter; other notifications on port
                // 301 are ignored.
                if(e.NotificationHandle == pulseId)
                    _counter = 0;
            };
            AdsManager.AdsNotification(301, handlerHeartbeat);

            _checkingThread = new Thread(Checker);
            _checkingEnabled = true;
            _checkingThread.Start();
        }

        public void StopTwincatHeartBeatChecker() {
            // Join can block for up to one sleep interval while the thread notices the cleared
            // flag.
            _checkingEnabled = false;
            if (_checkingThread != null)
                _checkingThread.Join();

        }
    }
}
