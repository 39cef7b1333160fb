namespace Cynerix.MultilabGlobal.Service.Service.GlobalErrorHandling
{
    using System;
    using System.Collections.ObjectModel;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;

    using Cynerix.MultilabGlobal.Service.General.Fault;

    /// <summary>
    ///     Service behaviour that puts an error handler on every channel dispatcher of the service:
    ///     each error goes to the <see cref="ErrorObserver" />, and an exception that is not yet a
    ///     fault reaches the client as a FaultException of the detail the
    ///     <see cref="ExceptionToFaultConverter" /> makes of it (a ServiceFault for the declared
    ///     [FaultContract(typeof(ServiceFault))]).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ErrorHandlerBehaviourAttribute : Attribute, IServiceBehavior, IErrorHandler
    {
        private IExceptionToFaultConverter _converter;
        private IErrorObserver _observer;

        /// <summary>An <see cref="IExceptionToFaultConverter" /> with a parameterless constructor.</summary>
        public Type ExceptionToFaultConverter { get; set; }

        /// <summary>An <see cref="IErrorObserver" /> with a parameterless constructor.</summary>
        public Type ErrorObserver { get; set; }

        /// <summary>
        /// Puts the service class's error handler behaviour into the host's description, where
        /// Mono's ServiceHost (which takes only the ServiceBehavior attribute from the class) leaves
        /// it out. Call before opening the host.
        /// </summary>
        public static void AddTo(ServiceHostBase host)
        {
            if (host.Description.Behaviors.Find<ErrorHandlerBehaviourAttribute>() == null)
            {
                foreach (ErrorHandlerBehaviourAttribute behaviour in host.Description.ServiceType.GetCustomAttributes(typeof(ErrorHandlerBehaviourAttribute), true))
                {
                    host.Description.Behaviors.Add(behaviour);
                }
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            _converter = ExceptionToFaultConverter == null ? null : (IExceptionToFaultConverter)Activator.CreateInstance(ExceptionToFaultConverter);
            _observer = ErrorObserver == null ? null : (IErrorObserver)Activator.CreateInstance(ErrorObserver);

            foreach (ChannelDispatcherBase dispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                (dispatcherBase as ChannelDispatcher)?.ErrorHandlers.Add(this);
            }
        }

        public bool HandleError(Exception error)
        {
            _observer?.HandleError(error);
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            // Faults the operation raised itself pass as they are.
            if (error is FaultException || _converter == null)
            {
                return;
            }

            IFaultDetail detail = _converter.ConvertExceptionToFaultDetail(error);
            FaultException faultException = (FaultException)Activator.CreateInstance(
                typeof(FaultException<>).MakeGenericType(detail.GetType()),
                detail,
                new FaultReason(detail.FaultReasonDescription),
                FaultCode.CreateSenderFaultCode(detail.FaultSubCodeName, "urn:cynerix:measuring-systems:multilab-global:schemas"));
            fault = Message.CreateMessage(version, faultException.CreateMessageFault(), faultException.Action);
        }
    }
}
