/*
 * Routes each incoming object message to the object and instance that should answer it, and turns
 * failures into error replies. The constructor fills a table from the module-object and
 * host-application-object singletons, keyed by each object's ObjectId. GetResponse finds the
 * object by ObjectId, checks the instance id, then passes the command code, extension and data to
 * that instance's GetResponse. An unknown object gives an UnsupportedObject reply and an unknown
 * instance gives an UnsupportedInstance reply. Any exception is logged and answered with
 * ObjectSpecificError. ObjectCollection exposes the same dictionary the router reads, so changes
 * made through it change routing.
 */
using System;
using System.Collections.Generic;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Anybus;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkConfiguration;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkEthernet;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkProfibus;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkProfinetIo;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.ApplicationData;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Ethernet;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.EthernetIp;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Modbus;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Profibus;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.ProfinetIo;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel
{
    /// <inheritdoc cref="IModuleObjects" />
    internal class ModuleObjects : IModuleObjects
    {
        /// <summary>
        /// Each key is the object's own ObjectId. The collection initializer uses Add, so two
        /// objects with the same id would throw during construction.
        /// </summary>
        private readonly Dictionary<ObjectId, IObjectBase> _objectCollection;

        /// <inheritdoc />
        public IDictionary<ObjectId, IObjectBase> ObjectCollection => _objectCollection;

        /// <summary>
        /// Each property read in the initializer returns that object's singleton, creating it if
        /// needed. Building this class therefore runs every object constructor, including its
        /// instance registration.
        /// </summary>
        internal ModuleObjects()
        {
            // An object left out of this table is answered with UnsupportedObject even though
            // its property still returns it.
            _objectCollection = new Dictionary<ObjectId, IObjectBase>
            {
                {AnybusObject.ObjectId, AnybusObject},
                {NetworkObject.ObjectId, NetworkObject},
                {NetworkConfigurationObject.ObjectId, NetworkConfigurationObject},
                {NetworkEthernetObject.ObjectId, NetworkEthernetObject},
                {NetworkProfibusObject.ObjectId, NetworkProfibusObject},
                {NetworkProfinetIoObject.ObjectId, NetworkProfinetIoObject},
                {ApplicationDataObject.ObjectId, ApplicationDataObject},
                {EthernetObject.ObjectId, EthernetObject},
                {EthernetIpObject.ObjectId, EthernetIpObject},
                {ModbusObject.ObjectId, ModbusObject},
                {ProfibusObject.ObjectId, ProfibusObject},
                {ProfinetIoObject.ObjectId, ProfinetIoObject}
            };
        }

        /// <inheritdoc />
        public IAnybusObject AnybusObject => AnybusModuleObjects.Anybus.AnybusObject.SingletonInstance;

        /// <inheritdoc />
        public INetworkObject NetworkObject => AnybusModuleObjects.Network.NetworkObject.SingletonInstance;

        /// <inheritdoc />
        public INetworkConfigurationObject NetworkConfigurationObject => AnybusModuleObjects.NetworkConfiguration.NetworkConfigurationObject.SingletonInstance;

        /// <inheritdoc />
        public INetworkEthernetObject NetworkEthernetObject => AnybusModuleObjects.NetworkEthernet.NetworkEthernetObject.SingletonInstance;

        /// <inheritdoc />
        public INetworkProfibusObject NetworkProfibusObject => AnybusModuleObjects.NetworkProfibus.NetworkProfibusObject.SingletonInstance;

        /// <inheritdoc />
        public INetworkProfinetIoObject NetworkProfinetIoObject => AnybusModuleObjects.NetworkProfinetIo.NetworkProfinetIoObject.SingletonInstance;

        /// <inheritdoc />
        public IApplicationDataObject ApplicationDataObject => HostApplicationObjects.ApplicationData.ApplicationDataObject.SingletonInstance;

        /// <inheritdoc />
        public IEthernetObject EthernetObject => HostApplicationObjects.Ethernet.EthernetObject.SingletonInstance;

        /// <inheritdoc />
        public IEthernetIpObject EthernetIpObject => HostApplicationObjects.EthernetIp.EthernetIpObject.SingletonInstance;

        /// <inheritdoc />
        public IModbusObject ModbusObject => HostApplicationObjects.Modbus.ModbusObject.SingletonInstance;

        /// <inheritdoc />
        public IProfibusObject ProfibusObject => HostApplicationObjects.Profibus.ProfibusObject.SingletonInstance;

        /// <inheritdoc />
        public IProfinetIoObject ProfinetIoObject => HostApplicationObjects.ProfinetIo.ProfinetIoObject.SingletonInstance;

        /// <inheritdoc />
        public IObjectMessage GetResponse(IObjectMessage message)
        {
            // The try covers the lookups and the handler call, so an exception from any object's
            // GetResponse becomes an error reply instead of leaving this method.
            try
            {
                // The object id is checked before the instance id, so an unknown object reports
                // UnsupportedObject even if the instance id is also bad.
                if (ObjectCollection.ContainsKey(message.Command.ObjectId))
                {
                    var objectBase = ObjectCollection[message.Command.ObjectId];
                    // Instance 0 is always registered by ObjectBase, so a message for instance 0
                    // goes to the object itself.
                    if (objectBase.HasInstance(message.Command.InstanceId))
                    {
                        // For instance 0 this calls the object's own override. For example,
                        // Ethernet instance 1 with set-attribute NetworkStatus reaches
                        // EthernetInstance.
                        return objectBase.GetInstance(message.Command.InstanceId).GetResponse(
                            message.Command.CommandCode,
                            message.Command.CommandExtension,
                            message.MessageData);
                    }
                    // The reply reuses the incoming command, sets the constructor's flag argument
                    // to true, and carries the one-byte error code as its data.
                    return new ObjectMessage(message.Command, ObjectMessageType.Response, true, new[] {(byte) CommandErrorCode.UnsupportedInstance});
                }
                return new ObjectMessage(message.Command, ObjectMessageType.Response, true, new[] {(byte) CommandErrorCode.UnsupportedObject});
            }
            catch (Exception exception)
            {
                // The command is written into the log text using its string form.
                AnybusLogger.Exception(exception, $"An error occured while getting the response for {message.Command}.");
                // Every exception gets the same error code, whatever its type or which object
                // threw it.
                return new ObjectMessage(message.Command, ObjectMessageType.Response, true, new[] {(byte) CommandErrorCode.ObjectSpecificError});
            }
        }
    }
}
