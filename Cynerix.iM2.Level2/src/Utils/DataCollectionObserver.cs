namespace Cynerix.iM2.Level2.Utils
{
    /// <summary>
    /// Represents an observr for DataObjectBase's that belong to DataCollection.
    /// </summary>
    public class DataCollectionObserver : DataObserverBase
    {
        /// <summary>
        /// Initializes a new <see cref="DataCollectionObserver"/> instance.
        /// </summary>
        /// <param name="dataCollection">An instance of <see cref="DataCollection"/> to observe.</param>
        public DataCollectionObserver(DataCollection dataCollection)
            : base(dataCollection)
        {
        }

        /// <summary>
        /// Handles the ValueChanged event of the DataCollection.
        /// </summary>
        /// <param name="sender">Publisher instance.</param>
        /// <param name="item">An instance of <see cref="DataItem"/>.</param>
        /// <param name="offset">Starting index of the data changed.</param>
        protected override void DataCollection_DataItemValueChanged(object sender, DataItem item, int offset)
        {
            if (sender == DataCollection)
            {
                // The whole collection is encoded again on every single item change, so listeners
                // always receive a complete image starting at offset 0.
                var buffer = new byte[DataCollection.Capacity];

                // copy value to buffer
                DataCollection.Apply(buffer, 0);

                OnDataChanged(buffer, 0);
            }
        }
    }
}
