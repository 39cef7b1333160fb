/*
 * Writes each cloud message envelope's serialized JSON to its own file in one folder, and on
 * disposal trims that folder to the newest files. The folder and an error flag are static, so
 * every instance shares them. The folder is resolved by the first logged message. Once a failed
 * folder creation or a failed cleanup sets the flag, all later logging and cleanup in the process
 * is skipped. Callers log messages and then dispose the logger to run the cleanup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Cynerix.IoT.CloudMessages.Generation;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Cloud
{
    /// <summary>
    ///     Saves a maximum number of messages to a folder
    /// </summary>
    internal class CloudMessageLogger : IDisposable
    {
        /// <summary>
        /// Resolved lazily by the first LogMessage call; CleanupMessages does nothing while it is
        /// still null.
        /// </summary>
        private static DirectoryInfo _cloudMessageDir;
        /// <summary>
        /// Number of newest files kept. Only CleanupMessages applies it, so the folder can grow
        /// past it between disposals.
        /// </summary>
        private const int MAX_MESSAGES_IN_DIRECTORY = 100;

        /// <summary>
        /// Only ever set to true, never reset, so once set, logging stays off for the rest of the
        /// process.
        /// </summary>
        private static bool _ioExceptionOccurred;

        internal void LogMessages(IEnumerable<MessageEnvelope> messageEnvelopes)
        {
            foreach (MessageEnvelope messageEnvelope in messageEnvelopes)
            {
                LogMessage(messageEnvelope);
            }
        }

        /// <summary>
        /// A failure while writing the file is swallowed without setting the flag, so later
        /// messages still try to write. Only a failed folder creation switches logging off here.
        /// </summary>
        internal void LogMessage(MessageEnvelope messageEnvelope)
        {
            // Exception occurred previously, don't retry again (to avoid a series of exceptions)
            if (_ioExceptionOccurred)
            {
                return;
            }

            try
            {
                if (_cloudMessageDir == null)
                {
                    _cloudMessageDir = GetDirectory();
                }

                if (!_cloudMessageDir.Exists)
                {
                    try
                    {
                        Directory.CreateDirectory(_cloudMessageDir.FullName);
                    }
                    catch
                    {
                        _ioExceptionOccurred = true;
                        MlgLogger.Instance.WriteLogEntryAssync("Unable to create directory " + _cloudMessageDir.FullName +
                                                               ". Skip saving cloud messages to avoid lot of exceptions",
                            CategorySource.UnHandledError, TraceEventType.Warning, PriorityFilter.OK);
                        return;
                    }
                }

                // The name is built from the envelope's creation time to the second, its payload
                // type and its id. A message with the same three values overwrites the earlier
                // file.
                string fileName = string.Format("{0:yyyyMMdd-HHmmss}-{1}-{2}.json", messageEnvelope.HeaderInfo.CreatedOn,
                    messageEnvelope.HeaderInfo.PayloadType, messageEnvelope.HeaderInfo.Id);
                string filePath = Path.Combine(_cloudMessageDir.FullName, fileName);
                File.WriteAllText(filePath, messageEnvelope.SerializedJson);
            }
            catch
            {
                // Ignore any exceptions (do not disturb production)
            }
        }

        /// <summary>
        /// With a debugger attached, the folder sits beside the assembly holding this code;
        /// otherwise a fixed absolute folder is used.
        /// </summary>
        private static DirectoryInfo GetDirectory()
        {
            if (Debugger.IsAttached)
            {
                // Save files to a subfolder next to the executable
                FileInfo executable = new FileInfo(Assembly.GetExecutingAssembly().Location);
                return new DirectoryInfo(Path.Combine(executable.Directory.FullName, "CloudMessages"));
            }

            return new DirectoryInfo("C:\\MLG\\CloudMessages\\");
        }

        private static void CleanupMessages()
        {
            try
            {
                if (_ioExceptionOccurred)
                {
                    return;
                }

                if (_cloudMessageDir == null || !Directory.Exists(_cloudMessageDir.FullName))
                {
                    return;
                }

                // Files, latest first
                FileInfo[] allFiles = _cloudMessageDir.GetFiles().OrderByDescending(f => f.CreationTimeUtc).ToArray();
                // Files are sorted newest first by creation time, so skipping the first 100 leaves
                // the oldest to delete. With 130 files, the 30 oldest go.
                if (allFiles.Length > MAX_MESSAGES_IN_DIRECTORY)
                {
                    FileInfo[] filesToBeRemoved = allFiles.Skip(MAX_MESSAGES_IN_DIRECTORY).ToArray();
                    foreach (FileInfo fileInfo in filesToBeRemoved)
                    {
                        File.Delete(fileInfo.FullName);
                    }
                }
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException || ex is NotSupportedException)
            {
                // Only access, IO and unsupported-path errors disable logging; any other exception
                // escapes to the caller of Dispose.
                _ioExceptionOccurred = true;
                MlgLogger.Instance.WriteLogEntryAssync("Error while cleaning up files. No longer save cloud messages to avoid the disk gets full",
                    CategorySource.UnHandledError, TraceEventType.Warning, PriorityFilter.OK);
            }
        }

        public void Dispose()
        {
            CleanupMessages();
        }
    }
}
