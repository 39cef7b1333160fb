using System;

namespace Cynerix.MultilabGlobal.Service.General.PreviewFeatures
{
  /// <summary>
  /// Values are explicit because toggles are identified by number. Never renumber an existing
  /// toggle.
  /// </summary>
  [Serializable]
  public enum Features
  {
    /// <summary>
    /// BathLevelEmfRecordHighFrequencySamples
    /// Toggle download of high frequency EMF bath level samples to logs
    /// </summary>
    BathLevelEmfRecordHighFrequencySamples = 0,

    /// <summary>
    /// LogWirelessConnections
    /// Toggle for logging every successful wireless connection to the persistency queue
    /// </summary>
    LogWirelessConnections = 1,

    /// <summary>
    /// LogEmfChannelForTempOnlyMeasurement
    /// Toggle if EMF sommunamples are added to the log file for temperature only probes
    /// </summary>
    LogEmfChannelForTempOnlyMeasurement = 2,

    /// <summary>
    /// SuppressBathLevelEmfLicenseWarnings
    /// Toggle to disable license warning if temperature only and Bath Level EMF is used
    /// </summary>
    SuppressBathLevelEmfLicenseWarnings = 3,

    /// <summary>
    /// LogL2StatusByteChanges
    /// Toggle logging of Level2 status bytes whenever a change occured
    /// </summary>
    LogLevel2StatusByteChanges = 4
  }
}
