/*
 * Represents one channel row of an input preset as a change-notifying entity, and loads every such
 * row that belongs to a given place input preset. Each property setter stores the new value and
 * calls OnPropertyChanged with the property's name only when the value actually differs. The
 * static query method passes a parameterized SELECT to the DataManager it is given, and returns
 * the list that comes back from ExecuteSelect.
 */
namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    using System.Collections.Generic;
    using System.Text;
    using DataEngine;
    using CustomCollections;

    public class ChannelInputPreset : DataEntityBase
    {
        private int _channelInputPresetId;

        public int ChannelInputPresetId
        {
            get { return _channelInputPresetId; }
            set
            {
                // An unchanged value returns early, so assigning the same ID twice calls
                // OnPropertyChanged at most once.
                if (_channelInputPresetId == value) 
                    return;
                _channelInputPresetId = value;
                OnPropertyChanged("ChannelInputPresetId");
            }
        }

        private int _placeInputPresetId;

        public int PlaceInputPresetId
        {
            get { return _placeInputPresetId; }
            set
            {
                if (_placeInputPresetId == value) 
                    return;
                _placeInputPresetId = value;
                OnPropertyChanged("PlaceInputPresetId");
            }
        }

        private int? _channelNumber;

        public int? ChannelNumber
        {
            get { return _channelNumber; }
            set
            {
                // Lifted equality on int? treats two nulls as equal and treats null and a number
                // as different, so setting null over null is silent while setting 3 over null
                // notifies.
                if (_channelNumber == value) 
                    return;
                _channelNumber = value;
                OnPropertyChanged("ChannelNumber");
            }
        }

        private string _beckhoffVariableName;

        public string BeckhoffVariableName
        {
            get { return _beckhoffVariableName; }
            set
            {
                // String == compares contents, so assigning an equal string that is a separate
                // instance raises no notification.
                if (_beckhoffVariableName == value) 
                    return;
                _beckhoffVariableName = value;
                OnPropertyChanged("BeckhoffVariableName");
            }
        }

        private int? _beckhoffIndexOffset;

        public int? BeckhoffIndexOffset
        {
            get { return _beckhoffIndexOffset; }
            set
            {
                if (_beckhoffIndexOffset == value) 
                    return;
                _beckhoffIndexOffset = value;
                OnPropertyChanged("BeckhoffIndexOffset");
            }
        }

        private int _sampleSpeed;

        public int SampleSpeed
        {
            get { return _sampleSpeed; }
            set
            {
                if (_sampleSpeed == value) 
                    return;
                _sampleSpeed = value;
                OnPropertyChanged("SampleSpeed");
            }
        }

        [System.CLSCompliant(false)]
        public static List<ChannelInputPreset> SelectByPlaceInputPresetId(DataManager dm, int placeInputPresetId)
        {
            // The selected column names match the property names, and the preset ID goes in as the
            // @id parameter rather than being pasted into the SQL text.
            StringBuilder sb = new StringBuilder();
            sb.Append(
                "SELECT ChannelInputPresetId, PlaceInputPresetId, ChannelNumber, BeckhoffVariableName, BeckhoffIndexOffset, SampleSpeed ");
            sb.Append(" FROM ChannelInputPreset WHERE PlaceInputPresetId = @id ");

            // The caller owns dm; this method neither creates nor disposes it.
            return dm.ExecuteSelect<ChannelInputPreset>(sb.ToString(), new SerializableDictionary<string, object>
            {
                {"@id", placeInputPresetId}
            });
        }
    }
}
