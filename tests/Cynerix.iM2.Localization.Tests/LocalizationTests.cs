using System.Globalization;
using Xunit;

namespace Cynerix.iM2.Localization.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void TextsByKeyFromTheResources()
        {
            // Sets the culture used by every later lookup and returns a message that names it.
            Assert.Equal("Language changed to en-US", LocalizationManager.UpdateValues(new CultureInfo("en-US")));
            Assert.Equal("Value must be between [1;5]!", LocalizationManager.GetTranslatedText("ValueMustBeBetweenAnd", "[1;5]"));
            // With no argument given, the {0} placeholder comes back unformatted.
            Assert.Equal("should be in range {0}", LocalizationManager.GetTranslatedText("InRange"));
            // A key without a text comes back as it is.
            Assert.Equal("NoSuchKey", LocalizationManager.GetTranslatedText("NoSuchKey"));
        }
    }
}
