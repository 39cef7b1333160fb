namespace Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue
{
    #region Using
    using System.Reflection;
    using System.Text;
    #endregion

    internal class ValueTextTelegramChunck : ITelegramChunk
    {
        private readonly string _propertyName;
        private readonly object _dataContainer;

        public ValueTextTelegramChunck(string properyName, object dataContainer)
        {
            this._propertyName = properyName;
            this._dataContainer = dataContainer;
        }

        public static bool CanHandle(string text)
        {
            return !text.Contains(":");
        }

        public byte[] GetBytes()
        {
            var propertyName = this._dataContainer.GetType().GetProperty(this._propertyName,
                BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance |
                BindingFlags.FlattenHierarchy)?.GetValue(_dataContainer, null)?.ToString() ?? string.Empty;

            return Encoding.ASCII.GetBytes(propertyName);
        }
    }
}
