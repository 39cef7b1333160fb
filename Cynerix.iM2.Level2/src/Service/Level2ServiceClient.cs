/*
 * Gives callers a typed proxy for ILevel2Service: each constructor hands its choice of endpoint
 * (configuration name, endpoint description, or binding plus address) to ClientBase, and each
 * service operation forwards to the channel that ClientBase builds.
 */
namespace Cynerix.iM2.Level2.Service
{
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;

    /// <summary>
    /// A thin pass-through to the WCF channel that ClientBase provides; faults and communication
    /// errors reach the caller unchanged.
    /// </summary>
    public class Level2ServiceClient : ClientBase<ILevel2Service>, ILevel2Service
    {
        /// <summary>
        /// The name must match an endpoint element in the application's WCF client configuration.
        /// </summary>
        public Level2ServiceClient(string endpointConfigurationName) : base(endpointConfigurationName)
        {
        }

        public Level2ServiceClient(ServiceEndpoint serviceEndpoint) : base(serviceEndpoint)
        {
        }

        public Level2ServiceClient(string endpointConfigurationName, EndpointAddress remoteEndpoint) : base(endpointConfigurationName, remoteEndpoint)
        {
        }

        public Level2ServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress)
        {
        }

        public Level2ServiceClient(Binding binding, EndpointAddress remoteEndpoint) : base(binding, remoteEndpoint)
        {
        }

        public Level2Configuration GetLevel2Configuration()
        {
            return Channel.GetLevel2Configuration();
        }

        /// <summary>
        /// The whole configuration graph is serialized by its data contract and sent in one call.
        /// </summary>
        public void Update(Level2Configuration config)
        {
            Channel.Update(config);
        }
    }
}
