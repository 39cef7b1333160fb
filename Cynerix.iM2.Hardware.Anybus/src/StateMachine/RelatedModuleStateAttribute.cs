/*
 * Marks a state class with the reported module state it handles, so AnybusStateMachine can find
 * that class by reflection when it builds its lookup table.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister;

namespace Cynerix.iM2.Hardware.Anybus.StateMachine
{
    [AttributeUsage(AttributeTargets.Class)]
    internal class RelatedModuleStateAttribute : Attribute
    {
        public AnybusState TargetState { get; }

        public RelatedModuleStateAttribute(AnybusState targetState)
        {
            TargetState = targetState;
        }
    }
}
