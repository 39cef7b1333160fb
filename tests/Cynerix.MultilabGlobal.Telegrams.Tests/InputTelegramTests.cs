using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Interfaces;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Telegrams.Input;
using Xunit;

public class InputTelegramTests
{
    private class Client : IMlgClientCallbackHandler, IMlgClientInternal
    {
        public readonly ConcurrentQueue<MlgOperationArgumentBase> Received = new ConcurrentQueue<MlgOperationArgumentBase>();
        public void Excecute(MlgOperationArgumentBase arg) { Received.Enqueue(arg); }
    }

    /// <summary>
    /// Layout: "HEN" and the version, then the StatusFormat flags as two bytes, high byte first,
    /// then the ASCII fields.
    /// </summary>
    private static byte[] Hen(string version, StatusFormat flags, string rest)
    {
        var bytes = new List<byte>(Encoding.ASCII.GetBytes("HEN" + version));
        bytes.Add((byte)((ushort)flags >> 8));
        bytes.Add((byte)flags);
        bytes.AddRange(Encoding.ASCII.GetBytes(rest));
        return bytes.ToArray();
    }

    [Fact]
    public void HenTelegramSetsTheHeatNumberAndActivatesThePreset()
    {
        // Length 3 + 2 + 2 + 9 + 8 + 8 + 8 = 40. The first char of "BAB123   " is read as the
        // place (Place2 here), and the rest is trimmed to "AB123".
        byte[] telegram = Hen("02", StatusFormat.Heatnumber | StatusFormat.SettingsPreset, "BAB123   " + "20240131" + "12:30:00" + "PRESET7 ");
        // The length must follow from the first five bytes, "HEN02", before the flag bytes have
        // arrived.
        Assert.Equal(40, new InputTelegram().GetTelegramLength(new Queue<byte>(telegram.Take(5))));

        var data = new InputTelegram().Parse(telegram);
        Assert.Equal(Places.Place2, data.RequestedPlace);
        Assert.Equal("AB123", data.HeatNumber);

        var client = new Client();
        var id = Guid.NewGuid();
        // Only the two argument types listed here, matched by upper-case full name, are delivered
        // to this client.
        MlgClientManager.Instance.RegisterClient(client, id, new[] { typeof(MlgOperationArgumentHeatNumber), typeof(MlgOperationArgumentLevel2ActivateSetRequest) }
            .Select(t => t.FullName.ToUpperInvariant()).ToList());
        try
        {
            Level2InputExecutor.ExecuteAsciiInputTelegram(data);

            Assert.Contains(HeatNumberServerManager.Instance.GetAllHeatNumbers(), h => h.Place == Places.Place2 && h.HeatNumber == "AB123");
            // Delivery is asynchronous, so wait up to 5 s for both arguments.
            Assert.True(SpinWait.SpinUntil(() => client.Received.Count == 2, 5000));
            Assert.Equal("PRESET7", client.Received.OfType<MlgOperationArgumentLevel2ActivateSetRequest>().Single().PresetName);
            Assert.Equal("AB123", client.Received.OfType<MlgOperationArgumentHeatNumber>().Single().HeatNumberInfo.HeatNumber);
        }
        finally
        {
            // The manager is a process-wide singleton, so the client must be removed even when an
            // assertion fails.
            MlgClientManager.Instance.UnregisterClient(id);
        }
    }

    [Fact]
    public void ShortTelegramForAllPlacesOrWithABadHeader()
    {
        // Without the preset field the length is 3 + 2 + 2 + 9 + 8 + 8 = 32. A leading '0' selects
        // Places.All.
        byte[] telegram = Hen("01", StatusFormat.Heatnumber, "0AB123   " + "20240131" + "12:30:00");
        Assert.Equal(32, new InputTelegram().GetTelegramLength(new Queue<byte>(telegram)));
        Assert.Equal(Places.All, new InputTelegram().Parse(telegram).RequestedPlace);

        telegram[0] = (byte)'X';
        // The header error is wrapped in the general input-telegram message.
        var e = Assert.Throws<ApplicationException>(() => new InputTelegram().Parse(telegram));
        Assert.StartsWith("failure parsing input telegram: failure parsing Header", e.Message);
    }
}
