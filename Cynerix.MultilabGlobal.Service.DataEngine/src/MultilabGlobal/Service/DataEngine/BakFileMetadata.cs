/*
 * Holds where a backup file is and the logical names and sizes of its data and log files;
 * TotalSize adds the two sizes on each read.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.DataEngine
{
    public class BakFileMetadata
    {
        public String BakFileLocation { get; set; }

        public String DbDataFileLogicalName { get; set; }

        public String DbLogFileLogicalName { get; set; }

        public Double LogFileSize { get; set; }

        public Double DataFileSize { get; set; }

        public Double TotalSize => LogFileSize + DataFileSize;
    }
}
