using System.IO;
using System.Runtime.Serialization;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Status;
using Xunit;

namespace Cynerix.MultilabGlobal.Service.General.Tests
{
    public class ArgumentTests
    {
        [Fact]
        public void ArgumentRoundTripsThroughTheContractOfItsBaseType()
        {
            // IMeasurementContract.Execute and the client callback name only the base type.
            MlgOperationArgumentBase sent = StatusWord.StatusWordChanged(Places.Place1);
            var serializer = new DataContractSerializer(typeof(MlgOperationArgumentBase));

            var stream = new MemoryStream();
            serializer.WriteObject(stream, sent);
            stream.Position = 0;
            var received = Assert.IsType<MlgOperationArgumentStatusWordChanged>(serializer.ReadObject(stream));

            Assert.Equal(Places.Place1, received.Place);
            Assert.Equal(StatusWord.Instance.Place1StatusWord, received.StatusWord);

            // The serial mode does not travel; it is read back from the two flags that do.
            foreach (var mode in new[] { MlgOperationArgumentOutputSettingsSerial.SerialModes.TTY, MlgOperationArgumentOutputSettingsSerial.SerialModes.RS232 })
            {
                stream = new MemoryStream();
                serializer.WriteObject(stream, new MlgOperationArgumentOutputSettingsSerial { SerialMode = mode });
                stream.Position = 0;
                Assert.Equal(mode, Assert.IsType<MlgOperationArgumentOutputSettingsSerial>(serializer.ReadObject(stream)).SerialMode);
            }
        }
    }
}
