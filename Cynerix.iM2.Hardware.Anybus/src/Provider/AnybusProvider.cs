/*
 * Holds one shared set of collaborators for the Anybus driver. The module objects and modules are
 * built lazily on first read. The communication manager, lifetime manager, state machine and
 * driver are injected afterwards through the Assign methods. States and strategies read all of
 * these through the provider interfaces, so each Assign call must happen before any code reads the
 * matching property, which is null until then.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Communication;
using Cynerix.iM2.Hardware.Anybus.Modules;
using Cynerix.iM2.Hardware.Anybus.ObjectModel;
using Cynerix.iM2.Hardware.Anybus.StateMachine;

namespace Cynerix.iM2.Hardware.Anybus.Provider
{
    internal class AnybusProvider : IAssignableProvider, IProvider, IModuleProvider
    {
        private readonly Lazy<IModuleObjects> _moduleObjects;
        private readonly Lazy<IModules> _modules;

        private IOperatableAnybusDriver _driver;

        private static AnybusProvider _singletonInstance;
        /// <summary>
        /// Created on first access and reused after that; the constructor is private, so this is
        /// the only way to get the provider.
        /// </summary>
        public static AnybusProvider Instance => _singletonInstance ?? (_singletonInstance = new AnybusProvider());

        private AnybusProvider()
        {
            // Lazy defers building both collections until the first read of ModuleObjects or
            // Modules.
            _moduleObjects = new Lazy<IModuleObjects>(() => new ModuleObjects());
            _modules = new Lazy<IModules>(() => new Modules.Modules());
        }

        /// <summary>
        /// Gets the module objects.
        /// </summary>
        public IModuleObjects ModuleObjects => _moduleObjects.Value;

        /// <summary>
        /// Gets the modules.
        /// </summary>
        public IModules Modules => _modules.Value;

        public ICommunicationManager CommunicationManager { get; private set; }

        public ICommunicationLifetimeManager LifetimeManager { get; private set; }

        public IAnybusStateMachine StateMachine { get; private set; }

        public IOperatableAnybusDriver Driver => _driver;

        public void AssignCommunicationManager(ICommunicationManager manager)
        {
            CommunicationManager = manager;
        }

        public void AssignStateMachine(IAnybusStateMachine stateMachine)
        {
            StateMachine = stateMachine;
        }

        public void AssignLifetimeManager(ICommunicationLifetimeManager manager)
        {
            LifetimeManager = manager;
        }

        public void AssignDriver(IOperatableAnybusDriver driver)
        {
            _driver = driver;
        }
    }
}
