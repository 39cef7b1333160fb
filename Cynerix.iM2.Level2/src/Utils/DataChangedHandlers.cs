namespace Cynerix.iM2.Level2.Utils
{
    /// <summary>
    /// Arguments for DataChanged event handler.
    /// </summary>
    /// <param name="sender">Sender object.</param>
    /// <param name="data">The new data.</param>
    /// <param name="offset">Offset of the changed item in the array.</param>
    public delegate void DataChangedHandler (object sender, byte [] data, int offset);

    /// <summary>
    /// Arguments for DataItemValueChanged event handler.
    /// </summary>
    /// <param name="sender">Sender object.</param>
    /// <param name="item">The new DataItem.</param>
    /// <param name="offset">Offset of the changed item in the array.</param>
    public delegate void DataItemValueChangedHandler (object sender, DataItem item, int offset);

    /// <summary>
    /// Arguments for DataItemsChanged event handler.
    /// </summary>
    /// <param name="sender">Sender object.</param>
    /// <param name="items">The new DataItems.</param>
    public delegate void DataItemsValueChangedHandler (object sender, DataItem [] items);
}
