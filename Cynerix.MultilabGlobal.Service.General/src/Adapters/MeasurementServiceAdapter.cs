using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;

using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Aspects.Interception;
using System.Diagnostics.CodeAnalysis;

namespace Cynerix.MultilabGlobal.Service.General.Adapters
{
    /// <summary>
    /// Adapter for <see cref="IMeasurementContract"/>.
    /// </summary>
    public class MeasurementServiceAdapter : ServiceAdapter, IMeasurementContract
    {
        /// <summary>
        /// Default interception options.
        /// </summary>
        private const InterceptionOptions DEFAULT_OPTIONS = InterceptionOptions.WcfExceptionLogging
                                                            | InterceptionOptions.WcfOperationDurationLogging;

        #region Ctors
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="service">Service that should be gated.</param>
        public MeasurementServiceAdapter(IMeasurementContract service)
            : this(service, true)
        {
        }

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="service">Service that should be gated.</param>
        /// <param name="controlServiceLifetime">"True" in case the service creator wants to control manually or else "False".</param>
        public MeasurementServiceAdapter(IMeasurementContract service, bool controlServiceLifetime)
            : base(service, controlServiceLifetime)
        {
        }
        #endregion

        /// <summary>
        /// Getter for typed service.
        /// </summary>
        public IMeasurementContract Service
        {
            // The `as` cast yields null instead of throwing when the stored service does not
            // implement IMeasurementContract, so every forwarding call below would then fail with
            // NullReferenceException. DebuggerStepThrough makes the debugger step over this
            // getter.
            [DebuggerStepThrough]
            get { return _service as IMeasurementContract; }
        }

        #region IMeasurementContract members
        /// <summary>
        /// <inheritdoc cref="IMeasurementContract.Register(Guid, List{string})"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public void Register(Guid uniqueClientGuid, List<string> interests)
        {
            // Nothing is checked here. The guid and the interests list, null or empty included,
            // reach the wrapped service as given.
            Service.Register(uniqueClientGuid, interests);
        }

        /// <summary>
        /// <inheritdoc cref="IMeasurementContract.UnRegister(Guid)"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public void UnRegister(Guid uniqueClientGuid)
        {
            Service.UnRegister(uniqueClientGuid);
        }

        /// <summary>
        /// <inheritdoc cref="IMeasurementContract.Execute(MlgOperationArgumentBase)"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public void Execute(MlgOperationArgumentBase operationArg)
        {
            // The argument is passed on as its base type, so the wrapped service receives whatever
            // derived argument the caller built.
            Service.Execute(operationArg);
        }
        #endregion
    }
}
