using System;
using Cynerix.iM2.Hardware.Anybus.Communication.Components;
using Cynerix.iM2.Hardware.Anybus.Structural;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.States
{
    /// <summary>
    /// Interface <c>ICommunicationState</c>
    /// Access to the communication state classes 
    /// </summary>
    internal interface ICommunicationState : IDisposable
    {
        /// <summary>
        /// Does this state's work; the manager changes state through ChangeState.
        /// </summary>
        void DoWork();
    }
}
