/*
 * Keeps one physical client per configuration ID and forwards the clients' events to the
 * Level2Manager. GetPhysicalClient creates clients lazily, keyed with
 * PhysicalConfigurationEqualityComparer, and wires them to read, log and ADS input handlers only
 * when their configuration allows input. Configure and Dispose both dispose every stored client
 * and empty the map. Dispose also drops the map, after which GetPhysicalClient returns null.
 */
using System;
using System.Collections.Generic;
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.PhysicalLayer.Beckhoff;
using System.Linq;

namespace Cynerix.iM2.Level2.PhysicalLayer
{
    public class PhysicalManager : IDisposable
    {
        private readonly Level2Manager _level2Manager;
        private Dictionary<PhysicalConfiguration, IPhysicalClient> physicalConnections;
        private List<PhysicalConfiguration> physicalConfigurations;

        public PhysicalManager(Level2Manager level2Manager)
        {
            _level2Manager = level2Manager;
            physicalConnections = new Dictionary<PhysicalConfiguration, IPhysicalClient>(new PhysicalConfigurationEqualityComparer());
        }

        /// <summary>
        /// Tests each type separately, so a client implementing several of them gets every matching
        /// handler.
        /// </summary>
        private void Attach(IPhysicalClient physical)
        {
            if (physical is IPhysical)
            {
                ((IPhysical)physical).Read += PhysicalManager_Read;
            }

            if (physical is PhysicalBase)
            {
                ((PhysicalBase)physical).LogMessage += PhysicalManager_LogMessage;
            }

            if (physical is IAdsBus)
            {
                ((IAdsBus)physical).InputReceived += PhysicalManager_InputReceived;
            }
        }

        private void PhysicalManager_InputReceived(object sender, Instrument.Common.Ads.AdsInputBufferEventArgs e)
        {
            _level2Manager.NotifyDataRead(e);
        }

        private void PhysicalManager_LogMessage(object sender, string message)
        {
            _level2Manager.NotifyLogMessageReceived(new MessageEventArgs(sender, message));
        }

        private void PhysicalManager_Read(object sender, byte[] data)
        {
            _level2Manager.NotifyDataRead(new DataBufferEventArgs(sender, data));
        }

        /// <summary>
        /// A configuration whose ID is already present reuses the stored client and passes it the
        /// new configuration. Handlers are attached only when the client is first created, so a
        /// later change of AllowsInput does not alter them. With ID 0 the lookup never matches, so
        /// each call creates and adds another client.
        /// </summary>
        internal IPhysicalClient GetPhysicalClient(PhysicalConfiguration physicalConfiguration)
        {
            IPhysicalClient physicalClient = null;

            if (physicalConnections != null)
            {
                if (!physicalConnections.ContainsKey(physicalConfiguration))
                {
                    physicalClient = physicalConfiguration.CreatePhysical();
                    if (physicalConfiguration.AllowsInput)
                    {
                        Attach(physicalClient);
                    }
                    physicalConnections.Add(physicalConfiguration, physicalClient);
                }
                else
                {
                    physicalClient = physicalConnections[physicalConfiguration];
                    physicalClient.UpdateConfiguration(physicalConfiguration);
                }
            }

            return physicalClient;
        }

        internal void NotifyTwinCatRestarted(DateTime restartDateTime)
        {
            // Distinct visits each client instance once even if it is stored under several keys,
            // and ToList takes a snapshot before the loop.
            foreach (var physicalClient in physicalConnections.Values.Distinct().ToList())
            {
                // Only the clients already opened are notified; no client is created here.
                INotifyTwinCatRestarted twinCatRestartNotification = physicalClient as INotifyTwinCatRestarted;
                if (twinCatRestartNotification != null)
                {
                    twinCatRestartNotification.TwinCatRestarted(restartDateTime);
                }
            }
        }


        /// <summary>
        /// Configures the bus with the specified data configuration.
        /// </summary>
        public void Configure(List<PhysicalConfiguration> physicalConfigurations)
        {
            // No clients are created here; the next GetPhysicalClient call for each configuration
            // creates a fresh one.
            if (physicalConnections != null)
            {
                physicalConnections.Values.Distinct().ToList().ForEach(connection => connection.Dispose());
                physicalConnections.Clear();
            }
            this.physicalConfigurations = physicalConfigurations;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Both fields are set to null, so a second call only suppresses finalization again.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (physicalConnections != null)
            {
                physicalConnections.Values.Distinct().ToList().ForEach(connection => connection.Dispose());
                physicalConnections.Clear();
                physicalConnections = null;
            }
            if (physicalConfigurations != null)
            {
                physicalConfigurations.Clear();
                physicalConfigurations = null;
            }
            GC.SuppressFinalize(this);
        }
    }
}
