/*
 * Carries a fixed set of InterceptionOptions flags on a method and cannot be changed after
 * construction; the duration logger reads it from the called method and times the call only when
 * WcfOperationDurationLogging is among the flags.
 */
using System;
using System.ServiceModel;

namespace Cynerix.MultilabGlobal.Service.General.Aspects.Interception
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    [CLSCompliant(false)]
    public class RequiresInterceptionAttribute : Attribute
    {
        private InterceptionOptions _options;

        [CLSCompliant(false)]
        public RequiresInterceptionAttribute(InterceptionOptions options)
        {
            _options = options;
        }

        [CLSCompliant(false)]
        public InterceptionOptions Options
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _options; }
        }
    }
}
