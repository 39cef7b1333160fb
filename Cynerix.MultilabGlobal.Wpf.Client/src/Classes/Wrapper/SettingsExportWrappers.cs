using System;
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper
{
    /// <summary>An exported settings version: its version data and its details.</summary>
    public class SettingsVersionExportWrapper
    {
        public SettingsVersion SettingsVersion { get; set; }

        public SettingsDetails SettingsDetails { get; set; }
    }

    /// <summary>A settings export file: when and by which program version it was written, and its versions.</summary>
    public class SettingsExportFileWrapper
    {
        /// <summary>The version of this file format; the import window shows it.</summary>
        public const int CurrentFileVersion = 1;

        /// <summary>When the file was written, as text (shown by the import window).</summary>
        public string ExportDate { get; set; }

        public int FileVersionNumber { get; set; } = CurrentFileVersion;

        /// <summary>The server (program) version that wrote the file.</summary>
        public string ApplicationVersion { get; set; }

        public List<SettingsVersionExportWrapper> exported { get; set; } = new List<SettingsVersionExportWrapper>();
    }
}
