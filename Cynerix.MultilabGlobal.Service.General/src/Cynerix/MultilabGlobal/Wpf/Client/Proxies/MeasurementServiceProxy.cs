using System;
using System.Collections.Generic;
using System.ServiceModel;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Proxies;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Wpf.Client.Proxies {
    /// <summary>
    /// Duplex proxy: server callbacks are delivered to the InstanceContext passed in, and each
    /// contract call is forwarded unchanged to the channel.
    /// </summary>
    public class MeasurementServiceProxy : DuplexClientBase<IMeasurementContract>, IMeasurementContract {
        private static EndpointAddress EndPointAddress;


        /// <summary>
        ///     Initializes a new instance of the <see cref="MeasurementServiceProxy" /> class.
        /// </summary>
        /// <param name="callbackInstance">Specifies the callback instance.</param>
        public MeasurementServiceProxy(InstanceContext callbackInstance)
            : base(callbackInstance) {
            // Local and Viewer clients keep the endpoint address from the base constructor's
            // default configuration; every other client type is redirected to the configured
            // measurement service address.
            MlgClientType clientType = Utils.GetMlgClientTypeFromConfiguration();
            switch (clientType) {
                case MlgClientType.Local:
                    break;
                case MlgClientType.Viewer:
                    break;
                default:
                    EndpointAddress tempEA = null;
                    // The address is resolved once per process under a type-wide lock, so
                    // concurrent first constructions do not each look it up; every later proxy
                    // reuses the same EndpointAddress.
                    lock (typeof(MeasurementServiceProxy)) {
                        if (EndPointAddress == null) {
                            EndPointAddress = new EndpointAddress(ProxyEndpointsConfiguration.GetEndpointAddress(ProxyEndpointsConfiguration.ServiceName.MeasurementService));
                        }

                        // Copied to a local inside the lock so the assignment below uses the value
                        // seen under the lock.
                        tempEA = EndPointAddress;
                    }
                    // Must happen before the channel is opened or first used, since the address
                    // cannot be changed once the proxy is open.
                    this.Endpoint.Address = tempEA;
                    break;
            }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="MeasurementServiceProxy" /> class.
        /// </summary>
        /// <param name="callbackInstance">Specifies the callback instance.</param>
        /// <param name="endpointConfigurationName">Name of the endpoint configuration.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public MeasurementServiceProxy(InstanceContext callbackInstance, string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        /// <summary>
        ///     Registers client to measuring service.
        /// </summary>
        /// <param name="uniqueClientGuid">Unique client ID</param>
        /// <param name="interests">Interests of the client</param>
        public void Register(Guid uniqueClientGuid, List<string> interests) {
            this.Channel.Register(uniqueClientGuid, interests);
        }

        /// <summary>
        ///     UnRegisters client from measuring service.
        /// </summary>
        /// <param name="uniqueClientGuid">Unique client ID</param>
        public void UnRegister(Guid uniqueClientGuid) {
            this.Channel.UnRegister(uniqueClientGuid);
        }

        public void Execute(MlgOperationArgumentBase operationArg) {
            this.Channel.Execute(operationArg);
        }

    }
}
