/*
 * Writes a property of the data container as ASCII text, looked up by name each time its bytes are
 * read.
 */
namespace Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue
{
    #region Using
    using System.Reflection;
    using System.Text;
    #endregion

    internal class ValueTextTelegramChunk : ITelegramChunk
    {
        private readonly string _propertyName;
        private readonly object _dataContainer;

        public ValueTextTelegramChunk(string propertyName, object dataContainer)
        {
            this._propertyName = propertyName;
            this._dataContainer = dataContainer;
        }

        public static bool CanHandle(string text)
        {
            // Any text without a colon qualifies, even an empty one; the factory tries
            // ControlCharTelegramChunk before this class.
            return !text.Contains(":");
        }

        public byte[] GetBytes()
        {
            // The name matches ignoring case. A missing property or a null value yields no bytes,
            // and characters outside ASCII are encoded as '?'.
            var propertyName = this._dataContainer.GetType().GetProperty(this._propertyName,
                BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance |
                BindingFlags.FlattenHierarchy)?.GetValue(_dataContainer, null)?.ToString() ?? string.Empty;

            return Encoding.ASCII.GetBytes(propertyName);
        }
    }
}
