/*
 * Checks each remoted call after it returns and, when the method carries the WCF thin-client
 * exception-handling option and the call failed, sorts the exception by type. A
 * FaultException<ServiceFault> is left alone; any other exception gets a prefixed message, is
 * shown in an error box, and the process ends with exit code -1.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Reflection;
using Cynerix.MultilabGlobal.Service.General.Fault;
using System.Windows.Forms;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace Cynerix.MultilabGlobal.Service.General.Aspects.Interception
{
    [ComVisible(true)]
    public class WcfThinClientExceptionHandlerInterceptor : Interceptor
    {
        public override void PostProcess(System.MarshalByRefObject target, IMethodCallMessage message, ref IMethodReturnMessage returnMessage)
        {
            MethodBase method = RemotingServices.GetMethodBaseFromMethodMessage(message);

            // Null when the method has no RequiresInterceptionAttribute, which the next check
            // treats as "do not handle".
            RequiresInterceptionAttribute RequiresInterceptionAttribute = (RequiresInterceptionAttribute)Attribute.GetCustomAttribute(message.MethodBase, typeof(RequiresInterceptionAttribute));

            // Methods with IsSpecialName, such as property and event accessors, are skipped. The
            // flag test passes only when the WcfThinClientExceptionHandling bit is set among
            // possibly other options.
            if (!method.IsSpecialName && RequiresInterceptionAttribute != null && (RequiresInterceptionAttribute.Options & InterceptionOptions.WcfThinClientExceptionHandling) == InterceptionOptions.WcfThinClientExceptionHandling)
            {
                // Successful calls pass through, and returnMessage is never replaced, so a
                // tolerated exception still reaches the caller.
                if (returnMessage.Exception != null)
                {
                    HandleException(method, returnMessage.Exception);
                }
            }
        }

        private void HandleException(MethodBase method, System.Exception exception)
        {
            bool interruptExecution = true;
            string message = null;

            // Order matters: FaultException<ServiceFault> and EndpointNotFoundException are
            // checked before FaultException and CommunicationException, their base types, so the
            // more specific branch wins.
            if (exception is FaultException<ServiceFault>)
            {
                interruptExecution = false;
            }
            else if (exception is System.OutOfMemoryException)
            {
                message = "There was a memory problem: " + exception.Message;
            }
            else if (exception is System.TimeoutException)
            {
                message = "There was a timeout problem: " + exception.Message;
            }
            else if (exception is System.ServiceModel.EndpointNotFoundException)
            {
                message = "There was a problem reaching the service: " + exception.Message;
            }
            else if (exception is System.ServiceModel.FaultException)
            {
                message = "There was an unhandled fault: " + exception.Message;
            }
            else if (exception is System.ServiceModel.CommunicationException)
            {
                message = "There was a communication problem: " + exception.Message;
            }
            else if (exception is System.ApplicationException)
            {
                message = "There was an application problem: " + exception.Message;
            }
            else
            {
                message = "There was a problem: " + exception.Message;
            }


            if (interruptExecution)
            {
                MessageBox.Show("\r\nThe application is not able to communicate with the service.\r\nThe application will terminate. Please try to reconnect later.\r\n\r\ndetails:\r\n" + (message ?? "<not specified>"), "Application fatal exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Runs after the modal box is dismissed and ends the process, so the exception
                // never reaches the caller.
                Environment.Exit(-1);
            }
        }
    }
}
