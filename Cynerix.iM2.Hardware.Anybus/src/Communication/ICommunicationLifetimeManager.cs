/*
 * Contract for starting a disposable communication session and rebooting it with a given reason.
 */
using System;

namespace Cynerix.iM2.Hardware.Anybus.Communication
{
    internal interface ICommunicationLifetimeManager : IDisposable
    {
        void StartCommunication();

        void RebootCommunication(CommunicationLifetimeManager.RebootReason reason);
    }
}
