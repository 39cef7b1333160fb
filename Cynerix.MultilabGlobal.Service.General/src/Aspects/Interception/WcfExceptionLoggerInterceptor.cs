using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.General.Aspects.Interception
{
    /// <summary>
    /// Logs the exception a call ended with, for methods marked with the WcfExceptionLogging
    /// option. The exception itself still reaches the caller.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class WcfExceptionLoggerInterceptor : Interceptor
    {
        public override void PostProcess(MarshalByRefObject target, IMethodCallMessage message, ref IMethodReturnMessage returnMessage)
        {
            MethodBase methodBase = RemotingServices.GetMethodBaseFromMethodMessage(message);

            RequiresInterceptionAttribute requiresInterceptionAttribute = (RequiresInterceptionAttribute)Attribute.GetCustomAttribute(message.MethodBase, typeof(RequiresInterceptionAttribute));

            // IsSpecialName leaves out property accessors and operators. The options must include
            // the WcfExceptionLogging flag, and only calls that ended with an exception are
            // logged.
            if (!methodBase.IsSpecialName && requiresInterceptionAttribute != null && returnMessage.Exception != null
                && (requiresInterceptionAttribute.Options & InterceptionOptions.WcfExceptionLogging) == InterceptionOptions.WcfExceptionLogging)
            {
                MlgLogger.Instance.WriteLogEntryAssync(returnMessage.Exception, "Method = " + methodBase.DeclaringType.FullName + "." + methodBase.Name,
                                                       CategorySource.WCF, System.Diagnostics.TraceEventType.Error, PriorityFilter.Error);
            }
        }
    }
}
