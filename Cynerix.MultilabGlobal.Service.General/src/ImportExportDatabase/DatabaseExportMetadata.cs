using System;
using System.IO;
using Newtonsoft.Json;

namespace Cynerix.MultilabGlobal.Service.General.ImportExportDatabase
{
    /// <summary>
    /// The Metadata.json beside MLGDB.bak in a database export (the general service's GetDatabase
    /// writes it, the restore reads it): the schema version the backup was taken at, so a backup
    /// from a newer version is refused.
    /// </summary>
    public class DatabaseExportMetadata
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.VersionConverter))]
        public Version DatabaseVersion { get; set; }

        public DateTime CreatedOn { get; set; }

        public void Serialize(string file)
        {
            File.WriteAllText(file, JsonConvert.SerializeObject(this));
        }

        public static DatabaseExportMetadata Deserialize(string file)
        {
            return JsonConvert.DeserializeObject<DatabaseExportMetadata>(File.ReadAllText(file));
        }
    }
}
