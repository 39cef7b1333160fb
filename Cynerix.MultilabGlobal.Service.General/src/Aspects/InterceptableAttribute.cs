using System;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Services;
using System.Runtime.Remoting.Proxies;

namespace Cynerix.MultilabGlobal.Service.General.Aspects
{
    /// <summary>
    /// A wrapper providing an injection interface
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class InterceptableAttribute : ContextAttribute, IContributeObjectSink
    {
        #region Private member variables

        /// <summary>
        /// Configurator instance used for configuring interception pipeline on specific objects
        /// </summary>
        private IInterceptorConfigurator _configurator;

        #endregion

        #region Public constructor

        /// <summary>
        /// Creates a new Interceptable translucent proxy
        /// </summary>
        /// <param name="configuratorType">Type of the configurator used for configuring interception pipeline on specific objects</param>
        public InterceptableAttribute(Type configuratorType)
            : base(typeof(InterceptableAttribute).Name)
        {
            // The configurator type must have a public parameterless constructor and implement
            // IInterceptorConfigurator, otherwise constructing the attribute throws.
            _configurator = (IInterceptorConfigurator)Activator.CreateInstance(configuratorType);
        }

        #endregion

        #region Public method overrides

        public override bool IsContextOK(Context context, IConstructionCallMessage constructionMesssage)
        {
            foreach (IContextProperty property in context.ContextProperties)
            {
                // The context is accepted only when this same attribute instance is already a
                // property of it, so other contexts lead to a new one.
                if (property == this)
                {
                    return true;
                }
            }

            return false;
        }

        public override void GetPropertiesForNewContext(IConstructionCallMessage constructionMesssage)
        {
            // Registering the attribute as a context property makes the runtime call GetObjectSink
            // for objects created in that context.
            constructionMesssage.ContextProperties.Add(this);
        }

        public IMessageSink GetObjectSink(MarshalByRefObject target, IMessageSink nextSink)
        {
            // Each target object gets its own sink, whose interceptor list is filled by the
            // configurator.
            InterceptionSink sink = new InterceptionSink(target, nextSink);
            _configurator.Configurate(sink);
            return sink;
        }
        #endregion
    }
}
