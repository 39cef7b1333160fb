namespace Cynerix.iM2.Level2.Utils
{
    /// <summary>
    /// Represents an observr for DataItem's that belong to DataCollection.
    /// </summary>
    public class DataItemObserver : DataObserverBase
    {
        /// <summary>
        /// Initializes a new <see cref="DataItemObserver"/> instance.
        /// </summary>
        /// <param name="dataCollection">An instance of <see cref="DataCollection"/> to observe.</param>
        public DataItemObserver(DataCollection dataCollection)
            : base(dataCollection)
        {
        }

        /// <summary>
        /// Handles the ValueChanged event of the DataCollection.
        /// </summary>
        /// <param name="sender">Publisher instance.</param>
        /// <param name="item">An instance of <see cref="DataItem"/>.</param>
        /// <param name="offset">Offset within input/ouput buffer.</param>
        protected override void DataCollection_DataItemValueChanged(object sender, DataItem item, int offset)
        {
            if (sender == DataCollection)
            {
                // Only this item's Capacity bytes are encoded; offset gives the position of the
                // item inside the whole collection buffer.
                var buffer = new byte[item.Capacity];

                // copy value to buffer
                item.Apply(buffer, 0);

                OnDataChanged(buffer, offset);
            }
        }
    }
}
