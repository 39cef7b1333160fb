/*
 * Configurate fills a sink with a fixed chain of three interceptors; the sink runs both phases in
 * list order, so the duration logger comes first for both the call and the result.
 */
using System.Runtime.Remoting;
using System.Runtime.Remoting.Contexts;

namespace Cynerix.MultilabGlobal.Service.General.Aspects.Interception
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class InterceptionConfigurator : IInterceptorConfigurator
    {
        /// <summary>
        /// InterceptableAttribute creates the configurator with Activator.CreateInstance, which
        /// needs this parameterless constructor.
        /// </summary>
        public InterceptionConfigurator()
        {
        }

        public void Configurate(InterceptionSink sink)
        {
            sink.Inspectors.Add(new WcfOperationDurationLoggerInterceptor());
            sink.Inspectors.Add(new WcfExceptionLoggerInterceptor());
            sink.Inspectors.Add(new WcfThinClientExceptionHandlerInterceptor());
        }
    }
}
