using System;
using System.Collections.Generic;

namespace Cynerix.iM2.Hardware.Anybus.Communication.States
{
    /// <summary>
    /// Represents an abstract factory that creates <see cref="ICommunicationState"/> instances.
    /// </summary>
    internal class StateFactory : IStateFactory
    {
        /// <summary>
        /// Creates an instance of the specified <see cref="ICommunicationState"/> implementation.
        /// </summary>
        /// <typeparam name="T">The type of command to create.</typeparam>
        /// <param name="manager">The IM2.Anybus communication manager.</param>
        /// <param name="customData">Optional custom data passed to the constructor of the state.</param>
        public ICommunicationState Create<T>(IOperatableCommunicationManager manager, object customData = null) where T : ICommunicationState
        {
            // The manager always goes first in the argument list, so each state type needs a
            // constructor of the form (manager) or (manager, customData).
            var list = new List<object> { manager };
            if (customData != null)
            {
                list.Add(customData);
            }

            // Activator chooses a constructor from the runtime argument types; with no matching
            // constructor it throws MissingMethodException.
            return (T)Activator.CreateInstance(typeof(T), list.ToArray());
        }
    }
}
