using System;

namespace Cynerix.iM2.Level2.Utils
{
    /// <summary>
    /// Watches the item changes of a DataCollection and turns them into register data (bytes and offset).
    /// </summary>
    public abstract class DataObserverBase : IDisposable
    {
        protected DataObserverBase(DataCollection dataCollection)
        {
            DataCollection = dataCollection;
            DataCollection.DataItemValueChanged += DataCollection_DataItemValueChanged;
        }

        public event DataChangedHandler DataChanged;

        public DataCollection DataCollection { get; private set; }

        protected abstract void DataCollection_DataItemValueChanged(object sender, DataItem item, int offset);

        protected void OnDataChanged(byte[] data, int offset)
        {
            DataChanged?.Invoke(this, data, offset);
        }

        public void Dispose()
        {
            DataCollection.DataItemValueChanged -= DataCollection_DataItemValueChanged;
        }
    }
}
