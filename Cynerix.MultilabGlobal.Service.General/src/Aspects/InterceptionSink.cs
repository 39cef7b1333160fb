/*
 * Wraps synchronous calls on one target object with a list of interceptors. A method call message
 * goes through each interceptor's PreProcess in list order and is then handed to the next sink.
 * The return message then goes through each PostProcess in the same order before it is returned.
 * Any other message passes straight to the next sink, and asynchronous processing throws
 * NotSupportedException. The list starts empty and is filled through Inspectors, as
 * InterceptionConfigurator does.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Remoting.Messaging;     
using System.Runtime.Remoting;
using System.Security;
using System.Security.Permissions;

namespace Cynerix.MultilabGlobal.Service.General.Aspects
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class InterceptionSink : IMessageSink
    {
        private MarshalByRefObject _target;
        private IMessageSink _nextSink;
        /// <summary>
        /// Used in list order for both phases, so the first interceptor added sees both the call
        /// and the result first.
        /// </summary>
        private List<Interceptor> _inspectors;

        public IMessageSink NextSink
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _nextSink; }
        }
        public List<Interceptor> Inspectors
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _inspectors; }
        }

        public InterceptionSink(MarshalByRefObject target, IMessageSink nextSink)
        {
            _target = target;
            _nextSink = nextSink;
            _inspectors = new List<Interceptor>();
        }

        public virtual IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
        {
            throw new NotSupportedException(this.GetType().FullName + " does not support async message processing");
        }

        public virtual IMessage SyncProcessMessage(IMessage message)
        {
            IMethodCallMessage methodCallMsg = message as IMethodCallMessage;

            if (methodCallMsg != null)
            {
                // Interceptors may replace methodCallMsg through ref; the replacement is what the
                // next sink receives and what PostProcess gets.
                this.PreProcess(_target, ref methodCallMsg);
                // The call goes on to the next sink, which runs it on the object. (Executing it on
                // _target here loops under Mono, where _target is the object's proxy.)
                IMethodReturnMessage methodReturn = (IMethodReturnMessage)_nextSink.SyncProcessMessage(methodCallMsg);
                // An exception thrown by PreProcess or by the next sink leaves this method before
                // PostProcess runs.
                this.PostProcess(_target, methodCallMsg, ref methodReturn);

                return methodReturn;
            }
            else
            {
                // Messages that are not method calls skip all interceptors.
                return _nextSink.SyncProcessMessage(message);
            }
        }

        private void PreProcess(MarshalByRefObject target, ref IMethodCallMessage message)
        {
            foreach (Interceptor inspector in _inspectors)
            {
                inspector.PreProcess(target, ref message);
            }
        }

        private void PostProcess(MarshalByRefObject target, IMethodCallMessage message, ref IMethodReturnMessage returnMessage)
        {
            foreach (Interceptor inspector in _inspectors)
            {
                inspector.PostProcess(target, message, ref returnMessage);
            }
        }
    }
}
