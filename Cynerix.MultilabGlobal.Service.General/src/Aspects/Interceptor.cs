/*
 * Base for the interceptors that InterceptionSink runs: both hooks and Dispose are empty by
 * default, so a subclass overrides only the ones it needs.
 */
using System;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;

namespace Cynerix.MultilabGlobal.Service.General.Aspects
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public abstract class Interceptor : IDisposable
    {
        protected Interceptor()
        {
        }

        /// <summary>
        /// The ref parameter lets an override swap the call message that the sink then forwards.
        /// </summary>
        public virtual void PreProcess(MarshalByRefObject target, ref IMethodCallMessage message) { }

        public virtual void PostProcess(MarshalByRefObject target, IMethodCallMessage message, ref IMethodReturnMessage returnMessage) { }

        public virtual void Dispose()
        {
        }
    }
}
