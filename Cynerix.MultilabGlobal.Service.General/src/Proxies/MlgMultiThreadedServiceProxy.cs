/*
 * WCF client for the multithreaded contract: each method forwards its call to the service channel.
 * The three measurement-view queries first set the binding's send timeout to
 * WcfConstants.OperationExport. The parameterless constructor keeps the configured endpoint for
 * Local and Viewer clients. For other client types it points the endpoint at an address resolved
 * once through ProxyEndpointsConfiguration and cached in a static field shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Service.General.Proxies
{
    public class MlgMultiThreadedServiceProxy : ClientBase<IMlgMultiThreadedContract>, IMlgMultiThreadedContract
    { 
        /// <summary>
        /// Resolved remote address shared by all instances; it is set on first use under a lock on
        /// the proxy type and is not reassigned afterwards.
        /// </summary>
        private static EndpointAddress EndPointAddress;

        public MlgMultiThreadedServiceProxy()
        {
            // check whether local or remote client
            var mlgClientType = Utils.Utils.GetMlgClientTypeFromConfiguration();

            switch (mlgClientType)
            {
                case MlgClientType.Local:
                case MlgClientType.Viewer:
                    //use address defined in config file
                    break;
                default:
                    EndpointAddress endPoint = null;
                    // Copying the cached address into a local under the lock means it is resolved
                    // only once, even when several proxies are created concurrently; the endpoint
                    // itself is assigned outside the lock.
                    lock (typeof(MlgMultiThreadedServiceProxy))
                    { 
                        if (EndPointAddress == null)
                        {
                            // GetEndpointAddress can throw InvalidOperationException when no
                            // matching endpoint is configured; the exception leaves the
                            // constructor and the static field stays null.
                            EndPointAddress = new EndpointAddress(ProxyEndpointsConfiguration.GetEndpointAddress(ProxyEndpointsConfiguration.ServiceName.MultiThreadedService));
                        }

                        endPoint = EndPointAddress;
                    }

                    Endpoint.Address = endPoint;
                    break;
            }
        }

        /// <summary>
        /// Uses the named endpoint configuration and the given address directly, skipping the
        /// client-type check and the cached address.
        /// </summary>
        public MlgMultiThreadedServiceProxy(String endpointConfigurationName, EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress)
        {
        }

        public Tuple<byte[], int> GetMeasurementInfoViewsBCPFiltered(List<string> applicationDisplayNames, List<Places> places, List<MeasurementType> measurementTypes, bool exportOnlyErrors, string heatNumber, DateTime dateFrom, DateTime dateTill, List<string> evaluationIds, bool includeSamples, bool includeErrorMessages, string timestampFormat, bool exportInsulation, bool exportCjc)
        {
            // Raises the binding's send timeout to the export value before the call;
            // GetAllUserWarnings, GetCurrentMeasurementInterval and GetServerDateTime do not set
            // it.
            Endpoint.Binding.SendTimeout = WcfConstants.OperationExport;
            return Channel.GetMeasurementInfoViewsBCPFiltered(applicationDisplayNames, places, measurementTypes, exportOnlyErrors, heatNumber, dateFrom, dateTill,  evaluationIds, includeSamples, includeErrorMessages, timestampFormat, exportInsulation, exportCjc);
        }

        public Tuple<byte[], int> GetMeasurementInfoViewsBCPSelection(List<string> measurementIds, List<string> evaluationIds, bool includeSamples, string timestampFormat, bool exportInsulation, bool exportCjc, bool exportOnlyErrors, bool exportErrorMessages)
        {
            Endpoint.Binding.SendTimeout = WcfConstants.OperationExport;
            return Channel.GetMeasurementInfoViewsBCPSelection(measurementIds, evaluationIds, includeSamples, timestampFormat, exportInsulation, exportCjc, exportOnlyErrors, exportErrorMessages);
        }

        public List<UserWarning> GetAllUserWarnings()
        {
            return Channel.GetAllUserWarnings();
        }

        public List<MeasurementInfoView> GetMeasurementInfoViewsFiltered(int step, int from, List<MeasurementType> measurementTypes, List<string> applicationDisplayNames, DateTime dateFrom, DateTime dateTill, string heatNumber, List<Places> places, bool errorsOnly)
        {
            Endpoint.Binding.SendTimeout = WcfConstants.OperationExport;
            return Channel.GetMeasurementInfoViewsFiltered(step, from, measurementTypes, applicationDisplayNames, dateFrom, dateTill, heatNumber, places, errorsOnly);
        }

        public TimeSpan GetCurrentMeasurementInterval(Places place)
        {
            return Channel.GetCurrentMeasurementInterval(place);
        }

        public DateTime GetServerDateTime()
        {
            return Channel.GetServerDateTime();
        }
    }
}
