using System;
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Wpf.Client.Service
{
    /// <summary>
    /// One callback handler per place for the whole client: the first request for a place makes
    /// the handler and registers it with the service; later requests get the same one.
    /// </summary>
    [CLSCompliant(false)]
    public sealed class MeasurementCallbackHandlerFactory
    {
        private static readonly MeasurementCallbackHandlerFactory _instance = new MeasurementCallbackHandlerFactory();
        private readonly Dictionary<Places, MlgClientMultiLabGlobal> _handlers = new Dictionary<Places, MlgClientMultiLabGlobal>();

        private MeasurementCallbackHandlerFactory()
        {
        }

        public static MeasurementCallbackHandlerFactory Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The place's handler, made on the first request whether or not the caller passes create
        /// (subscribers that leave it out must not find null).
        /// </summary>
        public MlgClientMultiLabGlobal GetHandler(Places place, bool create = false)
        {
            lock (_handlers)
            {
                MlgClientMultiLabGlobal handler;
                if (!_handlers.TryGetValue(place, out handler))
                {
                    handler = new MlgClientMultiLabGlobal(place);
                    handler.Register();
                    _handlers.Add(place, handler);
                }
                return handler;
            }
        }

        /// <summary>Unregisters every handler from the service (on exit).</summary>
        public void UnregisterAll()
        {
            lock (_handlers)
            {
                foreach (MlgClientMultiLabGlobal handler in _handlers.Values)
                    handler.Unregister();
                _handlers.Clear();
            }
        }
    }
}
