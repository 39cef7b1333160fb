/*
 * Holds one static set of Json.NET settings that drop null properties, lower-case names and write
 * enums as names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Cynerix.IoT.CloudMessages.NewtonsoftSerialization
{
    internal class LowerCaseContractResolver : DefaultContractResolver
    {
        protected override string ResolvePropertyName(string propertyName)
        {
            // DeviceId becomes deviceid, so properties differing only in case map to one name.
            return propertyName.ToLower();
        }
    }

    public static class SerializerOptions
    {
        public static JsonSerializerSettings Options { get; }

        static SerializerOptions()
        {
            Options = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new LowerCaseContractResolver(),
                Formatting = Formatting.None
            };

            // Without this converter, enums would serialize as their integer values.
            Options.Converters.Add(new StringEnumConverter());
        }
    }
}
