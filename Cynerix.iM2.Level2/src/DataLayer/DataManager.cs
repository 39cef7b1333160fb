using Cynerix.iM2.Instrument.Common;
using System;
using System.Collections.Generic;
using Cynerix.iM2.Level2.Entities;


namespace Cynerix.iM2.Level2.DataLayer
{
    /// <summary>
    /// Holds the global data object so that it can be accessed from different parts of the application.
    /// </summary>
    public class DataManager
    {
        /// <summary>
        /// The default manager has two places.
        /// </summary>
        public DataManager() : this(2) {}

        private List<Data> dataCache = new List<Data>();

        public DataManager(int nrOfPlaces)
        {
            if (nrOfPlaces < 1)
            {
                throw new ArgumentException("Number of places must be greater than zero");
            }

            for (int i = 0; i < nrOfPlaces; i++)
            {
                // PlaceId is the index in the cache, so callers index by PlaceID directly.
                dataCache.Add(new Data { PlaceId = i });
            }

            InitialiseData();
        }

        /// <summary>
        /// Gets the data cache containing one data class for each place.
        /// </summary>
        public List<Data> DataCache
        {
            get
            {
                return dataCache;
            }
        }

        /// <summary>
        /// Gets the telegram data.
        /// </summary>
        /// <param name="telegram">Telegram.</param>
        /// <param name="index">Index.</param>
        /// <returns>Data telegram.</returns>
        public byte[] GetTelegramData(Telegram telegram, int index)
        {
            // An index outside 0 to count-1 throws ArgumentOutOfRangeException; the same holds for
            // every PlaceID lookup below.
            return telegram.GetData(dataCache[index]);
        }

        /// <summary>
        /// Should be used an this is to be used an initialisation of all the places.
        /// </summary>
        public void InitialiseData()
        {
            foreach (Data data in dataCache)
            {
                data.Initialize();
            }
        }

        /// <summary>
        /// Should be used when a method only requires to initialise one of the places.
        /// </summary>
        /// <param name="placeId">ID of the weighing pan to be changed.</param>
        public void InitialiseData(int placeId)
        {
            dataCache[placeId].Initialize();
        }

        /// <summary>
        /// Resets the data just before a new measurement is started.
        /// </summary>
        /// <param name="placeId">Place where to reset the data.</param>
        public void ResetData(int placeId)
        {
            dataCache[placeId].Reset();
        }

        /// <summary>
        /// Sets the value of the property in Level 2.
        /// </summary>
        /// <param name="e">Event that holds the new value of the property.</param>
        public void SetProperty(InstrumentPropertyEventArgs e)
        {
            // Channel-specific events are checked first, so they are stored under the
            // "name_channel" key instead of the plain key.
            var channelArgs = e as ChannelPropertyEventArgs;
            if (channelArgs != null)
            {
                dataCache[channelArgs.PlaceID].SetProperty(e.Key, channelArgs.ChannelId, e.Value);
                return;
            }

            dataCache[e.PlaceID].SetProperty(e.Key, e.Value);
        }

        /// <summary>
        /// Adds an instrument sample to the list of all samples.
        /// </summary>
        /// <param name="instrumentSample">Instrument sample generated in Level 1 and passed to level 2.</param>
        public void AddSample(InstrumentSampleEventArgs instrumentSample)
        {
            dataCache[instrumentSample.PlaceID].AddSample(instrumentSample.Sample);
        }

        /// <summary>
        /// Adds an instrument result to the list of all results.
        /// </summary>        
        /// <param name="instrumentResult">Instrument result generated in Level 1 and passed to level 2. </param>
        public void AddResult(InstrumentResultEventArgs instrumentResult)
        {
            dataCache[instrumentResult.PlaceID].AddResult(instrumentResult.Result);
        }

        /// <summary>
        /// Sets the property MeasurementStartedTime in Level 2.
        /// </summary>
        /// <param name="instrumentArgs">New start time of the measurement.</param>
        public void MeasurementIsStarted(InstrumentEventArgs instrumentArgs)
        {
            dataCache[instrumentArgs.PlaceID].MeasurementIsStarted();
        }

        /// <summary>
        /// Sets the property MeasurementStoppedTime in Level 2.
        /// </summary>
        /// <param name="instrumentArgs">New stop time of the measurement.</param>
        public void MeasurementIsStopped(InstrumentEventArgs instrumentArgs)
        {
            dataCache[instrumentArgs.PlaceID].MeasurementIsStopped();
        }

        /// <summary>
        /// Indexer so that when you use the dataManager class you can use dataManager[placeID] to get the correct data.
        /// </summary>
        public Data this[int placeId]
        {
            get
            {
                return dataCache[placeId];
            }
        }
    }
}
