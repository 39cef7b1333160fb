/*
 * Keeps the on/off state of a fixed set of preview features defined in code and persists it as
 * JSON at a fixed file path. Each public method takes the same lock and then loads the cache once
 * per process. Stored entries that match a definition by name supply the Enabled flag, and
 * definitions absent from the file are added from their defaults. Save changes one feature and
 * rewrites the whole file, while reads use only the in-memory list, so edits made to the file
 * after the first load are not seen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.PreviewFeatures.Serialization;
using Cynerix.iM2.Logging;
using Newtonsoft.Json;

namespace Cynerix.MultilabGlobal.Service.General.PreviewFeatures
{
    public static class PreviewFeatureManager
    {
        /// <summary>
        /// Guards _features and the file write; CacheFeaturesFromDatabase relies on being called
        /// while this lock is held.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// Null until the first load and never reset afterwards, so the file is read at most once
        /// per process.
        /// </summary>
        private static List<PreviewFeature> _features = null;

        /// <summary>
        /// These definitions decide which features exist; a stored entry whose name matches none of
        /// them is dropped on load.
        /// </summary>
        private static readonly FeatureDefinition[] FeatureDefinitions = new[]
        {
            new FeatureDefinition
            {
                Feature = Features.BathLevelEmfRecordHighFrequencySamples,
                Name = "Save high frequency samples for BathLevel EMF",
                Description = "Record samples at a higher frequency to diagnose BathLevel EMF detection. Works only when BathLevel EMF is enabled!" +
                              "\r\n- Wired: sample rate of 250hz. Only during the detection of BathLevel EMF." +
                              "\r\n- Wireless: sample rate of 50hz. During the entire measurement." +
                              "\r\nEffective as of the next measurement." +
                              "\r\nCAUTION: this will affect the database size and performance significantly!"
            },
            new FeatureDefinition
            {
                Feature = Features.LogWirelessConnections,
                Name = "Log all wireless connections",
                Description = "Creates additional log files 'wirelessConnections.log' and 'wirelessConnectionsPing.log'." +
                              "\r\nAll connect, disconnects and failed pings will be logged for Qube and RemoteDisplay." +
                              "\r\nEffective immediately."
            },
            new FeatureDefinition
            {
                Feature = Features.LogEmfChannelForTempOnlyMeasurement,
                Name = "Save EMF channel for Temperature-only measurements",
                Description = "Saves the EMF channel for a Temperature-only measurement." +
                              "\r\nEffective immediately."
            },
            new FeatureDefinition
            {
                Feature = Features.SuppressBathLevelEmfLicenseWarnings,
                Name = "Suppress warnings BathLevel EMF license",
                Description = "Suppress all warnings related to BathLevel EMF License." +
                              "\r\nEffective immediately."
            },
            new FeatureDefinition
            {
                Feature = Features.LogLevel2StatusByteChanges,
                Name = "Log Level2 StatusBytes to CSV file",
                Description = "Create a CSV file with an easier way to diagnose StatusByte changes." +
                              "\r\nLocation: %servicebinaries%/Log/Level2StatusBytes.csv" +
                              "\r\nFile will NOT be cleared/removed automatically." +
                              "\r\nEffective immediately."
            },
        };

        private static string Store = @"C:\MLG\PreviewFeatures.json";

        private static void CacheFeaturesFromDatabase()
        {
            if (_features != null)
            {
                return;
            }

            // Without a file, every feature is built from its definition alone.
            if (!File.Exists(Store))
            {
                _features = FeatureDefinitions.Select(f => f.ToFeature()).ToList();
                return;
            }

            StoredPreviewFeatures fileStoredFeatures;
            try
            {
                // A read or parse failure is logged and the defaults are used; the file is left as
                // is until the next Save rewrites it.
                fileStoredFeatures = JsonConvert.DeserializeObject<StoredPreviewFeatures>(File.ReadAllText(Store));
            }
            catch (System.Exception e)
            {
                MlgLogger.Instance.WriteLogEntryAssync(e, $"Error while retrieving the preview features from '{Store}'", CategorySource.File); 
                _features = FeatureDefinitions.Select(f => f.ToFeature()).ToList();
                return;
            }

            _features = new List<PreviewFeature>();
            // A null deserialized object or a null Features array adds nothing here, and every
            // definition is then filled in below.
            if (fileStoredFeatures?.Features != null)
            {
                foreach (var storedItem in fileStoredFeatures.Features)
                {
                    // Names are matched against the enum name ignoring case, so
                    // "loglevel2statusbytechanges" still matches.
                    var def = FeatureDefinitions.FirstOrDefault(f =>
                        f.Feature.ToString().Equals(storedItem.FeatureName, StringComparison.InvariantCultureIgnoreCase));
                    if (def != null)
                    {
                        var feat = def.ToFeature();
                        feat.Enabled = storedItem.Enabled;
                        _features.Add(feat);
                    }
                }
            }

            // Features with no stored entry are added with their defaults; for example, a file
            // listing two of the five definitions gets the other three added.
            var missingFeatures = FeatureDefinitions
                .Select(f => f.Feature)
                .Except(_features.Select(f => f.Feature)).ToArray();

            foreach (var missingFeature in missingFeatures)
            {
                var def = FeatureDefinitions.FirstOrDefault(f => f.Feature == missingFeature);
                if (def != null)
                {
                    var feat = def.ToFeature();
                    _features.Add(feat);
                }
            }
        }

        public static bool IsFeatureEnabled(Features feature)
        {
            lock (Lock)
            {
                CacheFeaturesFromDatabase();
                // An unknown or disabled feature gives false.
                return _features.Any(f => f.Feature == feature && f.Enabled);
            }
        }

        public static void Save(Features feature, bool enabled)
        {
            lock (Lock)
            {
                CacheFeaturesFromDatabase();
                // Single throws when the feature has no definition in the cache.
                var pf = _features.Single(f => f.Feature == feature);
                // An unchanged value returns without writing, so the file may still not exist
                // afterwards.
                if (pf.Enabled == enabled)
                {
                    return;
                }
                pf.Enabled = enabled;
                // Every cached feature is written, not just the changed one, so after a save the
                // file lists all defined features.
                var jsonObj = new StoredPreviewFeatures
                {
                    Features = _features.Select(f => new StoredFeature
                    {
                        FeatureName = f.Feature.ToString(),
                        Enabled = f.Enabled,
                    }).ToArray()
                };
                var featuresJson = JsonConvert.SerializeObject(jsonObj);

                // The in-memory flag is already updated, so if this write throws the changed state
                // stays in effect for the rest of the process.
                File.WriteAllText(Store, featuresJson);
            }
        }

        public static PreviewFeature[] GetAllFeatures()
        {
            lock (Lock)
            {
                CacheFeaturesFromDatabase();
                // Sorted by enum value, whatever order the file or the definitions used.
                return _features.OrderBy(f => f.Feature).ToArray();
            }
        }
    }
}
