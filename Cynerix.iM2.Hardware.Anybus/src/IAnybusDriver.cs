/*
 * Public driver contract: size the input and output buffers, start, set output data, read the
 * module configuration, and raise DataReceived and DataRequest events; it is disposable.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.DataHandling;

namespace Cynerix.iM2.Hardware.Anybus
{
    public interface IAnybusDriver : IDisposable
    {
        event EventHandler<DataArgs> DataReceived;

        event EventHandler<DataArgs> DataRequest;

        void InitializeInputFields(ushort bufferSize);

        void InitializeOutputFields(ushort bufferSize);

        void Start();

        IAnybusModuleConfiguration Settings { get; }

        void SetOutputData(byte[] data);
    }
}
