using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System;

namespace Cynerix.MultilabGlobal.Service.Instrument.DataInputSource
{
    /// <summary>
    /// Defines data input source adapter interface
    /// </summary>
    /// <typeparam name="T">Data to be provided from the data source</typeparam>
    public interface IDataInputSource<T>
    {
        /// <summary>
        /// Initializes data input source using data source configuration instance.
        /// </summary>
        /// <param name="configuration">Data source configuration instance</param>
        /// <param name="destinationAction">Data destination action</param>
        void InitializeSource(DataSourceConfiguration configuration, Action<T> destinationAction);

        /// <summary>
        /// Cleans resources used by the data adapter
        /// </summary>
        void CleanUpSource();
    }
}
