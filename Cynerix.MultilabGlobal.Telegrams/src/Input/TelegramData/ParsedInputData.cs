/*
 * Holds the plain data produced from input telegrams: the ASCII fields filled by
 * InputTelegram.Parse, and a pairing of those fields with named per-place values.
 */
using Place = Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Telegrams.Input.TelegramData
{
    /// <summary>
    /// Parse fills these properties in offset order, and it sets SettingsPreset only for
    /// long-format telegrams.
    /// </summary>
    public class AsciiTelegramInputData
    {
        public string Header { get; set; }
        public string ProtocolVerson { get; set; }
        public StatusFormat StatusFormat { get; set; }
        public Place.Places RequestedPlace { get; set; }
        public string HeatNumber { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string SettingsPreset { get; set; }
    }

    public class RegisterTelegramInputData
    {
        /// <summary>
        /// Stores the references it is given as they are, without checking either argument for
        /// null.
        /// </summary>
        public RegisterTelegramInputData(AsciiTelegramInputData asciiTelegramInputData,
            VariableDataItem[] variableDataItems)
        {
            AsciiTelegramInputData = asciiTelegramInputData;
            VariableDataItems = variableDataItems;
        }

        public AsciiTelegramInputData AsciiTelegramInputData { get; }
        public VariableDataItem[] VariableDataItems { get; }
    }

    public class VariableDataItem
    {
        /// <summary>
        /// Each item is one named float value for one place and cannot be changed after
        /// construction.
        /// </summary>
        public VariableDataItem(Place.Places place, string name, float value)
        {
            Place = place;
            Name = name;
            Value = value;
        }

        public Place.Places Place { get; }
        public string Name { get; }
        public float Value { get; }
    }
}
