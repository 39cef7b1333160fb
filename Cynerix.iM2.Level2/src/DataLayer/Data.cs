using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Cynerix.iM2.Level2.DataLayer
{
    /// <summary>
    /// Class that is used as an object for synchronization between Level1, Level2 and Level3.
    /// </summary>
    public class Data
    {
        /// <summary>
        /// One Data object per weighing place; lists and properties are replaced by Reset and
        /// Initialize.
        /// </summary>
        private IList<Sample> samples = new List<Sample>();
        private IList<Result> results = new List<Result>();
        private Dictionary<string, object> properties = new Dictionary<string, object>();

        public int PlaceId { get; set; }

        /// <summary>
        /// Gets the samples of the L2 data object.
        /// </summary>
        public ReadOnlyCollection<Sample> Samples => new ReadOnlyCollection<Sample>(samples);

        /// <summary>
        /// Gets the results of the L2 data object.
        /// </summary>
        public ReadOnlyCollection<Result> Results => new ReadOnlyCollection<Result>(results);

        /// <summary>
        /// Gets the properties used by Level2.
        /// </summary>
        public ReadOnlyCollection<KeyValuePair<string, object>> Properties => new ReadOnlyCollection<KeyValuePair<string, object>>(properties.ToList());

        /// <summary>
        /// Gets the time measurement was started.
        /// </summary>
        public DateTime MeasurementStartedTime { get; private set; }

        /// <summary>
        /// Gets the time measurement was stopped.
        /// </summary>
        public DateTime MeasurementStoppedTime { get; private set; }

        /// <summary>
        /// Sets the value of the property.
        /// </summary>
        /// <param name="propertyName">Name of the property to be changed.</param>
        /// <param name="value">Value to be set.</param>
        public void SetProperty(string propertyName, object value)
        {            
            // Setting null removes the property, so null is never stored; a removed name reads as
            // Unused in TryGetProperty.
            if (value == null)
            {
                if (properties.ContainsKey(propertyName))
                {
                    properties.Remove(propertyName);
                }
            }
            else
            {
                //Adds does not check whether entry exists thus we need to check this
                if (properties.ContainsKey(propertyName))
                    properties[propertyName] = value;
                else
                    properties.Add(propertyName, value);
            }
        }

        /// <summary>
        /// Sets the value of the property for the specific channel of the loadcell.
        /// 
        /// !NOTE
        /// This method is a special case for properties with multiple channel to reduce code amount related with parsing propertyName.
        /// Otherwise SetProperty(string propertyName, object value) method should be used for all other properties.           
        /// </summary>
        /// <param name="propertyName">Name of the property to be changed.</param>
        /// <param name="channel">Channel of load cell.</param>
        /// <param name="value">Value to be set.</param>
        public void SetProperty(string propertyName, int channel, object value)
        {
            // Channel properties are stored under "name_channel", for example "Weight_2"; the same
            // key can also be reached with the plain overloads.
            SetProperty(string.Format("{0}_{1}", propertyName, channel), value);
        }

        /// <summary>
        /// Gets the property of specific property name.
        /// Throws KeyNotFoundException exception if property doesn't exists.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Value of property.</returns>
        public object GetProperty(string propertyName)
        {
            if (properties.ContainsKey(propertyName))
            {
                return properties[propertyName];
            }

            // GetProperty throws when the key is missing; use TryGetProperty when absence is
            // expected.
            throw new KeyNotFoundException(propertyName);
        }

        /// <summary>
        /// Gets the property of specific property name and channel.
        ///  
        /// !NOTE
        /// This method is a special case for properties with multiple channel to reduce code amount related with parsing propertyName.
        /// Otherwise GetProperty(string propertyName) method should be used for all other properties.   
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="channel">Channel of load cell.</param>
        /// <returns>Value of property.</returns>
        public object GetProperty(string propertyName, int channel)
        {
            return GetProperty(string.Format("{0}_{1}", propertyName, channel));
        }

        /// <summary>
        /// Gets the property of specific property name.
        /// Return DataState.Unused if property doesn't exists.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">Value of property.</param>
        /// <returns>Data state. In the Unused state value of property is set to null.</returns>
        public DataState TryGetProperty(string propertyName, out object value)
        {
            value = null;

            if (properties.ContainsKey(propertyName))
            {
                value = properties[propertyName];
                return DataState.Valid;
            }

            return DataState.Unused;
        }

        /// <summary>
        /// Gets the property of specific property name and channel.
        /// Return DataState.Unused if property doesn't exists.
        /// 
        /// !NOTE
        /// This method is a special case for properties with multiple channel to reduce code amount related with parsing propertyName.
        /// Otherwise TryGetProperty(string propertyName, out object value) method should be used for all other properties.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="channel">Channel of load cell.</param>
        /// <param name="value">Value of property.</param>
        /// <returns>Data state. In the Unused state value of property is set to null.</returns>
        public DataState TryGetProperty(string propertyName, int channel, out object value)
        {
            return TryGetProperty(string.Format("{0}_{1}", propertyName, channel), out value);
        }

        /// <summary>
        /// Adds a new sample to the list of all samples.
        /// </summary>
        /// <param name="sample"></param>
        public void AddSample(Sample sample)
        {
            samples.Add(sample);
        }

        /// <summary>
        /// Adds a new result to the list of all results.
        /// </summary>
        /// <param name="result"></param>
        public void AddResult(Result result)
        {
            results.Add(result);
        }

        /// <summary>
        /// Sets the property MeasurementStartedTime.
        /// </summary>
        public void MeasurementIsStarted()
        {
            // Local time, not UTC.
            MeasurementStartedTime = DateTime.Now;
        }

        /// <summary>
        /// Sets the property MeasurementStoppedTime.
        /// </summary>
        public void MeasurementIsStopped()
        {
            MeasurementStoppedTime = DateTime.Now;
        }

        /// <summary>
        /// Initializes the L2 data object.
        /// </summary>
        public void Initialize()
        {
            if (samples == null)
            {
                samples = new List<Sample>();
            }
            if (results == null)
            {
                results = new List<Result>();
            }
            if (properties == null)
            {
                properties = new Dictionary<string, object>();
            }

            MeasurementStartedTime = DateTime.MinValue;
            MeasurementStoppedTime = DateTime.MinValue;
            return;
        }

        /// <summary>
        /// Resets the data just before a new measurement is started.
        /// </summary>
        public void Reset()
        {
            // New lists rather than Clear, so collections already handed out by Samples or Results
            // keep the old entries. Properties and the measurement times are kept.
            samples = new List<Sample>();
            results = new List<Result>();
            if (properties == null)
            {
                properties = new Dictionary<string, object>();
            }
        }
    }
}
