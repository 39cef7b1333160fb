/*
 * Measures how long intercepted method calls take and logs the result. PreProcess stores the
 * current local time under a key made of the target object and the call message. PostProcess
 * rebuilds that key, removes the entry, and writes the elapsed seconds to the WCF log category,
 * with a note when the return message carries an exception. Both phases act only for methods that
 * are not special-name and whose RequiresInterception attribute has the
 * WcfOperationDurationLogging flag. Every access to the start-time map happens under one lock.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;

using System.ServiceModel;

using System.Reflection;

using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.iM2.Logging;
using System.Globalization;

namespace Cynerix.MultilabGlobal.Service.General.Aspects.Interception
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class WcfOperationDurationLoggerInterceptor : Interceptor
    {
        /// <summary>
        /// Guards every read and write of the start-time map.
        /// </summary>
        private object _thisLock = new object();

        /// <summary>
        /// Start times of calls still in progress; an entry lives from PreProcess until the
        /// matching PostProcess removes it.
        /// </summary>
        private SerializableDictionary<MessageInvocationInfo, DateTime> _methodExecutionInProgressMap = new SerializableDictionary<MessageInvocationInfo, DateTime>();

        public WcfOperationDurationLoggerInterceptor()
        {
        }

        public override void PreProcess(MarshalByRefObject target, ref IMethodCallMessage message)
        {
            MethodBase methodBase = RemotingServices.GetMethodBaseFromMethodMessage(message);

            RequiresInterceptionAttribute requiresInterceptionAttribute = (RequiresInterceptionAttribute)Attribute.GetCustomAttribute(message.MethodBase, typeof(RequiresInterceptionAttribute));

            // Property and event accessors are special-name methods, so they are skipped. The
            // bitwise test passes whenever the duration flag is set, whatever other flags come
            // with it.
            if (!methodBase.IsSpecialName && requiresInterceptionAttribute != null && (requiresInterceptionAttribute.Options & InterceptionOptions.WcfOperationDurationLogging) == InterceptionOptions.WcfOperationDurationLogging)
            {
                // Read before the lock is taken, so any wait for the lock counts toward the
                // measured duration.
                DateTime requestReceivedTimeStamp = DateTime.Now;

                lock (_thisLock)
                {
                    // The key compares target and message with their own Equals. PostProcess finds
                    // the entry only when it receives a message equal to this one.
                    MessageInvocationInfo messageInvocationInfo = new MessageInvocationInfo(target, message);

                    // When an equal key is already present, the earlier start time is kept and no
                    // second entry is added.
                    if (!_methodExecutionInProgressMap.ContainsKey(messageInvocationInfo))
                    {
                        _methodExecutionInProgressMap.Add(messageInvocationInfo, requestReceivedTimeStamp);
                    }
                }
            }
        }

        public override void PostProcess(MarshalByRefObject target, IMethodCallMessage message, ref IMethodReturnMessage returnMessage)
        {
            MethodBase methodBase = RemotingServices.GetMethodBaseFromMethodMessage(message);

            RequiresInterceptionAttribute requiresInterceptionAttribute = (RequiresInterceptionAttribute)Attribute.GetCustomAttribute(message.MethodBase, typeof(RequiresInterceptionAttribute));

            // Same test as in PreProcess, so a call that was never timed is not looked up.
            if (!methodBase.IsSpecialName && requiresInterceptionAttribute != null && (requiresInterceptionAttribute.Options & InterceptionOptions.WcfOperationDurationLogging) == InterceptionOptions.WcfOperationDurationLogging)
            {
                // Stays null when no start entry matches, and then nothing is logged.
                TimeSpan? requestDuration = null;

                DateTime tempRequestCompletedTimeStamp = DateTime.Now;

                lock (_thisLock)
                {
                    MessageInvocationInfo messageInvocationInfo = new MessageInvocationInfo(target, message);

                    if (_methodExecutionInProgressMap.ContainsKey(messageInvocationInfo))
                    {
                        DateTime requestReceivedTimeStamp = _methodExecutionInProgressMap[messageInvocationInfo];

                        // Removing the entry keeps finished calls out of the map and lets an equal
                        // key be timed again.
                        _methodExecutionInProgressMap.Remove(messageInvocationInfo);

                        // Example: a call received at 10:00:00.000 and completed at 10:00:01.250
                        // gives 1.25 seconds.
                        requestDuration = tempRequestCompletedTimeStamp - requestReceivedTimeStamp;
                    }
                }

                if (requestDuration != null)
                {
                    Boolean exceptionOccurred = returnMessage.Exception != null;

                    // Example text: "Method = MyNs.MyService.GetData;Duration = 1.250 seconds;
                    // Completed with exception". Without an exception the text ends in "Completed
                    // " with nothing after it.
                    var formattedMessage = String.Format(CultureInfo.InvariantCulture, "Method = {0};Duration = {1} seconds; Completed {2}", methodBase.DeclaringType.FullName + "." + methodBase.Name, ((TimeSpan)requestDuration).TotalSeconds.ToString("0.000"), exceptionOccurred ? "with exception" : "");

                    MlgLogger.Instance.WriteLogEntryAssync(formattedMessage, CategorySource.WCF, System.Diagnostics.TraceEventType.Information, PriorityFilter.PriotityNotVia);
                }
            }
        }

        /// <summary>
        /// Map key pairing a target with a call message; two keys are equal only when both parts
        /// are equal by their own Equals.
        /// </summary>
        sealed class MessageInvocationInfo
        {
            MarshalByRefObject _target;
            IMethodCallMessage _message;

            internal MessageInvocationInfo(MarshalByRefObject target, IMethodCallMessage message)
            {
                _target = target;
                _message = message;
            }

            public sealed override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (obj == this)
                {
                    return true;
                }

                MessageInvocationInfo otherMessageInvocationInfo = obj as MessageInvocationInfo;

                if (otherMessageInvocationInfo == null)
                {
                    return false;
                }

                if (!otherMessageInvocationInfo._target.Equals(_target))
                {
                    return false;
                }

                if (!otherMessageInvocationInfo._message.Equals(_message))
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// XOR of both parts' hash codes, so equal keys hash alike as long as each part's
            /// GetHashCode agrees with its Equals.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return Target.GetHashCode() ^ Message.GetHashCode();
            }

            public MarshalByRefObject Target
            {
                [System.Diagnostics.DebuggerStepThrough]
                get { return _target; }
            }

            public IMethodCallMessage Message
            {
                [System.Diagnostics.DebuggerStepThrough]
                get { return _message; }
            }
        }
    }
}
