using System;
using Cynerix.iM2.Hardware.Anybus;
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.DataHandling;

namespace Cynerix.iM2.Level2.PhysicalLayer.Hms
{
    /// <summary>
    /// A register bus on an HMS Anybus CompactCom module on a serial port: the register image is the module's
    /// output process data, and its input process data is read like any received data. The module is started on
    /// the first write, when the settings given after construction are known.
    /// </summary>
    public abstract class HmsAnybusBase : BusBase
    {
        /// <summary>The process image in each direction: 128 bytes (EtherNet/IP default, PROFIBUS 8 modules of 16).</summary>
        public const ushort BufferSize = 128;

        private IAnybusDriver _driver;

        protected HmsAnybusBase()
            : base(BufferSize, false)
        {
        }

        public string PortName { get; set; }

        protected abstract IAnybusModuleConfiguration CreateModuleConfiguration();

        protected override void OnWrite(byte[] data, int offset)
        {
            if (_driver == null)
            {
                Start();
            }
            // The module takes the whole output image.
            _driver.SetOutputData(SwapLoByteHighByte ? data : (byte[])buffer.Clone());
        }

        private void Start()
        {
            IAnybusDriver driver = new AnybusDriverFactory().Create(new AnybusConfiguration { PortName = PortName, ModuleConfiguration = CreateModuleConfiguration() });
            driver.InitializeInputFields(BufferSize);
            driver.InitializeOutputFields(BufferSize);
            driver.DataReceived += Driver_DataReceived;
            driver.Start();
            _driver = driver;
            RaiseLevel2Log(string.Format("{0}: started on {1}", GetType().Name, PortName));
        }

        private void Driver_DataReceived(object sender, DataArgs e)
        {
            ProcessData(e.Value, null);
        }

        public override void CloseAndCleanUp()
        {
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (_driver != null)
            {
                _driver.DataReceived -= Driver_DataReceived;
                _driver.Dispose();
                _driver = null;
            }
            base.Dispose(disposing);
        }
    }
}
