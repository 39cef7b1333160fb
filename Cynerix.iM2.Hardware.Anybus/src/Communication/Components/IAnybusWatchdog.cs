/*
 * Contract for a disposable watchdog that can be started, stopped and rearmed.
 */
using System;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Components
{
    internal interface IAnybusWatchdog : IDisposable
    {
        void Start();
        void Stop();
        void Restart();
    }
}
